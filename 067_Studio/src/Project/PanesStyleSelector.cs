/*
 * Picks a dock pane style. Script documents, either as view models or as views, get
 * ScriptDocumentStyle, and every other item goes to the base selector.
 */
using AvalonDock;
using AvalonDock.Layout;
using Studio.ViewModels.ProjectScreen;
using System.Windows;
using System.Windows.Controls;

namespace Studio.Project
{
    internal class PanesStyleSelector : StyleSelector
    {
        public Style ScriptDocumentStyle { get; set; }

        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (item is ScriptDocumentViewModel || item is Studio.Views.ProjectScreen.ScriptDocumentView)
            {
                // This is null unless ScriptDocumentStyle is set, for example in XAML.
                return this.ScriptDocumentStyle;
            }

            return base.SelectStyle(item, container);
        }
    }
}
