using System.Data;
using Activities.DataBaseSQL;
using Activities.DataBaseSQL.Core;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Base;

namespace DatabaseActivities.Tests;

/// <summary>
/// A script that creates a table (in a new schema when one is given), saves a DataTable into it,
/// queries it back with a parameter and logs the names, run through the robot against a real server.
/// </summary>
internal static class RoundTrip
{
    public static Task<RobotRun> RunAsync(string provider, string connectionString, int saveOption, string query, string schema = "") =>
        RobotRun.RunAsync(new ScriptBuilder()
            .WithScriptVariables("db", typeof(DataBaseShareMethodConnection))
            .WithScriptVariables("rows", typeof(DataTable))
            .WithScriptVariables("result", typeof(DataTable))
            .WithStep<CreateConnection>().WithOption(0)
                .WithPropertyValue(nameof(CreateConnection.DataBaseConnectionString), connectionString)
                .WithPropertyValue(nameof(CreateConnection.DataBaseProvider), provider)
                .WithPropertyExpression(nameof(CreateConnection.OutSqlConnection), "db")
            .WithStep<SqlExecuteNonQuery>().WithOption(0)
                .WithPropertyExpression(nameof(SqlExecuteNonQuery.InSqlConnection), "db")
                .WithPropertyValue(nameof(SqlExecuteNonQuery.SqlQuery), schema == ""
                    ? "CREATE TABLE items (id int, name varchar(20))" : $"CREATE SCHEMA {schema}; CREATE TABLE {schema}.items (id int, name varchar(20))")
            .WithStep<ExecuteCSCode>()
                .WithPropertyValue(nameof(ExecuteCSCode.CSCode), """
                    rows = new DataTable();
                    rows.Columns.Add("id", typeof(int));
                    rows.Columns.Add("name", typeof(string));
                    rows.Rows.Add(1, "Smith");
                    rows.Rows.Add(2, "O'Neil");
                    rows.Rows.Add(3, "Lee");
                    """)
            .WithStep<SaveTableToDatabase>().WithOption(saveOption)
                .WithPropertyExpression(nameof(SaveTableToDatabase.Connection), "db")
                .WithPropertyValue(nameof(SaveTableToDatabase.DataBaseSchemaName), schema)
                .WithPropertyValue(nameof(SaveTableToDatabase.DataBaseTableName), "items")
                .WithPropertyExpression(nameof(SaveTableToDatabase.DataTable), "rows")
                .WithPropertyValue(nameof(SaveTableToDatabase.OneChunkMaxRowsCount), 2)
            .WithStep<SqlExecuteQuery>().WithOption(0)
                .WithPropertyExpression(nameof(SqlExecuteQuery.InSqlConnection), "db")
                .WithPropertyValue(nameof(SqlExecuteQuery.SqlQuery), query)
                .WithPropertyValue(nameof(SqlExecuteQuery.Params), new ExpressionArguments { new ArgumentItem { ArgumentName = "min", Expression = "1" } })
                .WithPropertyExpression(nameof(SqlExecuteQuery.Result), "result")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "string.Join(\",\", result.Rows.Cast<DataRow>().Select(r => r[\"name\"]))")
            .WithStep<RemoveConnection>().WithPropertyExpression(nameof(RemoveConnection.InSqlConnection), "db")
            .Build());
}

public sealed class PostgresTests : IClassFixture<PostgresServer>
{
    private readonly PostgresServer _server;

    public PostgresTests(PostgresServer server) => _server = server;

