// Stand-in for the EVVIVIO Master orchestrator (not rebuilt). It issues JWTs for the users it holds,
// serves the runnerHub SignalR hub and the REST calls of 041's IMasterApi/QueueApi (version, projects, templates,
// dependency packages (Studio's dependency manager), tasks, data and credentials, queues, IDP) and the attachmentFileHub hub from in-memory data that the calls change. It never lends a licence.
// Agent hosts sign in by machine id (/token) to the hostHub hub; /api/Agents/{id}/start|stop sends them commands.
// Agents sign in by agent id (/token) to the agentHub hub; /api/Agents/{id}/request/{kind}|stopRobot sends them jobs and stops.
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.SignalR;
using Microsoft.IdentityModel.Tokens;

namespace MasterStandIn;

public static class StandInServer
{
    public const string Version = "1.40.0";

    public static Task Main(string[] args) => Build(args).RunAsync();

    /// <summary>
    /// Settings: --urls (default http://127.0.0.1:5080), --User and --Password (default admin/admin),
    /// --MachineId (default machine-1) and --AgentLogin (the account of agent-1, default robot).
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.WebHost.UseUrls(builder.Configuration["urls"] ?? "http://127.0.0.1:5080");
        var store = new Store(builder.Configuration["User"] ?? "admin", builder.Configuration["Password"] ?? "admin");
        var key = new SymmetricSecurityKey(System.Security.Cryptography.RandomNumberGenerator.GetBytes(32));
        store.Machines.Add(builder.Configuration["MachineId"] ?? "machine-1");
        store.Agents["agent-1"] = new AgentEntry("agent-1", builder.Configuration["AgentLogin"] ?? "robot", "robot");
        store.Agents["agent-2"] = new AgentEntry("agent-2", "rdp-robot", "robot");
        builder.Services.AddSingleton(store);
        builder.Services.AddSingleton<HostState>();
        builder.Services.AddSingleton<AgentState>();
        builder.Services.AddSignalR();
        builder.Services.AddAuthorization();
        builder.Services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme).AddJwtBearer(o =>
        {
            o.TokenValidationParameters = new TokenValidationParameters
            {
                ValidateIssuer = false, ValidateAudience = false, IssuerSigningKey = key
            };
            // Hub clients send the token in the query string.
            o.Events = new JwtBearerEvents
            {
                OnMessageReceived = c =>
                {
                    var t = c.Request.Query["access_token"];
                    if (!string.IsNullOrEmpty(t) && (c.HttpContext.Request.Path.StartsWithSegments("/runnerHub") || c.HttpContext.Request.Path.StartsWithSegments("/hostHub")
                        || c.HttpContext.Request.Path.StartsWithSegments("/attachmentFileHub") || c.HttpContext.Request.Path.StartsWithSegments("/agentHub")))
                        c.Token = t;
                    return Task.CompletedTask;
                }
            };
        });

        var app = builder.Build();
        app.UseAuthentication();
        app.UseAuthorization();

        string Issue(string user) => new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
            claims: new[] { new Claim(ClaimTypes.Name, user) }, notBefore: DateTime.UtcNow,
            expires: DateTime.UtcNow.AddHours(1), signingCredentials: new SigningCredentials(key, SecurityAlgorithms.HmacSha256)));

        app.MapPost("/api/token", (JsonElement body) =>
        {
            var login = Str(body, "username");
            return store.CheckUser(login, Str(body, "password"))
                ? Results.Json(new Dictionary<string, string> { ["access_token"] = Issue(login!) })
                : Results.Text("Invalid login or password.", statusCode: 401);
        });
        app.MapPost("/api/tokenByBodyData", (JsonElement body) => store.CheckUser(Str(body, "Login"), Str(body, "Password"))
            ? Results.Json(new Dictionary<string, string> { ["access_token"] = Issue(Str(body, "Login")!) })
            : Results.Text("Invalid login or password.", statusCode: 401));
        app.MapPost("/token", (JsonElement body) => Str(body, "MachineId") is { } machine && (store.Machines.Contains(machine) || store.Agents.ContainsKey(machine))
            ? Results.Json(new Dictionary<string, string> { ["access_token"] = Issue(machine) })
            : Results.Text("Unknown machine.", statusCode: 401));
        app.MapGet("/api/version", () => Results.Text(Version));
        app.MapHub<HostHub>("/hostHub").RequireAuthorization();
        app.MapHub<RunnerHub>("/runnerHub").RequireAuthorization();
        app.MapHub<AttachmentFileHub>("/attachmentFileHub").RequireAuthorization();
        app.MapHub<AgentHub>("/agentHub").RequireAuthorization();

        var api = app.MapGroup("/api").RequireAuthorization();
        api.MapGet("/Projects", () => Results.Json(new { projects = store.Projects.Values }));
        api.MapGet("/Projects/{id:int}", (int id) => store.Projects.TryGetValue(id, out var p) ? Results.Json(p) : Results.NotFound());
        api.MapGet("/Projects/{id:int}/download", (int id, string version) =>
            store.Projects.TryGetValue(id, out var p) && p.ProjectVersions.FirstOrDefault(v => v.Version == version) is { } v
                ? Results.Json(new { name = p.Name, compressedContent = v.Content })
                : Results.Text("Project version not found.", statusCode: 404));

        // Project uploads (041's ProjectApi): the archive comes as the form file "file", the rest in the query.
        api.MapPost("/Projects", async (string entryPoint, string name, string? description, string version, HttpRequest request) =>
            Results.Json(new { id = store.AddProject(name, version, await ReadFile(request)) }));
        api.MapPost("/Projects/{id:int}/versions", async (int id, string entryPoint, string version, string? description, bool? isActual, HttpRequest request) =>
            store.AddProjectVersion(id, version, isActual ?? true, await ReadFile(request)));

        // Script and project templates: listed by type, downloaded as {Key: name, Value: zip} (060's TemplateFileInfo),
        // uploaded like projects (041's ProjectApi) with the archive's name as the form file's name.
        api.MapGet("/Templates", (string templateType) =>
            Results.Json(store.Templates.Values.Where(t => string.Equals(t.Type, templateType, StringComparison.OrdinalIgnoreCase))));
        api.MapGet("/Templates/{id:int}/download", (int id, string version) =>
            store.Templates.TryGetValue(id, out var t) && t.TemplateVersions.FirstOrDefault(v => v.Version == version) is { } v
                ? Results.Json(new { Key = t.Name, Value = v.Content })
                : Results.Text("Template version not found.", statusCode: 404));
        api.MapPost("/Templates", async (string name, string templateType, string? description, string version, HttpRequest request) =>
        {
            var file = await ReadFormFile(request);
            return Results.Json(new { id = store.AddTemplate(name, templateType, description, version, file.FileName, file.Content) });
        });
        api.MapPost("/Templates/{id:int}/versions", async (int id, string version, string? description, bool? isActual, HttpRequest request) =>
        {
            var file = await ReadFormFile(request);
            return store.AddTemplateVersion(id, version, description, isActual ?? true, file.FileName, file.Content);
        });

        // The dependency storage: its packages with their versions, and one version's .nupkg.
        api.MapGet("/Dependencies", () => Results.Json(store.Dependencies.Values.GroupBy(d => d.Name).Select(g => new
        {
            name = g.Key, description = g.Last().Description, author = g.Last().Author, company = g.Last().Company,
            versions = g.Select(d => d.Version).Order()
        })));
        api.MapGet("/Dependencies/Download/{name}/{version}", (string name, string version) =>
            store.Dependencies.TryGetValue((name, version), out var d)
                ? Results.File(d.Content, "application/octet-stream", $"{name}.{version}.nupkg")
                : Results.Text("Dependency not found.", statusCode: 404));

        api.MapPost("/Agents/{id}/start", (string id, IHubContext<HostHub> hosts) => SendToHosts(store, hosts, "StartAgent", id));
        api.MapPost("/Agents/{id}/stop", (string id, IHubContext<HostHub> hosts) => SendToHosts(store, hosts, "StopAgent", id));
        api.MapPost("/Hosts/heartbeat", (IHubContext<HostHub> hosts) => hosts.Clients.All.SendAsync("HeartBeat"));

        // Master's part towards a connected agent: a request of a kind (1 = run the robot in the body, 2 = a competitive
        // licence, 3 = can it take a queued task), answered with the agent's reply, and a stop of its robot.
        api.MapPost("/Agents/{id}/request/{kind:int}", async (string id, int kind, HttpRequest request, AgentState agents, IHubContext<AgentHub> hub) =>
        {
            if (!agents.Connections.TryGetValue(id, out var connection))
                return Results.Text("Agent not connected.", statusCode: 404);
            var data = await new StreamReader(request.Body).ReadToEndAsync();
            return Results.Text(await hub.Clients.Client(connection).InvokeAsync<string>("Request", kind, data, request.HttpContext.RequestAborted));
        });
        api.MapPost("/Agents/{id}/stopRobot", async (string id, AgentState agents, IHubContext<AgentHub> hub) =>
        {
            if (!agents.Connections.TryGetValue(id, out var connection))
                return Results.Text("Agent not connected.", statusCode: 404);
            await hub.Clients.Client(connection).SendAsync("StopRobot");
            return Results.Ok();
        });

        api.MapGet("/Tasks", () => Results.Json(store.Tasks.Values.Select(t => new { t.Id, t.Name, t.Description, t.GroupNames, t.TaskQueueId, t.TaskQueueItemId })));
        api.MapPost("/Tasks/{id:int}/start", (int id) => store.StartTask(id));
        api.MapPost("/Tasks/{id:int}/stop", (int id) => store.StopTask(id));
        api.MapGet("/TaskQueues/items/status", (int[] taskQueueItemIds) =>
            Results.Json(taskQueueItemIds.Where(store.TaskQueueItems.ContainsKey).Select(i => store.TaskQueueItems[i])));

        api.MapGet("/Data/{id:int}", (int id) => Value(store.Data.Values.FirstOrDefault(d => d.Id == id && !d.IsCredential)));
        api.MapGet("/Data/byKey/{key}", (string key) => Value(store.Data.GetValueOrDefault(key) is { IsCredential: false } d ? d : null));
        api.MapGet("/Credentials/{id:int}", (int id) => Value(store.Data.Values.FirstOrDefault(d => d.Id == id && d.IsCredential)));
        api.MapGet("/Credentials/byKey/{key}", (string key) => Value(store.Data.GetValueOrDefault(key) is { IsCredential: true } d ? d : null));
        api.MapPut("/Data/{id:int}", (int id, string value) => Set(store.Data.Values.FirstOrDefault(d => d.Id == id && !d.IsCredential), value));
        api.MapPut("/Data/byKey/{key}", (string key, string value) => Set(store.Data.GetValueOrDefault(key) is { IsCredential: false } d ? d : null, value));

        api.MapPost("/Data/{id:int}", (int id, string value, string? type) => store.UpdateOrCreate(null, id, value, type));
        api.MapPost("/Data/byKey/{key}", (string key, string value, string? type) => store.UpdateOrCreate(key, null, value, type));

        api.MapPost("/Queues/PushElementExt", (JsonElement body) => Results.Json(store.Push(body)));
        api.MapGet("/Queues/GetElementExt", (string queueName) => store.Take(queueName) is { } item ? Results.Json(item) : Results.NoContent());
        api.MapPost("/Queues/ConfirmQueueItemProcessFinishExt", (JsonElement body) => store.Confirm(body));
        api.MapPost("/Queues/SetComment", (string itemId, string comment) => store.Change(itemId, i => i.Comment = comment));
        api.MapPost("/Queues/CancelQueueItem", (string id, string? comment) => store.Change(id, i => (i.Status, i.Comment) = (4, comment ?? i.Comment)));
        api.MapPost("/Queues/Postpone", (string itemId, DateTime postponeDate, int? priority) =>
            store.Change(itemId, i => (i.Status, i.PostponeDate, i.Priority) = (0, postponeDate.ToUniversalTime(), priority ?? i.Priority)));
        api.MapGet("/Queues/GetQueueItemStatus", (int id) =>
            store.QueueItems.TryGetValue(id, out var i) ? Results.Text(i.Status.ToString()) : Results.Text("Queue item not found.", statusCode: 404));
        // Drafts (054's PushElement with a form) wait outside the queue until moved to New; the filter
        // lists a queue's items as 054's GetElementsByFilter asks for them.
        api.MapPost("/Queues/PushDraft", (JsonElement body) => Results.Json(store.PushDraft(body)));
        api.MapPost("/Queues/ChangeElementStatusFromDraftToNew", (JsonElement body) => store.DraftToNew(body));
        api.MapGet("/Queues/GetQueueItemsByFilters", (HttpRequest request) => Results.Json(store.Filter(request.Query)));

        // IDP: a document sent to a process is read at once; its result and a template recognition
        // both describe the file received (name, size, SHA-256, and "name: value" text lines as fields).
        api.MapPost("/IDP/files/{processName}", async (string processName, HttpRequest request) =>
        {
            var id = Guid.NewGuid().ToString();
            store.IdpResults[id] = await Recognize("process", processName, request);
            return Results.Text(id);
        });
        api.MapGet("/IDP/result/{id}", (string id) =>
            store.IdpResults.TryGetValue(id, out var r) ? Results.Text(r, "application/json") : Results.Text("IDP item not found.", statusCode: 404));
        api.MapPost("/IDP/recognize/{templateName}", async (string templateName, HttpRequest request) =>
            Results.Text(await Recognize("template", templateName, request), "application/json"));
        return app;
    }

    private static async Task<byte[]> ReadFile(HttpRequest request) => (await ReadFormFile(request)).Content;

    private static async Task<(string FileName, byte[] Content)> ReadFormFile(HttpRequest request)
    {
        var file = (await request.ReadFormAsync()).Files["file"] ?? throw new BadHttpRequestException("No file sent.");
        using var buffer = new MemoryStream();
        await file.CopyToAsync(buffer);
        return (file.FileName, buffer.ToArray());
    }

    private static async Task<string> Recognize(string kind, string name, HttpRequest request)
    {
        var file = (await request.ReadFormAsync()).Files["file"] ?? throw new BadHttpRequestException("No file sent.");
        using var buffer = new MemoryStream();
        await file.CopyToAsync(buffer);
        var bytes = buffer.ToArray();
        var fields = Encoding.UTF8.GetString(bytes).Split('\n').Select(l => l.Split(':', 2)).Where(p => p.Length == 2)
            .GroupBy(p => p[0].Trim()).ToDictionary(g => g.Key, g => g.First()[1].Trim());
        return JsonSerializer.Serialize(new Dictionary<string, object>
        {
            [kind] = name, ["fileName"] = file.FileName, ["size"] = bytes.Length,
            ["sha256"] = Convert.ToHexString(System.Security.Cryptography.SHA256.HashData(bytes)), ["fields"] = fields
        });
    }

    private static string? Str(JsonElement e, string name) => Store.Get(e, name);

    private static async Task<IResult> SendToHosts(Store store, IHubContext<HostHub> hosts, string method, string agentId)
    {
        if (!store.Agents.ContainsKey(agentId))
            return Results.Text("Agent not found.", statusCode: 404);
        await hosts.Clients.All.SendAsync(method, agentId);
        return Results.Ok();
    }

    private static IResult Value(DataEntry? d) => d == null ? Results.Text("Data not found.", statusCode: 404) : Results.Text(d.Value);

    private static IResult Set(DataEntry? d, string value)
    {
        if (d == null) return Results.Text("Data not found.", statusCode: 404);
        lock (d) d.Value = value;
        return Results.Ok();
    }
}

/// <summary>The runner hub: it records the runner's machine info and refuses to lend licences.</summary>
public class RunnerHub(Store store) : Hub
{
    public void UpdateRunnerInfoExtAsync(JsonElement clientInfo) => store.RunnerInfo[Context.ConnectionId] = clientInfo;

    public string GetLicense() => throw new HubException("No competitive licence is available on this server.");

    public void UnlockLicense(string key) => throw new HubException("No licence with this key was lent.");
}
