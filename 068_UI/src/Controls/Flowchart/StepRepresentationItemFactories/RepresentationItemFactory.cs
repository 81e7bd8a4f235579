/*
 * Base for factories that recycle inline elements. Displayed items are the ones handed out since
 * the last rebuild, and cached items are the ones free for reuse. Calling CacheAllDisplayedItems
 * before a rebuild moves every displayed item back into the cache.
 */
using System.Collections.Generic;
using System.Windows;
using NuGet.Packaging;

namespace UI.Controls.Flowchart.StepRepresentationItemFactories;

internal abstract class RepresentationItemFactory<T> where T : DependencyObject
{
    private protected readonly HashSet<T> _displayedItems;
    private protected readonly HashSet<T> _cachedItems;

    private protected RepresentationItemFactory()
    {
        _displayedItems = new HashSet<T>();
        _cachedItems = new HashSet<T>();
    }

    internal void CacheAllDisplayedItems()
    {
        // Both sets are HashSets, so an item already cached is not added twice.
        _cachedItems.AddRange(_displayedItems);

        _displayedItems.Clear();
    }
}
