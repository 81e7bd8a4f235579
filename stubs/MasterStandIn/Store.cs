// Stand-in for the Master orchestrator's database: users, projects, script and project templates, dependency packages, tasks, data and queue items
// held in memory.
using System.Collections.Concurrent;
using System.Text.Json;

namespace MasterStandIn;

public record ProjectVersion(int Id, string Version, int FileSize, bool IsActual, string Content);
public record Project(int Id, string Name, int ActiveVersionId, List<ProjectVersion> ProjectVersions);
public record TemplateVersion(int Id, string Version, int FileSize, bool IsActual, string FileName, string? Description, string Content);
/// <summary>A script or project template (Type: VALVINOR.Master.Templates.TemplateType's name).</summary>
public record Template(int Id, string Name, string Type, string? Description, int ActiveVersionId, List<TemplateVersion> TemplateVersions);
/// <summary>One version of a package in the dependency storage, with its .nupkg.</summary>
public record DependencyPackage(string Name, string Version, string? Description, string? Author, string? Company, byte[] Content);
public record TaskEntry(int Id, string Name, string Description, string[] GroupNames, int? TaskQueueId)
{
    public bool Running { get; set; }
    /// <summary>The queue item of the task's last start.</summary>
    public int? TaskQueueItemId { get; set; }
}
/// <summary>One start of a task (060's GetTaskQueueItemsStatusResponse); Status follows VALVINOR.Master.Enum.TaskQueueItemStatus (0 New, 5 Canceled).</summary>
public record TaskQueueItemEntry(int Id, int TaskId)
{
    public int Status { get; set; }
}
public class DataEntry(int id, string key, string value, bool isCredential)
{
    public int Id { get; } = id;
    public string Key { get; } = key;
    public string Value { get; set; } = value;
    public bool IsCredential { get; } = isCredential;
}
public class QueueEntry
{
    public int Id { get; set; }
    public string QueueName { get; set; } = "";
    public string? Data { get; set; }
    public string? InputData { get; set; }
    public string? OutputData { get; set; }
    public string? Reference { get; set; }
    public string? Comment { get; set; }
    public int Priority { get; set; }
    public DateTime? PostponeDate { get; set; }
    public int Status { get; set; }
    public string? ErrorComment { get; set; }
    public DateTime CreationTime { get; set; }
}

public class Store
{
    private readonly string _user;
    private readonly string _password;
    private int _nextItemId;
    private int _nextAttachmentId;
    private int _nextTaskQueueItemId;

