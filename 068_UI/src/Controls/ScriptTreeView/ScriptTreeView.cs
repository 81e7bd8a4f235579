/*
 * Hosts a tree of script steps, records the item containers it generates, draws "go to" arrows
 * between steps from a bound collection of dependency view models, and marks the step whose id
 * matches the executing-step property. The items store, arrows store and reposition service are
 * created once and shared with every generated container. On Loaded, reactive bindings and
 * template-part wiring are set up once, and each item's container is registered after layout.
 * Collection change events keep the store current. Unloaded disposes the subscriptions and resets
 * the flags so the next Loaded rebuilds them.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VALVINOR.Logic;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using UI.Controls.ScriptTreeView.GoToArrows;
using UI.Controls.ScriptTreeView.GoToArrows.Services;
using UI.Controls.ScriptTreeView.GoToArrows.Stores;
using UI.ViewModels.GoTo;

namespace UI.Controls.ScriptTreeView;

/// <summary>
/// Each part is looked up by name in OnApplyTemplate. A template that leaves a part out leaves its
/// field null, and the wiring that depends on it is skipped.
/// </summary>
[TemplatePart(Name = RootPartName, Type = typeof(Panel))]
[TemplatePart(Name = ScrollDragZoomPanelPartName, Type = typeof(ScrollDragZoomPanel))]
[TemplatePart(Name = GoToArrowsPresenterPartName, Type = typeof(GoToArrowsPresenter))]
[TemplatePart(Name = ItemsPresenterPartName, Type = typeof(ItemsPresenter))]
public sealed class ScriptTreeView : MultiSelectTreeView
{
    private const string RootPartName = "PART_Root";
    private const string ScrollDragZoomPanelPartName = "PART_ScrollDragZoomPanel";
    private const string GoToArrowsPresenterPartName = "PART_GoToArrowsPresenter";
    private const string ItemsPresenterPartName = "PART_ItemsPresenter";

    private Panel? _root;
    private ScrollDragZoomPanel? _scrollDragZoomPanel;
    private GoToArrowsPresenter? _goToArrowsPresenter;
    private ItemsPresenter? _itemsPresenter;
    /// <summary>
    /// Holds the subscriptions made in SetBindings. Unloaded disposes it, and the next SetBindings
    /// replaces it with a fresh instance, since a disposed composite cannot collect new
    /// subscriptions.
    /// </summary>
    private CompositeDisposable? _bindingDisposables;
    /// <summary>
    /// _isTemplateApplied keeps SetTemplateBindings from running before the parts are fetched. The
    /// other two flags make SetBindings and SetTemplateBindings run once per load, and Unloaded
    /// clears them.
    /// </summary>
    private bool _isTemplateApplied;
    private bool _isBindingsSet;
    private bool _isTemplateBindingsSet;

    /// <summary>
    /// The three are built in dependency order: the arrows store reads the items store, and the
    /// reposition service needs both.
    /// </summary>
    private readonly TreeItemsStore _treeItemsStore;
    private readonly GoToArrowsStore _goToArrowsStore;
    private readonly GoToArrowsRepositionService _goToArrowsRepositionService;

    public static readonly DependencyProperty LastItemsBeingDragDroppedProperty = DependencyProperty.Register(
        nameof(LastItemsBeingDragDropped),
        typeof(ReadOnlyObservableCollection<AbstractStep>),
        typeof(ScriptTreeView),
        new FrameworkPropertyMetadata(default));

    /// <summary>
    /// Its change callback toggles the arrows presenter's visibility and then raises
    /// CanExpandAllStepsChanged.
    /// </summary>
    public static readonly DependencyProperty CanExpandAllStepsProperty = DependencyProperty.Register(
        nameof(CanExpandAllSteps),
        typeof(bool),
        typeof(ScriptTreeView),
        new FrameworkPropertyMetadata(false, HandleCanExpandAllStepsPropertyChanged));

    public static readonly DependencyProperty GoToDependenciesProperty = DependencyProperty.Register(
        nameof(GoToDependencies),
        typeof(ReadOnlyObservableCollection<GoToDependencyViewModel>),
        typeof(ScriptTreeView),
        new FrameworkPropertyMetadata(default));

    /// <summary>
    /// This has no metadata callback. Changes reach UpdateExecutingStep only through the
    /// WhenAnyValue subscription in SetBindings, so they are ignored while the control is unloaded.
    /// </summary>
    public static readonly DependencyProperty CurrentExecutingStepIdProperty = DependencyProperty.Register(
        nameof(CurrentExecutingStepId),
        typeof(string),
        typeof(ScriptTreeView),
        new FrameworkPropertyMetadata(default));

    public ScriptTreeView()
    {
        _treeItemsStore = new TreeItemsStore(this);
        _goToArrowsStore = new GoToArrowsStore(_treeItemsStore);
        _goToArrowsRepositionService = new GoToArrowsRepositionService(this, _treeItemsStore, _goToArrowsStore);

        Loaded += HandleLoaded;
        Unloaded += HandleUnloaded;
    }

    public ReadOnlyObservableCollection<AbstractStep> LastItemsBeingDragDropped
    {
        get => (ReadOnlyObservableCollection<AbstractStep>)GetValue(LastItemsBeingDragDroppedProperty);
        set => SetValue(LastItemsBeingDragDroppedProperty, value);
    }

    public bool CanExpandAllSteps
    {
        get => (bool)GetValue(CanExpandAllStepsProperty);
        set => SetValue(CanExpandAllStepsProperty, value);
    }

    public ReadOnlyObservableCollection<GoToDependencyViewModel>? GoToDependencies
    {
        get => (ReadOnlyObservableCollection<GoToDependencyViewModel>?)GetValue(GoToDependenciesProperty);
        set => SetValue(GoToDependenciesProperty, value);
    }

    public string? CurrentExecutingStepId
    {
        get => (string?)GetValue(CurrentExecutingStepIdProperty);
        set => SetValue(CurrentExecutingStepIdProperty, value);
    }

    internal ScriptTreeViewItem? HoveredTreeItem { get; set; }
    internal ScrollDragZoomPanel? ScrollDragZoomPanel => _scrollDragZoomPanel;
    internal event Action? CanExpandAllStepsChanged;

    static ScriptTreeView() =>
        DefaultStyleKeyProperty.OverrideMetadata(typeof(ScriptTreeView), new FrameworkPropertyMetadata(typeof(ScriptTreeView)));

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // A part with the right name but another type makes the cast throw; a missing part gives
        // null.
        _root = (Panel?)GetTemplateChild(RootPartName);
        _scrollDragZoomPanel = (ScrollDragZoomPanel?)GetTemplateChild(ScrollDragZoomPanelPartName);
        _goToArrowsPresenter = (GoToArrowsPresenter?)GetTemplateChild(GoToArrowsPresenterPartName);
        _itemsPresenter = (ItemsPresenter?)GetTemplateChild(ItemsPresenterPartName);

        _isTemplateApplied = true;

        // The flag is cleared so that a re-applied template is wired against its new parts rather
        // than skipped.
        _isTemplateBindingsSet = false;
        SetTemplateBindings();

        UpdateGoToArrowsPresenterVisibility();
    }

    /// <summary>
    /// Every container gets the same shared stores and service, so items can register themselves
    /// and take part in arrow layout.
    /// </summary>
    protected override DependencyObject GetContainerForItemOverride() =>
        new ScriptTreeViewItem(this, _treeItemsStore, _goToArrowsStore, _goToArrowsRepositionService);

    /// <summary>
    /// When an ancestor's left border is under the mouse, the click scrolls that ancestor into
    /// view, and selection is left unchanged.
    /// </summary>
    public override void SelectSingleItem(MultiSelectTreeViewItem treeViewItem)
    {
        var scriptTreeViewItem = treeViewItem as ScriptTreeViewItem;

        if (TryBringIntoViewParentContainerWithHoveredBorder(scriptTreeViewItem))
        {
            return;
        }

        base.SelectSingleItem(treeViewItem);
    }

    private void SetBindings()
    {
        if (_isBindingsSet)
        {
            return;
        }

        _goToArrowsRepositionService.SetBindings();
        _goToArrowsStore.SetBindings();

        // Switch follows whichever collection GoToDependencies holds and drops the change set of a
        // replaced one. OnItemRemoved deletes an arrow per removed item; with true, DynamicData
        // also runs it for every remaining item on unsubscribe, which clears the arrows.
        // Publish().RefCount() shares one source between the two watchers below.
        var goToDependenciesChangeSetObservable = this
            .WhenAnyValue(x => x.GoToDependencies)
            .WhereNotNull()
            .Select(
                x => x.ToObservableChangeSet())
            .Switch()
            .ObserveOn(RxApp.MainThreadScheduler)
            .OnItemRemoved(
                goToDependency => _goToArrowsStore.RemoveArrow(goToDependency),
                true)
            .Publish()
            .RefCount();

        _bindingDisposables = new CompositeDisposable();

        // With true, WhenPropertyChanged emits the current SourceParentId as soon as an item is
        // added, so arrows appear for existing items. WithLatestFrom pairs each event with the
        // current collection.
        goToDependenciesChangeSetObservable
            .WhenPropertyChanged(
                x => x.SourceParentId,
                true)
            .WithLatestFrom(this.WhenAnyValue(x => x.GoToDependencies))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(
                x =>
                {
                    var goToDependency = x.Item1.Sender;
                    var value = x.Item1.Value;

                    // Events from an item no longer in the current collection are dropped. An
                    // empty source id is ignored: no arrow is added, and an existing one is kept.
                    if (x.Item2 is null
                        || !x.Item2.Contains(goToDependency)
                        || string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    _goToArrowsStore.AddOrUpdateGoToArrow(goToDependency);
                })
            .Subscribe()
            .DisposeWith(_bindingDisposables);

        // Same pattern as the source watcher, but an empty target id removes only the arrow's
        // target, not the whole arrow.
        goToDependenciesChangeSetObservable
            .WhenPropertyChanged(
                x => x.TargetParentId,
                true)
            .WithLatestFrom(this.WhenAnyValue(x => x.GoToDependencies))
            .ObserveOn(RxApp.MainThreadScheduler)
            .Do(
                x =>
                {
                    var goToDependency = x.Item1.Sender;
                    var value = x.Item1.Value;

                    if (x.Item2 is null
                        || !x.Item2.Contains(goToDependency))
                    {
                        return;
                    }

                    if (string.IsNullOrEmpty(value))
                    {
                        _goToArrowsStore.RemoveArrowTarget(goToDependency);
                        return;
                    }

                    _goToArrowsStore.AddOrUpdateGoToArrow(goToDependency);
                })
            .Subscribe()
            .DisposeWith(_bindingDisposables);

        // The selector ignores the id and returns the control, so each change, including the
        // initial value at subscription, calls UpdateExecutingStep.
        this.WhenAnyValue(x => x.CurrentExecutingStepId, (Func<string?, ScriptTreeView>)(_ => this))
            .Subscribe(x => x.UpdateExecutingStep())
            .DisposeWith(_bindingDisposables);
        
        _isBindingsSet = true;
    }

    private void SetTemplateBindings()
    {
        if (_isTemplateBindingsSet || !_isTemplateApplied)
        {
            return;
        }

        if (_scrollDragZoomPanel is not null)
        {
            _goToArrowsRepositionService.SubscribeOnScrollDragZoomPanelUpdates(_scrollDragZoomPanel);
        }

        if (_goToArrowsPresenter is not null)
        {
            _goToArrowsRepositionService.SubscribeOnGoToArrowsPresenterUpdates(_goToArrowsPresenter);
        }

        if (_itemsPresenter is not null)
        {
            // Forcing the presenter's template creates its items host panel as the first visual
            // child. If no child exists yet, the host-panel subscription is skipped until the next
            // run.
            _itemsPresenter.ApplyTemplate();

            if (VisualTreeHelper.GetChildrenCount(_itemsPresenter) > 0)
            {
                var itemsHostPanel = (Panel)VisualTreeHelper.GetChild(_itemsPresenter, 0);
                _goToArrowsRepositionService.SubscribeOnItemsHostPanelUpdates(itemsHostPanel);
            }
        }

        // The presenter gets the store and service only after the reposition subscriptions are in
        // place.
        _goToArrowsPresenter?.SetGoToArrowsStore(_goToArrowsStore);
        _goToArrowsPresenter?.SetGoToArrowsRepositionService(_goToArrowsRepositionService);

        _isTemplateBindingsSet = true;
    }

    private bool TryBringIntoViewParentContainerWithHoveredBorder(ScriptTreeViewItem? scriptTreeItem)
    {
        if (scriptTreeItem is null)
        {
            return false;
        }

        // The nearest ancestor whose left container border is hovered wins; later matches higher
        // up are not considered.
        var scriptTreeItemToBring = scriptTreeItem.EnumerateParents().FirstOrDefault(x => x.IsMouseOverLeftContainerBorder);

        if (scriptTreeItemToBring is not null)
        {
            scriptTreeItemToBring.BringIntoViewAnimated();
            return true;
        }

        return false;
    }

    /// <summary>
    /// The box is in PART_Root coordinates and covers only the header, shifted up one pixel. An
    /// item at (10,40) with width 200 and header height 20 gives Rect(10,39,200,20). The result is
    /// an empty Rect when the root is missing or not an ancestor of the item.
    /// </summary>
    internal Rect GetTreeViewItemBoundingBox(ScriptTreeViewItem treeItem)
    {
        if (_root is null || !_root.IsAncestorOf(treeItem))
        {
            return default;
        }

        var point = treeItem.TransformToAncestor(_root).Transform(new Point(0, 0));
        return new Rect(point.X, point.Y - 1, treeItem.ActualWidth, treeItem.HeaderActualHeight);
    }

    /// <summary>
    /// Unlike GetTreeViewItemBoundingBox, this returns null rather than an empty Rect when the
    /// scroll panel or root is missing. It uses the element's full height.
    /// </summary>
    internal Rect? GetElementBoundingBox(FrameworkElement element)
    {
        if (_scrollDragZoomPanel is null)
        {
            return default;
        }

        if (_root is null || !_root.IsAncestorOf(element))
        {
            return default;
        }

        var point = element.TransformToAncestor(_root).Transform(new Point(0, 0));
        return new Rect(point.X, point.Y, element.ActualWidth, element.ActualHeight);
    }

    /// <summary>
    /// Gives the right edge of the visible area in unzoomed content units: offset plus viewport
    /// width divided by zoom. With offset 100, viewport 800 and zoom 2, the result is 100 + 400 =
    /// 500. It returns 0 when the panel or its scroll viewer is missing.
    /// </summary>
    internal double GetScrollViewerRightSideX()
    {
        if (_scrollDragZoomPanel is null || _scrollDragZoomPanel.ScrollViewer is null)
        {
            return 0;
        }

        var scrollViewer = _scrollDragZoomPanel.ScrollViewer;
        return scrollViewer.HorizontalOffset + scrollViewer.ViewportWidth * (1 / _scrollDragZoomPanel.ZoomLevel);
    }

    /// <summary>
    /// The lookup is queued at Loaded priority so the generator has had a chance to create the
    /// container. An item with no container yet is not registered. ContainerFromItem on this
    /// control resolves only top-level items.
    /// </summary>
    private async Task AddTreeItemToStoreAsync(object item)
    {
        await Dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Loaded,
            new Action(
                () =>
                {
                    var scriptTreeItem = (ScriptTreeViewItem?)ItemContainerGenerator.ContainerFromItem(item);

                    if (scriptTreeItem is null)
                    {
                        return;
                    }

                    _treeItemsStore.AddOrReplace(scriptTreeItem);
                }));
    }

    private void UpdateGoToArrowsPresenterVisibility()
    {
        if (_goToArrowsPresenter is null)
        {
            return;
        }

        _goToArrowsPresenter.Visibility = CanExpandAllSteps ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// The first item flagged as executing, and all its ancestors, are cleared before the new one
    /// is marked. If no item has the current id, nothing stays marked. Only the first match is used
    /// in each pass.
    /// </summary>
    private void UpdateExecutingStep()
    {
        var executingStepScriptTreeItem =
            _treeItemsStore.FlattenedTreeItems.Find(x => x.IsExecuting);

        if (executingStepScriptTreeItem is not null)
        {
            executingStepScriptTreeItem.IsExecuting = false;

            foreach (var parent in executingStepScriptTreeItem.EnumerateParents())
            {
                parent.IsAnyChildExecuting = false;
            }
        }

        executingStepScriptTreeItem =
            _treeItemsStore.FlattenedTreeItems.Find(x => x.Id == CurrentExecutingStepId);

        if (executingStepScriptTreeItem is not null)
        {
            executingStepScriptTreeItem.IsExecuting = true;

            foreach (var parent in executingStepScriptTreeItem.EnumerateParents())
            {
                parent.IsAnyChildExecuting = true;
            }
        }
    }

    /// <summary>
    /// The handler is async void because it is an event handler. It subscribes to collection
    /// changes before awaiting registration, and it copies ItemsSource with ToList so the loop is
    /// not broken by changes made during the awaits. Visibility and the executing mark are
    /// refreshed only after every item has been registered.
    /// </summary>
    private async void HandleLoaded(object sender, RoutedEventArgs e)
    {
        _goToArrowsPresenter?.Clear();

        SetBindings();
        SetTemplateBindings();

        if (ItemsSource is not null)
        {
            if (ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged += HandleItemsSourceCollectionChanged;
            }

            foreach (var item in ItemsSource.Cast<object>().ToList())
            {
                await AddTreeItemToStoreAsync(item);
            }
        }

        UpdateGoToArrowsPresenterVisibility();
        UpdateExecutingStep();
    }

    private void HandleUnloaded(object sender, RoutedEventArgs e)
    {
        // This runs while the store still holds the containers, so the executing flags are
        // reapplied before the bindings are torn down.
        UpdateExecutingStep();
        _goToArrowsStore.RemoveBindings();
        _goToArrowsRepositionService.RemoveBindings();
        _goToArrowsPresenter?.RemoveBindings();
        _bindingDisposables?.Dispose();

        if (ItemsSource is INotifyCollectionChanged notifyCollectionChanged)
        {
            notifyCollectionChanged.CollectionChanged -= HandleItemsSourceCollectionChanged;
        }

        // Clearing both flags lets the next Loaded run the full setup again.
        _isBindingsSet = false;
        _isTemplateBindingsSet = false;
    }

    /// <summary>
    /// Only Add and Remove are handled. Replace, Move and Reset leave the store unchanged. Added
    /// items are registered one at a time, each awaited in order.
    /// </summary>
    private async void HandleItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems is not null)
        {
            foreach (var item in e.NewItems)
            {
                await AddTreeItemToStoreAsync(item);
            }
        }
        else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems is not null)
        {
            foreach (var item in e.OldItems)
            {
                _treeItemsStore.Remove(item);
            }
        }
    }

    private void HandleCanExpandAllStepsPropertyChanged()
    {
        UpdateGoToArrowsPresenterVisibility();

        CanExpandAllStepsChanged?.Invoke();
    }

    /// <summary>
    /// The static metadata callback forwards to the instance handler on the control whose property
    /// changed.
    /// </summary>
    private static void HandleCanExpandAllStepsPropertyChanged(
        DependencyObject d,
        DependencyPropertyChangedEventArgs e) =>
        ((ScriptTreeView)d).HandleCanExpandAllStepsPropertyChanged();
}
