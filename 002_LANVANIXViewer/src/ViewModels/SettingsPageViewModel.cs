using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.Settings;
namespace LANVANIXViewer.ViewModels;
public partial class SettingsPageViewModel : ObservableObject
{
    #region 构造器（构造函数）
    public SettingsPageViewModel()
    {
        // Binds to the shared settings instance, so edits made through this page change the same
        // object other pages read.
        this.Settings = LANVANIXViewer.Settings.Settings.Instance;
        PageTitle = "Settings";
    }
    #endregion
    [RelayCommand]
    void SaveSettings()
    {
        this._settings!.Save();
    }

    /// <summary>
    /// Not marked as a relay command, so the page's ResetSettingsCommand binding has no generated
    /// command behind it.
    /// </summary>
    public void ResetSettings()
    {
        this._settings!.Reset();
    }

    [ObservableProperty]
    public string _pageTitle = "Settings";

    [ObservableProperty]
    public string _pageDescription = "Settings page";

    [ObservableProperty]
    public Settings.Settings? _settings;
}