    [Fact]
    public async Task SavesByBulkCopyAndQueriesBackWithParameter()
    {
        var run = await RoundTrip.RunAsync("Npgsql", _server.ConnectionString("secret"), 1, "SELECT name FROM items WHERE id > @min ORDER BY id");

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "O'Neil,Lee" }, run.Log);
    }

    [Fact]
    public async Task BulkCopyGoesIntoTheTableOfTheGivenSchema()
    {
        var run = await RoundTrip.RunAsync("Npgsql", _server.ConnectionString("secret"), 1, "SELECT name FROM sales.items WHERE id > @min ORDER BY id", "sales");

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "O'Neil,Lee" }, run.Log);
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        var run = await RobotRun.RunAsync(new ScriptBuilder()
            .WithStep<CreateConnection>().WithOption(0)
                .WithPropertyValue(nameof(CreateConnection.DataBaseConnectionString), _server.ConnectionString("wrong"))
                .WithPropertyValue(nameof(CreateConnection.DataBaseProvider), "Npgsql")
            .Build());

        Assert.StartsWith("28P01: password authentication failed for user \"robot\"", Assert.Single(run.Errors));
    }
}

public sealed class MariaDbTests : IClassFixture<MariaDbServer>
{
    private readonly MariaDbServer _server;

    public MariaDbTests(MariaDbServer server) => _server = server;

    [Fact]
    public async Task SavesInChunksThroughOdbcAndQueriesBackWithParameter()
    {
        var run = await RoundTrip.RunAsync("System.Data.Odbc", _server.ConnectionString, 0, "SELECT name FROM items WHERE id > ? ORDER BY id");

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "O'Neil,Lee" }, run.Log);
    }
    [Fact]
    public async Task SavesDatesInChunksInAFormTheServerTakes()
    {
        var run = await RobotRun.RunAsync(new ScriptBuilder()
            .WithScriptVariables("db", typeof(DataBaseShareMethodConnection))
            .WithScriptVariables("rows", typeof(DataTable))
            .WithScriptVariables("result", typeof(DataTable))
            .WithStep<CreateConnection>().WithOption(0)
                .WithPropertyValue(nameof(CreateConnection.DataBaseConnectionString), _server.ConnectionString)
                .WithPropertyValue(nameof(CreateConnection.DataBaseProvider), "System.Data.Odbc")
                .WithPropertyExpression(nameof(CreateConnection.OutSqlConnection), "db")
            .WithStep<SqlExecuteNonQuery>().WithOption(0)
                .WithPropertyExpression(nameof(SqlExecuteNonQuery.InSqlConnection), "db")
                .WithPropertyValue(nameof(SqlExecuteNonQuery.SqlQuery), "CREATE TABLE stamps (at datetime)")
            .WithStep<ExecuteCSCode>()
                .WithPropertyValue(nameof(ExecuteCSCode.CSCode), """
                    rows = new DataTable();
                    rows.Columns.Add("at", typeof(DateTime));
                    rows.Rows.Add(new DateTime(2025, 2, 1, 13, 45, 0));
                    """)
            .WithStep<SaveTableToDatabase>().WithOption(0)
                .WithPropertyExpression(nameof(SaveTableToDatabase.Connection), "db")
                .WithPropertyValue(nameof(SaveTableToDatabase.DataBaseSchemaName), "")
                .WithPropertyValue(nameof(SaveTableToDatabase.DataBaseTableName), "stamps")
                .WithPropertyExpression(nameof(SaveTableToDatabase.DataTable), "rows")
            .WithStep<SqlExecuteQuery>().WithOption(0)
                .WithPropertyExpression(nameof(SqlExecuteQuery.InSqlConnection), "db")
                .WithPropertyValue(nameof(SqlExecuteQuery.SqlQuery), "SELECT DATE_FORMAT(at, '%Y-%m-%d %H:%i') AS at FROM stamps")
                .WithPropertyExpression(nameof(SqlExecuteQuery.Result), "result")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "string.Join(\",\", result.Rows.Cast<DataRow>().Select(r => r[\"at\"]))")
            .WithStep<RemoveConnection>().WithPropertyExpression(nameof(RemoveConnection.InSqlConnection), "db")
            .Build());

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "2025-02-01 13:45" }, run.Log);
    }
}
