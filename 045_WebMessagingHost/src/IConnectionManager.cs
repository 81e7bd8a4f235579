/*
 * Declares operations over connections keyed by string id: adding, removing and looking them up
 * (null when absent), listing free connection ids, and mapping a broadcast instance id to its
 * socket ids, with a reverse lookup from socket to instance.
 */
using System.Collections.Generic;

namespace WebMessagingHost;

public interface IConnectionManager
{
    ICollection<string> GetAllConnectionIds();
    void AddConnection(Connection connection);
    void RemoveConnection(string id);
    Connection? GetConnection(string id);

    void ClearConnections();

    void SetBindConnection(string connectionId);

    List<string> GetFreeConnection();

    void AddBroadcastInstance(string instanceId, ICollection<string> socketIds);

    void RemoveBroadcast(string instanceId);

    string? GetBroadcastInstance(string socketId);

    void RemoveBroadcastSocket(string socketId);
}
