// Stands in for AvalonDock's theme base (AvalonDock.Themes.Theme) and the layout model's root type.
using System.Windows;

namespace AvalonDock.Themes
{
    /// <summary>A docking theme names the resource dictionary that styles the dock manager.</summary>
    public abstract class Theme : DependencyObject
    {
        public abstract Uri GetResourceUri();
    }
}

namespace AvalonDock.Layout
{
    /// <summary>Base of the docked panes' and documents' content.</summary>
    public abstract class LayoutContent : DependencyObject
    {
    }
}
