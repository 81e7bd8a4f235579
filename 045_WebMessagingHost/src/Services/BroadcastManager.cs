using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace WebMessagingHost.Services;

/// <summary>
/// A request sent to many sockets at once: the first socket that finds something answers the
/// instance, or the last one when none does; the other answers are swallowed.
/// </summary>
internal sealed class BroadcastManager
{
    private readonly ConcurrentDictionary<string, BroadcastAction> _actions = new();

    public static BroadcastFunctions GetBroadcastFunction(string json)
    {
        return EventCatchWatcher.GetFunctionName(json) switch
        {
            "element_highlight" => BroadcastFunctions.Highlight,
            "getTabIdByTabUrl" => BroadcastFunctions.AttachUrl,
            "getTabIdByTabHeader" => BroadcastFunctions.AttachTitle,
            "findElement" => BroadcastFunctions.FindElement,
            "findElements" => BroadcastFunctions.FindElements,
            "getActiveInfo" => BroadcastFunctions.GetActiveInfo,
            { } name when name.StartsWith("element_", StringComparison.Ordinal) => BroadcastFunctions.ElementFunction,
            _ => BroadcastFunctions.None,
        };
    }

    public void StartHandling(string instanceId, string[] socketIds, BroadcastFunctions broadcastFunction)
    {
        _actions[instanceId] = new BroadcastAction(instanceId, broadcastFunction, [.. socketIds]);
    }

    public void StopHandling(string instanceId) => _actions.TryRemove(instanceId, out _);

    /// <summary>
    /// True: the message is swallowed. False with an action: forward it to that instance. False
    /// with null: the socket is in no broadcast.
    /// </summary>
    public bool HandleBroadcastSocketMessage(string socketId, string message, out BroadcastAction? broadcastAction)
    {
        broadcastAction = null;
        var action = _actions.Values.FirstOrDefault(a => a.HasSocket(socketId));
        if (action == null)
        {
            return false;
        }

        lock (action.PendingSocketIds)
        {
            action.PendingSocketIds.Remove(socketId);
            if (!IsFound(message) && action.PendingSocketIds.Count > 0)
            {
                return true;
            }
        }

        _actions.TryRemove(action.InstanceId, out _);
        broadcastAction = action;
        return false;
    }

    /// <summary>
    /// An answer finds nothing when it holds an "error", or its "message" is missing, null, false,
    /// empty or a negative number (e.g. no tab id).
    /// </summary>
    private static bool IsFound(string message)
    {
        try
        {
            var json = JsonNode.Parse(message);
            if (json is not JsonObject obj || obj.ContainsKey("error") || obj["message"] is not JsonNode value)
            {
                return false;
            }

            return value switch
            {
                JsonValue v when v.TryGetValue<bool>(out var b) => b,
                JsonValue v when v.TryGetValue<double>(out var d) => d >= 0,
                JsonValue v when v.TryGetValue<string>(out var s) => s.Length > 0,
                JsonArray a => a.Count > 0,
                _ => true,
            };
        }
        catch (System.Text.Json.JsonException)
        {
            return false;
        }
    }

    internal sealed class BroadcastAction
    {
        public BroadcastAction(string instanceId, BroadcastFunctions broadcastFunctions, HashSet<string> pendingSocketIds)
        {
            InstanceId = instanceId;
            BroadcastFunctions = broadcastFunctions;
            PendingSocketIds = pendingSocketIds;
        }

        public string InstanceId { get; }

        public BroadcastFunctions BroadcastFunctions { get; }

        public HashSet<string> PendingSocketIds { get; }

        public bool HasSocket(string socketId)
        {
            lock (PendingSocketIds)
            {
                return PendingSocketIds.Contains(socketId);
            }
        }
    }
}
