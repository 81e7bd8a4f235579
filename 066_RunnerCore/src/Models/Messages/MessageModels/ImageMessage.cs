/*
 * Builds a message whose content is first the text item added by the SimpleMessage base and then
 * the given image, in that order. A null date means the base stamps DateTime.Now.
 */
using System;
using System.Collections.Generic;
using Runner.Core.Models.Messages.MessagesManagement;
using Runner.Core.Models.Messages.Content;

namespace Runner.Core.Models.Messages.MessageModels
{
    public class ImageMessage : SimpleMessage
    {
        public override List<IContent> AllContent => base.AllContent;

        public ImageMessage(MessageSenderType sender, ImageContent imageContent, string message = null,
            Guid messageId = new(),
            Guid launchId = new(), DateTime? dateMessage = null, string senderAlias = null) :
            base(sender, message, messageId, launchId, dateMessage, senderAlias)
        {
            AllContent.Add(imageContent);
        }
    }
}
