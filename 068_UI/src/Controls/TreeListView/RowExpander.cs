/*
 * Declares a control with no members of its own whose default style is keyed on its type.
 */
using System.Windows;
using System.Windows.Controls;


namespace UI.Controls.TreeListView
{
    public class RowExpander : Control
    {
        static RowExpander()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RowExpander), new FrameworkPropertyMetadata(typeof(RowExpander)));
        }
    }
}
