/*
 * Keeps AssociatedObject_SelectionChanged subscribed to the attached ListView's SelectionChanged
 * event from OnAttached until OnDetaching, so selection changes reach that handler only while the
 * behavior is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Microsoft.Xaml.Behaviors;

namespace UI.Behaviors
{
    public sealed partial class LastSelectedListViewItemBehavior : Behavior<ListView>
    {
        public LastSelectedListViewItemBehavior()
        {
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
        }
    }
}
