namespace LANVANIXViewer.Helpers
{
    /// <summary>
    /// Shows a message box for a view model, which has no window of its own.
    /// </summary>
    public interface IMessageBoxService
    {
        MessageBoxResult Show(string message, string caption, MessageBoxButton button, MessageBoxImage icon);
    }
}
