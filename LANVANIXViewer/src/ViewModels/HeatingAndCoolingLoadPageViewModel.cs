using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Windows.Media;
using LANVANIX.CSVParser;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.Settings;

namespace LANVANIXViewer.ViewModels
{
    /// <summary>
    /// ViewModel for displaying heating and cooling load calculation results.
    /// Supports loading CSV files, displaying rooms in a tree structure, and visualizing sensible/latent heating and cooling loads in charts.
    /// </summary>
    public partial class HeatingAndCoolingLoadPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// This field is never assigned in the file, because LoadFileAsync declares a local of the
        /// same name.
        /// </summary>
        private TimeSeriesCase? currentCase = null;

        /// <summary>
        /// Dictionary mapping result type keys to their column prefixes. Only includes "Sensible Heat" and "Latent Heat" for this the Heating and Cooling Load page.
        /// </summary>
        private Dictionary<string, string>? resultPrefixDic;

        /// <summary>
        /// Gets or sets the tree view control for displaying rooms and their visibility.
        /// </summary>
        [ObservableProperty]
        private TreeViewControl? _treeViewControl = null;

        /// <summary>
        /// Gets or sets the chart control for displaying heating/cooling load series.
        /// </summary>
        [ObservableProperty]
        private ChartControl? _chartControl = null;

        /// <summary>
        /// Gets or sets the XY diagram for heating and cooling load visualization.
        /// </summary>
        [ObservableProperty]
        private XYDiagram2D? _heatingCoolingDiagram = null;

        /// <summary>
        /// Gets or sets the separated X-axis that applies to the whole chart (including the secondary Y axis series).
        /// </summary>
        [ObservableProperty]
        private AxisX2D? _axisX = null;

        /// <summary>
        /// Gets or sets the separated Y-axis for heat loads (Heating/Cooling sensible and latent).
        /// </summary>
        [ObservableProperty]
        private Axis2D? _axisyHeatLoad = null;

        /// <summary>
        /// Gets or sets the separated Y-axis for building-level total loads (Building sensible and latent).
        /// </summary>
        [ObservableProperty]
        private Axis2D? _axisyBuildingHeatLoad = null;

        /// <summary>
        /// Gets or sets the collection of tree nodes representing rooms and their heating/cooling loads.
        /// Bound to the tree view.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<RoomTreeNode> _nodes = [];

        public HeatingAndCoolingLoadPageViewModel() : base()
        {
            // Load settings.
            Settings = LANVANIXViewer.Settings.Settings.Instance;

            // Set the page title and description.
            PageTitle = "Heating and Cooling Load";
            PageDescription = "Charts sensible/latent heating and cooling loads over time for selected rooms.";

            // Initialize the collection that the TreeViewControl is bound to.
            Nodes = [];
        }

        /// <summary>
        /// Handles the change of a tree node's checked state and toggles the corresponding series visibility in the chart.
        /// </summary>
        /// <param name="node">The tree node whose checked state has changed.</param>
        /// <param name="isChecked">The new checked state value.</param>
        public void OnCheckStateChanged(RoomTreeNode node, object isChecked)
        {
            // If the series of the node is null, do nothing and return.
            if (node.Series == null)
            {
                return;
            }

            // isChecked is expected to be a bool here. A null or non-bool value would make this
            // cast throw.
            node.Series.Visible = (bool)isChecked!;
        }

        /// <summary>
        /// Check All command that checks all the checkboxes.
        /// </summary>
        /// <returns></returns>
        private bool CanCheckAll() => true;
        [RelayCommand(CanExecute = nameof(CanCheckAll))]
        private void CheckAll()
        {
            // The call is run through the dispatcher because checking nodes raises check-state
            // changes that set series visibility on UI objects.
            Application.Current.Dispatcher.Invoke(() =>
            {
                TreeViewControl!.CheckAllNodes();
            });
        }


