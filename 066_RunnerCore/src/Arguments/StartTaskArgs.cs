/*
 * Has the same chat command arguments as its siblings, plus an IRobotExtended reference carried
 * alongside the contact GUIDs.
 */
using System;
using Robot.Core;
namespace Runner.Core.Arguments
{
    public class StartTaskArgs : IChatCommandArgs
    {
        public string MessageForChat { get; set; }
        public Guid SourceContactGuid { get; set; }
        public Guid TargetContactGuid { get; set; }
        public IRobotExtended RobotExtended { get; set; }
    }
}
