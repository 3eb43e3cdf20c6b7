/*
 * Holds the daily-average chart settings: x-navigation, tooltip and legend flags, minimum and
 * maximum bounds for ambient, relative humidity, solar radiation and absolute humidity, and whole
 * and visual date ranges. Flags and range limits are generated observable properties. Each bounded
 * pair is written by hand so that its setter passes true to SetProperty, which checks the new
 * value against its Range and its ordering attribute.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.Settings;

public partial class DailyAverage : ChartSettingBase, INavigation, ITooltip, ILegend, IDateTimeRange, IAmbientRange, IRelHumidityRange, IAbsHumidityRange, ISolarRadiationRange
{
  [ObservableProperty]
  private bool _xNavigation = true;

  [ObservableProperty]
  private bool _showTooltip = true;

  [ObservableProperty]
  private bool _showLegend = true;

  /// <summary>
  /// The defaults meet every rule: -10 is below 40, and both lie inside -100 to 100.
  /// </summary>
  private double _ambientMax = 40d;
  private double _ambientMin = -10d;

  /// <summary>
  /// Only the property being set is validated, so its partner keeps any earlier error until that
  /// partner is set again; for example, with AmbientMin at -10, setting AmbientMax to -10 fails
  /// because a tie compares as 0.
  /// </summary>
  [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
  [GreaterThan(nameof(AmbientMin))]
  public double AmbientMax
  {
    get => _ambientMax;
    set => SetProperty(ref _ambientMax, value, true);
  }

  [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
  [LesserThan(nameof(AmbientMax))]
  public double AmbientMin
  {
    get => _ambientMin;
    set => SetProperty(ref _ambientMin, value, true);
  }

  private double _rhmax = 100d;
  /// <summary>
  /// _rhmin starts at the double default of 0, the lowest value its Range allows.
  /// </summary>
  private double _rhmin;

  [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
  [GreaterThan(nameof(RelHumidityMin))]
  public double RelHumidityMax
  {
    get => _rhmax;
    set => SetProperty(ref _rhmax, value, true);
  }

  [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
  [LesserThan(nameof(RelHumidityMax))]
  public double RelHumidityMin
  {
    get => _rhmin;
    set => SetProperty(ref _rhmin, value, true);
  }

  /// <summary>
  /// The default of 20000 sits on the top of its Range, which is inclusive, so it is valid.
  /// </summary>
  private double _solarRadiationMax = 20000;
  private double _solarRadiationMin;

  [Range(0, 20000, ErrorMessage = "Values must be entered in the range 0 to 20000.")]
  [GreaterThan(nameof(SolarRadiationMin))]
  public double SolarRadiationMax
  {
    get => _solarRadiationMax;
    set => SetProperty(ref _solarRadiationMax, value, true);
  }

  [Range(0, 20000, ErrorMessage = "Values must be entered in the range 0 to 20000.")]
  [LesserThan(nameof(SolarRadiationMax))]
  public double SolarRadiationMin
  {
    get => _solarRadiationMin;
    set => SetProperty(ref _solarRadiationMin, value, true);
  }

  private double _AbsHumidityMax = 50;
  private double _AbsHumidityMin;

  [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
  [GreaterThan(nameof(AbsHumidityMin))]
  public double AbsHumidityMax
  {
    get => _AbsHumidityMax;
    set => SetProperty(ref _AbsHumidityMax, value, true);
  }

  [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
  [LesserThan(nameof(AbsHumidityMax))]
  public double AbsHumidityMin
  {
    get => _AbsHumidityMin;
    set => SetProperty(ref _AbsHumidityMin, value, true);
  }

  /// <summary>
  /// These limits carry no validation attributes; like the other date fields, they read
  /// DateTime.Today when the object is built, giving local midnight one month back and today.
  /// </summary>
  [ObservableProperty]
  private DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);

  [ObservableProperty]
  private DateTime _wholeRangeEndLimit = DateTime.Today;

  private DateTime _wholeRangeStart = DateTime.Today.AddMonths(-1);

  /// <summary>
  /// Dates are checked only for order, with no Range; a start equal to its end fails, and the
  /// defaults keep a one-month gap between them.
  /// </summary>
  [LesserThan(nameof(WholeRangeEnd))]
  public DateTime WholeRangeStart
  {
    get => _wholeRangeStart;
    set => SetProperty(ref _wholeRangeStart, value, true);
  }


  private DateTime _wholeRangeEnd = DateTime.Today;

  [GreaterThan(nameof(WholeRangeStart))]
  public DateTime WholeRangeEnd
  {
    get => _wholeRangeEnd;
    set => SetProperty(ref _wholeRangeEnd, value, true);
  }

  private DateTime _visualRangeStart = DateTime.Today.AddMonths(-1);

  [LesserThan(nameof(VisualRangeEnd))]
  public DateTime VisualRangeStart
  {
    get => _visualRangeStart;
    set => SetProperty(ref _visualRangeStart, value, true);
  }

  private DateTime _visualRangeEnd = DateTime.Today;

  [GreaterThan(nameof(VisualRangeStart))]
  public DateTime VisualRangeEnd
  {
    get => _visualRangeEnd;
    set => SetProperty(ref _visualRangeEnd, value, true);
  }
}
