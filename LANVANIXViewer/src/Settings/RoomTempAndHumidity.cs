/*
 * Holds one chart's display settings as observable, validated properties: three toggles, paired
 * minimum and maximum bounds for the ambient, relative humidity and absolute humidity axes, and
 * three pairs of date bounds. Each bound setter stores its value through SetProperty with
 * validation turned on, so the Range and comparison attributes are checked when the value is set.
 * Each bound names its partner by property name. Only the property being set is validated, so
 * changing one end of a pair does not re-check the other. The defaults give ranges of -10 to 40, 0
 * to 100 and 0 to 50.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.Win32;
using System.ComponentModel.DataAnnotations;
using LANVANIXViewer.Helpers;

namespace LANVANIXViewer.Settings
{
    public partial class RoomTempAndHumidity : ChartSettingBase, INavigation, ITooltip, ILegend, IAmbientRange, IRelHumidityRange, IAbsHumidityRange, IDateTimeRange
    {
        [ObservableProperty]
        private bool _xNavigation = true;

        [ObservableProperty]
        private bool _showTooltip = true;

        [ObservableProperty]
        private bool _showLegend = false;

        /// <summary>
        /// The default of 40 sits above the minimum's default of -10 and inside the -100 to 100
        /// range, so a new object starts with no range errors.
        /// </summary>
        private double _ambientMax = 40;
        [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
        [GreaterThan("AmbientMin")]
        public double AmbientMax
        {
            get { return _ambientMax; }
            set
            {
                // The trailing true turns on validation for this property only; AmbientMin is not
                // re-checked when this value changes.
                SetProperty(ref _ambientMax, value, true);
            }
        }

        private double _ambientMin = -10;
        [Range(-100, 100, ErrorMessage = "Values must be entered in the range -100 to 100.")]
        [LesserThan("AmbientMax")]
        public double AmbientMin
        {
            get { return _ambientMin; }
            set
            {
                SetProperty(ref _ambientMin, value, true);
            }
        }

        /// <summary>
        /// Relative humidity bounds are limited to 0 to 100 and default to that whole span.
        /// </summary>
        private double _rhmax = 100;
        [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
        [GreaterThan("RelHumidityMin")]
        public double RelHumidityMax
        {
            get { return _rhmax; }
            set
            {
                SetProperty(ref _rhmax, value, true);
            }
        }

        private double _rhmin = 0;
        [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
        [LesserThan("RelHumidityMax")]
        public double RelHumidityMin
        {
            get { return _rhmin; }
            set
            {
                SetProperty(ref _rhmin, value, true);
            }
        }

        /// <summary>
        /// Absolute humidity shares the 0 to 100 range but defaults to the narrower span of 0 to
        /// 50.
        /// </summary>
        private double _AbsHumidityMax = 50;
        [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
        [GreaterThan("AbsHumidityMin")]
        public double AbsHumidityMax
        {
            get { return _AbsHumidityMax; }
            set
            {
                SetProperty(ref _AbsHumidityMax, value, true);
            }
        }

        private double _AbsHumidityMin = 0;
        [Range(0, 100, ErrorMessage = "Values must be entered in the range 0 to 100.")]
        [LesserThan("AbsHumidityMax")]
        public double AbsHumidityMin
        {
            get { return _AbsHumidityMin; }
            set
            {
                SetProperty(ref _AbsHumidityMin, value, true);
            }
        }

        /// <summary>
        /// These limits carry no validation attributes. They are plain observable fields that
        /// default to the same one-month span as the ranges below.
        /// </summary>
        [ObservableProperty]
        private DateTime _wholeRangeStartLimit = DateTime.Today.AddMonths(-1);

        [ObservableProperty]
        private DateTime _wholeRangeEndLimit = DateTime.Today;

        /// <summary>
        /// The DateTime.Today initialisers run when each object is built. The start defaults to
        /// midnight on the same day of the previous month, and the end defaults to midnight today.
        /// </summary>
        private DateTime _wholeRangeStart = DateTime.Today.AddMonths(-1);
        [LesserThan(nameof(WholeRangeEnd))]
        public DateTime WholeRangeStart
        {
            get { return _wholeRangeStart; }
            set
            {
                SetProperty(ref _wholeRangeStart, value, true);
            }
        }

        private DateTime _wholeRangeEnd = DateTime.Today;
        [GreaterThan(nameof(WholeRangeStart))]
        public DateTime WholeRangeEnd
        {
            get { return _wholeRangeEnd; }
            set
            {
                SetProperty(ref _wholeRangeEnd, value, true);
            }
        }

        /// <summary>
        /// The visual range is validated only against its own end, not against the whole range or
        /// the limits.
        /// </summary>
        private DateTime _visualRangeStart = DateTime.Today.AddMonths(-1);
        [LesserThan(nameof(VisualRangeEnd))]
        public DateTime VisualRangeStart
        {
            get { return _visualRangeStart; }
            set
            {
                SetProperty(ref _visualRangeStart, value, true);
            }
        }

        private DateTime _visualRangeEnd = DateTime.Today;
        [GreaterThan(nameof(VisualRangeStart))]
        public DateTime VisualRangeEnd
        {
            get { return _visualRangeEnd; }
            set
            {
                SetProperty(ref _visualRangeEnd, value, true);
            }
        }
    }
}
