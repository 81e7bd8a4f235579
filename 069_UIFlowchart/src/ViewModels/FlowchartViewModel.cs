/*
 * Keeps the flowchart's items in a DynamicData source list and exposes them as a read-only
 * collection that is bound on the UI main thread. The drag-and-drop, connector-visibility and
 * items-to-display services all share the same change stream. Activation turns on per-item
 * activation, the service bindings, the aggregate drag flags, root-node size tracking and per-item
 * event forwarding, and the activation disposables undo them on deactivation. Adds and removes run
 * one at a time under a semaphore, and the ItemAdded and ItemRemoved events raised afterwards keep
 * the per-item handlers in step. Commands deselect everything, delete selected steps and arrows,
 * and realign nodes while reporting their old and new positions to the step model.
 */
using System;
using System.Collections.ObjectModel;
using System.Numerics;
using System.Reactive;
using System.Reactive.Disposables;
using DynamicData;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Linq;
using System.Collections.Generic;
using VALVINOR.Logic;
using VALVINOR.Logic.Steps.Events;
using UI.Flowchart.ViewModels.Common;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using UI.Flowchart.Services.Flowchart;
using UI.Flowchart.Models;
using UI.Flowchart.Enums;

namespace UI.Flowchart.ViewModels
{
    public sealed class FlowchartViewModel : ReactiveObject, IActivatableViewModel
    {
        #region Fields

        /// <summary>
        /// Single mutable store of items; every add, remove or batch operation below goes through
        /// its Edit.
        /// </summary>
        private readonly ISourceList<FlowchartItemViewModel> _itemsSource;
        private readonly IObservable<IChangeSet<FlowchartItemViewModel>> _itemsObservable;
        /// <summary>
        /// Filled by Bind in the constructor on the main scheduler, so Items can trail _itemsSource
        /// until that scheduler has run the pending changes.
        /// </summary>
        private readonly ReadOnlyObservableCollection<FlowchartItemViewModel> _itemsOutput;
        private readonly DragAndDropService _dragAndDropService;
        private readonly NodeConnectorsVisibilityService _nodeConnectorsVisibilityService;
        private readonly ItemsToDisplayProvider _itemsToDisplayProvider;
        /// <summary>
        /// Initial count of 1 makes it an async mutex around list edits.
        /// </summary>
        private readonly SemaphoreSlim _addOrRemoveItemOnFlowchartSemaphore;

        #endregion


        #region Constructor

        public FlowchartViewModel()
        {
            _itemsSource = new SourceList<FlowchartItemViewModel>();
            _itemsObservable = _itemsSource.Connect();
            // This binding subscription is kept for the view model's whole life, independent of
            // activation.
            _itemsObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _itemsOutput)
                .Subscribe();

            _dragAndDropService = new DragAndDropService(this);
            _nodeConnectorsVisibilityService = new NodeConnectorsVisibilityService(this);
            _itemsToDisplayProvider = new ItemsToDisplayProvider(this, _itemsSource);
            _addOrRemoveItemOnFlowchartSemaphore = new SemaphoreSlim(1);

            Activator = new ViewModelActivator();

            DeselectAllCommand = ReactiveCommand.Create(CommandToDeselectAll);
            DeleteSelectedStepsAndArrowsCommand = ReactiveCommand.CreateFromTask(CommandToDeleteSelectedStepsAndArrowsAsync);
            AlignStepsCommand = ReactiveCommand.Create(CommandToAlignSteps);

            // Runs on each activation; everything registered on d is disposed on deactivation.
            this.WhenActivated(d =>
            {
                // Passing true makes DynamicData also call the removal callback for items still in
                // the list when this subscription is disposed, so deactivating the flowchart
                // deactivates every item.
                _itemsObservable
                    .OnItemAdded(item => item.Activator.Activate())
                    .OnItemRemoved(item => item.Activator.Deactivate(false), true)
                    .Subscribe()
                    .DisposeWith(d);

                SetServicesBindings(d);
                SetItemsBindings(d);

                // RootNode must be set before activation, and its size is copied once here so
                // Width and Height are right before its first BoundsChanged.
                RootNode.BoundsChanged += HandleRootNodeBoundsChanged;
                Width = RootNode.Width;
                Height = RootNode.Height;

                SubscribeOnItemEvents();

                // Removing these handlers on deactivation keeps a later activation from
                // subscribing them twice.
                Disposable.Create(() =>
                {
                    RootNode.BoundsChanged -= HandleRootNodeBoundsChanged;
                    UnsubscribeFromItemEvents();
                }).DisposeWith(d);
            });
        }

