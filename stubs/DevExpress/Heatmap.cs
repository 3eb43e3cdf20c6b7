// Plain stand-in for the DevExpress heat map control (not served here): it keeps its data and
// draws nothing.
using DevExpress.XtraPrinting;

namespace DevExpress.Xpf.Charts.Heatmap
{
    public class HeatmapControl : Control
    {
        public void ExportToImage(string filePath, ImageExportOptions options) => options.Write(this, filePath);
    }
}
