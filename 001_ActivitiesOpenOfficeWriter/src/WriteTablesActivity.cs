/*
 * Writes the supplied DataTables into the inherited Document, changing only its in-memory XML.
 */
using VALVINOR;
using VALVINOR.Core;
using System.Data;
using VALVINOR.Core.Attributes;
using Activities.OpenOffice.Writer.Properties;
using System.Collections.Generic;

namespace Activities.OpenOffice.Writer
{
    [LocalizableScreenName(nameof(Resources.WriteTables_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.WriteTables_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.WriteTables_Representation), typeof(Resources))]
    [PathIndex(71, 20, 50)]
    public class WriteTablesActivity : WriterActivityBase
    {
        [LocalizableScreenName(nameof(Resources.WriteTables_DataTables_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WriteTables_DataTables_Description), typeof(Resources))]
        [IsRequired(true)]
        public IEnumerable<DataTable> InputDataTables { get; set; }

        public override void Execute(int? optionID)
        {
            PropertyException.ThrowIfNull(Document);
            // Both the document and the tables must be set, and either one being null throws a
            // PropertyException.
            PropertyException.ThrowIfNull(InputDataTables);

            // For a WriterDocument the tables go into the XML held in memory, and they are
            // persisted only when SaveDocumentActivity runs.
            Document.WriteDataTables(InputDataTables);
        }
    }
}
