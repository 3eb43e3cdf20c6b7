// Plain stand-in for the DevExpress heat map control (not served here): it keeps its data adapter,
// colour provider, legend, axis and titles and draws nothing; its parts take its DataContext.
using System.Collections.ObjectModel;
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Charts.Heatmap
{
    public class HeatmapControl : Control
    {
        public static readonly DependencyProperty ToolTipEnabledProperty = ChartParts.Register<HeatmapControl>(
            nameof(ToolTipEnabled), typeof(bool), true);

        public static readonly DependencyProperty EnableAxisXNavigationProperty = ChartParts.Register<HeatmapControl>(
            nameof(EnableAxisXNavigation), typeof(bool), false);

        private HeatmapDataSourceAdapter? dataAdapter;
        private HeatmapRangeColorProvider? colorProvider;
        private HeatmapLegend? legend;
        private HeatmapAxis? axisY;

        public HeatmapControl()
        {
            Titles = ChartParts.Collection<HeatmapTitle>(this);
        }

        public bool ToolTipEnabled
        {
            get => (bool)GetValue(ToolTipEnabledProperty);
            set => SetValue(ToolTipEnabledProperty, value);
        }

        public bool EnableAxisXNavigation
        {
            get => (bool)GetValue(EnableAxisXNavigationProperty);
            set => SetValue(EnableAxisXNavigationProperty, value);
        }

        public HeatmapDataSourceAdapter? DataAdapter { get => dataAdapter; set => dataAdapter = ChartParts.Adopt(this, value); }

        public HeatmapRangeColorProvider? ColorProvider { get => colorProvider; set => colorProvider = ChartParts.Adopt(this, value); }

        public HeatmapLegend? Legend { get => legend; set => legend = ChartParts.Adopt(this, value); }

        public HeatmapAxis? AxisY { get => axisY; set => axisY = ChartParts.Adopt(this, value); }

        public ObservableCollection<HeatmapTitle> Titles { get; }

        /// <summary>
        /// The control draws no cells in this stub, so the image has none, unlike DevExpress, which
        /// exports the drawn heat map.
        /// </summary>
        public void ExportToImage(string filePath, ImageExportOptions options) => options.Write(this, filePath);
    }

    /// <summary>
    /// The cells: X argument, Y argument and colour value of each item of DataSource.
    /// </summary>
    public class HeatmapDataSourceAdapter : FrameworkElement
    {
        public static readonly DependencyProperty DataSourceProperty = ChartParts.Register<HeatmapDataSourceAdapter>(
            nameof(DataSource), typeof(object));

        public object? DataSource
        {
            get => GetValue(DataSourceProperty);
            set => SetValue(DataSourceProperty, value);
        }

        /// <summary>
        /// The member names are only stored. No cells are built from DataSource here, unlike
        /// DevExpress, which reads the named members of each item.
        /// </summary>
        public string XArgumentDataMember { get; set; } = "";

        public string YArgumentDataMember { get; set; } = "";

        public string ColorDataMember { get; set; } = "";
    }

    public class HeatmapRangeColorProvider : FrameworkElement
    {
        public static readonly DependencyProperty ApproximateColorsProperty = ChartParts.Register<HeatmapRangeColorProvider>(
            nameof(ApproximateColors), typeof(bool), false);

        public bool ApproximateColors
        {
            get => (bool)GetValue(ApproximateColorsProperty);
            set => SetValue(ApproximateColorsProperty, value);
        }
    }

    public class HeatmapLegend : Control
    {
    }

    public class HeatmapAxis : Control
    {
        public static readonly DependencyProperty GridSpacingProperty = ChartParts.Register<HeatmapAxis>(
            nameof(GridSpacing), typeof(double), 1.0);

        public double GridSpacing
        {
            get => (double)GetValue(GridSpacingProperty);
            set => SetValue(GridSpacingProperty, value);
        }
    }

    public class HeatmapTitle : ContentControl
    {
    }
}
