/*
 * Holds one socket id and its tab ids; equality and hashing use only SocketId, so sets keep one
 * entry per socket and tabs can change in place.
 */
using System.Collections.Generic;

namespace WebMessagingHost.Route;

public class SocketInfo
{
    public required string SocketId { get; init; }

    public HashSet<string> TabIds { get; init; }

    public override bool Equals(object? obj)
    {
        if (obj is not SocketInfo info)
        {
            return false;
        }

        return this.SocketId == info.SocketId;
    }

    public override int GetHashCode()
    {
        return this.SocketId.GetHashCode();
    }
}
