// Stands in for the Google Sheets API v4 on 127.0.0.1: the endpoints GoogleSheetsService calls
// (spreadsheets.get, values.get/update/clear, batchUpdate with repeatCell background colours) and
// the OAuth token endpoint a service-account credential signs in at. The spreadsheets it holds
// are ClosedXML workbooks (sheet ids are their positions from 0), so formulas are calculated and
// colours kept as cell fills. Errors are answered in the API's JSON error form.
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System.Text.Json.Nodes;

namespace GoogleSheetsStandIn
{
    public sealed class SheetsStandIn : IAsyncDisposable
    {
        private WebApplication _app;
        private readonly HashSet<string> _tokens = new();

        /// <summary> The spreadsheets by id. </summary>
        public Dictionary<string, XLWorkbook> Spreadsheets { get; } = new();

        /// <summary> Where the API answers, such as "http://127.0.0.1:5123/"; the token endpoint is BaseUri + "token". </summary>
        public string BaseUri { get; private set; }

        public static async Task<SheetsStandIn> StartAsync()
        {
            var standIn = new SheetsStandIn();
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.UseUrls("http://127.0.0.1:0");
            builder.Logging.ClearProviders();
            standIn._app = builder.Build();
            standIn._app.Run(standIn.HandleAsync);
            await standIn._app.StartAsync();
            standIn.BaseUri = standIn._app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First() + "/";
            return standIn;
        }

        public async ValueTask DisposeAsync() => await _app.DisposeAsync();

        private async Task HandleAsync(HttpContext context)
        {
            var request = context.Request;
            if (request.Path == "/token")
            {
                // A token is issued for each signed assertion the credential sends; only issued tokens are accepted.
                var assertion = request.HasFormContentType ? (string)(await request.ReadFormAsync())["assertion"] : null;
                var token = string.IsNullOrEmpty(assertion) ? null : Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(assertion)));
                if (token != null) lock (_tokens) _tokens.Add(token);
                context.Response.StatusCode = token == null ? 400 : 200;
                await context.Response.WriteAsJsonAsync<object>(token == null ? new { error = "invalid_grant" } : new { access_token = token, token_type = "Bearer", expires_in = 3600 });
                return;
            }

