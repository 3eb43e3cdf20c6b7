// Plain stand-in for the DevExpress image export types (not served here): ExportToImage writes the
// control as it stands, through RenderTargetBitmap, in the format and resolution of the options.
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DevExpress.Drawing;

namespace DevExpress.Drawing
{
    public enum DXImageFormat
    {
        Png,
        Jpeg,
        Bmp,
        Tiff
    }
}

namespace DevExpress.XtraPrinting
{
    public enum ImageExportMode
    {
        SingleFile
    }

    public enum TextRenderingMode
    {
        ClearTypeGridFit
    }

    public class ImageExportOptions(DXImageFormat format)
    {
        internal DXImageFormat Format { get; } = format;
        public int Resolution { get; set; } = 96;
        public ImageExportMode ExportMode { get; set; }
        public TextRenderingMode TextRenderingMode { get; set; }

        /// <summary>
        /// Only Format and Resolution are read here. ExportMode and TextRenderingMode are ignored,
        /// whereas DevExpress applies them to the export.
        /// </summary>
        internal void Write(FrameworkElement element, string filePath)
        {
            double scale = Resolution / 96.0;
            var bitmap = new RenderTargetBitmap(Math.Max(1, (int)(element.ActualWidth * scale)),
                Math.Max(1, (int)(element.ActualHeight * scale)), Resolution, Resolution, PixelFormats.Pbgra32);
            bitmap.Render(element);
            BitmapEncoder encoder = Format switch
            {
                DXImageFormat.Jpeg => new JpegBitmapEncoder(),
                DXImageFormat.Bmp => new BmpBitmapEncoder(),
                DXImageFormat.Tiff => new TiffBitmapEncoder(),
                _ => new PngBitmapEncoder()
            };
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using var stream = File.Create(filePath);
            encoder.Save(stream);
        }
    }
}
