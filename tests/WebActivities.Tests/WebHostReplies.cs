using System.Text.Json;
using CodeContractor.JsonServices;
using ObsaNex.Helpers.Pipes.Services;

namespace WebActivities.Tests;

/// <summary>The web host, answering as the extension does: a reply for each request's function; keeps each request's function and tab header or address.</summary>
internal sealed class WebHostReplies : IWebHostMessageService
{
    public Func<string, string> Reply { get; set; } = _ => "{}";

    public List<string> Requests { get; } = new();

    public string DefaultSpinner => "";

    public Task<JsonObject> SendMessageAndWaitAsync(object message, CancellationToken cancellationToken = default) =>
        SendMessageAndWaitSourceAsync(message, cancellationToken).ContinueWith(reply => new JsonObject(reply.Result));

    public Task<string> SendMessageAndWaitSourceAsync(object message, CancellationToken cancellationToken = default)
    {
        using var request = JsonDocument.Parse((string)message);
        var root = request.RootElement;
        var function = root.GetProperty("function").GetString()!;
        var tab = root.TryGetProperty("tabHeader", out var header) ? header : root.TryGetProperty("tabUrl", out var url) ? url : default;
        Requests.Add($"{function} {(tab.ValueKind == JsonValueKind.String ? tab.GetString() : "")}".Trim());
        return Task.FromResult(Reply(function));
    }

    public Task ConnectToWebHostAsync() => Task.CompletedTask;

    public string GetInstanceId() => "test";

    public void ManualReset() { }

    public void SetErrorConnection() { }
}
