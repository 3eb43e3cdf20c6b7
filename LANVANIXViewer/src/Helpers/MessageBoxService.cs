/*
 * Shows a DevExpress DXMessageBox owned by the main window and runs it through the UI dispatcher's
 * Invoke, so the caller blocks until the user answers.
 */
using System.Windows;

namespace LANVANIXViewer.Helpers
{
    /// <summary>
    /// MessageBoxのラッパーサービス
    /// MVVMパターンでMessageBox.Show()を呼び出すために使用
    /// </summary>
    public class MessageBoxService : IMessageBoxService
    {
        public MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            return System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                return DevExpress.Xpf.Core.DXMessageBox.Show(System.Windows.Application.Current.MainWindow, message, caption, button, icon);
            });
        }
    }
}
