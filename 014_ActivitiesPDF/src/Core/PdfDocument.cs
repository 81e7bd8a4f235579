/*
 * Wraps an in-memory PDF byte array and offers two operations: rendering pages to raster images
 * and extracting the images embedded in pages. Rendering uses PDFium through PdfiumViewer on
 * Windows, giving System.Drawing images, and Docnet elsewhere, giving ImageSharp images. The
 * static constructor points PdfiumViewer's lookup of the native pdfium.dll at a folder chosen by
 * process bitness. Extraction opens the bytes with PdfSharp, walks each page's /Resources /XObject
 * dictionary, and converts JPEG- and Flate-encoded image XObjects. Each public call parses _data
 * again, so no parser state is shared between calls.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Activities.PDF;
using Activities.PDF.Properties;
using PdfSharp.Pdf.IO;
using UglyToad.PdfPig;

namespace Activities.PDF.Core
{
    internal sealed class PdfDocument : IPdfDocument
    {
        /// <summary>
        /// The PDF bytes every reader is built from; each call opens a new reader over them and
        /// nothing else is cached.
        /// </summary>
        private readonly byte[] _data;

        static PdfDocument()
        {
            // Registered as the DLL import resolver for the PdfiumViewer assembly, it handles only
            // pdfium.dll; returning IntPtr.Zero for any other name lets the runtime fall back to
            // its default probing.
            IntPtr ResolveDll(string libraryName,
                              Assembly assembly,
                              DllImportSearchPath? searchPath)
            {
                if (libraryName != "pdfium.dll")
                    return IntPtr.Zero;

                // A 64-bit process loads BaseDirectory/x64/pdfium.dll and a 32-bit one
                // BaseDirectory/x86/pdfium.dll, so the native binary matches the process bitness.
                string bitsDir = Environment.Is64BitProcess
                    ? "x64"
                    : "x86";

                string dllPath = Path.Combine(AppContext.BaseDirectory, bitsDir, "pdfium.dll");

                return NativeLibrary.Load(dllPath);
            }

            // Runs in the static constructor so the resolver is in place before any PdfiumViewer
            // call needs the native library; SetDllImportResolver can be set only once per
            // assembly.
            NativeLibrary.SetDllImportResolver(typeof(PdfiumViewer.PdfDocument).Assembly, ResolveDll);

        }

        internal PdfDocument(byte[] data)
        {
            _data = data;
        }

        public IPdfImage[] ConvertPagesToImages(ImageRenderOptions options)
        {
            ArgumentNullException.ThrowIfNull(options);

            // Callers get IPdfImage either way, backed by System.Drawing on Windows and by
            // ImageSharp on other platforms.
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                //convert pages using PDFium
                ? ConvertPagesToImagesPdfium(options)
                //convert pages using doclib
                : ConvertPagesToImagesDocLib(options);
        }

        public IPdfImage ConvertPageToImages(ImageRenderOptions options, int pageIndex)
        {
            ArgumentNullException.ThrowIfNull(options);

            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? ConvertPageToImagesPdfium(options, pageIndex)
                : ConvertPageToImagesDocLib(options, pageIndex);
        }

        private IPdfImage[] ConvertPagesToImagesDocLib(ImageRenderOptions options)
        {
            using var reader = ReadDocLib();

            var images = new IPdfImage[reader.GetPageCount()];

            // PDF user space has 72 units per inch, so the scale is the target DPI over 72: 144
            // DPI gives 2.0 and 72 DPI gives 1.0.
            var imageScale = options.TargetDpi / 72d;
            for (var i = 0; i < images.Length; i++)
                images[i] = GetImageFromDocLib(i, reader, imageScale);

            return images;
        }

        private IPdfImage ConvertPageToImagesDocLib(ImageRenderOptions options, int pageIndex)
        {
            using var reader = ReadDocLib();

            var pageCount = reader.GetPageCount();

            if (pageIndex >= pageCount)
                throw new ArgumentOutOfRangeException(string.Format(Resources.Pdf_PageIndex_OutOfPagesIndexArray_Exception, pageIndex));

            var imageScale = options.TargetDpi / 72d;

            return GetImageFromDocLib(pageIndex, reader, imageScale);
        }

        private static IPdfImage GetImageFromDocLib(int pageIndex, Docnet.Core.Readers.IDocReader reader, double imageScale)
        {
             // The page reader is disposed when this method returns, after its bytes and page size
             // have been passed to ImageSharpPdfImage.Load together with the scale.
             using var pageReader = reader.GetPageReader(pageIndex);

                var imageBytes = pageReader.GetImage();

                var width = pageReader.GetPageWidth();
                var height = pageReader.GetPageHeight();

                return ImageSharpPdfImage.Load(imageBytes, width, height, imageScale);
        }

        [SupportedOSPlatform("windows")]
        private IPdfImage[] ConvertPagesToImagesPdfium(ImageRenderOptions options)
        {
            using var doc = ReadPdfium();
            var images = new IPdfImage[doc.PageCount];

            // Convert pages
            for (var i = 0; i < images.Length; i++)
            {
                // Horizontal and vertical DPI are both the target DPI, and CorrectFromDpi has
                // PdfiumViewer adjust the output size for that DPI.
                var image = doc.Render(i, options.TargetDpi, options.TargetDpi, PdfiumViewer.PdfRenderFlags.CorrectFromDpi);

                // The rendered Image now belongs to the wrapper and is released through its
                // Dispose.
                images[i] = new SystemDrawingPdfImage(image);
            }

            return images;
        }

        [SupportedOSPlatform("windows")]
        private IPdfImage ConvertPageToImagesPdfium(ImageRenderOptions options, int pageIndex)
        {
            using var doc = ReadPdfium();

            if (pageIndex >= doc.PageCount)
                throw new ArgumentOutOfRangeException(string.Format(Resources.Pdf_PageIndex_OutOfPagesIndexArray_Exception, pageIndex));

            var image = doc.Render(pageIndex, options.TargetDpi, options.TargetDpi, PdfiumViewer.PdfRenderFlags.CorrectFromDpi);

            return new SystemDrawingPdfImage(image);
        }

        public IPdfImage[] GetImages()
        {
            var images = new List<IPdfImage>();

            // Only images reachable from each page's own /Resources /XObject dictionary are
            // collected, in page order.
            var doc = ReadPdfSharp();

            foreach (var page in doc.Pages)
            {
                // A page without /Resources, or resources without /XObject, adds nothing instead
                // of failing.
                var resources = page.Elements.GetDictionary("/Resources");
                if (resources != null)
                {
                    var xObjects = resources.Elements.GetDictionary("/XObject");
                    if (xObjects != null)
                        GetPdfImages(images, xObjects);
                }
            }

            return images.ToArray();
        }

        public IPdfImage[] GetImages(int pageIndex)
        {
            var images = new List<IPdfImage>();

            var doc = ReadPdfSharp();

            if (pageIndex >= doc.Pages.Count)
                throw new ArgumentOutOfRangeException(string.Format(Resources.Pdf_PageIndex_OutOfPagesIndexArray_Exception, pageIndex));

            var resources = doc.Pages[pageIndex].Elements.GetDictionary("/Resources");
            if (resources != null)
            {
                var xObjects = resources.Elements.GetDictionary("/XObject");
                if (xObjects != null)
                    GetPdfImages(images, xObjects);
            }

            return images.ToArray();
        }

        /// <summary>
        /// PageDimensions(1) gives Docnet a scaling factor of 1; the DPI scale is passed separately
        /// to ImageSharpPdfImage.Load.
        /// </summary>
        private Docnet.Core.Readers.IDocReader ReadDocLib() => Docnet.Core.DocLib.Instance.GetDocReader(_data, new Docnet.Core.Models.PageDimensions(1));

        [SupportedOSPlatform("windows")]
        private PdfiumViewer.PdfDocument ReadPdfium() => PdfiumViewer.PdfDocument.Load(new MemoryStream(_data));

        private PdfSharp.Pdf.PdfDocument ReadPdfSharp() => PdfSharp.Pdf.IO.PdfReader.Open(new MemoryStream(_data));

        /// <summary>
        /// Picks a decoder from the filter name: /DCTDecode streams hold a complete JPEG file,
        /// /FlateDecode streams hold compressed raw samples that need width and height to rebuild,
        /// and any other filter yields null so the caller skips the image.
        /// </summary>
        private static IPdfImage? ExportImage(PdfSharp.Pdf.PdfDictionary image)
        {
            string filterType = null;

            try
            {
                filterType = image.Elements.GetName("/Filter");
            }
            catch (NullReferenceException)
            {
                // Does /Filter value not exist?
                // Getting an exception when this is the case.
                // if we've got an exception then we leave the filter type null to be parsed future.
            }

            if (filterType is null)
            {
                // /Filter value not found, let's look inside the image stream to look
                foreach (var value in image.Elements.Values)
                {
                    // Each array value in the dictionary, such as a filter list, has its first
                    // non-null entry taken as the filter name; a later array replaces an earlier
                    // one because break leaves only the inner loop.
                    if (value is PdfSharp.Pdf.PdfArray array)
                    {
                        foreach (var item in array)
                        {
                            if (item != null)
                            {
                                filterType = item.ToString();
                                break;
                            }
                        }
                    }
                }
            }

            return filterType switch
            {
                "/DCTDecode" => // JPG
                    ExportImage(image.Stream.Value),

                "/FlateDecode" =>// PNG
                    ExportAsPngImage(image),

                _ =>
                    null
            };
        }

        /// <summary>
        /// The bytes form a complete encoded file, so both backends decode them without extra
        /// metadata.
        /// </summary>
        private static IPdfImage ExportImage(byte[] byteArray)
        {
            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? SystemDrawingPdfImage.Load(byteArray)
                : ImageSharpPdfImage.Load(byteArray);
        }

        private static IPdfImage ExportAsPngImage(PdfSharp.Pdf.PdfDictionary image)
        {
            // /Width and /Height come from the image dictionary because inflated samples carry no
            // dimensions of their own.
            int width = image.Elements.GetInteger("/Width");
            int height = image.Elements.GetInteger("/Height");
            byte[] bytes;

            // TryUnfilter decodes the stream in place when PdfSharp supports its filters, after
            // which Value holds the decoded samples.
            if (image.Stream.TryUnfilter())
            {
                bytes = image.Stream.Value;
            }
            else // direct extraction failed, we need to do more stuff
            {
                try
                {
                    // Otherwise the still-encoded bytes are inflated directly; if that throws,
                    // they are used as they are.
                    bytes = new PdfSharp.Pdf.Filters.FlateDecode().Decode(image.Stream.Value);
                }
                catch // not a Flatedecode filter image
                {
                    bytes = image.Stream.Value;
                }
            }

            // Bit depth comes from the sample count and the dimensions; only the Windows path uses
            // it, to pick a pixel format.
            int bits = PdfHelper.BitsPerPixel(bytes, width, height);

            return RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                ? SystemDrawingPdfImage.Load(bytes, width, height, bits)
                : ImageSharpPdfImage.Load(bytes, width, height);
        }

        private List<IPdfImage> GetImagesbyFlateDecode()
        {
            var images = new List<IPdfImage>();

            using var r = new iTextSharp.text.pdf.PdfReader(_data);

            var xrefSize = r.XrefSize;

            for (int i = 0; i < xrefSize; i++)
            {
                var obj = r.GetPdfObject(i);

                if (obj is null || !obj.IsStream())
                    continue;

                var stream = (iTextSharp.text.pdf.PdfDictionary)obj;
                if (!stream.Contains(iTextSharp.text.pdf.PdfName.Subtype) || stream.Get(iTextSharp.text.pdf.PdfName.Subtype).ToString() != "/Image")
                    continue;

                var filter = stream.Get(iTextSharp.text.pdf.PdfName.Filter)?.ToString();
                var width = stream.Get(iTextSharp.text.pdf.PdfName.Width).ToString();
                var height = stream.Get(iTextSharp.text.pdf.PdfName.Height).ToString();

                if (filter == "/FlateDecode")
                {
                    var bytes = iTextSharp.text.pdf.PdfReader.FlateDecode(iTextSharp.text.pdf.PdfReader.GetStreamBytesRaw((iTextSharp.text.pdf.PrStream)obj), true);
                    var widthValue = int.Parse(width);
                    var heightValue = int.Parse(height);

                    if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
                        images.Add(SystemDrawingPdfImage.Load(bytes, widthValue, heightValue));
                    else
                        images.Add(ImageSharpPdfImage.Load(bytes, widthValue, heightValue));
                }
            }

            return images;
        }

        /// <summary>
        /// Adds one image per XObject that is an indirect reference to a dictionary whose /Subtype
        /// is /Image; direct objects, other subtypes and unsupported filters are skipped, so the
        /// list can be shorter than the XObject count.
        /// </summary>
        private void GetPdfImages(List<IPdfImage> images, PdfSharp.Pdf.PdfDictionary xObjects)
        {
            foreach (var item in xObjects.Elements.Values)
            {
                if (item is not PdfSharp.Pdf.Advanced.PdfReference reference)
                    continue;
                    
                if (reference.Value is not PdfSharp.Pdf.PdfDictionary { } xObject)
                    continue;

                if (xObject.Elements.GetString("/Subtype") != "/Image")
                    continue;

                var image = ExportImage(xObject);
                if (image is not null)
                    images.Add(image);
            }
        }
    }
}
