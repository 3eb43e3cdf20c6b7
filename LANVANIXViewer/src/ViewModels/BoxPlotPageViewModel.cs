/*
 * Loads one weather data file and turns its ambient temperature, relative humidity and absolute
 * humidity columns into three collections of monthly box plot data for the chart. The file is
 * parsed on a worker thread, and the box plot collections are built and assigned through the UI
 * dispatcher. While loading, the chart is hidden and a wait indicator is shown. Both are restored
 * in every outcome, and any error is reported in a message box.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Settings;

namespace LANVANIXViewer.ViewModels
{
    public partial class BoxPlotPageViewModel : BasePageViewModel
    {
        public BoxPlotPageViewModel()
        {
            this.Settings = LANVANIXViewer.Settings.Settings.Instance;
            this.PageTitle = "Box Plot";
            this.PageDescription = "Monthly box plots of temperature, relative and absolute humidity.";

            // The threshold is read by CanLoadFileAsync, so the command's enabled state is
            // re-evaluated whenever it changes.
            Settings.Weather.BoxPlot.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Settings.Weather.BoxPlot.FixedDaysThreshold))
                {
                    LoadFileCommand.NotifyCanExecuteChanged();
                }
            };
        }

        private bool CanLoadFileAsync(string? parameter)
        {
            // A day threshold above 31 can never be met within a month, so loading is refused, as
            // it is when no file path is given.
            if (parameter is null || Settings.Weather.BoxPlot.FixedDaysThreshold > 31) return false;
            return true;
        }


        [RelayCommand(CanExecute = "CanLoadFileAsync")]
        private async Task LoadFileAsync(string filePath)
        {
            ChartVisibility = Visibility.Hidden;
            WaitIndicatorVisibility = Visibility.Visible;
            try
            {
                // Parsing runs on a worker thread, so an exception thrown here or inside the
                // dispatcher call comes back through this await and is caught below.
                await Task.Run(() =>
                {
                    TimeSeriesData? tsData = TimeSeriesDataFactory.Load(filePath);
                    if (tsData is null)
                        throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
                    // The observable properties are bound to the view, so they are assigned on the
                    // UI thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var columnsDic = DataFileColumns.WeatherColumnsDic;

                        // Each collection uses the same coverage setting and day threshold, so the
                        // three charts cover the same months.
                        AmbientTemperatures = TimeSeriesDataFactory.CreateBoxPlotData(tsData.DataFrame, columnsDic["Ambient"], Settings.Weather.BoxPlot.FullMonthCoverage, Settings.Weather.BoxPlot.FixedDaysThreshold);
                        RH = TimeSeriesDataFactory.CreateBoxPlotData(tsData.DataFrame, columnsDic["Relative Humidity"], Settings.Weather.BoxPlot.FullMonthCoverage, Settings.Weather.BoxPlot.FixedDaysThreshold);
                        AH = TimeSeriesDataFactory.CreateBoxPlotData(tsData.DataFrame, columnsDic["Absolute Humidity"], Settings.Weather.BoxPlot.FullMonthCoverage, Settings.Weather.BoxPlot.FixedDaysThreshold);

                        // An empty temperature result is treated as a failed load, so
                        // CurrentFilePath is left unchanged.
                        if (AmbientTemperatures.Count == 0) 
                            throw new InvalidDataException("The data could not be loaded.");
                        if (Settings == null)
                            throw new ArgumentNullException(nameof(Settings), "The settings could not be loaded.");
                        if (Settings.Weather == null)
                            throw new ArgumentNullException("Settings.Weather", "The weather settings could not be loaded.");
                        if (Settings.Weather.BoxPlot == null)
                            throw new ArgumentNullException("Settings.Weather.Annual", "The annual weather settings could not be loaded.");

                        CurrentFilePath = filePath;
                    });
                });
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is shown rather than just
                // the message.
                MessageBoxService?.Show(ex.ToString(), "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                WaitIndicatorVisibility = Visibility.Hidden;
                ChartVisibility = Visibility.Visible;
            }
        }

        [ObservableProperty]
        private ObservableCollection<BoxPlotData>? _ambientTemperatures;

        [ObservableProperty]
        private ObservableCollection<BoxPlotData>? _rH;

        [ObservableProperty]
        private ObservableCollection<BoxPlotData>? _aH;

    }
}
