/*
 * Plain IChatCommandArgs implementation holding chat text and the source and target contact GUIDs.
 */
using System;

namespace Runner.Core.Arguments
{
    public class ConnectArgs : IChatCommandArgs
    {
        public string MessageForChat { get; set; }
        public Guid SourceContactGuid { get; set; }
        public Guid TargetContactGuid { get; set; }
    }
}