        /// <summary>
        /// Uncheck All command that unchecks all the checkboxes.
        /// </summary>
        /// <returns></returns>
        private bool CanUncheckAll() => true;
        [RelayCommand(CanExecute = nameof(CanUncheckAll))]
        private void UncheckAll()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                TreeViewControl!.UncheckAllNodes();
            });
        }


        /// <summary>
        /// Expand All command that expands all the checkboxes.
        /// </summary>
        /// <returns></returns>
        private bool CanExpandAll() => true;
        [RelayCommand(CanExecute = nameof(CanExpandAll))]
        private void ExpandAll()
        {
            TreeViewControl!.ExpandAllNodes();
        }


        /// <summary>
        /// Collapse All command that collapses all the checkboxes.
        /// </summary>
        /// <returns></returns>
        private bool CanCollapseAll() => true;
        [RelayCommand(CanExecute = nameof(CanExpandAll))]
        private void CollapseAll()
        {
            TreeViewControl!.CollapseAllNodes();
        }


        /// <summary>
        /// Determines whether the file load command can execute.
        /// </summary>
        /// <param name="parameter">The file path parameter.</param>
        /// <returns>True if parameter is not null; otherwise, false.</returns>
        private bool CanLoadFileAsync(string parameter)
        {
            // A null path disables the command. An empty path is handled inside LoadFileAsync.
            if (parameter == null)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Loads a CSV file asynchronously and displays its heating and cooling loads as charts.
        /// </summary>
        /// <param name="filePath">The path to the CSV file.</param>
        [RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
        private async Task LoadFileAsync(string filePath)
        {
            // Even when the command can execute, an empty string still reaches this method, so it
            // is checked here as well.
            if (string.IsNullOrEmpty(filePath))
            {
                // If the parameter is invalid, display an error message and return.
                MessageBoxService?.Show("Please select a file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Show the wait indicator.
            WaitIndicatorVisibility = Visibility.Visible;

            // Get the Result prefix dictionary for this page. The Heating and Cooling Load page only needs Sensible Heat and Latent Heat.
            resultPrefixDic = (from kv in DataFileColumns.ResultPrefixDic
                               where kv.Key == "Sensible Heat" || kv.Key == "Latent Heat"
                               select kv)
                              .ToDictionary(kv => kv.Key, kv => kv.Value);

            // Run the load operation in the background thread.
            string filename = Path.GetFileNameWithoutExtension(filePath);
            // Parsing runs off the UI thread. Anything that touches chart objects is marshalled
            // back inside AddChart.
            await Task.Run(() =>
            {
                try
                {
                    // Load the file and create a TimeSeriesData object.
                    TimeSeriesData tsData = TimeSeriesDataFactory.Load(filePath);
                    if (tsData == null)
                    {
                        throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
                    }

                    // Create a TimeSeriesCase object that contains data to be displayed as charts.
                    TimeSeriesCase currentCase = TimeSeriesDataFactory.CreateHeatingAndCoolingLoadData(tsData.DataFrame, resultPrefixDic);

                    // If there is no data to be displayed as charts, throw ArgumentNullException.
                    if (currentCase.Rooms == null || currentCase.Rooms.Count == 0)
                    {
                        // This is the path for a file that parsed but yielded no rooms. The catch
                        // below turns it into the "no results" message.
                        throw new ArgumentNullException("There is no data for the chart in the file.", "The data could not be loaded.");
                    }

                    // Set the date and time information to the TimeSeriesCase object.
                    DateTime? start = tsData.StartDate;
                    DateTime? end = tsData.EndDate;
                    double? timestep = tsData.TimeStep;
                    currentCase.StartDate = start;
                    currentCase.EndDate = end;
                    // A null time step throws at this cast, and the exception is reported by the
                    // general catch below.
                    currentCase.TimeStep = (double)timestep!;

                    // Set the date and time range in the settings.
                    Settings!.Result!.HeatingAndCoolingLoad!.WholeRangeStart = (DateTime)start!;
                    Settings.Result.HeatingAndCoolingLoad.WholeRangeEnd = (DateTime)end!;
                    Settings.Result.HeatingAndCoolingLoad.WholeRangeStartLimit = (DateTime)start;
                    Settings.Result.HeatingAndCoolingLoad.WholeRangeEndLimit = (DateTime)end;
                    Settings.Result.HeatingAndCoolingLoad.VisualRangeStart = (DateTime)start;
                    Settings.Result.HeatingAndCoolingLoad.VisualRangeEnd = (DateTime)end;

                    // The file name without its extension becomes the stack group name, so series
                    // from this case are grouped under the file's name.
                    currentCase.StackGroupName = filename;

                    // Add data to the chart.
                    AddChart(currentCase);

                    // Set the file path to CurrentFilePath so that the page can get it.
                    // CurentFilePath is used in ShowModeRibbonPage().
                    // Then the value is used at LoadHTMLReport() and RunLCC().
                    CurrentFilePath = filePath;
                }
                catch (ArgumentNullException a)
                {
                    // If there is no data to be displayed as charts, the command will show an error message.
                    string message = "No LANVANIX calculation results were found in the file.\r" + a;
                    // The caught exception's full text is appended after the fixed message, so the
                    // user sees both.
                    MessageBoxService?.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception e)
                {
                    MessageBoxService?.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Hide the wait indicator.
                    WaitIndicatorVisibility = Visibility.Collapsed;
                }
            });
        }


        /// <summary>
        /// Adds heating and cooling load charted to the chart control.
        /// </summary>
        /// <param name="currentCase">TimeSeriesCase object containing the data to be displayed.</param>
        /// <exception cref="ArgumentException">Thrown if there are duplicate room numbers.</exception>
        private void AddChart(TimeSeriesCase currentCase)
        {
            // Check if Room.No is duplicated. If is duplicated, throow an exeption.
            List<int>? duplicated = (from c in currentCase.Rooms
                                     group c by c.No into g
                                     where g.Count() > 1
                                     select g.Key)
                                     .ToList();
            // Duplicate room numbers are rejected before the chart is touched, because the tree
            // labels use "Room {No}" and two rooms would be indistinguishable. Throwing here
            // leaves the previous chart in place.
            if (duplicated.Count > 0)
            {
                throw new ArgumentException($"Room.No {string.Join(", ", duplicated)} is duplicated.");
            }

            // Create the chart on the UI thread. Series cannot be added on a background thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Set proper DateTimeScaleOptions based on the time step.
                ManualDateTimeScaleOptions mdt = Helpers.Utility.CreateManualDateTimeScaleOptions(currentCase.TimeStep);
                // The X-axis scale must be set from this file's time step before the series are
                // added, so points are binned at the data's own interval.
                AxisX!.DateTimeScaleOptions = mdt;

                // Clear the chart and existing nodes.
                HeatingCoolingDiagram!.Series.Clear();
                Nodes.Clear();

                // {S} is the series name, and {V: #0.0} shows the value with one decimal, for
                // example 1234.56 is shown as "1234.6 W".
                string toolTipPattern = "{S}\t {V: #0.0} W";
                int j = 0;

                // Get the palette to set colors for each series.
                // Cannot use PaletteRepository.CyclicAccent because it greates the black color series which is hard to see on dark background.
                Palette palette = ChartControl!.Palette;

                // Create node for each room. Each room has 4 series (heating sensible, heating latent, cooling sensible, cooling latent).
                // Create node for building total (another 4 series).
                // Add the series to the chart and create the tree nodes with color indicators.
                foreach (Room room in currentCase.Rooms)
                {
                    // Show only the first room's series by default.
                    bool visible = false;
                    // Only the first room's series start visible. Every other room, and the
                    // building total, starts hidden, which keeps the first chart readable when
                    // there are many rooms.
                    if (room == currentCase.Rooms.First())
                    {
                        visible = true;
                    }

                    // Create a room node with no initial check state.
                    RoomTreeNode node = RoomTreeNode.CreateWithCheckState($"Room {room.No}", null, null);

                    // Heating Sensible Load: DevExpress pallete does not have Red, that's why did not use [i]. 
                    if (room.HeatingSensibleLoad != null && room.HeatingSensibleLoad.Count > 0)
                    {
                        // The color index j is shared by every series on the chart, not reset per
                        // room, so each series takes the next palette entry and colors wrap only
                        // after the whole palette is used. With a 10-color palette, room 1 takes
                        // entries 0 to 3, room 2 takes 4 to 7, and room 3 takes 8, 9, 0 and 1.
                        SolidColorBrush? colorBrush = palette[j % palette.Count].ToSolidColorBrush();
                        // Add heating sensible load to the chart.
                        Helpers.Utility.AddSeries(node, room.HeatingSensibleLoad, HeatingCoolingDiagram, AxisyHeatLoad!, "Heating Sensible Load", visible, toolTipPattern, colorBrush);
                        // Only series that were actually added advance j, so a room with a missing
                        // or empty load list does not leave a gap in the color sequence.
                        j++;
                    }

                    // Heating Latent Load: DevExpress pallete does not have Red, that's why did not use [i]. 
                    if (room.HeatingLatentLoad != null && room.HeatingLatentLoad.Count > 0)
                    {
                        SolidColorBrush? colorBrush = palette[j % palette.Count].ToSolidColorBrush();
                        Helpers.Utility.AddSeries(node, room.HeatingLatentLoad, HeatingCoolingDiagram, AxisyHeatLoad!, "Heating Latent Load", visible, toolTipPattern, colorBrush);
                        j++;
                    }

                    // Cooling Sensible Load: DevExpress pallete does not have Red, that's why did not use [i]. 
                    if (room.CoolingSensibleLoad != null && room.CoolingSensibleLoad.Count > 0)
                    {
                        SolidColorBrush? colorBrush = palette[j % palette.Count].ToSolidColorBrush();
                        Helpers.Utility.AddSeries(node, room.CoolingSensibleLoad, HeatingCoolingDiagram, AxisyHeatLoad!, "Cooling Sensible Load", visible, toolTipPattern, colorBrush);
                        j++;
                    }

                    // Cooling Latent Load: DevExpress pallete does not have Red, that's why did not use [i]. 
                    if (room.CoolingLatentLoad != null && room.CoolingLatentLoad.Count > 0)
                    {
                        SolidColorBrush? colorBrush = palette[j % palette.Count].ToSolidColorBrush();
                        Helpers.Utility.AddSeries(node, room.CoolingLatentLoad, HeatingCoolingDiagram, AxisyHeatLoad!, "Cooling Latent Load", visible, toolTipPattern, colorBrush);
                        j++;
                    }

                    // A room whose four load lists are all null or empty gets no series, and it is
                    // left out of the tree rather than shown as an empty, uncheckable entry.
                    if (node.Children.Count != 0)
                    {
                        // Set the check state of the room node based on its children.
                        bool? check = Helpers.Utility.GetChildrenCheckState(node);
                        // The room's check box is derived from the visibility its child series
                        // were created with. For the first room this is checked and for the rest
                        // unchecked, so the tree matches the chart from the start.
                        node.IsChecked = check;

                        // Add the node (room node) to the collection.
                        Nodes.Add(node);
                    }
                }

                // Build a node for the total building load.
                RoomTreeNode buildingNode = RoomTreeNode.CreateWithCheckState("Building Total Load", null, null);

                // Building Total Heating Sensible
                SolidColorBrush? buildingColorBrush = palette[j % palette.Count].ToSolidColorBrush();
                // The building totals go on their own Y axis, separate from the room loads. The
                // building sum is usually much larger than any single room's load and would
                // otherwise flatten the room lines.
                Helpers.Utility.AddSeriesEx(buildingNode, currentCase.BuildingHeatingSensibleLoad, HeatingCoolingDiagram, AxisyBuildingHeatLoad!, "Heating Sensible Load", false, toolTipPattern, buildingColorBrush);
                j++;

                // Building Total Heating Latent
                buildingColorBrush = palette[j % palette.Count].ToSolidColorBrush();
                Helpers.Utility.AddSeriesEx(buildingNode, currentCase.BuildingHeatingLatentLoad, HeatingCoolingDiagram, AxisyBuildingHeatLoad!, "Heating Latent Load", false, toolTipPattern, buildingColorBrush);
                j++;

                // Building Total Cooling Sensible
                buildingColorBrush = palette[j % palette.Count].ToSolidColorBrush();
                Helpers.Utility.AddSeriesEx(buildingNode, currentCase.BuildingCoolingSensibleLoad, HeatingCoolingDiagram, AxisyBuildingHeatLoad!, "Cooling Sensible Load", false, toolTipPattern, buildingColorBrush);
                j++;

                // Building Total Cooling Latent
                buildingColorBrush = palette[j % palette.Count].ToSolidColorBrush();
                Helpers.Utility.AddSeriesEx(buildingNode, currentCase.BuildingCoolingLatentLoad, HeatingCoolingDiagram, AxisyBuildingHeatLoad!, "Cooling Latent Load", false, toolTipPattern, buildingColorBrush);
                j++;

                // Add the node (building total node) to the collection.
                if (buildingNode.Children.Count > 0)
                {
                    // The building node is added unchecked because all four of its series were
                    // created with visible set to false.
                    buildingNode.IsChecked = false;
                    Nodes.Add(buildingNode);
                }
            });
        }
    }
}
