/*
 * Holds heatmap chart switches for navigation, tooltip, legend, hourly averaging and approximate
 * colors, each exposed as a generated observable property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.Settings;

public partial class Heatmap: ChartSettingBase, INavigation, ITooltip, ILegend
{
    [ObservableProperty] private bool _xNavigation = true;
    [ObservableProperty] private bool _showTooltip = true;
    [ObservableProperty] private bool _showLegend = true;
    [ObservableProperty] private bool _anHourAverage;
    [ObservableProperty] private bool _approximateColors = true;
}
