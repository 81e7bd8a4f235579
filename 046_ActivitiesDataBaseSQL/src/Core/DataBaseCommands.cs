using System.Data.Common;
using System.Data.Odbc;
using Npgsql;
using Oracle.ManagedDataAccess.Client;

namespace Activities.DataBaseSQL.Core
{
    /// <summary> Managed Oracle client: parameters are bound by name (":name" in the query). </summary>
    public sealed class MDAOracleCommand : DataBaseCommand<OracleCommand>
    {
        public MDAOracleCommand(string query, OracleConnection connection)
            : base(new OracleCommand { Connection = connection, BindByName = true }, query)
        {
        }

        protected override DbParameter CreateParameter(string name, object value) => new OracleParameter(name, value);
    }

    /// <summary> ODBC: parameters are bound by position ("?" in the query), in the order given. </summary>
    public sealed class DataOdbcCommand : DataBaseCommand<OdbcCommand>
    {
        public DataOdbcCommand(string query, OdbcConnection connection)
            : base(connection.CreateCommand(), query)
        {
        }

        protected override DbParameter CreateParameter(string name, object value) => new OdbcParameter(name, value);
    }

    /// <summary> PostgreSQL: parameters are bound by name ("@name" in the query). </summary>
    public sealed class DataNpgsqlCommand : DataBaseCommand<NpgsqlCommand>
    {
        public DataNpgsqlCommand(string query, NpgsqlConnection connection)
            : base(connection.CreateCommand(), query)
        {
        }

        protected override DbParameter CreateParameter(string name, object value) => new NpgsqlParameter(name, value);
    }

    /// <summary> SQL Server and any other provider: keys are given without the "@" prefix, which is added here. </summary>
    public sealed class DefaultSqlCommand : DataBaseCommand<DbCommand>
    {
        public DefaultSqlCommand(string query, DbConnection connection)
            : base(connection.CreateCommand(), query)
        {
        }

        protected override DbParameter CreateParameter(string name, object value)
        {
            var parameter = Command.CreateParameter();
            parameter.ParameterName = "@" + name;
            parameter.Value = value;
            return parameter;
        }
    }
}
