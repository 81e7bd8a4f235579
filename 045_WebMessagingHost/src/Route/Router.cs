/*
 * Keeps an in-memory table from instance ids to their sockets and each socket's tab ids, guarded
 * by a reader-writer lock, and answers lookups in both directions. Frozen instances live in the
 * default MemoryCache with timed expiry, and awaiting-bind ids in a concurrent set; neither is
 * under the lock. Lookups hand back new lists rather than the live sets. Removing sockets never
 * deletes an instance, even when it becomes empty.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;

namespace WebMessagingHost.Route;

public class Router : IRouter
{
    private readonly ReaderWriterLockSlim _lock = new();
    /// <summary>
    /// SocketInfo equality is by SocketId, so each set holds at most one entry per socket id.
    /// </summary>
    private readonly Dictionary<string, HashSet<SocketInfo>> _routes = [];
    /// <summary>
    /// Keys are raw instance ids in the process-wide default cache, shared with any other code
    /// using MemoryCache.Default.
    /// </summary>
    private readonly MemoryCache _cache = MemoryCache.Default;
    /// <summary>
    /// Used as a concurrent set; the byte value is ignored.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _awaitingBind = [];

    public void AddFreezeInstance(string instanceId, TimeSpan timeout)
    {
        // A 30-second timeout freezes the instance until 30 seconds after this call; calling again
        // replaces the entry and restarts the deadline.
        CacheItemPolicy policy = new()
        {
            AbsoluteExpiration = DateTimeOffset.UtcNow.Add(timeout),
        };

        _cache.Set(instanceId, true, policy);
    }

    public void RemoveFreezeInstance(string instanceId)
    {
        _cache.Remove(instanceId);
    }

    public bool IsFreezeInstance(string instanceId)
    {
        // Expired entries are no longer reported, so a freeze lapses without any call to
        // RemoveFreezeInstance.
        return _cache.Contains(instanceId);
    }

    public void SetAwaitingBind(string instanceId)
    {
        this._awaitingBind[instanceId] = 0;
    }

    public void ClearAwaitingBind(string instanceId)
    {
        this._awaitingBind.TryRemove(instanceId, out _);
    }

    public bool IsAwaitingBind(string instanceId)
    {
        return this._awaitingBind.ContainsKey(instanceId);
    }

    public void CreateInstance(string instanceId)
    {
        using (_lock.GetWriteLock())
        {
            // An existing instance keeps its sockets instead of being reset.
            if (_routes.ContainsKey(instanceId))
            {
                return;
            }

            _routes.Add(instanceId, []);
        }
    }

    public void DeleteInstance(string instanceId)
    {
        // Any freeze entry for this id stays in the cache until it expires or is removed.
        this.ClearAwaitingBind(instanceId);
        using (_lock.GetWriteLock())
        {
            _routes.Remove(instanceId);
        }
    }

    public void AddSocket(string instanceId, string socketId)
    {
        this.CreateInstance(instanceId);
        using (_lock.GetWriteLock())
        {
            SocketInfo newSocket = new()
            {
                SocketId = socketId,
                TabIds = [],
            };

            // An existing socket with this id keeps its tab ids; HashSet.Add would reject it
            // anyway, since equality is by SocketId.
            if (_routes[instanceId].All(x => x.SocketId != socketId))
            {
                _routes[instanceId].Add(newSocket);
            }
        }
    }

    public void AddPrimarySocket(string instanceId, string socketId)
    {
        // Unlike AddSocket, this also ends any awaiting-bind state for the instance.
        this.ClearAwaitingBind(instanceId);
        this.CreateInstance(instanceId);
        using (_lock.GetWriteLock())
        {
            SocketInfo newSocket = new()
            {
                SocketId = socketId,
                TabIds = [],
            };

            if (_routes.TryGetValue(instanceId, out HashSet<SocketInfo>? value) && value != null)
            {
                // Drops the earlier entry so the fresh one replaces it: a socket that had tabs {a,
                // b} comes back with no tabs.
                value.RemoveWhere(x => x.SocketId == socketId);
            }

            _routes[instanceId].Add(newSocket);
        }
    }

    public void AddTab(string instanceId, string socketId, string tabId)
    {
        using (_lock.GetWriteLock())
        {
            // An unknown instance or socket makes the call a silent no-op.
            if (!_routes.TryGetValue(instanceId, out HashSet<SocketInfo>? sockets))
            {
                return;
            }

            SocketInfo? socket = sockets.FirstOrDefault(x => x.SocketId == socketId);
            if (socket == null)
            {
                return;
            }

            // Changing TabIds in place leaves the entry's hash unchanged, since hashing uses only
            // SocketId.
            socket.TabIds.Add(tabId);
        }
    }

    public void RemoveSocket(string instanceId, string socketId)
    {
        using (_lock.GetWriteLock())
        {
            if (!_routes.TryGetValue(instanceId, out HashSet<SocketInfo>? sockets))
            {
                return;
            }

            sockets.RemoveWhere(socketInfo => socketInfo.SocketId == socketId);
        }
    }

    public void RemoveSocket(string socketId)
    {
        // Scans under an upgradeable read and takes the write lock only per match; removing from
        // an inner set does not modify the dictionary, so the foreach keeps going.
        using var _ = _lock.GetUpgradeableReadLock();
        foreach ((string key, HashSet<SocketInfo> value) in _routes)
        {
            SocketInfo? socketInfo = value.FirstOrDefault(x => x.SocketId == socketId);
            if (socketInfo != null)
            {
                using (_lock.GetWriteLock())
                {
                    _routes[key].Remove(socketInfo);
                }
            }
        }
    }

    public ICollection<string> GetSocketIds(string instanceId)
    {
        using (_lock.GetReadLock())
        {
            if (!_routes.TryGetValue(instanceId, out HashSet<SocketInfo>? sockets))
            {
                return Array.Empty<string>();
            }

            return sockets.Select(x => x.SocketId).ToList();
        }
    }

    public string? GetInstanceIdFromSocket(string socketId)
    {
        using (_lock.GetReadLock())
        {
            // Returns the first match in dictionary enumeration order, which is not specified.
            foreach ((string id, HashSet<SocketInfo> sockets) in _routes)
            {
                if (sockets.Any(x => x.SocketId == socketId))
                {
                    return id;
                }
            }

            return null;
        }
    }

    public string? GetInstanceIdFromTab(string tabId)
    {
        using (_lock.GetReadLock())
        {
            foreach ((string id, HashSet<SocketInfo> sockets) in _routes)
            {
                if (sockets.Any(x => x.TabIds.Contains(tabId)))
                {
                    return id;
                }
            }

            return null;
        }
    }

    public ICollection<string> GetInstanceIdsFromSocket(string socketId)
    {
        using (_lock.GetReadLock())
        {
            List<string> ids = [];
            foreach ((string id, HashSet<SocketInfo> sockets) in _routes)
            {
                if (sockets.Any(x => x.SocketId == socketId))
                {
                    ids.Add(id);
                }
            }

            return ids;
        }
    }

    public ICollection<string> GetAllSocketIds()
    {
        using (_lock.GetReadLock())
        {
            List<string> ids = [];
            foreach ((_, HashSet<SocketInfo> sockets) in _routes)
            {
                // A socket registered under several instances appears once per instance.
                ids.AddRange(sockets.Select(x => x.SocketId));
            }

            return ids;
        }
    }

    public ICollection<string> GetInstanceIds()
    {
        using (_lock.GetReadLock())
        {
            // Returns a copy of the keys taken while the lock is held.
            return _routes.Keys.ToList();
        }
    }

    public void ChangeInstance(string oldInstance, string newInstance)
    {
        using (_lock.GetWriteLock())
        {
            // Throws KeyNotFoundException if oldInstance is absent; sockets already under
            // newInstance are replaced, not merged.
            _routes[newInstance] = _routes[oldInstance];
            _routes.Remove(oldInstance);
        }
    }
}
