using System.Windows.Controls;
using System.Windows.Input;

namespace LANVANIXViewer.Helpers
{
    /// <summary>
    /// What a chart page does with a file dropped on it and with its save shortcut.
    /// </summary>
    internal static class ChartPageInput
    {
        public static void DragOver(DragEventArgs e)
        {
            // Only files are accepted, as a copy.
            e.Effects = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        /// <summary>
        /// Loads the first dropped file, after a warning when several were dropped, then gives the
        /// focus back to the page so that its shortcut works.
        /// </summary>
        public static void Drop(Page page, DragEventArgs e, ICommand loadFile)
        {
            if (e.Data.GetData(DataFormats.FileDrop) is not string[] { Length: > 0 } files) return;
            if (files.Length > 1)
            {
                DevExpress.Xpf.Core.DXMessageBox.Show($"Multiple files were dropped.\nThe first file, '{Path.GetFileName(files[0])}' will be opened and processing will proceed.",
                    "Warning", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            loadFile.Execute(files[0]);
            page.Focus();
            Application.Current.MainWindow.Activate();
        }

        /// <summary>
        /// Ctrl+Shift+2 (the top-row 2) saves the page's charts.
        /// </summary>
        public static bool IsSaveShortcut(KeyEventArgs e)
        {
            return e.Key == Key.D2 && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control
                && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift;
        }
    }
}
