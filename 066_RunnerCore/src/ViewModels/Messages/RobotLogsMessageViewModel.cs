/*
 * Hidden-content message with no chat view model, so no task contact is looked up and expanding
 * never loads logs.
 */
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Logging;
using Runner.Core.Services;
using Runner.Core.Builders;
using Splat;

namespace Runner.Core.ViewModels.Messages;

public class RobotLogsMessageViewModel : MessageWithHiddenContentViewModel
{
    public RobotLogsMessageViewModel(
        IMessage model,
        bool isExpanded)
        : base(model, isExpanded, null!)
    {
    }
}
