using System.Collections.Concurrent;
using System.Net.WebSockets;

namespace WebMessagingHost;

/// <inheritdoc cref="IConnectionManager" />
public sealed class ConnectionManager : IConnectionManager
{
    private readonly ConcurrentDictionary<string, Connection> _connections = new();
    private readonly ConcurrentDictionary<string, HashSet<string>> _broadcasts = new();

    public ICollection<string> GetAllConnectionIds() => _connections.Keys.ToList();

    public void AddConnection(Connection connection) => _connections[connection.Id] = connection;

    public void RemoveConnection(string id) => _connections.TryRemove(id, out _);

    public Connection? GetConnection(string id) => _connections.TryGetValue(id, out var connection) ? connection : null;

    public void ClearConnections() => _connections.Clear();

    public void SetBindConnection(string connectionId)
    {
        if (_connections.TryGetValue(connectionId, out var connection))
        {
            connection.Mode = ConnectionMode.Direct;
        }
    }

    public List<string> GetFreeConnection()
    {
        return _connections.Values
            .Where(c => c.Mode == ConnectionMode.Free && c.Socket.State == WebSocketState.Open)
            .Select(c => c.Id)
            .ToList();
    }

    public void AddBroadcastInstance(string instanceId, ICollection<string> socketIds) => _broadcasts[instanceId] = [.. socketIds];

    public void RemoveBroadcast(string instanceId) => _broadcasts.TryRemove(instanceId, out _);

    public string? GetBroadcastInstance(string socketId)
    {
        foreach (var (instanceId, socketIds) in _broadcasts)
        {
            lock (socketIds)
            {
                if (socketIds.Contains(socketId))
                {
                    return instanceId;
                }
            }
        }

        return null;
    }

    public void RemoveBroadcastSocket(string socketId)
    {
        foreach (var socketIds in _broadcasts.Values)
        {
            lock (socketIds)
            {
                socketIds.Remove(socketId);
            }
        }
    }
}
