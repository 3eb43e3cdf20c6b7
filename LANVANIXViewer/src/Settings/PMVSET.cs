/*
 * Holds the user-editable settings for a chart with a PMV axis and a SET axis: navigation, tooltip
 * and legend toggles, lower and upper bounds for both axes, and date limits and ranges. Each bound
 * and range property stores its value through SetProperty with validation on. Every assignment
 * therefore raises change notification and then checks that property's attributes, and each
 * min/max pair names its partner in those attributes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LANVANIXViewer.Settings
{
    public partial class PMVSET : ChartSettingBase, INavigation, ITooltip, ILegend, IDateTimeRange
    {
        /// <summary>
        /// The toolkit generator turns each underscored field marked this way into a public
        /// notifying property, so _xNavigation becomes XNavigation.
        /// </summary>
        [ObservableProperty]
        private bool _xNavigation = true;
        [ObservableProperty]
        private bool _showTooltip = true;
        [ObservableProperty]
        private bool _showLegend = false;
        private double _pMVMax = 3;
        private double _pMVMin = -3;
        private double _sETMax = 30;
        private double _sETMin = -15;

        /// <summary>
        /// The defaults give a PMV span of -3 to 3 and a SET span of -15 to 30, with the max above
        /// the min in each pair.
        /// </summary>
        [Helpers.GreaterThan(nameof(PMVMin))]
        public double PMVMax
        {
            get => _pMVMax;
            set => SetProperty(ref _pMVMax, value, true);
        }

        [Helpers.LesserThan(nameof(PMVMax))]
        public double PMVMin
        {
            get => _pMVMin;
            set => SetProperty(ref _pMVMin, value, true);
        }

        [Helpers.GreaterThan(nameof(SETMin))]
        public double SETMax
        {
            get => _sETMax;
            set => SetProperty(ref _sETMax, value, true);
        }

        [Helpers.LesserThan(nameof(SETMax))]
        public double SETMin
        {
            get => _sETMin;
            set => SetProperty(ref _sETMin, value, true);
        }

        /// <summary>
        /// All six dates read DateTime.Today when the object is built, so by default the limits and
        /// both ranges cover the month before creation up to that day's midnight.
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
        /// Each start is checked only against its own end. No attribute keeps the visual range
        /// inside the whole range or inside the limits.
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
