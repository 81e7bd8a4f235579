/*
 * Models one flowchart arrow: its start connector is attached to the parent node of a source node
 * connector, and its end is either attached to a node or being dragged. ArrowPathBuilder builds
 * the path and is given PathRecalculated. The path is rebuilt when a detached connector moves,
 * when an attached node's bounds change, or when a connector attaches to a different node. While
 * the view is active, the arrow subscribes to events on its connectors and attached nodes and
 * drops those subscriptions on deactivation. When an end drag stops, it compares the attached
 * nodes with a snapshot taken when the drag started and notifies the affected node of the
 * connection or disconnection.
 */
using System.Collections.ObjectModel;
using System.Numerics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Roy_T.AStar.Graphs;
using UI.Flowchart.Enums;
using UI.Flowchart.Models;
using UI.Flowchart.Services.Arrow;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels;

public sealed class ArrowViewModel : FlowchartItemViewModel
{
    private const bool DisplayPathGraph = false;
    private readonly ArrowPathBuilder _arrowPathBuilder;
    /// <summary>
    /// Pool of path-graph view models reused by index in DisplayPathGraphNodesAsync; it is emptied
    /// when the arrow leaves the flowchart.
    /// </summary>
    private readonly List<PathGraphNodeViewModel> _pathGraphNodes;
    /// <summary>
    /// Together with _previousEndNode, this holds the nodes attached when the last drag began or
    /// ended, which CommandToInvokeConnectionChanged compares against.
    /// </summary>
    private NodeViewModel _previousStartNode;
    private NodeViewModel _previousEndNode;
    /// <summary>
    /// Replaceable through UpdateSourceNodeConnector; its type decides which node counts as the
    /// start's parent in IsAttachedNodesHasSameParent.
    /// </summary>
    private NodeConnectorViewModel _sourceNodeConnector;
    public event EventHandler<IEnumerable<Vector2>> PathRecalculated;

    /// <summary>
    /// endNode may be null, leaving the end connector unattached, for example while the user drags
    /// out a new arrow.
    /// </summary>
    public ArrowViewModel(
        NodeConnectorViewModel sourceNodeConnector,
        NodeViewModel endNode,
        FlowchartViewModel flowchart,
        bool isEndBeingDragged)
        : base(flowchart)
    {
        _pathGraphNodes = new List<PathGraphNodeViewModel>();
        _sourceNodeConnector = sourceNodeConnector;

        StartArrowConnector = new ArrowConnectorViewModel(this, true, _flowchart);
        EndArrowConnector = new ArrowConnectorViewModel(this, false, _flowchart)
        {
            IsDragging = isEndBeingDragged,
        };

        StartArrowConnector.Attach(sourceNodeConnector.ParentNode);

        if (endNode is not null)
            EndArrowConnector.Attach(endNode);

        // The builder is created only after both connectors are attached, since it receives them.
        _arrowPathBuilder = new ArrowPathBuilder(StartArrowConnector, EndArrowConnector);

        InvokeConnectionChangedCommand = ReactiveCommand.Create<bool>(CommandToInvokeConnectionChanged);

        // The initial path is computed here in the constructor, before the view is activated and
        // any event handlers exist.
        RecalculateArrowPath();

        // Everything subscribed here lives only while the view is active. The IsDragging pipeline
        // skips its initial value, so the command runs only on real drag start and stop
        // transitions.
        this.WhenActivated(
            d =>
            {
                StartArrowConnector.BoundsChanged += HandleArrowConnectorPositionChanged;
                EndArrowConnector.BoundsChanged += HandleArrowConnectorPositionChanged;

                StartArrowConnector.AttachedNodeChanged += HandleArrowConnectorAttachedNodeChanged;
                EndArrowConnector.AttachedNodeChanged += HandleArrowConnectorAttachedNodeChanged;

                // These bind nodes already attached at activation; later attachments are rebound
                // by HandleArrowConnectorAttachedNodeChanged.
                SetAttachedNodeBindings(StartArrowConnector.AttachedNode);
                SetAttachedNodeBindings(EndArrowConnector.AttachedNode);

                this
                    .WhenAnyValue(
                        x => x.StartArrowConnector.AttachedNode,
                        x => x.EndArrowConnector.AttachedNode,
                        (startNode, endNode) => (startNode, endNode, this))
                    .Select(
                        x =>
                        {
                            // An unattached end never counts as sharing a parent.
                            if (x.startNode is null || x.endNode is null)
                                return false;

                            // The InternalContainerHeaderConnector will attach to the container itself
                            // in that case ParentContainerNode will be null
                            var startParentNode = x.Item3.SourceNodeConnector is InternalContainerHeaderConnectorViewModel
                                ? x.startNode
                                : x.startNode.ParentContainerNode;

                            var endParentNode = x.endNode.ParentContainerNode;

                            // True when both ends sit directly in the same container, or both in
                            // none.
                            return startParentNode == endParentNode;
                        }
                    )
                    .ToPropertyEx(
                        this,
                        x => x.IsAttachedNodesHasSameParent)
                    .DisposeWith(d);

                // When end arrow connector attaching process is stopped
                EndArrowConnector
                    .WhenAnyValue(x => x.IsDragging)
                    .Skip(1)
                    .InvokeCommand(this, x => x.InvokeConnectionChangedCommand)
                    .DisposeWith(d);

                UpdateZIndex();

                // On deactivation, this unbinds the nodes attached at that moment, matching the
                // rebinding done on each attachment change.
                Disposable
                    .Create(
                        () =>
                        {
                            StartArrowConnector.BoundsChanged -= HandleArrowConnectorPositionChanged;
                            EndArrowConnector.BoundsChanged -= HandleArrowConnectorPositionChanged;

                            StartArrowConnector.AttachedNodeChanged -= HandleArrowConnectorAttachedNodeChanged;
                            EndArrowConnector.AttachedNodeChanged -= HandleArrowConnectorAttachedNodeChanged;

                            RemoveAttachedNodeBindings(StartArrowConnector.AttachedNode);
                            RemoveAttachedNodeBindings(EndArrowConnector.AttachedNode);
                        }
                    )
                    .DisposeWith(d);
            }
        );
    }

