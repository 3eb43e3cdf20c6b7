// Plain stand-in for Notifications.Wpf.Core (not served here): ShowAsync shows a small window with
// the title and the message in the lower right of the screen, closes it when the expiration time
// has passed, and runs onClick when it is clicked.
namespace Notifications.Wpf.Core
{
    public enum NotificationType
    {
        Information
    }

    public class NotificationContent
    {
        public string Title { get; set; } = "";

        public string Message { get; set; } = "";

        public NotificationType Type { get; set; }
    }

    public class NotificationManager
    {
        public async Task ShowAsync(NotificationContent content, TimeSpan? expirationTime = null, Action? onClick = null)
        {
            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.Children.Add(new TextBlock { Text = content.Title, FontWeight = FontWeights.SemiBold });
            panel.Children.Add(new TextBlock { Text = content.Message, TextWrapping = TextWrapping.Wrap });
            var window = new Window
            {
                Content = panel,
                Width = 360,
                SizeToContent = SizeToContent.Height,
                WindowStyle = WindowStyle.ToolWindow,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                Left = SystemParameters.WorkArea.Right - 372,
                Top = SystemParameters.WorkArea.Bottom - 120
            };
            window.MouseLeftButtonUp += (_, _) =>
            {
                onClick?.Invoke();
                window.Close();
            };
            window.Show();
            await Task.Delay(expirationTime ?? TimeSpan.FromSeconds(5));
            window.Close();
        }
    }
}
