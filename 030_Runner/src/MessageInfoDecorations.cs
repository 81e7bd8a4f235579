/*
 * Builds the sender label text for a message and decides whether that label is shown.
 */
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner
{
    internal static class MessageInfoDecorations
    {
        /// <summary>
        /// An alias of "User" yields an empty string. A null alias falls back to the enum name, so
        /// null with SenderType Long gives the localized prefix, then a space, then "Long".
        /// </summary>
        internal static string GetSenderName(string? senderAlias, IMessage message)
        {
            if (senderAlias == "User")
                return string.Empty;
            else
            {
                senderAlias ??= message.SenderType.ToString();
                return LocalizationUI.Resources.Message_DateTime_MessageFrom + " " + senderAlias;
            }
        }

        internal static bool GetSenderVisibility(string? senderAlias, IMessage message)
        {
            // The string comparison is ordinal and case-sensitive, so "user" stays visible.
            if (senderAlias == "User" ||  message.SenderType == MessageSenderType.Long)
                return false;
            else return true;
        }

    }
}