    /// <summary>
    /// The value is produced by the WhenAnyValue pipeline in WhenActivated, so it stays false until
    /// the view is activated.
    /// </summary>
    [ObservableAsProperty] internal bool IsAttachedNodesHasSameParent { get; }

    private ReactiveCommand<bool, System.Reactive.Unit> InvokeConnectionChangedCommand { get; set; }

    public ArrowConnectorViewModel StartArrowConnector { get; private set; }
    public ArrowConnectorViewModel EndArrowConnector { get; private set; }
    public ReadOnlyCollection<Vector2> Path => _arrowPathBuilder.Path;

    public NodeConnectorViewModel SourceNodeConnector => _sourceNodeConnector;

    /// <summary>
    /// The existing path is shifted only when IsPathCalculationAllowed is false, meaning both
    /// attached ends have a dragging ancestor. Otherwise this does nothing.
    /// </summary>
    internal override void AddToPosition(float xChange, float yChange)
    {
        if (IsPathCalculationAllowed())
            return;

        _arrowPathBuilder.AddToPosition(xChange, yChange, PathRecalculated);
    }

    /// <summary>
    /// Returns the bounding box of the path points; the offsets move only the origin. Points (10,5)
    /// and (30,25) give x 10, y 5, width 20 and height 20. Enumerable.Min throws on an empty
    /// sequence, so Path needs at least one point.
    /// </summary>
    internal override RectangleBounds GetBounds(float xOffsetAddition = 0, float yOffsetAddition = 0)
    {
        var x = Path.Min(p => p.X);
        var y = Path.Min(p => p.Y);
        var x2 = Path.Max(p => p.X);
        var y2 = Path.Max(p => p.Y);

        return new RectangleBounds(x + xOffsetAddition, y + yOffsetAddition, x2 - x, y2 - y);
    }

    /// <summary>
    /// Visibility is left unchanged unless both ends are attached and share a top-level collapsed
    /// container. Only the end connector is hidden along with the arrow.
    /// </summary>
    internal override void Hide()
    {
        var startNode = StartArrowConnector.AttachedNode;
        var endNode = EndArrowConnector.AttachedNode;

        if (startNode is null || endNode is null)
            return;

        var isNodeInTheSameCollapsedContainer = IsAttachedNodesContainsInSameTopLevelCollapsedContainer(startNode, endNode);

        if (isNodeInTheSameCollapsedContainer)
        {
            IsVisible = false;
            EndArrowConnector.Hide();
        }
    }

    internal override void Show()
    {
        IsVisible = true;
        EndArrowConnector.Show();
    }

    internal override async Task AddToFlowchartAsync()
    {
        await base.AddToFlowchartAsync();
        await StartArrowConnector.AddToFlowchartAsync();
        await EndArrowConnector.AddToFlowchartAsync();
    }


