/*
 * Overlays climographs from several weather data files, with one series per file. Each series
 * pairs relative humidity with ambient temperature and gets its own palette colour. Loading parses
 * a file on a worker thread and adds the series through the UI dispatcher. stackGroupNames tracks
 * the extension-less names of the loaded files, so the same name cannot be loaded twice. It must
 * be cleared whenever SeriesList is cleared. Reload rebuilds every series from its stored path, so
 * changed settings take effect. Clear removes every series and name.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Editors.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Settings;
using LANVANIX.CSVParser;

namespace LANVANIXViewer.ViewModels
{
    public partial class ClimographPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// One plotted file: its display name, the path used when reloading, its colour and its
        /// points.
        /// </summary>
        public class SeriesViewModel : ObservableObject
        {
            public string? Name { get; set; }
            public string? FilePath { get; set; }
            public Brush Color { get; set; } = Brushes.Red;
            public ObservableCollection<ClimographPoint>? DataList { get; set; }
        }
        public ClimographPageViewModel()
        {
            this.Settings = LANVANIXViewer.Settings.Settings.Instance;
            this.PageTitle = "Climograph";
            this.PageDescription = "Charts site-specific climate to support comfort analysis and design considerations across regions.";

            // A change to the day threshold or to full-month coverage can enable or disable
            // loading or reloading, so both commands are re-evaluated.
            Settings.Weather.Climograph.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Settings.Weather.Climograph.FixedDaysThreshold)
                    || e.PropertyName == nameof(Settings.Weather.Climograph.FullMonthCoverage))
                {
                    LoadFileCommand.NotifyCanExecuteChanged();
                    ReloadChartCommand.NotifyCanExecuteChanged();
                }
            };

            SeriesList = new ObservableCollection<SeriesViewModel>();
        }


        private bool CanLoadFileAsync(string? parameter)
        {
            if (parameter is null || Settings.Weather.Climograph.FixedDaysThreshold > 31) return false;
            return true;
        }


        [RelayCommand(CanExecute = "CanLoadFileAsync")]
        private async Task LoadFileAsync(string filePath)
        {
            string filename = Path.GetFileNameWithoutExtension(filePath);
            // Names are compared without extension, so "a.csv" and "a.txt" count as the same file.
            if (stackGroupNames.Any(c => c == filename))
            {
                string message = "Files with the same name cannot be opened at the same time.";
                message += "\n\tFile : " + filename;
                MessageBoxService?.Show(message, "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }
     
            ChartVisibility = Visibility.Hidden;
            WaitIndicatorVisibility = Visibility.Visible;


            try
            {
                await Task.Run(() =>
                {
                    TimeSeriesData? tsData = TimeSeriesDataFactory.Load(filePath);
                    if (tsData is null)
                        throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");

                    var columnsDic = DataFileColumns.WeatherColumnsDic;
                    // Relative humidity and ambient temperature are passed as the two columns of
                    // each climograph point.
                    var climoPointList = TimeSeriesDataFactory.CreateClimographList(tsData.DataFrame, columnsDic["Relative Humidity"], columnsDic["Ambient"], Settings.Weather.Climograph.FullMonthCoverage, Settings.Weather.Climograph.FixedDaysThreshold);

                    if (SeriesList == null)
                        SeriesList = new ObservableCollection<SeriesViewModel>();
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        string? filename = Path.GetFileNameWithoutExtension(filePath);
                        Palette palette = new OfficePalette();
                        // Colours are taken in order and wrap around the palette. The first series
                        // gets palette[0], and once the series count equals palette.Count the next
                        // series starts again at palette[0].
                        var brush = BrushHelper.ToSolidColorBrush(palette[SeriesList.Count % palette.Count]);
                        SeriesList.Add(new SeriesViewModel
                        {
                            Name = filename ?? "",
                            FilePath = filePath,
                            Color = brush,
                            DataList = climoPointList
                        });

                        CurrentFilePath = filePath;
                    });
                });
                // This runs only when the load succeeded, because an exception skips to the catch
                // and leaves the name unrecorded, so the same file can be tried again.
                stackGroupNames.Add(filename);
            }
            catch (Exception ex)
            {
                // Only the file name and the exception message are shown, not the stack trace.
                string? name = Path.GetFileName(filePath);
                string message = "File: " + name + "\n" + ex.Message;
                MessageBoxService?.Show(message, "File Load Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                WaitIndicatorVisibility = Visibility.Hidden;
                ChartVisibility = Visibility.Visible;
            }
            WaitIndicatorVisibility = Visibility.Hidden;
            ChartVisibility = Visibility.Visible;
            // The series count may have changed, so the clear and reload commands re-check whether
            // they can run.
            ClearChartCommand.NotifyCanExecuteChanged();
            ReloadChartCommand.NotifyCanExecuteChanged();
        }


        [ObservableProperty]
        private ObservableCollection<SeriesViewModel> _seriesList;

        /// <summary>
        /// Extension-less names of the files currently shown, used to reject duplicates in
        /// LoadFileAsync.
        /// </summary>
        List<string> stackGroupNames = new();

        private bool CanReloadChart()
        {
            if (SeriesList == null) return false;
            // With full-month coverage the day threshold is not used, so reload is allowed even
            // when there are no series.
            if (Settings.Weather.Climograph.FullMonthCoverage) return true;
            if (SeriesList.Count == 0 ||
                Settings.Weather.Climograph.FixedDaysThreshold > 31) return false;
            return true;
        }

        [RelayCommand(CanExecute = "CanReloadChart")]
        private void ReloadChart()
        {
            // The paths are copied first because SeriesList is cleared before the files are loaded
            // again.
            List<string> filePathList = new();
            foreach (var series in SeriesList)
            {
                filePathList.Add(series.FilePath);
            }
            // The names must be cleared too, or every reload would be rejected as a duplicate.
            stackGroupNames.Clear();
            SeriesList.Clear();
            foreach (string filePath in filePathList)
            {
                // Each load is started through the command and is not awaited here, so the series
                // are added back as each load completes.
                LoadFileCommand.Execute(filePath);
            }
        }

        private bool CanClearChart()
        {
            if (SeriesList == null) return false;
            if (SeriesList.Count == 0) return false;
            return true;
        }

        [RelayCommand(CanExecute = "CanClearChart")]
        private void ClearChart()
        {
            SeriesList.Clear();
            // Clearing both lists together keeps them in step, so the same files can be loaded
            // again.
            stackGroupNames.Clear();
            ClearChartCommand.NotifyCanExecuteChanged();
            ReloadChartCommand.NotifyCanExecuteChanged();
        }
    }
}
