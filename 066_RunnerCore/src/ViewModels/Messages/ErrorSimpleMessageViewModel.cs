/*
 * Error message view model whose text is the first content item's data, followed by a line break
 * and the second item's data when there is one; any later items are ignored.
 */
using System.Text;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;

namespace Runner.Core.ViewModels.Messages
{
    public class ErrorSimpleMessageViewModel : SimpleMessageViewModel
    {
        public ErrorSimpleMessageViewModel(IMessage model)
            : base(model)
        {
            StringBuilder sb = new StringBuilder(model.AllContent[0].Data);
            if (model.AllContent.Count > 1)
            {
                sb.AppendLine();
                sb.AppendLine(model.AllContent[1].Data);
            }

            this.TextMessage = sb.ToString();
        }
    }
}