    /// <summary>
    /// Clearing the pool ensures a later display creates new path-graph view models instead of
    /// reusing removed ones.
    /// </summary>
    internal override async Task RemoveFromFlowchartAsync()
    {
        await base.RemoveFromFlowchartAsync();
        await StartArrowConnector.RemoveFromFlowchartAsync();
        await EndArrowConnector.RemoveFromFlowchartAsync();

        foreach (var node in _pathGraphNodes)
        {
            await node.RemoveFromFlowchartAsync();
        }

        _pathGraphNodes.Clear();
    }

    internal void UpdateSourceNodeConnector(NodeConnectorViewModel nodeConnector)
    {
        _sourceNodeConnector = nodeConnector;
    }

    internal void RecalculateArrowPath()
    {
        if (IsPathCalculationAllowed())
            _arrowPathBuilder.RebuildPath(StartArrowConnector, EndArrowConnector, PathRecalculated);
    }

    /// <summary>
    /// Each call must be matched by RemoveAttachedNodeBindings on the same node, or a second call
    /// would subscribe the handlers twice.
    /// </summary>
    private void SetAttachedNodeBindings(NodeViewModel? attachedNode)
    {
        if (attachedNode is not null)
        {
            attachedNode.BoundsChanged += HandleAttachedNodeBoundsChanged;
            attachedNode.PropertyChanged += HandleAttachedNodePropertyChanged;
        }
    }

    private void RemoveAttachedNodeBindings(NodeViewModel? attachedNode)
    {
        if (attachedNode is not null)
        {
            attachedNode.BoundsChanged -= HandleAttachedNodeBoundsChanged;
            attachedNode.PropertyChanged -= HandleAttachedNodePropertyChanged;
        }
    }

    /// <summary>
    /// Only a detached connector triggers a rebuild, and only when its position, not just its size,
    /// changed.
    /// </summary>
    private void HandleArrowConnectorPositionChanged(object sender, BoundsChangedEventArgs e)
    {
        var arrowConnector = (ArrowConnectorViewModel)sender;

        // Recalculate arrow path only when detached connector was moved
        // When node with attached node is moved default SourceNodeConnector will be changed
        // and connector bounds will be also changed
        if (arrowConnector.AttachedNode is null && e.IsPositionChanged)
            RecalculateArrowPath();
    }

    private void HandleAttachedNodeBoundsChanged(object sender, BoundsChangedEventArgs e)
    {
        var node = (NodeViewModel)sender;

        // Nodes that have not been sized yet are ignored, so no path is built against empty
        // bounds.
        if (node == null || !node.HasSize)
            return;

        RecalculateArrowPath();
    }

