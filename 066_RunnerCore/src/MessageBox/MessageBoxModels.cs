using System.Reactive;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Runner.Core.Util;

namespace Runner.Core.MessageBox
{
    /// <summary>
    /// What the main window asks a message box to show.
    /// </summary>
    public class MessageBoxArgs
    {
        public string Header { get; set; }
        public string Message { get; set; }
        public MessageBoxButtons Buttons { get; set; } = MessageBoxButtons.Ok;
        public byte[] MessageBoxImage { get; set; }
        public IEnumerable<ButtonStyle>? ButtonStyles { get; set; }
    }

    public class MessageBoxArgsWithOption : MessageBoxArgs
    {
        public string OptionHeader { get; set; }
    }

    /// <summary>
    /// Caption and look of one message box button.
    /// </summary>
    public class ButtonStyle
    {
        public DialogResult Result { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// Base view model of a message box: texts, buttons and the answer.
    /// </summary>
    public class MessageBox : ReactiveObject
    {
        public MessageBox(string title, string text, MessageBoxButtons buttonEnum = MessageBoxButtons.Ok,
            IEnumerable<ButtonStyle>? buttonStyles = null)
        {
            Title = title;
            Text = text;
            ButtonEnum = buttonEnum;
            ButtonStyles = buttonStyles;
        }

        [Reactive] public string Title { get; set; }
        [Reactive] public string Text { get; set; }
        public MessageBoxButtons ButtonEnum { get; }
        public IEnumerable<ButtonStyle>? ButtonStyles { get; }
        public DialogResult DialogResult { get; set; } = DialogResult.None;
        public Interaction<Unit, Unit> CloseWindow { get; } = new();
    }
}
