/*
 * Code-behind for the climograph page. It supplies the view model's MessageBoxService and exposes
 * the view model to the XAML through the ViewModel property on the page, which is its own
 * DataContext. Drops and the save shortcut go through ChartPageInput; saving exports chartControl
 * under ViewModel.PageTitle.
 */
using Notifications.Wpf.Core;
using System.Windows.Controls;
using System.Windows.Input;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    /// <summary>
    /// The climograph of each weather file dropped on the page, side by side.
    /// </summary>
    public partial class ClimographPage : Page
    {
        public ClimographPageViewModel ViewModel { get; }

        readonly NotificationManager notificationManager = new();

        public ClimographPage(ClimographPageViewModel viewModel)
        {
            InitializeComponent();

            viewModel.MessageBoxService = new MessageBoxService();
            ViewModel = viewModel;
            // Bindings resolve against the page, so the XAML paths start with ViewModel.
            DataContext = this;

            // Focusable must be true before Focus, or the page would not take keyboard focus and
            // the save shortcut would not reach Page_PreviewKeyDown.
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