        #endregion


        #region Properties

        public ItemsToDisplayProvider ItemsToDisplayProvider => _itemsToDisplayProvider;

        public ViewModelActivator Activator { get; }

        [Reactive] public Script? Script { get; set; }

        public ReadOnlyObservableCollection<FlowchartItemViewModel> Items => _itemsOutput;

        /// <summary>
        /// Plain property with no change notification; it gates whether the delete command removes
        /// steps.
        /// </summary>
        public bool IsVisible { get; set; }

        [Reactive] public bool IsDragOver { get; internal set; }

        [Reactive] public float Width { get; private set; }

        [Reactive] public float Height { get; private set; }

        [Reactive] public float NodesCanvasLeftOffset { get; private set; }

        [Reactive] public float NodesCanvasTopOffset { get; private set; }

        public float ScrollHorizontalOffset { get; set; }

        public float ScrollVerticalOffset { get; set; }

        public float ScrollViewportWidth { get; set; }

        public float ScrollViewportHeight { get; set; }

        public float ScrollZoomLevel { get; set; }

        public float ScrollContentXOffset { get; set; }

        public float ScrollContentYOffset { get; set; }

        public ReactiveCommand<Unit, Unit> DeselectAllCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> DeleteSelectedStepsAndArrowsCommand { get; private set; }

        public ReactiveCommand<Unit, Unit> AlignStepsCommand { get; private set; }

        /// <summary>
        /// Re-evaluated on every access, so each enumeration reflects the current Items.
        /// </summary>
        internal IEnumerable<NodeViewModel> Nodes => Items.OfType<NodeViewModel>();

        internal IEnumerable<NodeViewModel> SelectedNodes => Nodes.Where(n => n.IsSelected);

        [Reactive] internal ContainerNodeViewModel RootNode { get; set; }

        [ObservableAsProperty] internal bool IsAnyArrowConnectorDragging { get; }

        [ObservableAsProperty] internal bool IsAnyNodeDragging { get; }

        [ObservableAsProperty] internal bool IsAnyNodeDraggingOverContainer { get; }

        #endregion


        #region Events

        public event EventHandler? NodePositionChangedOnDrag;

        internal event Action<FlowchartItemViewModel>? ItemAdded;

        internal event Action<FlowchartItemViewModel>? ItemRemoved;

        internal event EventHandler<System.ComponentModel.PropertyChangedEventArgs>? ItemPropertyChanged;

        #endregion


        #region Methods

        /// <summary>
        /// All deselections happen inside one Edit; items are compared by reference, so an item not
        /// in the list leaves every item deselected.
        /// </summary>
        public void DeselectAllExceptOneItem(FlowchartItemViewModel exceptedItem) => _itemsSource.Edit(edit =>
        {
            foreach (var item in edit)
            {
                if (item != exceptedItem)
                    item.Deselect();
            }
        });

        /// <summary>
        /// Selects every provider whose Step equals the argument under ==; providers that are not
        /// FlowchartItemViewModel are skipped.
        /// </summary>
        public void SelectStep(AbstractStep stepToSelect)
        {
            foreach (var stepProvider in Items.OfType<IStepProvider>())
            {
                if (stepProvider.Step == stepToSelect)
                    (stepProvider as FlowchartItemViewModel)?.Select();
            }
        }

        public void DeselectStep(AbstractStep stepToDeselect)
        {
            foreach (var stepProvider in Items.OfType<IStepProvider>())
            {
                if (stepProvider.Step == stepToDeselect)
                    (stepProvider as FlowchartItemViewModel)?.Deselect();
            }
        }

