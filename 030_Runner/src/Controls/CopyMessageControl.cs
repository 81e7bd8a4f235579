using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Runner.Core.Models.Messages.Content;

namespace Runner.Controls;

/// <summary>
/// The copy button of a message balloon: puts the text of the message's full log (one line per content) on the
/// clipboard.
/// </summary>
public class CopyMessageControl : UserControl
{
    public static readonly StyledProperty<List<IContent>?> FullLogProperty =
        AvaloniaProperty.Register<CopyMessageControl, List<IContent>?>(nameof(FullLog));

    public CopyMessageControl()
    {
        var copyButton = new Button
        {
            Content = "⧉",
            Padding = new Thickness(4, 0),
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Top,
        };
        copyButton.Click += async (_, _) =>
        {
            var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            if (clipboard is not null && FullLog is { } log)
                await clipboard.SetTextAsync(string.Join("\n", log.Select(content => content.Data)));
        };
        Content = copyButton;
    }

    public List<IContent>? FullLog
    {
        get => GetValue(FullLogProperty);
        set => SetValue(FullLogProperty, value);
    }
}
