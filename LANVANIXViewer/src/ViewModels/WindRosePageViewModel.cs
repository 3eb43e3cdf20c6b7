/*
 * View model for the wind rose page, which turns a weather file into annual and monthly wind rose
 * HTML charts by running windrose.exe and pointing two browser URIs at its renamed output. Load
 * requests from the command, the app theme setting and system theme changes all go through
 * EnqueueLoadFileAsync. That method debounces them and keeps only the newest file path.
 * ProcessQueueAsync then drains that single slot under a one-slot semaphore, so only one
 * ExecuteLoadFileAsync runs at a time. Dispose must be called to unhook the settings and
 * SystemEvents handlers.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LANVANIXViewer.Settings;

namespace LANVANIXViewer.ViewModels
{
    public partial class WindRosePageViewModel : BasePageViewModel, IDisposable
    {
        [ObservableProperty]
        private bool _annualChartLoaded;

        [ObservableProperty]
        private bool _monthlyChartLoaded;

        [ObservableProperty]
        private Visibility _chartVisibility;

        // 並行処理防止用フラグ
        private bool _isProcessing = false;

        private string _pendingFilePath;                    // 最新のキュー要求
        private bool _hasPendingRequest = false;           // キューに要求があるか
        private readonly SemaphoreSlim _processSemaphore = new SemaphoreSlim(1, 1);  // 排他制御用
        private readonly object _queueLock = new object();  // スレッドセーフなキュー操作用
        private const int DebounceMilliseconds = 500;  // デバウンス時間（ミリ秒）
        /// <summary>
        /// Starting at MinValue means the first request is never caught by the 500 ms debounce.
        /// </summary>
        private DateTime _lastEnqueueTime = DateTime.MinValue;  // 最後のキュー追加時刻

        [ObservableProperty]
        private Visibility _waitIndicatorVisibility = Visibility.Collapsed;

        [ObservableProperty]
        private Uri _annualWindRoseUri;

        [ObservableProperty]
        private Uri _monthlyWindRoseUri;

        public WindRosePageViewModel()
        {
            Settings = global::LANVANIXViewer.Settings.Settings.Instance;
            PageTitle = "Wind Rose";
            PageDescription = "Charts annual and monthly wind direction and speed frequency by azimuth.";
            // Threshold changes can flip the command's CanExecute result, so the handler below
            // re-queries it.
            Settings.Weather.WindRose.PropertyChanged += OnWindRoseSettingsChanged;

            Settings.PropertyChanged += OnSettingsChanged;
            // システムテーマ変更を監視
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += OnSystemThemeChanged;

            string initDocument = @"<!DOCTYPE html>
                                    <html lang=""ja"">
                                    <head>
                                        <meta charset=""UTF-8"">
                                        <meta name=""viewport"" content=""width=device-width, initial-scale=1.0"">
                                        <title>Document</title>
                                    </head>
                                    <body>
    
                                    </body>
                                    </html>";
            // Both chart views start on an empty HTML page, passed as a data URI, until a file has
            // been processed.
            AnnualWindRoseUri = new Uri($"data:text/html,{initDocument}");
            MonthlyWindRoseUri = new Uri($"data:text/html,{initDocument}");
        }

        private void OnWindRoseSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only FixedDaysThreshold matters here, because CanLoadFileAsync reads it.
            if (e.PropertyName == nameof(Settings.Weather.WindRose.FixedDaysThreshold))
            {
                LoadFileCommand.NotifyCanExecuteChanged();
            }
        }

        private async void OnSettingsChanged(object sender, PropertyChangedEventArgs e)
        {
            // A theme change reruns the last loaded file, since the theme is passed to
            // windrose.exe as an argument and baked into the generated HTML.
            if (e.PropertyName == nameof(Settings.Theme))
            {
                if ((!String.IsNullOrEmpty(CurrentFilePath)) && LoadFileCommand.CanExecute(CurrentFilePath))
                {
                    await EnqueueLoadFileAsync(CurrentFilePath);
                }
            }
        }

        #region システムテーマ変更時のイベントハンドラ
        private async void OnSystemThemeChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Only General and VisualStyle preference changes are treated as possible theme
            // switches; other categories are ignored.
            if (e.Category == UserPreferenceCategory.General || e.Category == UserPreferenceCategory.VisualStyle)
            {
                // An explicit Light or Dark app theme is unaffected by the OS setting, so
                // regeneration happens only in System mode, which maps to "auto".
                if (Settings.Theme == "System")
                {
                    // システムテーマ変更時、Automatic テーマで再生成
                    if ((!String.IsNullOrEmpty(CurrentFilePath)) && LoadFileCommand.CanExecute(CurrentFilePath))
                    {
                        // The enqueue runs through the UI dispatcher because it leads to view
                        // model property updates.
                        await Application.Current.Dispatcher.InvokeAsync(async () =>
                        {
                            await EnqueueLoadFileAsync(CurrentFilePath);
                        });
                    }
                }
            }
        }
        #endregion
        private bool CanLoadFileAsync(string parameter)
        {
            // A null path, or a FixedDaysThreshold above 31 (more days than any month has),
            // disables loading.
            if (parameter == null || Settings.Weather.WindRose.FixedDaysThreshold > 31)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        [RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
        private async Task LoadFileAsync(string filePath)
        {
            await EnqueueLoadFileAsync(filePath);
        }
        private async Task EnqueueLoadFileAsync(string filePath)
        {
            bool shouldProcess = false;

            // The lock covers the debounce check, the write to the pending slot and the semaphore
            // probe, so concurrent callers see them as one step.
            lock (_queueLock)
            {
                DateTime now = DateTime.Now;

                // デバウンス: 前回のキュー追加から500ms以内は無視
                if ((now - _lastEnqueueTime).TotalMilliseconds < DebounceMilliseconds)
                {
                    // デバウンス中でも最新のファイルパスは保持（キュー内があれば更新）
                    if (_hasPendingRequest)
                    {
                        // Within the debounce window, a request still replaces an unconsumed
                        // pending path. Otherwise it is dropped. For example, a request accepted
                        // at 0 ms is followed by one at 300 ms: if the first path is still
                        // pending, the second path replaces it; if it has already been taken, the
                        // second is lost. A request at 600 ms is accepted normally.
                        _pendingFilePath = filePath;
                    }
                    return;
                }

                _pendingFilePath = filePath;        // 最新要求のみ保持（古い要求は上書きされる）
                _hasPendingRequest = true;
                _lastEnqueueTime = now;
                // If the semaphore is taken, a drain loop is already running, and it will pick up
                // this pending path on its next pass. So only a caller that sees a free semaphore
                // starts processing.
                shouldProcess = _processSemaphore.CurrentCount > 0;     // 排他制御ロックが確保できるか
            }

            if (shouldProcess)
            {
                await ProcessQueueAsync();
            }
        }

        /// <summary>
        /// キューを処理するメソッド
        /// 排他制御を徹底し、最新要求のみ処理
        /// 途中で来た要求は全て破棄
        /// </summary>
        private async Task ProcessQueueAsync()
        {
            await _processSemaphore.WaitAsync();  // 排他制御ロック取得
            try
            {
                // Each pass takes the single pending path, if any. Paths that arrive while a load
                // runs overwrite one another, so after the load only the newest one is processed.
                while (true)
                {
                    string fileToProcess = null;

                    lock (_queueLock)
                    {
                        if (_hasPendingRequest)
                        {
                            fileToProcess = _pendingFilePath;
                            // Clearing the slot inside the lock lets EnqueueLoadFileAsync tell a
                            // consumed request from a waiting one.
                            _hasPendingRequest = false;  // 要求を消化
                            _pendingFilePath = null;     // キュー内容をクリア
                        }
                        else
                        {
                            break;  // 処理すべき要求がなくなったら終了
                        }
                    }

                    if (fileToProcess != null)
                    {
                        await ExecuteLoadFileAsync(fileToProcess);
                    }
                }
            }
            finally
            {
                // The release in finally keeps a failed load from blocking every later request,
                // since CurrentCount would otherwise stay at 0.
                _processSemaphore.Release();  // 排他制御ロック解放
            }
        }

        /// <summary>
        /// 実際のファイル読み込み処理
        /// 今回は実行停止はしない前提。
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        private async Task ExecuteLoadFileAsync(string filePath)
        {
            string appFolder = AppDomain.CurrentDomain.BaseDirectory;
            _isProcessing = true;
            // The chart is hidden and the wait indicator shown before the background work starts.
            // The catch block below reverses this on failure.
            ChartVisibility = Visibility.Collapsed;
            WaitIndicatorVisibility = Visibility.Visible;
            try
            {
                await Task.Run(() =>
                {
                    string workPath = Path.GetDirectoryName(filePath);
                    if (string.IsNullOrEmpty(workPath))
                    {
                        // windrose.exe runs in the data file's folder and writes its HTML there,
                        // so a path without a directory part cannot be processed.
                        throw new InvalidOperationException("The base directory for the weather data file could not be obtained.");
                    }
                    // 直線半径 
                    var radialAxisRange = Settings.Weather?.WindRose?.RadialAxisRange;
                    // 直線半径の自動設定
                    var autoRadialAxisRange = Settings.Weather?.WindRose?.AutoRadialAxisRange;
                    // 完全月集計
                    var fullMonthCoverage = (bool)Settings.Weather?.WindRose?.FullMonthCoverage;
                    // 秋分の日-春分の日の日数
                    var fixedDaysThreshold = Settings.Weather?.WindRose?.FixedDaysThreshold;
                    // テーマ
                    var theme = Settings.Theme;

#pragma warning disable CA1305
                    // windrose.exe
                    var windrose = $"\"{filePath}\" --radialaxis-max {radialAxisRange ?? 25} ";
                    // A null or false auto setting adds the flag that disables autorange; a null
                    // range falls back to 25. For example, with range 30, auto on, full-month off,
                    // threshold 10 and theme Dark, the arguments are the quoted path, then
                    // "--radialaxis-max 30 --fixed-days-threshold 10 --theme dark".
                    if (!(autoRadialAxisRange ?? false))
                    {
                        windrose += "--no-radialaxis_autorange ";
                    }
                    if (fullMonthCoverage)
                    {
                        windrose += "--full-month-coverage ";
                    }
                    windrose += $"--fixed-days-threshold {fixedDaysThreshold} ";

                    // nameof yields the member names "Light", "Dark" and "System". Any other theme
                    // string also becomes "auto".
                    var themeType = theme switch
                    {
                        nameof(Theme.Light) => "light",
                        nameof(Theme.Dark) => "dark",
                        nameof(Theme.System) => "auto",
                        _ => "auto"
                    };
                    windrose += "--theme " + themeType;

#pragma warning restore CA1305
                    // This blocks the worker thread until windrose.exe exits. A nonzero exit code
                    // throws, which skips the renames and ends in the error message box.
                    CreateProcess(workPath, Path.Combine(appFolder, "windrose.exe"), windrose);

                    // The timestamp, down to milliseconds, gives each run's output a unique name.
                    // A new URI therefore differs from the previous one, and a rerun does not
                    // collide with files already renamed.
                    string dateTime = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    string strippedFileName = Path.GetFileNameWithoutExtension(filePath);

                    // These are the fixed names windrose.exe writes for an input file. For
                    // example, site.txt yields site_wind_rose_annual_chart.html, which is renamed
                    // to site_<timestamp>_wind_rose_annual_chart.html.
                    string annualChartSource = Path.Combine(workPath, strippedFileName + "_wind_rose_annual_chart.html");
                    string monthlyChartSource = Path.Combine(workPath, strippedFileName + "_wind_rose_monthly_charts.html");
                    string annualChartDest = Path.Combine(workPath, strippedFileName + "_" + dateTime + "_wind_rose_annual_chart.html");
                    string monthlyChartDest = Path.Combine(workPath, strippedFileName + "_" + dateTime + "_wind_rose_monthly_charts.html");

                    File.Move(annualChartSource, annualChartDest);
                    File.Move(monthlyChartSource, monthlyChartDest);
                    // UIスレッドでUri設定
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The loaded flags are reset before the URIs change, so they describe the
                        // newly assigned pages rather than the previous ones.
                        AnnualChartLoaded = false;
                        MonthlyChartLoaded = false;
                        AnnualWindRoseUri = new Uri(Path.Combine(workPath, annualChartDest));
                        MonthlyWindRoseUri = new Uri(Path.Combine(workPath, monthlyChartDest));
                        // CurrentFilePath is updated only after a successful run, so
                        // theme-triggered reloads repeat the last file that produced charts.
                        CurrentFilePath = filePath;
                    });
                });
            }
            catch (Exception ex)
            {
                // Exceptions from the worker, the process or the file moves end here. The error
                // text is shown and the previous chart is made visible again.
                MessageBoxService?.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                WaitIndicatorVisibility = Visibility.Collapsed;
                ChartVisibility = Visibility.Visible;
            }
            finally
            {
                // The flag is cleared whether or not the load succeeded.
                _isProcessing = false;
            }
        }

        /// <summary>
        /// Process起動処理
        /// </summary>
        /// <param name="workPath"></param>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="waitFlag"></param>
        /// <exception cref="Win32Exception"></exception>
        private static void CreateProcess(string workPath, string cmd, string args, bool waitFlag = true)
        {
            using (var proc = new Process())
            {
                var psi = new ProcessStartInfo(cmd)
                {
                    Arguments = args,
                    WorkingDirectory = workPath,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };
                proc.StartInfo = psi;
                // UseShellExecute false with CreateNoWindow runs the executable directly, with no
                // console window, in workPath.
                proc.Start();
                if (waitFlag)
                {
                    proc.WaitForExit();
                }
                // The exit code is read before Close, which releases the process handle.
                int exitCode = proc.ExitCode;
                proc.Close();
                if (exitCode != 0)
                {
                    throw new Win32Exception("The process did not exit correctly.(ExitCode : " + exitCode + ")");
                }
            }
        }
        #region IDisposable
        /// <summary>
        /// SystemEvents and the settings singleton hold these handlers until they are removed,
        /// which keeps the instance alive.
        /// </summary>
        public void Dispose()
        {
            // イベントハンドラを解除
            Microsoft.Win32.SystemEvents.UserPreferenceChanged -= OnSystemThemeChanged;
            // These two handlers are removed from the settings singleton, the same objects they
            // were attached to in the constructor.
            Settings.Weather.WindRose.PropertyChanged -= OnWindRoseSettingsChanged;
            Settings.PropertyChanged -= OnSettingsChanged;

            // 必要に応じて他のリソース解放（Semaphore など）
            _processSemaphore?.Dispose();
        }
        #endregion
    }
}
