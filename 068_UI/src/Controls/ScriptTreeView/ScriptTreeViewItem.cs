/*
 * Container for one step of a script tree: each item wires itself to its tree view, a shared
 * tree-item store and a zoomable scroll panel when loaded, and unwires when unloaded. On load it
 * registers the child containers already generated and then itself in the store, and keeps the
 * store in step with adds and removes in its items source. Template parts fetched in
 * OnApplyTemplate drive hover flags, header height and minimum width, a highlight fade used by
 * BringIntoViewAnimated, and a go-to button that scrolls to a target step. Child containers are
 * built with the same tree view, stores and service, so the whole hierarchy shares them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using ReactiveUI;
using UI.Controls.ScriptTreeView.GoToArrows.Models;
using UI.Controls.ScriptTreeView.GoToArrows.Services;
using UI.Controls.ScriptTreeView.GoToArrows.Stores;

namespace UI.Controls.ScriptTreeView;

/// <summary>
/// Represents a selectable item inside a <see cref="TreeView"/>.
/// </summary>
[TemplatePart(Name = SelectionBorderPartName, Type = typeof(Border))]
[TemplatePart(Name = HighlightBorderPartName, Type = typeof(Border))]
[TemplatePart(Name = ExpanderButtonPartName, Type = typeof(ToggleButton))]
[TemplatePart(Name = HeaderPartName, Type = typeof(ContentPresenter))]
[TemplatePart(Name = SelectGoToTargetButtonPartName, Type = typeof(RaldeVoButton))]
[TemplatePart(Name = HeaderCanvasPartName, Type = typeof(Canvas))]
[TemplatePart(Name = ContainerBorderPartName, Type = typeof(Border))]
public sealed class ScriptTreeViewItem : MultiSelectTreeViewItem
{
    #region Read-only Dependency Property Keys
    /// <summary>
    /// Read-only keys: only this class can set these values, through the private setters below.
    /// IsLastChild and IsChild are recomputed when visual children change, the hover flags on mouse
    /// moves, and HeaderActualHeight from the selection border's size.
    /// </summary>
    public static readonly DependencyPropertyKey IsLastChildPropertyKey =
        DependencyProperty.RegisterReadOnly("IsLastChild", typeof(bool), typeof(ScriptTreeViewItem), new FrameworkPropertyMetadata(false));

    public static readonly DependencyPropertyKey IsChildPropertyKey =
        DependencyProperty.RegisterReadOnly("IsChild", typeof(bool), typeof(ScriptTreeViewItem), new FrameworkPropertyMetadata(false));

    public static readonly DependencyPropertyKey IsMouseOverHeaderPropertyKey =
        DependencyProperty.RegisterReadOnly("IsMouseOverHeader", typeof(bool), typeof(ScriptTreeViewItem), new FrameworkPropertyMetadata(false));

    public static readonly DependencyPropertyKey IsMouseOverLeftContainerBorderPropertyKey =
        DependencyProperty.RegisterReadOnly("IsMouseOverLeftContainerBorder", typeof(bool), typeof(ScriptTreeViewItem), new FrameworkPropertyMetadata(false));

    /// <summary>
    /// Selection border height plus its top and bottom margins, so templates can size against the
    /// full header band.
    /// </summary>
    public static readonly DependencyPropertyKey HeaderActualHeightPropertyKey =
        DependencyProperty.RegisterReadOnly("HeaderActualHeight", typeof(double), typeof(ScriptTreeViewItem),
                                            new FrameworkPropertyMetadata(0.0));


    #endregion

    #region Dependency Properties

    public static readonly DependencyProperty FooterTemplateProperty =
        DependencyProperty.Register("FooterTemplate", typeof(DataTemplate), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty HeaderTitleProperty =
        DependencyProperty.Register("HeaderTitle", typeof(string), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty FooterTitleProperty =
        DependencyProperty.Register("FooterTitle", typeof(string), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty GoToTargetIdProperty =
        DependencyProperty.Register("GoToTargetId", typeof(string), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty IdProperty =
        DependencyProperty.Register("Id", typeof(string), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty GlobalIndexProperty =
        DependencyProperty.Register("GlobalIndex", typeof(int), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(0));

    public static readonly DependencyProperty IsGoToProperty =
        DependencyProperty.Register("IsGoTo", typeof(bool), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsExecutableStepProperty =
        DependencyProperty.Register("IsExecutableStep", typeof(bool), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsEffectivelyEnabledProperty =
        DependencyProperty.Register("IsEffectivelyEnabled", typeof(bool), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty GoToArrowDataProperty =
        DependencyProperty.Register("GoToArrowData", typeof(GoToArrowModel), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    /// <summary>
    /// Kept in step with the template's selection border Background through a ReactiveUI binding
    /// set up in SetTemplateBindings.
    /// </summary>
    public static readonly DependencyProperty SelectionBackgroundProperty =
        DependencyProperty.Register("SelectionBackground", typeof(Brush), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty IsMouseOverSelectTargetButtonProperty =
        DependencyProperty.Register("IsMouseOverSelectTargetButton", typeof(bool), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty MouseHoverBorderBrushProperty =
        DependencyProperty.Register("MouseHoverBorderBrush", typeof(Brush), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(null));

    public static readonly DependencyProperty IsCompactModeProperty =
        DependencyProperty.Register("IsCompactMode", typeof(bool), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsExecutingProperty =
        DependencyProperty.Register("IsExecuting", typeof(bool), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(false));

    public static readonly DependencyProperty IsAnyChildExecutingProperty =
        DependencyProperty.Register("IsAnyChildExecuting", typeof(bool), typeof(ScriptTreeViewItem),
                                    new FrameworkPropertyMetadata(false));

    #endregion

    #region Constructors

    static ScriptTreeViewItem()
    {
        // Points the default style lookup at this type so its own theme style applies instead of
        // the base tree item style.
        FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ScriptTreeViewItem), new FrameworkPropertyMetadata(typeof(ScriptTreeViewItem)));
        // Hooks OnDataContextChanged as a DataContext change callback for this type.
        FrameworkElement.DataContextProperty.OverrideMetadata(typeof(ScriptTreeViewItem), new FrameworkPropertyMetadata(null, OnDataContextChanged));
    }

    /// <summary>
    /// The tree view, stores and service passed here are handed on unchanged to every child
    /// container created by GetContainerForItemOverride.
    /// </summary>
    public ScriptTreeViewItem(ScriptTreeView treeView, TreeItemsStore treeItemsStore, GoToArrowsStore goToArrowsStore, GoToArrowsRepositionService goToArrowsRepositionService) : base(treeView)
    {
        _treeView = treeView;
        _treeItemsStore = treeItemsStore;
        _goToArrowsStore = goToArrowsStore;
        _goToArrowsRepositionService = goToArrowsRepositionService;
        // Descriptors let the item observe ItemsSource, Header and the scroll viewer's
        // ViewportWidth through AddValueChanged, since these properties raise no CLR change
        // events; the handlers are attached in SetBindings.
        _itemsSourceDP = DependencyPropertyDescriptor.FromProperty(ItemsSourceProperty, typeof(ScriptTreeViewItem));
        _headerDP = DependencyPropertyDescriptor.FromProperty(HeaderProperty, typeof(ScriptTreeViewItem));
        _parentScrollViewportWidthDP = DependencyPropertyDescriptor.FromProperty(ScrollViewer.ViewportWidthProperty, typeof(ScrollViewer));

        // Two eased keyframes at 750 ms and 1500 ms; their target values are left at default here
        // and set to 1 and 0 in BringIntoViewAnimated, giving a fade in and then out of the
        // highlight border.
        _highlightAnimation = new DoubleAnimationUsingKeyFrames { KeyFrames = new DoubleKeyFrameCollection { new SplineDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(750), KeySpline = new KeySpline(.25, 1, .05, 1) }, new SplineDoubleKeyFrame { KeyTime = TimeSpan.FromMilliseconds(1500), KeySpline = new KeySpline(.25, 1, .05, 1) } } };

        // All event and binding setup waits for Loaded and is torn down on Unloaded, so an item
        // that is unloaded and loaded again can attach once more.
        Loaded += HandleLoaded;
        Unloaded += HandleUnloaded;
    }

    #endregion

    #region Properties

    public bool IsLastChild
    {
        get => (bool)GetValue(IsLastChildPropertyKey.DependencyProperty);
        private set => SetValue(IsLastChildPropertyKey, value);
    }

    public bool IsChild
    {
        get => (bool)GetValue(IsChildPropertyKey.DependencyProperty);
        private set => SetValue(IsChildPropertyKey, value);
    }

    public bool IsMouseOverHeader
    {
        get => (bool)GetValue(IsMouseOverHeaderPropertyKey.DependencyProperty);
        private set => SetValue(IsMouseOverHeaderPropertyKey, value);
    }

    public bool IsMouseOverLeftContainerBorder
    {
        get => (bool)GetValue(IsMouseOverLeftContainerBorderPropertyKey.DependencyProperty);
        private set => SetValue(IsMouseOverLeftContainerBorderPropertyKey, value);
    }

    public double HeaderActualHeight
    {
        get => (double) GetValue(HeaderActualHeightPropertyKey.DependencyProperty);
        private set => SetValue(HeaderActualHeightPropertyKey, value);
    }

    public DataTemplate FooterTemplate
    {
        get => (DataTemplate)GetValue(FooterTemplateProperty);
        set => SetValue(FooterTemplateProperty, value);
    }

    public string HeaderTitle
    {
        get => (string)GetValue(HeaderTitleProperty);
        set => SetValue(HeaderTitleProperty, value);
    }

    public string FooterTitle
    {
        get => (string)GetValue(FooterTitleProperty);
        set => SetValue(FooterTitleProperty, value);
    }

    public string GoToTargetId
    {
        get => (string)GetValue(GoToTargetIdProperty);
        set => SetValue(GoToTargetIdProperty, value);
    }

    public string Id
    {
        get => (string)GetValue(IdProperty);
        set => SetValue(IdProperty, value);
    }

    public int GlobalIndex
    {
        get => (int)GetValue(GlobalIndexProperty);
        set => SetValue(GlobalIndexProperty, value);
    }

    public bool IsGoTo
    {
        get => (bool)GetValue(IsGoToProperty);
        set => SetValue(IsGoToProperty, value);
    }

    public bool IsExecutableStep
    {
        get => (bool)GetValue(IsExecutableStepProperty);
        set => SetValue(IsExecutableStepProperty, value);
    }

    public bool IsEffectivelyEnabled
    {
        get => (bool) GetValue(IsEffectivelyEnabledProperty);
        set => SetValue(IsEffectivelyEnabledProperty, value);
    } 

    public GoToArrowModel GoToArrowData
    {
        get => (GoToArrowModel)GetValue(GoToArrowDataProperty);
        set => SetValue(GoToArrowDataProperty, value);
    }

    public Brush SelectionBackground
    {
        get => (Brush)GetValue(SelectionBackgroundProperty);
        set => SetValue(SelectionBackgroundProperty, value);
    }

    public bool IsMouseOverSelectTargetButton
    {
        get => (bool)GetValue(IsMouseOverSelectTargetButtonProperty);
        set => SetValue(IsMouseOverSelectTargetButtonProperty, value);
    }

    public Brush MouseHoverBorderBrush
    {
        get => (Brush)GetValue(MouseHoverBorderBrushProperty);
        set => SetValue(MouseHoverBorderBrushProperty, value);
    }

    public bool IsCompactMode
    {
        get => (bool)GetValue(IsCompactModeProperty);
        set => SetValue(IsCompactModeProperty, value);
    }

    public bool IsExecuting
    {
        get => (bool)GetValue(IsExecutingProperty);
        set => SetValue(IsExecutingProperty, value);
    }

    public bool IsAnyChildExecuting
    {
        get => (bool)GetValue(IsAnyChildExecutingProperty);
        set => SetValue(IsAnyChildExecutingProperty, value);
    }

    /// <summary>
    /// Last header that was neither null nor WPF's disconnected-item placeholder, kept by
    /// HandleHeaderPropertyChanged so callers can still read the item's data after its container is
    /// detached.
    /// </summary>
    internal object PreviousHeader => _previousHeader;

    #endregion

    #region Public Methods

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // A new template replaces the part instances, so subscriptions on the old parts are
        // disposed before the new ones are fetched.
        RemoveTemplateBindings();

        // GetTemplateChild returns null for a part the template lacks, and the code that uses each
        // part checks for null first.
        _selectionBorder = (Border)GetTemplateChild(SelectionBorderPartName);
        _highlightBorder = (Border)GetTemplateChild(HighlightBorderPartName);
        _expanderButton = (ToggleButton)GetTemplateChild(ExpanderButtonPartName);
        _headerContentPresenter = (ContentPresenter)GetTemplateChild(HeaderPartName);
        _selectGoToTargetButton = (RaldeVoButton)GetTemplateChild(SelectGoToTargetButtonPartName);
        _headerCanvas = (Canvas)GetTemplateChild(HeaderCanvasPartName);
        _containerBorder = (Border)GetTemplateChild(ContainerBorderPartName);

        // SetTemplateBindings does nothing until this flag is set, so a Loaded event that arrives
        // before the template exists binds nothing and the call below does the work.
        _isTemplateApplied = true;
        
        SetTemplateBindings();
    }

    #endregion

    #region Private and Protected Methods

    /// <summary>
    /// The flag makes repeated Loaded events attach each handler only once.
    /// </summary>
    private void SetBindings()
    {
        if (_isBindingsSet)
        {
            return;
        }
        SizeChanged += HandleSizeChanged;
        MouseMove += HandleMouseMove;
        MouseLeave += HandleMouseLeave;
        _itemsSourceDP.AddValueChanged(this, HandleItemsSourcePropertyChanged);
        // Called once directly so the current ItemsSource collection is hooked, not only
        // collections assigned later.
        HandleItemsSourcePropertyChanged(this, EventArgs.Empty);
        _headerDP.AddValueChanged(this, HandleHeaderPropertyChanged);

        // The zoom panel may be absent; viewport and zoom changes are then not tracked, and
        // RemoveBindings makes the same check before detaching.
        if (_treeView.ScrollDragZoomPanel is not null)
        {
            _parentScrollViewportWidthDP.AddValueChanged(_treeView.ScrollDragZoomPanel.ScrollViewer, HandleViewportWidthChanged);
            _treeView.ScrollDragZoomPanel.ZoomLevelChanged += HandleZoomLevelChanged;
        }
        _isBindingsSet = true;
    }

    /// <summary>
    /// Mirror of SetBindings; the flag keeps an unload without a prior load from detaching
    /// anything.
    /// </summary>
    private void RemoveBindings()
    {
        if (!_isBindingsSet)
        {
            return;
        }
        SizeChanged -= HandleSizeChanged;
        MouseMove -= HandleMouseMove;
        MouseLeave -= HandleMouseLeave;
        _itemsSourceDP.RemoveValueChanged(this, HandleItemsSourcePropertyChanged);
        _headerDP.RemoveValueChanged(this, HandleHeaderPropertyChanged);

        if (_treeView.ScrollDragZoomPanel is not null)
        {
            _parentScrollViewportWidthDP.RemoveValueChanged(_treeView.ScrollDragZoomPanel.ScrollViewer, HandleViewportWidthChanged);
            _treeView.ScrollDragZoomPanel.ZoomLevelChanged -= HandleZoomLevelChanged;
        }
        _isBindingsSet = false;
    }

    /// <summary>
    /// Needs both an applied template and no active template bindings; it is called from
    /// OnApplyTemplate and HandleLoaded, and whichever runs second with both conditions met does
    /// the binding.
    /// </summary>
    private void SetTemplateBindings()
    {
        if (_isTemplateBindingsSet || !_isTemplateApplied)
        {
            return;
        }
        // A fresh container each time, because RemoveTemplateBindings disposes the previous one
        // and a disposed CompositeDisposable immediately disposes anything added to it.
        _templateBindingsDisposables = new CompositeDisposable();

        if (_selectionBorder is not null)
        {
            // Copies the border's Background into SelectionBackground on the main thread scheduler
            // whenever it changes.
            _selectionBorder.WhenAnyValue(x => x.Background)
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .BindTo(this, x => x.SelectionBackground)
                            .DisposeWith(_templateBindingsDisposables);
            _selectionBorder.SizeChanged += HandleSelectionBorderSizeChanged;
        }
        if (_selectGoToTargetButton is not null)
        {
            // The button is shown only when arrow data exists and its TargetGlobalIndex is neither
            // null nor 0; for example an index of 4 shows it, while 0 or no model collapses it.
            this.WhenAnyValue(x => x.GoToArrowData,
                              x => x.GoToArrowData.TargetGlobalIndex,
                              (arrowData, targetGlobalIndex) => (arrowData, targetGlobalIndex))
                                   .Select(x =>
                                                   {
                                                       if (x.arrowData != null && x.targetGlobalIndex != null && x.targetGlobalIndex != 0)
                                                       {
                                                           return Visibility.Visible;
                                                       }

                                                       return Visibility.Collapsed;
                                                   })
                                   .BindTo(_selectGoToTargetButton, x => x.Visibility)
                                   .DisposeWith(_templateBindingsDisposables);
            _selectGoToTargetButton.Click += HandleSelectGoToTargetButtonClick;
            // The button's size takes part in the header's width, so its size changes recompute
            // the minimum width.
            _selectGoToTargetButton.SizeChanged += HandleSelectGoToTargetButtonSizeChanged;
        }
        _isTemplateBindingsSet = true;
    }

    /// <summary>
    /// Detaches the handlers added to template parts, disposes the reactive subscriptions and
    /// clears the flag so SetTemplateBindings can bind again.
    /// </summary>
    private void RemoveTemplateBindings()
    {
        if (!_isTemplateBindingsSet)
        {
            return;
        }

        if (_selectionBorder is not null)
        {
            _selectionBorder.SizeChanged -= HandleSelectionBorderSizeChanged;
        }
        if (_selectGoToTargetButton is not null)
        {
            _selectGoToTargetButton.Click -= HandleSelectGoToTargetButtonClick;
            _selectGoToTargetButton.SizeChanged -= HandleSelectGoToTargetButtonSizeChanged;
        }
        _templateBindingsDisposables?.Dispose();
        _isTemplateBindingsSet = false;
    }

    /// <summary>
    /// Scrolls this item into view through the zoom panel, then plays the highlight: opacity eases
    /// from its current value to 1 by 750 ms and back to 0 by 1500 ms. The null-conditional calls
    /// skip each step when the tree view, panel or highlight part is missing.
    /// </summary>
    public void BringIntoViewAnimated()
    {
        _treeView?.ScrollDragZoomPanel?.BringChildItemIntoView(this);
        _highlightAnimation.KeyFrames[0].Value = 1;
        _highlightAnimation.KeyFrames[1].Value = 0;
        _highlightBorder?.BeginAnimation(OpacityProperty, _highlightAnimation);
    }

    /// <summary>
    /// Children share this item's tree view, stores and service, so nested items register in the
    /// same TreeItemsStore.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride()
    {
        return new ScriptTreeViewItem(_treeView, _treeItemsStore, _goToArrowsStore, _goToArrowsRepositionService);
    }

    /// <summary>
    /// Both flags depend on this item's place among its ancestors and are recomputed each time its
    /// own visual children change, for example when its template is applied.
    /// </summary>
    protected override void OnVisualChildrenChanged(DependencyObject visualAdded, DependencyObject visualRemoved)
    {
        base.OnVisualChildrenChanged(visualAdded, visualRemoved);

        SetIsLastChild();
        SetIsChild();
    }

    /// <summary>
    /// Compares this container with the one generated for the parent's last item; for a parent with
    /// 3 items, the container of items[2] gets true.
    /// </summary>
    private void SetIsLastChild()
    {
        ScriptTreeViewItem parent = GetParent();

        if (parent is null)
        {
            IsLastChild = false;
            return;
        }

        ItemContainerGenerator containerGenerator = parent.ItemContainerGenerator;
        ItemCollection items = parent.Items;

        IsLastChild = containerGenerator.ContainerFromItem(items[items.Count - 1]) == this;

        // When an item is appended, the sibling that was last before it, at index Count - 2, has
        // its flag cleared; with 3 items, the container at index 1 is set to false.
        if (parent.Items.Count < 2)
        {
            return;
        }

        if (parent.ItemContainerGenerator.ContainerFromIndex(parent.Items.Count - 2) is ScriptTreeViewItem previousSibling)
        {
            previousSibling.IsLastChild = false;
        }
    }

    /// <summary>
    /// True for any item nested under another ScriptTreeViewItem, false for items directly under
    /// the tree view.
    /// </summary>
    private void SetIsChild()
    {
        if (GetParent() is not null)
        {
            IsChild = true;
            return;
        }
        IsChild = false;
    }

    /// <summary>
    /// Walks up the visual tree and returns the nearest ScriptTreeViewItem ancestor; reaching the
    /// ScriptTreeView or the root first yields null, so top-level items have no parent.
    /// </summary>
    private ScriptTreeViewItem GetParent()
    {
        for (DependencyObject parent = VisualTreeHelper.GetParent(this); parent is not null; parent = VisualTreeHelper.GetParent(parent))
        {
            if (parent is ScriptTreeViewItem item)
            {
                return item;
            }

            if (parent is ScriptTreeView)
            {
                return null;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the outermost ScriptTreeViewItem between this item and the ScriptTreeView, or this
    /// item itself when it sits directly under the tree view or has no visual parent.
    /// </summary>
    internal ScriptTreeViewItem GetTopLevelParent()
    {
        DependencyObject parent = VisualTreeHelper.GetParent(this);

        if (parent is ScriptTreeView || parent is null)
        {
            return this;
        }

        DependencyObject previousValue = this;

        // previousValue is overwritten by every item ancestor on the way up, so after the loop it
        // holds the last one seen before the tree view.
        while (parent is not ScriptTreeView)
        {
            if (parent is ScriptTreeViewItem)
            {
                previousValue = parent;
            }

            parent = VisualTreeHelper.GetParent(parent);
        }
        return (ScriptTreeViewItem)previousValue;
    }

    /// <summary>
    /// Lazily yields this item first, then each ancestor item up to the top level, using GetParent
    /// at each step.
    /// </summary>
    internal IEnumerable<ScriptTreeViewItem> EnumerateParents()
    {
        yield return this;

        ScriptTreeViewItem parent = GetParent();

        while (parent is not null)
        {
            yield return parent;

            parent = parent.GetParent();
        }
    }


    /// <summary>
    /// async void because it is an event handler. Adds register each new item's container after a
    /// Loaded-priority dispatch, one item at a time; removes take the data items out of the store
    /// right away. Other actions such as Reset, Replace or Move are not handled here.
    /// </summary>
    private async void HandleItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems is not null)
        {
            foreach (object item in e.NewItems)
            {
                await AddTreeItemToStoreAsync(item);
            }
            return;
        }

        if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems is not null)
        {
            foreach (object item in e.OldItems)
            {
                // Removal passes the data item, not its container, to the store.
                _treeItemsStore.Remove(item);
            }
        }
    }

    private void HandleSelectionBorderSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (_selectionBorder is not null)
        {  
            // With an actual height of 24 and margins of 2 on top and bottom, HeaderActualHeight
            // becomes 28.
            HeaderActualHeight = _selectionBorder.ActualHeight + _selectionBorder.Margin.Top + _selectionBorder.Margin.Bottom;
        }
    }

    /// <summary>
    /// Looks up the go-to target step inside the arrow's target tree item by its id and, if one is
    /// found, scrolls to it and flashes its highlight.
    /// </summary>
    private void HandleSelectGoToTargetButtonClick(object sender, RoutedEventArgs e)
    {
        if (GoToArrowData.GoToDependency.TargetStepId is null)
        {
            return;
        }

        ScriptTreeViewItem actualTargetTreeItem = GoToArrowData.TargetTreeItem?.GetChildItemFromId(GoToArrowData.GoToDependency.TargetStepId);

        if (actualTargetTreeItem == null)
        {
            return;
        }

        // Deferred to Loaded priority so pending layout work is processed before the scroll and
        // highlight run.
        Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () => actualTargetTreeItem.BringIntoViewAnimated());
    }

    private void HandleSelectGoToTargetButtonSizeChanged(object sender, SizeChangedEventArgs e)
    {
        AdjustHeaderMinWidth();
    }

    /// <summary>
    /// Both hover flags are recomputed from the current pointer position on every move within the
    /// item.
    /// </summary>
    private void HandleMouseMove(object sender, MouseEventArgs e)
    {
        SetIsMouseOverHeader();
        SetIsMouseOverLeftContainerBorder();
    }

    /// <summary>
    /// Leaving the item clears both flags, since no further MouseMove will arrive to reset them.
    /// </summary>
    private void HandleMouseLeave(object sender, MouseEventArgs e)
    {
        IsMouseOverHeader = false;
        IsMouseOverLeftContainerBorder = false;
    }

    /// <summary>
    /// Binds first so collection changes are tracked, then registers the children already in
    /// ItemsSource and finally this item itself. The items are copied with ToList so the loop is
    /// not affected if the collection changes during the awaits.
    /// </summary>
    private async void HandleLoaded(object sender, RoutedEventArgs e)
    {
        SetBindings();
        SetTemplateBindings();

        if (ItemsSource is not null)
        {
            foreach (object item in ItemsSource.Cast<object>().ToList())
            {
                await AddTreeItemToStoreAsync(item);
            }
        }
        AdjustHeaderMinWidth();

        _treeItemsStore.AddOrReplace(this);
    }

    /// <summary>
    /// The collection handler is detached directly here; on the next load SetBindings calls
    /// HandleItemsSourcePropertyChanged, which attaches it again.
    /// </summary>
    private void HandleUnloaded(object sender, RoutedEventArgs e)
    {
        RemoveBindings();
        RemoveTemplateBindings();

        if (ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
        {
            notifyCollectionChanged.CollectionChanged -= HandleItemsSourceCollectionChanged;
        }
    }

    /// <summary>
    /// Item size, viewport width and zoom level each trigger a fresh header minimum width, as do
    /// the two handlers below.
    /// </summary>
    private void HandleSizeChanged(object sender, SizeChangedEventArgs e)
    {
        AdjustHeaderMinWidth();
    }

    private void HandleViewportWidthChanged(object sender, EventArgs e)
    {
        AdjustHeaderMinWidth();
    }

    private void HandleZoomLevelChanged()
    {
        AdjustHeaderMinWidth();
    }

    /// <summary>
    /// The header counts as hovered when the pointer, in the selection border's own coordinates,
    /// lies within the border's actual size.
    /// </summary>
    private void SetIsMouseOverHeader()
    {
        if (_selectionBorder is null)
        {
            return;
        }

        Point mousePosition = Mouse.GetPosition(_selectionBorder);
        Rect headerBound = new(new Point(0, 0), new Point(_selectionBorder.ActualWidth, _selectionBorder.ActualHeight));

        if (headerBound.Contains(mousePosition))
        {
            IsMouseOverHeader = true;
            return;
        }

        IsMouseOverHeader = false;
    }

    private void SetIsMouseOverLeftContainerBorder()
    {
        if (_containerBorder is null)
        {
            return;
        }

        Point mousePosition = Mouse.GetPosition(_containerBorder);
        // A band LeftContainerBorderMouseHoverRange wide on each side of the left edge: with the
        // range 5 it spans x from -5 to 5 over the border's full height, so x = 3 counts as
        // hovering and x = 8 does not.
        Rect leftContainerBorderBound = new(-LeftContainerBorderMouseHoverRange, 0, LeftContainerBorderMouseHoverRange * 2, _containerBorder.ActualHeight);

        if (leftContainerBorderBound.Contains(mousePosition))
        {
            IsMouseOverLeftContainerBorder = true;
            return;
        }

        IsMouseOverLeftContainerBorder = false;
    }

    /// <summary>
    /// Measures the header with unbounded space to get its natural width, then caps the canvas
    /// minimum at HeaderMinWidth: a natural width of 500 gives 350, one of 200 gives 200.
    /// </summary>
    private void AdjustHeaderMinWidth()
    {
        if (_headerContentPresenter is null || _headerCanvas is null)
        {
            return;
        }
        _headerContentPresenter.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        _headerCanvas.MinWidth = Math.Min(_headerContentPresenter.DesiredSize.Width, HeaderMinWidth);
    }

    /// <summary>
    /// The container for a new item may not exist yet, so the lookup is queued at Loaded priority
    /// and awaited; items with no generated container are skipped.
    /// </summary>
    private async Task AddTreeItemToStoreAsync(object item)
    {
        await Dispatcher.BeginInvoke(DispatcherPriority.Loaded, () =>
                                                                              {
                                                                                  var child = (ScriptTreeViewItem)ItemContainerGenerator.ContainerFromItem(item);
                                                                                  if (child is null)
                                                                                  {
                                                                                      return;
                                                                                  }
                                                                                  _treeItemsStore.AddOrReplace(child);
                                                                              });
    }

    /// <summary>
    /// Moves the collection-changed subscription from the previous ItemsSource to the current one
    /// and remembers it so the next change can detach it.
    /// </summary>
    private void HandleItemsSourcePropertyChanged(object sender, EventArgs e)
    {
        if (_previousItemsSource is INotifyCollectionChanged previousNotifyCollectionChanged)
        {
            previousNotifyCollectionChanged.CollectionChanged -= HandleItemsSourceCollectionChanged;
        }

        if (ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
        {
            notifyCollectionChanged.CollectionChanged += HandleItemsSourceCollectionChanged;
        }

        _previousItemsSource = ItemsSource;
    }

    /// <summary>
    /// Keeps the last real header, skipping null and WPF's {DisconnectedItem} placeholder that
    /// appears when a container loses its data item.
    /// </summary>
    private void HandleHeaderPropertyChanged(object sender, EventArgs e)
    {
        if (Header is not null && !string.Equals(Header.ToString(), "{DisconnectedItem}"))
        {
            _previousHeader = Header;
        }
    }

    internal void Select() => _treeView.SelectSingleItem(this);

    /// <summary>
    /// Searches the items below this one through EnumerateItemsRecursively and returns the first
    /// with a matching Id, or null when none match.
    /// </summary>
    internal ScriptTreeViewItem GetChildItemFromId(string id) =>
                EnumerateItemsRecursively<ScriptTreeViewItem>(this, true).FirstOrDefault(x => x.Id == id);

    #endregion

    #region Fields

    /// <summary>
    /// Half-width, in device-independent pixels, of the hover band around the container border's
    /// left edge.
    /// </summary>
    private const double LeftContainerBorderMouseHoverRange = 5;
    /// <summary>
    /// Upper cap for the header canvas MinWidth set in AdjustHeaderMinWidth.
    /// </summary>
    private const double HeaderMinWidth = 350;

    /// <summary>
    /// Names the template must give the parts fetched in OnApplyTemplate.
    /// </summary>
    private const string SelectionBorderPartName = "PART_SelectionBorder";
    private const string HighlightBorderPartName = "PART_HighlightBorder";
    private const string ExpanderButtonPartName = "PART_ExpanderButton";
    private const string HeaderPartName = "PART_Header";
    private const string SelectGoToTargetButtonPartName = "PART_SelectGoToTargetButton";
    private const string HeaderCanvasPartName = "PART_HeaderCanvas";
    private const string ContainerBorderPartName = "PART_ContainerBorder";

    private Border _selectionBorder;
    private Border _highlightBorder;
    private ToggleButton _expanderButton;
    private ContentPresenter _headerContentPresenter;
    private RaldeVoButton _selectGoToTargetButton;
    private Canvas _headerCanvas;
    private Border _containerBorder;

    /// <summary>
    /// Last collection hooked for CollectionChanged, kept so it can be unhooked when ItemsSource
    /// changes.
    /// </summary>
    private IEnumerable _previousItemsSource;
    private object _previousHeader;

    /// <summary>
    /// Holds the ReactiveUI subscriptions on template parts and is replaced on each
    /// SetTemplateBindings.
    /// </summary>
    private CompositeDisposable _templateBindingsDisposables;

    /// <summary>
    /// Guards that keep setup and teardown from running twice, or running before the template
    /// exists.
    /// </summary>
    private bool _isTemplateApplied;
    private bool _isBindingsSet;
    private bool _isTemplateBindingsSet;

    private readonly ScriptTreeView _treeView;
    private readonly TreeItemsStore _treeItemsStore;
    private readonly GoToArrowsStore _goToArrowsStore;
    private readonly GoToArrowsRepositionService _goToArrowsRepositionService;

    private readonly DependencyPropertyDescriptor _itemsSourceDP;
    private readonly DependencyPropertyDescriptor _headerDP;
    private readonly DependencyPropertyDescriptor _parentScrollViewportWidthDP;

    /// <summary>
    /// One instance reused for every highlight; its keyframe values are set just before each run.
    /// </summary>
    private readonly DoubleAnimationUsingKeyFrames _highlightAnimation;

    #endregion
}
