/*
 * Copies one page or an inclusive range of pages from FromPdfPath into a new PDF at ToPdfPath,
 * using iTextSharp's PdfCopy. Range is either a single page number or "from:to", with both parts
 * at least 1.
 */
using VALVINOR.Core.Attributes;
using iTextSharp.text.pdf;
using System;
using System.IO;
using Path = System.IO.Path;
using System.Linq;
using VALVINOR.Core;
using Activities.PDF.Properties;

namespace Activities.PDF
{
    [LocalizableScreenName(nameof(Resources.SplitPDF_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SplitPDF_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SplitPDF_Description), typeof(Resources))]
    [SuggestedForFileTypes(nameof(FromPdfPath), ".pdf")]
    [PathIndex(90, 50)]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.Windows, VALVINOR.Enums.PlatformCompatibilityTypes.Linux)]
    public class SplitPDF : PDFBase
    {
        [LocalizableScreenName(nameof(Resources.SplitPDF_FromPdfPath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SplitPDF_FromPdfPath_Description), typeof(Resources))]
        [IsRequired]
        [IsFilePathChooser]
        public string FromPdfPath { get; set; }

        [LocalizableScreenName(nameof(Resources.SplitPDF_ToPdfPath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SplitPDF_ToPdfPath_Description), typeof(Resources))]
        [IsRequired]
        [IsFilePathChooser]
        public string ToPdfPath { get; set; }


        [LocalizableScreenName(nameof(Resources.SplitPDF_Range_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SplitPDF_Range_Description), typeof(Resources))]
        [IsRequired]
        public string Range { get; set; }

        public override void Execute(int? optionID)
        {
            using PdfReader reader = new(this.FromPdfPath);
            var copy = default(PdfImportedPage);
            var document = default(iTextSharp.text.Document);
            // The output page size comes from the first source page, rotation included.
            document = new iTextSharp.text.Document(reader.GetPageSizeWithRotation(1));
            // FileMode.Create replaces any existing file at ToPdfPath.
            using var stream = new FileStream(this.ToPdfPath, FileMode.Create);
            var writer = new PdfCopy(document, stream);
            document.Open();
            if (Range.Contains(":"))
            {
                var ranges = Range.Split(':');
                // Exactly two integer parts, each at least 1, are required; "3:", "a:5" and "0:4"
                // all throw.
                if (ranges.Length != 2 || !int.TryParse(ranges.First(), out int min) || !int.TryParse(ranges.Last(), out int max) || min < 1 || max < 1)
                {
                    throw new ArgumentException();
                }
                else if(min > max)
                {
                    // XOR swap so a reversed range still works: "5:2" becomes min 2, max 5 and
                    // copies pages 2 to 5.
                    min ^= max;
                    max ^= min;
                    min ^= max;
                }
                // Both ends of the range are inclusive.
                for (int i = min; i < max+1; i++)
                {
                    copy = writer.GetImportedPage(reader, i);
                    writer.AddPage(copy);
                }
            }
            else
            {
                // A plain number copies that one page; text that is not an integer makes int.Parse
                // throw.
                copy = writer.GetImportedPage(reader, int.Parse(Range));
                writer.AddPage(copy);
            }
            // Closing the document finishes the output before the stream is disposed at the end of
            // the method.
            document.Close();
            reader.Close();
        }
    }
}
