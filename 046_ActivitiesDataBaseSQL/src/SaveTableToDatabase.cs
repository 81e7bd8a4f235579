/*
 * Writes the rows of a DataTable into a database table, named by an optional schema and a table
 * name, through a shared connection object. Execute may first truncate the target. It then either
 * builds literal multi-row INSERT statements in chunks (option 0) or hands the whole table to the
 * connection's bulk service (option 1), and reports a row count in AffectedRows. CreateNewQuery
 * builds one chunk's statement in the form the provider needs, and AppendRowCells turns each row
 * into quoted SQL literals with date rewriting. BuildTableFullName supplies the qualified table
 * name to every statement.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.DataBaseSQL.Core;
using Activities.DataBaseSQL.Properties;
using Oracle.ManagedDataAccess.Client;

namespace Activities.DataBaseSQL
{
    [LocalizableOptionList(typeof(Resources), nameof(Resources.SaveTableToDatabase_Option0), nameof(Resources.SaveTableToDatabase_Option1))]
    [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SaveTableToDatabase_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SaveTableToDatabase_Description), typeof(Resources))]
    [PathIndex(190, 40)]
    [PlatformCompatibilityAttribute(PlatformCompatibilityTypes.Full, PlatformCompatibilityTypes.FullParallel)]
    internal sealed class SaveTableToDatabase : SqlBase
    {
        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_Connection_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_Connection_Description), typeof(Resources))]
        [IsRequired(true)]
        public DataBaseShareMethodConnection Connection { get; set; }

        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_SchemaName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_SchemaName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string DataBaseSchemaName { get; set; }

        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_TableName_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_TableName_Description), typeof(Resources))]
        [IsRequired(true)]
        public string DataBaseTableName { get; set; }

        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_DataTable_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_DataTable_Description), typeof(Resources))]
        [IsRequired(true)]
        public DataTable DataTable { get; set; }

        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_ClearTable_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_ClearTable_Description), typeof(Resources))]
        [IsRequired(true)]
        public bool ClearTable { get; set; }

        /// <summary>
        /// When true, row 0 of DataTable is treated as a header: the first chunk query starts at
        /// row 1, and the bulk row count subtracts one.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_TableWithHeaders_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_TableWithHeaders_Description), typeof(Resources))]
        public bool TableWithHeaders { get; set; }

        /// <summary>
        /// Rows per INSERT statement under option 0; the default is 100.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_OneChunkMaxRowsCount_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_OneChunkMaxRowsCount_Description), typeof(Resources))]
        [Options(0)]
        public int OneChunkMaxRowsCount { get; set; } = 100;

        /// <summary>
        /// Passed straight to the bulk service under option 1; the default is 600.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_BulkTableInsertTimeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_BulkTableInsertTimeout_Description), typeof(Resources))]
        [Options(1)]
        public int BulkTableInsertTimeout { get; set; } = 600;

        [LocalizableScreenName(nameof(Resources.SaveTableToDatabase_AffectedRows_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SaveTableToDatabase_AffectedRows_Description), typeof(Resources))]
        [IsOut(true, false)]
        public int AffectedRows { get; set; }

        public override void Execute(int? optionID)
        {
            if (Connection == null)
                throw new InvalidOperationException();
            // One command object is reused for the truncate and for every chunk; only its text
            // changes between executions.
            var cmd = Connection.Connection.CreateCommand();
            // Truncation runs before the option switch, so it happens for either option and even
            // when the option ID is null.
            if (ClearTable)
            {
                cmd.CommandText = $"TRUNCATE TABLE " + BuildTableFullName();
                cmd.ExecuteNonQuery();
            }
            if (optionID != null)
                switch (optionID.GetValueOrDefault())
                {
                    case 0:
                        {
                            AffectedRows = 0;
                            // The chunk count is the ceiling of rows over chunk size. For example,
                            // 250 rows with size 100 give 2, plus 1 for the remainder of 50, so 3
                            // chunks. An empty table gives 0 chunks, and AffectedRows stays 0.
                            int chunkCount = (DataTable.Rows.Count / OneChunkMaxRowsCount);
                            if (DataTable.Rows.Count % OneChunkMaxRowsCount != 0)
                                chunkCount++;
                            for (int i = 0; i < chunkCount; i++)
                            {
                                // This holds the row count of chunk i: the full size, except for
                                // the last chunk, which takes the remainder. With 250 rows the
                                // chunks cover the end-exclusive ranges 0-100, 100-200 and
                                // 200-250.
                                int lastChunkIndex = i == chunkCount - 1 ? DataTable.Rows.Count - (i * OneChunkMaxRowsCount) : OneChunkMaxRowsCount;
                                bool oracleCondition = Connection.Connection is OracleConnection;
                                // Oracle connections get INSERT ALL syntax; other providers get a
                                // single INSERT with a comma-separated VALUES list.
                                cmd.CommandText = CreateNewQuery(oracleCondition, i * OneChunkMaxRowsCount, lastChunkIndex + (i * OneChunkMaxRowsCount), i == 0);
                                // Results are summed across chunks, so AffectedRows reports the
                                // total that the database acknowledged.
                                AffectedRows += cmd.ExecuteNonQuery();
                            }

                            break;
                        }
                    case 1:
                        {
                            // Bulk support depends on the connection's provider; a null service
                            // stops the activity with an error rather than falling back to option
                            // 0.
                            var bulkService = Connection.GetBulkService();
                            if (bulkService == null)
                                throw new InvalidOperationException("No Bulk object for this provider");
                            bulkService.InsertTable(DataTable, BuildTableFullName(), BulkTableInsertTimeout);
                            // The count comes from the table, not from the bulk call: 50 rows with
                            // headers report 49.
                            AffectedRows = TableWithHeaders ? DataTable.Rows.Count - 1 : DataTable.Rows.Count;
                            break;
                        }
                }
        }

        /// <summary>
        /// Builds one statement for rows from rowChunkStartIndex up to, but excluding,
        /// lastChunkIndex. For two rows, a non-Oracle result reads insert into T
        /// values('a','b'),('c','d'). Oracle gets insert all, then one into T values (...) clause
        /// per row, and a closing SELECT 1 FROM dual, which INSERT ALL requires as its subquery.
        /// </summary>
        private string CreateNewQuery(bool isOracleConnection, int rowChunkStartIndex, int lastChunkIndex, bool isFirstQuery)
        {
            StringBuilder sb = new StringBuilder();
            var firstPart = isOracleConnection ?
                $"insert all " : $"insert into {BuildTableFullName()} values(";
            sb.Append(firstPart);
            // Only the first chunk can skip the header, by starting at row 1 instead of 0; later
            // chunks begin at their own start index.
            for (int i = TableWithHeaders && isFirstQuery ? 1 : rowChunkStartIndex; i < lastChunkIndex; i++)
            {
                if (isOracleConnection)
                {
                    sb.Append($"\n into {BuildTableFullName()} values (");
                }
                sb = AppendRowCells(sb, i, isOracleConnection);
                // Non-Oracle rows are joined with ),( and the last row is closed with ); each
                // Oracle row is closed on its own, because every row has its own into clause.
                if (isOracleConnection == false && i < lastChunkIndex - 1)
                    sb.Append("),(");
                else
                    sb.Append(")");
            }
            if (isOracleConnection)
                sb.Append($"\nSELECT 1 FROM dual");
            return sb.ToString();
        }

        /// <summary>
        /// Appends the cells of one row as comma-separated quoted literals and returns the same
        /// builder it received.
        /// </summary>
        private StringBuilder AppendRowCells(StringBuilder sb, int rowIndex, bool isOracleConnection)
        {
            for (int c = 0; c < DataTable.Columns.Count; c++)
            {
                // Every value, numbers included, goes through ToString and ends up as a quoted
                // string literal; DBNull becomes an empty string.
                string cell = DataTable.Rows[rowIndex][c].ToString();
                bool dateWithTimeAndDotsCondition = false;
                // Only values with zero or two dots are tried as dates, so a one-dot value such as
                // 3.14 is never reparsed; TryParse uses the current culture.
                if (cell.Count(c => c == '.') == 2 || cell.Count(c => c == '.') == 0)
                {
                    dateWithTimeAndDotsCondition = DateTime.TryParse(cell, out DateTime dt);
                    if (dateWithTimeAndDotsCondition)
                    {
                        // A parsed date is written again in a fixed form, whatever the culture;
                        // for Oracle it is wrapped in TO_DATE using the DD.MM.YYYY HH24:MI:SS
                        // mask.
                        cell = dt.ToString(isOracleConnection ? "dd.MM.yyyy HH:mm:ss" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                        if (isOracleConnection)
                            sb.Append("TO_DATE(");
                    }
                }
                // Single quotes are doubled, so a value like it's is written as 'it''s' inside the
                // literal.
                if (cell.IndexOf('\'') > -1)
                {
                    cell = cell.Replace("'", "''");
                }

                sb.Append('\'').Append(cell).Append('\'');
                // Closes the TO_DATE call opened above, passing the Oracle format mask that
                // matches the dd.MM.yyyy HH:mm:ss text written into the literal.
                if (isOracleConnection && dateWithTimeAndDotsCondition)
                    sb.Append(",'DD.MM.YYYY HH24:MI:SS')");

                if (c < DataTable.Columns.Count - 1)
                    sb.Append(',');
            }
            return sb;
        }

        /// <summary>
        /// Any schema other than the empty string is joined to the table with a dot, so schema
        /// sales and table orders give sales.orders; an empty schema leaves the bare table name.
        /// </summary>
        private string BuildTableFullName()
        {
            return DataBaseSchemaName != string.Empty ? DataBaseSchemaName + "." + DataBaseTableName : DataBaseTableName;
        }
    }
}
