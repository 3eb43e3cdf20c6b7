namespace LANVANIXViewer;

/// <summary>
/// The LANVANIX Viewer: starts the main window.
/// </summary>
public partial class App : Application
{
    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        new MainWindow().Show();
    }
}
