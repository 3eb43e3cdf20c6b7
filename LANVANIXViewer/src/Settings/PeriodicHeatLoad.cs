/*
 * Holds the settings for a periodic heat load chart: display toggles, a non-negative load axis
 * span, overall date limits, and separate heating and cooling period date ranges. The load bounds
 * and period dates are hand-written properties that store through SetProperty with validation on.
 * The toggles and limits are generated from fields marked ObservableProperty.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.Settings
{
    public partial class PeriodicHeatLoad : ChartSettingBase, INavigation, ITooltip, ILegend
    {
        [ObservableProperty]
        bool _xNavigation = true;
        [ObservableProperty]
        bool _showTooltip = true;
        [ObservableProperty]
        bool _showValueLabels = true;
        [ObservableProperty]
        bool _showTotals = true;

        /// <summary>
        /// The load axis defaults to 0 through 40. Fields without a modifier are private and reach
        /// bindings only through the hand-written properties below.
        /// </summary>
        double _periodicLoadMax = 40;
        double _periodicLoadMin = 0;

        [ObservableProperty]
        DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);
        [ObservableProperty]
        DateTime _wholeRangeEndLimit = DateTime.Today;
        DateTime _heatingPeriodRangeStart = DateTime.Today.AddMonths(-1);
        DateTime _heatingPeriodRangeEnd = DateTime.Today;
        DateTime _coolingPeriodRangeStart = DateTime.Today.AddMonths(-1);
        DateTime _coolingPeriodRangeEnd = DateTime.Today;

        [ObservableProperty]
        bool _showLegend = false;



        /// <summary>
        /// Validation runs when this property is assigned. The error message here is reported
        /// against PeriodicLoadMax, not against the minimum.
        /// </summary>
        [Helpers.GreaterThan(nameof(PeriodicLoadMin), ErrorMessage = "The maximum periodic load must be greater than the minimum periodic load.")]
        public double PeriodicLoadMax
        {
            get
            {
                return _periodicLoadMax;
            }
            set
            {
                SetProperty(ref _periodicLoadMax, value, true);
            }
        }
        /// <summary>
        /// Range and LesserThan both apply, each with its own message, so a value such as -5 fails
        /// the Range check even though it lies below the maximum.
        /// </summary>
        [Range(0, double.MaxValue, ErrorMessage = "Values must be 0 or greater.")]
        [Helpers.LesserThan(nameof(PeriodicLoadMax), ErrorMessage = "The minimum periodic load must be less than the maximum periodic load.")]
        public double PeriodicLoadMin
        {
            get
            {
                return _periodicLoadMin;
            }
            set
            {
                SetProperty(ref _periodicLoadMin, value, true);
            }
        }
        /// <summary>
        /// The four period dates carry no validation attributes, so passing true to SetProperty
        /// runs validation but records no errors for them. Both periods default to the month before
        /// creation.
        /// </summary>
        public DateTime HeatingPeriodRangeStart
        {
            get
            {
                return _heatingPeriodRangeStart;
            }
            set
            {
                SetProperty(ref _heatingPeriodRangeStart, value, true);
            }
        }
        public DateTime HeatingPeriodRangeEnd
        {
            get
            {
                return _heatingPeriodRangeEnd;
            }
            set
            {
                SetProperty(ref _heatingPeriodRangeEnd, value, true);
            }
        }
        public DateTime CoolingPeriodRangeStart
        {
            get
            {
                return _coolingPeriodRangeStart;
            }
            set
            {
                SetProperty(ref _coolingPeriodRangeStart, value, true);
            }
        }
        public DateTime CoolingPeriodRangeEnd
        {
            get
            {
                return _coolingPeriodRangeEnd;
            }
            set
            {
                SetProperty(ref _coolingPeriodRangeEnd, value, true);
            }
        }
    }
}
