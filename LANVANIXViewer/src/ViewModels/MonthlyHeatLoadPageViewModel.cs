/*
 * View model for a page that charts heating and cooling loads, sensible and latent, from result
 * files as stacked bars per month and per year. LoadFileAsync reads a file on a background task
 * and builds a MonthlyLoadCase. AddChart checks the case's room numbers against the shared
 * RoomItems and adds four series per case to each diagram, grouped under the file name. The shared
 * state is loadCases, stackGroupNames and RoomItems, and most changes rebuild every case's series
 * from the checked rooms. Settings changes can convert values from GJ to electricity use or cost,
 * and chart objects are only touched through the UI dispatcher.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Windows;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Settings;
using LANVANIXViewer.ViewModels.ResultAnalysis;

namespace LANVANIXViewer.ViewModels
{
    public partial class MonthlyHeatLoadPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Kilowatt-hours per gigajoule: 1e9 J divided by 3.6e6 J per kWh. For example, 3.6 GJ
        /// becomes 1000 kWh.
        /// </summary>
        private const double GJ_TO_KWH = 277.77777777777777;

        // Series colors
        private static readonly System.Windows.Media.SolidColorBrush HeatingSensibleLoadBrush =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 245, 0, 21)); // Red series

        /// <summary>
        /// The four brushes are static, so each load component has the same color in every stack
        /// group. Cases are told apart only by the file-name prefix in each series' display name.
        /// </summary>
        private static readonly System.Windows.Media.SolidColorBrush HeatingLatentLoadBrush =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 246, 99, 104)); // Pink series

        private static readonly System.Windows.Media.SolidColorBrush CoolingSensibleLoadBrush =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 74, 155, 251)); // Blue series

        private static readonly System.Windows.Media.SolidColorBrush CoolingLatentLoadBrush =
            new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 118, 205, 252)); // Light Blue series

        /// <summary>
        /// Holds one entry per room number, and all loaded cases share it. AddChart requires every
        /// later case to have exactly these room numbers, and IsChecked decides which rooms are
        /// summed into the bars.
        /// </summary>
        [ObservableProperty] private ObservableCollection<RoomItem> _roomItems;

        /// <summary>
        /// Holds one case per file that loaded without error, in load order. Each case keeps its
        /// TimeSeriesData so ReloadChart can recalculate without reading the file again.
        /// </summary>
        private List<MonthlyLoadCase> loadCases = new List<MonthlyLoadCase>();
        /// <summary>
        /// Reassigned on every load to only the "Sensible Heat" and "Latent Heat" entries.
        /// ReloadChart reuses whatever the last load stored.
        /// </summary>
        private Dictionary<string, string> resultPrefixDic;

        /// <summary>
        /// Neither diagram is assigned in this class. The series-adding methods skip a null
        /// diagram, but ItemChecked, ReloadChart, ClearChart and RefreshChartDisplay call
        /// Series.Clear on both without a null check.
        /// </summary>
        [ObservableProperty]
        private XYDiagram2D _monthlyLoadDiagram;

        [ObservableProperty]
        private XYDiagram2D _annualLoadDiagram;

        /// <summary>
        /// Lists the file names, without extension, of cases that are loaded or loading. The name
        /// becomes both the StackedGroup and the series-name prefix, so two files with the same
        /// name are not allowed at once.
        /// </summary>
        private List<string> stackGroupNames = new List<string>();

        /// <summary>
        /// Subscribes to the singleton settings, so changing the display mode, unit, conversion
        /// parameters or animation redraws or relabels the charts already loaded.
        /// </summary>
        public MonthlyHeatLoadPageViewModel()
        {
            Settings = LANVANIXViewer.Settings.Settings.Instance;
            
            PageTitle = "Monthly Heat Load";
            PageDescription = "Charts monthly/annual sensible and latent heating and cooling loads per room or building.";
            RoomItems = new ObservableCollection<RoomItem>();

            Settings.Result.MonthlyHeatLoad.PropertyChanged += (s, e) =>
            {
                // "ConversionParametersChanged" is matched as a literal string, so the settings
                // object must raise exactly that name. A mode or conversion change alters every
                // point value, so the series are rebuilt rather than relabelled.
                if (e.PropertyName == "ConversionParametersChanged" ||
                    e.PropertyName == nameof(Settings.Result.MonthlyHeatLoad.DisplayMode))
                {
                    // Refresh chart and update tooltips when parameters change
                    if (loadCases != null && loadCases.Count > 0)
                    {
                        // With no cases loaded there is nothing to rebuild, but the titles and
                        // pattern below are still re-queried.
                        RefreshChartDisplay();
                    }

                    // Update total label pattern
                    OnPropertyChanged(nameof(TotalLabelPattern));
                    OnPropertyChanged(nameof(MonthlyChartTitle));
                    OnPropertyChanged(nameof(AnnualChartTitle));
                }
                
                // PointAnimation is fixed when a series is created, so a new animation only shows
                // after the series are rebuilt. The choice is then saved to disk.
                if (e.PropertyName == nameof(Settings.Result.MonthlyHeatLoad.AnimationType))
                {
                    // Refresh chart with new animation
                    if (loadCases != null && loadCases.Count > 0)
                    {
                        RefreshChartDisplay();
                    }
                    // Save the animation type setting
                    Settings.Save();
                }

                // A unit change only affects text, so the existing series' patterns are rewritten
                // in place and their values stay as they are.
                if (e.PropertyName == nameof(Settings.Result.MonthlyHeatLoad.UnitLabel))
                {
                    // Update only legend labels
                    UpdateSeriesLabels();
                    
                    // Update total label pattern
                    OnPropertyChanged(nameof(TotalLabelPattern));
                }
            };
        }

        /// <summary>
        /// Gets the total label pattern for stacked series
        /// </summary>
        public string TotalLabelPattern
        {
            // {G} is the stack group and {TV} the stacked total; doubled braces escape them in the
            // interpolated string. For example, format "0.0" with unit "GJ" gives "{G} -
            // {TV:#,##0.0} GJ".
            get 
            {
                var unit = Settings.Result.MonthlyHeatLoad.UnitLabel;
                var valueFormat = GetLocaleAwareFormat(Settings.Result.MonthlyHeatLoad.TotalLabelDecimalFormat);
                return $"{{G}} - {{TV:{valueFormat}}} {unit}";
            }
        }
        
        /// <summary>
        /// Gets the monthly chart title based on current display mode
        /// </summary>
        public string MonthlyChartTitle
        {
            get
            {
                // An unrecognised mode throws here, whereas ConvertHeatingLoad falls back to the
                // raw value.
                return Settings.Result.MonthlyHeatLoad.DisplayMode switch
                {
                    DisplayMode.HeatingCoolingLoad => "Monthly Heat Load",
                    DisplayMode.ElectricityConsumption => "Monthly Electricity Consumption",
                    DisplayMode.ElectricityCost => "Monthly Electricity Cost",
                    _ => throw new InvalidOperationException($"Unknown DisplayMode: {Settings.Result.MonthlyHeatLoad.DisplayMode}")
                };
            }
        }
        
        /// <summary>
        /// Gets the annual chart title based on current display mode
        /// </summary>
        public string AnnualChartTitle
        {
            get
            {
                return Settings.Result.MonthlyHeatLoad.DisplayMode switch
                {
                    DisplayMode.HeatingCoolingLoad => "Annual Heat Load",
                    DisplayMode.ElectricityConsumption => "Annual Electricity Consumption",
                    DisplayMode.ElectricityCost => "Annual Electricity Cost",
                    _ => throw new InvalidOperationException($"Unknown DisplayMode: {Settings.Result.MonthlyHeatLoad.DisplayMode}")
                };
            }
        }

        /// <summary>
        /// Builds a grouped numeric format with the same number of decimal places as the given format
        /// </summary>
        private string GetLocaleAwareFormat(string baseFormat)
        {
            // Extract decimal places from format (e.g., "0.00" -> 2 decimal places)
            int decimalPlaces = 0;
            // Counts every character after the first '.', whatever it is. "0.00" gives 2 and so
            // "#,##0.00", while "F0" has no dot and gives "#,##0". The ',' in the result means
            // grouping, with separators taken from the formatting culture. A null format throws
            // here.
            if (baseFormat.Contains('.'))
            {
                // For "0.0.0" the split yields three parts and only parts[1], "0", is counted, so
                // one decimal place.
                var parts = baseFormat.Split('.');
                if (parts.Length > 1)
                {
                    decimalPlaces = parts[1].Length;
                }
            }

            if (decimalPlaces > 0)
            {
                // Create format string with fixed decimal places
                var decimalPattern = new string('0', decimalPlaces);
                return $"#,##0.{decimalPattern}";
            }
            else
            {
                return "#,##0";
            }
        }
        
        /// <summary>
        /// Refreshes the chart display with updated title and selection states
        /// </summary>
        private void RefreshChartDisplay()
        {
            // Invoke is synchronous and runs on the UI thread, which owns the chart objects. The
            // settings handler that calls this may fire on another thread.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Clear existing series to refresh tooltips and title
                MonthlyLoadDiagram.Series.Clear();
                AnnualLoadDiagram.Series.Clear();

                // Get selected room numbers from RoomItems
                var selectedRoomNumbers = RoomItems?
                    .Where(x => x.IsChecked)
                    .Select(x => x.No)
                    .ToList() ?? new List<int>();

                // Re-add series for each load case with current selected room numbers
                foreach (var loadCase in loadCases)
                {
                    // Load totals are recalculated for each case from only the checked rooms. A
                    // case without a StackGroupName is drawn under a fixed placeholder group.
                    var monthlyTotalLoads = TimeSeriesDataFactory.CalcMonthlyTotalLoads(loadCase, selectedRoomNumbers);
                    var stackGroup = loadCase.StackGroupName ?? "NO STACK GROUP NAME";
                    UpdateMonthlyChartSeries(monthlyTotalLoads, stackGroup);
                    UpdateAnnualChartSeries(monthlyTotalLoads, stackGroup);
                }
            });
        }
        
        /// <summary>
        /// Updates series labels without clearing existing series
        /// </summary>
        private void UpdateSeriesLabels()
        {
            // Keeps the existing points and values and only rewrites text patterns, so it is valid
            // only while the unit changes and the numbers do not.
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Get updated unit and format
                string unit = GetUnitForLabel();
                string labelFormat = GetFormatForLabel();
                string decimalFormat = GetLocaleAwareFormat(Settings.Result.MonthlyHeatLoad.TooltipDecimalFormat);
                
                // Update monthly heat load diagram series
                UpdateDiagramSeriesLabels(MonthlyLoadDiagram, unit, labelFormat, decimalFormat);
                
                // Update annual heat load diagram series
                UpdateDiagramSeriesLabels(AnnualLoadDiagram, unit, labelFormat, decimalFormat);
            });
        }
        
        /// <summary>
        /// Updates labels for all series in a diagram
        /// </summary>
        private void UpdateDiagramSeriesLabels(XYDiagram2D diagram, string unit, string labelFormat, string decimalFormat)
        {
            if (diagram == null) return;
            
            // Walks both diagrams, so label, crosshair and tooltip patterns for monthly and annual
            // series all stay in step with the unit setting.
            foreach (var series in diagram.Series)
            {
                // AddSeries only creates this series type, so the type test covers every series
                // this class adds.
                if (series is BarSideBySideStackedSeries2D barSeries)
                {
                    // Update label pattern
                    if (barSeries.Label != null)
                    {
                        // Uses the same "{V:format} unit" text that AddSeries builds, so a
                        // relabelled series matches a newly created one.
                        barSeries.Label.TextPattern = $"{labelFormat} {unit}";
                    }
                    
                    // Update crosshair label pattern
                    barSeries.CrosshairLabelPattern = $"{{S}} :\t {{V:{decimalFormat}}} {unit}";
                    
                    // Update tooltip pattern
                    barSeries.ToolTipPointPattern = $"{{}}{{A}}, {{G}}, {{S}} :{{V:{decimalFormat}}} {unit}";
                }
            }
        }
        
        /// <summary>
        /// Converts heating load from GJ to the selected display unit
        /// </summary>
        private double ConvertHeatingLoad(double heatingLoadGJ)
        {
            // In electricity modes the value is divided by the COP and scaled to kWh, then
            // multiplied by the rate for cost. For example, 3.6 GJ at COP 3 gives 333.33 kWh, and
            // at rate 30 gives 10000. A COP of zero yields Infinity rather than an exception. The
            // cooling version below applies the same formula to the absolute value, but keeps the
            // sign in load mode.
            return Settings.Result.MonthlyHeatLoad.DisplayMode switch
            {
                DisplayMode.HeatingCoolingLoad => heatingLoadGJ,
                DisplayMode.ElectricityConsumption => heatingLoadGJ / Settings.Result.MonthlyHeatLoad.HeatingCOP * GJ_TO_KWH,
                DisplayMode.ElectricityCost => heatingLoadGJ / Settings.Result.MonthlyHeatLoad.HeatingCOP * GJ_TO_KWH * Settings.Result.MonthlyHeatLoad.ElectricityRate,
                _ => heatingLoadGJ
            };
        }
        
        /// <summary>
        /// Converts cooling load from GJ to the selected display unit
        /// </summary>
        private double ConvertCoolingLoad(double coolingLoadGJ)
        {
            // Cooling loads are typically negative in LANVANIX, so we use absolute values
            return Settings.Result.MonthlyHeatLoad.DisplayMode switch
            {
                DisplayMode.HeatingCoolingLoad => coolingLoadGJ,
                DisplayMode.ElectricityConsumption => Math.Abs(coolingLoadGJ) / Settings.Result.MonthlyHeatLoad.CoolingCOP * GJ_TO_KWH,
                DisplayMode.ElectricityCost => Math.Abs(coolingLoadGJ) / Settings.Result.MonthlyHeatLoad.CoolingCOP * GJ_TO_KWH * Settings.Result.MonthlyHeatLoad.ElectricityRate,
                _ => coolingLoadGJ
            };
        }
        
        /// <summary>
        /// Gets the unit suffix for chart labels
        /// </summary>
        private string GetUnitForLabel()
        {
            // Use the unit label from settings
            return Settings.Result.MonthlyHeatLoad.UnitLabel;
        }

        /// <summary>
        /// Gets the format for chart labels
        /// </summary>
        private string GetFormatForLabel()
        {
            // The regex lazily captures the first "{V:...}" and returns only the rebuilt
            // placeholder, so any other text in the setting is dropped. For example, "Load
            // {V:0.0}" becomes "{V:#,##0.0}" and "{V:F0}" becomes "{V:#,##0}".
            var format = Settings.Result.MonthlyHeatLoad.SeriesLabelFormat;
            
            // Extract the decimal format part and convert it
            var match = Regex.Match(format, @"\{V:(.*?)\}");
            if (match.Success)
            {
                var decimalFormat = match.Groups[1].Value; // e.g., "F0"
                var localeFormat = GetLocaleAwareFormat(decimalFormat);
                return $"{{V:{localeFormat}}}";
            }
            
            // A setting with no "{V:...}" placeholder is used unchanged as the label pattern.
            return format; // Return original if pattern doesn't match
        }

        /// <summary>
        /// Only null disables the command. An empty path still runs and gets the "Please select a
        /// file." message.
        /// </summary>
        private bool CanLoadFileAsync(string parameter)
        {
            if (parameter == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The toolkit generates LoadFileCommand from this method, with the "Async" suffix dropped
        /// from the name.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
        private async Task LoadFileAsync(string filePath)
        {
            // Check if no file is selected
            if (string.IsNullOrEmpty(filePath))
            {
                MessageBoxService?.Show("Please select a file.", "Error", 
                    MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Cases are identified by file name alone, so "a/case1.csv" and "b/case1.csv" both map
            // to "case1" and the second is rejected.
            var filename = System.IO.Path.GetFileNameWithoutExtension(filePath);
            // Check if a series with the same StackGroupName already exists
            if(stackGroupNames.Any(c=>c== filename))
            {
                var message = $"Files with the same name cannot be opened at the same time.\n\tFile : {filename}";
                MessageBoxService?.Show(message, "Warning", 
                    MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
            // The name is reserved before the background work starts. Both catch blocks remove the
            // last entry, on the assumption that it is this one.
            stackGroupNames.Add(filename);
            WaitIndicatorVisibility = Visibility.Visible;
            // Only these two result kinds are passed to the factory, so only sensible and latent
            // heat columns are read.
            resultPrefixDic = DataFileColumns.ResultPrefixDic.Where(kv => kv.Key == "Sensible Heat" || kv.Key == "Latent Heat").ToDictionary(kv => kv.Key, kv => kv.Value);

            //Loading
            await Task.Run(() =>
            {
                // Runs on the thread pool. Series are added through the dispatcher inside
                // UpdateMonthlyChartSeries and UpdateAnnualChartSeries.
                try
                {
                    // Load the selected file (No data validation/conversion)
                    var tsData = TimeSeriesDataFactory.Load(filePath) ?? throw new ArgumentNullException("tsData", "The data could not be loaded.");
                    // The month-coverage and day-threshold settings are passed through unchanged;
                    // their effect is decided by the factory. A null result from Load throws
                    // ArgumentNullException, which ends in the "No LANVANIX calculation results"
                    // message.
                    var currentCase = TimeSeriesDataFactory.CreateMonthlyHeatLoadData(tsData.DataFrame, resultPrefixDic, this.Settings.Result.MonthlyHeatLoad.FullMonthCoverage, this.Settings.Result.MonthlyHeatLoad.FixedDaysThreshold);

                    // Fail if data is empty
                    if (currentCase.Rooms == null || currentCase.Rooms.Count == 0)
                    {
                        // An empty room list throws ArgumentNullException on purpose, so it
                        // reaches the same catch as an unreadable file.
                        throw new ArgumentNullException("currentCase.Rooms", "The data could not be loaded.");
                    }
                    // Set before AddChart because the series' StackedGroup and display names are
                    // built from it.
                    currentCase.StackGroupName = filename;

                    // Check for null data again
                    if (currentCase == null)
                    {
                        throw new ArgumentNullException("currentCase", "The data could not be loaded.");
                    }
                    if (currentCase.Rooms.Count == 0)
                    {
                        throw new ArgumentNullException("currentCase.Rooms", "No heat load data in the file.");
                    }

                    // Add chart
                    AddChart(currentCase);

                    // Save calculated results
                    if (loadCases == null)
                    {
                        loadCases = new List<MonthlyLoadCase>();
                    }
                    // The case is stored only after AddChart succeeds. A case rejected for
                    // duplicate or mismatched rooms is never drawn again by later redraws.
                    loadCases.Add(currentCase);
                    // The path and raw data are kept so ReloadChart can recalculate from memory.
                    currentCase.FilePath = filePath;
                    currentCase.TimeSeriesData = tsData;
                    CurrentFilePath = filePath;
                }
                catch (ArgumentNullException ex)
                {
                    // ArgumentException thrown by AddChart is not an ArgumentNullException, so it
                    // falls through to the general catch below. Both catches include the full
                    // exception text with its stack trace.
                    var message = $"No LANVANIX calculation results were found in the file.\r{ex.ToString()}";
                    // Error Message
                    MessageBoxService?.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    // Releases the file name reserved above so the same file can be tried again.
                    if (stackGroupNames.Count > 0) stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                }
                catch (Exception ex)
                {
                    // Error Message
                    MessageBoxService?.Show(ex.ToString() ?? "", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    if(stackGroupNames.Count > 0)
                    {
                        stackGroupNames.RemoveAt(stackGroupNames.Count - 1);
                    }
                }
                finally
                {
                    // Runs on success and failure alike, so the wait indicator never stays visible
                    // after a load attempt.
                    WaitIndicatorVisibility = Visibility.Collapsed;
                }
            });


            // Update buttons
            SelectAllCommand.NotifyCanExecuteChanged();
            UnselectAllCommand.NotifyCanExecuteChanged();
            ClearChartCommand.NotifyCanExecuteChanged();
            ReloadChartCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Merge the singular monthly chart data into the main singular monthly chart data
        /// </summary>
        /// <param name="currentCase"></param>
        private void AddChart(MonthlyLoadCase currentCase)
        {
            // Check duplicate room numbers
            var duplicateRoomNumbers = currentCase.Rooms.GroupBy(x => x.No).Where(x => x.Count() > 1).Select(x => x.Key).ToList();
            // Grouping by number finds repeats. For example, rooms numbered 1, 2, 2 throw "Room.No
            // 2 is duplicated." before RoomItems is touched.
            if (duplicateRoomNumbers.Count > 0)
            {
                throw new ArgumentException($"Room.No {string.Join(", ", duplicateRoomNumbers)} is duplicated.");
            }
            // Get room numbers from singular monthly chart data (sorted by room number)
            var roomNumbers = currentCase.Rooms.Select(x => x.No).Distinct().ToList();
            // Sorting ascending makes the room list order independent of the row order in the
            // file.
            roomNumbers.Sort();

            // Create items for ListBox
            var items = new ObservableCollection<RoomItem>();
            foreach (var roomNumber in roomNumbers)
            {
                // New rooms start checked, so a first load charts every room.
                items.Add(new RoomItem()
                {
                    No = roomNumber,
                    Name = $"Room {roomNumber}",
                    IsChecked = true
                });
            }

            // Set items on initial launch
            if (RoomItems == null || RoomItems.Count == 0)
            {
                // Taken on the first load and after ClearChart empties the list. On later loads
                // these new items are discarded and the existing ones keep their checked state.
                RoomItems = items;
            }
            // If not initial launch
            else
            {
                // Check number of rooms for already loaded files
                if (RoomItems.Count != roomNumbers.Count)
                {
                    // The equal-count check together with the missing-room check below means both
                    // cases have the same room set. For example, existing rooms 1, 2, 3 and new
                    // rooms 1, 2, 4 pass the count but throw for room 3.
                    throw new ArgumentException("The number of rooms does not match between the existing case and the new case.");
                }

                // Retrieve room numbers not included in the newly loaded file
                var notContainRooms = new List<RoomItem>();
                foreach (var roomItem in RoomItems)
                {
                    var foundRoom = items.FirstOrDefault(x => x.No == roomItem.No);
                    if (foundRoom == null)
                    {
                        notContainRooms.Add(roomItem);
                    }
                }
                // Faile if there are room numbers not included in the newly loaded file
                if (notContainRooms.Count > 0)
                {
                    throw new ArgumentException($"Room.No {string.Join(", ", notContainRooms.Select(x => x.No))} is not found in the new case.");
                }
            }

            // Add chart to Chart
            var selectedRoomNumbers = RoomItems.Where(x => x.IsChecked).Select(x => x.No).ToList();
            // The selection comes from the shared RoomItems, so a newly added case sums the same
            // rooms as the cases already shown.
            var monthlyTotalLoads = TimeSeriesDataFactory.CalcMonthlyTotalLoads(currentCase, selectedRoomNumbers);

            // Update monthly chart
            UpdateMonthlyChartSeries(monthlyTotalLoads, currentCase.StackGroupName);

            // Update annual chart
            UpdateAnnualChartSeries(monthlyTotalLoads, currentCase.StackGroupName);
        }

        /// <summary>
        /// Reload only has something to work on once at least one case is stored.
        /// </summary>
        private bool CanReloadChart()
        {
            if (loadCases == null)
            {
                return false;
            }
            if (loadCases.Count == 0)
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Both diagrams are cleared on the UI thread. Each stored case is then recalculated from
        /// its kept DataFrame with the current coverage and threshold settings. If one case fails,
        /// the cases before it are redrawn, the rest stay blank and an error is shown.
        /// </summary>
        [RelayCommand(CanExecute = nameof(CanReloadChart))]
        private async Task ReloadChart()
        {
            // Show Indicator
            WaitIndicatorVisibility = Visibility.Visible;

            MonthlyLoadDiagram.Series.Clear();
            AnnualLoadDiagram.Series.Clear();
            await Task.Run(() =>
            {
                try
                {
                    // Reload data from file
                    foreach (var loadCase in loadCases)
                    {
                        // Create data for monthly chart
                        var currentCase = TimeSeriesDataFactory.CreateMonthlyHeatLoadData(loadCase.TimeSeriesData.DataFrame, resultPrefixDic, Settings.Result.MonthlyHeatLoad.FullMonthCoverage, Settings.Result.MonthlyHeatLoad.FixedDaysThreshold);

                        // Add chart
                        currentCase.StackGroupName = loadCase.StackGroupName;
                        // The stored case takes the recalculated rooms, so later redraws from
                        // ItemChecked or RefreshChartDisplay use the new data. AddChart validates
                        // the rooms again against RoomItems.
                        loadCase.Rooms = currentCase.Rooms;
                        AddChart(currentCase);
                    }
                }
                catch (Exception ex)
                {
                    // Error Message
                    MessageBoxService?.Show(ex.ToString() ?? "", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                finally
                {
                    // Hide indicator
                    WaitIndicatorVisibility = Visibility.Collapsed;
                }
            });
            // Only this command is re-evaluated here, because reloading leaves RoomItems and the
            // stored cases in place.
            ReloadChartCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Add a monthly chart data item.
        /// </summary>
        /// <param name="diagram"></param>
        /// <param name="displayName"></param>
        /// <param name="brush"></param>
        /// <param name="stackGroup"></param>
        /// <param name="toolTipPointPattern"></param>
        /// <param name="monthlyTotalLoads"></param>
        /// <param name="valueSelector"></param>
        private void AddSeries(
            XYDiagram2D diagram,
            string displayName,
            System.Windows.Media.SolidColorBrush brush,
            string stackGroup,
            string toolTipPointPattern,
            IEnumerable<MonthlyLoad> monthlyTotalLoads,
            Func<MonthlyLoad, double> valueSelector,
            bool isHeating)
        {
            // Get unit and label format for current display mode
            string unit = GetUnitForLabel();
            // The label, crosshair and tooltip text are built from the same unit and formats that
            // UpdateDiagramSeriesLabels rewrites later, so both paths produce identical text.
            string labelFormat = GetFormatForLabel();
            // Tooltips are turned off on the series below, yet the tooltip pattern is still
            // stored, so relabelling keeps it current.
            string decimalFormat = GetLocaleAwareFormat(Settings.Result.MonthlyHeatLoad.TooltipDecimalFormat);
            
            // All four series of a case share one StackedGroup, so at each argument they stack
            // into a single bar per case, beside the other cases' bars.
            var series = new BarSideBySideStackedSeries2D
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
                    TextPattern = $"{labelFormat} {unit}",
                },
                CrosshairLabelPattern = $"{{S}} :\t {{V:{decimalFormat}}} {unit}",
                PointAnimation = GetChartAnimation()
            };
            
            // Bind label visibility to ShowValueLabels setting
            series.SetBinding(Series.LabelsVisibilityProperty,
                new System.Windows.Data.Binding(nameof(Settings.Result.MonthlyHeatLoad.ShowValueLabels))
                {
                    Source = Settings.Result.MonthlyHeatLoad,
                    Mode = System.Windows.Data.BindingMode.TwoWay
                });
            // A single-element input takes the annual path: its one point uses the stack group
            // name as argument. Any other count labels each point with an invariant month
            // abbreviation, so month 1 gives "Jan". The input is enumerated more than once here.
            int loadCount = monthlyTotalLoads.Count();
            if (loadCount == 1)
            {
                var rawValue = valueSelector(monthlyTotalLoads.First());
                var convertedValue = isHeating ? ConvertHeatingLoad(rawValue) : ConvertCoolingLoad(rawValue);
                series.Points.Add(new SeriesPoint(stackGroup, convertedValue));
            }
            else
            {
                foreach (var monthlyLoad in monthlyTotalLoads)
                {
                    // Month must be 1 to 13. Month 13 gives an empty name, and values outside that
                    // range throw ArgumentOutOfRangeException.
                    var month = System.Globalization.CultureInfo.InvariantCulture.DateTimeFormat.GetAbbreviatedMonthName(monthlyLoad.Month);
                    var rawValue = valueSelector(monthlyLoad);
                    var convertedValue = isHeating ? ConvertHeatingLoad(rawValue) : ConvertCoolingLoad(rawValue);
                    series.Points.Add(new SeriesPoint(month, convertedValue));
                }
            }

            // The series joins the diagram only after all its points are added.
            diagram.Series.Add(series);
        }
        
        /// <summary>
        /// Gets the chart animation based on the current settings
        /// </summary>
        private DevExpress.Xpf.Charts.Bar2DAnimationBase GetChartAnimation()
        {
            // "None" uses a slide animation with all timings at zero, so bars appear immediately.
            // Unknown values fall back to grow-up.
            return Settings.Result.MonthlyHeatLoad.AnimationType switch
            {
                ChartAnimationType.None =>
                    new DevExpress.Xpf.Charts.Bar2DSlideFromTopAnimation()
                    {
                        Duration = TimeSpan.Zero,  // Animation is disabled by setting duration to 0
                        PointDelay = TimeSpan.Zero,
                        BeginTime = TimeSpan.Zero,
                    },
                ChartAnimationType.FadeIn => new DevExpress.Xpf.Charts.Bar2DFadeInAnimation(),
                ChartAnimationType.GrowUp => new DevExpress.Xpf.Charts.Bar2DGrowUpAnimation(),
                _ => new DevExpress.Xpf.Charts.Bar2DGrowUpAnimation()
            };
        }

        /// <summary>
        /// Regenerate an annual chart data item.
        /// </summary>
        /// <param name="monthlyTotalLoadsList"></param>
        /// <param name="stackGroup"></param>
        private void UpdateAnnualChartSeries(List<MonthlyLoad> monthlyTotalLoadsList, string stackGroup)
        {
            // Details are described in AddSeries
            Application.Current.Dispatcher.Invoke(() =>
            {
                // This pattern is overwritten in AddLoadSeries, so its value has no effect.
                string toolTipPointPattern = "{}{A}, {G}, {S} :{V}";
                // The months are collapsed into one total and wrapped in a one-element list, so
                // AddSeries takes its single-point branch and each case shows as one stacked bar
                // labelled with its group name.
                var annualTotalLoad = TimeSeriesDataFactory.CalcAnnualTotalLoad(monthlyTotalLoadsList);

                var diagram = AnnualLoadDiagram;
                if (diagram == null)
                    return;
                var monthlyTotalLoads = new List<MonthlyLoad>();
                monthlyTotalLoads.Add(annualTotalLoad);
                AddLoadSeries(diagram, stackGroup, toolTipPointPattern, monthlyTotalLoads);
            });
        }
        /// <summary>
        /// Regenerate an monthly chart data item.
        /// </summary>
        /// <param name="monthlyTotalLoads"></param>
        /// <param name="stackGroup"></param>
        public void UpdateMonthlyChartSeries(IEnumerable<MonthlyLoad> monthlyTotalLoads, string stackGroup)
        {
            // Details are described in AddSeries
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Like the annual version, this pattern is replaced in AddLoadSeries by one that
                // carries the format and unit.
                string toolTipPointPattern = "{}{A}, {G}, {S} :{V}";

                var diagram = MonthlyLoadDiagram;
                if (diagram == null)
                    return;
                
                // The monthly list is passed as it is, so each month becomes one argument on the
                // axis.
                AddLoadSeries(diagram, stackGroup, toolTipPointPattern, monthlyTotalLoads);
            });
        }
        
        /// <summary>
        /// Adds load series (heating and cooling) to the specified diagram
        /// </summary>
        private void AddLoadSeries(XYDiagram2D diagram, string stackGroup, string toolTipPointPattern, IEnumerable<MonthlyLoad> monthlyTotalLoads)
        {
            string unit = GetUnitForLabel();
            string decimalFormat = GetLocaleAwareFormat(Settings.Result.MonthlyHeatLoad.TooltipDecimalFormat);
            // The toolTipPointPattern parameter is replaced here, so callers' patterns are
            // ignored.
            toolTipPointPattern = $"{{}}{{A}}, {{G}}, {{S}} :{{V:{decimalFormat}}} {unit}";
            // Add heating series
            AddSeries(diagram, $"{stackGroup} - Heating Sensible Load",
                HeatingSensibleLoadBrush, stackGroup,
                toolTipPointPattern,
                monthlyTotalLoads,
                load => load.HeatingSensibleLoad,
                true);

            // The order heating sensible, heating latent, cooling sensible, cooling latent fixes
            // the stacking and legend order. In load mode cooling values keep their sign, so
            // negative cooling stacks below zero.
            AddSeries(diagram, $"{stackGroup} - Heating Latent Load",
                HeatingLatentLoadBrush, stackGroup,
                toolTipPointPattern,
                monthlyTotalLoads,
                load => load.HeatingLatentLoad,
                true);

            // Add cooling series
            AddSeries(diagram, $"{stackGroup} - Cooling Sensible Load",
                CoolingSensibleLoadBrush, stackGroup,
                toolTipPointPattern,
                monthlyTotalLoads,
                load => load.CoolingSensibleLoad,
                false);

            AddSeries(diagram, $"{stackGroup} - Cooling Latent Load",
                CoolingLatentLoadBrush, stackGroup,
                toolTipPointPattern,
                monthlyTotalLoads,
                load => load.CoolingLatentLoad,
                false);
        }

        /// <summary>
        /// Every change to the room selection rebuilds all series for all cases. SelectAll and
        /// UnselectAll pass null because the parameter is never read.
        /// </summary>
        [RelayCommand]
        private void ItemChecked(RoomItem roomItem)
        {
            // Clear Monthly Heat Load Chart
            MonthlyLoadDiagram.Series.Clear();

            // Clear Annual Heat Load Chart
            AnnualLoadDiagram.Series.Clear();

            // Redraw Chart
            var selectedRoomNumbers = RoomItems.Where(x => x.IsChecked).Select(x => x.No).ToList();
            // Both diagrams are already empty, so each case gets a fresh monthly series and a
            // fresh annual bar for the current selection.
            foreach (var loadCase in loadCases)
            {
                var monthlyTotalLoads = TimeSeriesDataFactory.CalcMonthlyTotalLoads(loadCase, selectedRoomNumbers);
                // Uses the same placeholder group as RefreshChartDisplay when a case has no name.
                var stackGroup = loadCase.StackGroupName ?? "NO STACK GROUP NAME";
                // Update monthly chart
                UpdateMonthlyChartSeries(monthlyTotalLoads, stackGroup);

                // Update annual chart
                UpdateAnnualChartSeries(monthlyTotalLoads, stackGroup);
            }

            // Re-evaluated because the checked states decide whether select-all and unselect-all
            // are enabled.
            SelectAllCommand.NotifyCanExecuteChanged();
            UnselectAllCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// All() is true on an empty list, so with no rooms this command is disabled.
        /// </summary>
        private bool CanSelectAll()
        {
            if (RoomItems.All(x => x.IsChecked))
            {
                return false;
            }
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanSelectAll))]
        private void SelectAll()
        {
            // Only the flags change here; the chart is redrawn by the ItemChecked call below.
            foreach (var each in RoomItems)
            {
                each.IsChecked = true;
            }

            ItemChecked(null);
        }

        /// <summary>
        /// Also disabled when the list is empty, for the same All() reason.
        /// </summary>
        private bool CanUnselectAll()
        {
            if (RoomItems.All(x => !x.IsChecked))
            {
                return false;
            }
            return true;
        }

        [RelayCommand(CanExecute = nameof(CanUnselectAll))]
        private void UnselectAll()
        {
            // Clearing every flag means CalcMonthlyTotalLoads receives an empty selection on the
            // redraw.
            foreach (var each in RoomItems)
            {
                each.IsChecked = false;
            }

            ItemChecked(null);
        }

        private bool CanClearChart()
        {
            // The list is never null after the constructor, but the guard also covers the list
            // being replaced.
            if (RoomItems == null) return false;
            if (RoomItems.Count == 0) return false;

            return true;
        }

        [RelayCommand(CanExecute = nameof(CanClearChart))]
        private void ClearChart()
        {
            // Clear Monthly Heat Load Chart
            MonthlyLoadDiagram.Series.Clear();

            // Clear Annual Heat Load Chart
            AnnualLoadDiagram.Series.Clear();

            // Reset data items
            stackGroupNames.Clear();
            // Clears the existing collection in place rather than replacing it. Because it is then
            // empty, the next AddChart takes the first-load branch and assigns a new collection.
            RoomItems.Clear();
            // With no stored cases, reload is disabled and settings changes skip
            // RefreshChartDisplay.
            loadCases.Clear();


            // All four commands depend on RoomItems or loadCases, so each is re-evaluated after
            // the reset.
            ClearChartCommand.NotifyCanExecuteChanged();
            UnselectAllCommand.NotifyCanExecuteChanged();
            SelectAllCommand.NotifyCanExecuteChanged();
            ReloadChartCommand.NotifyCanExecuteChanged();
        }
    }
}
