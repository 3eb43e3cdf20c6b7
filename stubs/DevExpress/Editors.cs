// Plain stand-in for the DevExpress WPF editors (not served here): the date editor keeps its date
// and limits and draws nothing, the track bar is WPF's Slider, and the brush helper makes a
// SolidColorBrush of a colour.
using System.Windows.Media;
using DevExpress.Xpf.Charts;

namespace DevExpress.Xpf.Editors
{
    public class DateEdit : Control
    {
        public static readonly DependencyProperty DateTimeProperty = ChartParts.Register<DateEdit>(
            nameof(DateTime), typeof(DateTime), System.DateTime.Today, null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault);

        public static readonly DependencyProperty MinValueProperty = ChartParts.Register<DateEdit>(nameof(MinValue), typeof(DateTime?));

        public static readonly DependencyProperty MaxValueProperty = ChartParts.Register<DateEdit>(nameof(MaxValue), typeof(DateTime?));

        public DateTime DateTime
        {
            get => (DateTime)GetValue(DateTimeProperty);
            set => SetValue(DateTimeProperty, value);
        }

        public DateTime? MinValue
        {
            get => (DateTime?)GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public DateTime? MaxValue
        {
            get => (DateTime?)GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }
    }

    public class TrackBarEdit : Slider
    {
    }
}

namespace DevExpress.Xpf.Editors.Helpers
{
    public static class BrushHelper
    {
        public static SolidColorBrush ToSolidColorBrush(this Color color) => new(color);
    }
}
