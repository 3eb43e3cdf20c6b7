/*
 * View model for the annual weather chart page. Its load command reads a data file on a worker
 * thread. It then switches to the UI dispatcher to set the X axis to the file's time step, replace
 * the seven series collections with the loaded columns, and copy the file's start and end dates
 * into the annual range settings. Errors from either thread return through the awaited task and
 * are shown in a message box. A wait indicator replaces the chart during the load, and the chart
 * is shown again whatever the outcome.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DevExpress.Xpf.Charts;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Helpers;


namespace LANVANIXViewer.ViewModels;
#nullable enable
public partial class AnnualPageViewModel : BasePageViewModel
{

	#region 构造器（构造函数）
	public AnnualPageViewModel() : base()
	{
		this.Settings = LANVANIXViewer.Settings.Settings.Instance;
		PageTitle = "Annual";
		PageDescription = "Charts time-series of temperature, humidity, solar/atmospheric radiation, wind direction and speed.";
	}

	#endregion
	#region 方法
	/// <summary>
	/// 更新 DataColumnsDic 中特定 Key 的数据到可观察集合。
	/// </summary>
	/// <param name="dataColumnsDic">包含数据列的字典。</param>
	/// <param name="key">字典中特定的 Key。</param>
	/// <param name="collection">要更新的 ObservableCollection 对象。</param>
	private void UpdateObservableCollection(
		Dictionary<string, ObservableCollection<DoubleValue>> dataColumnsDic,
		string key,
		ref ObservableCollection<DoubleValue> collection)
	{
		// The caller's collection is replaced, never filled. On a hit it becomes the very
		// ObservableCollection object held in the loaded data's dictionary; on a miss it becomes a
		// new empty one. So a column absent from the file gives an empty series rather than
		// leaving the previous data.
		if (dataColumnsDic.TryGetValue(key, out var data))
		{
			collection = data;
		}
		else
		{
			collection = new ObservableCollection<DoubleValue>();
		}
	}

	#endregion
	/// <summary>
	/// Generates the async LoadFileCommand; its parameter is the path handed to the loader.
	/// </summary>
	[RelayCommand]
	private async Task LoadFileAsync(string? filePath)
	{
		this.ChartVisibility=Visibility.Collapsed;
		this.WaitIndicatorVisibility=Visibility.Visible;
		try
		{
			await Task.Run(() =>
							 {
								 var tsData = TimeSeriesDataFactory.Load(filePath);
								 if (tsData is null)
								 {
									 throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
								 }
								 var startDate = tsData.StartDate!;
								 var endDate = tsData.EndDate!;
								 var timeStep = tsData.TimeStep;
								 // The axis and the bound collections belong to the UI thread, so
								 // they are set inside Dispatcher.Invoke. An exception thrown here
								 // is rethrown on the worker thread and reaches the catch below.
								 Application.Current.Dispatcher.Invoke(() =>
								 {
									 var options = Helpers.Utility.CreateManualDateTimeScaleOptions(timeStep!.Value);
									 this.AxisX.DateTimeScaleOptions = options;
									 var dataColumnsDic = LANVANIX.CSVParser.Models.DataFileColumns.WeatherColumnsDic;
									 ObservableCollection<DoubleValue> ambientTemperatures = AmbientTemperatures;
									 // Each lookup turns a display name from WeatherColumnsDic
									 // into the key used in the loaded data's own dictionary.
									 UpdateObservableCollection(tsData.DataColumnsDic, dataColumnsDic["Ambient"], ref ambientTemperatures);
									 AmbientTemperatures = ambientTemperatures;

									 ObservableCollection<DoubleValue> relativeHumidity = RH;
									 UpdateObservableCollection(tsData.DataColumnsDic, dataColumnsDic["Relative Humidity"], ref relativeHumidity);
									 RH = relativeHumidity;

									 ObservableCollection<DoubleValue> absoluteHumidity = AH;
									 UpdateObservableCollection(tsData.DataColumnsDic, dataColumnsDic["Absolute Humidity"], ref absoluteHumidity);
									 AH = absoluteHumidity;

									 ObservableCollection<DoubleValue> horizontalSolarRadiations = HorizontalSolarRadiations;
									 UpdateObservableCollection(tsData.DataColumnsDic, dataColumnsDic["Global Solar Radiation on Horizontal Surface"], ref horizontalSolarRadiations);
									 HorizontalSolarRadiations = horizontalSolarRadiations;

									 ObservableCollection<DoubleValue> atmosphericRadiations = AtmosphericRadiations;
									 UpdateObservableCollection(tsData.DataColumnsDic, dataColumnsDic["Atmospheric Radiation"], ref atmosphericRadiations);
									 AtmosphericRadiations = atmosphericRadiations;

									 ObservableCollection<DoubleValue> windSpeed = WindSpeed;
									 UpdateObservableCollection(tsData.DataColumnsDic, dataColumnsDic["Wind Speed"], ref windSpeed);
									 WindSpeed = windSpeed;

									 ObservableCollection<DoubleValue> windDirection = WindDir;
									 UpdateObservableCollection(tsData.DataColumnsDic, dataColumnsDic["Wind Direction"], ref windDirection);
									 WindDir = windDirection;


									 // This is checked only after all seven series are assigned. A
									 // file without ambient temperatures therefore still empties
									 // the charts, but leaves the range settings and
									 // CurrentFilePath unchanged.
									 if (AmbientTemperatures.Count == 0)
									 {
										 throw new InvalidDataException("The data could not be loaded.");
									 }

									 if (this.Settings is null)
									 {
										 throw new ArgumentNullException(nameof(this.Settings), "The settings could not be loaded.");
									 }
									 if (this.Settings.Weather is null)
									 {
										 throw new ArgumentNullException("Settings.Weather", "The weather settings could not be loaded.");
									 }
									 if (this.Settings.Weather.Annual is null)
									 {
										 throw new ArgumentNullException("Settings.Weather.Annual", "The annual weather settings could not be loaded.");
									 }
									 // The whole range, its limits and the visible range all start
									 // as the file's full span; for example, a file running from 1
									 // January to 31 December shows the entire year.
									 this.Settings.Weather.Annual.WholeRangeStart = startDate.Value;

									 this.Settings.Weather.Annual.WholeRangeEnd = endDate.Value;
									 this.Settings.Weather.Annual.WholeRangeStartLimit = startDate.Value;
									 this.Settings.Weather.Annual.WholeRangeEndLimit = endDate.Value;
									 this.Settings.Weather.Annual.VisualRangeStart = startDate.Value;

									 this.Settings.Weather.Annual.VisualRangeEnd = endDate.Value;

									 // Recorded last, so it names the file only after every step
									 // above has succeeded.
									 this.CurrentFilePath = filePath;
								 });
							 });
		}
		catch (Exception ex)
		{
			// With no message box service set, the error is dropped without being shown.
			MessageBoxService?.Show(ex.ToString() ?? "", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
		}
		finally
		{
			this.WaitIndicatorVisibility = Visibility.Collapsed;
			this.ChartVisibility = Visibility.Visible;
		}
	}

	[ObservableProperty]
	private ObservableCollection<DoubleValue> _ambientTemperatures;

	[ObservableProperty]
	private ObservableCollection<DoubleValue> _rH;

	[ObservableProperty]
	private ObservableCollection<DoubleValue> _aH;

	[ObservableProperty]
	private ObservableCollection<DoubleValue> _horizontalSolarRadiations;

	[ObservableProperty]
	private ObservableCollection<DoubleValue> _atmosphericRadiations;

	[ObservableProperty]
	private ObservableCollection<DoubleValue> _windDir;

	[ObservableProperty]
	private ObservableCollection<DoubleValue> _windSpeed;

	/// <summary>
	/// LoadFileAsync writes the scale options onto this axis, so it must be set before a load;
	/// otherwise the resulting NullReferenceException is caught and shown as an error.
	/// </summary>
	[ObservableProperty]
	private AxisX2D _axisX;
}
