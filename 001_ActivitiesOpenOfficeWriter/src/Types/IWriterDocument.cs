using System.Data;
using System.Collections.Generic;

namespace Activities.OpenOffice.Writer.Types
{
    /// <summary>
    /// An opened Writer document: text and tables are read and changed in memory until saved.
    /// </summary>
    public interface IWriterDocument
    {
        string ReadAllText();

        void OverwriteAllText(string text);

        List<DataTable> GetAllDataTables();

        void WriteDataTables(IEnumerable<DataTable> tables);

        void SaveDocument();
    }
}
