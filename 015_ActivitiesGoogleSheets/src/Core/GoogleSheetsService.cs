using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Google;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;
using Newtonsoft.Json.Linq;

namespace Activities.GoogleSheets.Core
{
    /// <summary>
    /// A session with one spreadsheet through the Google Sheets API v4, signed in with a credential
    /// file (a service account key). The API's address is https://sheets.googleapis.com/ unless the
    /// setting GOOGLE_SHEETS_BASE_URI (an environment variable) names another.
    /// </summary>
    public class GoogleSheetsService
    {
        private const string Scope = "https://www.googleapis.com/auth/spreadsheets";
        private readonly SheetsClient _client;
        private readonly string _spreadsheetId;

        public GoogleSheetsService(string credentialPath, string spreadsheetId)
        {
            _spreadsheetId = spreadsheetId;
            _client = new SheetsClient(new BaseClientService.Initializer
            {
                HttpClientInitializer = GoogleCredential.FromFile(credentialPath).CreateScoped(Scope),
                BaseUri = Environment.GetEnvironmentVariable("GOOGLE_SHEETS_BASE_URI"),
            });
        }

        public List<string> GetSheetNames() => Sheets().Select(s => (string)s["title"]).ToList();

        /// <summary> The cell's formula when isFormula is set (its value when it has none), else its value as shown. </summary>
        public string ReadCell(string sheetName, string cell, bool isFormula) =>
            Values(sheetName, cell, isFormula ? "FORMULA" : "FORMATTED_VALUE").FirstOrDefault()?.FirstOrDefault() ?? string.Empty;

        /// <summary> The values as shown; the API leaves out trailing empty cells, so short rows end in nulls. </summary>
        public DataTable ReadRange(string sheetName, string range, bool withHeaders)
        {
            var rows = Values(sheetName, range, "FORMATTED_VALUE");
            var headers = withHeaders && rows.Count > 0 ? rows[0] : new List<string>();
            var table = new DataTable();
            for (int i = 0; i < rows.Select(r => r.Count).DefaultIfEmpty().Max(); i++)
                table.Columns.Add(i < headers.Count ? headers[i] : string.Empty);
            foreach (var row in rows.Skip(withHeaders ? 1 : 0))
                table.Rows.Add(row.ToArray<object>());
            return table;
        }

        /// <summary> With isFormula the text is taken as typed in the sheet (so "=..." is a formula), else as is. </summary>
        public void WriteCell(string sheetName, string cell, string value, bool isFormula) =>
            Send(HttpMethod.Put, $"/values/{A1(sheetName, cell)}?valueInputOption={(isFormula ? "USER_ENTERED" : "RAW")}",
                new { values = new[] { new[] { value } } });

        /// <summary> Writes the table's values (after its column names with addHeaders) from startingCell on. </summary>
        public void WriteRange(string sheetName, string startingCell, DataTable dataTable, bool addHeaders)
        {
            var rows = new List<object[]>();
            if (addHeaders)
                rows.Add(dataTable.Columns.Cast<DataColumn>().Select(c => (object)c.ColumnName).ToArray());
            rows.AddRange(dataTable.Rows.Cast<DataRow>().Select(r => r.ItemArray.Select(v => v is DBNull ? string.Empty : v).ToArray()));
            if (rows.Count == 0 || rows[0].Length == 0)
                return;

            // The API writes only inside the range it is given, so the range is the table's size.
            var start = Regex.Match(startingCell.Trim(), @"^\$?([A-Za-z]+)\$?(\d+)$");
            if (!start.Success)
                throw new ArgumentException($"Unable to parse range: {startingCell}", nameof(startingCell));
            var end = ColumnName(ColumnNumber(start.Groups[1].Value) + rows[0].Length - 1) + (int.Parse(start.Groups[2].Value) + rows.Count - 1);
            Send(HttpMethod.Put, $"/values/{A1(sheetName, startingCell + ":" + end)}?valueInputOption=RAW", new { values = rows });
        }

        public void ClearRange(string sheetName, string range) => Send(HttpMethod.Post, $"/values/{A1(sheetName, range)}:clear", new { });

