using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using Microsoft.Win32;
using Notifications.Wpf.Core;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    /// <summary>
    /// Interaction logic for PeriodicHeatLoadPage.xaml
    /// </summary>
    public partial class PeriodicHeatLoadPage : Page
    {
        public PeriodicHeatLoadPageViewModel ViewModel { get; }

        public PeriodicHeatLoadPage(PeriodicHeatLoadPageViewModel viewModel)
        {
            InitializeComponent();

            // Instantiate and inject MessageBoxService before view model initialization.
            viewModel.MessageBoxService = new MessageBoxService();
            ViewModel = viewModel;

            // Assign diagram to ViewModel for notifications (period monthly chart)
            ViewModel.HeatingLoadDiagram = periodHeatingLoadDiagram;
            ViewModel.CoolingLoadDiagram = periodCoolingLoadDiagram;

            // As on the monthly page, only values within 0.001 of zero lose their label.
            double threshold = 0.001;

            // The point itself stays drawn. Only its label text is cleared.
            chartControlPeriodHeatingLoad.CustomDrawSeriesPoint += (s, e) =>
            {
                // Suppress label for floating-point zero-like values
                if (Math.Abs(e.SeriesPoint.Value) < threshold)
                {
                    e.LabelText = string.Empty;
                }
            };

            chartControlPeriodCoolingLoad.CustomDrawSeriesPoint += (s, e) =>
            {
                // Suppress label for floating-point zero-like values
                if (Math.Abs(e.SeriesPoint.Value) < threshold)
                {
                    e.LabelText = string.Empty;
                }
            };

            // Set DataContext for binding after ViewModel and component initialization
            DataContext = this;

            // Enable keyboard focus
            Focusable = true;
            Focus(); // Ensures the page can receive shortcuts
        }

        private readonly NotificationManager notificationManager = new NotificationManager();
        private void Page_DragOver(object sender, DragEventArgs e)
        {
            // Accept only file drops
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void Page_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Get the dropped files
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // This assumes the drop holds at least one path, because files[0] is read before
                // the count is checked.
                string firstFileName = Path.GetFileName(files[0]);

                // Check for multiple files
                if (files.Length > 1)
                {
                    // The box is modal, so loading starts only after it is dismissed. Only the
                    // first path is passed on.
                    DevExpress.Xpf.Core.DXMessageBox.Show(
                        $"Multiple files were dropped.\nThe first file, '{firstFileName}' will be opened and processing will proceed.",
                        "Warning",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }

                ViewModel?.LoadFileCommand.Execute(files[0]);


                // Focus and window activation are restored after loading so the capture shortcut
                // responds without another click.
                Focus();
                Application.Current.MainWindow.Activate();
            }
        }

        private async void periodicHeatLoadPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // HasFlag also lets extra modifiers through, so Ctrl+Alt+Shift+B also matches.
            if (e.Key == Key.B && Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                Focus();
                // Both captures run concurrently. The "-heating" and "-cooling" suffixes keep the
                // two file names distinct for the same PageTitle.
                await Task.WhenAll(
                    Utility.CaptureChartAndNotifyAsync(chartControlPeriodHeatingLoad, notificationManager, ViewModel.PageTitle + "-heating"),
                    Utility.CaptureChartAndNotifyAsync(chartControlPeriodCoolingLoad, notificationManager, ViewModel.PageTitle + "-cooling")
                );
            }

        }
    }
}
