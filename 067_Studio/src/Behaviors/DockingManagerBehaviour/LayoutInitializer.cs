/*
 * Decides where AvalonDock inserts anchorables. If the target is an anchorable pane, the
 * anchorable is added straight to it and true marks the insert as handled. Any other target, and
 * every document, returns false and is left to AvalonDock's default placement.
 */
using AvalonDock.Layout;

namespace Studio.Behaviors.DockingManagerBehaviour;

internal class LayoutInitializer : ILayoutUpdateStrategy
{
    public bool BeforeInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableToShow, ILayoutContainer destinationContainer)
    {
        if (destinationContainer is LayoutAnchorablePane destinationPane)
        {
            destinationPane.Children.Add(anchorableToShow);
            return true;
        }

        return false;
    }


    public void AfterInsertAnchorable(LayoutRoot layout, LayoutAnchorable anchorableShown)
    { }

    public bool BeforeInsertDocument(LayoutRoot layout, LayoutDocument anchorableToShow, ILayoutContainer destinationContainer)
    {
        return false;
    }

    public void AfterInsertDocument(LayoutRoot layout, LayoutDocument anchorableShown)
    { }
}
