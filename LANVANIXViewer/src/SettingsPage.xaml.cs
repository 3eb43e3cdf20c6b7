/*
 * Code-behind for the settings page: it loads the XAML, then sets a new SettingsPageViewModel as
 * the DataContext that the page's bindings read.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Core;
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Controls;
using LANVANIXViewer.ViewModels;
#nullable enable
namespace LANVANIXViewer;

internal partial class SettingsPage : Page
{
    #region 构造器（构造函数）
    public SettingsPage()
    {
        InitializeComponent();
        DataContext = new SettingsPageViewModel();
    }
    #endregion
}
