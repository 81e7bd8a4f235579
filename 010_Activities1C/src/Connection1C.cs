using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;

namespace Activities._1C;

/// <summary>
/// A connection to a 1C:Enterprise infobase: through the platform's COM connector, or, when
/// visible, through the client application with its window. The platform's objects are late
/// bound.
/// </summary>
public sealed class Connection1C
{
    private readonly V83.Application _application;
    private dynamic _context;

    public Connection1C(string connectionString, bool visible)
    {
        if (visible)
        {
            _application = new V83.Application();
            if (!_application.Connect(connectionString))
                throw new COMException(connectionString);
            _application.Visible = true;
            _context = _application;
        }
        else
        {
            _context = new V83.COMConnector().Connect(connectionString);
        }
    }

    /// <summary>
    /// Adds the user and password to a 1C connection string (File="..." or Srvr="...";Ref="..."),
    /// doubling quotes inside the values.
    /// </summary>
    public static string CreateConnectionString(string connectionString, string login, string password)
    {
        var builder = new StringBuilder(connectionString?.Trim().TrimEnd(';'));
        if (!string.IsNullOrEmpty(login))
            builder.Append(";Usr=\"").Append(login.Replace("\"", "\"\"")).Append('"');
        if (!string.IsNullOrEmpty(password))
            builder.Append(";Pwd=\"").Append(password.Replace("\"", "\"\"")).Append('"');
        return builder.Append(';').ToString();
    }

    /// <summary> Runs 1C code on the infobase's side. </summary>
    public void ExecuteCode(string code) => _context.Execute(code);

    /// <summary>
    /// Runs a 1C query with its parameters (by name) and unloads the result into a table of
    /// values, one column per query field.
    /// </summary>
    public DataTable ExecuteQuery(string queryText, Dictionary<string, object> parameters)
    {
        dynamic query = _context.NewObject("Query");
        query.Text = queryText;
        foreach (var p in parameters ?? new Dictionary<string, object>())
            query.SetParameter(p.Key, p.Value);
        dynamic table = query.Execute().Unload();

        var result = new DataTable();
        int columns = table.Columns.Count();
        for (int c = 0; c < columns; c++)
            result.Columns.Add((string)table.Columns.Get(c).Name, typeof(object));
        int rows = table.Count();
        for (int r = 0; r < rows; r++)
        {
            dynamic row = table.Get(r);
            var values = new object[columns];
            for (int c = 0; c < columns; c++)
                values[c] = row.Get(c);
            result.Rows.Add(values);
        }

        return result;
    }

    public void CloseConnection()
    {
        _application?.Exit(false);
        if (_context != null && Marshal.IsComObject((object)_context))
            Marshal.ReleaseComObject((object)_context);
        _context = null;
    }
}
