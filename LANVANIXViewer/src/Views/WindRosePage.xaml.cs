/*
 * Code-behind for a page that shows annual and monthly wind rose charts in two WebView2 controls.
 * The constructor binds the page to itself and starts an asynchronous setup for each browser. Each
 * setup uses a shared local folder as the user data folder, binds Source to a view model URI and
 * turns off browser features. Files reach the view model's LoadFileCommand through a WPF drop or
 * through script injected after navigation, which posts dropped files back as Base64. Both paths
 * copy the file into that same folder, which GetSavePath empties on every call. Ctrl+Shift+S
 * captures both charts.
 */
using DevExpress.Xpf.Core;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using Notifications.Wpf.Core;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.Models;
using LANVANIXViewer.Navigation;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views;

/// <summary>
/// <see cref="WindRosePage"/>.xaml の相互作用ロジック
/// </summary>
public partial class WindRosePage : Page
{
    /// <summary>
    /// Shared by both captures started in Page_PreviewKeyDown, which use it to show their
    /// notifications.
    /// </summary>
    private readonly NotificationManager notificationManager = new NotificationManager();
    public WindRosePageViewModel ViewModel { get; }
    public WindRosePage(WindRosePageViewModel viewModel)
    {
        InitializeComponent();
        // Each page instance gives its view model a new message box service.
        viewModel.MessageBoxService = new LANVANIXViewer.Helpers.MessageBoxService();
        ViewModel = viewModel;
        // Bindings therefore start at the page itself, which is why the Source bindings use paths
        // beginning with ViewModel.
        DataContext = this;
        // Both calls are async void and return at their first await, so the constructor finishes
        // before either browser is ready.
        InitializeWebViewAsync(webView2_annual);
        InitializeWebViewAsync(webView2_monthly);
        Focusable = true;
        Focus();
    }
    private async void InitializeWebViewAsync(WebView2 webView2)
    {
        // Clears the folder's top-level files before the await; the second browser's setup clears
        // it again.
        string savePath = GetSavePath();
        // The folder is passed as the user data folder, so both browsers share it with the files
        // saved for loading.
        var environment = await CoreWebView2Environment.CreateAsync(null, savePath);

        await webView2.EnsureCoreWebView2Async(environment);
        // Source follows the view model only now, so WebView2 never starts with its default environment.
        webView2.SetBinding(WebView2.SourceProperty, webView2 == webView2_annual ? "ViewModel.AnnualWindRoseUri" : "ViewModel.MonthlyWindRoseUri");

        // Marks Ctrl+Shift+S as handled at the browser so the browser itself does not act on that
        // combination.
        webView2.PreviewKeyDown += (sender, e) =>
        {
            // Ctrl+Shift+S
            if (e.Key == Key.S && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control &&
                (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                e.Handled = true;
            }
        };
        // Setting Handled without supplying a window means links or scripts cannot open new
        // windows.
        webView2.CoreWebView2.NewWindowRequested += (sender, args) =>
        {
            args.Handled = true;
        };
        // Receives the messages posted by the drop script that webView_NavigationCompleted
        // injects.
        webView2.CoreWebView2.WebMessageReceived += CoreWebView2_WebMessageReceived;
        webView2.CoreWebView2.Settings.AreDevToolsEnabled = false;
        webView2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
        webView2.CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
        webView2.CoreWebView2.Settings.IsStatusBarEnabled = false;
        webView2.CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;
        webView2.CoreWebView2.Settings.IsZoomControlEnabled = false;
    }
    private void Window_DragOver(object sender, DragEventArgs e)
    {
        // Only file drops show the copy cursor; any other data is refused.
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
            e.Effects = DragDropEffects.Copy;
        else
            e.Effects = DragDropEffects.None;
        e.Handled = true;
    }
    private void Window_Drop(object sender, DragEventArgs e)
    {
        if (e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            // FileDrop data is an array of full paths, and at least one entry is assumed.
            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            var fileName = Path.GetFileName(files[0]);

            // With several files, only the first is used after a warning. For example, dropping
            // a.csv and b.csv opens a.csv.
            if (files.Length > 1)
            {
                DXMessageBox.Show($"Multiple files were dropped.\nThe first file, '{fileName}' will be opened and processing will proceed.", "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            string destPath;
            try
            {
                // GetSavePath empties the folder before the copy, so files from earlier drops are
                // gone; overwrite set to true covers a name that still exists.
                destPath = Path.Combine(GetSavePath(), fileName);
                File.Copy(files[0], destPath, true);
            }
            catch (Exception ex)
            {
                // A folder, or a file that cannot be read or replaced, is reported instead of
                // ending the program.
                DXMessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                // Skips loading when the copy failed.
                return;
            }
            // The view model loads the copy in the save folder, not the original file.
            ViewModel?.LoadFileCommand.Execute(destPath);
            Focus();
            // Brings the main window to the foreground after the drop.
            Application.Current.MainWindow.Activate();
        }
    }
    private void CoreWebView2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
    {
        try
        {
            // The script posts an object, so this JSON carries fileName and fileData; if either is
            // missing, GetProperty throws and control goes to the catch.
            var message = e.WebMessageAsJson;

            using var doc = System.Text.Json.JsonDocument.Parse(message);
            var root = doc.RootElement;
            string fileName = root.GetProperty("fileName").GetString();
            string fileData = root.GetProperty("fileData").GetString();

            if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(fileData))
            {
                // Drops everything up to and including the first comma, which is the Data URL
                // prefix. With no comma, IndexOf gives -1, so the whole string is decoded.
                byte[] fileBytes = Convert.FromBase64String(fileData.Substring(fileData.IndexOf(",") + 1)); // "data:text/plain;base64," 部分を削除

                // Keeps only the last path component of the name the page reports, so the write
                // lands in the save folder.
                string name = Path.GetFileName(fileName);
                // A name that ends in a separator gives an empty result, and nothing is written.
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }
                // As in Window_Drop, GetSavePath clears the folder before the bytes are written.
                var path = Path.Combine(GetSavePath(), name);
                File.WriteAllBytes(path, fileBytes);
                ViewModel?.LoadFileCommand.Execute(path);
            }
        }
        catch (Exception ex)
        {
            // Parse, decode and write errors all end here as a message box.
            DXMessageBox.Show($"エラー: {ex.Message}");
            return;
        }
    }
    private static string GetSavePath()
    {
        // A fixed folder under the user's local application data, shared by both browsers and by
        // loaded files.
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "LANVANIX UI", "WebView2");

        if (!Directory.Exists(folder))
        {
            Directory.CreateDirectory(folder);
        }
        else
        {
            // Every call on an existing folder deletes its top-level files and leaves subfolders
            // in place.
            DeleteAllFiles(folder);
        }
        return folder;
    }
    public static void DeleteAllFiles(string folderPath)
    {
        if (!Directory.Exists(folderPath))
        {
            // GetSavePath calls this only after checking that the folder exists, so this exception
            // applies to other callers.
            throw new DirectoryNotFoundException($"The specified folder cannot be found.: {folderPath}");
        }
        string[] files = Directory.GetFiles(folderPath);

        foreach (string file in files)
        {
            // If a file is locked or read-only, File.Delete throws, and the remaining files stay
            // undeleted.
            File.Delete(file);
        }
    }
    private async void webView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        // One handler serves both browsers, so the sender tells which chart finished.
        var webView = sender as WebView2;
        // Hides the page's scroll bars on both axes.
        var preventScroll = @"
                var style = document.createElement('style');
                style.textContent = 'body { overflow: hidden !important; } html { overflow: hidden !important; }';
                document.head.appendChild(style);
            ";
        // Cancelling dragover and drop stops the browser from opening the dropped file itself;
        // only the first file is read as a Data URL and posted to CoreWebView2_WebMessageReceived.
        var script = @"
                // ドラッグ中の既定の動作（例：ブラウザのファイル表示）をキャンセル
                document.addEventListener('dragover', function(event) {
                    event.preventDefault();
                }, false);

