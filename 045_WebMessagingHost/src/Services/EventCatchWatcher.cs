using System.Text.Json.Nodes;

namespace WebMessagingHost.Services;

/// <summary>
/// Keeps the last event the extension reported between an instance's start and stop of event
/// capture; each check takes it once.
/// </summary>
internal sealed class EventCatchWatcher
{
    private readonly object _lock = new();
    private bool _started;
    private string? _message;

    /// <summary>
    /// Reads the request's "function": startEventCatcher, checkForEvent or stopEventCatcher.
    /// </summary>
    public static EventCatchFunction GetEventCatchFunction(string json)
    {
        return GetFunctionName(json) switch
        {
            "startEventCatcher" => EventCatchFunction.Start,
            "checkForEvent" => EventCatchFunction.Check,
            "stopEventCatcher" => EventCatchFunction.Stop,
            _ => EventCatchFunction.None,
        };
    }

    internal static string? GetFunctionName(string json)
    {
        try
        {
            return JsonNode.Parse(json)?["function"]?.GetValue<string>();
        }
        catch (Exception e) when (e is System.Text.Json.JsonException or InvalidOperationException)
        {
            return null;
        }
    }

    public void Start()
    {
        lock (_lock)
        {
            _started = true;
            _message = null;
        }
    }

    public void Reset()
    {
        lock (_lock)
        {
            _started = false;
            _message = null;
        }
    }

    /// <summary>
    /// Only a message carrying an event ("message.eventType") is kept, and only while capturing.
    /// </summary>
    public void HandleEventCatch(string message)
    {
        try
        {
            if (JsonNode.Parse(message)?["message"]?["eventType"] is null)
            {
                return;
            }
        }
        catch (Exception e) when (e is System.Text.Json.JsonException or InvalidOperationException)
        {
            return;
        }

        lock (_lock)
        {
            if (_started)
            {
                _message = message;
            }
        }
    }

    public bool TryTakeMessage(out string message)
    {
        lock (_lock)
        {
            message = _message!;
            _message = null;
            return message != null;
        }
    }
}
