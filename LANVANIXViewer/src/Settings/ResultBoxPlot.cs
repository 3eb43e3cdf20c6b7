/*
 * Holds the settings for a result box plot: navigation, tooltip and legend toggles, a monthly data
 * filter with a day threshold, and axis bounds for ambient and surface temperature and for
 * relative and absolute humidity. It also holds outlier display and date limits and ranges. Bounds
 * and ranges store through SetProperty with validation on, and each min is paired with its max
 * through comparison attributes. Switching ShowOutliers also rewrites OutlierDataMember, so any
 * binding to that name follows the flag.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.Settings
{
    public partial class ResultBoxPlot : ChartSettingBase, INavigation, ITooltip, ILegend, IAmbientRange, IRelHumidityRange, IAbsHumidityRange, IMonthlyDataFilter
    {

        [ObservableProperty]
        private bool _xNavigation = true;
        [ObservableProperty]
        private bool _showTooltip = true;
        [ObservableProperty]
        private bool _showLegend = false;
        [ObservableProperty]
        bool _fullMonthCoverage = true;
        /// <summary>
        /// DateRangeMin and DateRangeMax are generated notifying properties, and both start at 0.
        /// </summary>
        [ObservableProperty]
        int _dateRangeMin = 0;
        [ObservableProperty]
        int _dateRangeMax = 0;
        /// <summary>
        /// Defaults are a threshold of 15 days, ambient and surface spans of -10 to 40, relative
        /// humidity 0 to 100 and absolute humidity 0 to 50.
        /// </summary>
        int _fixedDaysThreshold = 15;
        double _ambientMax = 40;
        double _ambientMin = -10;
        double _surfaceMax = 40;
        double _surfaceMin = -10;
        double _rhmax = 100;
        double _rhmin = 0;
        /// <summary>
        /// The ShowOutliers setter writes this field as either "Outliers" or an empty string.
        /// </summary>
        [ObservableProperty]
        string _outlierDataMember = "";
        bool _showOutliers = false;
        double _AbsHumidityMax = 50;
        double _AbsHumidityMin = 0;
        [ObservableProperty]
        DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);
        [ObservableProperty]
        DateTime _wholeRangeEndLimit = DateTime.Today;
        DateTime _wholeRangeStart = DateTime.Today.AddMonths(-1);
        DateTime _wholeRangeEnd = DateTime.Today;
        DateTime _visualRangeStart = DateTime.Today.AddMonths(-1);
        DateTime _visualRangeEnd = DateTime.Today;


        /// <summary>
        /// The value is limited to 1 through 31. With validation on, an entry of 0 or 32 is still
        /// stored and records the message below as an error.
        /// </summary>
        [Range(1, 31, ErrorMessage = "Values must be entered in the range 1 to 31.")]
        public int FixedDaysThreshold
        {
            get
            {
                return _fixedDaysThreshold;
            }
            set
            {
                SetProperty(ref _fixedDaysThreshold, value, true);
            }
        }

        [Helpers.GreaterThan(nameof(AmbientMin))]
        public double AmbientMax
        {
            get => _ambientMax;
            set => SetProperty(ref _ambientMax, value, true);
        }
        [Helpers.LesserThan(nameof(AmbientMax))]
        public double AmbientMin
        {
            get => _ambientMin;
            set => SetProperty(ref _ambientMin, value, true);
        }
        [Helpers.GreaterThan(nameof(SurfaceMin))]
        public double SurfaceMax
        {
            get => _surfaceMax;
            set => SetProperty(ref _surfaceMax, value, true);
        }
        [Helpers.LesserThan(nameof(SurfaceMax))]
        public double SurfaceMin
        {
            get => _surfaceMin;
            set => SetProperty(ref _surfaceMin, value, true);
        }
        /// <summary>
        /// Relative humidity bounds carry both a fixed 0 to 100 Range and the min/max pairing. A
        /// maximum of 100 stays inside Range, while 120 fails Range whatever the minimum is.
        /// </summary>
        [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
        [Helpers.GreaterThan(nameof(RelHumidityMin))]

        public double RelHumidityMax
        {
            get => _rhmax;
            set => SetProperty(ref _rhmax, value, true);
        }
        [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]

        [Helpers.LesserThan(nameof(RelHumidityMax))]
        public double RelHumidityMin
        {
            get => _rhmin;
            set => SetProperty(ref _rhmin, value, true);
        }

        public bool ShowOutliers
        {
            get => _showOutliers;
            // The data member name is written before the flag is stored, so its notification fires
            // first, and only when the name actually changes. The flag then notifies and validates
            // through SetProperty.
            set
            {
                if (value == true)
                {
                    OutlierDataMember = "Outliers";
                }
                else
                {
                    OutlierDataMember = "";
                }

                SetProperty(ref _showOutliers, value, true);
            }
        }

        /// <summary>
        /// Absolute humidity has no Range attribute, so only the pairing with AbsHumidityMax
        /// applies to it.
        /// </summary>
        [Helpers.LesserThan(nameof(AbsHumidityMax))]
        public double AbsHumidityMin
        {
            get => _AbsHumidityMin;
            set => SetProperty(ref _AbsHumidityMin, value, true);
        }
        [Helpers.GreaterThan(nameof(AbsHumidityMin))]
        public double AbsHumidityMax
        {
            get => _AbsHumidityMax;
            set => SetProperty(ref _AbsHumidityMax, value, true);
        }
        /// <summary>
        /// Whole and visual ranges are each validated start against end. Nothing here keeps the
        /// visual range inside the whole range or the limits.
        /// </summary>
        [Helpers.LesserThan(nameof(WholeRangeEnd))]
        public DateTime WholeRangeStart
        {
            get => _wholeRangeStart;
            set => SetProperty(ref _wholeRangeStart, value, true);
        }

        [Helpers.GreaterThan(nameof(WholeRangeStart))]
        public DateTime WholeRangeEnd
        {
            get => _wholeRangeEnd;
            set => SetProperty(ref _wholeRangeEnd, value, true);
        }

        [Helpers.LesserThan(nameof(VisualRangeEnd))]
        public DateTime VisualRangeStart
        {
            get => _visualRangeStart;
            set => SetProperty(ref _visualRangeStart, value, true);
        }

        [Helpers.GreaterThan(nameof(VisualRangeStart))]
        public DateTime VisualRangeEnd
        {
            get => _visualRangeEnd;
            set => SetProperty(ref _visualRangeEnd, value, true);
        }
    }
}
