/*
 * Tracks a drag of flowchart nodes and moves the dragged steps into whichever container they are
 * dropped on. Activate wires two reactive streams. When a node's IsDraggingOverContainer turns
 * true, SetDraggableNodes captures the nodes being moved. Each later drag position change calls
 * SetDragOverContainer, which picks the target container, sets the IsDragOver highlight flags and
 * asks containers to validate the drop. Drop uses that captured state: it either moves each step
 * through the script and container, or restores the main node's position when the target rejects
 * the drop.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using VALVINOR.Logic;
using VALVINOR.Logic.Steps.Events;
using DynamicData;
using ReactiveUI;
using UI.Flowchart.Models;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;
using UI.Flowchart.ViewModels.StepNodes.Virtual;

namespace UI.Flowchart.Services.Flowchart;

internal class DragAndDropService
{
    private readonly FlowchartViewModel _flowchart;
    /// <summary>
    /// The node whose drag started the operation; only its position is restored when a drop is
    /// rejected.
    /// </summary>
    private NodeViewModel? _mainDraggableNode;
    private Vector2 _mainDraggableNodePositionBeforeDrag;
    /// <summary>
    /// Filled by SetDraggableNodes. ResetDragOver does not clear it, so it stays until the next
    /// drag starts.
    /// </summary>
    private IEnumerable<FlowchartNodeDragActionData>? _nodesDragData;
    /// <summary>
    /// Null until SetDragOverContainer has run at least once, which is what lets Drop tell a real
    /// drag from a stray drop.
    /// </summary>
    private ContainerNodeViewModel? _dragOverContainer;
            

    internal DragAndDropService(FlowchartViewModel flowchart)
    {
        _flowchart = flowchart;
    }

    /// <summary>
    /// Only displayed containers can become drop targets or receive highlight resets.
    /// </summary>
    private IEnumerable<ContainerNodeViewModel> Containers => _flowchart
        .Items
        .Where(x => x.IsDisplayed)
        .OfType<ContainerNodeViewModel>();

    internal void Activate(IObservable<IChangeSet<FlowchartItemViewModel>> itemsObservable,
        CompositeDisposable d)
    {
        // Position updates only matter while the node is over a container. SetDragOverContainer
        // then returns early if no drag data has been captured yet.
        Observable.FromEventPattern(
                handler => _flowchart.NodePositionChangedOnDrag += handler,
                handler => _flowchart.NodePositionChangedOnDrag -= handler)
            .Where(x => x.Sender is NodeViewModel {IsDraggingOverContainer: true})
            .Subscribe(x =>
            {
                SetDragOverContainer();
            })
            .DisposeWith(d);
                
        
        // Captures the drag set once, at the moment a node starts dragging over a container,
        // before any position update is handled.
        itemsObservable
            .WhenAnyPropertyChanged("IsDraggingOverContainer")
            .Where(x => x is NodeViewModel)
            .Select(x => (NodeViewModel)x)
            .Where(node => node.IsDraggingOverContainer)
            .WithLatestFrom(Observable.Return(this))
            .Subscribe(x =>
            {
                var (node, service) = x;
                
                service.SetDraggableNodes(node);
            })
            .DisposeWith(d);
    }
    
    

    /// <summary>
    /// A drop with no captured drag data or no target is ignored. The target is the container at
    /// posOnCanvas, or the root when there is none.
    /// </summary>
    internal void Drop(Vector2 posOnCanvas)
    {
        if (_nodesDragData == null || _dragOverContainer == null)
        {
            return;
        }
        
        // Recomputes the target from the actual drop point instead of the mouse-bounds flag,
        // because the last tracked container may be stale.
        _dragOverContainer = GetDragOverContainer(_nodesDragData.Select(x => x.Node), posOnCanvas) ?? _flowchart.RootNode!;
        
        // IsDragOverValid was set by ValidateContainersForDrop during the drag.
        if (!_dragOverContainer.IsDragOverValid && _mainDraggableNode != null)
        {
            _mainDraggableNode.SetPosition(_mainDraggableNodePositionBeforeDrag.X, _mainDraggableNodePositionBeforeDrag.Y);
            
            ResetDragOver();
            
            return;
        }

        // Steps are dropped in script order, so their relative order is kept in the target
        // container.
        foreach (var node in _nodesDragData.OrderBy(x => x.Node.Step?.GlobalIndex))
        {
            DropToContainer(_dragOverContainer, node.Node);
            
            node.SetCurrentStepDataAsNew();
        }

        // Only nodes whose parent actually changed are reported, so the event is not raised for a
        // drop back into the same container.
        var dropData = _nodesDragData
            .Where(x => x.IsParentChanged)
            .Select(x => x.ToStepDragData());

        if (dropData.Any())
        {
            _flowchart.RootNode?.Step?.RaiseFlowchartStepsDragged(dropData);
        }
        
        ResetDragOver();
    }

    private void SetDraggableNodes(NodeViewModel mainDraggableNode)
    {
        _mainDraggableNode = mainDraggableNode;
        _mainDraggableNodePositionBeforeDrag = new Vector2(_mainDraggableNode.X, _mainDraggableNode.Y);
        
        // Each node is mapped to its top-level selected parent, so a selected child inside a
        // selected container moves with that container and not on its own. Distinct removes the
        // duplicates this mapping creates.
        _nodesDragData = _flowchart.Nodes
            .Where(n => n.IsSelected && n.AllowDragOverContainer && n != mainDraggableNode && !(n is VirtualNodeViewModel)) // Don't want the node being moved on its own to be included
            .Append(mainDraggableNode)
            .Select(x => x.GetTopLevelSelectedParent() ?? x)
            .Distinct()
            .OrderBy(x => x.Step?.GlobalIndex)
            .Select(n => new FlowchartNodeDragActionData(n))
            .ToList();

        // Records each step's pre-drag position, so Drop can compare it with the new one and build
        // the parent-changed data.
        foreach (var data in _nodesDragData)
        {
            data.SetCurrentStepDataAsOld();
        }
    }

    private void SetDragOverContainer()
    {
        if (_nodesDragData == null)
        {
            return;
        }
        
        var nodesBeingDragged = _nodesDragData.Select(x => x.Node);

        // Also covers the case where the pointer is over no container: the flowchart itself is
        // highlighted and the root becomes the target.
        _dragOverContainer = GetDragOverContainer(nodesBeingDragged);

        if (_dragOverContainer != null)
        {
            _dragOverContainer.IsDragOver = true;
            
            foreach (var container in Containers.Where(x => x != _dragOverContainer))
            {
                container.IsDragOver = false;
            }

            // Reset flowchart drag over
            _flowchart.IsDragOver = false;
        }
        else
        {
            _flowchart.IsDragOver = true;

            foreach (var container in Containers)
            {
                container.IsDragOver = false;
            }

            _dragOverContainer = _flowchart.RootNode!;
        }
        
        ValidateContainersForDrop(nodesBeingDragged);
    }

    private void ResetDragOver()
    {
        foreach (var container in Containers)
        {
            container.IsDragOver = false;
        }

        _flowchart.IsDragOver = false;

        _dragOverContainer = null;
    }

    private ContainerNodeViewModel? GetDragOverContainer(IEnumerable<NodeViewModel> nodesBeingDragged, Vector2 posOnCanvas)
    {
        // A container is excluded if it is being dragged or nested inside a dragged container, so
        // a container cannot be dropped into itself. Among overlapping matches the highest ZIndex
        // wins: with ZIndex 1 and 3 under the point, OrderBy plus LastOrDefault returns the one
        // with 3.
        return Containers
            .Where(c => !nodesBeingDragged.Contains(c) && 
                        nodesBeingDragged.OfType<ContainerNodeViewModel>().All(draggedContainer => !draggedContainer.NestedChildNodes.Contains(c)) &&
                        c.BoundsContains(posOnCanvas))
            .OrderBy(x => x.ZIndex)
            .LastOrDefault();
    }
    
    /// <summary>
    /// Same filtering as the overload above, but it uses each container's IsMouseWithinBounds flag
    /// instead of a canvas point.
    /// </summary>
    private ContainerNodeViewModel? GetDragOverContainer(IEnumerable<NodeViewModel> nodesBeingDragged)
    {
        return Containers
            .Where(c => !nodesBeingDragged.Contains(c) && 
                        nodesBeingDragged.OfType<ContainerNodeViewModel>().All(draggedContainer => !draggedContainer.NestedChildNodes.Contains(c)) &&
                        c.IsMouseWithinBounds)
            .OrderBy(x => x.ZIndex)
            .LastOrDefault();
    }
    
    private void DropToContainer(ContainerNodeViewModel dragOverContainer, NodeViewModel nodeToDrop)
    {
        // Dropping into the current parent leaves the step where it is.
        if (dragOverContainer == nodeToDrop.ParentContainerNode)
        {
            return;
        }
        
        if (!dragOverContainer.IsDragOverValid || dragOverContainer.Step == null || nodeToDrop.Step == null)
        {
            return;
        }
        
        // The node is registered with the container before its step moves. The step is deleted
        // from the script and then added to the target, so it is never in two places.
        nodeToDrop.IsBeingDropped = true;
        nodeToDrop.IsDragging = false;
        dragOverContainer.AddNodeBeingDropped(nodeToDrop);
        
        var step = nodeToDrop.Step;
        
        _flowchart.Script?.DeleteSteps(new[] {step}, false);
        
        dragOverContainer.DropSteps(new[] { step });
                              
        nodeToDrop.ArrowsGenerator?.UpdateArrowsAsync();
    }

    private void ValidateContainersForDrop(IEnumerable<NodeViewModel> nodesBeingDragged)
    {
        // The root is always validated as well, because it is the fallback target whenever no
        // container is hit.
        var containers = Containers
            .Where(x => x.IsMouseWithinBounds)
            .Append(_flowchart.RootNode!); 
        
        foreach (var container in containers)
        {
            var steps = nodesBeingDragged
                .Where(x => x.Step != null)
                .Select(x => x.Step!);
            
            container.ValidateDragOver(steps);
        }
    }
}
