/*
 * Loads result files, works out total sensible and latent heat for a heating period and a cooling
 * period, and draws them as stacked bars in two DevExpress diagrams, one bar per loaded file.
 * LoadFileAsync checks the file name and date range, fits the period settings inside the data, and
 * builds a case on a background thread. AddChart then checks the room numbers, totals the checked
 * rooms and adds the series; UpdatePeriodicLoadSeries moves the chart work onto the UI dispatcher.
 * stackGroupNames, periodicLoadCases and RoomItems are shared: every file after the first must
 * match its date range and room numbers, until ClearChart empties all three.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.ViewModels.ResultAnalysis;
using LANVANIXViewer.Settings;
using System.Collections.Generic;
using System.Windows.Media;
using System.Linq;
using DevExpress.Xpf.Charts;
using System.Windows.Data;
using System.Windows;

namespace LANVANIXViewer.ViewModels;

public partial class PeriodicHeatLoadPageViewModel : BasePageViewModel
{
    public PeriodicHeatLoadPageViewModel()
    {
        // Period bounds and range limits are read from and written back to the shared settings
        // instance, so the chosen periods are common to every loaded file.
        Settings = LANVANIXViewer.Settings.Settings.Instance;
        PageTitle = "Periodic Heat Load";
        PageDescription = "Charts total sensible and latent heating/cooling loads over selected periods.";
        RoomItems = new ObservableCollection<RoomItem>();
    }

    Dictionary<string, Dictionary<string, ObservableCollection<CellData>>> heatMapDataListDic;
    [ObservableProperty]
    private ObservableCollection<RoomItem> _roomItems;

    Dictionary<string, string> resultPrefixDic;
    [ObservableProperty]
    private XYDiagram2D _heatingLoadDiagram;
    [ObservableProperty]
    private XYDiagram2D _coolingLoadDiagram;
    List<PeriodicLoadCase> periodicLoadCases = new List<PeriodicLoadCase>();

    /// <summary>
    /// Only a null path disables loading; an empty string still runs the command and is rejected
    /// inside LoadFileAsync.
    /// </summary>
    private bool CanLoadFileAsync(string? parameter)
    {
        if (parameter == null) return false;
        return true;
    }

    [RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
    private async Task LoadFileAsync(string filePath)
    {
        if (string.IsNullOrEmpty(filePath))
        {
            MessageBoxService?.Show("Please select a file.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        // The name without folder or extension is both the duplicate key and the stack group shown
        // under the bar, so two files with the same name in different folders count as duplicates.
        string filename = Path.GetFileNameWithoutExtension(filePath);

        // Add filename to stackGroupNames if not exists
        if (stackGroupNames.Any(c => c == filename))
        {
            string message = "Files with the same name cannot be opened at the same time.";
            message += $"\n\tFile : {filename}";
            MessageBoxService?.Show(message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        // The name is reserved before the background work starts; each catch block below removes
        // the last entry again, which is this name as long as no other load has added one since.
        stackGroupNames.Add(filename);


        WaitIndicatorVisibility = Visibility.Visible;

        // Only the sensible and latent entries are kept, and the field is reused by ReloadChart so
        // a reload builds cases from the same prefixes.
        resultPrefixDic =
            LANVANIX.CSVParser.Models.DataFileColumns.ResultPrefixDic
            .Where(kv => kv.Key == "Sensible Heat" || kv.Key == "Latent Heat")
            .ToDictionary(kv => kv.Key, kv => kv.Value);

        // Run the time-consuming operation on a background thread.
        await Task.Run(() =>
        {
            try
            {
                var tsData = TimeSeriesDataFactory.Load(filePath);
                if (tsData == null) throw new ArgumentNullException("tsData", "The data could not be loaded.");

                var startDate = tsData.StartDate;
                var endDate = tsData.EndDate;
                var timeStep = tsData.TimeStep;

                // The first stored case sets the reference range; a file whose start or end date
                // differs throws InvalidOperationException, which the second catch reports and
                // then rolls back the name.
                if (periodicLoadCases.Count > 0)
                {
                    if (periodicLoadCases[0].TimeSeriesData.StartDate != startDate ||
                        periodicLoadCases[0].TimeSeriesData.EndDate != endDate)
                    {
                        throw new InvalidOperationException(
                            $"The time range of the data is different from the existing data.\n" +
                            $"\tStart Date : {periodicLoadCases[0].TimeSeriesData.StartDate} - {startDate}\n" +
                            $"\tEnd Date : {periodicLoadCases[0].TimeSeriesData.EndDate} - {endDate}\n"
                        );
                    }
                }

                // Collects one line for each period bound that was moved, and is shown only after
                // the case has been added successfully.
                var updateMessage = "";
                // Set the heating/cooling period of settings
                // If the start date of the heating period is outside the range of the data, update it to the beginning of the data
                if (Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeStart < startDate || Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeStart > endDate)
                {
                    Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeStart = startDate.Value;
                    updateMessage += "The start date of the heating period has been updated to the beginning of the data.\n";
                }

                // If the end date of the heating period is outside the range of the data, update it to the end of the data
                if (Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeEnd < startDate || Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeEnd > endDate)
                {
                    Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeEnd = endDate.Value;
                    updateMessage += "The end date of the heating period has been updated to the end of the data.\n";
                }

                // If the start date of the cooling period is outside the range of the data, update it to the beginning of the data
                if (Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeStart < startDate || Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeStart > endDate)
                {
                    Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeStart = startDate.Value;
                    updateMessage += "The start date of the cooling period has been updated to the beginning of the data.\n";
                }

                // If the end date of the cooling period is outside the range of the data, update it to the end of the data
                if (Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeEnd < startDate || Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeEnd > endDate)
                {
                    Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeEnd = endDate.Value;
                    updateMessage += "The end date of the cooling period has been updated to the end of the data.\n";
                }

                // Set the time range of the data to the settings
                // It update the time range of heating/cooling period range sliders.
                Settings.Result.PeriodicHeatLoad.WholeRangeStartLimit = startDate.Value;
                Settings.Result.PeriodicHeatLoad.WholeRangeEndLimit = endDate.Value;


                // The periods are built after the clamping above, so they always use bounds that
                // lie inside this file's data range.
                var heatingPeriod = new Period(
                    Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeStart,
                    Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeEnd);
                var coolingPeriod = new Period(
                    Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeStart,
                    Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeEnd
                );

                // The factory splits the time series into heating and cooling period loads per
                // room; the new case gets the file name as its stack group before AddChart uses it
                // for labels.
                var currentCase = TimeSeriesDataFactory.CreatePeriodicHeatLoadData(
                    tsData: tsData,
                    resultPrefixDic: resultPrefixDic,
                    heating: heatingPeriod,
                    cooling: coolingPeriod
                );
                currentCase.StackGroupName = filename;

                if (currentCase.CoolingPeriodLoad.Rooms == null && currentCase.HeatingPeriodLoad.Rooms.Count == 0)
                {
                    throw new ArgumentNullException("currentCase.Rooms", "The data could not be loaded.");
                }

                if (currentCase.CoolingPeriodLoad.Rooms.Count == 0 && currentCase.HeatingPeriodLoad.Rooms.Count == 0)
                {
                    throw new ArgumentNullException("currentCase.Rooms", "The data could not be loaded.");
                }

                // AddChart runs before the case is stored, so if its room checks throw an
                // ArgumentException, which lands in the general catch, the case is never added and
                // the name is rolled back.
                AddChart(currentCase);

                if (periodicLoadCases == null) periodicLoadCases = new List<PeriodicLoadCase>();

                // The path and series are stored only after the chart is drawn; ReloadChart
                // depends on TimeSeriesData being set on every stored case.
                currentCase.FilePath = filePath;
                currentCase.TimeSeriesData = tsData;
                periodicLoadCases.Add(currentCase);
                CurrentFilePath = filePath;
                if (updateMessage != "") MessageBoxService?.Show(updateMessage, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (ArgumentNullException e)
            {
                string errorMessage = "No LANVANIX calculation results were found in the file.\r" + e.ToString();
                MessageBoxService?.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Remove the last added filename from stackGroupNames
                if (stackGroupNames.Count > 0) stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                return;
            }
            catch (InvalidOperationException e)
            {
                string errorMessage = "An error occurred while loading LANVANIX data.\r" + e.ToString();
                MessageBoxService?.Show(errorMessage, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Remove the last added filename from stackGroupNames
                if (stackGroupNames.Count > 0) stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                return;
            }
            catch (Exception ex)
            {
                MessageBoxService?.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Remove the last added filename from stackGroupNames
                if (stackGroupNames.Count > 0) stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                return;
            }
            finally
            {
                WaitIndicatorVisibility = Visibility.Collapsed;

            }
        });

        // Notify commands to re-evaluate their CanExecute state.
        // This is now thread-safe as they are called on the UI thread.
        SelectAllCommand.NotifyCanExecuteChanged();
        UnselectAllCommand.NotifyCanExecuteChanged();
        ClearChartCommand.NotifyCanExecuteChanged();
        ReloadChartCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// Checks that the case's rooms fit the rooms already listed, then totals the checked rooms and
    /// adds four series to each diagram. For example, if heating rooms are numbered 1, 2, 2, the
    /// group for 2 has two entries and the message names room 2.
    /// </summary>
    private void AddChart(PeriodicLoadCase currentCase)
    {
        List<int> duplicatedRoomNos = currentCase.HeatingPeriodLoad.Rooms.GroupBy(x => x.No)
            .Where(x => x.Count() > 1)
            .Select(x => x.Key).ToList();
        if (duplicatedRoomNos.Count > 0)
        {
            throw new ArgumentException("Room.No " + string.Join(", ", duplicatedRoomNos) + " in the heating period is duplicated.");
        }

        duplicatedRoomNos = currentCase.CoolingPeriodLoad.Rooms.GroupBy(x => x.No)
            .Where(x => x.Count() > 1)
            .Select(x => x.Key).ToList();
        if (duplicatedRoomNos.Count > 0)
        {
            throw new ArgumentException("Room.No " + string.Join(", ", duplicatedRoomNos) + " in the cooling period is duplicated.");
        }

        // Each period must list the same number of rooms; only the heating rooms are used below to
        // build the room list.
        if (currentCase.HeatingPeriodLoad.Rooms.Count != currentCase.CoolingPeriodLoad.Rooms.Count)
        {
            throw new ArgumentException("The number of rooms in the heating period and the cooling period does not match.");
        }

        // Distinct, sorted numbers give the check list its order, and every room starts checked.
        var roomNos = currentCase.HeatingPeriodLoad.Rooms.Select(x => x.No).Distinct().ToList();
        roomNos.Sort();
        ObservableCollection<RoomItem> newRoomItems = new ObservableCollection<RoomItem>();
        foreach (var roomNo in roomNos)
        {
            newRoomItems.Add(new RoomItem { No = roomNo, Name = $"Room {roomNo}", IsChecked = true});
        }

        // If the existing room items are empty, use the new room items
        if (RoomItems == null || RoomItems.Count == 0)
        {
            RoomItems = newRoomItems;
        }
        else
        {
            // Check if the room numbers are the same
            if (RoomItems.Count != roomNos.Count)
            {
                throw new ArgumentException($"The number of rooms does not match between the existing case and the new case.");
            }

            // List of room items in the existing case that are not in the new case
            List<RoomItem> notFoundRoomItems = new List<RoomItem>();
            foreach (var roomItem in RoomItems)
            {
                // Find the room item by number in the new room items
                var foundRoomItem = newRoomItems.FirstOrDefault(x => x.No == roomItem.No);
                if (foundRoomItem == null)
                {
                    // If not found, add to notFoundRoomItems
                    notFoundRoomItems.Add(roomItem);
                }
            }
            // If there are room items that are not found, throw an exception
            if (notFoundRoomItems.Count > 0)
            {
                throw new ArgumentException("Room.No " + string.Join(", ", notFoundRoomItems.Select(x => x.No)) + " is not found in the new case.");
            }
        }

        // The totals include only checked rooms, so a file loaded after some rooms were unchecked
        // matches the bars already drawn.
        var roomNosToShow = RoomItems.Where(x => x.IsChecked).Select(x => x.No).ToList();
        currentCase.HeatingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(currentCase.HeatingPeriodLoad, roomNosToShow);
        currentCase.CoolingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(currentCase.CoolingPeriodLoad,roomNosToShow);

        UpdatePeriodicLoadSeries(currentCase.HeatingPeriodLoad, currentCase.StackGroupName, HeatingLoadDiagram);
        UpdatePeriodicLoadSeries(currentCase.CoolingPeriodLoad, currentCase.StackGroupName, CoolingLoadDiagram);
    }

    /// <summary>
    /// Reload needs at least one stored case to rebuild from.
    /// </summary>
    private bool CanReloadChart()
    {
        if (periodicLoadCases == null) return false;
        if (periodicLoadCases.Count == 0) return false;
        return true;
    }

    /// <summary>
    /// Rebuilds every bar from the stored time series, using the period bounds now in the settings,
    /// for example after the period sliders were moved.
    /// </summary>
    [RelayCommand(CanExecute = nameof(CanReloadChart))]
    private async Task ReloadChart()
    {
        WaitIndicatorVisibility = Visibility.Visible;
        // The old series are cleared on the UI thread before the background loop starts adding new
        // ones through the dispatcher.
        CoolingLoadDiagram.Series.Clear();
        HeatingLoadDiagram.Series.Clear();

        // Run the time-consuming operation on a background thread.
        await Task.Run(() =>
        {
            try
            {
                foreach (var periodicLoadCase in periodicLoadCases)
                {
                    var heatingPeriod = new Period(
                        Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeStart,
                        Settings.Result.PeriodicHeatLoad.HeatingPeriodRangeEnd);
                    var coolingPeriod = new Period(
                        Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeStart,
                        Settings.Result.PeriodicHeatLoad.CoolingPeriodRangeEnd
                    );

                    // A fresh case is built for each stored file, and its stack group name is
                    // copied over so the bars keep their file labels.
                    var currentCase = TimeSeriesDataFactory.CreatePeriodicHeatLoadData(
                        tsData: periodicLoadCase.TimeSeriesData,
                        resultPrefixDic: resultPrefixDic,
                        heating: heatingPeriod,
                        cooling: coolingPeriod
                    );
                    currentCase.StackGroupName = periodicLoadCase.StackGroupName;
                    // The stored case takes the recomputed period loads, so later ItemChecked
                    // totals use the new periods.
                    periodicLoadCase.HeatingPeriodLoad = currentCase.HeatingPeriodLoad;
                    periodicLoadCase.CoolingPeriodLoad = currentCase.CoolingPeriodLoad;
                    // AddChart checks the rebuilt rooms against the current RoomItems, which are
                    // not empty at this point, so the check states stay as they were.
                    AddChart(currentCase);
                }
            }
            catch (Exception ex)
            {
                MessageBoxService?.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            finally
            {
                WaitIndicatorVisibility = Visibility.Collapsed;

            }
        });
        ReloadChartCommand.NotifyCanExecuteChanged();
    }


    /// <summary>
    /// Builds one series holding one load component. Series that share the same StackedGroup stack
    /// on one bar, and different groups stand side by side, so each file becomes one bar of four
    /// stacked parts.
    /// </summary>
    private void AddSeries(XYDiagram2D diagram,
        string displayName, SolidColorBrush brush,
        string stackGroup, string toolTipPointPattern,
        IEnumerable<HeatLoad> heatLoad, Func<HeatLoad, double> valueSelector)
    {
        BarSideBySideStackedSeries2D series = new()
        {
            Brush = brush,
            BarWidth = 0.5,
            DisplayName = displayName,
            StackedGroup = stackGroup,
            ToolTipEnabled = false,
            ToolTipPointPattern = toolTipPointPattern,
            Model = new BorderlessSimpleBar2DModel(),
            Label = new SeriesLabel()
            {
                TextPattern = "{V:0.000}",
            },
            CrosshairLabelPattern = "{S} :\t {V:0.000} GJ"
        };
        // Value labels are shown or hidden together with the ShowValueLabels setting, through a
        // two-way binding on the settings object.
        series.SetBinding(
            Series.LabelsVisibilityProperty,
            new Binding(nameof(LANVANIXViewer.Settings.Settings.Instance.Result.PeriodicHeatLoad.ShowValueLabels))
            {
                Source = Settings.Result.PeriodicHeatLoad,
                Mode = BindingMode.TwoWay
            });

        // If the number of heatLoad is only one, add group name as a point value.
        if (heatLoad.Count() == 1)
        {
            var value = valueSelector(heatLoad.First());
            series.Points.Add(new SeriesPoint(stackGroup, value));
        }
        else
        {
            foreach (var load in heatLoad)
            {
                string argument = "";
                var value = valueSelector(load);
                series.Points.Add(new SeriesPoint(argument, value));
            }
        }

        diagram.Series.Add(series);
    }


    /// <summary>
    /// The two red shades are the heating parts and the two blue shades the cooling parts; in each
    /// pair the lighter shade is latent load.
    /// </summary>
    private static readonly SolidColorBrush HeatingSensibleLoadBrush
        = new SolidColorBrush(Color.FromArgb(255, 245, 0, 21));
    private static readonly SolidColorBrush HeatingLatentLoadBrush
        = new SolidColorBrush(Color.FromArgb(255, 246, 99, 104));
    private static readonly SolidColorBrush CoolingSensibleLoadBrush
        = new SolidColorBrush(Color.FromArgb(255, 74, 155, 251));
    private static readonly SolidColorBrush CoolingLatentLoadBrush
        = new SolidColorBrush(Color.FromArgb(255, 118, 205, 252));

    /// <summary>
    /// Both diagrams receive all four components of the period's total, so a heating period can
    /// still show cooling load and the other way round.
    /// </summary>
    private void UpdatePeriodicLoadSeries(PeriodicLoad periodLoad, string stackGroup, XYDiagram2D diagram)
    {
        // Invoke runs the series work on the UI thread and waits for it, because AddChart is
        // called from the Task.Run work in loading and reloading.
        App.Current.Dispatcher.Invoke(() =>
        {
            string toolTipPointPattern = "{}{A}, {G}, {S} :{V}";
            List<HeatLoad> totalLoads = new List<HeatLoad>();
            // Add the total load of the periodic load
            totalLoads.Add(periodLoad.TotalHeatLoad);

            AddLoadSeries(diagram, stackGroup, toolTipPointPattern, totalLoads);
        });
    }

    /// <summary>
    /// The order of these four calls sets the stacking order of the parts within each bar.
    /// </summary>
    private void AddLoadSeries(XYDiagram2D diagram, string stackGroup, string toolTipPointPattern, IEnumerable<HeatLoad> totalLoads)
    {
        AddSeries(diagram, $"{stackGroup} - Heating Sensible Load", HeatingSensibleLoadBrush, stackGroup, toolTipPointPattern, totalLoads, load => load.HeatingSensibleLoad);
        AddSeries(diagram, $"{stackGroup} - Heating Latent Load", HeatingLatentLoadBrush, stackGroup, toolTipPointPattern, totalLoads, load => load.HeatingLatentLoad);
        AddSeries(diagram, $"{stackGroup} - Cooling Sensible Load", CoolingSensibleLoadBrush, stackGroup, toolTipPointPattern, totalLoads, load => load.CoolingSensibleLoad);
        AddSeries(diagram, $"{stackGroup} - Cooling Latent Load", CoolingLatentLoadBrush, stackGroup, toolTipPointPattern, totalLoads, load => load.CoolingLatentLoad);
    }

    /// <summary>
    /// Rebuilds every bar from the IsChecked flags of all items and reads nothing from its
    /// argument, so SelectAll and UnselectAll pass null.
    /// </summary>
    [RelayCommand]
    private void ItemChecked(RoomItem roomItem)
    {
        HeatingLoadDiagram.Series.Clear();
        CoolingLoadDiagram.Series.Clear();

        // Collect the room numbers of the checked items
        var roomNosToShow = RoomItems.Where(x => x.IsChecked).Select(x => x.No).ToList();

        foreach (var periodicLoadCase in periodicLoadCases)
        {
            periodicLoadCase.HeatingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(periodicLoadCase.HeatingPeriodLoad, roomNosToShow);
            periodicLoadCase.CoolingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(periodicLoadCase.CoolingPeriodLoad, roomNosToShow);

            // Stored cases always have a stack group set in LoadFileAsync; the fallback text only
            // labels a bar that somehow lacks one.
            string stackGroup = periodicLoadCase.StackGroupName ?? "NO STACK GROUP NAME";

            UpdatePeriodicLoadSeries(periodicLoadCase.HeatingPeriodLoad, stackGroup, HeatingLoadDiagram);
            UpdatePeriodicLoadSeries(periodicLoadCase.CoolingPeriodLoad, stackGroup, CoolingLoadDiagram);
        }

        // Select All and Unselect All depend on the check states, so both are refreshed after
        // every change.
        SelectAllCommand.NotifyCanExecuteChanged();
        UnselectAllCommand.NotifyCanExecuteChanged();
    }

    /// <summary>
    /// With an empty room list, All returns true, so Select All stays disabled until a file is
    /// loaded.
    /// </summary>
    private bool CanSelectAll()
    {
        if (RoomItems.All(x => x.IsChecked)) return false;
        return true;
    }
    [RelayCommand(CanExecute = nameof(CanSelectAll))]
    private void SelectAll()
    {
        foreach (var roomItem in RoomItems)
        {
            roomItem.IsChecked = true;
        }
        ItemChecked(null);
    }
    /// <summary>
    /// Unselect All is likewise disabled on an empty list and when no room is checked.
    /// </summary>
    private bool CanUnselectAll()
    {
        if (RoomItems.All(x => !x.IsChecked)) return false;
        return true;
    }
    [RelayCommand(CanExecute = nameof(CanUnselectAll))]
    private void UnselectAll()
    {
        foreach (var roomItem in RoomItems)
        {
            roomItem.IsChecked = false;
        }
        ItemChecked(null);
    }

    /// <summary>
    /// Holds the stack group names of the loaded files, in load order, so rollback can remove the
    /// last one.
    /// </summary>
    List<string> stackGroupNames = new List<string>();
    /// <summary>
    /// Clearing is enabled once the first successful load has filled the room list.
    /// </summary>
    private bool CanClearChart()
    {
        if (RoomItems == null) return false;
        if (RoomItems.Count == 0) return false;
        return true;
    }
    [RelayCommand(CanExecute = nameof(CanClearChart))]
    private void ClearChart()
    {
        HeatingLoadDiagram.Series.Clear();
        CoolingLoadDiagram.Series.Clear();

        // Emptying all three lists makes the next load act as the first: any file name may be
        // reused, any date range is accepted, and a new room list is built.
        stackGroupNames.Clear();
        RoomItems.Clear();
        periodicLoadCases.Clear();

        // All four commands depend on the state cleared here, so each one re-evaluates whether it
        // can run.
        ClearChartCommand.NotifyCanExecuteChanged();
        UnselectAllCommand.NotifyCanExecuteChanged();
        SelectAllCommand.NotifyCanExecuteChanged();
        ReloadChartCommand.NotifyCanExecuteChanged();
    }
}