        /// <summary>
        /// The null check keeps step-less nodes from matching a null argument; returns null when
        /// nothing matches.
        /// </summary>
        public NodeViewModel? FindStepNode(AbstractStep step) =>
            Nodes.FirstOrDefault(x => x.Step is not null && x.Step == step);

        /// <summary>
        /// The pointer's position over the canvas, as the view reports it on every move.
        /// </summary>
        public void SetMousePosition(Vector2 posOnCanvas)
        {
            // IsMouseNearStep comes from the same bounds test, with
            // NodeViewModel.MouseNearStepOffset passed as the extra argument.
            foreach (var node in Nodes)
            {
                node.IsMouseWithinBounds = node.BoundsContains(posOnCanvas);
                node.IsMouseNearStep = node.BoundsContains(posOnCanvas, NodeViewModel.MouseNearStepOffset);
            }
        }

        /// <summary>
        /// Items already present are not added again; ItemAdded is raised after Release, so its
        /// handlers may add or remove items without waiting on the semaphore.
        /// </summary>
        internal async Task AddItemToFlowchartAsync(FlowchartItemViewModel item)
        {
            await _addOrRemoveItemOnFlowchartSemaphore.WaitAsync();

            _itemsSource.Edit(edit =>
            {
                if (!edit.Contains(item))
                    edit.Add(item);
            });

            _addOrRemoveItemOnFlowchartSemaphore.Release();

            ItemAdded?.Invoke(item);
        }

        /// <summary>
        /// Removing an absent item changes nothing in the list, but ItemRemoved is still raised
        /// after the semaphore is released.
        /// </summary>
        internal async Task RemoveItemFromFlowchartAsync(FlowchartItemViewModel item)
        {
            await _addOrRemoveItemOnFlowchartSemaphore.WaitAsync();

            _itemsSource.Edit(edit =>
            {
                if (edit.Contains(item))
                    edit.Remove(item);
            });

            _addOrRemoveItemOnFlowchartSemaphore.Release();

            ItemRemoved?.Invoke(item);
        }

        /// <summary>
        /// Moves selected nodes by the pointer delta; for example, previous (10, 20) and current
        /// (15, 18) give a shift of (5, -2). Nodes that are themselves dragging are excluded.
        /// </summary>
        internal void ShiftSelectedNodes(float previousX, float previousY, float currentX, float currentY)
        {
            var deltaX = currentX - previousX;
            var deltaY = currentY - previousY;

            foreach (var node in SelectedNodes.Where(n => !n.IsDragging))
                node.AddToPosition(deltaX, deltaY);
        }

        internal void DropSelectedNodes(Vector2 posOnCanvas) => _dragAndDropService.Drop(posOnCanvas);

        #endregion


        #region Additional Methods

        private void SetServicesBindings(CompositeDisposable d)
        {
            // Each service gets the shared change stream and registers its subscriptions on d, so
            // they stop with this view model.
            _dragAndDropService.Activate(_itemsObservable, d);
            _nodeConnectorsVisibilityService.Activate(d);
            _itemsToDisplayProvider.Activate(_itemsObservable, d);
        }
        
        private void SetItemsBindings(CompositeDisposable d)
        {
            // AutoRefresh re-emits when an arrow connector's IsDragging changes, so the collection
            // is rechecked and the flag is true while any connector is dragging.
            _itemsObservable
                .Filter(x => x is ArrowConnectorViewModel)
                .AutoRefresh(x => ((ArrowConnectorViewModel)x).IsDragging)
                .ToCollection()
                .Select(x => x.Any(a => a is ArrowConnectorViewModel c && c.IsDragging))
                .ToPropertyEx(this, x => x.IsAnyArrowConnectorDragging)
                .DisposeWith(d);
            
            // Each IsDragging change re-scans all Items through the changed item's Flowchart;
            // until the first change the property keeps its default of false.
            _itemsObservable
                .WhenAnyPropertyChanged(nameof(NodeViewModel.IsDragging))
                .Select(x => x.Flowchart.Items.Any(a => a is NodeViewModel node && node.IsDragging))
                .ToPropertyEx(this, x => x.IsAnyNodeDragging)
                .DisposeWith(d);
            
            _itemsObservable
                .WhenAnyPropertyChanged(nameof(NodeViewModel.IsDraggingOverContainer))
                .Select(x => x.Flowchart.Items.Any(a => a is NodeViewModel node && node.IsDraggingOverContainer))
                .ToPropertyEx(this, x => x.IsAnyNodeDraggingOverContainer)
                .DisposeWith(d);
        }
        
