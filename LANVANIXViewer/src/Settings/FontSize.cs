/*
 * Holds observable font sizes whose generated properties raise change notifications, with defaults
 * of 20 for the title down to 12 for the legend.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.Settings;

public partial class FontSize : ObservableObject
{
    [ObservableProperty] private double _titile = 20;

    [ObservableProperty] private double _xAxis = 16;

    [ObservableProperty] private double _yAxis = 16;
    [ObservableProperty] private double _yAxis2 = 14;
    [ObservableProperty] private double _legend = 12;
}
