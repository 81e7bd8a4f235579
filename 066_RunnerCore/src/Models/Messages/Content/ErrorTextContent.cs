/*
 * Holds one error text for a message; Data and ErrorTextMessage both return the constructor's
 * text, and HasParent stays false unless the caller passes true.
 */
namespace Runner.Core.Models.Messages.Content
{
    public class ErrorTextContent : IContent
    {
        public ErrorTextContent(string textMessage, bool hasParent = false)
        {
            ErrorTextMessage = textMessage;
            HasParent = hasParent;
        }

        public ContentType ContentType => ContentType.ErrorText;
        public string Data => ErrorTextMessage;
        public string ErrorTextMessage { get; }
        public bool HasParent { get; }
    }
}
