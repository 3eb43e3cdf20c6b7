/*
 * Loads a result file in the background, builds heat map cell collections for five indoor
 * quantities, and exposes the selected room's collections and show/hide flags to the chart view.
 * LoadFileAsync fills heatMapDataListDic keyed by quantity name and then by column name, clamps
 * PMV and relative humidity values, and derives the room list from column-name suffixes and the
 * vertical grid spacing from the sampling interval. Choosing the first room then runs
 * OnSelectedRoomNoChanged, which looks up each quantity's column for that room and either binds
 * its cells or shows a no-data message. XNavigationClick runs after each load and whenever the
 * title font size changes, and recomputes the 24-hour axis label position.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Settings;

namespace LANVANIXViewer.ViewModels
{
	public partial class HeatmapPageViewModel : BasePageViewModel
	{
		#region Fields
		[ObservableProperty]
		Visibility _yAxis24hourTempVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _yAxis24hourRHVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _yAxis24hourAHVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _yAxis24hourPMVVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _yAxis24hourSETVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _noTempDataTextVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _noRHDataTextVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _noAHDataTextVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _noPMVDataTextVisibility = Visibility.Collapsed;
		[ObservableProperty]
		Visibility _noSETDataTextVisibility = Visibility.Collapsed;
		[ObservableProperty]
		ObservableCollection<CellData> _cellDataListTemp;
		[ObservableProperty]
		ObservableCollection<CellData> _cellDataListRH;
		[ObservableProperty]
		ObservableCollection<CellData> _cellDataListAH;
		[ObservableProperty]
		ObservableCollection<CellData> _cellDataListPMV;
		[ObservableProperty]
		ObservableCollection<CellData> _cellDataListSET;
		[ObservableProperty]
		double _gridSpacingY;
		[ObservableProperty]
		string _yPos24hour;
		[ObservableProperty]
		List<string> _selectableRoomNumbers;
		[ObservableProperty]
		string _selectedRoomNo;

		/// <summary>
		/// Outer key is a quantity name such as "Temperature" or "SET*"; inner key is a column name
		/// as returned by CreateHeatMapData, and its value holds that column's cells.
		/// </summary>
		Dictionary<string, Dictionary<string, ObservableCollection<CellData>>> heatMapDataListDic;

		/// <summary>
		/// Maps each of the five quantity names to its column prefix; rebuilt on every load.
		/// </summary>
		Dictionary<string, string> indoorResultPrefixDic;
		#endregion

		#region Constructor
		public HeatmapPageViewModel() 
		{
			Settings = LANVANIXViewer.Settings.Settings.Instance;
			PageTitle = "Heatmap";
			PageDescription = "Annual heat map of indoor temperature, humidity, PMV, and SET* for thermal comfort assessment.";
			// Subscribes only when the font size object raises change notifications; the finalizer
			// removes the same handler.
			if (Settings.Result.Heatmap.FontSize is INotifyPropertyChanged notifySetting)
			{
				notifySetting.PropertyChanged += OnFontSizePropertyChanged;
			}
		}

		private void OnFontSizePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// A change of the title font size shifts the 24-hour label, so its position is
			// recomputed with the current navigation setting.
			if (e.PropertyName == "Titile")
			{
				XNavigationClickCommand.Execute(Settings.Result.Heatmap.XNavigation);
			}
		}


		~HeatmapPageViewModel()
		{
			if (Settings.Result.Heatmap.FontSize is INotifyPropertyChanged notifySetting)
			{
				notifySetting.PropertyChanged -= OnFontSizePropertyChanged;
			}
		} 
		#endregion

		#region Commands

		private bool CanLoadFileAsync(string parameter)
		{
			// Only null disables the command; an empty path still runs it and reaches the message
			// below.
			return parameter != null;
		}

		[RelayCommand(CanExecute = nameof(CanLoadFileAsync))]
		private async Task LoadFileAsync(string filePath)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				MessageBoxService?.Show("Please select a file.",
						  "Error",
						  MessageBoxButton.OK,
						  MessageBoxImage.Error);
				return;
			}

			ChartVisibility = Visibility.Collapsed;
			WaitIndicatorVisibility = Visibility.Visible;

			// Keeps only the five indoor quantities; their names become the outer keys of
			// heatMapDataListDic that later lookups use.
			indoorResultPrefixDic = DataFileColumns.ResultPrefixDic
								   .Where(kv => kv.Key == "Temperature"
										  || kv.Key == "Relative Humidity"
										  || kv.Key == "Absolute Humidity"
										  || kv.Key == "PMV"
										  || kv.Key == "SET*")
								   .ToDictionary(kv => kv.Key, kv => kv.Value);
			try
			{
				await Task.Run(() =>
				{
					TimeSeriesData? tsData = TimeSeriesDataFactory.Load(filePath);
					if (tsData == null)
					{
						throw new ArgumentNullException(nameof(tsData), "The data could not be loaded.");
					}

					// Replaced only after the file has loaded, so a failed load leaves the
					// previous room data in place.
					heatMapDataListDic = new Dictionary<string, Dictionary<string, ObservableCollection<CellData>>>();

					//Create raw data
					foreach (string key in indoorResultPrefixDic.Keys)
					{
						string columnPrefix = indoorResultPrefixDic[key];
						Dictionary<string, ObservableCollection<CellData>> heatMapDataDic
							= TimeSeriesDataFactory.CreateHeatMapData(tsData.DataFrame, columnPrefix, Settings.Result.Heatmap.AnHourAverage);

						if (heatMapDataDic != null)
						{
							heatMapDataListDic.Add(key, heatMapDataDic);
						}
					}
					//Error handling
					if (heatMapDataListDic.All(x => x.Value.Count == 0))
					{
						MessageBoxService?.Show("No data available for the selected file.\n" + filePath,
							"Error",
							MessageBoxButton.OK,
							MessageBoxImage.Error);
						return;
					}

					//PMV range
					if (heatMapDataListDic.TryGetValue("PMV", out var pmvDic))
					{
						// The key list is a snapshot; only cell values change here, never the
						// dictionary itself.
						foreach (var columnName in pmvDic.Keys.ToList())
						{
							foreach (var cellData in pmvDic[columnName])
							{
								// Limits PMV to the range -3 to 3, e.g. -4.2 becomes -3 and 3.5
								// becomes 3.
								if (cellData.Value < -3)
								{
									cellData.Value = -3;
								}
								else if (cellData.Value > 3)
								{
									cellData.Value = 3;
								}
							}
						}
					}

					//Relative Humidity range
					if (heatMapDataListDic.TryGetValue("Relative Humidity", out var rhDic))
					{
						foreach (var columnName in rhDic.Keys.ToList())
						{
							foreach (var cellData in rhDic[columnName])
							{
								// Only the upper bound is applied, e.g. 104.5 becomes 100; values
								// below zero are left as they are.
								if (cellData.Value > 100)
								{
									cellData.Value = 100;
								}
							}
						}
					}

					//SelectableRoomNumbers
					var roomNumbers = new HashSet<string>();
					// Captures the trailing digits after "-r" in a column name, e.g. a name ending
					// "-r12" adds "12"; the set removes rooms that appear under several
					// quantities.
					var roomRegex = new Regex(@"-r(\d+)$");
					foreach (var dic in heatMapDataListDic.Values)
					{
						foreach (var key in dic.Keys)
						{
							var match = roomRegex.Match(key);
							if (match.Success)
							{
								roomNumbers.Add(match.Groups[1].Value);
							}
						}
					}
					var sortedNumbers = roomNumbers.ToList();
					sortedNumbers.Sort();
					SelectableRoomNumbers = sortedNumbers;

					// GridSpacing
					string? firstKey = heatMapDataListDic.Keys.FirstOrDefault();
					if (firstKey != null)
					{
						var firstCollection = heatMapDataListDic[firstKey].Values.FirstOrDefault();
						if (firstCollection != null)
						{
							// Takes the step between the first two cells as the sampling interval,
							// so the first collection needs at least two cells.
							var gradTime = firstCollection[1].Hour - firstCollection[0].Hour;
							var numPerHour = 60 / gradTime.TotalMinutes;
							// Three hours of rows: a 10-minute step gives 60 / 10 = 6 rows per
							// hour and a spacing of 18; an hourly step gives 3.
							GridSpacingY = 3 * numPerHour;
						}
					}


					if(SelectableRoomNumbers != null && SelectableRoomNumbers.Any())
					{
						// Clearing first forces a change even when the first room equals the
						// current selection, so the collections are rebound to the new data; the
						// null value itself returns early in the change handler.
						SelectedRoomNo = null;
						SelectedRoomNo = SelectableRoomNumbers[0];
					}

					// Set only when the whole load succeeds.
					CurrentFilePath = filePath;
				});
			}
			catch (Exception ex)
			{
				// Any failure, including the null data above, ends up here as a message box; the
				// finally block then restores the chart.
				MessageBoxService?.Show(ex.Message ?? "",
								  "Error",
								  MessageBoxButton.OK,
								  MessageBoxImage.Error);
			}
			finally
			{
				WaitIndicatorVisibility = Visibility.Collapsed;
				ChartVisibility = Visibility.Visible;
			}

			// Runs after every attempt, successful or not, with the stored navigation setting.
			XNavigationClick(Settings.Result.Heatmap.XNavigation);

		}
		#endregion

		[RelayCommand]
		private void XNavigationClick(bool isChecked)
		{
			// The title font size decides the Y values; isChecked chooses which of the two pairs
			// is used.
			double titleFontSize = Settings.Result.Heatmap.FontSize.Titile;
			YValueCalculator calculator = new YValueCalculator();
			var yValues = calculator.CalculateYValues(titleFontSize);
			if (isChecked)
			{
				// The position is kept as an "x y" string with a fixed x of 21.
				YPos24hour = $"21 {yValues.Item2}";
			}
			else
			{
				YPos24hour = $"21 {yValues.Item1}";
			}
		}


		/// <summary>
		/// Callback method triggered when SelectedRoomNo changes.
		/// Updates plot data and visibility status based on the new value.
		/// </summary>
		partial void OnSelectedRoomNoChanged(string value)
		{
			// Ignores the null set during loading and any empty selection, so nothing is rebound.
			if (string.IsNullOrEmpty(value))
				return;

			string key;
			Dictionary<string, ObservableCollection<CellData>> dic;
			ObservableCollection<CellData> collection;

			// Room "3" becomes prefix plus "03", while "12" stays "12"; the key must match the
			// column name exactly or the quantity shows its no-data text.
			key = DataFileColumns.ResultPrefixDic["Temperature"] + value.PadLeft(2, '0');

			if (heatMapDataListDic.TryGetValue("Temperature", out dic) && dic.TryGetValue(key, out collection))
			{
				NoTempDataTextVisibility = Visibility.Collapsed;
				CellDataListTemp = collection;
				YAxis24hourTempVisibility = Visibility.Visible;
			}
			else
			{
				NoTempDataTextVisibility = Visibility.Visible;
				// An empty collection rather than null clears the chart for this quantity, and the
				// 24-hour axis is hidden with it.
				CellDataListTemp = new ObservableCollection<CellData>();
				YAxis24hourTempVisibility = Visibility.Collapsed;
			}

			//Relative Humidity
			key = DataFileColumns.ResultPrefixDic["Relative Humidity"] + value.PadLeft(2, '0');

			// Same lookup as for temperature; a room can have data for some quantities and not for
			// others, so each is decided on its own.
			if (heatMapDataListDic.TryGetValue("Relative Humidity", out dic) && dic.TryGetValue(key, out collection))
			{
				NoRHDataTextVisibility = Visibility.Collapsed;
				CellDataListRH = collection;
				YAxis24hourRHVisibility = Visibility.Visible;
			}
			else
			{
				NoRHDataTextVisibility = Visibility.Visible;
				CellDataListRH = new ObservableCollection<CellData>();
				YAxis24hourRHVisibility = Visibility.Collapsed;
			}

			//Absolute Humidity
			key = DataFileColumns.ResultPrefixDic["Absolute Humidity"] + value.PadLeft(2, '0');

			if (heatMapDataListDic.TryGetValue("Absolute Humidity", out dic) && dic.TryGetValue(key, out collection))
			{
				NoAHDataTextVisibility = Visibility.Collapsed;
				CellDataListAH = collection;
				YAxis24hourAHVisibility = Visibility.Visible;
			}
			else
			{
				NoAHDataTextVisibility = Visibility.Visible;
				CellDataListAH = new ObservableCollection<CellData>();
				YAxis24hourAHVisibility = Visibility.Collapsed;
			}

			//PMV
			key = DataFileColumns.ResultPrefixDic["PMV"] + value.PadLeft(2, '0');
			if (heatMapDataListDic.TryGetValue("PMV", out dic) && dic.TryGetValue(key, out collection))
			{
				NoPMVDataTextVisibility = Visibility.Collapsed;
				CellDataListPMV = collection;
				YAxis24hourPMVVisibility = Visibility.Visible;

			}
			else
			{
				NoPMVDataTextVisibility = Visibility.Visible;
				CellDataListPMV = new ObservableCollection<CellData>();
				YAxis24hourPMVVisibility = Visibility.Collapsed;
			}

			//SET
			key = DataFileColumns.ResultPrefixDic["SET*"] + value.PadLeft(2, '0');
			// The outer key "SET*" must match the name used in the filter in LoadFileAsync.
			if (heatMapDataListDic.TryGetValue("SET*", out dic) && dic.TryGetValue(key, out collection))
			{
				NoSETDataTextVisibility = Visibility.Collapsed;
				CellDataListSET = collection;
				YAxis24hourSETVisibility = Visibility.Visible;
			}
			else
			{
				NoSETDataTextVisibility = Visibility.Visible;
				CellDataListSET = new ObservableCollection<CellData>();
				YAxis24hourSETVisibility = Visibility.Collapsed;
			}
		}

	}
}
