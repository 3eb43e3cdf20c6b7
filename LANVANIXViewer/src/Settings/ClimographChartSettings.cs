/*
 * Holds chart options for display toggles, a day-count threshold with a month-coverage switch, and
 * ambient and relative humidity bounds, with no date ranges. The threshold and each bound are set
 * through SetProperty with validation enabled, while the toggles are generated properties without
 * validation.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;
using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.Settings;

public partial class Climograph: ChartSettingBase, INavigation, ITooltip, ILegend, IAmbientRange, IRelHumidityRange, IMonthlyDataFilter
{
    #region Auto-Implements
    [ObservableProperty]
    private bool _xNavigation = true;

    [ObservableProperty]
    private bool _showTooltip = true;

    [ObservableProperty]
    private bool _showLegend = true;

    [ObservableProperty]
    private bool _fullMonthCoverage = true;

    /// <summary>
    /// The default of 15 sits inside the inclusive 1 to 31 Range declared on FixedDaysThreshold.
    /// </summary>
    private int _fixedDaysThreshold = 15;

    private double _ambientMax = 40.0;
    private double _ambientMin = -10.0;
    private double _rhmax = 100;
    private double _rhmin = 0;
    #endregion
    [Range(1, 31, ErrorMessage = "Values must be entered in the range 1 to 31.")]
    public int FixedDaysThreshold
    {
        get => _fixedDaysThreshold;
        set => SetProperty(ref _fixedDaysThreshold, value, true);
    }

    [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
    [GreaterThan("AmbientMin")]
    public double AmbientMax
    {
        get => _ambientMax;
        set => SetProperty(ref _ambientMax, value, true);
    }

    [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
    [LesserThan("AmbientMax")]
    public double AmbientMin
    {
        get => _ambientMin;
        set => SetProperty(ref _ambientMin, value, true);
    }

    /// <summary>
    /// Relative humidity is limited to 0 to 100 inclusive, and the GreaterThan text must match the
    /// RelHumidityMin property name.
    /// </summary>
    [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
    [GreaterThan("RelHumidityMin")]
    public double RelHumidityMax
    {
        get => _rhmax;
        set => SetProperty(ref _rhmax, value, true);
    }

    [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
    [LesserThan("RelHumidityMax")]
    public double RelHumidityMin
    {
        // As with the other setters, a changed value is stored even if invalid, and only
        // RelHumidityMin's errors are recomputed.
        get => _rhmin;
        set => SetProperty(ref _rhmin, value, true);
    }
}
