// Plain stand-in for the DevExpress WPF charts (not served here): each part keeps what it is given
// (diagram, series, points, axes, ranges, options) and draws nothing. The parts stay out of the
// visual tree, so each takes its owner's DataContext for the bindings written on it.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Charts
{
    internal static class ChartParts
    {
        public static T Adopt<T>(FrameworkElement owner, T part)
        {
            if (part is FrameworkElement element)
            {
                element.SetBinding(FrameworkElement.DataContextProperty,
                    new Binding(nameof(FrameworkElement.DataContext)) { Source = owner });
            }
            return part;
        }

        public static DependencyProperty Register<TOwner>(string name, Type type, object? defaultValue = null,
            PropertyChangedCallback? changed = null, FrameworkPropertyMetadataOptions options = FrameworkPropertyMetadataOptions.None)
            => DependencyProperty.Register(name, type, typeof(TOwner), new FrameworkPropertyMetadata(defaultValue, options, changed));

        public static ObservableCollection<T> Collection<T>(FrameworkElement owner)
        {
            var parts = new ObservableCollection<T>();
            parts.CollectionChanged += (_, e) =>
            {
                foreach (var part in e.NewItems ?? Array.Empty<object>()) Adopt(owner, part);
            };
            return parts;
        }
    }

    [ContentProperty(nameof(Diagram))]
    public class ChartControl : Control
    {
        public static readonly DependencyProperty CrosshairEnabledProperty = ChartParts.Register<ChartControl>(
            nameof(CrosshairEnabled), typeof(bool), true);

        private XYDiagram2D? diagram;
        private Legend? legend;

        public ChartControl()
        {
            Legends = ChartParts.Collection<Legend>(this);
            Titles = ChartParts.Collection<Title>(this);
        }

        public bool CrosshairEnabled
        {
            get => (bool)GetValue(CrosshairEnabledProperty);
            set => SetValue(CrosshairEnabledProperty, value);
        }

        public ObservableCollection<Title> Titles { get; }

        public XYDiagram2D? Diagram { get => diagram; set => diagram = ChartParts.Adopt(this, value); }

        public Legend? Legend { get => legend; set => legend = ChartParts.Adopt(this, value); }

        public ObservableCollection<Legend> Legends { get; }

        public Palette Palette { get; set; } = new OfficePalette();

        /// <summary>
        /// The stand-in draws no points, so this is never raised.
        /// </summary>
        public event EventHandler<CustomDrawSeriesPointEventArgs>? CustomDrawSeriesPoint;

        public void ExportToImage(string filePath, ImageExportOptions options) => options.Write(this, filePath);
    }

    public class CustomDrawSeriesPointEventArgs(SeriesPoint seriesPoint) : EventArgs
    {
        public SeriesPoint SeriesPoint { get; } = seriesPoint;

        public string LabelText { get; set; } = "";
    }

    public class Legend : Control
    {
    }

    public class Title : ContentControl
    {
    }

    [ContentProperty(nameof(Series))]
    public class XYDiagram2D : FrameworkElement
    {
        public static readonly DependencyProperty EnableAxisXNavigationProperty = ChartParts.Register<XYDiagram2D>(
            nameof(EnableAxisXNavigation), typeof(bool), false);

        /// <summary>
        /// One series is made from SeriesItemTemplate for each item, with the item as its DataContext.
        /// </summary>
        public static readonly DependencyProperty SeriesItemsSourceProperty = ChartParts.Register<XYDiagram2D>(
            nameof(SeriesItemsSource), typeof(IEnumerable), null, (d, e) => ((XYDiagram2D)d).OnSeriesItemsSourceChanged(e));

        private readonly List<Series> itemSeries = [];
        private AxisX2D? axisX;
        private AxisY2D? axisY;
        private Pane? defaultPane;

        public XYDiagram2D()
        {
            Series = ChartParts.Collection<Series>(this);
            SecondaryAxesY = ChartParts.Collection<SecondaryAxisY2D>(this);
            Panes = ChartParts.Collection<Pane>(this);
        }

        public bool EnableAxisXNavigation
        {
            get => (bool)GetValue(EnableAxisXNavigationProperty);
            set => SetValue(EnableAxisXNavigationProperty, value);
        }

        public IEnumerable? SeriesItemsSource
        {
            get => (IEnumerable?)GetValue(SeriesItemsSourceProperty);
            set => SetValue(SeriesItemsSourceProperty, value);
        }

        public DataTemplate? SeriesItemTemplate { get; set; }

        public ObservableCollection<Series> Series { get; }

        public ObservableCollection<Pane> Panes { get; }

        public AxisX2D? AxisX { get => axisX; set => axisX = ChartParts.Adopt(this, value); }

        public AxisY2D? AxisY { get => axisY; set => axisY = ChartParts.Adopt(this, value); }

        public ObservableCollection<SecondaryAxisY2D> SecondaryAxesY { get; }

        public Pane? DefaultPane { get => defaultPane; set => defaultPane = ChartParts.Adopt(this, value); }

        private void OnSeriesItemsSourceChanged(DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is INotifyCollectionChanged oldItems) oldItems.CollectionChanged -= OnSeriesItemsChanged;
            if (e.NewValue is INotifyCollectionChanged newItems) newItems.CollectionChanged += OnSeriesItemsChanged;
            OnSeriesItemsChanged(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        private void OnSeriesItemsChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var series in itemSeries) Series.Remove(series);
            itemSeries.Clear();
            foreach (var item in SeriesItemsSource ?? Array.Empty<object>())
            {
                if (SeriesItemTemplate?.LoadContent() is not Series series) continue;
                Series.Add(series);
                series.DataContext = item;
                itemSeries.Add(series);
            }
        }
    }

    public class Pane : FrameworkElement
    {
    }

    public abstract class Axis2D : Control
    {
        public static readonly DependencyProperty GridSpacingProperty = ChartParts.Register<Axis2D>(
            nameof(GridSpacing), typeof(double), 1.0);

        private AxisTitle? title;
        private Range? wholeRange;

        public AxisTitle? Title { get => title; set => title = ChartParts.Adopt(this, value); }

        public Range? WholeRange { get => wholeRange; set => wholeRange = ChartParts.Adopt(this, value); }

        public double GridSpacing
        {
            get => (double)GetValue(GridSpacingProperty);
            set => SetValue(GridSpacingProperty, value);
        }
    }

    public class AxisTitle : ContentControl
    {
    }

    public class AxisX2D : Axis2D
    {
        private Range? visualRange;

        public ManualDateTimeScaleOptions? DateTimeScaleOptions { get; set; }

        public Range? VisualRange { get => visualRange; set => visualRange = ChartParts.Adopt(this, value); }
    }

    public class AxisY2D : Axis2D
    {
    }

    public class SecondaryAxisY2D : AxisY2D
    {
    }

    public class Range : FrameworkElement
    {
        public static readonly DependencyProperty MinValueProperty = ChartParts.Register<Range>(nameof(MinValue), typeof(object));

        public static readonly DependencyProperty MaxValueProperty = ChartParts.Register<Range>(nameof(MaxValue), typeof(object));

        public object? MinValue
        {
            get => GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        public object? MaxValue
        {
            get => GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }
    }

    /// <summary>
    /// This stub has only Minute, unlike DevExpress, whose DateTimeMeasureUnit also has units from
    /// Millisecond to Year.
    /// </summary>
    public enum DateTimeMeasureUnit
    {
        Minute
    }

    public class ManualDateTimeScaleOptions
    {
        public DateTimeMeasureUnit MeasureUnit { get; set; }

        public int MeasureUnitMultiplier { get; set; } = 1;
    }

    public abstract class Series : FrameworkElement
    {
        public static readonly DependencyProperty LabelsVisibilityProperty = ChartParts.Register<Series>(nameof(LabelsVisibility), typeof(bool), false);

        public static readonly DependencyProperty DataSourceProperty = ChartParts.Register<Series>(nameof(DataSource), typeof(object));

        public static readonly DependencyProperty DisplayNameProperty = ChartParts.Register<Series>(nameof(DisplayName), typeof(string), "");

        public static readonly DependencyProperty BrushProperty = ChartParts.Register<Series>(nameof(Brush), typeof(Brush));

        public bool Visible { get; set; } = true;

        public string DisplayName
        {
            get => (string)GetValue(DisplayNameProperty);
            set => SetValue(DisplayNameProperty, value);
        }

        /// <summary>
        /// DataSource is only stored in this stub, and no points are generated from it with
        /// ArgumentDataMember and ValueDataMember, unlike DevExpress; Points holds only what code
        /// adds.
        /// </summary>
        public object? DataSource
        {
            get => GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        public string ArgumentDataMember { get; set; } = "";

        public string ValueDataMember { get; set; } = "";

        public Axis2D? AxisY { get; set; }

        public Pane? Pane { get; set; }

        public Brush? Brush
        {
            get => (Brush?)GetValue(BrushProperty);
            set => SetValue(BrushProperty, value);
        }

        public string CrosshairLabelPattern { get; set; } = "";

        public bool ToolTipEnabled { get; set; } = true;

        public string ToolTipPointPattern { get; set; } = "";

        public bool LabelsVisibility
        {
            get => (bool)GetValue(LabelsVisibilityProperty);
            set => SetValue(LabelsVisibilityProperty, value);
        }

        public SeriesLabel? Label { get; set; }

        public ObservableCollection<SeriesPoint> Points { get; } = [];
    }

    public class LineSeries2D : Series
    {
        public LineStyle? LineStyle { get; set; }
    }

    /// <summary>A line series that joins its points in data order instead of sorting them by argument.</summary>
    public class LineScatterSeries2D : LineSeries2D
    {
    }

    public class BoxPlotSeries2D : Series
    {
        public static readonly DependencyProperty OutlierValuesDataMemberProperty = ChartParts.Register<BoxPlotSeries2D>(
            nameof(OutlierValuesDataMember), typeof(string), "");

        public string MinValueDataMember { get; set; } = "";

        public string MaxValueDataMember { get; set; } = "";

        public string Quartile1ValueDataMember { get; set; } = "";

        public string Quartile3ValueDataMember { get; set; } = "";

        public string MedianValueDataMember { get; set; } = "";

        public string MeanValueDataMember { get; set; } = "";

        public bool MeanLineVisible { get; set; }

        public string OutlierValuesDataMember
        {
            get => (string)GetValue(OutlierValuesDataMemberProperty);
            set => SetValue(OutlierValuesDataMemberProperty, value);
        }

        public double BoxWidth { get; set; }

        public double CapWidthPercentage { get; set; }
    }

    public class BarSideBySideStackedSeries2D : Series
    {
        public double BarWidth { get; set; }

        public object? StackedGroup { get; set; }

        public BorderlessSimpleBar2DModel? Model { get; set; }

        public Bar2DAnimationBase? PointAnimation { get; set; }
    }

    public class BarStackedSeries2D : Series
    {
        /// <summary>Attached to a pane: the label over each stack of bars; it takes the pane's DataContext.</summary>
        public static readonly DependencyProperty TotalLabelProperty = DependencyProperty.RegisterAttached(
            "TotalLabel", typeof(StackedBarTotalLabel), typeof(BarStackedSeries2D),
            new PropertyMetadata(null, (d, e) => ChartParts.Adopt((FrameworkElement)d, e.NewValue)));

        public static StackedBarTotalLabel? GetTotalLabel(Pane pane) => (StackedBarTotalLabel?)pane.GetValue(TotalLabelProperty);

        public static void SetTotalLabel(Pane pane, StackedBarTotalLabel? value) => pane.SetValue(TotalLabelProperty, value);
    }

    public class StackedBarTotalLabel : FrameworkElement
    {
        public static readonly DependencyProperty VisibleProperty = ChartParts.Register<StackedBarTotalLabel>(nameof(Visible), typeof(bool), false);

        public static readonly DependencyProperty TextPatternProperty = ChartParts.Register<StackedBarTotalLabel>(nameof(TextPattern), typeof(string), "");

        public bool Visible
        {
            get => (bool)GetValue(VisibleProperty);
            set => SetValue(VisibleProperty, value);
        }

        public string TextPattern
        {
            get => (string)GetValue(TextPatternProperty);
            set => SetValue(TextPatternProperty, value);
        }
    }

    public class BorderlessSimpleBar2DModel
    {
    }

    public abstract class Bar2DAnimationBase
    {
        public TimeSpan Duration { get; set; }

        public TimeSpan PointDelay { get; set; }

        public TimeSpan BeginTime { get; set; }
    }

    public class Bar2DSlideFromTopAnimation : Bar2DAnimationBase
    {
    }

    public class Bar2DFadeInAnimation : Bar2DAnimationBase
    {
    }

    public class Bar2DGrowUpAnimation : Bar2DAnimationBase
    {
    }

    public class SeriesLabel
    {
        public string TextPattern { get; set; } = "";
    }

    public class SeriesPoint(object argument, double value)
    {
        public object Argument { get; } = argument;

        public double Value { get; } = value;
    }

    public class LineStyle
    {
        public double Thickness { get; set; } = 1;

        public DashStyle? DashStyle { get; set; }
    }

    /// <summary>
    /// A fixed list of colours that series take in turn.
    /// </summary>
    public abstract class Palette(params Color[] colors)
    {
        public Color this[int index] => colors[index];

        public int Count => colors.Length;
    }

    public class OfficePalette() : Palette(Colors.RoyalBlue, Colors.DarkOrange, Colors.Gray, Colors.Gold,
        Colors.SteelBlue, Colors.ForestGreen, Colors.Navy, Colors.SaddleBrown)
    {
    }

    public enum ChartAnimationMode
    {
        None,
        Dynamic
    }

    public enum ChartAnimationType
    {
        None,
        FadeIn,
        GrowUp
    }
}