                // ドロップされたファイルをFileReader APIを利用してBase64文字列にエンコードして、C#側へ送信する
                    document.addEventListener('drop', function(event) {
                        event.preventDefault();
                        if (event.dataTransfer && event.dataTransfer.files.length > 0) {
                            var file = event.dataTransfer.files[0];
                            var reader = new FileReader();
                            reader.onload = function(e) {
                                // e.target.result にはBase64エンコードされたファイル内容が入る（Data URL形式）
                                // 必要に応じてData URLのプレフィックスを取り除く処理が必要
                                window.chrome.webview.postMessage({
                                    fileName: file.name,
                                    fileData: e.target.result
                                });
                            };
                            // Base64エンコードされたData URLとして読み取る
                            reader.readAsDataURL(file);
                        }
                    }, false);";
        // Runs on every completed navigation, so each new document gets the style and listeners
        // again.
        await webView.CoreWebView2.ExecuteScriptAsync(preventScroll);
        await webView.CoreWebView2.ExecuteScriptAsync(script);
        // Each browser sets its own flag, so the wait indicator hides and the charts appear only
        // after both are set, whichever finishes last.
        if (webView == webView2_annual) ViewModel.AnnualChartLoaded = true;
        if (webView == webView2_monthly) ViewModel.MonthlyChartLoaded = true;
        if (ViewModel.AnnualChartLoaded && ViewModel.MonthlyChartLoaded)
        {
            ViewModel.WaitIndicatorVisibility = Visibility.Collapsed;
            ViewModel.ChartVisibility = Visibility.Visible;
        }
    }
    private async void Page_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // ControlキーとShiftキーが押されているか判定
        if ((e.Key == Key.S) && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) &&
            ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
        {
            // Both captures start together and are awaited jointly; their names are the page title
            // with -Annual or -Monthly appended.
            var tasks = new List<Task>()
            {
                Utility.CaptureWebViewAndNotifyAsync(webView2_annual,notificationManager,ViewModel.PageTitle + "-Annual"),
                Utility.CaptureWebViewAndNotifyAsync(webView2_monthly,notificationManager,ViewModel.PageTitle + "-Monthly")
            };
            await Task.WhenAll(tasks);
        }
    }
    /// <summary>
    /// Writes a PNG of one browser's current view to the Pictures folder.
    /// </summary>
    private async void CaptureWebViewAsync(WebView2 webView)
    {
        // マイピクチャフォルダのパスを取得
        string picturesPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        // 保存ファイル名をタイムスタンプ付きで生成
        string fileName = $"WebViewCapture_{DateTime.Now:yyyyMMdd_HHmmss}.png";
        // The timestamp goes down to the second, so two captures in the same second share a name,
        // and FileMode.Create overwrites the first.
        string filePath = Path.Combine(picturesPath, fileName);

        using (var stream = new FileStream(filePath, FileMode.Create))
        {
            await webView.CoreWebView2.CapturePreviewAsync(
                CoreWebView2CapturePreviewImageFormat.Png,
                stream);
        }
    }
    /// <summary>
    /// Renders the annual browser through WPF into a 96 DPI bitmap sized from its RenderSize,
    /// truncated to whole pixels, and saves it as a timestamped PNG in Pictures.
    /// </summary>
    private void SaveWindowScreenshot()
    {
        // マイピクチャフォルダのパスを取得
        string picturesPath = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
        // 保存ファイル名をタイムスタンプ付きで生成
        string fileName = $"Screenshot_{DateTime.Now:yyyyMMdd_HHmmss}.png";
        string filePath = Path.Combine(picturesPath, fileName);

        // WebView のサイズを取得
        Rect bounds = new Rect(webView2_annual.RenderSize);
        // RenderTargetBitmap を作成（96 DPIでレンダリング）
        RenderTargetBitmap renderTargetBitmap = new RenderTargetBitmap(
            (int)bounds.Width,
            (int)bounds.Height,
            96, 96, // DPI
            System.Windows.Media.PixelFormats.Pbgra32);

        // WebView の内容を描画
        renderTargetBitmap.Render(webView2_annual);

        // PNG 形式でエンコードし、ファイルに保存
        PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
        pngEncoder.Frames.Add(BitmapFrame.Create(renderTargetBitmap));

        // FileMode.Create replaces a file left by a save in the same second.
        using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
        {
            pngEncoder.Save(fileStream);
        }
    }
}
