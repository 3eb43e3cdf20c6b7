/*
 * Holds the observable state shared by page view models: titles, the open file's path and name,
 * chart and wait indicator visibility, settings and a message box service. Setting CurrentFilePath
 * also recomputes CurrentFileName.
 */
using System.IO;
using LANVANIXViewer.Helpers;
using LANVANIXViewer.Settings;

namespace LANVANIXViewer.ViewModels;

/// <summary>
/// ViewModelの基底
/// </summary>
public abstract partial class BasePageViewModel : ObservableObject
{
    public IMessageBoxService MessageBoxService { get; set; }
    [ObservableProperty]
    private string _pageTitle;
    [ObservableProperty]
    private string _pageDescription;
    [ObservableProperty]
    private string _currentFilePath;
    [ObservableProperty]
    private string _currentFileName;
    [ObservableProperty]
    private Visibility _chartVisibility;
    [ObservableProperty]
    private Visibility _waitIndicatorVisibility = Visibility.Collapsed;

    [ObservableProperty]
    public Settings.Settings _settings;
    /// <summary>
    /// Path.GetFileName keeps only the last component, so C:\data\wind.csv gives wind.csv.
    /// </summary>
    partial void OnCurrentFilePathChanged(string value)
    {
        // ファイルパスが変更されたらファイル名も更新
        CurrentFileName = Path.GetFileName(value);
    }
}
