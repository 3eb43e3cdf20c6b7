/*
 * Loads a weather time-series file off the UI thread and builds the Daily Average page's chart
 * series from it: daily average, maximum and minimum for ambient temperature, relative humidity
 * and absolute humidity, plus a cumulative horizontal solar radiation series. The load command
 * hides the chart, shows a wait indicator and reads the file on a worker thread. It then assigns
 * every series, the shared settings' date ranges and the current file path on the dispatcher
 * thread. Any failure, including missing columns, ends in an error message box, and the chart is
 * shown again whatever the outcome.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using LANVANIXViewer.Settings;
using System.Collections.ObjectModel;
using LANVANIX.CSVParser.Models;
using System.Windows;
using LANVANIXViewer.Helpers;
using Microsoft.Data.Analysis;


namespace LANVANIXViewer.ViewModels
{
    public partial class DailyAveragePageViewModel : BasePageViewModel
    {
        #region Constructors

        public DailyAveragePageViewModel()
        {
            // Holds the shared settings singleton, so the date ranges written during a load go to
            // the same object other code reads from.
            Settings = LANVANIXViewer.Settings.Settings.Instance;
            PageTitle = "Daily Average";
            PageDescription = "Charts annual trends of daily mean, max, min weather values and solar radiation.";

        }

        #endregion

        #region Properties

        /// <summary>
        /// Each field becomes a generated observable property, so replacing a collection raises a
        /// change notification and a bound chart picks up the new series; the fields stay null
        /// until the first load.
        /// </summary>
        [ObservableProperty] ObservableCollection<DoubleValue> _ambientTempAve;
        [ObservableProperty] ObservableCollection<DoubleValue> _ambientTempMax;
        [ObservableProperty] ObservableCollection<DoubleValue> _ambientTempMin;
        [ObservableProperty] ObservableCollection<DoubleValue> _rHAve;
        [ObservableProperty] ObservableCollection<DoubleValue> _rHMax;
        [ObservableProperty] ObservableCollection<DoubleValue> _rHMin;
        [ObservableProperty] ObservableCollection<DoubleValue> _aHAve;
        [ObservableProperty] ObservableCollection<DoubleValue> _aHMax;
        [ObservableProperty] ObservableCollection<DoubleValue> _aHMin;
        [ObservableProperty] ObservableCollection<DoubleValue> _horizontalSolarRadiations;

        #endregion


        #region Commands

        /// <summary>
        /// File loading logic.
        /// </summary>
        [RelayCommand]
        private async Task LoadFileAsync(string filePath)
        {
            // The chart is hidden before any work starts, and the finally block always restores
            // it, even when the load throws.
            ChartVisibility = Visibility.Collapsed;
            WaitIndicatorVisibility = Visibility.Visible;
            try
            {
                // Load the data in a background thread
                await Task.Run(() =>
                {
                    // Reading and parsing run inside Task.Run, so a large file does not block the
                    // UI thread; only the null check is done here before switching threads.
                    TimeSeriesData tsData = TimeSeriesDataFactory.Load(filePath);
                    if (tsData == null)
                    {
                        // A null result is turned into an exception, so it reaches the same error
                        // message box as any other failure.
                        throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
                    }

                    // Series and settings are assigned through the dispatcher because the
                    // observable properties are bound to UI elements. An exception thrown in this
                    // delegate comes back through Invoke, fails the background task and is caught
                    // after the await.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // check if required columns exist
                        Dictionary<string, string> columns = DataFileColumns.WeatherColumnsDic;
                        // Collects readable names of the missing inputs, so one message can report
                        // all of them together after the available series have been applied.
                        List<string> notEnoughColumns = [];

                        // ambient 
                        if (tsData.DataFrame.Columns.Any(col => col.Name == columns["Ambient"]))
                        {
                            // All three statistics for a quantity come from the same column, so
                            // average, maximum and minimum always describe the same source.
                            AmbientTempAve = TimeSeriesDataFactory.CreateDailyAverageList(tsData.DataFrame, columns["Ambient"]);
                            AmbientTempMax = TimeSeriesDataFactory.CreateDailyMaxList(tsData.DataFrame, columns["Ambient"]);
                            AmbientTempMin = TimeSeriesDataFactory.CreateDailyMinList(tsData.DataFrame, columns["Ambient"]);
                        }
                        else
                        {
                            notEnoughColumns.Add("Ambient Temperature");
                            // Each missing quantity gets empty collections rather than null, so
                            // bound charts receive an empty series.
                            AmbientTempAve = [];
                            AmbientTempMax = [];
                            AmbientTempMin = [];
                        }


                        // RH
                        if (tsData.DataFrame.Columns.Any(col => col.Name == columns["Relative Humidity"]))
                        {
                            RHAve = TimeSeriesDataFactory.CreateDailyAverageList(tsData.DataFrame, columns["Relative Humidity"]);
                            RHMax = TimeSeriesDataFactory.CreateDailyMaxList(tsData.DataFrame, columns["Relative Humidity"]);
                            RHMin = TimeSeriesDataFactory.CreateDailyMinList(tsData.DataFrame, columns["Relative Humidity"]);
                        }
                        else
                        {
                            notEnoughColumns.Add("Relative Humidity");
                            RHAve = [];
                            RHMax = [];
                            RHMin = [];
                        }

                        // AH
                        if (tsData.DataFrame.Columns.Any(col => col.Name == columns["Absolute Humidity"]))
                        {
                            AHAve = TimeSeriesDataFactory.CreateDailyAverageList(tsData.DataFrame, columns["Absolute Humidity"]);
                            AHMax = TimeSeriesDataFactory.CreateDailyMaxList(tsData.DataFrame, columns["Absolute Humidity"]);
                            AHMin = TimeSeriesDataFactory.CreateDailyMinList(tsData.DataFrame, columns["Absolute Humidity"]);
                        }
                        else
                        {
                            notEnoughColumns.Add("Absolute Humidity");
                            AHAve = [];
                            AHMax = [];
                            AHMin = [];
                        }

                        // Horizontal solar radiation
                        if (tsData.DataFrame.Columns.Any(col => col.Name == columns["Global Solar Radiation on Horizontal Surface"]))
                        {
                            // Solar radiation gets a single cumulative series rather than the
                            // average, maximum and minimum triple used for the other quantities.
                            HorizontalSolarRadiations = TimeSeriesDataFactory.CreateCumulativeSolarRadiationList(tsData.DataFrame, columns["Global Solar Radiation on Horizontal Surface"]);
                        }
                        else
                        {
                            notEnoughColumns.Add("Global Solar Radiation on Horizontal Surface");
                            // Radiation uses the same empty-collection fallback as the other
                            // quantities.
                            HorizontalSolarRadiations = [];
                        }

                        // if data is empty, throw an exception
                        if (AmbientTempAve is null || AmbientTempAve.Count == 0)
                        {
                            // The date ranges below are taken only from the ambient series.
                            // Without ambient data AmbientTempAve is emptied above, or null on
                            // first load, so the load fails even when other columns loaded.
                            throw new InvalidDataException("The data could not be loaded.");
                        }

                        // These checks run in order from the outer object inward, so each later
                        // check and the range assignments below can dereference safely.
                        if (Settings is null)
                        {
                            throw new ArgumentNullException(nameof(Settings), "The settings could not be loaded.");
                        }
                        if (Settings.Weather is null)
                        {
                            throw new ArgumentNullException("Settings.Weather", "The weather settings could not be loaded.");
                        }
                        if (Settings.Weather.DailyAverage is null)
                        {
                            throw new ArgumentNullException("Settings.Weather.DailyAverage", "The annual weather settings could not be loaded.");
                        }

                        // update chart settings
                        Settings.Weather.DailyAverage.WholeRangeStart = AmbientTempAve[0].DateTime;
                        Settings.Weather.DailyAverage.WholeRangeEnd = AmbientTempAve[^1].DateTime;
                        // The whole range, its limits and the visible range are all set to the
                        // same first and last ambient dates. A new file therefore opens showing
                        // its full span, whatever range the previous file had.
                        Settings.Weather.DailyAverage.WholeRangeStartLimit = AmbientTempAve[0].DateTime;
                        Settings.Weather.DailyAverage.WholeRangeEndLimit = AmbientTempAve[^1].DateTime;
                        Settings.Weather.DailyAverage.VisualRangeStart = AmbientTempAve[0].DateTime;
                        Settings.Weather.DailyAverage.VisualRangeEnd = AmbientTempAve[^1].DateTime;

                        // update current file path only when the file is successfully loaded
                        CurrentFilePath = filePath;

                        // if the required columns do not exist, throw an exception
                        if (notEnoughColumns.Count > 0)
                        {
                            // This throws only after the charts, ranges and CurrentFilePath have
                            // been updated, so a file with some columns missing still shows what
                            // it has and then reports the rest. Series for missing columns are
                            // emptied, so none shows the previous file's values.
                            throw new InvalidDataException($"The data does not contain the required columns: {string.Join(", ", notEnoughColumns)}");
                        }
                    });
                });
            }
            catch (Exception e)
            {
                // The null-conditional call means that, with no message box service set, the error
                // is dropped and only the visibility reset in finally takes place.
                MessageBoxService?.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // show the chart
                WaitIndicatorVisibility = Visibility.Collapsed;
                // The chart becomes visible again even after an error, so a partially loaded file
                // or the previous data stays on screen.
                ChartVisibility = Visibility.Visible;
            }
        }

        #endregion

    }
}
