/*
 * View model for the weather data landing page: it shows the navigation cards listed under
 * "Weather Data" and passes a chosen page type to the injected navigation service.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Windows;
using LANVANIXViewer.Models;
using LANVANIXViewer.Navigation;

namespace LANVANIXViewer.ViewModels;
#nullable enable
public partial class WeatherDataPageViewModel : ObservableObject
{
	#region 字段（成员变量）
	private readonly INavigationService _navigationService;
	#endregion
	#region 构造器（构造函数）
	public WeatherDataPageViewModel(INavigationService navigationService)
	{
		_navigationService = navigationService;
	}
	#endregion
	#region 方法
	[RelayCommand]
	public void Navigate(object pageType)
	{
		// Only Type arguments navigate; any other parameter, including null, is ignored.
		if (pageType is Type t)
			_navigationService.NavigateTo(t);
	}
	#endregion
	[ObservableProperty]
	private string _pageTitle = "Weather Data";

	[ObservableProperty]
	private string _pageDescription = "Charting weather data.";

	/// <summary>
	/// Read once when the view model is built; the ! means a null result from the data source is
	/// not guarded.
	/// </summary>
	[ObservableProperty]
	private ICollection<ControlInfoDataItem> _navigationCards = ControlsInfoDataSource.Instance.GetControlsInfo("Weather Data")!;


}