        /// <summary>
        /// Existing items are hooked first, and the ItemAdded and ItemRemoved handlers then cover
        /// later additions and removals.
        /// </summary>
        private void SubscribeOnItemEvents()
        {
            foreach (var item in _itemsSource.Items)
                SubscribeOnItemEvent(item);

            ItemAdded += SubscribeOnItemEvent;
            ItemRemoved += UnsubscribeFromItemEvent;
        }

        private void UnsubscribeFromItemEvents()
        {
            foreach (var item in _itemsSource.Items)
                UnsubscribeFromItemEvent(item);

            ItemAdded -= SubscribeOnItemEvent;
            ItemRemoved -= UnsubscribeFromItemEvent;
        }

        
        /// <summary>
        /// Only nodes get the bounds handler; every item forwards its PropertyChanged through
        /// ItemPropertyChanged.
        /// </summary>
        private void SubscribeOnItemEvent(FlowchartItemViewModel item)
        {
            if (item is NodeViewModel node)
                node.BoundsChanged += HandleChildNodeBoundsChanged;
            
            item.PropertyChanged += HandleItemPropertyChanged;
        }
        
        private void UnsubscribeFromItemEvent(FlowchartItemViewModel item)
        {
            if (item is NodeViewModel node)
                node.BoundsChanged -= HandleChildNodeBoundsChanged;
            
            item.PropertyChanged -= HandleItemPropertyChanged;
        }

        
        /// <summary>
        /// Bounds changes matter only while the node is being dragged; the canvas offsets are
        /// recomputed and the node is passed as the event sender.
        /// </summary>
        private void HandleChildNodeBoundsChanged(object? sender, BoundsChangedEventArgs e)
        {
            var node = (NodeViewModel)sender!;

            if (node.IsDragging)
            {
                UpdateCanvasMargins();
                NodePositionChangedOnDrag?.Invoke(node, EventArgs.Empty);
            }
        }

