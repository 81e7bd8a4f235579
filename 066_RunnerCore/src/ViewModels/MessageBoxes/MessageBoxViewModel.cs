/*
 * Extends the base message box with icon image bytes. Title, text, button set and optional button
 * styles go to the base constructor, and a reassigned IconBytes raises change notification.
 */
using System.Collections.Generic;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.MessageBox;
using Splat;

namespace Runner.Core.ViewModels.MessageBoxes;

public class MessageBoxViewModel: MessageBox.MessageBox {
    public MessageBoxViewModel(
        string title,
        string text,
        byte[] iconBytes,
        MessageBoxButtons buttonEnum = MessageBoxButtons.Ok,
        IEnumerable<ButtonStyle>? buttonStyles = null
    ) : base(title, text, buttonEnum, buttonStyles)
    {
        IconBytes = iconBytes;
    }

    [Reactive]
    public byte[] IconBytes { get; set; }
}
