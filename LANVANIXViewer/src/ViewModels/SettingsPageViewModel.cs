/*
 * View model for the settings page: it exposes the object returned by Settings.Instance for
 * binding and wraps that object's Save and Reset as commands, so edits on the page act on that
 * object directly.
 */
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
        this.Settings = LANVANIXViewer.Settings.Settings.Instance;
        PageTitle = "Settings";
    }
    #endregion
    [RelayCommand]
    void SaveSettings()
    {
        // The ! assumes the constructor found an instance; if it is null, this line throws.
        Settings!.Save();
    }

    /// <summary>
    /// The page's ResetSettingsCommand: restores the default settings and saves them.
    /// </summary>
    [RelayCommand]
    public void ResetSettings()
    {
        Settings!.Reset();
    }

    [ObservableProperty]
    public string _pageTitle = "Settings";

    [ObservableProperty]
    public string _pageDescription = "Settings page";

    [ObservableProperty]
    public Settings.Settings? _settings;
}
