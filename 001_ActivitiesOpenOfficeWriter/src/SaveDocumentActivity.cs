/*
 * Writes the document's in-memory changes back to the file it was opened from.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.OpenOffice.Writer.Properties;

namespace Activities.OpenOffice.Writer
{
    [LocalizableScreenName(nameof(Resources.SaveWriter_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SaveWriter_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SaveWriter_Representation), typeof(Resources))]
    [PathIndex(71, 20, 60)]
    public class SaveDocumentActivity : WriterActivityBase
    {
        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(Document);

            // Until this runs, edits made by the write activities exist only in memory and the
            // file on disk is unchanged.
            Document.SaveDocument();
        }
    }
}
