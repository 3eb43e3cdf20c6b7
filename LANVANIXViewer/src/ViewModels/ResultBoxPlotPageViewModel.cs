/*
 * Loads a result file on a worker thread and reduces it to monthly box-plot statistics for
 * temperature, surface temperature, relative humidity and absolute humidity. It then rebuilds four
 * charts and a tree of room nodes on the UI thread. LoadFileAsync narrows the result prefix
 * dictionary, passes the data frame and two coverage settings to TimeSeriesDataFactory, and hands
 * the resulting case to AddChart. AddChart refills Labels, resets the date-range bounds, clears
 * every diagram and Nodes, and adds series room by room. The chart, diagram and axis properties
 * are dereferenced with `!`, so they must be assigned before a file is loaded. Tree check changes
 * toggle the visibility of the series held by a node.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.Settings;
using LANVANIXViewer.ViewModels.ResultAnalysis;
namespace LANVANIXViewer.ViewModels
{
    public partial class ResultBoxPlotPageViewModel : BasePageViewModel
    {
        [ObservableProperty]
        ObservableCollection<RoomItem>? _roomItems;
        /// <summary>
        /// Null until the first load, then rebuilt on every load so it holds only the four entries
        /// that feed the box plots.
        /// </summary>
        private Dictionary<string, string>? resultPrefixDic = null;

        /// <summary>
        /// The tree commands dereference this with `!`, so it must be assigned before any of them
        /// run.
        /// </summary>
        [ObservableProperty]
        TreeViewControl? _treeViewControl;

        /// <summary>
        /// One node per room, cleared and refilled by AddChart on each successful load.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<RoomTreeNode> _nodes = [];


        #region chart and data variables       

        [ObservableProperty]
        ChartControl? _chartControl;

        /// <summary>
        /// The month arguments of the first non-empty box-plot series found in AddChart.
        /// DateRangeStart and DateRangeEnd are indices into this list.
        /// </summary>
        [ObservableProperty]
        ObservableCollection<string> _labels;

        /// <summary>
        /// Selected Monthly DateRange for the Start
        /// </summary>
        int _dateRangeStart;

        /// <summary>
        /// The setter ignores SetProperty's result, so the labels are recomputed even when the
        /// value is unchanged. ElementAtOrDefault yields null for an index outside Labels rather
        /// than throwing. For example, with 12 labels and value 12, the start label becomes null
        /// and the combined text starts with "From  to".
        /// </summary>
        public int DateRangeStart
        {
            get => _dateRangeStart;
            set
            {
                SetProperty(ref _dateRangeStart, value);
                SelectedDateRangeStartLabel = Labels.ElementAtOrDefault(value);
                SelectedDateRangeLabel = $"From {SelectedDateRangeStartLabel} to {SelectedDateRangeEndLabel}";
            }
        }

        /// <summary>
        /// Selected Monthly DateRange for the End
        /// </summary>
        int _dateRangeEnd;
        /// <summary>
        /// Mirrors DateRangeStart. AddChart sets this to Labels.Count - 1, which is -1 when Labels
        /// is empty, and that gives a null end label.
        /// </summary>
        public int DateRangeEnd
        {
            get => _dateRangeEnd;
            set
            {
                SetProperty(ref _dateRangeEnd, value);
                SelectedDateRangeEndLabel = Labels.ElementAtOrDefault(value);
                SelectedDateRangeLabel = $"From {SelectedDateRangeStartLabel} to {SelectedDateRangeEndLabel}";
            }
        }

        /// <summary>
        /// Selected Date Range for the Start
        /// </summary>
        [ObservableProperty]
        string _selectedDateRangeStartLabel;

        /// <summary>
        /// Selected Date Range for the End
        /// </summary>
        [ObservableProperty]
        string _selectedDateRangeEndLabel;

        /// <summary>
        /// Selected Date Range Label
        /// </summary>
        [ObservableProperty]
        string _selectedDateRangeLabel;
        #endregion

        #region Chart 1 properties
        /// <summary>
        /// Temperature
        /// </summary>
        [ObservableProperty]
        ChartControl? _chartTemperature;

        /// <summary>
        /// AddChart clears and refills this diagram's series, passing it together with the matching
        /// axis to AddBoxPlotSeries.
        /// </summary>
        [ObservableProperty]
        XYDiagram2D? _diagramTemperature;

        [ObservableProperty]
        AxisY2D? _axisyTemperature;

        #endregion

        #region Chart 4 properties
        /// <summary>
        /// Surface Temperature
        /// </summary>
        [ObservableProperty]
        ChartControl? _chartSurfTemp;

        [ObservableProperty]
        XYDiagram2D? _diagramSurfTemp;

        [ObservableProperty]
        AxisY2D? _axisySurfTemp;
        #endregion

        #region Chart 2 properties
        /// <summary>
        /// Relative Humidity
        /// </summary>
        [ObservableProperty]
        ChartControl? _chartRelHumidity;

        [ObservableProperty]
        XYDiagram2D? _diagramRelHumidity;

        [ObservableProperty]
        AxisY2D? _axisyRelHumidity;
        #endregion
        #region Chart 3 properties
        [ObservableProperty]
        ChartControl? _chartAbsHumidity;

        [ObservableProperty]
        XYDiagram2D? _diagramAbsHumidity;

        [ObservableProperty]
        AxisY2D? _axisyAbsHumidity;
        #endregion

        /// <summary>
        /// Settings points at the shared singleton, so the ResultBoxPlot range values written
        /// during loading are seen by everything else that reads it.
        /// </summary>
        public ResultBoxPlotPageViewModel() : base()
        {
            Settings = LANVANIXViewer.Settings.Settings.Instance;

            PageTitle = "Room Temp and Humidity Box Plot";
            PageDescription = "Monthly boxplots of room temperature and humidity for indoor thermal analysis.";
            Nodes = new ObservableCollection<RoomTreeNode>();
            Labels = new ObservableCollection<string>();

        }

        /// <summary>
        /// isChecked must be a boxed bool. Nodes without a series return early, so only nodes that
        /// carry a series change chart visibility.
        /// </summary>
        public void OnCheckStateChanged(RoomTreeNode node, object isChecked)
        {
            if (node.Series == null)
            {
                return;
            }
            node.Series.Visible = (bool)isChecked;

        }

        private bool CanCheckAll()
        {
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanCheckAll))]
        private void CheckAll()
        {
            // Invoke runs the check on the dispatcher thread and blocks the caller until it
            // finishes.
            Application.Current.Dispatcher.Invoke(() =>
            {
                TreeViewControl!.CheckAllNodes();
            });
        }

        private bool CanUncheckAll()
        {
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanUncheckAll))]
        private void UncheckAll()
        {
            // Runs on the dispatcher for the same reason as CheckAll.
            Application.Current.Dispatcher.Invoke(() =>
            {
                TreeViewControl!.UncheckAllNodes();
            });
        }


        private bool CanExpandAll()
        {
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanExpandAll))]
        private void ExpandAll()
        {
            TreeViewControl!.ExpandAllNodes();
        }

        private bool CanCollapseAll()
        {
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanExpandAll))]
        private void CollapseAll()
        {
            TreeViewControl!.CollapseAllNodes();
        }
        private bool CanLoadFileAsync(string? parameter)
        {
            return true;
        }

        /// <summary>
        /// The UI thread only validates the path and shows the wait indicator. Parsing, statistics
        /// and chart building are started inside Task.Run.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
        async Task LoadFileAsync(string filePath)
        {
            // An empty path is rejected before the wait indicator is shown, so nothing needs
            // resetting.
            if (string.IsNullOrEmpty(filePath))
            {
                MessageBoxService?.Show("Please select a file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            WaitIndicatorVisibility = Visibility.Visible;

            // Keeps only these four keys from the shared dictionary. Any key absent from
            // ResultPrefixDic is simply missing here.
            resultPrefixDic = LANVANIX.CSVParser.Models.DataFileColumns.ResultPrefixDic
                .Where(kv => kv.Key == "Temperature" ||
                             kv.Key == "Relative Humidity" ||
                             kv.Key == "Absolute Humidity" ||
                             kv.Key == "Surface Temperature"
                       ).ToDictionary(kv => kv.Key, kv => kv.Value);


            // The bare file name later becomes the case's StackGroupName.
            string filename = Path.GetFileNameWithoutExtension(filePath);
            // load file
            await Task.Run(() =>
            {
                try
                {
                    // A null result is turned into ArgumentNullException so it reaches the first
                    // catch and shows the "no results" message.
                    TimeSeriesData? tsData = TimeSeriesDataFactory.Load(filePath);
                    if (tsData == null)
                    {
                        throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
                    }
                    // The two ResultBoxPlot settings are passed straight through. Settings.Result
                    // and ResultBoxPlot must be non-null, or the general catch reports the
                    // exception.
                    TimeSeriesCase? currentCase = TimeSeriesDataFactory.CreateResultBoxPlotData(tsData.DataFrame, resultPrefixDic, Settings.Result!.ResultBoxPlot!.FullMonthCoverage, Settings.Result!.ResultBoxPlot!.FixedDaysThreshold);
                    // A case with no rooms is reported the same way as a file that failed to load.
                    if (currentCase.Rooms == null || currentCase.Rooms.Count == 0)
                    {
                        throw new ArgumentNullException("currentCase.Rooms", "The data could not be loaded.");
                    }
                    currentCase.StartDate = tsData.StartDate;
                    currentCase.EndDate = tsData.EndDate;
                    // If TimeStep is null, `.Value` throws InvalidOperationException, which the
                    // general catch shows.
                    currentCase.TimeStep = tsData.TimeStep!.Value;

                    // AddChart sets DateRangeMin to zero again, together with the matching
                    // DateRangeMax.
                    Settings.Result!.ResultBoxPlot!.DateRangeMin = 0;
                    currentCase.StackGroupName = filename;
                    AddChart(currentCase);
                    // The path is recorded only after AddChart returns without throwing. A failed
                    // load leaves the previous path in place.
                    CurrentFilePath = filePath;

                }
                catch (ArgumentNullException ex)
                {
                    // The exception text is appended after a carriage return so the user still
                    // sees the underlying cause.
                    string message = "No LANVANIX calculation results were found in the file." + "\r" + ex.ToString();
                    MessageBoxService?.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    // This also receives exceptions thrown inside AddChart's dispatcher delegate,
                    // because Invoke rethrows them on this thread.
                    MessageBoxService?.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Hides the indicator on every path, including failures.
                    WaitIndicatorVisibility = Visibility.Collapsed;
                }
            });
        }

        /// <summary>
        /// Display a chart based on the provided case.
        /// </summary>
        /// <param name="currentCase"></param>
        /// <exception cref="ArgumentException"></exception>
        void AddChart(TimeSeriesCase currentCase)
        {
           
            // Check for duplicate Room.No in currentCase.Rooms
            var duplicateRooms = currentCase.Rooms!
                .GroupBy(x => x.No)
                .Where(x => x.Count() > 1)
                .Select(x => x.Key)
                .ToList();

            // Checked before the dispatcher call, so a duplicate leaves the previous charts
            // untouched. Rooms numbered 1, 2, 2 give "Room.No 2 is duplicated."
            if (duplicateRooms.Count > 0)
            {
                throw new ArgumentException($"Room.No {string.Join(", ", duplicateRooms)} is duplicated.");
            }
            // ウィンドウに表示されているコントロールはメインスレッドからコントロールする
            Application.Current.Dispatcher.Invoke(() =>
            {



                // labels variables
                // Emptied first, so no label of the previous file survives when no room gives any.
                Labels.Clear();
                // Takes labels from the first room that has any data, trying temperature, then
                // relative humidity, absolute humidity and surfaces. For example, if room 1 has no
                // temperature but 12 relative-humidity months, Labels gets those 12 arguments and
                // no later room is consulted.
                foreach (Room room in currentCase.Rooms!)
                {
                    if (room.BoxPlot.Temperature is not null && 0 < room.BoxPlot.Temperature.Count)
                    {
                        Labels.Clear();
                        foreach (BoxPlotData bpd in room.BoxPlot.Temperature)
                        {
                            Labels.Add(bpd.Argument);
                        }
                        break;
                    }
                    if (room.BoxPlot.RelHumidity is not null && 0 < room.BoxPlot.RelHumidity.Count)
                    {
                        Labels.Clear();
                        foreach (BoxPlotData bpd in room.BoxPlot.RelHumidity)
                        {
                            Labels.Add(bpd.Argument);
                        }
                        break;
                    }
                    if (room.BoxPlot.AbsHumidity is not null && 0 < room.BoxPlot.AbsHumidity.Count)
                    {
                        Labels.Clear();
                        foreach (BoxPlotData bpd in room.BoxPlot.AbsHumidity)
                        {
                            Labels.Add(bpd.Argument);
                        }
                        break;
                    }
                    // Only the first non-empty surface supplies labels.
                    if (room.BoxPlot.SurfaceTempDic is not null && room.BoxPlot.SurfaceTempDic.Count > 0)
                    {
                        foreach (string name in room.BoxPlot.SurfaceTempDic.Keys)
                        {
                            if (0 < room.BoxPlot.SurfaceTempDic[name].Count)
                            {
                                Labels.Clear();
                                foreach (BoxPlotData bpd in room.BoxPlot.SurfaceTempDic[name])
                                {
                                    Labels.Add(bpd.Argument);
                                }
                                break;
                            }
                        }
                        // The inner break only leaves the loop over surface names, so this check
                        // is what stops the loop over rooms once labels are found.
                        if (Labels.Count > 0)
                        {
                            break;
                        }
                    }
                }

                // With 12 labels the settings range becomes 0 to 11, matching the indices used by
                // the date-range setters.
                Settings!.Result!.ResultBoxPlot!.DateRangeMin = 0;
                Settings.Result.ResultBoxPlot.DateRangeMax = Labels.Count - 1;
                DateRangeStart = 0;
                DateRangeEnd = Labels.Count - 1;
                // If no room had data, Labels is empty and this throws
                // ArgumentOutOfRangeException. By then Labels is already cleared but the old
                // series remain.
                SelectedDateRangeStartLabel = Labels[0];
                SelectedDateRangeEndLabel = Labels[^1];


                // The diagrams are cleared only after labels succeed, and before any series is
                // added.
                DiagramTemperature!.Series.Clear();
                DiagramSurfTemp!.Series.Clear();
                DiagramRelHumidity!.Series.Clear();
                DiagramAbsHumidity!.Series.Clear();

                // Clears the tree so it is rebuilt in the same room order as the series.
                Nodes.Clear();

                // Each chart has its own counter, and a counter advances only when a series is
                // added, so colours stay consecutive per chart. With an 8-colour palette, the
                // ninth series in a chart reuses colour 0.
                int cTemp = 0;
                int cSurf = 0;
                int cHumd = 0;
                int cAbsH = 0;
                Palette chartColorMapTemp = ChartTemperature!.Palette;
                Palette chartColorMapSurf = ChartSurfTemp!.Palette;
                Palette chartColorMapHumd = ChartRelHumidity!.Palette;
                Palette chartColorMapAbsH = ChartAbsHumidity!.Palette;
                // Box-plot tooltip patterns. The surface chart reuses the temperature pattern
                // because both use the same unit.
                string tempTooltip = "{S}\r\nMin \t{BP_MIN:#0.0} C\r\nQ1 \t{BP_Q1:#0.0} C\r\nMedian \t{BP_MDN:#0.0} C\r\nQ3 \t{BP_Q3:#0.0} C\r\nMax \t{BP_MAX:#0.0} C\r\nMean \t{BP_AVG:#0.0} C";
                string humdTooltip = "{S}\r\nMin \t{BP_MIN:#0.0} %\r\nQ1 \t{BP_Q1:#0.0} %\r\nMedian \t{BP_MDN:#0.0} %\r\nQ3 \t{BP_Q3:#0.0} %\r\nMax \t{BP_MAX:#0.0} %\r\nMean \t{BP_AVG:#0.0} %";
                string absHTooltip = "{S}\r\nMin \t{BP_MIN:#0.0} g/kg'\r\nQ1 \t{BP_Q1:#0.0} g/kg'\r\nMedian \t{BP_MDN:#0.0} g/kg'\r\nQ3 \t{BP_Q3:#0.0} g/kg'\r\nMax \t{BP_MAX:#0.0} g/kg'\r\nMean \t{BP_AVG:#0.0} g/kg'";
                foreach (Room? room in currentCase.Rooms!)
                {
                    RoomTreeNode roomNode = RoomTreeNode.CreateWithCheckState($"Room {room.No}", null, null);
                    bool visible = false;
                    // Only the first room's series start visible. First() is compared by reference
                    // against the current room.
                    if (room == currentCase.Rooms!.First())
                    {
                        visible = true;
                    }


                    // Temperature BoxPlot
                    if (room.BoxPlot.Temperature is not null && 0 < room.BoxPlot.Temperature.Count)
                    {
                        // Add Temperature box plot
                        System.Windows.Media.SolidColorBrush c = chartColorMapTemp[cTemp % chartColorMapTemp.Count].ToSolidColorBrush();
                        // The counter is advanced only after a series is actually added, so a room
                        // without temperature data does not skip a colour.
                        LANVANIXViewer.Helpers.Utility.AddBoxPlotSeries(roomNode, room.BoxPlot.Temperature, DiagramTemperature!, AxisyTemperature!, "Temp.", visible, tempTooltip, c);
                        cTemp++;
                    }

                    // Humidity BoxPlot
                    if (room.BoxPlot.RelHumidity is not null && 0 < room.BoxPlot.RelHumidity.Count)
                    {
                        // Add Humidity box plot
                        System.Windows.Media.SolidColorBrush c = chartColorMapHumd[cHumd % chartColorMapHumd.Count].ToSolidColorBrush();
                        // Relative humidity uses its own palette and counter, independent of the
                        // temperature chart.
                        LANVANIXViewer.Helpers.Utility.AddBoxPlotSeries(roomNode, room.BoxPlot.RelHumidity, DiagramRelHumidity!, AxisyRelHumidity!, "RH", visible, humdTooltip, c);
                        cHumd++;
                    }
                    // Absolute Humidity BoxPlot
                    if (room.BoxPlot.AbsHumidity is not null && 0 < room.BoxPlot.AbsHumidity.Count)
                    {
                        // Add Absolute Humidity box plot
                        System.Windows.Media.SolidColorBrush c = chartColorMapAbsH[cAbsH % chartColorMapAbsH.Count].ToSolidColorBrush();
                        // Absolute humidity follows the same pattern on its own diagram and axis.
                        LANVANIXViewer.Helpers.Utility.AddBoxPlotSeries(roomNode, room.BoxPlot.AbsHumidity, DiagramAbsHumidity!, AxisyAbsHumidity!, "AH", visible, absHTooltip, c);
                        cAbsH++;
                    }
                    // Surface temperature BoxPlot
                    if (room.BoxPlot.SurfaceTempDic is not null && room.BoxPlot.SurfaceTempDic.Count > 0)
                    {
                        // Add a box plot for Surface Temperature for each surface.
                        foreach (string name in room.BoxPlot.SurfaceTempDic.Keys)
                        {
                            // Every surface gets its own series named "Surf " plus its key. cSurf
                            // runs across all rooms, so surfaces of later rooms continue the
                            // colour sequence.
                            System.Windows.Media.SolidColorBrush c = chartColorMapSurf[cSurf % chartColorMapSurf.Count].ToSolidColorBrush();
                            var boxplot = room.BoxPlot.SurfaceTempDic[name];
                            LANVANIXViewer.Helpers.Utility.AddBoxPlotSeries(roomNode, boxplot, DiagramSurfTemp!, AxisySurfTemp!, $"Surf {name}", visible, tempTooltip, c);
                            cSurf++;
                        }
                    }                                    
                    
                    // get checkstate
                    bool? checkState = LANVANIXViewer.Helpers.Utility.GetChildrenCheckState(roomNode);
                    roomNode.IsChecked = checkState;
                    // Added inside the dispatcher call because Nodes is bound to the tree on the
                    // UI thread.
                    Nodes.Add(roomNode);

                }

            });
        }
    }
}
