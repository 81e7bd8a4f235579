/*
 * Base view model for a step node on the flowchart canvas. It keeps the node's position, size and
 * header height, and holds its position at or above a minimum taken from the nearest enclosing
 * container that restricts child positions. It exposes four side connectors and the arrow
 * connections attached to the node. The constructor binds two DynamicData source lists to
 * read-only collections updated on the main thread, creates the helper services, and registers
 * activation logic. That logic wires script modifiers, drag, z-index, the arrows generator and
 * step property tracking, and a disposable undoes it all on deactivation. Connectors and the
 * arrows generator exist only after Init runs, so code touching the generator checks it for null.
 */
using VALVINOR.Core;
using VALVINOR.Logic;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Services.ArrowsGenerators;
using UI.Flowchart.Services.ScriptModifiers;
using UI.Flowchart.Services.StepNodes;
using UI.Flowchart.ViewModels.Common;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.StepNodes
{
    public abstract class NodeViewModel : FlowchartItemViewModel, IStepProvider
    {
        /// <summary>
        /// Margin kept between a node and its restricting parent's edges. For a parent at X=100,
        /// Y=50 with HeaderHeight 30, SetMinPosRelativeToParent gives MinX=125 and MinY=105.
        /// </summary>
        public const float MouseNearStepOffset = 25;

        /// <summary>
        /// Assigned only in Init from InitArrowsGenerator, so it is null before Init, and
        /// activation, deactivation and UpdateArrowsAsync use null checks.
        /// </summary>
        private protected INodeArrowsGenerator _arrowsGenerator;
        /// <summary>
        /// Filled by InitConnectors and shrunk by RemoveConnector. IsOutputConnectionsLimitReached
        /// counts the distinct runtime types of the connectors exposed through NodeConnectors.
        /// </summary>
        private protected readonly List<NodeConnectorViewModel> _nodeConnectors = new();
        /// <summary>
        /// Writable lists of attached arrow connectors, handed to the attach/detach service, which
        /// edits them. The matching output collections are bound copies updated on the main thread,
        /// so they can trail these lists briefly.
        /// </summary>
        private readonly ISourceList<ArrowConnectorViewModel> _inputConnectionsSource;
        private readonly ISourceList<ArrowConnectorViewModel> _outputConnectionsSource;
        private readonly ReadOnlyObservableCollection<ArrowConnectorViewModel> _inputConnectionsOutput;
        private readonly ReadOnlyObservableCollection<ArrowConnectorViewModel> _outputConnectionsOutput;
        private readonly NodeAttachDetachService _attachDetachService;
        /// <summary>
        /// Rebuilt on each activation so deactivation tears down exactly the modifiers that were
        /// activated.
        /// </summary>
        private readonly List<INodeConnectorScriptModifier> _scriptModifiers = new();
        private readonly PositionSynchronizationService _positionSynchronizationService;
        private readonly NodeDragService _nodeDragService;
        private readonly NodeZIndexUpdater _nodeZIndexUpdater;

        protected NodeViewModel(ContainerNodeViewModel parentContainerNode, AbstractStep step,
            FlowchartViewModel flowchart) : base(flowchart)
        {
            // Connect streams list changes, ObserveOn moves them to the UI scheduler, and Bind
            // mirrors them into the read-only collection exposed as InputConnections.
            _inputConnectionsSource = new SourceList<ArrowConnectorViewModel>();
            _inputConnectionsSource
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _inputConnectionsOutput)
                .Subscribe();

            _outputConnectionsSource = new SourceList<ArrowConnectorViewModel>();
            _outputConnectionsSource
                .Connect()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Bind(out _outputConnectionsOutput)
                .Subscribe();

            // Raises ArrowConnectorActionEvent when connectors are attached or detached, or when
            // their state changes. HandleArrowConnectorActionEvent listens to it while the node is
            // active.
            _attachDetachService = new NodeAttachDetachService(this,
                _inputConnectionsSource, _outputConnectionsSource);
            _positionSynchronizationService = new(this);
            _nodeDragService = new(this);
            _nodeZIndexUpdater = new(this);

            // Parent and step must be set before SetMinPosRelativeToParent, because that method
            // walks ParentContainerNode.
            ParentContainerNode = parentContainerNode;
            Step = step;

            AllowDrag = true;
            IsVisible = true;
            // The minimum is computed before the stored position is applied, so ClipPos can clamp
            // it. For example, a stored X of 10 with MinX 125 ends at X=125.
            SetMinPosRelativeToParent();
            if (Step?.PositionOnFlowchart is not null)
            {
                // Assigned directly rather than through SetPosition, so no bounds event fires
                // here. ClipPos raises one only if clamping changes the position.
                X = Step.PositionOnFlowchart.Value.X;
                Y = Step.PositionOnFlowchart.Value.Y;
                ClipPos();
            }
            SetCommandsBindings();

            this.WhenActivated(d =>
            {
                // The list is cleared on each activation, so it holds only the modifiers created
                // here.
                _scriptModifiers.Clear();
                // Virtual so subclasses can add modifiers of their own. The base version adds a
                // single GoToAndReturn-based modifier.
                CreateScriptModifiers(_scriptModifiers);
                _positionSynchronizationService.Activate(d);
                _nodeDragService.Activate(d);
                _nodeZIndexUpdater.Activate();
                // Null-conditional because the generator exists only after Init.
                _arrowsGenerator?.Activate(d);
                _attachDetachService.ArrowConnectorActionEvent += HandleArrowConnectorActionEvent;

                foreach (var scriptModifier in _scriptModifiers)
                {
                    scriptModifier.Activate(d);
                }

                // Values are pulled once before subscribing, so the node reflects any step changes
                // that happened while it was inactive.
                if (Step is not null)
                {
                    UpdateStepRelatedProperties();
                    Step.PropertyChanged += HandleStepPropertyChanged;
                }

                // Teardown mirrors the activation steps so that no event handler keeps the node
                // referenced after deactivation.
                Disposable.Create(() =>
                {
                    _nodeDragService.Deactivate();
                    _nodeZIndexUpdater.Deactivate();
                    _arrowsGenerator?.Deactivate();
                    _attachDetachService.ArrowConnectorActionEvent -= HandleArrowConnectorActionEvent;
                    foreach (var scriptModifier in _scriptModifiers)
                    {
                        scriptModifier.Deactivate();
                    }

                    if (Step is not null)
                    {
                        Step.PropertyChanged -= HandleStepPropertyChanged;
                    }
                })
                    .DisposeWith(d);
            });
        }

        /// <summary>
        /// Virtual so subclasses can expose a different set. Hide and the flowchart add and remove
        /// methods check it for null.
        /// </summary>
        public virtual IEnumerable<NodeConnectorViewModel> NodeConnectors => _nodeConnectors;

        /// <summary>
        /// True only when a step exists and reports IsDragable. A node without a step cannot be
        /// dragged over a container.
        /// </summary>
        public virtual bool AllowDragOverContainer => Step is { IsDragable: true };

        public AbstractStep Step { get; private set; }

        public NodeConnectorViewModel LeftMiddleNodeConnector { get; protected set; }
        public NodeConnectorViewModel TopMiddleNodeConnector { get; protected set; }

        public NodeConnectorViewModel RightMiddleNodeConnector { get; protected set; }

        public NodeConnectorViewModel BottomMiddleNodeConnector { get; protected set; }

        /// <summary>
        /// Mirrors Step.GlobalIndex and is refreshed by UpdateStepRelatedProperties.
        /// </summary>
        [Reactive]
        public int GlobalIndex { get; private set; }

        /// <summary>
        /// X and Y are not reactive. Changes are announced through RaiseBoundsChanged by the Set
        /// methods.
        /// </summary>
        public float X { get; private set; }

        public float Y { get; private set; }

        /// <summary>
        /// Restricts canvas to set node positions under the X or Y coordinates (Left or/and Top bounds)
        /// </summary>
        public float MinX { get; private set; }

        /// <summary>
        /// Restricts canvas to set node positions under the X or Y coordinates (Left or/and Top bounds)
        /// </summary>
        public float MinY { get; private set; }

        public float HeaderMinWidth { get; internal set; }

        /// <summary>
        /// Header of the node, for containers it represents the Header with description, other nodes represent the big area of the node (description excluded)
        /// </summary>
        public float HeaderHeight { get; set; }

        /// <summary>
        /// Width and Height start at 0, so HasSize stays false until SetSize or SetBounds gives
        /// both a positive value.
        /// </summary>
        public float Width { get; private protected set; }
        public float Height { get; private protected set; }

        /// <summary>
        /// Represents that this node is being actively dragged.
        /// </summary>
        [Reactive]
        public bool IsDragging { get; set; }

        /// <summary>
        /// Indicates that the node is currently being dragged over a container node. 
        /// Use this property to visually highlight the container node that the dragged node is hovering over.
        /// </summary>
        [Reactive]
        public bool IsDraggingOverContainer { get; set; }
        [Reactive] public bool IsMouseWithinBounds { get; set; }
        [Reactive] public bool IsMouseNearStep { get; set; }

        [Reactive]
        public bool IsAnyConnectorAttachingToStep { get; private set; }

        public bool HasSize => Width > 0 && Height > 0;

        /// <summary>
        /// A node whose step stores a position keeps it when its container lays out its children.
        /// </summary>
        internal bool HasUserSetPosition => Step?.PositionOnFlowchart is not null;

        [Reactive]
        public bool AllowDrag { get; protected set; }

        [Reactive]
        public bool IsEffectivelyEnabled { get; private set; }

        [Reactive]
        public bool HasErrors { get; private set; }

        [Reactive]
        public bool HasWarnings { get; private set; }

        public ReactiveCommand<Vector2, Unit> DropCommand { get; set; }

        internal virtual bool ParticipatesInReposition => true;
        internal INodeArrowsGenerator ArrowsGenerator => _arrowsGenerator;
        internal NodeDragService NodeDragService => _nodeDragService;

        /// <summary>
        /// In case if node is not being dragged, then represents the actual parent.
        /// In case if node is dragged over the container, then can represents the node we need to drop to
        /// </summary>
        [Reactive]
        internal ContainerNodeViewModel ParentContainerNode { get; private set; }

        /// <summary>
        /// Gets the index of the node within its parent container node.
        /// </summary>
        internal int Index => ParentContainerNode?.IndexOf(this) ?? 0;
        internal bool IsBeingDropped { get; set; }

        internal bool IsWithinContainer => Index >= 0;

        internal ReadOnlyObservableCollection<ArrowConnectorViewModel> InputConnections => _inputConnectionsOutput;
        internal ReadOnlyObservableCollection<ArrowConnectorViewModel> OutputConnections => _outputConnectionsOutput;

        internal event EventHandler<ConnectionChangedEventArgs> ConnectionChangedByUser;

        /// <summary>
        /// Builds the connectors first and then the arrows generator, because a generator created
        /// by a subclass may rely on the connectors.
        /// </summary>
        public virtual void Init()
        {
            InitConnectors();
            _arrowsGenerator = InitArrowsGenerator();
        }

        /// <summary>
        /// Does nothing when the position is unchanged, so no event fires. It does not clamp;
        /// callers that need the minimum go through ClipPos.
        /// </summary>
        public void SetPosition(float x, float y)
        {
            if (x == X && y == Y)
                return;

            var oldRect = new RectangleBounds(X, Y, Width, Height);
            X = x;
            Y = y;
            var newRect = new RectangleBounds(X, Y, Width, Height);

            var args = new BoundsChangedEventArgs(oldRect, newRect);
            RaiseBoundsChanged(args);
        }

        /// <summary>
        /// Unlike SetPosition, this raises the bounds event even when the size is unchanged.
        /// </summary>
        public void SetSize(float width, float height)
        {
            var oldRect = new RectangleBounds(X, Y, Width, Height);
            Width = width;
            Height = height;
            var newRect = new RectangleBounds(X, Y, Width, Height);

            var args = new BoundsChangedEventArgs(oldRect, newRect);
            RaiseBoundsChanged(args);
        }

        public void SetBounds(float x, float y, float width, float height)
        {
            var oldRect = new RectangleBounds(X, Y, Width, Height);
            X = x;
            Y = y;
            Width = width;
            Height = height;
            var newRect = new RectangleBounds(X, Y, Width, Height);

            var args = new BoundsChangedEventArgs(oldRect, newRect);
            RaiseBoundsChanged(args);
        }

        /// <summary>
        /// HeaderHeight is not part of RectangleBounds, so the old and new rectangles are equal.
        /// The event is still raised so listeners can re-layout.
        /// </summary>
        public void SetHeaderHeight(float headerHeight)
        {
            var oldRect = new RectangleBounds(X, Y, Width, Height);
            HeaderHeight = headerHeight;
            var newRect = new RectangleBounds(X, Y, Width, Height);

            var args = new BoundsChangedEventArgs(oldRect, newRect);
            RaiseBoundsChanged(args);
        }

        /// <summary>
        /// Inclusive on every edge, and offset widens all four sides. With X=0, Width=100 and
        /// offset 25, any X from -25 to 125 counts as inside.
        /// </summary>
        public bool BoundsContains(Vector2 posOnCanvas, double offset = 0)
        {
            return posOnCanvas.X <= X + Width + offset
                   && posOnCanvas.X >= X - offset
                   && posOnCanvas.Y <= Y + Height + offset
                   && posOnCanvas.Y >= Y - offset;
        }

        /// <summary>
        /// Relative move built on SetPosition. No minimum clamping is applied.
        /// </summary>
        internal override void AddToPosition(float xChange, float yChange)
        {
            var newPosX = X + xChange;
            var newPosY = Y + yChange;
            SetPosition(newPosX, newPosY);
        }

        internal virtual NodeViewModel GetTargetNode()
        {
            return this;
        }

        internal abstract IEnumerable<FlowchartItemViewModel> EnumerateChildItems();
        internal abstract IEnumerable<FlowchartItemViewModel> EnumerateNestedChildItems();

        /// <summary>
        /// Returns null for a node without a parent. Otherwise it picks the bottom connector in a
        /// vertical container and the right connector otherwise, and both are null before Init.
        /// </summary>
        internal virtual NodeConnectorViewModel GetDefaultOutputConnector()
        {
            if (ParentContainerNode is null)
                return null;

            return ParentContainerNode.IsVerticalOrientation
                ? BottomMiddleNodeConnector
                : RightMiddleNodeConnector;
        }

        internal override RectangleBounds GetBounds(
            float xOffsetAddition = 0,
            float yOffsetAddition = 0)
        {
            return new RectangleBounds(
                X + xOffsetAddition,
                Y + yOffsetAddition,
                Width,
                Height);
        }

        /// <summary>
        /// Hides the connectors along with the node. Show only sets IsVisible, so connectors keep
        /// whatever visibility they have.
        /// </summary>
        internal override void Hide()
        {
            IsVisible = false;
            if (NodeConnectors is null)
                return;

            foreach (var nodeConnector in NodeConnectors)
            {
                nodeConnector.Hide();
            }
        }

        internal override void Show()
        {
            IsVisible = true;
        }

        internal override async Task AddToFlowchartAsync()
        {
            await base.AddToFlowchartAsync();
            if (NodeConnectors is null)
                return;

            foreach (var nodeConnector in NodeConnectors)
            {
                await nodeConnector.AddToFlowchartAsync();
            }
        }

        /// <summary>
        /// Removes the node, its connectors and the arrows of its output connections, while input
        /// arrows are left to their source nodes. If NodeConnectors is null it returns before the
        /// output arrows are removed.
        /// </summary>
        internal override async Task RemoveFromFlowchartAsync()
        {
            await base.RemoveFromFlowchartAsync();
            if (NodeConnectors is null)
                return;

            foreach (var nodeConnector in NodeConnectors)
            {
                await nodeConnector.RemoveFromFlowchartAsync();
            }

            foreach (var outputConnection in OutputConnections)
            {
                await outputConnection.Arrow.RemoveFromFlowchartAsync();
            }
        }

        /// <summary>
        /// Lazily yields from the bound collection, which reflects the source list only after the
        /// main-thread dispatch.
        /// </summary>
        internal IEnumerable<ArrowConnectorViewModel> EnumerateInputConnections()
        {
            foreach (var connector in InputConnections)
            {
                yield return connector;
            }
        }

        internal IEnumerable<ArrowConnectorViewModel> EnumerateOutputConnections()
        {
            foreach (var connector in OutputConnections)
            {
                yield return connector;
            }
        }

        internal void SetNewParent(ContainerNodeViewModel newParent)
        {
            ParentContainerNode = newParent;
        }

        /// <summary>
        /// Sets <see cref="MinX"/> and <see cref="MinY"/> to predefined values
        /// </summary>
        internal void SetMinPosRelativeToParent()
        {
            // Skips ancestors that are hidden or do not restrict child positions. Because a null
            // parent makes both `is false` checks fail, the loop stops at the top of the chain.
            var parent = ParentContainerNode;
            while (parent?.Display is false
                   || parent?.RestrictChildNodesPosition is false)
            {
                parent = parent.ParentContainerNode;
            }

            // With no restricting ancestor, or when it is the root, the node may go anywhere.
            if (parent is null || parent.IsRoot)
            {
                MinX = float.NegativeInfinity;
                MinY = float.NegativeInfinity;
                return;
            }

            // Uses the restricting ancestor's own coordinates plus the margin, and for Y its
            // header height as well.
            MinX = parent.X + MouseNearStepOffset;
            MinY = parent.Y + MouseNearStepOffset + parent.HeaderHeight;
        }

        internal void SetMinPos(float minX, float minY)
        {
            MinX = minX;
            MinY = minY;
        }

        /// <summary>
        /// Sets node in a valid position based on <see cref="MinX"/> and <see cref="MinY"/> values
        /// </summary>
        internal void ClipPos()
        {
            var x = X;
            var y = Y;

            if (x < MinX)
                x = MinX;

            if (y < MinY)
                y = MinY;

            SetPosition(x, y);
        }

        internal void RemoveMinPos()
        {
            MinX = float.NegativeInfinity;
            MinY = float.NegativeInfinity;
        }

        internal void RemoveConnector(NodeConnectorViewModel nodeConnector)
        {
            _nodeConnectors.Remove(nodeConnector);
        }

        /// <summary>
        /// EnumerateParents yields this node first and then ancestors outward, so LastOrDefault
        /// returns the outermost selected node, or null when none is selected.
        /// </summary>
        internal NodeViewModel GetTopLevelSelectedParent()
        {
            return EnumerateParents()
                .LastOrDefault(x => x.IsSelected);
        }

        /// <summary>
        /// The parent is captured before the first yield, and the loop ends at the node whose
        /// ParentContainerNode is null.
        /// </summary>
        internal IEnumerable<NodeViewModel> EnumerateParents(bool includeInitialNode = true)
        {
            var parent = ParentContainerNode;
            if (includeInitialNode)
                yield return this;

            while (parent is not null)
            {
                yield return parent;
                parent = parent.ParentContainerNode;
            }
        }

        internal void Attach(ArrowConnectorViewModel connector)
        {
            _attachDetachService.Attach(connector);
        }

        internal void Detach(ArrowConnectorViewModel connector)
        {
            _attachDetachService.Detach(connector);
        }

        /// <summary>
        /// The limit is the number of distinct connector types. The four base connectors share one
        /// type, which gives a limit of 1, so a single output connection reaches it.
        /// </summary>
        internal bool IsOutputConnectionsLimitReached()
        {
            return OutputConnections.Count >= NodeConnectors.Select(x => x.GetType()).Distinct().Count();
        }

        /// <summary>
        /// Delegates to the position synchronization service. notifyScript is passed through to it
        /// unchanged.
        /// </summary>
        internal void SaveStepPositionToModel(bool notifyScript = true)
        {
            _positionSynchronizationService.SetStepPosition(this, notifyScript);
        }

        internal void InvokeConnectionChangedByUser(ConnectionChangedEventArgs e)
        {
            ConnectionChangedByUser?.Invoke(this, e);
        }

        /// <summary>
        /// Does nothing before Init, because the generator is still null then.
        /// </summary>
        internal async Task UpdateArrowsAsync()
        {
            if (_arrowsGenerator is null)
                return;
            await _arrowsGenerator.UpdateArrowsAsync();
        }

        /// <summary>
        /// Creates one connector per side and registers all four in _nodeConnectors, in the order
        /// left, top, right, bottom.
        /// </summary>
        private protected virtual void InitConnectors()
        {
            LeftMiddleNodeConnector = new NodeConnectorViewModel(this,
                _flowchart, NodeSide.Left);
            TopMiddleNodeConnector = new NodeConnectorViewModel(this,
                _flowchart, NodeSide.Top);
            RightMiddleNodeConnector = new NodeConnectorViewModel(this,
                _flowchart, NodeSide.Right);
            BottomMiddleNodeConnector = new NodeConnectorViewModel(this,
                _flowchart, NodeSide.Bottom);

            _nodeConnectors.Add(LeftMiddleNodeConnector);
            _nodeConnectors.Add(TopMiddleNodeConnector);
            _nodeConnectors.Add(RightMiddleNodeConnector);
            _nodeConnectors.Add(BottomMiddleNodeConnector);
        }

        private protected virtual void CreateScriptModifiers(List<INodeConnectorScriptModifier> scriptModifiers)
        {
            scriptModifiers.Add(
                new GoToAndReturnBasedScriptModifier<NodeConnectorViewModel>(this));
        }

        private protected abstract INodeArrowsGenerator InitArrowsGenerator();

        private void SetCommandsBindings()
        {
            DropCommand = ReactiveCommand.Create<Vector2>(CommandToDrop);
        }

        private void CommandToDrop(Vector2 posOnCanvas)
        {
            Flowchart.DropSelectedNodes(posOnCanvas);
        }

        private void HandleArrowConnectorActionEvent(object sender, ArrowConnectorActionEventArgs e)
        {
            // Recomputes only on attach, on detach, or when a connector's IsDragging changes.
            // Other connector events are ignored.
            if (e.ArrowConnectorAction is ArrowConnectorAction.Attached or
                ArrowConnectorAction.Detached ||
                e.PropertyChangedName == nameof(IsDragging))
            {
                SetIsAnyConnectorAttachingToStep();
            }
        }

        private void HandleStepPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateStepRelatedProperties();
        }

        private void SetIsAnyConnectorAttachingToStep()
        {
            // Reads the source list's Items, not the bound output, so the result includes changes
            // not yet dispatched to the main thread.
            IsAnyConnectorAttachingToStep = _inputConnectionsSource.Items.Any(x => x.IsDragging);
        }

        private void UpdateStepRelatedProperties()
        {
            // GlobalIndex is refreshed for every step. The enabled, error and warning flags only
            // come from an ExecutableStep, so other steps leave them at their previous values.
            GlobalIndex = Step.GlobalIndex;
            if (Step is ExecutableStep step)
            {
                IsEffectivelyEnabled = step.IsEffectivelyEnabled;
                HasErrors = step.HaveErrors;
                HasWarnings = step.HasWarnings;
            }
        }
    }

}
