// Stands in for AvalonDock's theme base (AvalonDock.Themes.Theme) and its AvalonDock.Controls namespace.
using System.Windows;

namespace AvalonDock.Themes
{
    /// <summary>A docking theme names the resource dictionary that styles the dock manager.</summary>
    public abstract class Theme : DependencyObject
    {
        public abstract Uri GetResourceUri();
    }
}

namespace AvalonDock.Controls
{
    // AvalonDock's control classes (LayoutItem, pane controls, ...); the dock manager here draws its panes itself. A
    // namespace exists for other assemblies only if it holds a type, hence this internal anchor.
    internal static class NamespaceAnchor { }
}
