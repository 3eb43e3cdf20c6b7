namespace LANVANIXViewer.Settings;

/// <summary>
/// The names Settings.Theme takes; System follows the operating system.
/// </summary>
public enum Theme
{
    Light,
    Dark,
    System
}
