/*
 * Abstract base for the PDF activities here, attaching a shared icon and localized path.
 */
using VALVINOR.Core.Attributes;
using Activities.PDF.Properties;
using VALVINOR.Core;

namespace Activities.PDF
{
    [Image(typeof(PDFBase), "Activities.PDF.Icons.pdf.png")]
    [LocalizablePath(nameof(Resources.PDF_Path), typeof(Resources))]
    public abstract class PDFBase : Activity
    {
    }
}
