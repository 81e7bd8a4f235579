using Avalonia;
using Avalonia.Controls;
#pragma warning disable CS0618 // Type or member is obsolete

namespace Runner.Controls;

public class TextBoxBaloon : TextBox
{
    private const string DefaultStyle = "TexBoxBaloonStyle";

    public TextBoxBaloon()
    {
        // Adds the style class so matching styles apply to every instance.
        Classes.Add(DefaultStyle);
    }

    public new string Text
    {
        get { return GetValue(TextProperty); }
        set { SetValue(TextProperty, value); }
    }

    /// <summary>
    /// This property refers to TextBox.TextProperty, so the value set here is
    /// what the base text box edits and displays.
    /// </summary>
    public static readonly new StyledProperty<string> TextProperty =
            TextBox.TextProperty;
}
