/*
 * Message box model that carries an icon and the caption for an extra option checkbox. Both are
 * set once in the constructor, after the base constructor has taken title, text, buttons and
 * styles.
 */
using System.Collections.Generic;
using Runner.Core.MessageBox;
using ReactiveUI.Fody.Helpers;

namespace Runner.Core.ViewModels.MessageBoxes;

public class MessageBoxWithCheckboxViewModel : MessageBox.MessageBox {
    public MessageBoxWithCheckboxViewModel(
        string title,
        string text,
        byte[] iconBytes,
        string optionText,
        MessageBoxButtons buttonEnum = MessageBoxButtons.Ok,
        IEnumerable<ButtonStyle>? buttonStyles = null
    ) : base(title, text, buttonEnum, buttonStyles)
    {
        OptionText = optionText;
        IconBytes = iconBytes;
    }

    [Reactive]
    public byte[] IconBytes { get; }

    [Reactive]
    public string OptionText { get; }
}
