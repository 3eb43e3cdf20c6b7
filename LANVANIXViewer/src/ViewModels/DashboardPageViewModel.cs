/*
 * Supplies the dashboard's navigation cards and a command that asks the navigation service to open
 * a page chosen by its type.
 */
using DevExpress.Xpf.Core;
using LANVANIXViewer.Models;
using LANVANIXViewer.Navigation;
using LANVANIXViewer.ViewModels;

namespace LANVANIXViewer.ViewModels;

/// <summary>
/// ダッシュボードページに表示するownerのViewModel
/// </summary>
public partial class DashboardPageViewModel : ObservableObject
{
    private readonly INavigationService _navigationService;
    /// <summary>
    /// Filled once, when the view model is created, from the shared data source instance.
    /// </summary>
    [ObservableProperty]
    private ICollection<ControlInfoDataItem> _navigationCards = ControlsInfoDataSource.Instance.GetGroupedControlsInfo();
    public DashboardPageViewModel(INavigationService navigationService)
    {
        _navigationService = navigationService;
    }
    [RelayCommand]
    public void Navigate(object pageType)
    {
        // Arguments that are not a Type are ignored without navigating.
        if (pageType is Type type)
            _navigationService.NavigateTo(type);
    }
}
