/*
 * Holds wind rose chart settings: a monthly data filter made of a full-month flag and a day
 * threshold, plus a radial axis range with an auto flag.
 */
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;
using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.Settings;

public partial class WindRose : ChartSettingBase, IMonthlyDataFilter
{
  [ObservableProperty]
  private bool _fullMonthCoverage = true;

  private int _fixedDaysThreshold = 15;

  /// <summary>
  /// Setting the threshold validates it at once, so a value such as 0 or 32 is still stored but
  /// raises a Range error.
  /// </summary>
  [Range(1, 31, ErrorMessage = "Values must be entered in the range 1 to 31.")]
  public int FixedDaysThreshold
  {
    get => _fixedDaysThreshold;
    set => SetProperty(ref _fixedDaysThreshold, value, true);
  }

  [ObservableProperty]
  private bool _autoRadialAxisRange;

  private double _radialAxisRange = 25;

  [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
  public double RadialAxisRange
  {
    get => _radialAxisRange;
    set => SetProperty(ref _radialAxisRange, value, true);
  }
}
