/*
 * Replaces all of the document's text with InputText, in memory only.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.OpenOffice.Writer.Properties;

namespace Activities.OpenOffice.Writer
{
    [LocalizableScreenName(nameof(Resources.WriteDocument_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.WriteDocument_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.WriteDocument_Representation), typeof(Resources))]
    [PathIndex(71, 20, 30)]
    public class WriteDocumentActivity : WriterActivityBase
    {
        [LocalizableScreenName(nameof(Resources.WriteDocument_InputText_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WriteDocument_InputText_Description), typeof(Resources))]
        [IsRequired(true)]
        public string InputText { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(Document);
            // An empty string passes this check, while null throws a PropertyException.
            PropertyException.ThrowIfNull(InputText);

            // Every paragraph is overwritten in the in-memory XML, so SaveDocumentActivity must
            // run afterwards for the change to reach the file.
            Document.OverwriteAllText(InputText);
        }
    }
}
