/*
 * Supplies an AvalonDock theme whose resources load from XAML in this assembly.
 */
using System;
using AvalonDock.Themes;

namespace UI.Styles
{
    public class DockTheme : Theme
    {
        public override Uri GetResourceUri()
        {
            return new Uri("/UI;component/Styles/DockTheme/DockTheme.xaml", UriKind.Relative);
        }
    }
}