            var call = Regex.Match(request.Path.Value, @"^/v4/spreadsheets/(?<id>[^/:]+)(?<batch>:batchUpdate)?(/values/(?<range>.+?)(?<clear>:clear)?)?$");
            try
            {
                var bearer = request.Headers.Authorization.ToString().Replace("Bearer ", "");
                lock (_tokens) if (!_tokens.Contains(bearer))
                    throw new ApiError(401, "Request is missing required authentication credential.", "UNAUTHENTICATED");
                if (!call.Success || !Spreadsheets.TryGetValue(call.Groups["id"].Value, out var workbook))
                    throw new ApiError(404, "Requested entity was not found.", "NOT_FOUND");
                var body = request.ContentLength > 0 ? JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync()) : null;
                object answer = (request.Method, call.Groups["range"].Success) switch
                {
                    ("GET", false) => new { sheets = workbook.Worksheets.Select(ws => new { properties = new { sheetId = ws.Position - 1, title = ws.Name, index = ws.Position - 1 } }) },
                    ("POST", false) when call.Groups["batch"].Success => BatchUpdate(workbook, body),
                    ("GET", true) => new { range = call.Groups["range"].Value, majorDimension = "ROWS", values = Read(Resolve(workbook, call.Groups["range"].Value), request.Query["valueRenderOption"] == "FORMULA") },
                    ("PUT", true) => Write(Resolve(workbook, call.Groups["range"].Value), body["values"].AsArray(), request.Query["valueInputOption"] == "USER_ENTERED"),
                    ("POST", true) when call.Groups["clear"].Success => Clear(Resolve(workbook, call.Groups["range"].Value)),
                    _ => throw new ApiError(404, "Requested entity was not found.", "NOT_FOUND"),
                };
                await context.Response.WriteAsJsonAsync(answer);
            }
            catch (ApiError error)
            {
                context.Response.StatusCode = error.Code;
                await context.Response.WriteAsJsonAsync(new { error = new { code = error.Code, message = error.Message, status = error.Status } });
            }
        }

        /// <summary> "'Sheet'!A1:B2", "Sheet!A1" or a sheet name alone (its cells from A1 to the last one used). </summary>
        private static IXLRange Resolve(XLWorkbook workbook, string a1)
        {
            var parts = Regex.Match(a1, @"^(?:'(?<quoted>(?:[^']|'')+)'|(?<plain>[^!']+))(?:!(?<cells>.+))?$");
            var name = parts.Groups["quoted"].Success ? parts.Groups["quoted"].Value.Replace("''", "'") : parts.Groups["plain"].Value;
            try
            {
                var sheet = workbook.Worksheet(name);
                return parts.Groups["cells"].Success ? sheet.Range(parts.Groups["cells"].Value)
                    : sheet.Range(sheet.FirstCell().Address, sheet.LastCellUsed()?.Address ?? sheet.FirstCell().Address);
            }
            catch (Exception ex) when (ex is ArgumentException or FormatException)
            {
                throw new ApiError(400, "Unable to parse range: " + a1);
            }
        }

        /// <summary> Rows as shown (or formulas), without trailing empty cells and rows, as the API answers. </summary>
        private static List<List<string>> Read(IXLRange range, bool formulas)
        {
            var rows = range.Rows().Select(row => row.Cells().Select(c => formulas && c.HasFormula ? "=" + c.FormulaA1 : c.GetFormattedString()).ToList()).ToList();
            rows.ForEach(row => row.RemoveRange(row.FindLastIndex(v => v.Length > 0) + 1, row.Count - row.FindLastIndex(v => v.Length > 0) - 1));
            return rows.Take(rows.FindLastIndex(row => row.Count > 0) + 1).ToList();
        }

        private static object Write(IXLRange range, JsonArray values, bool userEntered)
        {
            if (values.Count > range.RowCount() || values.Any(row => row!.AsArray().Count > range.ColumnCount()))
                throw new ApiError(400, $"Requested writing within range [{range.RangeAddress}], but tried writing more rows or columns.");
            for (int r = 0; r < values.Count; r++)
            {
                var row = values[r].AsArray();
                for (int c = 0; c < row.Count; c++)
                {
                    var cell = range.Cell(r + 1, c + 1);
                    var value = row[c]?.GetValueKind() == System.Text.Json.JsonValueKind.String ? row[c].GetValue<string>() : null;
                    if (value is null)
                        cell.Value = row[c] is null ? Blank.Value : (XLCellValue)row[c].GetValue<double>();
                    else if (userEntered && value.StartsWith('='))
                        cell.FormulaA1 = value[1..];
                    else if (userEntered && double.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out var number))
                        cell.Value = number;
                    else
                        cell.Value = value;
                }
            }
            return new { updatedRange = range.RangeAddress.ToString(), updatedRows = values.Count };
        }

        private static object Clear(IXLRange range)
        {
            range.Clear(XLClearOptions.Contents);
            return new { clearedRange = range.RangeAddress.ToString() };
        }

        /// <summary> repeatCell requests that set userEnteredFormat.backgroundColor. </summary>
        private static object BatchUpdate(XLWorkbook workbook, JsonNode body)
        {
            foreach (var request in body["requests"].AsArray())
            {
                var repeat = request["repeatCell"] ?? throw new ApiError(400, "Only repeatCell requests are served here.");
                var grid = repeat["range"];
                int Index(string name, int missing) => grid[name]?.GetValue<int>() ?? missing;
                var sheet = workbook.Worksheets.FirstOrDefault(ws => ws.Position - 1 == Index("sheetId", 0))
                    ?? throw new ApiError(400, $"No grid with id: {Index("sheetId", 0)}");
                var color = repeat["cell"]?["userEnteredFormat"]?["backgroundColor"];
                int Part(string name) => (int)Math.Round((color?[name]?.GetValue<double>() ?? 0) * 255);
                sheet.Range(Index("startRowIndex", 0) + 1, Index("startColumnIndex", 0) + 1,
                        Index("endRowIndex", XLHelper.MaxRowNumber), Index("endColumnIndex", XLHelper.MaxColumnNumber))
                    .Style.Fill.BackgroundColor = XLColor.FromArgb(Part("red"), Part("green"), Part("blue"));
            }
            return new { replies = new[] { new { } } };
        }

        private sealed class ApiError(int code, string message, string status = "INVALID_ARGUMENT") : Exception(message)
        {
            public int Code { get; } = code;
            public string Status { get; } = status;
        }
    }
}
