/*
 * Static helpers for the viewer's chart pages. One works out a parent tree node's three-state
 * check from its children. Others add box plot or line series to a DevExpress diagram and attach
 * one child tree node per series that keeps a reference to it. The rest build a minute-based
 * date-time scale, report whether window backdrops are supported or switched off, and save
 * WebView2 or chart snapshots, each followed by a toast whose click opens the folder holding the
 * file.
 */
using Microsoft.Web.WebView2.Wpf;
using Notifications.Wpf.Core;
using LANVANIX.CSVParser.Models;
using LANVANIXViewer.Settings;
using LANVANIXViewer.ViewModels;
using DevExpress.Drawing;
using DevExpress.Xpf.Charts;
using DevExpress.XtraPrinting;
using LANVANIXViewer.Models;
using System.Diagnostics;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace LANVANIXViewer.Helpers
{
    internal static class Utility
    {
        /// <summary>
        /// 부모 노드의 Children 상태를 기반으로 부모 노드의 체크 상태를 반환합니다.
        /// </summary>
        /// <returns>null | true | false</returns>
        public static bool? GetChildrenCheckState(RoomTreeNode roomNode)
        {
            // A node with no children counts as unchecked (false), not indeterminate.
            if (roomNode.Children == null || roomNode.Children.Count == 0) return false;
            // allChecked stays true only while every child is checked, and allUnchecked only while
            // every child is unchecked.
            bool allChecked = true;
            bool allUnchecked = true;
            foreach (RoomTreeNode child in roomNode.Children)
            {
                if (child.IsChecked == true)
                {
                    allUnchecked = false;
                }
                else if (child.IsChecked == false)
                {
                    allChecked = false;
                }
                else
                {
                    allUnchecked = false;
                    allChecked = false;
                }
                // Returns null as soon as the children disagree, without reading the rest; e.g.
                // children true, false: the first clears allUnchecked, the second clears
                // allChecked, so the loop stops there.
                if (!allUnchecked && !allChecked) return null;
            }
            if (allChecked) return true;
            if (allUnchecked) return false;
            return null;
        }

        /// <summary>
        /// Adds a box plot series named "&lt;room name&gt; - &lt;title&gt;" to the diagram on the
        /// given Y axis, then records it as a new child of roomNode whose check state starts at
        /// showSeries, the same value as the series' Visible flag. Returns without touching the
        /// diagram or tree when roomNode or values is null; otherwise roomNode.Children must
        /// already exist. A missing brush falls back to black.
        /// </summary>
        public static void AddBoxPlotSeries(RoomTreeNode roomNode, ObservableCollection<BoxPlotData> values, XYDiagram2D diagram, Axis2D axisy, string title, bool showSeries, string tooltipPattern, SolidColorBrush solidColorBrush = null)
        {
            solidColorBrush ??= new SolidColorBrush(Colors.Black);
            if (roomNode == null || values == null) return;
            string displayName = roomNode.Name + " - " + title;

            BoxPlotSeries2D series = new()
            {
                DataSource = values,
                DisplayName = displayName,
                ArgumentDataMember = nameof(BoxPlotData.Argument),
                MinValueDataMember = nameof(BoxPlotData.Min),
                MaxValueDataMember = nameof(BoxPlotData.Max),
                Quartile1ValueDataMember = nameof(BoxPlotData.Q1),
                Quartile3ValueDataMember = nameof(BoxPlotData.Q3),
                MedianValueDataMember = nameof(BoxPlotData.Median),
                MeanValueDataMember = nameof(BoxPlotData.Mean),
                MeanLineVisible = true,
                BoxWidth = 0.5, /* 너비 비율(0~1) : 해당 박스 플롯의 너비가 그룹 너비에서 차지하는 비율을 지정합니다. 이때 그룹 너비는 한 Argument의 너비와 같습니다. 기본값은 0.7 */
                CapWidthPercentage = 50, /* Min-Max 위, 아래 선의 길이 퍼센트. 기본값은 25 */
                AxisY = axisy,
                Visible = showSeries,
                CrosshairLabelPattern = tooltipPattern,
                Brush = solidColorBrush
            };
            // The outliers follow the page's Show Outliers setting.
            series.SetBinding(BoxPlotSeries2D.OutlierValuesDataMemberProperty,
                new System.Windows.Data.Binding(nameof(ResultBoxPlot.OutlierDataMember)) { Source = LANVANIXViewer.Settings.Settings.Instance.Result.ResultBoxPlot });
            diagram.Series.Add(series);

            // The child node keeps the series and the bare title, while the chart name also
            // carries the room, e.g. room "A" and title "Temp" give "A - Temp" on the chart and
            // "Temp" in the tree.
            RoomTreeNode childNode = RoomTreeNode.CreateWithCheckState(title, showSeries);
            childNode.Series = series;
            childNode.Name = title;
            roomNode.Children.Add(childNode);
        }

        /// <summary>
        /// Same flow as AddBoxPlotSeries for a solid line series: each DoubleValue supplies
        /// DateTime as the argument and Value as the value, and a null roomNode or values adds
        /// nothing.
        /// </summary>
        public static void AddSeries(RoomTreeNode roomNode, ObservableCollection<DoubleValue> values, XYDiagram2D diagram, Axis2D axisy, string title, 
            bool showSeries, string tooltipPattern, SolidColorBrush solidColorBrush = null)
        {
            solidColorBrush ??= new SolidColorBrush(Colors.Black);
            if (roomNode == null || values == null) return;

            string displayName = roomNode.Name + " - " + title;

            LineSeries2D series = new()
            {
                DisplayName = displayName,
                DataSource = values,
                AxisY = axisy,
                ArgumentDataMember = nameof(DoubleValue.DateTime),
                ValueDataMember = nameof(DoubleValue.Value),
                Visible = showSeries,
                CrosshairLabelPattern = tooltipPattern,
                Brush = solidColorBrush
            };
            diagram.Series.Add(series);

            RoomTreeNode childNode = RoomTreeNode.CreateWithCheckState(title, showSeries);
            childNode.Series = series;
            childNode.Name = title;
            roomNode.Children.Add(childNode);
        }
        /// <summary>
        /// Same as AddSeries, but the line is drawn 2 units thick and dotted, which sets this
        /// series apart from solid ones on the same diagram.
        /// </summary>
        public static void AddSeriesEx(RoomTreeNode roomNode, ObservableCollection<DoubleValue> values, XYDiagram2D diagram, Axis2D axisy, string title, 
            bool showSeries, string tooltipPattern, SolidColorBrush solidColorBrush = null)
        {
            solidColorBrush ??= new SolidColorBrush(Colors.Black);
            LineStyle lineStyle = new()
            {
                Thickness = 2,
                DashStyle = System.Windows.Media.DashStyles.Dot
            };
            if (roomNode == null || values == null) return;

            string displayName = roomNode.Name + " - " + title;
            
            LineSeries2D series = new ()
            {
                DisplayName = displayName,
                DataSource = values,
                AxisY = axisy,
                ArgumentDataMember = nameof(DoubleValue.DateTime),
                ValueDataMember = nameof(DoubleValue.Value),
                Visible = showSeries,
                CrosshairLabelPattern = tooltipPattern,
                Brush = solidColorBrush,
                LineStyle = lineStyle
            };
            diagram.Series.Add(series);

            RoomTreeNode childNode = RoomTreeNode.CreateWithCheckState(title, showSeries);
            childNode.Series = series;
            childNode.Name = title;
            roomNode.Children.Add(childNode);
        }

        /// <summary>
        /// Turns an interval in hours into a whole number of minutes for a manual date-time scale.
        /// Examples: 0.25 gives 15 and 1.5 gives 90; anything under one minute, such as 0.01 (0.6
        /// min) or a negative value, rises to 1; a result with a fraction, such as 1.01 (60.6 min),
        /// becomes 60 instead of being rounded before the integer cast.
        /// </summary>
        public static ManualDateTimeScaleOptions CreateManualDateTimeScaleOptions(double hour)
        {
            ManualDateTimeScaleOptions options = new()
            {
                MeasureUnit = DateTimeMeasureUnit.Minute
            };

            double min = hour * 60;
            if (min < 1.0) min = 1.0;
            if (min % 1 > 0) min = 60;
            if (min == 0) min = 60;
            options.MeasureUnitMultiplier = (int)min;

            return options;
        }

        /// <summary>
        /// True only when both the major version is 10 or later and the build number is 22621 or
        /// later, as reported by Environment.OSVersion.
        /// </summary>
        public static bool IsBackdropSupported()
        {
            Version osVersion = Environment.OSVersion.Version;

            return osVersion.Major >= 10 && osVersion.Build >= 22621;
        }

        public static bool IsBackdropDisabled()
        {
            // AppContext.GetData returns null when this switch has not been set.
            var result = AppContext.GetData("Switch.System.Windows.Appearance.DisableFluentThemeWindowBackdrop");

            bool disabled = false;
            // An unset switch means not disabled. A set value is turned into text and parsed, so
            // only "True" or "False" in any casing is accepted; other text makes bool.Parse throw
            // a FormatException.
            if (result != null)
                disabled = bool.Parse(Convert.ToString(result));

           return disabled;
        }

        /// <summary>
        /// Saves each WebView2's current view as PNG to the filePaths entry with the same index, so
        /// filePaths needs at least as many entries as webView2s. Each capture and its toast are
        /// awaited before the next view.
        /// </summary>
        public static async Task CaptureWebViewAndNotifyAsync(List<WebView2> webView2s, NotificationManager notificationManager, List<string> filePaths)
        {
            if (webView2s is null || notificationManager is null)
                throw new ArgumentNullException("WebView or NotificationManager is null.");

            LANVANIXViewer.Settings.Settings Settings = LANVANIXViewer.Settings.Settings.Instance;

            for (int i = 0; i < webView2s.Count; i++)
            {
                // A view whose CoreWebView2 is not yet created ends the whole method, so it and
                // every later view are skipped while earlier files and toasts remain.
                if (webView2s[i].CoreWebView2 is null)
                    return;

                // FileMode.Create overwrites an existing file; the stream is closed before the
                // toast, so the file is complete when its path is shown.
                using (var stream = new FileStream(filePaths[i], FileMode.Create))
                {
                    await webView2s[i].CoreWebView2.CapturePreviewAsync(Microsoft.Web.WebView2.Core.CoreWebView2CapturePreviewImageFormat.Png, stream);
                }

                await PopUpToast(notificationManager, Settings, filePaths[i]);
            }
        }

        /// <summary>
        /// Captures one WebView2 as PNG into the user's Pictures folder and shows a toast; returns
        /// without writing anything if the view's CoreWebView2 is not yet created.
        /// </summary>
        public static async Task CaptureWebViewAndNotifyAsync(WebView2 webView2, NotificationManager notificationManager, string subtitle = null)
        {
            if (webView2 is null || notificationManager is null)
                throw new ArgumentNullException("WebView2 or NotificationManager is null.");

            LANVANIXViewer.Settings.Settings Settings = LANVANIXViewer.Settings.Settings.Instance;

            if (webView2.CoreWebView2 is null)
                return;

            // The name carries local time to the second plus an optional subtitle, as
            // LANVANIX_<yyyy-MM-dd_HHmmss>_<subtitle>.png, so two captures with the same subtitle
            // in the same second write to one file.
            string filename = $"LANVANIX_{DateTime.Now:yyyy-MM-dd_HHmmss}.png";
            if (subtitle is not null)
                filename = $"LANVANIX_{DateTime.Now:yyyy-MM-dd_HHmmss}_{subtitle}.png";
            string filePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                filename
            );
            using (var stream = new FileStream(filePath, FileMode.Create))
            {
                await webView2.CoreWebView2.CapturePreviewAsync(Microsoft.Web.WebView2.Core.CoreWebView2CapturePreviewImageFormat.Png, stream);
            }

            await PopUpToast(notificationManager, Settings, filePath);
        }

        /// <summary>
        /// Exports a ChartControl or HeatmapControl into the Pictures folder using the image format
        /// and DPI from Settings, then shows a toast. Any other object throws ArgumentException
        /// before a file is written.
        /// </summary>
        public static async Task CaptureChartAndNotifyAsync(object chart, NotificationManager notificationManager, string subtitle = null)
        {
            if (chart is null || notificationManager is null)
                throw new ArgumentNullException("chart or notificationManager is null.");

            LANVANIXViewer.Settings.Settings Settings = LANVANIXViewer.Settings.Settings.Instance;

            string filename = $"LANVANIX_{DateTime.Now:yyyy-MM-dd_HHmmss}.png";
            if (subtitle is not null)
                filename = $"LANVANIX_{DateTime.Now:yyyy-MM-dd_HHmmss}_{subtitle}.png";
            string filePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                filename
            );

            DXImageFormat format = DXImageFormat.Png;
            // The setting is matched case-insensitively; an unknown name falls back to PNG.
            switch (Settings.ExportImageFormat.ToUpper())
            {
                case "PNG": format = DXImageFormat.Png; break;
                case "JPEG": format = DXImageFormat.Jpeg; break;
                case "BMP": format = DXImageFormat.Bmp; break;
                case "TIFF": format = DXImageFormat.Tiff; break;
                default: format = DXImageFormat.Png; break;
            }
            // PNG, including an unknown name that fell back to it, gets .png; other formats take
            // the lowercased setting, e.g. "JPEG" gives .jpeg and "Tiff" gives .tiff, since
            // ChangeExtension adds the dot.
            filePath = Path.ChangeExtension(filePath, format == DXImageFormat.Png ? ".png" : Settings.ExportImageFormat.ToLower());
            ImageExportOptions options = new(format)
            {
                Resolution = Settings.ExportImageDPI,
                ExportMode = ImageExportMode.SingleFile,
                TextRenderingMode = DevExpress.XtraPrinting.TextRenderingMode.ClearTypeGridFit
            };
            if (chart is DevExpress.Xpf.Charts.ChartControl cc)
            {
                cc.ExportToImage(filePath, options);
            }
            else if (chart is DevExpress.Xpf.Charts.Heatmap.HeatmapControl hc)
            {
                hc.ExportToImage(filePath, options);
            }
            else
                throw new ArgumentException("This chart type is not supported. Exporting image data failed.");

            await PopUpToast(notificationManager, Settings, filePath);
        }

        /// <summary>
        /// Shows an information toast with the saved path that closes after NotificationDuration
        /// seconds; clicking it opens the file's folder through the shell, not the file itself.
        /// </summary>
        private static async Task PopUpToast(NotificationManager notificationManager, LANVANIXViewer.Settings.Settings Settings, string filePath)
        {
            var content = new NotificationContent
            {
                Type = NotificationType.Information,
                Title = "Screen Capture created.",
                Message = "File : " + filePath,
            };
            await notificationManager.ShowAsync(content,
                expirationTime: TimeSpan.FromSeconds(Settings.NotificationDuration),
                onClick: () => Process.Start(new ProcessStartInfo
                {
                    FileName = Path.GetDirectoryName(filePath),
                    UseShellExecute = true
                })
            );
        }
    }
}
