namespace LANVANIXViewer.Settings;

/// <summary>
/// Who uses the viewer, as the Settings page edits it; saved with the rest of the settings.
/// </summary>
public partial class UserSettings : ObservableObject
{
    [ObservableProperty] private string _username = "";
    [ObservableProperty] private string _name = "";
}
