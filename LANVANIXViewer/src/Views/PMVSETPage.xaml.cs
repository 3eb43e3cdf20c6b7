/*
 * Code-behind for a page with a single chart that injects a message box service into the view
 * model. It then hands the view model the diagram, chart control, X axis, both Y axes and the tree
 * view, so the view model can work with them directly. When a tree node's check state changes, the
 * event goes to the view model. File drops load the first path, and Ctrl+Alt+B captures the chart
 * under a fixed name.
 */
using DevExpress.Xpf.Charts;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Grid.TreeList;
using Microsoft.Win32;
using Notifications.Wpf.Core;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.Views
{
    /// <summary>
    /// Interaction logic for PMVSETPage.xaml
    /// </summary>
    public partial class PMVSETPage : Page
    {
        public PMVSETPageViewModel ViewModel { get; }

        public PMVSETPage(PMVSETPageViewModel viewModel)
        {
            // Named controls such as treeView and axisX exist only after this call, so the
            // assignments below depend on it.
            InitializeComponent();

            // Instantiate and inject MessageBoxService before view model initialization.
            viewModel.MessageBoxService = new MessageBoxService();
            ViewModel = viewModel;

            // With the page as DataContext, bindings go through its ViewModel property.
            DataContext = this;

            // Assign diagram to ViewModel for notifications
            ViewModel.PMVSETDiagram = PMVSETDiagram;
            // The view model receives the live controls, not copies of their data.
            ViewModel.ChartControl = chartControl;
            ViewModel.AxisX = axisX;
            ViewModel.AxisyPMV = axisyPMV;
            ViewModel.AxisySET = axisySET;
            ViewModel.TreeViewControl = treeView;

            // Enable keyboard focus
            Focusable = true;
            Focus(); // Ensures the page can receive shortcuts
        }

        /// <summary>
        /// This assumes every node's Content is a RoomTreeNode; any other content makes the cast
        /// throw. The ! operator only silences the compiler's null warning and passes the value
        /// through unchanged.
        /// </summary>
        private void treeView_NodeCheckStateChanged(object sender, TreeViewNodeEventArgs e)
            => ViewModel.OnCheckStateChanged((RoomTreeNode)e.Node.Content, e.Node.IsChecked!);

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

                // Only the first dropped path is loaded, even when the warning above was shown.
                ViewModel?.LoadFileCommand.Execute(files[0]);

                Focus();
                // This brings the main window forward after a drag from another window.
                Application.Current.MainWindow.Activate();
            }
        }

        private readonly NotificationManager notificationManager = new NotificationManager();
        private async void Page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // HasFlag also matches when extra modifiers such as Shift are held.
            if (e.Key == Key.B && Keyboard.Modifiers.HasFlag(ModifierKeys.Control) && Keyboard.Modifiers.HasFlag(ModifierKeys.Alt))
            {
                // The capture name is the literal "SET_PMV", not built from a page title.
                await Utility.CaptureChartAndNotifyAsync(chartControl, notificationManager, "SET_PMV");
            }
        }
    }
}
