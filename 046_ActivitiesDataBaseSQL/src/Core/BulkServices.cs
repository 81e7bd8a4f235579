using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace Activities.DataBaseSQL.Core
{
    /// <summary> Copies all rows of a DataTable into an existing table in one bulk operation. </summary>
    public interface IBulkService
    {
        void InsertTable(DataTable table, string tableName, int timeoutSeconds);
    }

    internal sealed class SqlBulkService : IBulkService
    {
        private readonly SqlConnection _connection;

        public SqlBulkService(SqlConnection connection) => _connection = connection;

        public void InsertTable(DataTable table, string tableName, int timeoutSeconds)
        {
            using var bulk = new SqlBulkCopy(_connection) { DestinationTableName = tableName, BulkCopyTimeout = timeoutSeconds };
            bulk.WriteToServer(table);
        }
    }

    internal sealed class OracleBulkService : IBulkService
    {
        private readonly OracleConnection _connection;

        public OracleBulkService(OracleConnection connection) => _connection = connection;

        public void InsertTable(DataTable table, string tableName, int timeoutSeconds)
        {
            using var bulk = new OracleBulkCopy(_connection) { DestinationTableName = tableName, BulkCopyTimeout = timeoutSeconds };
            bulk.WriteToServer(table);
        }
    }

    /// <summary> PostgreSQL's binary COPY; the table's columns are filled in the DataTable's column order. </summary>
    internal sealed class NpgsqlBulkService : IBulkService
    {
        private readonly NpgsqlConnection _connection;

        public NpgsqlBulkService(NpgsqlConnection connection) => _connection = connection;

        public void InsertTable(DataTable table, string tableName, int timeoutSeconds)
        {
            using var writer = _connection.BeginBinaryImport($"COPY {tableName} FROM STDIN (FORMAT BINARY)");
            writer.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
            foreach (DataRow row in table.Rows)
                writer.WriteRow(row.ItemArray.Select(v => v == DBNull.Value ? null : v).ToArray());
            writer.Complete();
        }
    }
}
