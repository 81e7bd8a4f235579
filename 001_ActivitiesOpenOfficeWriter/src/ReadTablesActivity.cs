/*
 * Reads every table in the inherited Document into Result as a list of DataTable objects.
 */
using VALVINOR;
using VALVINOR.Core;
using System.Data;
using VALVINOR.Core.Attributes;
using Activities.OpenOffice.Writer.Properties;
using System.Collections.Generic;

namespace Activities.OpenOffice.Writer
{
    [LocalizableScreenName(nameof(Resources.ReadWriterTables_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ReadWriterTables_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ReadWriterTables_Representation), typeof(Resources))]
    [PathIndex(71, 20, 40)]
    public class ReadTablesActivity : WriterActivityBase
    {
        [LocalizableScreenName(nameof(Resources.ReadWriterTables_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ReadWriterTables_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public List<DataTable> Result { get; set; }

        public override void Execute(int? optionID)
        {
            // Execute cannot read tables without a document, so a null Document throws a
            // PropertyException.
            PropertyException.ThrowIfNull(Document);

            // For a WriterDocument the tables come from the XML held in memory, so tables written
            // by WriteTablesActivity appear here before any save.
            Result = Document.GetAllDataTables();
        }
    }
}
