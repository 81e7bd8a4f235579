/*
 * Reads a PDF's text into Result. Option 1 renders pages to images and runs an OCR provider over
 * them; any other option uses iTextSharp text extraction. A PageIndex of 0 or less asks for all
 * pages, and a positive value names one 1-based page. AddnewLine puts a line break after each
 * page's text, and ExtractionStrategy chooses how iTextSharp assembles text from the page content.
 */
using System;
using Activities.PDF.Core;
using VALVINOR.Core.Attributes;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.parser;
using ExtractionStrategy = Activities.PDF.Enums.ExtractionStrategy;
using Path = System.IO.Path;
using PdfReader = iTextSharp.text.pdf.PdfReader;
using VALVINOR.Core;
using Activities.ProviderOCR;
using Activities.PDF.Properties;
using System.IO;
using System.Text;

namespace Activities.PDF
{
    [LocalizableScreenName(nameof(Resources.ReadPDF_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReadPDF_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ReadPDF_Representation), typeof(Resources))]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.ReadPDF_Option0), nameof(Resources.ReadPDF_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.ReadPDF_Option0_Description), nameof(Resources.ReadPDF_Option1_Description))]
    [SuggestedForFileTypes(nameof(Path), ".pdf")]
    [PathIndex(90, 10)]
    public class ReadPDF : PDFBase
    {
        
        [LocalizableScreenName(nameof(Resources.ReadPDF_Path_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadPDF_Path_Description), typeof(Resources))]
        [IsRequired]
        [IsFilePathChooser]
        public string Path { get; set; }

        [LocalizableScreenName(nameof(Resources.ReadPDF_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadPDF_Result_Description), typeof(Resources))]
        [IsOut]
        public string Result { get; set; }

        /// <summary>
        /// Applies when all pages are read or when OCR runs; a single page read by text extraction
        /// ignores it.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ReadPDF_AddnewLine_ScreenName),typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadPDF_AddnewLine_Description),typeof(Resources))]
        public bool AddnewLine { get; set; }

        [LocalizableScreenName(nameof(Resources.ReadPDF_ExtractionStrategy_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadPDF_ExtractionStrategy_Description), typeof(Resources))]
        [Options(0)]
        public ExtractionStrategy ExtractionStrategy { get; set; }

        [LocalizableScreenName(nameof(Resources.PDF_PageIndex_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PDF_PageIndex_Description), typeof(Resources))]
        public int PageIndex { get; set; }

        [LocalizableScreenName(nameof(Resources.PDF_Provider_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.PDF_Provider_Description), typeof(Resources))]
        [IsRequired]
        [Options(1)]
        public IProviderOCR OcrProvider { get; set; }

        /// <summary>
        /// Resolution passed to the page-to-image conversion that runs before OCR.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ConvertPDFasImage_Dpi_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ConvertPDFasImage_Dpi_Description), typeof(Resources))]
        [Options(1)]
        public int Dpi { get; set; } = 72;

        public override void Execute(int? optionID)
        {
            // Negative indices collapse to 0, which GetText treats as all pages.
            int practicalPageIndex = this.PageIndex > 0 ? this.PageIndex : 0;
            var strBuilder = new StringBuilder();
            // The reader is opened in both modes, although only GetText reads from it; it is
            // closed once either path finishes.
            PdfReader reader = new PdfReader(this.Path);
            if (optionID == 1)
            {
                this.GetTextByOCR(practicalPageIndex, strBuilder);
            }
            else
            {
                this.GetText(practicalPageIndex, strBuilder, reader);
            }
            reader.Close();
        }

        private void GetText(int pageIndex, StringBuilder stringBuilder, PdfReader reader)
        {
            if (pageIndex == 0)
            {
                if (this.AddnewLine)
                {
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        // GetStrategy builds a new strategy object on each call, so every page
                        // gets a fresh one.
                        stringBuilder.AppendLine(PdfTextExtractor.GetTextFromPage(reader, i, this.GetStrategy()));
                    }
                }
                else
                {
                    for (int i = 1; i <= reader.NumberOfPages; i++)
                    {
                        stringBuilder.Append(PdfTextExtractor.GetTextFromPage(reader, i, this.GetStrategy()));
                    }
                }
                this.Result = stringBuilder.ToString();
                return;
            }
            // Pages count from 1, so in a 5-page file index 5 reads the last page and 6 throws.
            if (pageIndex > reader.NumberOfPages)
            {
                throw new ArgumentOutOfRangeException(string.Format(Resources.Pdf_PageIndex_OutOfPagesIndexArray_Exception, pageIndex));
            }
            // A single page goes straight into Result; the builder and AddnewLine play no part
            // here.
            this.Result = PdfTextExtractor.GetTextFromPage(reader, pageIndex, this.GetStrategy());
        }

        /// <summary>
        /// Pages are rendered as PNG files into a folder of their own under the temp folder, passed
        /// through OCR, and then removed.
        /// </summary>
        private void GetTextByOCR(int pageIndex, StringBuilder stringBuilder)
        {


            // A GUID-named folder keeps this call's images apart from those of other runs.
            var tempPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tempPath);
            var convertPdfToImageActivity = new ConvertPDFasImage { PageIndex = pageIndex, Path = this.Path, PathTo = tempPath, Dpi = this.Dpi };
            try
            {
                convertPdfToImageActivity.Execute(0);
                // The folder holds only this call's images; they are sorted by name length and then
                // by name so that page numbers come out in numeric order.
                var files = Directory.GetFiles(tempPath, "*EVVIVIO PageImage*.png");
                // Names "x9.png" and "x10.png" sort as 9 before 10 because the shorter name comes
                // first; a plain ordinal sort would put "x10" first.
                Array.Sort(files, (a, b) => a.Length != b.Length ? a.Length.CompareTo(b.Length) : string.CompareOrdinal(a, b));
                foreach (var file in files)
                {
                    // Each image's OCR result is a dictionary whose values are joined in
                    // enumeration order, each followed by a space.
                    var dict = this.OcrProvider.Run(file);
                    foreach (var val in dict.Values)
                    {
                        stringBuilder.Append(val + " ");
                    }
                    if (this.AddnewLine)
                    {
                        stringBuilder.AppendLine();
                    }
                }
                Result = stringBuilder.ToString();
            }
            finally
            {
                // This cleanup runs even when conversion or OCR throws, so the temp folder is
                // removed on failure too.
                var imageFiles = Directory.GetFiles(tempPath, "*EVVIVIO PageImage*.png");
                foreach (var file in imageFiles)
                {
                    {
                        File.Delete(file);
                    }
                }
                Directory.Delete(tempPath, true);
            }
        }

        private ITextExtractionStrategy GetStrategy()
        {
            // Any value other than the two named ones falls back to
            // LocationTextExtractionStrategy.
            switch (ExtractionStrategy)
            {
                case ExtractionStrategy.SimpleText:
                    return new SimpleTextExtractionStrategy();
                case ExtractionStrategy.SimpleTextWithoutChekWidth:
                    return new SimpleTextExtractionStrategyWithoutChekWidth();
                default:
                    return new LocationTextExtractionStrategy();
            }
        }
    }
}
