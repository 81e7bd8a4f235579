/*
 * Error form of the hidden-content message view model, passing the message and expansion flag on
 * with null as the base's third argument.
 */
using Runner.Core.Models.Messages;

namespace Runner.Core.ViewModels.Messages
{
    public class ErrorMessageWithHiddenContentViewModel : MessageWithHiddenContentViewModel
    {
        public ErrorMessageWithHiddenContentViewModel(IMessage model, bool isExpanded)
            : base(model, isExpanded, null!)
        {
        }
    }
}
