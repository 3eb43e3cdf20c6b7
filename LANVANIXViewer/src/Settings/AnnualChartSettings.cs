/*
 * Holds chart options: toggles for navigation, tooltip and legend; minimum and maximum bounds for
 * ambient temperature, relative and absolute humidity, solar radiation and wind speed; and a whole
 * and a visible date range. The toggles and range limits are generated observable properties. Each
 * bound and range endpoint has a hand-written property instead, so that its setter can request
 * validation. That validation checks the DataAnnotations Range attribute and a comparison
 * attribute that names the partner property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;
using LANVANIXViewer.Helpers;
using System.Text.Json;


namespace LANVANIXViewer.Settings;

public partial class Annual : ChartSettingBase, INavigation, ITooltip, ILegend, IDateTimeRange, IAmbientRange, IRelHumidityRange, IAbsHumidityRange, ISolarRadiationRange, IWindSpeedRange
{
    #region Auto-Implements
    /// <summary>
    /// The class is partial so the toolkit's source generator can emit a public XNavigation
    /// property with change notification from this field.
    /// </summary>
    [ObservableProperty]
    private bool _xNavigation = true;

    [ObservableProperty]
    private bool _showTooltip = true;

    [ObservableProperty]
    private bool _showLegend = true;

    /// <summary>
    /// These backing fields are plain, not generated, because their properties below must validate
    /// on set. Defaults such as -10 to 40 for ambient lie inside each Range and keep every minimum
    /// below its maximum.
    /// </summary>
    private double _ambientMax = 40;
    private double _ambientMin = -10;

    private double _rhmax = 100;
    private double _rhmin = 0;

    private double _solarRadiationMax = 1000;
    private double _solarRadiationMin = 0;

    private double _AbsHumidityMax = 50;
    private double _AbsHumidityMin = 0;

    private double _windSpeedMax = 20;
    private double _windSpeedMin = 0;

    [ObservableProperty]
    private DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);

    [ObservableProperty]
    private DateTime _wholeRangeEndLimit = DateTime.Today;

    /// <summary>
    /// AddMonths clamps to the target month's length. For example, on the 31st, when the previous
    /// month has 30 days, the start becomes the 30th of that month.
    /// </summary>
    private DateTime _wholeRangeStart = DateTime.Today.AddMonths(-1);
    private DateTime _wholeRangeEnd = DateTime.Today;

    private DateTime _visualRangeStart = DateTime.Today.AddMonths(-1);
    private DateTime _visualRangeEnd = DateTime.Today;

    #endregion Auto-Implements


    /// <summary>
    /// Range is inclusive, so -100 and 100 both pass. The comparison attribute takes a property
    /// name as a string, so renaming AmbientMin requires changing this text too.
    /// </summary>
    [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
    [GreaterThan("AmbientMin")]
    public double AmbientMax
    {
        get => _ambientMax;
        // The true argument asks for validation. When the value changes, it is stored and
        // notified, and then errors are recomputed for this property alone. An invalid value is
        // therefore kept but reported, and AmbientMin's own error state is left unchanged until it
        // is set.
        set => SetProperty(ref _ambientMax, value, true);
    }

    [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
    [LesserThan("AmbientMax")]
    public double AmbientMin
    {
        get => _ambientMin;
        set => SetProperty(ref _ambientMin, value, true);
    }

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
        get => _rhmin;
        set => SetProperty(ref _rhmin, value, true);
    }

    /// <summary>
    /// Double.MaxValue as the upper limit leaves only the lower bound of 0 in effect.
    /// </summary>
    [Range(0, Double.MaxValue, ErrorMessage = "Values must be 0 or greater.")]
    [GreaterThan("SolarRadiationMin")]
    public double SolarRadiationMax
    {
        get => _solarRadiationMax;
        set => SetProperty(ref _solarRadiationMax, value, true);
    }

    [Range(0, Double.MaxValue, ErrorMessage = "Values must be 0 or greater.")]
    [LesserThan("SolarRadiationMax")]

    public double SolarRadiationMin
    {
        get => _solarRadiationMin;
        set => SetProperty(ref _solarRadiationMin, value, true);
    }

    [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
    [GreaterThan("AbsHumidityMin")]
    public double AbsHumidityMax
    {
        get => _AbsHumidityMax;
        set => SetProperty(ref _AbsHumidityMax, value, true);
    }

    [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
    [LesserThan("AbsHumidityMax")]
    public double AbsHumidityMin
    {
        get => _AbsHumidityMin;
        set => SetProperty(ref _AbsHumidityMin, value, true);
    }

    /// <summary>
    /// Only the wind speed pair supplies its own comparison messages; the other pairs rely on the
    /// attribute's default.
    /// </summary>
    [Range(0, Double.MaxValue, ErrorMessage = "Values must be 0 or greater.")]
    [GreaterThan("WindSpeedMin", ErrorMessage = "The maximum wind speed must be greater than the minimum wind speed.")]
    public double WindSpeedMax
    {
        get => _windSpeedMax;
        set => SetProperty(ref _windSpeedMax, value, true);
    }

    [Range(0, Double.MaxValue, ErrorMessage = "Values must be 0 or greater.")]
    [LesserThan("WindSpeedMax", ErrorMessage = "The minimum wind speed must be less than the maximum wind speed.")]
    public double WindSpeedMin
    {
        get => _windSpeedMin;
        set => SetProperty(ref _windSpeedMin, value, true);
    }

    [LesserThan("WholeRangeEnd")]
    public DateTime WholeRangeStart
    {
        get => _wholeRangeStart;
        set => SetProperty(ref _wholeRangeStart, value, true);
    }

    [GreaterThan("WholeRangeStart")]
    public DateTime WholeRangeEnd
    {
        get => _wholeRangeEnd;
        set => SetProperty(ref _wholeRangeEnd, value, true);
    }

    [LesserThan("VisualRangeEnd")]
    public DateTime VisualRangeStart
    {
        get => _visualRangeStart;
        set => SetProperty(ref _visualRangeStart, value, true);
    }

    [GreaterThan("VisualRangeStart")]
    public DateTime VisualRangeEnd
    {
        get => _visualRangeEnd;
        set => SetProperty(ref _visualRangeEnd, value, true);
    }
}
