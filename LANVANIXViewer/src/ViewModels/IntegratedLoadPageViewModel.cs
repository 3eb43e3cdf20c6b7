/*
 * Loads LANVANIX result files one at a time and integrates their ventilation, transmitted heat and
 * solar gain loads over the configured integration period. It draws the results as stacked bars in
 * a heating diagram and a cooling diagram, with one stack group per file. LoadFileAsync checks the
 * file name and time range on a worker thread. AddChart then checks room numbers against the
 * shared RoomItems list, totals the checked rooms and passes the totals to
 * UpdatePeriodicLoadSeries, which builds the series on the UI dispatcher. Loaded cases stay in
 * periodicLoadCases, so ItemChecked and ReloadChart can rebuild both diagrams; ClearChart resets
 * all of this shared state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Settings;
using LANVANIXViewer.ViewModels.ResultAnalysis;

namespace LANVANIXViewer.ViewModels
{
    public partial class IntegratedLoadPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Room checklist shared by every loaded file: the first file defines it, later files must
        /// have exactly the same room numbers, and each room's IsChecked decides whether it counts
        /// toward the totals.
        /// </summary>
        [ObservableProperty]
        private ObservableCollection<RoomItem> _roomItems;

        /// <summary>
        /// One fixed fill per load component, shared by all stack groups, so a component has the
        /// same color in every file's bar.
        /// </summary>
        private static readonly SolidColorBrush HeatTransmissionPositiveLoadBrush = new(Color.FromArgb(255, 196, 64, 44));
        private static readonly SolidColorBrush HeatTransmissionNegativeLoadBrush = new(Color.FromArgb(255, 130, 172, 206));
        private static readonly SolidColorBrush VentilationPositiveLoadBrush = new(Color.FromArgb(255, 226, 117, 74));
        private static readonly SolidColorBrush VentilationNegativeLoadBrush = new(Color.FromArgb(255, 181, 216, 232));
        private static readonly SolidColorBrush SolarLoadBrush = new(Color.FromArgb(255, 249, 224, 152));

        /// <summary>
        /// The three result prefixes used for integration, rebuilt on each load and reused by
        /// ReloadChart, which can only run once a load has succeeded.
        /// </summary>
        private Dictionary<string, string> resultPrefixDic;

        /// <summary>
        /// One entry per successfully loaded file, in load order; entry 0 is the reference for the
        /// time range check on later files.
        /// </summary>
        private List<PeriodicLoadCase> periodicLoadCases = [];
        /// <summary>
        /// File names without extension, used as stack group names and series name prefixes; a name
        /// is added before parsing and removed again if loading fails.
        /// </summary>
        private List<string> stackGroupNames = [];

        /// <summary>
        /// Diagrams are used directly when adding or clearing series, so they must be assigned
        /// before any load or selection command runs.
        /// </summary>
        [ObservableProperty]
        private XYDiagram2D _integratedHeatingDiagram;
        [ObservableProperty]
        private XYDiagram2D _integratedCoolingDiagram;

        public IntegratedLoadPageViewModel()
        {
            Settings = LANVANIXViewer.Settings.Settings.Instance;
            PageTitle = "Integrated Load";
            PageDescription = "Charts integrated heating/cooling loads from transmission, solar gain, and ventilation.";

            // Starting empty lets the first AddChart adopt the first file's room list.
            RoomItems = [];
        }

        /// <summary>
        /// Only null is rejected here; an empty path passes and is reported inside LoadFileAsync.
        /// </summary>
        private bool CanLoadFileAsync(string parameter)
        {
            if (parameter is null) return false;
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

            var filename = Path.GetFileNameWithoutExtension(filePath);
            // Names are compared without folder and extension, so for example case1.csv and
            // case1.txt in different folders both give "case1" and the second is refused, because
            // equal names would merge into one stack group.
            if (stackGroupNames.Any(c => c == filename))
            {
                string info = "Files with the same name cannot be opened at the same time.";
                info += $"\n\tFile : {filename}";
                MessageBoxService?.Show(info, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The name is recorded before the worker task starts; every catch block below removes
            // the last entry so the same file can be tried again.
            stackGroupNames.Add(filename);

            WaitIndicatorVisibility = Visibility.Visible;

            resultPrefixDic = DataFileColumns.ResultPrefixDic
                .Where(kv => kv.Key == "Ventilation Load" || kv.Key == "Transmitted Heat Load" || kv.Key == "Solar Heat Gain")
                .ToDictionary(kv => kv.Key, kv => kv.Value);

            // Parsing and integration run off the UI thread; chart objects are created later
            // through the dispatcher in UpdatePeriodicLoadSeries.
            await Task.Run(() =>
            {
                try
                {
                    var tsData = TimeSeriesDataFactory.Load(filePath);
                    // Thrown as ArgumentNullException so it lands in the first catch and is shown
                    // as "no results found".
                    if (tsData is null) throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
                    var start = tsData.StartDate;
                    var end = tsData.EndDate;
                    var timeStep = tsData.TimeStep;

                    // Every file after the first must have the same StartDate and EndDate as the
                    // first one; the time step is not compared.
                    if (periodicLoadCases.Count > 0)
                    {
                        if ((periodicLoadCases[0].TimeSeriesData.StartDate != start)
                            || (periodicLoadCases[0].TimeSeriesData.EndDate != end))
                        {
                            throw new InvalidOperationException(
                                $"The time range of the data is different from the existing data.\n" +
                                $"\tStart Date : {periodicLoadCases[0].TimeSeriesData.StartDate} - {start}\n" +
                                $"\tEnd Date : {periodicLoadCases[0].TimeSeriesData.EndDate} - {end}\n");
                        }
                    }

                    var errorMessage = "";
                    // Each bound of the integration period is clamped separately to the data
                    // range; for example, data running from Jan 1 to Dec 31 with a configured
                    // start before Jan 1 gets its start reset to Jan 1, and the user is told once
                    // loading finishes.
                    if ((Settings.Result.IntegratedLoad.IntegrationPeriodRangeStart < start)
                        || (Settings.Result.IntegratedLoad.IntegrationPeriodRangeStart > end))
                    {
                        Settings.Result.IntegratedLoad.IntegrationPeriodRangeStart = start.Value;
                        errorMessage += "The start date of the Integration period has been updated to the beginning of the data.\n";
                    }
                    if ((Settings.Result.IntegratedLoad.IntegrationPeriodRangeEnd < start)
                        || (Settings.Result.IntegratedLoad.IntegrationPeriodRangeEnd > end))
                    {
                        Settings.Result.IntegratedLoad.IntegrationPeriodRangeEnd = end.Value;
                        errorMessage += "The end date of the Integration period has been updated to the end of the data.\n";
                    }

                    // Stores the data range as the allowed limits for the integration period
                    // settings.
                    Settings.Result.IntegratedLoad.WholeRangeStartLimit = start.Value;
                    Settings.Result.IntegratedLoad.WholeRangeEndLimit = end.Value;

                    //Load Datafile, Which is Specified Integration Period 
                    var period = new Period(Settings.Result.IntegratedLoad.IntegrationPeriodRangeStart, Settings.Result.IntegratedLoad.IntegrationPeriodRangeEnd);
                    // Integrates the three selected result groups over the clamped period,
                    // producing separate heating and cooling period loads.
                    var currentCase = TimeSeriesDataFactory.CreateIntegratedLoadData(tsData, resultPrefixDic, period);
                    currentCase.StackGroupName = filename;
                    // An empty room set in both periods is treated like missing data and goes to
                    // the "no results" message.
                    if (currentCase.CoolingPeriodLoad.Rooms is null
                        && currentCase.HeatingPeriodLoad.Rooms.Count == 0) throw new ArgumentNullException("currentCase.Rooms", "The data could not be loaded.");
                    if (currentCase.CoolingPeriodLoad.Rooms.Count == 0
                        && currentCase.HeatingPeriodLoad.Rooms.Count == 0) throw new ArgumentNullException("currentCase.Rooms", "The data could not be loaded.");

                    // AddChart runs before the case is stored, so if the room checks reject the
                    // file, periodicLoadCases stays unchanged and no series have been added.
                    AddChart(currentCase);

                    periodicLoadCases ??= [];
                    currentCase.FilePath = filePath;
                    // Keeping the parsed data lets ReloadChart integrate again over a new period
                    // without reading the file a second time.
                    currentCase.TimeSeriesData = tsData;
                    periodicLoadCases.Add(currentCase);

                    CurrentFilePath = filePath;
                    // The clamping notice is shown only after a successful load.
                    if (errorMessage != "") MessageBoxService?.Show(errorMessage, "Information", MessageBoxButton.OK, MessageBoxImage.Information);
                }
                catch (ArgumentNullException ex)
                {
                    // Must stay ahead of the general catch: ArgumentException from AddChart is not
                    // an ArgumentNullException, so room mismatches fall through to the last catch
                    // instead.
                    var message = "No LANVANIX calculation results were found in the file.\r" + ex.ToString();
                    MessageBoxService?.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    if (stackGroupNames.Count > 0)
                    {
                        stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                    }
                }
                catch (InvalidOperationException ex)
                {
                    var message = "An error occurred while loading LANVANIX data.\r" + ex.ToString();
                    MessageBoxService?.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    if (stackGroupNames.Count > 0)
                    {
                        stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxService?.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    if (stackGroupNames.Count > 0)
                    {
                        stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                    }
                }
                finally
                {
                    // Runs on both success and failure so the indicator never stays visible.
                    WaitIndicatorVisibility = Visibility.Collapsed;
                }
            }
            );

            // Room list and case list may have changed, so all dependent commands re-evaluate
            // their CanExecute state.
            SelectAllCommand.NotifyCanExecuteChanged();
            UnselectAllCommand.NotifyCanExecuteChanged();
            ClearChartCommand.NotifyCanExecuteChanged();
            ReloadChartCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Checks the new case's rooms, merges them with the shared checklist, totals the checked
        /// rooms and draws the case. For example, if the existing rooms are 1, 2, 3 and the new
        /// case has 1, 2, 4, the counts match but room 3 is missing, so it throws "Room.No 3 is not
        /// found in the new case."
        /// </summary>
        private void AddChart(PeriodicLoadCase currentCase)
        {
            // A room number may appear only once per period; otherwise the per-room selection
            // would be ambiguous.
            var heatingDuplicateNos = currentCase.HeatingPeriodLoad.Rooms
                .GroupBy(x => x.No)
                .Where(x => x.Count() > 1)
                .Select(x => x.Key)
                .ToList();
            if (heatingDuplicateNos.Count > 0)
            {
                throw new ArgumentException($"Room.No {string.Join(", ", heatingDuplicateNos)} in the heating period is duplicated.");
            }

            var coolingDuplicateNos = currentCase.CoolingPeriodLoad.Rooms
                .GroupBy(x => x.No)
                .Where(x => x.Count() > 1)
                .Select(x => x.Key)
                .ToList();
            if (coolingDuplicateNos.Count > 0)
            {
                throw new ArgumentException($"Room.No {string.Join(", ", coolingDuplicateNos)} in the cooling period is duplicated.");
            }

            // Heating and cooling must list the same number of rooms, because the checklist is
            // built from the heating period only.
            if (currentCase.HeatingPeriodLoad.Rooms.Count != currentCase.CoolingPeriodLoad.Rooms.Count)
            {
                throw new ArgumentException("The number of rooms in the heating period and the cooling period does not match.");
            }

            // Sorted room numbers from the heating period give the checklist order.
            var roomNoList = currentCase.HeatingPeriodLoad.Rooms.Select(x => x.No).Distinct().ToList();
            roomNoList.Sort();

            var roomNoItems = new ObservableCollection<RoomItem>();
            foreach (var roomNo in roomNoList)
            {
                roomNoItems.Add(new RoomItem { No = roomNo, Name = $"Room {roomNo}", IsChecked = true });
            }

            if ((RoomItems is null) || (RoomItems.Count == 0))
            {
                // The first case replaces the whole collection through the generated property, so
                // bindings see the new list.
                RoomItems = roomNoItems;
            }
            else
            {
                if (RoomItems.Count != roomNoList.Count)
                {
                    throw new ArgumentException("The number of rooms does not match between the existing case and the new case.");
                }

                var notFoundRooms = new List<RoomItem>();
                foreach (var roomItem in RoomItems)
                {
                    var foundRoom = roomNoItems.FirstOrDefault(x => x.No == roomItem.No);
                    if (foundRoom is null)
                    {
                        notFoundRooms.Add(roomItem);
                    }
                }

                if (notFoundRooms.Count > 0)
                {
                    throw new ArgumentException($"Room.No {string.Join(", ", notFoundRooms.Select(x => x.No))} is not found in the new case.");
                }
            }

            // Uses the existing checklist state, so a room unchecked before this load is also left
            // out of the new file's totals.
            var checkedRoomNos = RoomItems.Where(x => x.IsChecked).Select(x => x.No).ToList();

            // Totals are stored on the case so ItemChecked and ReloadChart can recompute them for
            // a different selection.
            currentCase.HeatingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(currentCase.HeatingPeriodLoad, checkedRoomNos);
            currentCase.CoolingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(currentCase.CoolingPeriodLoad, checkedRoomNos);
            UpdatePeriodicLoadSeries(
                currentCase.HeatingPeriodLoad,
                currentCase.CoolingPeriodLoad,
                currentCase.StackGroupName,
                IntegratedHeatingDiagram,
                IntegratedCoolingDiagram);
        }

        private void UpdatePeriodicLoadSeries(
            PeriodicLoad heatingPeriodLoad,
            PeriodicLoad coolingPeriodLoad,
            string stackGroup,
            XYDiagram2D heatingDiagram,
            XYDiagram2D coolingDiagram)
        {
            // Dispatcher.Invoke is synchronous: the worker waits until the series are on the
            // UI-bound diagrams, and from the UI thread it runs inline.
            Application.Current.Dispatcher.Invoke(() =>
            {
                var toolTipPointPattern = "{}{A}, {G}, {S} :{V}";
                // Each period has one total, wrapped in a list because AddLoadSeries takes a
                // sequence.
                var heatingTotalLoads = new List<HeatLoad> { heatingPeriodLoad.TotalHeatLoad };
                var coolingTotalLoads = new List<HeatLoad> { coolingPeriodLoad.TotalHeatLoad };
                AddLoadSeries(heatingDiagram, stackGroup, toolTipPointPattern, heatingTotalLoads);
                AddLoadSeries(coolingDiagram, stackGroup, toolTipPointPattern, coolingTotalLoads);
            });
        }

        /// <summary>
        /// Adds the five load components in a fixed order to one diagram; each display name starts
        /// with the stack group so legend entries are per file.
        /// </summary>
        private void AddLoadSeries(XYDiagram2D diagram, string stackGroup, string toolTipPointPattern, IEnumerable<HeatLoad> totalLoads)
        {
            AddSeries(
                diagram,
                stackGroup + " - Heat Transmission(+)",
                HeatTransmissionPositiveLoadBrush,
                stackGroup,
                toolTipPointPattern,
                totalLoads,
                load => load.HeatTransPositiveLoad);

            AddSeries(
                diagram,
                stackGroup + " - Ventilation Load(+)",
                VentilationPositiveLoadBrush,
                stackGroup,
                toolTipPointPattern,
                totalLoads,
                load => load.VentilationPositiveLoad);

            AddSeries(
                diagram,
                stackGroup + " - Solar Load",
                SolarLoadBrush,
                stackGroup,
                toolTipPointPattern,
                totalLoads,
                load => load.SolarLoad);

            AddSeries(
                diagram,
                stackGroup + " - Heat Transmission(-)",
                HeatTransmissionNegativeLoadBrush,
                stackGroup,
                toolTipPointPattern,
                totalLoads,
                load => load.HeatTransNegativeLoad);

            AddSeries(
                diagram,
                stackGroup + " - Ventilation Load(-)",
                VentilationNegativeLoadBrush,
                stackGroup,
                toolTipPointPattern,
                totalLoads,
                load => load.VentilationNegativeLoad);
        }

        /// <summary>
        /// Builds one stacked bar series for one component. StackedGroup keeps a file's components
        /// in one bar, and value labels show three decimals, with GJ in the crosshair text.
        /// </summary>
        private void AddSeries(XYDiagram2D diagram, string displayName, SolidColorBrush brush, string stackGroup, string toolTipPointPattern, IEnumerable<HeatLoad> heatLoad, Func<HeatLoad, double> valueSelector)
        {
            var series = new BarSideBySideStackedSeries2D
            {
                Brush = brush,
                BarWidth = 0.5,
                DisplayName = displayName,
                StackedGroup = stackGroup,
                ToolTipEnabled = false,
                ToolTipPointPattern = toolTipPointPattern,
                Model = new BorderlessSimpleBar2DModel(),
                Label = new SeriesLabel
                {
                    TextPattern = "{V:0.000}",
                },
                CrosshairLabelPattern = "{S} :\t {V:0.000} GJ",
            };
            // Label visibility follows the ShowValueLabels setting in both directions, so toggling
            // it affects every series already drawn.
            series.SetBinding(Series.LabelsVisibilityProperty, new Binding("ShowValueLabels") { Source = Settings.Result.IntegratedLoad, Mode = BindingMode.TwoWay });

            // With a single load the point's argument is the stack group name, giving each file
            // its own category on the axis. The callers here always pass one load, so the loop
            // below does not run from them.
            if (heatLoad.Count() == 1)
            {
                var value = valueSelector(heatLoad.First());
                series.Points.Add(new SeriesPoint(stackGroup, value));
            }
            else
            {
                foreach (var load in heatLoad)
                {
                    var argument = "";
                    var value = valueSelector(load);
                    series.Points.Add(new SeriesPoint(argument, value));
                }
            }

            diagram.Series.Add(series);
        }

        /// <summary>
        /// Rebuilds both diagrams from scratch: clears all series, recomputes each stored case's
        /// totals from the currently checked rooms and adds the series again in load order. The
        /// roomItem argument is not used, so SelectAll and UnselectAll pass null.
        /// </summary>
        [RelayCommand]
        private void ItemChecked(RoomItem roomItem)
        {
            IntegratedHeatingDiagram.Series.Clear();
            IntegratedCoolingDiagram.Series.Clear();

            var checkedRoomNos = RoomItems.Where(x => x.IsChecked).Select(x => x.No).ToList();
            foreach (var item in periodicLoadCases)
            {
                item.HeatingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(item.HeatingPeriodLoad, checkedRoomNos);
                item.CoolingPeriodLoad.TotalHeatLoad = TimeSeriesDataFactory.CalcPeriodicTotalLoad(item.CoolingPeriodLoad, checkedRoomNos);
                UpdatePeriodicLoadSeries(item.HeatingPeriodLoad, item.CoolingPeriodLoad, item.StackGroupName, IntegratedHeatingDiagram, IntegratedCoolingDiagram);
            }
            // After a selection change, Select All and Unselect All may switch between enabled and
            // disabled.
            SelectAllCommand.NotifyCanExecuteChanged();
            UnselectAllCommand.NotifyCanExecuteChanged();
        }

        private bool CanSelectAll()
        {
            // All returns true on an empty list, so with no rooms loaded both this command and
            // UnselectAll are disabled.
            if (RoomItems.All(x => x.IsChecked)) return false;
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanSelectAll))]
        private void SelectAll()
        {
            // Sets every flag first, then rebuilds once instead of once per room.
            foreach (var item in RoomItems)
            {
                item.IsChecked = true;
            }
            ItemChecked(null);
        }

        private bool CanUnselectAll()
        {
            if (RoomItems.All(x => !x.IsChecked)) return false;
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanUnselectAll))]
        private void UnselectAll()
        {
            foreach (var item in RoomItems)
            {
                item.IsChecked = false;
            }
            ItemChecked(null);
        }

        private bool CanClearChart()
        {
            if (RoomItems is null) return false;
            if (RoomItems.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// Resets all shared state, so the next loaded file becomes the reference for both the time
        /// range and the room list again; resultPrefixDic is kept.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanClearChart))]
        private void ClearChart()
        {
            IntegratedHeatingDiagram.Series.Clear();
            IntegratedCoolingDiagram.Series.Clear();
            stackGroupNames.Clear();
            RoomItems.Clear();
            periodicLoadCases.Clear();

            ClearChartCommand.NotifyCanExecuteChanged();
        }

        private bool CanReloadChart()
        {
            if (periodicLoadCases.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// Integrates every stored case again with the current integration period and redraws it.
        /// The period is not clamped here, unlike in LoadFileAsync, and the existing checklist is
        /// kept, so the same rooms stay selected.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanReloadChart))]
        private async Task ReloadChart()
        {
            WaitIndicatorVisibility = Visibility.Visible;
            // Cleared on the UI thread before the worker starts, because AddChart only appends
            // series.
            IntegratedHeatingDiagram.Series.Clear();
            IntegratedCoolingDiagram.Series.Clear();

            await Task.Run(() =>
            {
                try
                {
                    foreach (var periodicLoadCase in periodicLoadCases)
                    {
                        //Load Datafile, Which is Specified Integration Period 
                        var period = new Period(Settings.Result.IntegratedLoad.IntegrationPeriodRangeStart, Settings.Result.IntegratedLoad.IntegrationPeriodRangeEnd);
                        var currentCase = TimeSeriesDataFactory.CreateIntegratedLoadData(periodicLoadCase.TimeSeriesData, resultPrefixDic, period);
                        currentCase.StackGroupName = periodicLoadCase.StackGroupName;
                        // The stored case takes the new period loads so later checklist changes
                        // use the new integration period.
                        periodicLoadCase.HeatingPeriodLoad = currentCase.HeatingPeriodLoad;
                        periodicLoadCase.CoolingPeriodLoad = currentCase.CoolingPeriodLoad;

                        // On an exception the loop stops: cases already processed keep their new
                        // bars, later ones are not drawn, and the error is shown.
                        AddChart(currentCase);
                    }
                }
                catch (Exception ex)
                {
                    MessageBoxService?.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    WaitIndicatorVisibility = Visibility.Collapsed;
                }
            }
            );
            ReloadChartCommand.NotifyCanExecuteChanged();
        }
    }
}
