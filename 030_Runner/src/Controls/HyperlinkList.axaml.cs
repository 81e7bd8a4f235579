/*
 * Shows hyperlink items in a list box and opens an item's URL when it is selected. The constructor
 * loads the markup first, because that fills the element fields used by the handler and both
 * properties.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Services;
using System.Collections.Generic;


namespace Runner.Controls;

public class HyperlinkList : UserControl
{
    public static readonly StyledProperty<List<HyperlinkContent>?> HyperlinksProperty = AvaloniaProperty.Register<HyperlinkList, List<HyperlinkContent>?>(nameof(Hyperlinks));
    public static readonly StyledProperty<bool> HasHyperlinkProperty = AvaloniaProperty.Register<HyperlinkList, bool>(nameof(HasHyperlink));

    internal Avalonia.Controls.Border? hyperlinkStackpanel;
    internal Avalonia.Controls.ListBox? hyperlinksListBox;

    private List<HyperlinkContent>? _hyperlinks = new();

    public HyperlinkList()
    {
        InitializeComponent();

        // Clearing the selection gives a null item, which the check skips, so only a real
        // selection opens a URL.
        hyperlinksListBox.SelectionChanged += (s,e) =>
        {
            var selectedHyperlink = hyperlinksListBox.SelectedItem as HyperlinkContent;
            if (selectedHyperlink != null)
            {
                HyperlinkService.OpenUrl(selectedHyperlink.Url.ToString());
            }
        };
    }

    public List<HyperlinkContent>? Hyperlinks
    {
        get => _hyperlinks;
        set => SetHyperlinks(value);
    }

    /// <summary>
    /// The value is read from and written to the border's visibility, so it reflects whatever last
    /// set it.
    /// </summary>
    public bool HasHyperlink
    {
        get
        {
            return hyperlinkStackpanel.IsVisible;
        }
        set
        {
            hyperlinkStackpanel.IsVisible = value;
        }
    }

    private void SetHyperlinks(List<HyperlinkContent>? value)
    {
        _hyperlinks = value;
        hyperlinksListBox.ItemsSource = _hyperlinks;
    }

    /// <summary>
    /// With false, markup isn't loaded; lookups find only elements already in the name scope, else
    /// the fields become null.
    /// </summary>
    public void InitializeComponent(bool loadXaml = true)
    {
        if (loadXaml)
        {
            AvaloniaXamlLoader.Load(this);
        }

        hyperlinkStackpanel = this.FindNameScope()?.Find<Avalonia.Controls.Border>("hyperlinkStackpanel");

        hyperlinksListBox = this.FindNameScope()?.Find<Avalonia.Controls.ListBox>("hyperlinksListBox");
    }
}
