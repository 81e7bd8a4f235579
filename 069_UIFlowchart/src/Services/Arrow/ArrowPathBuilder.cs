/*
 * Routes an arrow between two connectors along horizontal and vertical lines by building a sparse
 * grid graph from coordinates around the attached steps and searching it with the Roy_T.AStar path
 * finder. RebuildPath first sets the shared fields (effective steps, their bounds, the anchor
 * positions), which every grid, blocking and connection helper reads, so they must be assigned
 * before the graph is built. If both ends resolve to the same step, a fixed loop is emitted
 * instead. Otherwise axis coordinates become grid nodes, allowed pairs are linked, and the found
 * path is turned into points trimmed to the step borders. The previous points in _pathSource bias
 * edge weights toward the old route.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Numerics;
using Roy_T.AStar.Graphs;
using Roy_T.AStar.Paths;
using Roy_T.AStar.Primitives;
using Path = Roy_T.AStar.Paths.Path;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using UI.Flowchart.Models;

namespace UI.Flowchart.Services.Arrow;

/// <summary>
/// Holds one connector pair and keeps its last grid and path between rebuilds, so each rebuild can
/// be compared against the route drawn before it.
/// </summary>
internal sealed class ArrowPathBuilder
{
    /// <summary>
    /// Clearance around each step. Grid lines run this far outside the step rectangle, and the
    /// blocking and crossing tests widen the bounds by the same amount; because those tests are
    /// strict, a line lying exactly on the offset stays usable.
    /// </summary>
    internal const float StepBoundsOffset = 10f;

    /// <summary>
    /// Multiplier on the velocity of edges that lie on a line the previous path used. A higher
    /// velocity makes the edge cheaper for the search, so a rebuilt arrow tends to keep its former
    /// route; for example, a 40-unit edge gets velocity 60 instead of 40.
    /// </summary>
    private const float PreviousPathSpeedFactor = 1.5f;

    /// <summary>
    /// Effective steps for the two ends, set by RebuildPath. Either may be a collapsed container
    /// rather than the attached node, and either is null when its connector has no attached node.
    /// </summary>
    private ViewModels.StepNodes.NodeViewModel _startStep;
    private ViewModels.StepNodes.NodeViewModel _endStep;

    /// <summary>
    /// Rectangles used for routing. When a step resolves to null, the value from the previous
    /// rebuild is left in place.
    /// </summary>
    private RectangleBounds _startStepBounds;
    private RectangleBounds _endStepBounds;

    /// <summary>
    /// Anchor that a found path must start on: the step centre when the connector is attached, or
    /// the connector's own canvas centre otherwise. Grid nodes are matched against it by ceiling.
    /// </summary>
    private Vector2 _startPosition;

    private Vector2 _endPosition;

    private readonly ArrowConnectorViewModel _startConnector;
    private readonly ArrowConnectorViewModel _endConnector;
    /// <summary>
    /// Point list that is refilled in place on every change. _pathOutput wraps this same list, so
    /// the exposed Path reflects each update without a new collection.
    /// </summary>
    private readonly List<Vector2> _pathSource;
    private readonly ReadOnlyCollection<Vector2> _pathOutput;
    private readonly PathFinder _pathFinder;
    /// <summary>
    /// Rows follow the sorted Y coordinates and columns the sorted X coordinates. Blocked cells
    /// hold null, so [row][column] indexing stays aligned for the backward scans.
    /// </summary>
    private readonly List<List<Node>> _graphNodesGrid;

    internal ArrowPathBuilder(ArrowConnectorViewModel startConnector, ArrowConnectorViewModel endConnector)
    {
        _startConnector = startConnector;
        _endConnector = endConnector;
        _pathSource = new List<Vector2>();
        _pathOutput = new ReadOnlyCollection<Vector2>(_pathSource);
        _pathFinder = new PathFinder();
        _graphNodesGrid = new List<List<Node>>();
    }

    internal ReadOnlyCollection<Vector2> Path => _pathOutput;

    /// <summary>
    /// Returns the grid from the last routed rebuild, null cells included. The same-step loop case
    /// and AddToPosition leave it unchanged.
    /// </summary>
    internal List<List<Node>> GraphNodesGrid => _graphNodesGrid;

    /// <summary>
    /// Shifts the existing path by a fixed offset without re-routing; for example, point (10,20)
    /// with a change of (5,-3) becomes (15,17). The copy is needed because the list is cleared and
    /// refilled in place.
    /// </summary>
    internal void AddToPosition(float xChange, float yChange, EventHandler<IEnumerable<Vector2>> pathRecalculatedNotification)
    {
        var pathCopy = _pathSource.ToList();
        _pathSource.Clear();

        foreach (var point in pathCopy)
        {
            _pathSource.Add(new Vector2(point.X + xChange, point.Y + yChange));
        }

        pathRecalculatedNotification?.Invoke(_startConnector.Arrow, _pathSource);
    }

    internal void RebuildPath(
        ArrowConnectorViewModel startConnector,
        ArrowConnectorViewModel endConnector,
        EventHandler<IEnumerable<Vector2>> pathRecalculatedNotification)
    {
        _startStep = GetActualStep(_startConnector, out var isStartConParentColleped);
        _endStep = GetActualStep(_endConnector, out var isEndConParentCollapsed);
        var isStartConAttachedToHeader = isStartConParentColleped || _startConnector.AttachedToHeader;
        var isEndConAttachedToHeader = isEndConParentCollapsed || _endConnector.AttachedToHeader;

        // When no step is resolved, the bounds field keeps its previous value. Positions for an
        // unattached connector do not read it.
        if (_startStep is not null)
        {
            _startStepBounds = GetStepBounds(_startStep, isStartConAttachedToHeader);
        }

        if (_endStep is not null)
        {
            _endStepBounds = GetStepBounds(_endStep, isEndConAttachedToHeader);
        }

        _startPosition = GetArrowConnectionPosition(_startConnector, _startStepBounds);
        _endPosition = GetArrowConnectionPosition(_endConnector, _endStepBounds);

        // When both ends resolve to the same step, a fixed loop replaces the grid search. It
        // returns before FillPathSource, so no trimming is applied.
        if (_startStep is not null && _endStep is not null && _startStep == _endStep)
        {
            var loopedPath = GetLoopedPath();

            _pathSource.Clear();

            foreach (var point in loopedPath)
            {
                _pathSource.Add(point);
            }

            pathRecalculatedNotification?.Invoke(_startConnector.Arrow, _pathSource);
            return;
        }

        // An attached end contributes three coordinates per axis (outside the low edge by the
        // offset, the centre, and outside the high edge by the offset); an unattached end
        // contributes only its own coordinate. For example, two attached steps with a gap between
        // them give five columns after merging.
        var startConXAxisPoints = GetArrowPathGraphXAxisPoint(startConnector, _startStepBounds);
        var startConYAxisPoints = GetArrowPathGraphYAxisPoint(startConnector, _startStepBounds);

        var endConXAxisPoints = GetArrowPathGraphXAxisPoint(endConnector, _endStepBounds);
        var endConYAxisPoints = GetArrowPathGraphYAxisPoint(endConnector, _endStepBounds);

        var (xAxisPoints, yAxisPoints) = BuildAxisPoints(
            startConXAxisPoints, startConYAxisPoints, endConXAxisPoints, endConYAxisPoints);

        RebuildArrowPathGraph(xAxisPoints, yAxisPoints, out var startConNode, out var endConNode);

        // With no grid node at an anchor the search cannot run, so the previous points stay as
        // they were and no notification is sent.
        if (startConNode is null || endConNode is null)
        {
            return;
        }

        // An infinite maximum velocity makes the library's estimate of the remaining time zero.
        // The search is therefore guided only by accumulated edge durations.
        Path path = _pathFinder.FindPath(startConNode, endConNode, Velocity.FromKilometersPerHour(float.PositiveInfinity));

        FillPathSource(path, pathRecalculatedNotification);
    }

    /// <summary>
    /// Returns the step the arrow should visually attach to. The out flag tells the caller that a
    /// collapsed container stands in, so its header height is used.
    /// </summary>
    private NodeViewModel GetActualStep(ArrowConnectorViewModel arrowConnector, out bool isCollapsedContainer)
    {
        isCollapsedContainer = false;
        var attachedStep = arrowConnector.AttachedNode;
        if (attachedStep is null)
        {
            return null;
        }

        var arrow = arrowConnector.Arrow;
        var collapsedContainer = attachedStep.EnumerateParents()
            .OfType<ContainerNodeViewModel>()
            .FirstOrDefault(x => !x.IsExpanded);

        NodeViewModel actualStep;
        // A collapsed ancestor replaces the node only when the arrow's two nodes have different
        // parents; with a shared parent, the attached node itself is kept. When several ancestors
        // are collapsed, the first non-expanded one that EnumerateParents yields is used.
        if (!arrow.IsAttachedNodesHasSameParent && collapsedContainer is not null)
        {
            actualStep = collapsedContainer;
            isCollapsedContainer = true;
        }
        else
        {
            actualStep = attachedStep;
        }

        return actualStep;
    }

    private RectangleBounds GetStepBounds(NodeViewModel step, bool isArrowAttachedToHeader)
    {
        var width = step.Width;
        // With a header attachment only the header strip is treated as the step, so routing may
        // pass below it.
        var height = isArrowAttachedToHeader ? step.HeaderHeight : step.Height;

        return new RectangleBounds(step.X, step.Y, width, height);
    }

    /// <summary>
    /// An attached end is anchored at the step's centre, which lies inside the step. TrimArrowPath
    /// later moves that point onto the border.
    /// </summary>
    private Vector2 GetArrowConnectionPosition(ArrowConnectorViewModel arrowConnector, RectangleBounds stepBounds)
    {
        if (!arrowConnector.IsAttached)
        {
            return arrowConnector.CenterPosOnCanvas;
        }

        return stepBounds.CenterPoint;
    }

    private IEnumerable<float> GetArrowPathGraphXAxisPoint(ArrowConnectorViewModel arrowConnector, RectangleBounds stepBounds)
    {
        if (!arrowConnector.IsAttached)
        {
            return new[] { arrowConnector.CenterPosOnCanvas.X };
        }

        // Example: Left 100 and Right 200 give 90, 150 and 210.
        var leftX = stepBounds.Left - StepBoundsOffset;
        var rightX = stepBounds.Right + StepBoundsOffset;
        return new[] { leftX, stepBounds.CenterPoint.X, rightX };
    }

    private IEnumerable<float> GetArrowPathGraphYAxisPoint(ArrowConnectorViewModel arrowConnector, RectangleBounds stepBounds)
    {
        if (!arrowConnector.IsAttached)
        {
            return new[] { arrowConnector.CenterPosOnCanvas.Y };
        }

        var topY = stepBounds.Top - StepBoundsOffset;
        var botY = stepBounds.Bottom + StepBoundsOffset;
        return new[] { topY, stepBounds.CenterPoint.Y, botY };
    }

    /// <summary>
    /// Builds one node per pair of coordinates, nulls the cells inside either widened step, and
    /// links every remaining node to earlier nodes in its row and column. Both out nodes stay null
    /// if no coordinate pair matches an anchor.
    /// </summary>
    private void RebuildArrowPathGraph(
        IEnumerable<float> xAxisPoints,
        IEnumerable<float> yAxisPoints,
        out Node startConNode,
        out Node endConNode)
    {
        startConNode = null;
        endConNode = null;
        _graphNodesGrid.Clear();

        for (var y = 0; y < yAxisPoints.Count(); y++)
        {
            var gridRow = new List<Node>();
            _graphNodesGrid.Add(gridRow);

            for (var x = 0; x < xAxisPoints.Count(); x++)
            {
                var nodeIsBusy = false;
                var pointOnX = xAxisPoints.ElementAt(x);
                var pointOnY = yAxisPoints.ElementAt(y);
                var node = new Node(new Position(pointOnX, pointOnY));

                // Anchor nodes are marked busy so they are never blocked, even though a step's
                // centre lies inside its own widened bounds.
                if (IsNodeAtStartPosition(node))
                {
                    startConNode = node;
                    nodeIsBusy = true;
                }

                if (IsNodeAtEndPosition(node))
                {
                    endConNode = node;
                    nodeIsBusy = true;
                }

                // Example: with bounds 100 to 200, the widened range is 90 to 210 exclusive. A
                // node at x 90 is kept, while one at 150 on a centre row is blocked unless it is
                // an anchor.
                if (!nodeIsBusy &&
                    (IsNodeWithinStepBounds(node, _startConnector, _startStepBounds)
                     || IsNodeWithinStepBounds(node, _endConnector, _endStepBounds)))
                {
                    _graphNodesGrid[y].Add(null);
                    continue;
                }

                _graphNodesGrid[y].Add(node);
                // Each new node links back to all earlier nodes to its left and above. Later nodes
                // link back to it, so each allowed pair on a line is joined once, in both
                // directions.
                ConnectNodeWithPreviousNodesOnRow(node, x - 1, y);
                ConnectNodeWithPreviousNodesOnColumn(node, x, y - 1);
            }
        }
    }

    /// <summary>
    /// Walks left from the immediate neighbour, skipping null cells. Edges can therefore span
    /// several columns, so a straight run is a single edge. The walk stops at the first refused
    /// pair that does not allow it to continue.
    /// </summary>
    private void ConnectNodeWithPreviousNodesOnRow(Node node, int startXIndex, int startYIndex)
    {
        var isCurrentNodeAtStartPos = IsNodeAtStartPosition(node);
        var isCurrentNodeAtEndPos = IsNodeAtEndPosition(node);

        for (var x = startXIndex; x >= 0; x--)
        {
            var prevNode = _graphNodesGrid[startYIndex][x];
            if (prevNode is null)
            {
                continue;
            }

            if (CheckIfNodesAllowedToConnectOnXAxis(prevNode, node, isCurrentNodeAtStartPos, isCurrentNodeAtEndPos, out var continueConnectingNodes))
            {
                ComputeNodesSpeed(prevNode, node, out var forwardSpeed, out var backwardSpeed);
                ConnectNodes(prevNode, node, forwardSpeed, backwardSpeed);
            }
            else if (!continueConnectingNodes)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same scan as the row version, walking upward through the column at startXIndex.
    /// </summary>
    private void ConnectNodeWithPreviousNodesOnColumn(Node node, int startXIndex, int startYIndex)
    {
        var isCurrentNodeAtStartPos = IsNodeAtStartPosition(node);
        var isCurrentNodeAtEndPos = IsNodeAtEndPosition(node);

        for (var y = startYIndex; y >= 0; y--)
        {
            var prevNode = _graphNodesGrid[y][startXIndex];
            if (prevNode is null)
            {
                continue;
            }

            if (CheckIfNodesAllowedToConnectOnYAxis(prevNode, node, isCurrentNodeAtStartPos, isCurrentNodeAtEndPos, out var continueConnectingNodes))
            {
                ComputeNodesSpeed(prevNode, node, out var forwardSpeed, out var backwardSpeed);
                ConnectNodes(prevNode, node, forwardSpeed, backwardSpeed);
            }
            else if (!continueConnectingNodes)
            {
                break;
            }
        }
    }

    private bool CheckIfNodesAllowedToConnectOnXAxis(
        Node prevNode,
        Node node,
        bool isCurrentNodeAtStartPosition,
        bool isCurrentNodeAtEndPosition,
        out bool continueConnectingNodes)
    {
        continueConnectingNodes = false;

        var isPrevNodeAtStartPos = IsNodeAtStartPosition(prevNode);
        var isPrevNodeAtEndPos = IsNodeAtEndPosition(prevNode);

        // An edge straight from the start anchor to the end anchor is refused, but the scan goes
        // on to the nodes beyond.
        if (isPrevNodeAtStartPos && isCurrentNodeAtEndPosition ||
            isPrevNodeAtEndPos && isPrevNodeAtStartPos)
        {
            continueConnectingNodes = true;
            return false;
        }

        // The start anchor is not linked to nodes left of its step's left edge, and the scan stops
        // there, so the arrow cannot leave the start step toward its left.
        if (_startStep is not null && isCurrentNodeAtStartPosition)
        {
            if (prevNode.Position.X < _startStep.X)
            {
                return false;
            }
        }

        // The end anchor is not linked to nodes right of its centre, but scanning continues. On a
        // row, the end is therefore reached only from the left.
        if (_endStep is not null && isPrevNodeAtEndPos)
        {
            if (node.Position.X > _endStepBounds.CenterPoint.X)
            {
                continueConnectingNodes = true;
                return false;
            }
        }

        // A segment crossing a widened step is refused and the scan stops, since nodes further
        // left would cross it too. Segments touching an anchor are exempt, because anchors sit
        // inside their own step.
        if (IsNodesIntersectWithStepsOnXAxis(prevNode, node) &&
            !isPrevNodeAtStartPos &&
            !isCurrentNodeAtStartPosition &&
            !isPrevNodeAtEndPos &&
            !isCurrentNodeAtEndPosition)
        {
            return false;
        }

        return true;
    }

    private bool CheckIfNodesAllowedToConnectOnYAxis(
        Node prevNode,
        Node node,
        bool isCurrentNodeAtStartPosition,
        bool isCurrentNodeAtEndPosition,
        out bool continueConnectingNodes)
    {
        continueConnectingNodes = false;

        var isPrevNodeAtStartPos = IsNodeAtStartPosition(prevNode);
        var isPrevNodeAtEndPos = IsNodeAtEndPosition(prevNode);

        if (isPrevNodeAtStartPos && isCurrentNodeAtEndPosition ||
            isPrevNodeAtEndPos && isPrevNodeAtStartPos)
        {
            continueConnectingNodes = true;
            return false;
        }

        // Vertical counterpart: the start anchor is not linked upward beyond its step's top.
        if (_startStep is not null && isCurrentNodeAtStartPosition)
        {
            if (prevNode.Position.Y < _startStep.Y)
            {
                return false;
            }
        }

        // The end anchor is not linked to nodes below its centre, so on a column it is reached
        // only from above.
        if (_endStep is not null && isPrevNodeAtEndPos)
        {
            if (node.Position.Y > _endStepBounds.CenterPoint.Y)
            {
                continueConnectingNodes = true;
                return false;
            }
        }

        if (IsNodesIntersectWithStepsOnYAxis(prevNode, node) &&
            !isPrevNodeAtStartPos &&
            !isCurrentNodeAtStartPosition &&
            !isPrevNodeAtEndPos &&
            !isCurrentNodeAtEndPosition)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares by ceiling, so small fractions match. For example, 150.2 and 150.9 both give 151,
    /// while 150.0 and 150.1 give 150 and 151 and do not match.
    /// </summary>
    private bool IsNodeAtStartPosition(Node node)
    {
        return MathF.Ceiling(node.Position.X) == MathF.Ceiling(_startPosition.X)
               && MathF.Ceiling(node.Position.Y) == MathF.Ceiling(_startPosition.Y);
    }

    private bool IsNodeAtEndPosition(Node node)
    {
        return MathF.Ceiling(node.Position.X) == MathF.Ceiling(_endPosition.X)
               && MathF.Ceiling(node.Position.Y) == MathF.Ceiling(_endPosition.Y);
    }

    private bool IsNodesIntersectWithStepsOnXAxis(Node prevNode, Node node)
    {
        return IsNodesIntersectWithStepOnXAxis(prevNode, node, _startConnector, _startStepBounds)
               || IsNodesIntersectWithStepOnXAxis(prevNode, node, _endConnector, _endStepBounds);
    }

    private bool IsNodesIntersectWithStepsOnYAxis(Node prevNode, Node node)
    {
        return IsNodesIntersectWithStepOnYAxis(prevNode, node, _startConnector, _startStepBounds)
               || IsNodesIntersectWithStepOnYAxis(prevNode, node, _endConnector, _endStepBounds);
    }

    /// <summary>
    /// True when the span from prevNode to node overlaps the step horizontally and both nodes lie
    /// strictly inside its widened vertical range. Example: bounds Left 100, Right 200, Top 50 and
    /// Bottom 100, with nodes at (90,75) and (210,75), intersect. At y 40 they do not, because 40
    /// equals Top minus the offset.
    /// </summary>
    private bool IsNodesIntersectWithStepOnXAxis(
        Node prevNode,
        Node node,
        ArrowConnectorViewModel connector,
        RectangleBounds bounds)
    {
        // An unattached connector has no step to avoid, so its bounds never block.
        if (connector.IsAttached)
        {
            if (prevNode.Position.X < MathF.Floor(bounds.Right))
            {
                if (node.Position.X > MathF.Ceiling(bounds.Left))
                {
                    if (InRange(prevNode.Position.Y, bounds.Top - StepBoundsOffset, bounds.Bottom + StepBoundsOffset))
                    {
                        return InRange(node.Position.Y, bounds.Top - StepBoundsOffset, bounds.Bottom + StepBoundsOffset);
                    }
                }
            }
        }

        return false;
    }

    private bool IsNodesIntersectWithStepOnYAxis(
        Node prevNode,
        Node node,
        ArrowConnectorViewModel connector,
        RectangleBounds bounds)
    {
        if (connector.IsAttached)
        {
            if (prevNode.Position.Y < MathF.Floor(bounds.Bottom))
            {
                if (node.Position.Y > MathF.Ceiling(bounds.Top))
                {
                    if (InRange(prevNode.Position.X, bounds.Left - StepBoundsOffset, bounds.Right + StepBoundsOffset))
                    {
                        return InRange(node.Position.X, bounds.Left - StepBoundsOffset, bounds.Right + StepBoundsOffset);
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Marks a node as blocked when it lies strictly inside the step rectangle widened by the
    /// offset. Nodes exactly on the offset lines remain free for routing.
    /// </summary>
    private bool IsNodeWithinStepBounds(Node graphNode, ArrowConnectorViewModel connector, RectangleBounds nodeBounds)
    {
        if (!connector.IsAttached)
        {
            return false;
        }

        if (InRange(graphNode.Position.X, nodeBounds.Left - StepBoundsOffset, nodeBounds.Right + StepBoundsOffset)
            && InRange(graphNode.Position.Y, nodeBounds.Top - StepBoundsOffset, nodeBounds.Bottom + StepBoundsOffset))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Both ends are exclusive, so a value equal to min or max is out of range.
    /// </summary>
    private bool InRange(float value, float min, float max)
    {
        return min < value && value < max;
    }

    /// <summary>
    /// The library weighs an edge by its length divided by its velocity. Setting velocity equal to
    /// length makes most edges cost about one unit, so the search favours routes with fewer edges,
    /// which means fewer bends.
    /// </summary>
    private void ComputeNodesSpeed(
        Node prevNode,
        Node node,
        out float forwardSpeed,
        out float backwardSpeed)
    {
        var nodePoint = new Vector2(node.Position.X, node.Position.Y);
        var prevNodePoint = new Vector2(prevNode.Position.X, prevNode.Position.Y);
        var dist = Vector2.Distance(nodePoint, prevNodePoint);

        forwardSpeed = dist;
        backwardSpeed = dist;

        // Counts previous path points on the vertical line through both nodes, or on the
        // horizontal line. Two or more points mean the old path ran along that line; for example,
        // old points (150,40) and (150,300) mark x 150 as reused.
        if (_pathSource.Count(p => p.X == prevNode.Position.X && p.X == node.Position.X) >= 2
            || _pathSource.Count(p => p.Y == prevNode.Position.Y && p.Y == node.Position.Y) >= 2)
        {
            forwardSpeed *= PreviousPathSpeedFactor;
            backwardSpeed *= PreviousPathSpeedFactor;
        }

        // The floor of 1 keeps a zero-length edge between coinciding coordinates from getting zero
        // velocity.
        forwardSpeed = Math.Clamp(forwardSpeed, 1, float.PositiveInfinity);
        backwardSpeed = Math.Clamp(backwardSpeed, 1, float.PositiveInfinity);
    }

    /// <summary>
    /// Links both directions so the search can travel the edge either way, each direction with its
    /// own velocity.
    /// </summary>
    private void ConnectNodes(Node prevNode, Node node, float forwardSpeed, float backwardSpeed)
    {
        node.Connect(prevNode, Velocity.FromKilometersPerHour(backwardSpeed));
        prevNode.Connect(node, Velocity.FromKilometersPerHour(forwardSpeed));
    }

    /// <summary>
    /// Puts the lower set first, merges the inner gap, and sorts. Example: X sets 90,150,210 and
    /// 290,350,410 have indexes 2 and 3 at 210 and 290, which become 250, giving
    /// 90,150,250,350,410.
    /// </summary>
    private (List<float> XAxisPoints, List<float> YAxisPoints) BuildAxisPoints(
        IEnumerable<float> startConXAxisPoints,
        IEnumerable<float> startConYAxisPoints,
        IEnumerable<float> endConXAxisPoints,
        IEnumerable<float> endConYAxisPoints)
    {
        var xAxisPoints = startConXAxisPoints.First() < endConXAxisPoints.First()
            ? startConXAxisPoints.Concat(endConXAxisPoints).ToList()
            : endConXAxisPoints.Concat(startConXAxisPoints).ToList();

        var yAxisPoints = startConYAxisPoints.First() < endConYAxisPoints.First()
            ? startConYAxisPoints.Concat(endConYAxisPoints).ToList()
            : endConYAxisPoints.Concat(startConYAxisPoints).ToList();

        // Six points occur only when both ends are attached. A gap between the two steps then gets
        // one shared channel at its middle instead of two lines.
        if (xAxisPoints.Count == 6)
        {
            var needSingleXPath = xAxisPoints[2] < xAxisPoints[3];
            if (needSingleXPath)
            {
                var x = (xAxisPoints[2] + xAxisPoints[3]) / 2;
                xAxisPoints.RemoveRange(2, 2);
                xAxisPoints.Insert(2, x);
            }
        }

        if (yAxisPoints.Count == 6)
        {
            var needSingleYPath = yAxisPoints[2] < yAxisPoints[3];
            if (needSingleYPath)
            {
                var y = (yAxisPoints[2] + yAxisPoints[3]) / 2;
                yAxisPoints.RemoveRange(2, 2);
                yAxisPoints.Insert(2, y);
            }
        }

        xAxisPoints.Sort();
        yAxisPoints.Sort();

        return (xAxisPoints, yAxisPoints);
    }

    /// <summary>
    /// Converts the search result into points, falls back to a straight two-point line, trims the
    /// ends onto the step borders, and notifies.
    /// </summary>
    private void FillPathSource(Path path, EventHandler<IEnumerable<Vector2>> pathRecalculatedNotification)
    {
        _pathSource.Clear();

        if (IsPathFound(path))
        {
            var firstPoint = new Vector2(path.Edges[0].Start.Position.X, path.Edges[0].Start.Position.Y);
            _pathSource.Add(firstPoint);

            // Only edge start points are read, and a point already in the list is not added again.
            // The final end point is appended separately, without that check.
            for (var i = 1; i < path.Edges.Count; i++)
            {
                var newPoint = new Vector2(path.Edges[i].Start.Position.X, path.Edges[i].Start.Position.Y);
                if (!_pathSource.Any(p => p.X == newPoint.X && p.Y == newPoint.Y))
                {
                    _pathSource.Add(newPoint);
                }
            }

            var lastPoint = new Vector2(path.Edges[^1].End.Position.X, path.Edges[^1].End.Position.Y);
            _pathSource.Add(lastPoint);

            // check if arrow path is straight and clear points
            var firstX = MathF.Ceiling(_pathSource[0].X);
            var firstY = MathF.Ceiling(_pathSource[0].Y);

            // If every point shares one X or one Y by ceiling, the path is a straight line and is
            // reduced to its two anchors.
            if (_pathSource.All(v => MathF.Ceiling(v.X) == firstX)
                || _pathSource.All(v => MathF.Ceiling(v.Y) == firstY))
            {
                _pathSource.Clear();
                _pathSource.Add(_startPosition);
                _pathSource.Add(_endPosition);
            }
        }
        else
        {
            // Without a proper path, the arrow is drawn as a straight line between the anchors.
            _pathSource.Add(_startPosition);
            _pathSource.Add(_endPosition);
        }

        // Trimming reads the first two and last two points; both branches above leave at least
        // two.
        TrimArrowPath(_pathSource);

        pathRecalculatedNotification?.Invoke(_startConnector.Arrow, _pathSource);
    }

    /// <summary>
    /// An empty result, or one whose ends do not match both anchors by ceiling, counts as not
    /// found.
    /// </summary>
    private bool IsPathFound(Path path)
    {
        if (path.Edges.Count == 0)
        {
            return false;
        }

        var firstNode = path.Edges[0].Start;
        var lastNode = path.Edges[^1].End;

        var firstPoint = new Vector2(MathF.Ceiling(firstNode.Position.X), MathF.Ceiling(firstNode.Position.Y));
        var lastPoint = new Vector2(MathF.Ceiling(lastNode.Position.X), MathF.Ceiling(lastNode.Position.Y));

        var startPoint = new Vector2(MathF.Ceiling(_startPosition.X), MathF.Ceiling(_startPosition.Y));
        var endPoint = new Vector2(MathF.Ceiling(_endPosition.X), MathF.Ceiling(_endPosition.Y));

        return firstPoint == startPoint && lastPoint == endPoint;
    }

    private void TrimArrowPath(IList<Vector2> arrowPath)
    {
        TrimArrowPathAtStart(arrowPath);
        TrimArrowPathAtEnd(arrowPath);
    }

    /// <summary>
    /// Moves the first point from inside the start step onto the border facing the next point.
    /// Example: bounds Top 50 and Bottom 100 with start (150,75) and next (150,40) give the same X,
    /// and because 75 is greater than 40 the start becomes (150,50).
    /// </summary>
    private void TrimArrowPathAtStart(IList<Vector2> arrowPath)
    {
        var startPoint = arrowPath[0];
        var nextPoint = arrowPath[1];
        // Nothing is trimmed when there is no step or the first point is already outside it.
        if (_startStep is null || !_startStep.BoundsContains(startPoint))
        {
            return;
        }

        float trimmedX;
        float trimmedY;

        if (MathF.Ceiling(startPoint.X) == MathF.Ceiling(nextPoint.X))
        {
            trimmedX = startPoint.X;
            trimmedY = startPoint.Y > nextPoint.Y
                ? _startStepBounds.Top
                : _startStepBounds.Bottom;
        }
        else
        {
            trimmedY = startPoint.Y;
            trimmedX = startPoint.X > nextPoint.X
                ? _startStepBounds.Left
                : _startStepBounds.Right;
        }

        arrowPath.RemoveAt(0);
        arrowPath.Insert(0, new Vector2(trimmedX, trimmedY));
    }

    /// <summary>
    /// Mirror of the start trim: the last point moves onto the end step's border on the side of the
    /// previous point.
    /// </summary>
    private void TrimArrowPathAtEnd(IList<Vector2> arrowPath)
    {
        var pathEndIndex = arrowPath.Count;
        var endPoint = arrowPath[pathEndIndex - 1];
        var previousPoint = arrowPath[pathEndIndex - 2];
        if (_endStep is null || !_endStep.BoundsContains(endPoint))
        {
            return;
        }

        float trimmedX;
        float trimmedY;

        if (MathF.Ceiling(endPoint.X) == MathF.Ceiling(previousPoint.X))
        {
            trimmedX = endPoint.X;
            trimmedY = endPoint.Y > previousPoint.Y
                ? _endStepBounds.Top
                : _endStepBounds.Bottom;
        }
        else
        {
            trimmedY = endPoint.Y;
            trimmedX = endPoint.X > previousPoint.X
                ? _endStepBounds.Left
                : _endStepBounds.Right;
        }

        arrowPath.RemoveAt(pathEndIndex - 1);
        arrowPath.Add(new Vector2(trimmedX, trimmedY));
    }

    /// <summary>
    /// Fixed loop for an arrow whose ends share one step. Example: bounds Left 100, Right 200, Top
    /// 50 and Bottom 100 give (200,75), (210,75), (210,40), (150,40) and (150,50), leaving the
    /// right edge and entering the top.
    /// </summary>
    private IEnumerable<Vector2> GetLoopedPath()
    {
        yield return new Vector2(_startStepBounds.Right, _startStepBounds.CenterPoint.Y);
        yield return new Vector2(_startStepBounds.Right + StepBoundsOffset, _startStepBounds.CenterPoint.Y);
        yield return new Vector2(_startStepBounds.Right + StepBoundsOffset, _startStepBounds.Top - StepBoundsOffset);
        yield return new Vector2(_startStepBounds.CenterPoint.X, _startStepBounds.Top - StepBoundsOffset);
        yield return new Vector2(_startStepBounds.CenterPoint.X, _startStepBounds.Top);
    }
}
