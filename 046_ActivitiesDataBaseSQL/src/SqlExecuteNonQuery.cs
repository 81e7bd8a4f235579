/*
 * Runs a SQL statement that returns no rows and stores the count the provider reports in
 * AffectedRecords. Execute first settles the connection by option. It then creates a command,
 * binds parameters in the form the concrete connection type expects, executes the command and
 * clears the parameters. A connection built from a string under option 1 is disposed at the end,
 * while a supplied connection object is not disposed here.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Odbc;
using System.Data.SqlClient;
using System;
using System.Linq;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Npgsql;
using Oracle.ManagedDataAccess.Client;
using Activities.DataBaseSQL.Core;
using Activities.DataBaseSQL.Properties;

namespace Activities.DataBaseSQL
{
    [LocalizableScreenName(nameof(Resources.SqlExecuteNonQuery_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.SqlExecuteNonQuery_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.SqlExecuteNonQuery_Description), typeof(Resources))]
    [PathIndex(190, 30)]
    [PlatformCompatibilityAttribute(PlatformCompatibilityTypes.Full, PlatformCompatibilityTypes.FullParallel)]
    internal sealed class SqlExecuteNonQuery : SqlExecuteBase
    {
        [LocalizableScreenName(nameof(Resources.SqlExecuteNonQuery_AffectedRecords_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.SqlExecuteNonQuery_AffectedRecords_Description), typeof(Resources))]
        [IsOut(true, false)]
        public int AffectedRecords { get; set; }

        public override void Execute(int? optionID)
        {
            // A null option ID matches neither case, so InSqlConnection is used as it stands,
            // without the OpenConnection call.
            switch (optionID)
            {
                case 0:
                    {
                        if (InSqlConnection == null)
                            throw new InvalidOperationException();
                        InSqlConnection.OpenConnection();
                        break;
                    }
                case 1:
                    InSqlConnection = new DataBaseShareMethodConnection(DataBaseConnectionString, ProviderName);
                    break;
            }

            var cmd = InSqlConnection.Connection.CreateCommand();
            cmd.CommandText = SqlQuery;
            cmd.CommandTimeout = Timeout;
            if (Params != null)
            {
                // Oracle, ODBC and Npgsql parameters take the key as given, with null turned into
                // an empty name. The SqlClient default prefixes @, so key id becomes @id.
                switch (InSqlConnection.Connection)
                {
                    case OracleConnection _:
                        cmd.Parameters.AddRange(Params.ExecutedValues.Select(p => new OracleParameter(p.Key ?? "", p.Value)).ToArray());
                        break;
                    case OdbcConnection _:
                        cmd.Parameters.AddRange(Params.ExecutedValues.Select(p => new OdbcParameter(p.Key ?? "", p.Value)).ToArray());
                        break;
                    case NpgsqlConnection _:
                        cmd.Parameters.AddRange(Params.ExecutedValues.Select(p => new NpgsqlParameter(p.Key ?? "", p.Value)).ToArray());
                        break;
                    default:
                        cmd.Parameters.AddRange(Params.ExecutedValues.Select(p => new SqlParameter("@" + p.Key, p.Value)).ToArray());
                        break;
                }
            }

            AffectedRecords = cmd.ExecuteNonQuery();
            cmd.Parameters.Clear();
            // Only the connection created under option 1 is disposed; under option 0 the caller's
            // shared object is left as it is for later activities.
            if (optionID == 1)
                InSqlConnection.Connection.Dispose();
        }
    }
}
