// Plain stand-in for the DevExpress WPF editors (not served here): the date editor keeps its
// values, the track bar is WPF's Slider, and the brush helper makes a SolidColorBrush.
using System.Windows.Media;

namespace DevExpress.Xpf.Editors
{
    public class DateEdit : Control
    {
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
