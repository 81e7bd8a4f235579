/*
 * Holds two fixed GUID values, parsed once when the class is first used and shared as read-only
 * static fields.
 */
using System;

namespace Runner.Core.Util;

public static class ReservedGuids {
    // Message mustn't have launch guid attached
    public static readonly Guid NoLaunchGuidForMessage = Guid.Parse("00000000-0000-0000-0000-000000000000");
    public static readonly Guid RunnerContactGuid = Guid.Parse("11111111-1111-1111-1111-111111111111");
}
