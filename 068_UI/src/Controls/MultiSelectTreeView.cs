/*
 * Provides a tree view in which several items can be selected at once. Each item's selection is
 * held in its MultiSelectTreeViewItem.IsMultiSelected flag and mirrored into a bound SelectedItems
 * list of data objects. Mouse and keyboard handlers choose between single selection, Ctrl toggling
 * and Shift range selection, and route into the public selection methods, which walk the realized
 * item containers depth first. A private anchor item, set by single selection or by the first
 * selecting toggle, is the fixed end of every Shift range. When the bound list raises collection
 * changes, a handler updates the flags on matching containers, and optional hover tracking marks
 * the innermost item under the mouse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VALVINOR.Logic;

namespace UI.Controls
{
    /// <summary>
    /// Extends TreeView so that selection lives in per-item flags instead of the single built-in
    /// selected item; every container it generates carries a reference back to this view.
    /// </summary>
    [SuppressMessage( "ReSharper", "RedundantTypeDeclarationBody" )]
    public class MultiSelectTreeView : TreeView
    {
        #region Constructor
        /// <summary>
        /// Registers the three dependency properties with change callbacks that wire the
        /// SelectedItems collection, clear hover flags and apply the hovered item; the default
        /// style key is overridden so a style keyed by this type is looked up instead of the
        /// TreeView style.
        /// </summary>
        static MultiSelectTreeView()
        {
            SelectedItemsProperty = DependencyProperty.Register(nameof(SelectedItems),
                                                                typeof(IList),
                                                                typeof(MultiSelectTreeView),
                                                                new FrameworkPropertyMetadata(null, OnSelectedItemsChanged));
            IsTrackingHoverProperty = DependencyProperty.Register(nameof(IsTrackingHover),
                                                                  typeof(bool),
                                                                  typeof(MultiSelectTreeView),
                                                                  new FrameworkPropertyMetadata(false, OnIsTrackingHoverChanged));
            HoveredItemProperty = DependencyProperty.Register(nameof(HoveredItem),
                                                              typeof(MultiSelectTreeViewItem),
                                                              typeof(MultiSelectTreeView),
                                                              new FrameworkPropertyMetadata(null, OnHoveredItemChanged));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultiSelectTreeView), new FrameworkPropertyMetadata(typeof(MultiSelectTreeView)));
        }
        #endregion
        #region Dependency Properties
        public static readonly DependencyProperty SelectedItemsProperty;

        /// <summary>
        /// List of data objects (container DataContext values) that are selected; containers add
        /// and remove their own data here as their flag changes, and if the list raises collection
        /// changes the containers follow it back. With null, no mirroring happens.
        /// </summary>
        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        /// <summary>
        /// Enables hover testing on the MultiSelectTreeView and sets its HoveredItem property.
        /// </summary>
        public static readonly DependencyProperty IsTrackingHoverProperty;

        /// <summary>
        /// Setting it either way clears every container's IsHovered flag; while true, mouse moves
        /// update HoveredItem and SelectSingleItem does nothing.
        /// </summary>
        public bool IsTrackingHover
        {
            get => (bool)GetValue(IsTrackingHoverProperty);
            set => SetValue(IsTrackingHoverProperty, value);
        }

        public static readonly DependencyProperty HoveredItemProperty;

        /// <summary>
        /// Innermost container under the mouse while hover tracking is on, or null when there is
        /// none; only items whose data is an enabled ExecutableStep get IsHovered set.
        /// </summary>
        public MultiSelectTreeViewItem HoveredItem
        {
            get => (MultiSelectTreeViewItem)GetValue(HoveredItemProperty);
            set => SetValue(HoveredItemProperty, value);
        }
        #endregion
        #region Public API
        /// <summary>
        /// Selects the contiguous run between the anchor and the given item in depth-first order
        /// and deselects every other realized item; without an anchor nothing happens, and when the
        /// given item is the anchor it falls back to single selection. Example with items A B C D
        /// E, anchor B, target D: A is cleared, B turns the flag on, C is selected, D turns it off
        /// but is itself selected, E is cleared, giving B C D. The anchor is not moved.
        /// </summary>
        public void SelectMultipleItemsContinuously([NotNull] MultiSelectTreeViewItem treeViewItem)
        {
            if (_anchorItem is null)
            {
                return;
            }

            if (_anchorItem == treeViewItem)
            {
                SelectSingleItem(treeViewItem);
                return;
            }

            // Once we find the target item we need to toggle the IsMultiSelected property one more time to stop this iteration.
            var isSelectingMultipleItems = false;

            // The flag flips at whichever end is met first, so the range works whether the target
            // lies above or below the anchor.
            foreach (var item in this.EnumerateItemsRecursively())
            {
                if (item == treeViewItem || item == _anchorItem)
                {
                    isSelectingMultipleItems = !isSelectingMultipleItems;
                    item.IsMultiSelected     = true;
                    continue;
                }

                item.IsMultiSelected = isSelectingMultipleItems;
            }
        }

        /// <summary>
        /// Makes the given item the only selected one and the new range anchor. While hover
        /// tracking is on, the call is ignored entirely, so neither the selection nor the anchor
        /// changes.
        /// </summary>
        public virtual void SelectSingleItem([NotNull] MultiSelectTreeViewItem treeViewItem)
        {
            if (IsTrackingHover)
            {
                return;
            }

            foreach (var item in this.EnumerateItemsRecursively())
            {
                item.IsMultiSelected = treeViewItem == item;
            }

            _anchorItem = treeViewItem;
        }

        /// <summary>
        /// Flips one item's selection without touching the others, as Ctrl+click and Ctrl+Space do.
        /// </summary>
        public void ToggleSingleItem([NotNull] MultiSelectTreeViewItem treeViewItem)
        {
            treeViewItem.IsMultiSelected = !treeViewItem.IsMultiSelected;

            // If no anchor item is set and the toggled item is multi selected, use it.
            if (_anchorItem is null)
            {
                if (treeViewItem.IsMultiSelected)
                {
                    _anchorItem = treeViewItem;
                }

                return;
            }

            // If nothing is selected anymore, allow a change of the selection range anchor.
            if (SelectedItems?.Count == 0)
            {
                // A null SelectedItems makes the test above false, so the anchor is then kept even
                // when no flag is set.
                _anchorItem = null;
            }
        }

        /// <summary>
        /// Sets the flag on every realized container; each change pushes that container's data into
        /// SelectedItems.
        /// </summary>
        public void SelectAll()
        {
            foreach (var item in this.EnumerateItemsRecursively())
            {
                item.IsMultiSelected = true;
            }
        }

        public void DeSelectAll()
        {
            foreach (var item in this.EnumerateItemsRecursively())
            {
                item.IsMultiSelected = false;
            }
        }

        /// <summary>
        /// Clears hover marks on all realized containers before a new item is marked.
        /// </summary>
        public void DeHoverAll()
        {
            foreach (var item in this.EnumerateItemsRecursively())
            {
                item.IsHovered = false;
            }
        }
        #endregion
        #region Framework Overrides
        /// <summary>
        /// Top-level containers get a reference to this view so their flag changes can update
        /// SelectedItems; nested levels do the same through the item's own override.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeViewItem(this);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (IsTrackingHover)
            {
                // Depth-first order puts a parent before its children, and IsMouseOver is also
                // true on ancestors of the element under the pointer, so the first item with no
                // descendant under the mouse is the innermost one. Example: with the pointer over
                // child C of parent P, P is tested first but C is over, so P is rejected; C, with
                // no realized children, is returned. The result is null when the pointer is over
                // no item.
                HoveredItem = this.EnumerateItemsRecursively().FirstOrDefault(tvi =>
                {
                    if (!tvi.IsMouseOver)
                    {
                        return false;
                    }

                    var childItems = EnumerateItemsRecursively<TreeViewItem>(tvi);

                    // The first test is true when the item has no realized descendant containers,
                    // that is, for a leaf.
                    if (!childItems.Any(x => x is not null) || childItems.OfType<TreeViewItem>().All(x => !x.IsMouseOver))
                    {
                        return true;
                    }

                    return false;
                } );
            }

            base.OnMouseMove( e );
        }

        /// <summary>
        /// Handles keys only when they come from an item container. Up and Down pick the previous
        /// or next realized item in depth-first order, which then only gets focus (Ctrl), extends
        /// the range (Shift) or becomes the single selection (no modifier); other modifier
        /// combinations leave the event unhandled. Ctrl+Space toggles the current item and Ctrl+A
        /// selects everything.
        /// </summary>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.OriginalSource is not MultiSelectTreeViewItem currentContainer)
                return;

            MultiSelectTreeViewItem? targetContainer = null;

            switch (e.Key)
            {
                case Key.Up:
                    targetContainer = GetRelativeItem(currentContainer, -1);
                    break;
                case Key.Down:
                    targetContainer = GetRelativeItem(currentContainer, 1);
                    break;
                case Key.Space when Keyboard.Modifiers == ModifierKeys.Control:
                    ToggleSingleItem(currentContainer);
                    e.Handled = true;
                    break;
                case Key.A when Keyboard.Modifiers == ModifierKeys.Control:
                    SelectAll();
                    e.Handled = true;
                    break;
            }

            // Also reached after Ctrl+Space and Ctrl+A, which set no target, and at the first or
            // last item, where GetRelativeItem returns null.
            if (targetContainer == null)
            {
                return;
            }

            switch (Keyboard.Modifiers)
            {
                // Ctrl+arrow moves focus without changing the selection, so a later Ctrl+Space can
                // toggle the newly focused item.
                case ModifierKeys.Control:
                    targetContainer.Focus();
                    e.Handled = true;
                    break;
                case ModifierKeys.Shift:
                    SelectMultipleItemsContinuously(targetContainer);
                    targetContainer.Focus();
                    e.Handled = true;
                    break;
                case ModifierKeys.None:
                    SelectSingleItem(targetContainer);
                    targetContainer.Focus();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Selection changes on button release. A release whose original source is itself a Button
        /// is skipped, so that button leaves the selection alone. The clicked element is mapped to
        /// its enclosing item; Ctrl toggles, Shift extends the range, and any other modifier state
        /// selects only that item.
        /// </summary>
        protected override void OnPreviewMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.OriginalSource is Button)
            {
                return;
            }

            var treeViewItem = FindParentTreeViewItem(e.OriginalSource);

            if (treeViewItem == null)
            {
                return;
            }

            switch (Keyboard.Modifiers)
            {
                case ModifierKeys.Control:
                    ToggleSingleItem(treeViewItem);
                    break;
                case ModifierKeys.Shift:
                    SelectMultipleItemsContinuously(treeViewItem);
                    break;
                default:
                    SelectSingleItem(treeViewItem);
                    break;
            }
        }

        ///<inheritdoc />
        protected override void OnPreviewMouseRightButtonDown(MouseButtonEventArgs e)
        {
            var treeViewItem = FindParentTreeViewItem(e.OriginalSource);

            if (treeViewItem == null)
            {
                return;
            }

            // A right click inside the current selection keeps it intact, while a right click on
            // an unselected item makes it the only selection; base handling is not invoked.
            if (!treeViewItem.IsMultiSelected)
            {
                SelectSingleItem(treeViewItem);
            }
        }
        #endregion
        #region Method Bodies
        /// <summary>
        /// Returns the realized container a given number of steps away in the flattened depth-first
        /// list, or null when the item is not in that list or the step passes either end. Example:
        /// with the current item at index 0, a step of -1 gives index -1 and returns null. The
        /// whole tree is walked on each call.
        /// </summary>
        [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
        private T? GetRelativeItem<T>(T item, int relativePosition) where T : ItemsControl
        {
            var items = EnumerateItemsRecursively<T>(this).ToArray();
            var index = Array.IndexOf(items, item);

            if (index >= 0)
            {
                var targetIndex = index + relativePosition;

                if (targetIndex >= 0 && targetIndex < items.Length)
                {
                    return items[targetIndex];
                }
            }

            return null;
        }

        /// <summary>
        /// Walks all realized containers of this view in depth-first order.
        /// </summary>
        private IEnumerable<MultiSelectTreeViewItem> EnumerateItemsRecursively() => EnumerateItemsRecursively<MultiSelectTreeViewItem>(this);

        /// <summary>
        /// Keeps container flags in line with changes made to the bound list from outside. Setting
        /// a flag calls back into the container, which only adds or removes data not already in
        /// that state, so the round trip stops after one pass. Matching uses DataContext reference
        /// equality.
        /// </summary>
        private void NotifyCollectionChangedHandler(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in JoinOnDataContext(this.EnumerateItemsRecursively(), e.NewItems!))
                    {
                        item.IsMultiSelected = true;
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var item in JoinOnDataContext(this.EnumerateItemsRecursively(), e.OldItems!))
                    {
                        item.IsMultiSelected = false;
                    }

                    break;
                // Each container is checked against every removed and every added object; one
                // found in both ends up selected, since the added objects are applied second.
                case NotifyCollectionChangedAction.Replace:
                    foreach (var item in this.EnumerateItemsRecursively())
                    {
                        foreach (var oldItem in e.OldItems!)
                        {
                            if (item.DataContext == oldItem)
                            {
                                item.IsMultiSelected = false;
                            }
                        }

                        foreach (var newItem in e.NewItems!)
                        {
                            if (item.DataContext == newItem)
                            {
                                item.IsMultiSelected = true;
                            }
                        }
                    }

                    break;
                case NotifyCollectionChangedAction.Move:
                    // Moving an item does not change which items are selected.
                    break;
                // Reset carries no item lists, so every realized container is recomputed from the
                // current list contents, or cleared when no list is bound.
                case NotifyCollectionChangedAction.Reset:
                    if (SelectedItems is not null)
                    {
                        foreach (var item in this.EnumerateItemsRecursively())
                        {
                            item.IsMultiSelected = SelectedItems.Contains(item.DataContext);
                        }
                    }
                    else
                    {
                        DeSelectAll();
                    }

                    break;
            }
        }
        #endregion
        #region Static Method Bodies
        /// <summary>
        /// Moves the collection-change subscription from the old list to the new one through the
        /// weak event manager, so the list does not hold a strong reference to this view. A list
        /// that does not raise change notifications is used without a subscription.
        /// </summary>
        private static void OnSelectedItemsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var multiSelectTreeView = (MultiSelectTreeView)d;

            if (e.OldValue is INotifyCollectionChanged oldCollection)
            {
                CollectionChangedEventManager.RemoveHandler(oldCollection, multiSelectTreeView.NotifyCollectionChangedHandler);
            }

            if (e.NewValue is INotifyCollectionChanged newCollection)
            {
                CollectionChangedEventManager.AddHandler(newCollection, multiSelectTreeView.NotifyCollectionChangedHandler);
            }
        }

        /// <summary>
        /// Clears every hover mark when tracking is switched either on or off.
        /// </summary>
        private static void OnIsTrackingHoverChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var multiSelectTreeView = (MultiSelectTreeView)d;

            foreach (var item in multiSelectTreeView.EnumerateItemsRecursively())
            {
                item.IsHovered = false;
            }
        }

        /// <summary>
        /// Marks the new hovered item only when its data is an ExecutableStep with EnableStatus
        /// true, clearing all other marks first; for null or any other item, the existing marks are
        /// left as they are.
        /// </summary>
        private static void OnHoveredItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MultiSelectTreeView multiSelectTreeView)
            {
                var item = multiSelectTreeView.HoveredItem;

                if (item is not null && item.DataContext is ExecutableStep step && step.EnableStatus)
                {
                    multiSelectTreeView.DeHoverAll();
                    item.IsHovered = true;
                }
            }
        }

        /// <summary>
        /// Yields realized containers of type T in depth-first pre-order, each parent before its
        /// children. An item whose container has not been generated gives null from
        /// ContainerFromIndex and is skipped along with its subtree. Enumeration is lazy, so the
        /// tree is read as it stands while the caller iterates.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [SuppressMessage("ReSharper", "ReplaceSliceWithRangeIndexer")]
        [SuppressMessage("ReSharper", "PossiblyImpureMethodCallOnReadonlyVariable")]
        private static IEnumerable<T> EnumerateItemsRecursively<T>(ItemsControl parentItem) where T : ItemsControl
        {
            for (var i = 0; i < parentItem.Items.Count; ++i)
            {
                DependencyObject uiContainer = parentItem.ItemContainerGenerator.ContainerFromIndex(i);

                if (uiContainer is not T multiSelectTreeViewItem)
                {
                    continue;
                }

                yield return multiSelectTreeViewItem;

                foreach (var item in EnumerateItemsRecursively<T>(multiSelectTreeViewItem))
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Maps an event source to the item that contains it in the visual tree; a source that is
        /// not a DependencyObject gives null.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static MultiSelectTreeViewItem? FindParentTreeViewItem(object? eventSource)
        {
            return eventSource is not DependencyObject ancestor ? null : ancestor.FindVisualAncestor<MultiSelectTreeViewItem>();
        }

        /// <summary>
        /// Yields each element whose DataContext is reference-equal to one of the data items, in
        /// the elements' order. An element is yielded once per matching entry, so a duplicated data
        /// item yields it twice. dataItems is enumerated again for every element.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static IEnumerable<T> JoinOnDataContext<T>(IEnumerable<T> elements, IEnumerable dataItems) where T : FrameworkElement
        {
            foreach (var element in elements)
            {
                foreach (var dataItem in dataItems)
                {
                    if (element.DataContext == dataItem)
                    {
                        yield return element;
                    }
                }
            }
        }
        #endregion
        #region Private Fields
        /// <summary>
        /// Fixed end of Shift ranges. It starts null, is set by SelectSingleItem or by a toggle
        /// that selects while none is set, and is cleared when a toggle leaves the bound list
        /// empty.
        /// </summary>
        private MultiSelectTreeViewItem _anchorItem = null!;
        #endregion
    }
}
