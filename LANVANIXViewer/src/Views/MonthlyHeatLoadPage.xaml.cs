/*
 * Code-behind for a page with a monthly chart and an annual chart that hands its chart diagrams to
 * the injected view model and sets itself as DataContext, so bindings reach data through the
 * ViewModel property. Both charts hide labels on points whose values are close to zero. File drops
 * pass the first path to the view model's load command. Ctrl+Alt+B captures both charts at the
 * same time through one shared notification manager.
 */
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
    /// Interaction logic for MonthlyHeatLoadPage.xaml
    /// </summary>
    public partial class MonthlyHeatLoadPage : Page
    {
        public MonthlyHeatLoadPageViewModel ViewModel { get; }

        public MonthlyHeatLoadPage(MonthlyHeatLoadPageViewModel viewModel)
        {
            // This must run first: the named elements such as monthlyLoadDiagram and the chart
            // controls are null until the XAML is loaded.
            InitializeComponent();

            // Each view model passed in gets a new MessageBoxService before the page stores it.
            viewModel.MessageBoxService = new MessageBoxService();
            ViewModel = viewModel;
            
            // Assign diagram to ViewModel for notifications (monthly chart)
            ViewModel.MonthlyLoadDiagram = monthlyLoadDiagram;
            ViewModel.AnnualLoadDiagram = annualLoadDiagram;

            // The comparison is strict, so 0.0004 and -0.0002 lose their labels while 0.001 keeps
            // its label.
            double threshold = 0.001;

            chartControlMonthlyHeatLoad.CustomDrawSeriesPoint += (s, e) =>
            {
                // Suppress label for floating-point zero-like values
                if (Math.Abs(e.SeriesPoint.Value) < threshold)
                {
                    // Only the label text is blanked; the point itself is still drawn.
                    e.LabelText = string.Empty;
                }
            };

            chartControlAnnualHeatLoad.CustomDrawSeriesPoint += (s, e) =>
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

        /// <summary>
        /// One manager per page instance, used by both chart captures.
        /// </summary>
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
            // Marking the event handled stops other handlers from replacing the effect chosen
            // here.
            e.Handled = true;
        }

        private void Page_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Get the dropped files
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // The name is used only in the warning text below.
                string firstFileName = Path.GetFileName(files[0]);

                // Check for multiple files
                if (files.Length > 1)
                {
                    DevExpress.Xpf.Core.DXMessageBox.Show(
                        $"Multiple files were dropped.\nThe first file, '{firstFileName}' will be opened and processing will proceed.",
                        "Warning",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                }

                // Only the first path is loaded, even after the warning.
                ViewModel?.LoadFileCommand.Execute(files[0]);

                // Focus returns to the page so the keyboard shortcut works again after a drop.
                Focus();
                Application.Current.MainWindow.Activate();
            }
        }

        private async void monthlyHeatLoadPage_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // HasFlag also matches when other modifiers are held, so Ctrl+Alt+Shift+B also
            // triggers the capture.
            if (e.Key == Key.B && Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                Focus();
                // Both captures start before either is awaited. The suffixes keep the names apart:
                // with a PageTitle of "X", the names are "X-monthly" and "X-annual".
                await Task.WhenAll(
                    Utility.CaptureChartAndNotifyAsync(chartControlMonthlyHeatLoad, notificationManager, ViewModel.PageTitle + "-monthly"),
                    Utility.CaptureChartAndNotifyAsync(chartControlAnnualHeatLoad, notificationManager, ViewModel.PageTitle + "-annual")
                );
            }

        }
    }
}
