/*
 * Returns the plain text of the inherited Document as the string Result.
 */
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Activities.OpenOffice.Writer.Properties;

namespace Activities.OpenOffice.Writer
{
    [LocalizableScreenName(nameof(Resources.WriterReadDocument_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.WriterReadDocument_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.WriterReadDocument_Representation), typeof(Resources))]
    [PathIndex(71, 20, 20)]
    public class ReadDocumentActivity : WriterActivityBase
    {
        [LocalizableScreenName(nameof(Resources.WriterReadDocument_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WriterReadDocument_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public string Result { get; set; }

        public override void Execute(int? optionID)
        {
            // Execute needs Document to be set and throws a PropertyException when it is null.
            PropertyException.ThrowIfNull(Document);

            // For a WriterDocument the text comes from the in-memory XML, so text written by an
            // earlier activity shows up even if it has not been saved.
            Result = Document.ReadAllText();
        }
    }
}
