/*
 * Holds chart options: display toggles, a day-count threshold with a month-coverage switch,
 * ambient and humidity bounds, an outlier switch, and a whole and a visible date range. As in the
 * annual settings, each bound and endpoint is validated when it is set. ShowOutliers is the one
 * setter with a side effect: it rewrites the generated OutlierDataMember property before storing
 * its own value.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.ComponentModel.DataAnnotations;
using LANVANIXViewer.Helpers;
using System.Text.Json;

namespace LANVANIXViewer.Settings;

public partial class BoxPlot : ChartSettingBase, INavigation, ITooltip, ILegend, IAmbientRange, IRelHumidityRange, IAbsHumidityRange, IMonthlyDataFilter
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
    /// This is a plain field because its property must validate on set; the default of 15 lies
    /// inside the 1 to 31 Range.
    /// </summary>
    private int _fixedDaysThreshold = 15;

    private double _ambientMax = 40.0;
    private double _ambientMin = -10.0;
    private double _rhmax = 100;
    private double _rhmin = 0;

    /// <summary>
    /// This is "Outliers" while outliers are shown and empty otherwise. Here, only ShowOutliers
    /// writes it, and the generated setter raises notification only when the string actually
    /// changes.
    /// </summary>
    [ObservableProperty]
    private string _outlierDataMember = "";
    private bool _showOutliers = false;

    private double _AbsHumidityMax = 50;
    private double _AbsHumidityMin = 0;

    [ObservableProperty]
    private DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);

    [ObservableProperty]
    private DateTime _wholeRangeEndLimit = DateTime.Today;

    private DateTime _wholeRangeStart = DateTime.Today.AddMonths(-1);
    private DateTime _wholeRangeEnd = DateTime.Today;

    private DateTime _visualRangeStart = DateTime.Today.AddMonths(-1);
    private DateTime _visualRangeEnd = DateTime.Today;

    #endregion
    /// <summary>
    /// Range is inclusive: 1 and 31 pass, while 0 or 32 is stored but reported as an error.
    /// </summary>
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

    public bool ShowOutliers
    {
        get => _showOutliers;
        set
        {
            // OutlierDataMember is updated first, so its change notification fires before
            // ShowOutliers changes. Setting the same flag again writes an identical string, which
            // raises nothing.
            if (value == true)
            {
                OutlierDataMember = "Outliers";
            }
            else
            {
                OutlierDataMember = "";
            }
            // No validation attributes sit on this property, so the validation request records no
            // errors for it.
            SetProperty(ref _showOutliers, value, true);
        }
    }

    /// <summary>
    /// Unlike the ambient and relative humidity bounds, these two carry no Range attribute. Only
    /// the comparison attribute naming AbsHumidityMax applies, so a negative minimum is accepted.
    /// </summary>
    [LesserThan("AbsHumidityMax")]
    public double AbsHumidityMin
    {
        get => _AbsHumidityMin;
        set => SetProperty(ref _AbsHumidityMin, value, true);
    }

    [GreaterThan("AbsHumidityMin")]
    public double AbsHumidityMax
    {
        get => _AbsHumidityMax;
        set => SetProperty(ref _AbsHumidityMax, value, true);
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
