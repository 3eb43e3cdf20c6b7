/*
 * Backs the Result Analysis page by exposing its title, description and navigation cards, and
 * turns a card's page type into a navigation request through the injected navigation service.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Core;
using LANVANIXViewer.Controls;
using LANVANIXViewer.Models;
using System.Reflection.Metadata;
using CommunityToolkit.Mvvm.Messaging;

namespace LANVANIXViewer.ViewModels;

public partial class ResultAnalysisPageViewModel : ObservableObject
{
    // Fields
    private readonly Navigation.INavigationService _navigationService;

    [ObservableProperty]
    private string _pageTitle = "Result Analysis";

    [ObservableProperty]
    private string _pageDescription = "Analyze and chart the results.";

    /// <summary>
    /// The cards are fetched once per view model instance from the shared data source, keyed by the
    /// same text as the default title.
    /// </summary>
    [ObservableProperty]
    private ICollection<ControlInfoDataItem> _navigationCards = ControlsInfoDataSource.Instance.GetControlsInfo("Result Analysis");

    // Constructor
    public ResultAnalysisPageViewModel(LANVANIXViewer.Navigation.INavigationService navigationService)
    {
        _navigationService = navigationService;
    }

    /// <summary>
    /// Navigates to the specified page type.
    /// </summary>
    /// <param name="pageType">The CLR type of the page to navigate to.</param>
    [RelayCommand]
    public void Navigate(object pageType)
    {
        // Arguments that are not a Type, including null, are ignored, so the generated
        // NavigateCommand does nothing for them.
        if (pageType is Type t)
        {
            _navigationService.NavigateTo(t);
        }
    }
}
