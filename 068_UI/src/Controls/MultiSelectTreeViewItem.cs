/*
 * Item container for the multi-select tree that keeps its IsMultiSelected flag and the owning
 * view's SelectedItems list in step. A change to the flag adds or removes the container's data in
 * that list, and a new DataContext re-reads the flag from the list. Every container at any depth
 * holds the same root view, passed down when nested containers are generated. IsHovered is a plain
 * flag that the view sets and clears.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;

namespace UI.Controls
{
    public class MultiSelectTreeViewItem : TreeViewItem
    {
        #region Constructor
        /// <summary>
        /// Only code in this assembly, such as the view's container override, can create items, and
        /// each one is bound to a view.
        /// </summary>
        internal MultiSelectTreeViewItem(MultiSelectTreeView treeView)
        {
            _treeView = treeView;
        }
        #endregion
        #region Framework Overrides
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultiSelectTreeViewItem( _treeView );
        }

        /// <summary>
        /// Registers the flag with a change callback and overrides DataContext metadata for this
        /// type, so a change of data triggers a resync with the list.
        /// </summary>
        static MultiSelectTreeViewItem()
        {
            IsMultiSelectedProperty =
                DependencyProperty.Register(nameof(IsMultiSelected),
                                            typeof(bool),
                                            typeof(MultiSelectTreeViewItem),
                                            new FrameworkPropertyMetadata(false, OnIsMultiSelectedChanged));
            IsHoveredProperty =
                DependencyProperty.Register(nameof(IsHovered),
                                            typeof(bool),
                                            typeof(MultiSelectTreeViewItem),
                                            new FrameworkPropertyMetadata(false));

            DefaultStyleKeyProperty
               .OverrideMetadata(typeof(MultiSelectTreeViewItem),
                                 new FrameworkPropertyMetadata(typeof(MultiSelectTreeViewItem)));
            DataContextProperty
               .OverrideMetadata(typeof(MultiSelectTreeViewItem),
                                 new FrameworkPropertyMetadata(null,
                                                               OnDataContextChanged));
        }

        /// <summary>
        /// Reads the selection state for the new data from the view's list; when the list or the
        /// new data is null, the flag keeps its previous value. Setting the flag here runs the flag
        /// callback, which finds the list already matching and leaves it unchanged.
        /// </summary>
        protected static void OnDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var multiSelectTreeViewItem = (MultiSelectTreeViewItem)d;
            var multiSelectTreeView = multiSelectTreeViewItem._treeView;

            if (multiSelectTreeView.SelectedItems is not null && e.NewValue is not null)
            {
                multiSelectTreeViewItem.IsMultiSelected = multiSelectTreeView.SelectedItems.Contains(e.NewValue);
            }
        }

        /// <summary>
        /// Mirrors the flag into the list using the container's current data. The Contains checks
        /// keep the list free of duplicates and stop the list's own change notifications from
        /// echoing back. Example: selecting a container whose data is X adds X once; selecting a
        /// second container with the same X adds nothing. With no list or no data, nothing is
        /// recorded.
        /// </summary>
        private static void OnIsMultiSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var multiSelectTreeViewItem = (MultiSelectTreeViewItem)d;
            IList? items = multiSelectTreeViewItem._treeView.SelectedItems;
            object? data;

            if (items is null || (data = multiSelectTreeViewItem.DataContext) is null)
            {
                return;
            }

            if (e.NewValue is true)
            {
                if (!items.Contains(data))
                {
                    items.Add(data);
                }
            }
            else if (e.NewValue is false)
            {
                if (items.Contains(data))
                {
                    items.Remove(data);
                }
            }
        }
        #endregion
        #region Semi-Public API
        /// <summary>
        /// Yields the given item if asked, then all descendant containers of type T in depth-first
        /// pre-order. As a side effect it expands every visited item and forces template
        /// application and, when needed, a layout pass, so collapsed children get containers before
        /// the walk; the subtree is left expanded.
        /// </summary>
        protected IEnumerable<T> EnumerateItemsRecursively<T>(T container, bool includeContainer)
            where T : TreeViewItem
        {
            // Unexpanded items do not create containers and/or panels.
            container.IsExpanded = true;
            container.ApplyTemplate();

            var        itemsPresenter  = (ItemsPresenter?)container.Template.FindName("ItemsHost", container);
            Panel      itemPanel;

            if (itemsPresenter != null)
            {
                itemsPresenter.ApplyTemplate();
            }
            else
            {
                // When the template has no part named ItemsHost, the first ItemsPresenter in the
                // visual tree is used instead.
                itemsPresenter = container.FindVisualChild<ItemsPresenter>();
                // On the first call after putting MultiSelectTreeView into an existent control tree
                // the itemsPresenter is null.
                if (itemsPresenter == null)
                {
                    container.UpdateLayout();
                    itemsPresenter = container.FindVisualChild<ItemsPresenter>();
                }
            }

            itemPanel = (Panel)VisualTreeHelper.GetChild(itemsPresenter, 0);
            UIElementCollection containerUiContainers = itemPanel.Children;

            if (includeContainer)
            {
                yield return container;
            }

            for (var i = 0; i < container.Items.Count; ++i)
            {
                DependencyObject uiContainer = container.ItemContainerGenerator.ContainerFromIndex(i);

                if (uiContainer is not T multiSelectTreeViewItem)
                {
                    continue;
                }

                yield return multiSelectTreeViewItem;

                // Recursion passes false because each child was already yielded just above.
                foreach (var item in EnumerateItemsRecursively(multiSelectTreeViewItem, includeContainer: false))
                {
                    yield return item;
                }
            }
        }
        #endregion
        #region Dependency Properties
        public static readonly DependencyProperty IsMultiSelectedProperty;

        public bool IsMultiSelected
        {
            get => (bool)GetValue(IsMultiSelectedProperty);
            set => SetValue(IsMultiSelectedProperty, value);
        }

        public static readonly DependencyProperty IsHoveredProperty;

        public bool IsHovered
        {
            get => (bool)GetValue(IsHoveredProperty);
            set => SetValue(IsHoveredProperty, value);
        }
        #endregion
        #region Private Fields
        /// <summary>
        /// Root view shared by all levels, read for its SelectedItems list.
        /// </summary>
        private readonly MultiSelectTreeView _treeView;
        #endregion
    }
}