    private void HandleAttachedNodePropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(NodeViewModel.ZIndex))
            UpdateZIndex();
    }

    /// <summary>
    /// Reconciles the pool with pathGraphNodes by index: an existing entry is reset and shown, a
    /// missing one is created and added, and a null input hides the pooled entry. For example, a
    /// pool of 5 and 3 inputs resets 3 entries and hides indices 3 and 4. A pool of 2 and 4 inputs
    /// resets 2 and creates 2.
    /// </summary>
    private async Task DisplayPathGraphNodesAsync(IEnumerable<Node> pathGraphNodes)
    {
        if (pathGraphNodes is null)
            return;

        for (int i = 0; i < pathGraphNodes.Count(); i++)
        {
            var pathNode = pathGraphNodes.ElementAt(i);

            PathGraphNodeViewModel? pathGraphNode = null;

            //// Existed path graph node
            if (_pathGraphNodes.Count > i)
                pathGraphNode = _pathGraphNodes[i];

            //// No new path graph node
            if (pathNode is null)
            {
                //// Hide existed path graph node
                pathGraphNode?.Hide();

                continue;
            }

            // New path graph node
            if (pathGraphNode is null)
            {
                pathGraphNode = new PathGraphNodeViewModel(pathNode, _flowchart);
                _pathGraphNodes.Add(pathGraphNode);

                await pathGraphNode.AddToFlowchartAsync();
            }
            // Update existed path graph node
            else
            {
                pathGraphNode.Reset(pathNode);
                pathGraphNode.Show();
            }
        }

        //// Hide remaining path graph nodes
        for (int i = pathGraphNodes.Count(); i < _pathGraphNodes.Count; i++)
        {
            _pathGraphNodes[i].Hide();
        }
    }

    private void UpdateZIndex()
    {
        var startNode = StartArrowConnector.AttachedNode;
        var endNode = EndArrowConnector.AttachedNode;

        // An unattached end counts as one above the highest ZIndex among all flowchart items. For
        // example, a start node at 3 and a free end with a maximum of 7 give the arrow 8.
        int startNodeIndex = startNode is not null ? startNode.ZIndex : Flowchart.Items.Max(x => x.ZIndex) + 1;
        int endNodeIndex = endNode is not null ? endNode.ZIndex : Flowchart.Items.Max(x => x.ZIndex) + 1;

        ZIndex = Math.Max(startNodeIndex, endNodeIndex);
    }

    /// <summary>
    /// Returns false only when both ends are attached and each has at least one dragging ancestor,
    /// not counting the node itself. One example is both nodes inside a container being dragged; in
    /// that case the path is moved by AddToPosition instead of being rebuilt.
    /// </summary>
    private bool IsPathCalculationAllowed()
    {
        var startParents = StartArrowConnector.AttachedNode?.EnumerateParents(includeInitialNode: false);
        var endParents = EndArrowConnector.AttachedNode?.EnumerateParents(includeInitialNode: false);

        if (startParents is not null
            && !startParents.All(n => !n.IsDragging)
            && endParents is not null
            && !endParents.All(n => !n.IsDragging))
            return false;

        return true;
    }

    private bool IsAttachedNodesContainsInSameTopLevelCollapsedContainer(NodeViewModel startNode, NodeViewModel endNode)
    {
        // Picks the last non-root, collapsed container in the start node's EnumerateParents
        // sequence, with the start node itself included.
        var container = startNode.EnumerateParents(includeInitialNode: true)
                                 .OfType<ContainerNodeViewModel>()
                                 .LastOrDefault(x => !x.IsRoot && !x.IsExpanded);

        if (container is null)
            return false;

        // The container itself is included, so an arrow attached to the collapsed container also
        // counts as inside it.
        var containerChildrenItems = container.EnumerateNestedChildItems()
                                              .Concat(Enumerable.Repeat(container, 1));

        var isStartNodeDetectedInsideContainer = false;
        var isEndNodeDetectedInsideContainer = false;

        foreach (var item in containerChildrenItems)
        {
            if (item == startNode)
                isStartNodeDetectedInsideContainer = true;

            if (item == endNode)
                isEndNodeDetectedInsideContainer = true;
        }

        return isStartNodeDetectedInsideContainer && isEndNodeDetectedInsideContainer;
    }

    /// <summary>
    /// Runs on each IsDragging change of the end connector. True means a drag began, so the
    /// currently attached nodes are saved. False means it ended, so the current nodes are compared
    /// with that snapshot.
    /// </summary>
    private void CommandToInvokeConnectionChanged(bool isEndDragging)
    {
        var startNode = StartArrowConnector.AttachedNode;
        var endNode = EndArrowConnector.AttachedNode;

        // Save previous nodes
        if (isEndDragging)
        {
            _previousStartNode = startNode;
            _previousEndNode = endNode;

            return;
        }

        // Detect change the start node
        if (startNode != _previousStartNode)
        {
            // A new node reports Connected with itself; a lost node reports Disconnected with the
            // previous node; no event is raised when both are null.
            var action = startNode != null ? ConnectionAction.Connected : ConnectionAction.Disconnected;
            var node = startNode != null ? startNode : _previousStartNode;
            var eventArgs = new ConnectionChangedEventArgs(action, node, StartArrowConnector);
            node?.InvokeConnectionChangedByUser(eventArgs);
        }

        // Detect change the end node
        if (endNode != _previousEndNode)
        {
            var action = endNode != null ? ConnectionAction.Connected : ConnectionAction.Disconnected;
            var node = endNode != null ? endNode : _previousEndNode;
            var eventArgs = new ConnectionChangedEventArgs(action, node, EndArrowConnector);
            _previousStartNode?.InvokeConnectionChangedByUser(eventArgs);
        }

        // The snapshot is refreshed so that the next stop compares against this state.
        _previousStartNode = startNode;
        _previousEndNode = endNode;
    }

    /// <summary>
    /// Moves the node subscriptions from the old node to the new one, then rebuilds the path for
    /// the new attachment.
    /// </summary>
    private void HandleArrowConnectorAttachedNodeChanged(object sender, AttachedNodeChangedEventArgs e)
    {
        RemoveAttachedNodeBindings(e.OldAttachedNode);
        SetAttachedNodeBindings(e.NewAttachedNode);

        RecalculateArrowPath();
    }
}
