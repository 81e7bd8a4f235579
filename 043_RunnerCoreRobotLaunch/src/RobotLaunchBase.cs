/*
 * Base robot launch record whose constructor picks a random identifier, sets the status to
 * Expected and stores the new flag.
 */
using System;
using Newtonsoft.Json;
using Runner.Core.Statuses;
using Runner.Core.Util;

namespace Runner.Core.RobotLaunch;

public class RobotLaunchBase : IRobotLaunch
{
    [JsonProperty]
    public Guid Guid { get; private set; }

    [JsonProperty]
    public TaskStatus Status { get; set; }

    [JsonProperty]
    public DateTime Start { get; set; }

    [JsonProperty]
    public DateTime End { get; set; }

    [JsonIgnore]
    public bool New { get; set; }

    public RobotLaunchBase(bool newLaunch)
    {
        // Redraws until the Guid differs from ReservedGuids.NoLaunchGuidForMessage, so no launch
        // gets that reserved value.
        do
        {
            Guid = Guid.NewGuid();
        } while (Guid == ReservedGuids.NoLaunchGuidForMessage);

        Status = TaskStatus.Expected;
        New = newLaunch;
    }
}
