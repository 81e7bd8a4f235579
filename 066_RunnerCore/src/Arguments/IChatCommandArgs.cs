/*
 * Common contract for chat command arguments: message text and the GUIDs of the source and target
 * contacts.
 */
using System;

namespace Runner.Core.Arguments
{
    public interface IChatCommandArgs
    {
        public string MessageForChat { get; set; }
        public Guid SourceContactGuid { get; set; }
        public Guid TargetContactGuid { get; set; }
    }
}
