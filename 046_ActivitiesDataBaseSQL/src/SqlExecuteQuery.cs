/*
 * Runs a SQL query and loads its rows into a new DataTable exposed as Result. It settles the
 * connection by option, as the non-query activity does. Execute then wraps the connection in an
 * IDataBaseCommand implementation chosen by its concrete type, so parameter binding and the
 * timeout setting are handled by that wrapper. Parameters are cleared after loading, and a
 * connection built from a string under option 1 is disposed at the end.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using Activities.DataBaseSQL.Core;
using Activities.DataBaseSQL.Properties;

namespace Activities.DataBaseSQL
{
    [LocalizableScreenName(nameof(Resources.SqlExecuteQuery_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SqlExecuteQuery_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SqlExecuteQuery_Description), typeof(Resources))]
    [Image(typeof(SqlExecuteQuery), "Activities.DataBaseSQL.Icons.database_read.png")]
    [PathIndex(190, 20)]
    [PlatformCompatibilityAttribute(PlatformCompatibilityTypes.Full, PlatformCompatibilityTypes.FullParallel)]
    internal sealed class SqlExecuteQuery : SqlExecuteBase
    {
        [LocalizableScreenName(nameof(Resources.SqlExecuteQuery_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteQuery_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public DataTable Result { get; set; }


        public override void Execute(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    if (InSqlConnection == null)
                        throw new InvalidOperationException();
                    InSqlConnection.OpenConnection();
                    break;

                case 1:
                    InSqlConnection = new DataBaseShareMethodConnection(DataBaseConnectionString, ProviderName);
                    break;
            }



            IDataBaseCommand cmd;
            // Type tests run in order; any connection that is not Oracle, ODBC or Npgsql falls
            // through to DefaultSqlCommand with the connection as it is.
            switch (InSqlConnection.Connection)
            {
                case OracleConnection _:
                    cmd = new MDAOracleCommand(SqlQuery, (OracleConnection)InSqlConnection.Connection);
                    break;
                case OdbcConnection _:
                    cmd = new DataOdbcCommand(SqlQuery, (OdbcConnection)InSqlConnection.Connection);
                    break;
                case NpgsqlConnection _:
                    cmd = new DataNpgsqlCommand(SqlQuery, (NpgsqlConnection)InSqlConnection.Connection);
                    break;
                default:
                    cmd = new DefaultSqlCommand(SqlQuery, InSqlConnection.Connection);
                    break;
            }

            if (Params != null)
            {
                cmd.AddParameters(Params);
            }

            cmd.SetCommandTimeout(Timeout);

            // Result is placed in a DataSet with EnforceConstraints off before loading, so
            // constraints from the reader's schema do not make Load throw on rows that break them,
            // such as duplicate keys.
            Result = new DataTable();
            DataSet dataSet = new DataSet();
            dataSet.EnforceConstraints = false;
            dataSet.Tables.Add(Result);
    
            // Load reads the whole reader into Result before the parameters are cleared or the
            // connection is disposed.
            Result.Load(cmd.ExecuteReader());
            
            cmd.ClearParameters();
            // As in the non-query activity, only the connection built under option 1 is disposed.
            if (optionID == 1)
                InSqlConnection.Connection.Dispose();
        }
    }
}