        public void SetBackgroundColorOfRange(string sheetName, string range, Color color)
        {
            var sheet = Sheets().FirstOrDefault(s => (string)s["title"] == sheetName)
                ?? throw new ArgumentException($"The spreadsheet has no sheet '{sheetName}'.", nameof(sheetName));
            var grid = GridRange(range);
            grid["sheetId"] = sheet["sheetId"] ?? 0;
            Send(HttpMethod.Post, ":batchUpdate", new
            {
                requests = new[]
                {
                    new
                    {
                        repeatCell = new
                        {
                            range = grid,
                            cell = new { userEnteredFormat = new { backgroundColor = new { red = color.R / 255f, green = color.G / 255f, blue = color.B / 255f } } },
                            fields = "userEnteredFormat.backgroundColor",
                        },
                    },
                },
            });
        }

        public void Stop() => _client.Dispose();

        private IEnumerable<JToken> Sheets() => Send(HttpMethod.Get, "?fields=sheets.properties")["sheets"]?.Select(s => s["properties"]) ?? Enumerable.Empty<JToken>();

        private List<List<string>> Values(string sheetName, string range, string render) =>
            (Send(HttpMethod.Get, $"/values/{A1(sheetName, range)}?valueRenderOption={render}")["values"] as JArray ?? new JArray())
                .Select(row => row.Select(v => (string)v).ToList()).ToList();

        /// <summary> Calls the spreadsheet's endpoint; an error answer becomes a GoogleApiException, as in Google's client libraries. </summary>
        private JObject Send(HttpMethod method, string path, object body = null)
        {
            using var request = new HttpRequestMessage(method, _client.BaseUri + "v4/spreadsheets/" + Uri.EscapeDataString(_spreadsheetId) + path);
            if (body != null)
                request.Content = new StringContent(_client.SerializeObject(body), Encoding.UTF8, "application/json");
            using var response = _client.HttpClient.SendAsync(request).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
                throw new GoogleApiException(_client.Name) { Error = _client.DeserializeError(response).GetAwaiter().GetResult(), HttpStatusCode = response.StatusCode };
            return JObject.Parse(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
        }

        /// <summary> 'Sheet name'!range, escaped for the URL; no range means the whole sheet. </summary>
        private static string A1(string sheetName, string range) =>
            Uri.EscapeDataString("'" + sheetName.Replace("'", "''") + "'" + (string.IsNullOrWhiteSpace(range) ? string.Empty : "!" + range.Trim()));

        /// <summary> "B2:D5", "B2", "A:C" or "2:5" as the API's zero-based, end-exclusive grid range. </summary>
        private static JObject GridRange(string range)
        {
            var grid = new JObject();
            var parts = (range ?? string.Empty).Split(':');
            foreach (var (part, prefix, offset) in new[] { (parts[0], "start", 0), (parts[^1], "end", 1) })
            {
                var match = Regex.Match(part.Trim(), @"^\$?([A-Za-z]*)\$?(\d*)$");
                if (!match.Success || parts.Length > 2)
                    throw new ArgumentException($"Unable to parse range: {range}", nameof(range));
                if (match.Groups[1].Length > 0)
                    grid[prefix + "ColumnIndex"] = ColumnNumber(match.Groups[1].Value) - 1 + offset;
                if (match.Groups[2].Length > 0)
                    grid[prefix + "RowIndex"] = int.Parse(match.Groups[2].Value) - 1 + offset;
            }
            return grid;
        }

        private static int ColumnNumber(string letters) => letters.ToUpperInvariant().Aggregate(0, (n, c) => n * 26 + c - 'A' + 1);

        private static string ColumnName(int number) => number <= 0 ? string.Empty : ColumnName((number - 1) / 26) + (char)('A' + (number - 1) % 26);

        private sealed class SheetsClient : BaseClientService
        {
            public SheetsClient(Initializer initializer) : base(initializer) { }

            public override string Name => "sheets";
            public override string BaseUri => BaseUriOverride ?? "https://sheets.googleapis.com/";
            public override string BasePath => string.Empty;
            public override IList<string> Features => Array.Empty<string>();
        }
    }
}
