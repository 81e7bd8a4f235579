/*
 * Turns custom-contact data into IMessage objects, building each with a new MessagesCreator and
 * choosing the creator method by the data's MessageType. Input data becomes a simple message from
 * the user. Output data becomes a robot text message, an exception message or an image message,
 * with the sender name clipped by GetAlias. Any case not handled yields an exception message whose
 * two texts both read UnknownMessage.
 */
using System.Text;
using Runner.Core.Contacts.Custom;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Models.Messages.MessagesManagement;

namespace Runner.Core.Converters;

public static class CustomContactDataConverter
{
    /// <summary>
    /// Longest alias passed with robot messages; longer sender names are truncated to this many
    /// characters.
    /// </summary>
    private const int MaxAliasLength = 32;

    public static IMessage ConvertInputDataToMessage(CustomContactInputData data)
    {
        var messagesCreator = new MessagesCreator();
        switch (data.MessageType)
        {
            case CustomContactMessageType.SimpleTextMessage:
                return messagesCreator.CreateSimpleMessage(MessageSenderType.User, data.OriginalUserMessage, default);
            case CustomContactMessageType.ComplexMessage:
                foreach (var content in data.AllContent)
                {
                }

                break;
        }

        // Input of any type not returned above ends here as an UnknownMessage exception message.
        return messagesCreator.CreateSimpleExceptionMessage("UnknownMessage","UnknownMessage", default);
    }


    public static IMessage ConvertOutputDataToMessage(CustomContactOutputData data)
    {
        var messagesCreator = new MessagesCreator();
        switch (data.MessageType)
        {
            case CustomContactMessageType.SimpleTextMessage:
                return messagesCreator.CreateSimpleMessage(MessageSenderType.Robot, data.TextMessage, default, GetAlias(data.From));
            case CustomContactMessageType.Exception:
                // The exception text stays empty unless the content list holds a Text item, in
                // which case the first such item's bytes are decoded as UTF-8.
                string exceptionText = string.Empty;
                if (data.AllContent is not null && data.AllContent.Count > 0)
                {
                    var content = data.AllContent.Find(x => x.CustomContactContentType == CustomContactContentType.Text);
                    if (content is not null)
                    {
                        exceptionText = Encoding.UTF8.GetString(content.ContentData);
                    }
                }
                return messagesCreator.CreateSimpleExceptionMessage(data.TextMessage, exceptionText, default);
            case CustomContactMessageType.ComplexMessage:
                if (data.AllContent is not null && data.AllContent.Count > 0)
                {
                    // Picks the first Image content. If none is present, the unknown message below
                    // is returned.
                    var imageData = data.AllContent.Where(x =>
                        x.CustomContactContentType == CustomContactContentType.Image).FirstOrDefault();
                    if (imageData is not null)
                    {
                        return messagesCreator.CreateMessageWithImage(data.TextMessage, imageData.ContentData, GetAlias(data.From));
                    }
                }
                return messagesCreator.CreateSimpleExceptionMessage("UnknownMessage", "UnknownMessage", default);
            default:
                return messagesCreator.CreateSimpleExceptionMessage("UnknownMessage", "UnknownMessage", default);
        }
    }

    /// <summary>
    /// Null or empty names give a null alias. A 40-character name keeps its first 32 characters,
    /// and a name of 32 or fewer is returned unchanged.
    /// </summary>
    private static string GetAlias(string from)
    {
        if (string.IsNullOrEmpty(from))
        {
            return null;
        }

        if (from.Length > MaxAliasLength)
        {
            return from.Substring(0, MaxAliasLength);
        }

        return from;
    }
}
