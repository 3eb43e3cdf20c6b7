/*
 * Groups the chart settings objects used for weather data, each created with its own defaults,
 * along with a data file path that starts as an empty string.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.Settings
{
    public partial class Weather : ObservableObject
    {
        [ObservableProperty]
        private Annual _annual = new();
        [ObservableProperty]
        private DailyAverage _dailyAverage = new();
        [ObservableProperty]
        private BoxPlot _boxPlot = new();
        [ObservableProperty]
        private Climograph _climograph = new();
        [ObservableProperty]
        private WindRose _windRose = new();
        [ObservableProperty]
        private string _lastDataFilePath = "";
    }
}
