/*
 * Implements the shared chat command argument shape: chat text plus the source and target contact
 * GUIDs.
 */
using System;

namespace Runner.Core.Arguments
{
    public sealed class CancelTaskImpactArgs : IChatCommandArgs
    {
        public string MessageForChat { get; set; }
        public Guid SourceContactGuid { get; set; }
        public Guid TargetContactGuid { get; set; }
    }
}
