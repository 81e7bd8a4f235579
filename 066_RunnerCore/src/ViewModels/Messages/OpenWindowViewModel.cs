/*
 * Message view model that can open a parameters window for the contact it was created with, and
 * offers a shortened preview of its text.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ReactiveUI;
using Runner.Core.Builders;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Splat;

namespace Runner.Core.ViewModels.Messages;

public class OpenWindowViewModel : MessageViewModel
{
    private const int LargeMessageCharCount = 300;
    private const string ShortMessageEnd = "...";

    /// <summary>
    /// Passed as the interaction input when the window is requested.
    /// </summary>
    private readonly Guid _contactGuid;

    public OpenWindowViewModel(IMessage model, Guid contactGuid) : base(model)
    {
        OpenPropertiesWindowCommand = ReactiveCommand.CreateFromTask(OpenPropertiesWindowCommandImpl);
        _contactGuid = contactGuid;
    }

    /// <summary>
    /// Cuts to 297 characters plus "..."; a text shorter than 300 characters is returned as it is.
    /// </summary>
    public string ShortMessage => TextMessage.Length < LargeMessageCharCount
        ? TextMessage
        : TextMessage.Substring(0, LargeMessageCharCount - ShortMessageEnd.Length) + ShortMessageEnd;

    public ReactiveCommand<Unit, Unit> OpenPropertiesWindowCommand { get; }

    /// <summary>
    /// Awaits the inherited ShowParameterWindow interaction with the contact id and discards the
    /// handler's result; the command stays executing until the handler completes.
    /// </summary>
    private async Task OpenPropertiesWindowCommandImpl()
    {
        _ = await ShowParameterWindow.Handle(_contactGuid);
    }
}
