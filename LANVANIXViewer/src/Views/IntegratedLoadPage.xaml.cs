/*
 * Code-behind for a page with heating and cooling load charts. The constructor gives the view
 * model a message box service and both named diagrams, then binds the page to itself. Dropping
 * files sends the first path to LoadFileCommand. Ctrl+Shift+2 captures both charts at once,
 * tagging each with the page title.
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
    /// IntegratedLoadPage.xaml に対する相互作用ロジック
    /// </summary>
    public partial class IntegratedLoadPage : System.Windows.Controls.Page
    {
        public IntegratedLoadPageViewModel ViewModel { get; }

        readonly NotificationManager notificationManager = new();

        public IntegratedLoadPage(IntegratedLoadPageViewModel viewModel)
        {
            InitializeComponent();

            // The service is set on the parameter before ViewModel is assigned, so the view model
            // already has it when the page starts using it.
            viewModel.MessageBoxService = new MessageBoxService();

            // ViewModel
            ViewModel = viewModel;
            // The diagrams exist only after InitializeComponent, so they are handed to the view
            // model here, before DataContext is set.
            ViewModel.IntegratedHeatingDiagram = integratedHeatingDiagram;
            ViewModel.IntegratedCoolingDiagram = integratedCoolingDiagram;
            this.DataContext = this;

            // A focused page lets the PreviewKeyDown shortcut receive key presses.
            this.Focusable = true;
            this.Focus();

        } // End of constructor IntegratedLoadPage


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
            // Marking the event handled keeps the Copy or None cursor effect chosen here.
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
                // When several files are dropped, only files[0] is used, after a warning that
                // names it.
                if (files.Length > 1)
                {
                    // 複数ファイルがドロップされた場合は、例により先頭のファイルを再処理する。
                    DevExpress.Xpf.Core.DXMessageBox.Show($"Multiple files were dropped.\nThe first file, '{firstFileName}' will be opened and processing will proceed.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // After the command runs, the page takes focus again and the main window comes to
                // the front.
                ViewModel?.LoadFileCommand.Execute(files[0]);

                // フォーカスをページに
                this.Focus();
                // Mainを最前面に
                Application.Current.MainWindow.Activate();

            }

        } // End of private void Page_Drop(object sender, DragEventArgs e)

        private async void integratedLoadPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The top-row 2 key with Ctrl and Shift held fires the capture; other held modifiers
            // do not block it.
            if (e.Key == Key.D2 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                    && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                Focus();
                // Both captures start at once; with PageTitle "X" they are tagged X-heating and
                // X-cooling.
                var tasks = new List<Task>
                {
                    Utility.CaptureChartAndNotifyAsync(chartControlHeatingMode, notificationManager, $"{ViewModel.PageTitle}-heating"),
                    Utility.CaptureChartAndNotifyAsync(chartControlCoolingMode, notificationManager, $"{ViewModel.PageTitle}-cooling")
                };
                // Waits for both captures; a failure in either is rethrown once both have
                // finished.
                await Task.WhenAll(tasks);
            } // End of Ctrl + Shift + 2
        } // End of private void integratedLoadPage_PreviewKeyDown(object sender, KeyEventArgs e)
    }
}
