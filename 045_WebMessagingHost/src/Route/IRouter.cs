/*
 * Declares the routing contract: instances own sockets, sockets own tab ids, and lookups run from
 * socket or tab back to the instance. Each instance can also carry a timed freeze and an
 * awaiting-bind flag.
 */
using System;
using System.Collections.Generic;

namespace WebMessagingHost.Route;

public interface IRouter
{
    void AddPrimarySocket(string instanceId, string socketId);
    void AddFreezeInstance(string instanceId, TimeSpan timeout);
    void RemoveFreezeInstance(string instanceId);
    bool IsFreezeInstance(string instanceId);

    void SetAwaitingBind(string instanceId);
    void ClearAwaitingBind(string instanceId);

    bool IsAwaitingBind(string instanceId);

    void AddTab(string instanceId, string socketId, string tabId);
    void AddSocket(string instanceId, string socketId);

    void CreateInstance(string instanceId);
    void DeleteInstance(string instanceId);

    /// <summary>
    /// Single-result lookup; the plural form below covers a socket registered under several
    /// instances.
    /// </summary>
    string? GetInstanceIdFromSocket(string socketId);
    ICollection<string> GetInstanceIdsFromSocket(string socketId);

    string? GetInstanceIdFromTab(string tabId);

    ICollection<string> GetSocketIds(string instanceId);
    ICollection<string> GetAllSocketIds();
    ICollection<string> GetInstanceIds();

    void RemoveSocket(string instanceId, string socketId);

    /// <summary>
    /// Overload without an instance id; in Router it removes the socket from every instance that
    /// holds it.
    /// </summary>
    void RemoveSocket(string socketId);

    void ChangeInstance(string oldInstanceId, string newInstanceId);
}
