/*
 * Holds settings for a heating and cooling load chart: navigation, tooltip and legend switches,
 * value bounds for two load scales, and date ranges. The min/max and start/end pairs are
 * hand-written so each setter can validate the new value against its partner through the paired
 * comparison attributes.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.Settings;

public partial class HeatingAndCoolingLoad : ChartSettingBase, INavigation, ITooltip, ILegend, IDateTimeRange
{
    [ObservableProperty] private bool _xNavigation = true;
    [ObservableProperty] private bool _showTooltip = true;
    [ObservableProperty] private bool _showLegend;

    /// <summary>
    /// Default bounds give a 0–1000 scale here and 0–20000 for the total load below.
    /// </summary>
    private double _heatLoadMax = 1000;
    private double _heatLoadMin;

    private double _totalHeatLoadMax = 20000;

    private double _totalHeatLoadMin;

    /// <summary>
    /// The limits are plain generated properties without validation; they default to one month
    /// before today through today, evaluated when the instance is created.
    /// </summary>
    [ObservableProperty]
    private DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);

    [ObservableProperty]
    private DateTime _wholeRangeEndLimit = DateTime.Today;

    private DateTime _wholeRangeStart = DateTime.Today.AddMonths(-1);
    private DateTime _wholeRangeEnd = DateTime.Today;
    private DateTime _visualRangeStart = DateTime.Today.AddMonths(-1);
    private DateTime _visualRangeEnd = DateTime.Today;

    /// <summary>
    /// The comparison attribute names its partner property, so renaming either side must keep the
    /// nameof reference in step.
    /// </summary>
    [GreaterThan(nameof(HeatLoadMin))]
    public double HeatLoadMax
    {
        get => _heatLoadMax;
        // The third argument asks the validating SetProperty overload to run the attributes above
        // after storing the value.
        set => SetProperty(ref _heatLoadMax, value, true);
    }

    [LesserThan(nameof(HeatLoadMax))]
    public double HeatLoadMin
    {
        get => _heatLoadMin;
        set => SetProperty(ref _heatLoadMin, value, true);
    }

    [GreaterThan(nameof(TotalHeatLoadMin))]
    public double TotalHeatLoadMax
    {
        get => _totalHeatLoadMax;
        set => SetProperty(ref _totalHeatLoadMax, value, true);
    }

    [LesserThan(nameof(TotalHeatLoadMax))]
    public double TotalHeatLoadMin
    {
        get => _totalHeatLoadMin;
        set => SetProperty(ref _totalHeatLoadMin, value, true);
    }

    /// <summary>
    /// The whole range and the visual range have the same one-month defaults, so a new instance
    /// starts with the view spanning the full range.
    /// </summary>
    [LesserThan(nameof(WholeRangeEnd))]
    public DateTime WholeRangeStart
    {
        get => _wholeRangeStart;
        set => SetProperty(ref _wholeRangeStart, value, true);
    }

    [GreaterThan(nameof(WholeRangeStart))]
    public DateTime WholeRangeEnd
    {
        get => _wholeRangeEnd;
        set => SetProperty(ref _wholeRangeEnd, value, true);
    }

    [LesserThan(nameof(VisualRangeEnd))]
    public DateTime VisualRangeStart
    {
        get => _visualRangeStart;
        set => SetProperty(ref _visualRangeStart, value, true);
    }

    [GreaterThan(nameof(VisualRangeStart))]
    public DateTime VisualRangeEnd
    {
        get => _visualRangeEnd;
        set => SetProperty(ref _visualRangeEnd, value, true);
    }
}
