// Stands for PdfiumViewer's PdfDocument (Load, PageCount, Render): the page is rendered by
// Docnet.Core (pdfium) and copied into a System.Drawing bitmap.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

namespace PdfiumViewer
{
    [Flags]
    public enum PdfRenderFlags
    {
        None = 0,
        CorrectFromDpi = 0x1000,
    }

    public sealed class PdfDocument : IDisposable
    {
        private readonly byte[] _data;

        private PdfDocument(byte[] data)
        {
            _data = data;
            using var reader = DocLib.Instance.GetDocReader(_data, new PageDimensions(1));
            PageCount = reader.GetPageCount();
        }

        public int PageCount { get; }

        public static PdfDocument Load(Stream stream)
        {
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return new PdfDocument(memory.ToArray());
        }

        /// <summary>Renders a page (numbered from 0) at the given resolution; 72 dpi is scale 1.</summary>
        public Image Render(int page, float dpiX, float dpiY, PdfRenderFlags flags)
        {
            using var reader = DocLib.Instance.GetDocReader(_data, new PageDimensions(dpiX / 72d));
            using var pageReader = reader.GetPageReader(page);
            var bgra = pageReader.GetImage();
            var width = pageReader.GetPageWidth();
            var height = pageReader.GetPageHeight();

            var bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            var bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (var y = 0; y < height; y++)
            {
                Marshal.Copy(bgra, y * width * 4, bits.Scan0 + y * bits.Stride, width * 4);
            }
            bitmap.UnlockBits(bits);
            return bitmap;
        }

        public void Dispose()
        {
        }
    }
}
