/*
 * Joins every TextContent of the message into TextMessage, one per line, and offers a
 * 300-character preview. Expansion starts on and a command toggles it; only long texts get a
 * button label that follows the expansion state.
 */
using System;
using System.Linq;
using System.Text;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Localization;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;

namespace Runner.Core.ViewModels.Messages;

public class SimpleMessageViewModel : MessageViewModel
{
    public static readonly int LargeMessageCharCount = 300;
    public static readonly string ShortMessageEnd = "...";

    public string ShortMessage
    {
        get
        {
            // Example: 299 characters come back unchanged, while 300 or more become the first 297
            // plus three dots, exactly 300.
            if (TextMessage.Length < LargeMessageCharCount)
            {
                return TextMessage;
            }

            return TextMessage.Substring(0, LargeMessageCharCount - ShortMessageEnd.Length) + ShortMessageEnd;
        }
    }

    [Reactive] public bool IsExpanded { get; set; }

    [Reactive] public string ButtonText { get; set; }

    public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ChangeExpandCommand { get; set; }

    public SimpleMessageViewModel(IMessage model)
        : base(model)
    {
        IsExpanded = true;

        Message = model ?? throw new ArgumentNullException(nameof(model));

        var sb = new StringBuilder();
        // Other content types are ignored; each appended line ends with a newline, which counts
        // toward the length threshold.
        var textContents = Message.AllContent.Where(nextContent => nextContent is TextContent);
        foreach (var content in textContents)
        {
            sb.AppendLine((content as TextContent)?.TextMessage);
        }

        TextMessage = sb.ToString();

        ChangeExpandCommand = ReactiveCommand.Create(() =>
        {
            IsExpanded = !IsExpanded;
        });

        // Short texts get no subscription, so ButtonText stays unset for them; while expanded it
        // shows the expand resource text, otherwise the collapse one.
        if (TextMessage.Length >= LargeMessageCharCount)
        {
            this.WhenAnyValue(x => x.IsExpanded)
                .Subscribe(x => ButtonText = x
                    ? Resources.ChatMessageBuilder_Expand
                    : Resources.ChatMessageBuilder_Collapse);
        }
    }
}
