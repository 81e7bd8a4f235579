/*
 * Who sent a message, from system and runner to user, robot and contacts.
 */
namespace Runner.Core.Models.Messages.MessagesManagement
{
    public enum MessageSenderType
    {
        System, Runner, User, Robot, CustomContact, RunnerComment, Long, Contact
    }
}
