/*
 * Code-behind for one chart of room temperature, humidity and surface temperatures, and a tree of
 * rooms. The constructor gives the view model the chart, its diagram, the x axis, three y axes and
 * the tree, and the view model draws into them directly. Tree check changes go to
 * OnCheckStateChanged. Drops and the save shortcut go through ChartPageInput; saving exports
 * chartControl under ViewModel.PageTitle.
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
    /// The temperature, humidity and surface temperatures of the rooms checked in the tree, from the
    /// result file dropped on the page.
    /// </summary>
    public partial class RoomTempAndHumidityPage : Page
    {
        public RoomTempAndHumidityPageViewModel ViewModel { get; }

        readonly NotificationManager notificationManager = new();

        public RoomTempAndHumidityPage(RoomTempAndHumidityPageViewModel viewModel)
        {
            InitializeComponent();

            viewModel.MessageBoxService = new MessageBoxService();
            ViewModel = viewModel;
            DataContext = this;

            // The view model draws into these directly.
            ViewModel.ChartControl = chartControl;
            // A single diagram carries all series. The temperature, relative humidity and absolute
            // humidity axes are separate y axes on it, sharing axisX.
            ViewModel.RoomTempAndHumidityDiagram = roomTempAndHumidityDiagram;
            ViewModel.AxisX = axisX;
            ViewModel.AxisyTemp = axisyTemp;
            ViewModel.AxisyRelHumidity = axisyRelHumidity;
            ViewModel.AxisyAbsHumidity = axisyAbsHumidity;
            ViewModel.TreeViewControl = treeView;

            Focusable = true;
            Focus();
        }

        /// <summary>
        /// The cast to RoomTreeNode assumes every tree node's content is one; any other content
        /// throws here.
        /// </summary>
        private void treeView_NodeCheckStateChanged(object sender, TreeViewNodeEventArgs e)
            => ViewModel.OnCheckStateChanged((RoomTreeNode)e.Node.Content, e.Node.IsChecked!);

        private void Page_DragOver(object sender, DragEventArgs e) => ChartPageInput.DragOver(e);

        private void Page_Drop(object sender, DragEventArgs e) => ChartPageInput.Drop(this, e, ViewModel.LoadFileCommand);

        private async void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ChartPageInput.IsSaveShortcut(e))
                await Utility.CaptureChartAndNotifyAsync(chartControl, notificationManager, ViewModel.PageTitle);
        }
    }
}
