/*
 * Shows a system message as the text of its first TextContent entry; First throws
 * InvalidOperationException when there is none.
 */
using System;
using System.Linq;
using ReactiveUI;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;

namespace Runner.Core.ViewModels.Messages;

public class SystemMessageViewModel : MessageViewModel
{
    public SystemMessageViewModel(
        IMessage model)
        : base(model)
    {
        Message = model ?? throw new ArgumentNullException(nameof(model));

        TextMessage = ((Message.AllContent.First(x => x is TextContent)) as TextContent)!.TextMessage;
    }
}
