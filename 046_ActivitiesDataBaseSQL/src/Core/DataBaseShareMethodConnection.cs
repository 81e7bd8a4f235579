using System;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.Net;
using System.Security;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace Activities.DataBaseSQL.Core
{
    /// <summary>
    /// An open connection that the database steps share, made from a connection string and an
    /// ADO.NET provider invariant name (System.Data.SqlClient, Oracle.ManagedDataAccess.Client,
    /// System.Data.OracleClient, Npgsql, System.Data.Odbc).
    /// </summary>
    public sealed class DataBaseShareMethodConnection
    {
        static DataBaseShareMethodConnection()
        {
            DbProviderFactories.RegisterFactory("System.Data.SqlClient", SqlClientFactory.Instance);
            DbProviderFactories.RegisterFactory("Oracle.ManagedDataAccess.Client", OracleClientFactory.Instance);
            // The .NET Framework's System.Data.OracleClient does not exist on .NET; the managed
            // Oracle client takes its connection strings.
            DbProviderFactories.RegisterFactory("System.Data.OracleClient", OracleClientFactory.Instance);
            DbProviderFactories.RegisterFactory("Npgsql", NpgsqlFactory.Instance);
            DbProviderFactories.RegisterFactory("System.Data.Odbc", OdbcFactory.Instance);
        }

        public DataBaseShareMethodConnection(string connectionString, string provider)
        {
            Connection = DbProviderFactories.GetFactory(provider).CreateConnection();
            Connection.ConnectionString = connectionString;
            try
            {
                Connection.Open();
            }
            catch
            {
                Connection.Dispose();
                throw;
            }
        }

        public DataBaseShareMethodConnection(SecureString connectionString, string provider)
            : this(new NetworkCredential(string.Empty, connectionString).Password, provider)
        {
        }

        public DbConnection Connection { get; }

        /// <summary> Opens the connection again if it has been closed. </summary>
        public void OpenConnection()
        {
            if (Connection.State != System.Data.ConnectionState.Open)
                Connection.Open();
        }

        public void DisposeConnection() => Connection.Dispose();

        /// <summary> The provider's bulk copy, or null when it has none (ODBC). </summary>
        public IBulkService GetBulkService()
        {
            switch (Connection)
            {
                case SqlConnection sql:
                    return new SqlBulkService(sql);
                case OracleConnection oracle:
                    return new OracleBulkService(oracle);
                case NpgsqlConnection npgsql:
                    return new NpgsqlBulkService(npgsql);
                default:
                    return null;
            }
        }
    }
}