        private void HandleItemPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e) =>
            ItemPropertyChanged?.Invoke(sender, e);

        /// <summary>
        /// Keeps Width and Height mirroring the root node's size.
        /// </summary>
        private void HandleRootNodeBoundsChanged(object? sender, BoundsChangedEventArgs e)
        {
            Width = RootNode.Width;
            Height = RootNode.Height;
        }

        /// <summary>
        /// Offsets are never positive. For example, if the displayed nodes' smallest X is 10, then
        /// 10 - 25 = -15; if it is 40, then 15 is clamped to 0.
        /// </summary>
        private void UpdateCanvasMargins()
        {
            if (!Nodes.Any())
                return;

            const int nodeMargin = 25;

            NodesCanvasLeftOffset = MathF.Min(Nodes.Where(n => n.Display).Min(n => n.X) - nodeMargin, 0);
            NodesCanvasTopOffset = MathF.Min(Nodes.Where(n => n.Display).Min(n => n.Y) - nodeMargin, 0);
        }

        #endregion


        #region Commands Implementations

        private void CommandToDeselectAll() => _itemsSource.Edit(edit =>
        {
            foreach (var item in edit)
                item.Deselect();
        });

        /// <summary>
        /// Steps are deleted only while IsVisible is set, and selected arrows are deleted either
        /// way.
        /// </summary>
        private async Task CommandToDeleteSelectedStepsAndArrowsAsync()
        {
            // Delete steps
            if (IsVisible)
            {
                var stepsToRemove = GetStepsToRemove();
                Script?.DeleteSteps(stepsToRemove.ToArray(), true);
            }

            // Delete arrows
            var arrowsToDelete = Items
                .Where(x => x.IsSelected)
                .OfType<ArrowViewModel>()
                .ToList();

            // The arrows were copied with ToList beforehand because removing them changes Items
            // during the loop.
            foreach (var arrow in arrowsToDelete)
            {
                // The attached nodes are read before Detach so the Detached notifications below
                // can still be sent to them.
                var startNode = arrow.StartArrowConnector.AttachedNode;
                var endNode = arrow.EndArrowConnector.AttachedNode;

                arrow.StartArrowConnector.Detach();
                arrow.EndArrowConnector.Detach();

                // Each node is notified only after its arrow has left the flowchart.
                await arrow.RemoveFromFlowchartAsync();

                if (startNode is not null)
                {
                    var changedData = new ConnectionChangedEventArgs(ConnectionAction.Detached, startNode, arrow.StartArrowConnector);
                    startNode.InvokeConnectionChangedByUser(changedData);
                }
                
                if (endNode is not null)
                {
                    var changedData = new ConnectionChangedEventArgs(ConnectionAction.Detached, endNode, arrow.EndArrowConnector);
                    endNode.InvokeConnectionChangedByUser(changedData);
                }
            }
        }

        /// <summary>
        /// Lazy: it runs when ToArray is called in the delete command. It yields each selected
        /// deletable step, preceded by the unbroken run of ReturnFromContainer executable steps
        /// directly before it among its parent's children.
        /// </summary>
        private IEnumerable<AbstractStep> GetStepsToRemove()
        {
            var selectedSteps = Items
                .Where(x => x.IsSelected)
                .OfType<IStepProvider>()
                .Where(x => x.Step is not null && x.Step.CanBeDeleted)
                .Select(x => x.Step);

            // Add Return step, if start is step
            foreach (var step in selectedSteps)
            {
                var parentChilds = step.Parent?.Childs;
                if (parentChilds != null)
                {
                    // Walking backward from the step: with siblings [A, R1, R2, S] and S selected,
                    // this yields R2, then R1, stops at A, then yields S. A step with no parent
                    // yields nothing, not even itself.
                    int index = step.Index;
                    for (int i = index - 1; i >= 0; i--)
                    {
                        var prevStep = parentChilds[i];
                        if (prevStep is ExecutableStep executableStep && 
                            executableStep.ActivityType == typeof(VALVINOR.Core.Base.ReturnFromContainer))
                        {
                            yield return prevStep;
                        }
                        else
                        {
                            break;
                        }
                    }
                    
                    yield return step;
                }
            }
        }

        /// <summary>
        /// The order matters: snapshot the old positions, reposition, save to the model, snapshot
        /// the new positions, then raise one event with both.
        /// </summary>
        private void CommandToAlignSteps()
        {
            if (RootNode is null)
                return;

            var nodes = RootNode
                .EnumerateNestedChildItems()
                .OfType<NodeViewModel>();

            var nodesData = nodes
                .Where(n => n.Step is not null)
                .Select(n => new FlowchartNodeDragActionData(n))
                .ToList();

            // This must run before repositioning so each data object records the pre-alignment
            // position.
            foreach (var nodeData in nodesData)
                nodeData.SetCurrentStepDataAsOld();
            
            // Lays out all nested child nodes of the root.
            RootNode.RepositionChildNodesRecursive(true);

            // Writes each node's new position back into its step before the new snapshot is taken.
            foreach (var node in nodes)
                node.SaveStepPositionToModel(false);
            
            foreach (var nodeData in nodesData)
                nodeData.SetCurrentStepDataAsNew();

            // The projection is lazy and is evaluated by the receiver; nothing is raised when
            // RootNode.Step is null.
            var eventArgsCollection = nodesData.Select(x => x.ToStepDragData());
            RootNode.Step?.RaiseFlowchartStepsDragged(eventArgsCollection);
        }

        #endregion
    }
}
