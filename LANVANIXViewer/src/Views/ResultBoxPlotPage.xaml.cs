/*
 * Code-behind for four box plot charts (room temperature, surface temperature, relative and
 * absolute humidity) and a tree of rooms. The constructor gives the view model the tree and each
 * chart, diagram and y axis, which the view model draws into directly. Tree check changes go to
 * OnCheckStateChanged. Ctrl+Shift+2 exports all four charts at once, and each file name gets its
 * own suffix.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Notifications.Wpf.Core;
using System.Windows.Controls;
using System.Windows.Input;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    /// <summary>
    /// Monthly box plots of the room and surface temperatures and humidity of the rooms checked in
    /// the tree, from the result file dropped on the page.
    /// </summary>
    public partial class ResultBoxPlotPage : Page
    {
        public ResultBoxPlotPageViewModel ViewModel { get; }

        readonly NotificationManager notificationManager = new();

        public ResultBoxPlotPage(ResultBoxPlotPageViewModel viewModel)
        {
            InitializeComponent();

            viewModel.MessageBoxService = new MessageBoxService();
            ViewModel = viewModel;
            DataContext = this;

            // The view model draws into these directly.
            ViewModel.TreeViewControl = treeView;
            // ChartControl and ChartTemperature both receive the temperature chart, so anything
            // the view model does through ChartControl acts on that chart.
            ViewModel.ChartControl = chartTemperature;
            ViewModel.ChartTemperature = chartTemperature;
            ViewModel.DiagramTemperature = diagramTemperature;
            ViewModel.AxisyTemperature = axisyTemperature;
            ViewModel.ChartSurfTemp = chartSurfTemp;
            ViewModel.DiagramSurfTemp = diagramSurfTemp;
            ViewModel.AxisySurfTemp = axisySurfTemp;
            ViewModel.ChartRelHumidity = chartRelHumidity;
            ViewModel.DiagramRelHumidity = diagramRelHumidity;
            ViewModel.AxisyRelHumidity = axisyRelHumidity;
            ViewModel.ChartAbsHumidity = chartAbsHumidity;
            ViewModel.DiagramAbsHumidity = diagramAbsHumidity;
            ViewModel.AxisyAbsHumidity = axisyAbsHumidity;

            Focusable = true;
            Focus();
        }

        /// <summary>
        /// The node content is cast to RoomTreeNode, so a node holding anything else throws
        /// InvalidCastException here.
        /// </summary>
        private void treeView_NodeCheckStateChanged(object sender, TreeViewNodeEventArgs e)
            => ViewModel.OnCheckStateChanged((RoomTreeNode)e.Node.Content, e.Node.IsChecked!);

        private void Page_DragOver(object sender, DragEventArgs e) => ChartPageInput.DragOver(e);

        private void Page_Drop(object sender, DragEventArgs e) => ChartPageInput.Drop(this, e, ViewModel.LoadFileCommand);

        private async void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Returns for every other key, so the captures run only on the shortcut.
            if (!ChartPageInput.IsSaveShortcut(e)) return;
            // Task.WhenAll starts the four exports together and waits for all of them. The -temp,
            // -surface, -RH and -AH suffixes keep the four file names apart. If one export throws,
            // the others still finish before the exception comes back here.
            await Task.WhenAll(
                Utility.CaptureChartAndNotifyAsync(chartTemperature, notificationManager, $"{ViewModel.PageTitle}-temp"),
                Utility.CaptureChartAndNotifyAsync(chartSurfTemp, notificationManager, $"{ViewModel.PageTitle}-surface"),
                Utility.CaptureChartAndNotifyAsync(chartRelHumidity, notificationManager, $"{ViewModel.PageTitle}-RH"),
                Utility.CaptureChartAndNotifyAsync(chartAbsHumidity, notificationManager, $"{ViewModel.PageTitle}-AH"));
        }
    }
}
