/*
 * Code-behind for a page of five heat maps: temperature, relative humidity, absolute humidity, PMV
 * and SET. The page gives the view model a message box service and binds to itself. Dropped files
 * are sent by their first path to the view model's LoadFileCommand. Ctrl+Shift+2 captures all five
 * maps at once, each tagged with the page title plus its own suffix.
 */
using Notifications.Wpf.Core;

using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

using LANVANIXViewer.Helpers;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    /// <summary>
    /// HeatmapPage.xaml に対する相互作用ロジック
    /// </summary>
    public partial class HeatmapPage : System.Windows.Controls.Page
    {
        public HeatmapPageViewModel ViewModel { get; }

        readonly NotificationManager notificationManager = new();

        public HeatmapPage(HeatmapPageViewModel viewModel)
        {
            InitializeComponent();

            viewModel.MessageBoxService = new MessageBoxService();

            // ViewModel
            ViewModel = viewModel;
            // DataContext is the page, not the view model, so XAML bindings go through the
            // ViewModel property path.
            this.DataContext = this;

            // Focus on the page lets its PreviewKeyDown shortcut receive key presses.
            this.Focusable = true;
            this.Focus();

        } // End of constructor HeatmapPage


        private void Page_DragOver(object sender, DragEventArgs e)
        {
            // ドラッグされているデータが FileDrop 形式かどうかをチェック
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;      // ドラッグ中のカーソル表示をコピーに
            }
            else
            {
                e.Effects = DragDropEffects.None;      // それ以外は不許可
            }
            // Marking the event handled keeps the cursor effect set here.
            e.Handled = true;
        }

        private void Page_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // ドロップされたファイルのパスを取得
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);

                // 先頭のものだけバインドに使う
                var firstFileName = Path.GetFileName(files[0]);
                // When more than one file is dropped, only the first is opened, after a warning
                // that names it.
                if (files.Length > 1)
                {
                    // 複数ファイルがドロップされた場合は、例により先頭のファイルを再処理する。
                    DevExpress.Xpf.Core.DXMessageBox.Show($"Multiple files were dropped.\nThe first file, '{firstFileName}' will be opened and processing will proceed.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // Focus then returns to the page and the main window is activated, so the shortcut
                // works right after a drop.
                ViewModel?.LoadFileCommand.Execute(files[0]);

                // フォーカスをページに
                this.Focus();
                // Mainを最前面に
                Application.Current.MainWindow.Activate();

            }

        } // End of private void Page_Drop(object sender, DragEventArgs e)

        private async void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.D2 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                    && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                // Focus is taken back to the page before the captures start.
                this.Focus();
                // All five captures start together, so they may finish in any order; with
                // PageTitle "X" the tags are X-temp, X-RH, X-AH, X-PMV and X-SET.
                var tasks = new List<Task>
                {
                    Utility.CaptureChartAndNotifyAsync(heatMapTemperature, notificationManager, $"{ViewModel.PageTitle}-temp"),
                    Utility.CaptureChartAndNotifyAsync(heatMapRelHumidity, notificationManager, $"{ViewModel.PageTitle}-RH"),
                    Utility.CaptureChartAndNotifyAsync(heatMapAbsHumidity, notificationManager, $"{ViewModel.PageTitle}-AH"),
                    Utility.CaptureChartAndNotifyAsync(heatMapPMV, notificationManager, $"{ViewModel.PageTitle}-PMV"),
                    Utility.CaptureChartAndNotifyAsync(heatMapSET, notificationManager, $"{ViewModel.PageTitle}-SET")
                };
                // WhenAll waits for every capture; if any of them fails, the await rethrows once
                // all have finished.
                await Task.WhenAll(tasks);
            }

        } // End of private void Page_PreviewKeyDown(object sender, KeyEventArgs e)


    }
}