    public Store(string user, string password)
    {
        _user = user;
        _password = password;
        var content = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("demo project"));
        Projects[1] = new Project(1, "Demo", 2, new()
        {
            new(1, "1.0.0", 12, false, content),
            new(2, "1.1.0", 12, true, content)
        });
        Tasks[1] = new TaskEntry(1, "Demo task", "Runs the demo project", new[] { "Default" }, null);
        Data["greeting"] = new DataEntry(1, "greeting", "hello", false);
        Data["mail"] = new DataEntry(2, "mail", "{\"login\":\"robot\",\"password\":\"secret\"}", true);
    }

    public ConcurrentDictionary<int, Project> Projects { get; } = new();

    public int AddProject(string name, string version, byte[] content)
    {
        lock (Projects)
        {
            var id = Projects.Keys.DefaultIfEmpty().Max() + 1;
            var versionId = NextProjectVersionId();
            Projects[id] = new Project(id, name, versionId, new() { new(versionId, version, content.Length, true, Convert.ToBase64String(content)) });
            return id;
        }
    }

    /// <summary>A new version of a project; an actual one becomes the project's active version.</summary>
    public IResult AddProjectVersion(int projectId, string version, bool isActual, byte[] content)
    {
        lock (Projects)
        {
            if (!Projects.TryGetValue(projectId, out var project))
                return Results.Text("Project not found.", statusCode: 404);
            if (project.ProjectVersions.Any(v => v.Version == version))
                return Results.Text("Project version already exists.", statusCode: 400);
            var versionId = NextProjectVersionId();
            project.ProjectVersions.Add(new(versionId, version, content.Length, isActual, Convert.ToBase64String(content)));
            if (isActual)
                Projects[projectId] = project with { ActiveVersionId = versionId };
            return Results.Ok();
        }
    }

    private int NextProjectVersionId() => Projects.Values.SelectMany(p => p.ProjectVersions).Select(v => v.Id).DefaultIfEmpty().Max() + 1;

    public ConcurrentDictionary<int, Template> Templates { get; } = new();

    public int AddTemplate(string name, string type, string? description, string version, string fileName, byte[] content)
    {
        lock (Templates)
        {
            var id = Templates.Keys.DefaultIfEmpty().Max() + 1;
            var versionId = NextTemplateVersionId();
            Templates[id] = new Template(id, name, type, description, versionId,
                new() { new(versionId, version, content.Length, true, fileName, description, Convert.ToBase64String(content)) });
            return id;
        }
    }

    /// <summary>A new version of a template; an actual one becomes the template's active version.</summary>
    public IResult AddTemplateVersion(int templateId, string version, string? description, bool isActual, string fileName, byte[] content)
    {
        lock (Templates)
        {
            if (!Templates.TryGetValue(templateId, out var template))
                return Results.Text("Template not found.", statusCode: 404);
            if (template.TemplateVersions.Any(v => v.Version == version))
                return Results.Text("Template version already exists.", statusCode: 400);
            var versionId = NextTemplateVersionId();
            template.TemplateVersions.Add(new(versionId, version, content.Length, isActual, fileName, description, Convert.ToBase64String(content)));
            if (isActual)
                Templates[templateId] = template with { ActiveVersionId = versionId };
            return Results.Ok();
        }
    }

    private int NextTemplateVersionId() => Templates.Values.SelectMany(t => t.TemplateVersions).Select(v => v.Id).DefaultIfEmpty().Max() + 1;

    /// <summary>The dependency storage (orchestrator packages), by name and version.</summary>
    public ConcurrentDictionary<(string Name, string Version), DependencyPackage> Dependencies { get; } = new();
    public ConcurrentDictionary<int, TaskEntry> Tasks { get; } = new();
    public ConcurrentDictionary<string, DataEntry> Data { get; } = new();
    public ConcurrentDictionary<int, QueueEntry> QueueItems { get; } = new();
    public ConcurrentDictionary<int, AttachmentEntry> Attachments { get; } = new();
    public ConcurrentDictionary<string, string> IdpResults { get; } = new();
    public ConcurrentDictionary<string, JsonElement> RunnerInfo { get; } = new();
    public HashSet<string> Machines { get; } = new();
    public ConcurrentDictionary<string, AgentEntry> Agents { get; } = new();

    public bool CheckUser(string? login, string? password) => login == _user && password == _password;

    public ConcurrentDictionary<int, TaskQueueItemEntry> TaskQueueItems { get; } = new();

    /// <summary>
    /// Status values follow VALVINOR.Master.Enum.StartTaskStatus (0 Success, 2 already in progress).
    /// A start puts a new item of the task in the task queue and answers with its id.
    /// </summary>
    public IResult StartTask(int id)
    {
        if (!Tasks.TryGetValue(id, out var t)) return Results.Text("Task not found.", statusCode: 404);
        lock (t)
        {
            if (t.Running) return Results.Json(new { status = 2, message = "Task is already in progress." });
            t.Running = true;
            var item = new TaskQueueItemEntry(Interlocked.Increment(ref _nextTaskQueueItemId), id);
            TaskQueueItems[item.Id] = item;
            t.TaskQueueItemId = item.Id;
            return Results.Json(new { status = 0, message = "Task started.", taskQueueItemId = t.TaskQueueItemId });
        }
    }

    /// <summary>A stop cancels the queue item of the task's last start.</summary>
    public IResult StopTask(int id)
    {
        if (!Tasks.TryGetValue(id, out var t)) return Results.Text("Task not found.", statusCode: 404);
        lock (t)
        {
            if (!t.Running) return Results.Text("Task is not running.");
            t.Running = false;
            TaskQueueItems[t.TaskQueueItemId!.Value].Status = 5;
        }
        return Results.Text("Task stopped.");
    }

    public QueueEntry Push(JsonElement body)
    {
        var item = new QueueEntry
        {
            Id = Interlocked.Increment(ref _nextItemId),
            QueueName = Get(body, "QueueName") ?? "",
            Data = Get(body, "Data"),
            InputData = Get(body, "InputData"),
            Reference = Get(body, "Reference"),
            Comment = Get(body, "Comment"),
            Priority = Prop(body, "Priority") is { ValueKind: JsonValueKind.Number } p ? p.GetInt32() : 0,
            PostponeDate = Prop(body, "PostponeDate") is { ValueKind: JsonValueKind.String } d ? d.GetDateTime().ToUniversalTime() : null,
            CreationTime = DateTime.UtcNow
        };
        QueueItems[item.Id] = item;
        return item;
    }

    /// <summary>Hands out the oldest new item of the queue, highest priority first, and marks it Processing.</summary>
    public QueueEntry? Take(string queueName)
    {
        lock (QueueItems)
        {
            var item = QueueItems.Values.Where(i => i.QueueName == queueName && i.Status == 0 && !(i.PostponeDate > DateTime.UtcNow))
                .OrderByDescending(i => i.Priority).ThenBy(i => i.Id).FirstOrDefault();
            if (item != null) item.Status = 1;
            return item;
        }
    }

    public IResult Confirm(JsonElement body)
    {
        if (Prop(body, "Id") is not { ValueKind: JsonValueKind.Number } id || !QueueItems.TryGetValue(id.GetInt32(), out var item))
            return Results.Text("Queue item not found.", statusCode: 404);
        if (item.Status != 1)
            return Results.Text("Queue item is not being processed.", statusCode: 400);
        var ok = Prop(body, "IsSuccess") is { ValueKind: JsonValueKind.True };
        item.Status = ok ? 2 : 3;
        item.ErrorComment = Get(body, "ErrorComment");
        item.OutputData = Get(body, "OutputData");
        return Results.Ok();
    }

    /// <summary>Changes a queue item under the queue lock (comment, cancel, postpone).</summary>
    public IResult Change(string itemId, Action<QueueEntry> change)
    {
        if (!int.TryParse(itemId, out var id) || !QueueItems.TryGetValue(id, out var item))
            return Results.Text("Queue item not found.", statusCode: 404);
        lock (QueueItems) change(item);
        return Results.Ok();
    }

    /// <summary>Status names as filters send them (VALVINOR.Master.Enum.QueueItemStatus, lower case), by number; Draft comes after them.</summary>
    public static readonly string[] StatusNames = { "new", "processing", "processed", "failed", "canceled", "timedout", "retried", "draft" };
    public const int Draft = 7;

    public QueueEntry PushDraft(JsonElement body)
    {
        var item = Push(body);
        item.Status = Draft;
        return item;
    }

    /// <summary>Moves a draft to New; the field values sent, if any, become its input data.</summary>
    public IResult DraftToNew(JsonElement body)
    {
        if (!int.TryParse(Get(body, "QueueItemId"), out var id) || !QueueItems.TryGetValue(id, out var item))
            return Results.Text("Queue item not found.", statusCode: 404);
        lock (QueueItems)
        {
            if (item.Status != Draft)
                return Results.Text("Queue item is not a draft.", statusCode: 400);
            item.Status = 0;
            if (Prop(body, "Data") is { ValueKind: JsonValueKind.Object } data)
                item.InputData = data.GetRawText();
        }
        return Results.Ok();
    }

    /// <summary>
    /// A queue's items, oldest first, matching the filters given (empty ones are left out): statuses
    /// (names, comma-separated), creation period (UTC), priority, reference (whole or its start),
    /// comment and error comment; then skipItems are skipped and at most maxItems returned.
    /// </summary>
    public List<QueueEntry> Filter(IQueryCollection query)
    {
        string? Q(string name) => query[name].FirstOrDefault() is { Length: > 0 } v ? v : null;
        DateTime? Date(string name) => Q(name) is { } v
            ? DateTime.Parse(v, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal)
            : null;
        var statuses = Q("statuses")?.Split(',').Select(s => Array.IndexOf(StatusNames, s.Trim().ToLowerInvariant())).ToList();
        var (from, to, priority, reference) = (Date("creationStartDate"), Date("creationEndDate"), Q("priority"), Q("reference"));
        var startsWith = Q("useReferenceStartsWith") is { } b && bool.Parse(b);
        lock (QueueItems)
            return QueueItems.Values.Where(i => i.QueueName == Q("queueName") && (statuses == null || statuses.Contains(i.Status))
                    && !(i.CreationTime < from) && !(i.CreationTime > to) && (priority == null || i.Priority == int.Parse(priority))
                    && (reference == null || (startsWith ? i.Reference?.StartsWith(reference) == true : i.Reference == reference))
                    && (Q("comment") is not { } comment || i.Comment == comment) && (Q("errorComment") is not { } error || i.ErrorComment == error))
                .OrderBy(i => i.Id).Skip(int.Parse(Q("skipItems") ?? "0")).Take(int.Parse(Q("maxItems") ?? "100")).ToList();
    }

    public AttachmentEntry AddAttachment(int itemId, string name, byte[] content)
    {
        var attachment = new AttachmentEntry(Interlocked.Increment(ref _nextAttachmentId), itemId, name, content);
        Attachments[attachment.Id] = attachment;
        return attachment;
    }

    /// <summary>
    /// Writes a value with its type (VALVINOR.Master.Data.DataType, by name or number): by key the
    /// entry is created when missing, by id only updated. AuthCredential and Credential2Step are credentials.
    /// </summary>
    public IResult UpdateOrCreate(string? key, int? id, string value, string? type)
    {
        var isCredential = type is "AuthCredential" or "Credential2Step" or "4" or "5";
        lock (Data)
        {
            var entry = key != null ? Data.GetValueOrDefault(key) : Data.Values.FirstOrDefault(d => d.Id == id);
            if (entry == null && key == null)
                return Results.Text("Data not found.", statusCode: 404);
            Data[entry?.Key ?? key!] = new DataEntry(entry?.Id ?? Data.Values.Max(d => d.Id) + 1, entry?.Key ?? key!, value, isCredential);
        }
        return Results.Ok();
    }

    /// <summary>Clients send both camelCase (Refit) and PascalCase (plain System.Text.Json) names.</summary>
    internal static JsonElement? Prop(JsonElement e, string name)
        => e.ValueKind == JsonValueKind.Object
            ? e.EnumerateObject().Where(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).Select(p => (JsonElement?)p.Value).FirstOrDefault()
            : null;

    internal static string? Get(JsonElement e, string name)
        => Prop(e, name) is { ValueKind: JsonValueKind.String } p ? p.GetString() : null;
}
