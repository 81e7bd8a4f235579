/*
 * Three robot lifecycle events a message can report: start, stop and finish.
 */
namespace Runner.Core.Models.Messages.MessagesManagement
{
    public enum RobotEventMessageType
    {
        Start, Stop, Finish
    }
}
