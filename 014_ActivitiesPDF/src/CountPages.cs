/*
 * Reports the page count of the PDF at Path through the Result output property, using PdfSharp
 * directly rather than an injected reader.
 */
using System.Security.Cryptography.X509Certificates;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;

namespace Activities.PDF
{
    [LocalizableScreenName("CountPages_ScreenName", typeof(Properties.Resources))]
    [LocalizableRepresentation("CountPages_Representation", typeof(Properties.Resources))]
    [LocalizableDescription("CountPages_Description", typeof(Properties.Resources))]
    [SuggestedForFileTypes("Path", ".pdf")]
    [PathIndex(90, 40)]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Linux)]
    public class CountPages : PDFBase
    {
        [LocalizableScreenName("CountPages_Path_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("CountPages_Path_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.File, true)]
        public string Path { get; set; }

        [LocalizableScreenName("CountPages_Result_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("CountPages_Result_Description", typeof(Properties.Resources))]
        [IsOut(true)]
        public int Result { get; set; }

        public override void Execute(int? optionID)
        {
            // PdfReader.Open parses the whole file and PageCount gives the total, and Result is
            // set only if opening succeeds, so an unreadable file surfaces as an exception from
            // Execute.
            Result = PdfSharp.Pdf.IO.PdfReader.Open(Path).PageCount;
        }
    }
}
