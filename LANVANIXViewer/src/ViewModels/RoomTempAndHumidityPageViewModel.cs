/*
 * Loads a results file on a background task, turns its data frame into per-room temperature and
 * humidity time series, and builds a chart and a room tree from them. LoadFileAsync filters the
 * result prefixes, calls the factory, clamps relative humidity to 0..100 and writes the file's
 * date range into the shared settings before AddChart runs. AddChart rejects duplicate room
 * numbers, then on the UI thread clears the diagram and Nodes and adds one series per quantity
 * under one tree node per room. Checking a leaf node shows or hides its series through
 * OnCheckStateChanged, and the tree-wide commands delegate to TreeViewControl, which must be
 * assigned first.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Editors.Helpers;
using DevExpress.Xpf.Grid;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.ViewModels;

public partial class RoomTempAndHumidityPageViewModel : BasePageViewModel
{
    #region Properties

    /// <summary>
    /// These control, diagram and axis references are not created here; AddChart and the commands
    /// dereference them, so they must be assigned before a file is loaded.
    /// </summary>
    [ObservableProperty] private TreeViewControl _treeViewControl;

    [ObservableProperty] private ChartControl _chartControl;

    [ObservableProperty] private XYDiagram2D? _roomTempAndHumidityDiagram;

    [ObservableProperty] private AxisX2D? _axisX;

    [ObservableProperty] private Axis2D? _axisyTemp;

    [ObservableProperty] private Axis2D? _axisyRelHumidity;

    [ObservableProperty] private Axis2D? _axisyAbsHumidity;

    [ObservableProperty] private ObservableCollection<RoomTreeNode>? _nodes;

    private TimeSeriesCase currentCase;
    /// <summary>
    /// Rebuilt on every load to hold only the four ResultPrefixDic entries this page charts, then
    /// passed to the factory.
    /// </summary>
    private Dictionary<string, string> resultPrefixDic;

    #endregion

    #region Constructor

    public RoomTempAndHumidityPageViewModel()
    {
        // Shared settings instance; each successful load writes the chart's time ranges into it.
        Settings = LANVANIXViewer.Settings.Settings.Instance;

        // Initialize page title and description
        PageTitle = "Room Temp and Humidity";
        PageDescription = "Charts time-series of room temperature, humidity, and surface temperature.";

        // Initialize the Root collection
        Nodes = new ObservableCollection<RoomTreeNode>();
    }

    #endregion

    #region Binding Methods

    /// <summary>
    /// Room nodes carry no Series, so only leaf nodes change chart visibility. isChecked is unboxed
    /// to bool, so callers must pass a boxed bool, not null.
    /// </summary>
    public void OnCheckStateChanged(RoomTreeNode node, object isChecked)
    {
        if (node.Series is null)
        {
            return;
        }

        node.Series.Visible = (bool)isChecked;
    }

    #endregion

    #region Commands

    private bool CanCheckAll()
    {
        return true;
    }

    [RelayCommand(CanExecute = nameof(CanCheckAll))]
    private void CheckAll()
    {
        // Dispatcher.Invoke runs the tree call on the UI thread and blocks until it finishes.
        Application.Current.Dispatcher.Invoke(() =>
        {
            TreeViewControl.CheckAllNodes();
        });
    }

    private bool CanUncheckAll()
    {
        return true;
    }

    [RelayCommand(CanExecute = nameof(CanUncheckAll))]
    private void UncheckAll()
    {
        Application.Current.Dispatcher.Invoke(() =>
        {
            TreeViewControl.UncheckAllNodes();
        });
    }

    private bool CanExpandAll()
    {
        return true;
    }

    [RelayCommand(CanExecute = nameof(CanExpandAll))]
    private void ExpandAll()
    {
        // Called without the dispatcher, so it relies on being invoked from the UI thread, as
        // commands bound in the view are.
        TreeViewControl.ExpandAllNodes();
    }

    private bool CanCollapseAll()
    {
        return true;
    }

    [RelayCommand(CanExecute = nameof(CanExpandAll))]
    private void CollapseAll()
    {
        TreeViewControl.CollapseAllNodes();
    }

    private bool CanLoadFileAsync(string parameter) => true;

    [RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
    private async Task LoadFileAsync(string filePath)
    {
        // A null or empty path returns before the wait indicator is shown.
        if (string.IsNullOrEmpty(filePath))
        {
            MessageBoxService?.Show("Please select a file.",
                "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // The finally block below hides the indicator again on success and on every caught
        // failure.
        WaitIndicatorVisibility = Visibility.Visible;

        resultPrefixDic = DataFileColumns.ResultPrefixDic
            .Where(kv => kv.Key == "Temperature"
                         || kv.Key == "Relative Humidity"
                         || kv.Key == "Absolute Humidity"
                         || kv.Key == "Surface Temperature")
            .ToDictionary(kv => kv.Key, kv => kv.Value);

        // Used as the stack group name, e.g. "C:\data\case1.csv" gives "case1".
        var filename = Path.GetFileNameWithoutExtension(filePath);

        // The load runs on a thread-pool thread and catches its own exceptions, so the awaited
        // task completes normally; UI changes inside AddChart go through the dispatcher.
        await Task.Run(() =>
        {
            try
            {
                TimeSeriesData tsData = TimeSeriesDataFactory.Load(filePath);

                // Both missing data and an empty room list are raised as ArgumentNullException so
                // they reach the "no LANVANIX results" message instead of the generic one.
                if (tsData is null)
                {
                    throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
                }

                TimeSeriesCase currentCase = TimeSeriesDataFactory.CreateRoomTempAndHumidityData(tsData.DataFrame, resultPrefixDic);

                if (currentCase.Rooms is null || currentCase.Rooms.Count == 0)
                {
                    throw new ArgumentNullException("currentCase.Rooms", "The data could not be loaded.");
                }

                // Set the date and time information
                var startDate = tsData.StartDate;
                var endDate = tsData.EndDate;
                var timeStep = tsData.TimeStep;

                currentCase.StartDate = startDate;
                currentCase.EndDate = endDate;
                // A missing time step makes .Value throw InvalidOperationException, which lands in
                // the generic catch below.
                currentCase.TimeStep = timeStep!.Value;

                // Handling case where humidity values go to less than 0 or more than 100
                foreach (var room in currentCase.Rooms)
                {
                    if (room.RelHumidity is not null && room.RelHumidity.Count > 0)
                    {
                        foreach (DoubleValue v in room.RelHumidity)
                        {
                            // Clamps in place on the DoubleValue objects, so the chart later draws
                            // the clamped values, e.g. -2.3 becomes 0 and 104.1 becomes 100.
                            if (v.Value < 0)
                            {
                                v.Value = 0;
                            }

                            if (v.Value > 100)
                            {
                                v.Value = 100;
                            }
                        }
                    }
                }

                // Whole range, its limits and the visual range all start at the file's full
                // period, so the chart opens showing every sample.
                Settings.Result.RoomTempAndHumidity.WholeRangeStart = startDate!.Value;
                Settings.Result.RoomTempAndHumidity.WholeRangeEnd = endDate!.Value;
                Settings.Result.RoomTempAndHumidity.WholeRangeStartLimit = startDate!.Value;
                Settings.Result.RoomTempAndHumidity.WholeRangeEndLimit = endDate!.Value;
                Settings.Result.RoomTempAndHumidity.VisualRangeStart = startDate!.Value;
                Settings.Result.RoomTempAndHumidity.VisualRangeEnd = endDate!.Value;

                currentCase.StackGroupName = filename; // Use filename as the group name

                // A duplicate room number throws ArgumentException here, reaching the generic
                // catch; CurrentFilePath is set only after AddChart succeeds.
                AddChart(currentCase);
                CurrentFilePath = filePath;

            }
            catch (ArgumentNullException ex)
            {
                // The full exception text follows the message after a carriage return.
                string message = "No LANVANIX calculation results were found in the file.\r" + ex.ToString();

                MessageBoxService?.Show(message,
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception ex)
            {
                MessageBoxService?.Show(ex.ToString(),
                    "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                WaitIndicatorVisibility = Visibility.Collapsed;
            }
        });
    }

    /// <summary>
    /// Builds every series and tree node for one case, replacing whatever the diagram and tree
    /// showed before.
    /// </summary>
    private void AddChart(TimeSeriesCase currentCase)
    {
        // Check for duplicate Room.No values
        var duplicateNumbers = currentCase.Rooms
            .GroupBy(x => x.No)
            .Where(x => x.Count() > 1)
            .Select(x => x.Key)
            .ToList();

        if (duplicateNumbers.Count > 0)
        {
            // E.g. room numbers 1, 2, 2, 3, 3 give "Room.No 2, 3 is duplicated."; the check runs
            // before anything is cleared, so the previous chart stays intact.
            throw new ArgumentException("Room.No " + string.Join(", ", duplicateNumbers) + " is duplicated.");
        }

        // using UI thread
        Application.Current.Dispatcher.Invoke(() =>
        {
            // The x-axis scale is derived from the case's time step.
            var manualTimeScale = LANVANIXViewer.Helpers.Utility.CreateManualDateTimeScaleOptions(currentCase.TimeStep);

            AxisX!.DateTimeScaleOptions = manualTimeScale;

            // Clearing both series and nodes makes a reload replace the previous file instead of
            // appending to it.
            RoomTempAndHumidityDiagram!.Series.Clear(); // Clear existing series if any
            Nodes!.Clear(); // Clear existing nodes if any

            // Not reset per room, so colours run through the palette across all rooms and wrap by
            // modulo, e.g. with 8 colours the ninth series reuses colour 0.
            int colorIndex = 0; // Index for the color palette

            Palette palette = ChartControl.Palette;

            foreach (Room room in currentCase.Rooms)
            {
                // Create a root node for the Room
                RoomTreeNode roomNode = RoomTreeNode.CreateWithCheckState(
                    name: $"Room {room.No}",
                    checkState: null,
                    document: null
                );

                // Only the first item should be checked
                bool isChecked = false;

                // check the first item in the collection 
                if (room == currentCase.Rooms.First())
                {
                    // The comparison is by reference with the first room, so only that room's
                    // series start visible.
                    isChecked = true;
                }

                // Add room temperature series
                if (room.Temperature is not null && room.Temperature.Count > 0)
                {
                    var color = palette[colorIndex % palette.Count].ToSolidColorBrush();

                    // Temperature and the surface temperatures below share the AxisyTemp axis;
                    // each quantity gets its own label prefix and format.
                    LANVANIXViewer.Helpers.Utility.AddSeries(roomNode, room.Temperature,
                        RoomTempAndHumidityDiagram, AxisyTemp!, "Temp.",
                        showSeries: isChecked, "{S}\t {V: #0.0} C", color);

                    colorIndex++;
                }

                if (room.RelHumidity is not null && room.RelHumidity.Count > 0)
                {
                    var color = palette[colorIndex % palette.Count].ToSolidColorBrush();

                    LANVANIXViewer.Helpers.Utility.AddSeries(roomNode, room.RelHumidity,
                        RoomTempAndHumidityDiagram, AxisyRelHumidity!, "RH",
                        showSeries: isChecked, "{S}\t {V: #0.0} %", color);

                    colorIndex++;
                }

                if (room.AbsHumidity is not null && room.AbsHumidity.Count > 0)
                {
                    var color = palette[colorIndex % palette.Count].ToSolidColorBrush();
                    LANVANIXViewer.Helpers.Utility.AddSeries(roomNode, room.AbsHumidity,
                        RoomTempAndHumidityDiagram, AxisyAbsHumidity!, "AH",
                        showSeries: isChecked, "{S}\t {V: #0.0} g/kg'", color);

                    colorIndex++;
                }

                // add surface temperature
                if (room.SurfaceTempDic is not null && room.SurfaceTempDic.Count > 0)
                {
                    // One series per dictionary entry, labelled "Surf " plus the entry's key.
                    foreach (var kvp in room.SurfaceTempDic)
                    {
                        var color = palette[colorIndex % palette.Count].ToSolidColorBrush();
                        LANVANIXViewer.Helpers.Utility.AddSeries(roomNode, kvp.Value,
                            RoomTempAndHumidityDiagram, AxisyTemp!, "Surf " + kvp.Key,
                            showSeries: isChecked, "{S}\t {V: #0.0} C", color);

                        colorIndex++;
                    }
                }

                // A room left with no children after the checks above is not added to the tree.
                if (roomNode.Children.Count > 0)
                {
                    // Set checkbox state of the root node
                    bool? checkState = LANVANIXViewer.Helpers.Utility.GetChildrenCheckState(roomNode);

                    // A non-null value also cascades to every child through the RoomTreeNode
                    // setter; a null result changes nothing, since the node was created with null.
                    roomNode.IsChecked = checkState;

                    Nodes.Add(roomNode);
                }
            }
        });
    }

    #endregion
}
