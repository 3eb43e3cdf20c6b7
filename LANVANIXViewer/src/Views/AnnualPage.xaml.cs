using Notifications.Wpf.Core;
using System.Windows.Controls;
using System.Windows.Input;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    /// <summary>
    /// One pane per weather quantity of the file dropped on the page, over one date axis.
    /// </summary>
    public partial class AnnualPage : Page
    {
        public AnnualPageViewModel ViewModel { get; }

        readonly NotificationManager notificationManager = new();

        public AnnualPage(AnnualPageViewModel viewModel)
        {
            InitializeComponent();

            viewModel.MessageBoxService = new MessageBoxService();
            ViewModel = viewModel;
            DataContext = this;

            // The view model sets the axis's date-time scale from the file's time step.
            ViewModel.AxisX = axisX;

            Focusable = true;
            Focus();
        }

        private void Page_DragOver(object sender, DragEventArgs e) => ChartPageInput.DragOver(e);

        private void Page_Drop(object sender, DragEventArgs e) => ChartPageInput.Drop(this, e, ViewModel.LoadFileCommand);

        private async void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (ChartPageInput.IsSaveShortcut(e))
                await Utility.CaptureChartAndNotifyAsync(chartControl, notificationManager, ViewModel.PageTitle);
        }
    }
}
