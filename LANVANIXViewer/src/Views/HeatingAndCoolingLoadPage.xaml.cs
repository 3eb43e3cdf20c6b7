/*
 * Code-behind for a load chart page. The constructor gives the view model a message box service
 * and the named chart, diagram, axis and tree controls so it can drive them directly, and the page
 * binds to itself. Dropping files sends the first path to the view model's LoadFileCommand.
 * Ctrl+Shift+2 captures the chart and raises a notification through the page's own
 * NotificationManager.
 */
using Notifications.Wpf.Core;

using System.IO;
using System.Windows;
using System.Windows.Input;

using LANVANIXViewer.Helpers;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    /// <summary>
    /// HeatingAndCoolingLoadPage.xaml に対する相互作用ロジック
    /// </summary>
    public partial class HeatingAndCoolingLoadPage : System.Windows.Controls.Page
    {
        public HeatingAndCoolingLoadPageViewModel ViewModel { get; }

        readonly NotificationManager notificationManager = new();

        public HeatingAndCoolingLoadPage(HeatingAndCoolingLoadPageViewModel viewModel)
        {
            InitializeComponent();

            // The service is set on the parameter before ViewModel is assigned, so the view model
            // already has it when the page starts using it.
            viewModel.MessageBoxService = new MessageBoxService();

            // ViewModel
            ViewModel = viewModel;
            this.DataContext = this;

            // These controls are created by InitializeComponent, so these assignments must come
            // after it or they would hand over nulls.
            ViewModel.ChartControl = chartControl;
            ViewModel.HeatingCoolingDiagram = heatingCoolingLoadDiagram;
            ViewModel.AxisX = axisX;
            ViewModel.AxisyHeatLoad = axisyHeatLoad;
            ViewModel.AxisyBuildingHeatLoad = axisyBuildingHeatLoad;
            ViewModel.TreeViewControl = treeView;

            // The page is made focusable and focused so that its PreviewKeyDown shortcut sees key
            // presses.
            this.Focusable = true;
            this.Focus();

        } // End of constructor HeatingAndCoolingLoadPage

        /// <summary>
        /// The node content is cast to RoomTreeNode, so every node in the tree must carry that type
        /// or this cast throws.
        /// </summary>
        private void treeView_NodeCheckStateChanged(object sender, DevExpress.Xpf.Grid.TreeList.TreeViewNodeEventArgs e)
            => ViewModel.OnCheckStateChanged((RoomTreeNode)e.Node.Content, e.Node.IsChecked!);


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
            // Marking the event handled keeps the Copy or None effect chosen here for the drag
            // cursor.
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
                // With several files dropped, a warning names the first one; dropping a.csv and
                // b.csv opens only a.csv.
                if (files.Length > 1)
                {
                    // 複数ファイルがドロップされた場合は、例により先頭のファイルを再処理する。
                    DevExpress.Xpf.Core.DXMessageBox.Show($"Multiple files were dropped.\nThe first file, '{firstFileName}' will be opened and processing will proceed.",
                        "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                // The full path, not the short name, goes to the command; the page itself reads
                // nothing from the file.
                ViewModel?.LoadFileCommand.Execute(files[0]);

                // フォーカスをページに
                this.Focus();
                // Mainを最前面に
                Application.Current.MainWindow.Activate();

            }

        } // End of private void Page_Drop(object sender, DragEventArgs e)

        private async void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key.D2 is the top-row 2 key, not the keypad; the masks require Ctrl and Shift but do
            // not rule out other modifiers such as Alt.
            if (e.Key == Key.D2 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                    && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                // The handler is async void because it is an event handler; the page title is
                // passed with the chart to the capture helper.
                await Utility.CaptureChartAndNotifyAsync(chartControl, notificationManager, ViewModel.PageTitle);
            }

        } // End of private void Page_PreviewKeyDown(object sender, KeyEventArgs e)
    }
}
