using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using UI.Flowchart.Models.EventArgs;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Services.ArrowsGenerators;

/// <summary>
/// Owns the arrows leaving one node and keeps them in step with the node's position among its
/// parent container's children.
/// </summary>
internal abstract class NodeArrowsGenerator<TNodeViewModel> : INodeArrowsGenerator
  where TNodeViewModel : NodeViewModel
{
  protected readonly TNodeViewModel _node;

  protected readonly ObservableCollection<ArrowViewModel> _generatedArrowsSource;
  protected readonly ReadOnlyObservableCollection<ArrowViewModel> _generatedOutputArrowsOutput;

  /// <summary>
  /// Step ids whose next child change should be ignored; each entry suppresses one event.
  /// </summary>
  private protected readonly List<string> _stepIdsIgnoreList;

  protected internal ContainerNodeViewModel? ParentNode { get => _node.ParentContainerNode; }

  ReadOnlyCollection<ArrowViewModel> INodeArrowsGenerator.GeneratedOutputArrows { get => _generatedOutputArrowsOutput; }

  protected NodeArrowsGenerator(TNodeViewModel node)
  {
    _node = node;

    _generatedArrowsSource = new ObservableCollection<ArrowViewModel>();
    _generatedOutputArrowsOutput = new ReadOnlyObservableCollection<ArrowViewModel>(_generatedArrowsSource);

    _stepIdsIgnoreList = new List<string>();
  }

  void INodeArrowsGenerator.Activate(CompositeDisposable d) => Activate(d);

  void INodeArrowsGenerator.Deactivate() => Deactivate();

  protected virtual void Activate(CompositeDisposable d)
  {
    // The parent is read once here; if it changes later, Deactivate unsubscribes from the new
    // parent, not the old one.
    if (_node.ParentContainerNode is not null)
    {
      _node.ParentContainerNode.ChildCollectionChanged += HandleParentContainerChildCollectionChanged;
    }
  }

  protected virtual void Deactivate()
  {
    if (_node.ParentContainerNode is not null)
    {
      _node.ParentContainerNode.ChildCollectionChanged -= HandleParentContainerChildCollectionChanged;
    }
  }

  async Task INodeArrowsGenerator.CreateAndDragArrowAsync(NodeConnectorViewModel outputConnector) => await CreateAndDragArrowAsync(outputConnector);

  protected virtual async Task CreateAndDragArrowAsync(NodeConnectorViewModel outputConnector)
  {
    // Drops half-detached arrows before a new arrow starts being dragged from the connector.
    await RemoveUnusedArrowsAsync();
    await CreateArrowAsync(outputConnector, null, true, true);
  }

  public async Task RemoveArrowAsync(ArrowViewModel? arrow)
  {
    // Only arrows in the generated list are removed, so arrows owned by other generators are left
    // alone.
    if (arrow is not null && _generatedArrowsSource.Contains(arrow))
    {
      arrow.StartArrowConnector.Detach();
      arrow.EndArrowConnector.Detach();
      await arrow.RemoveFromFlowchartAsync();
      _ = _generatedArrowsSource.Remove(arrow);
    }
  }

  public async Task UpdateArrowsAsync() => await GenerateOutputArrowsIfAllowedAsync();

  protected virtual async Task GenerateOutputArrowsAsync()
  {
    // All arrows are detached first; arrows that are not reattached below are removed by
    // RemoveUnusedArrowsAsync.
    DetachArrows(_generatedArrowsSource);

    //If the node is not within a container, all its arrows should be removed.
    if (!_node.IsWithinContainer)
    {
      await RemoveUnusedArrowsAsync();
      return;
    }

    var outputNode = _node;
    // The next sibling is the child at Index + 1; the last child gets null and so no arrow.
    // ParentNode is non-null here because IsWithinContainer was true.
    var inputNode = _node.Index < ParentNode!.ChildNodes.Count - 1 ? ParentNode.ChildNodes[_node.Index + 1] : null;

    //If the end node of the arrow has been set and the output node has childs, the arrow should be attached to the leftmost child.
    //This prevents arrows being rendered oddly when a child node is moved offscreen and the parent node's width is reduced to its minimum width.
    var targetNode = inputNode?.GetTargetNode();
    if (targetNode is not null)
    {
      await UpdateArrowsForNodesAsync(outputNode, targetNode);
    }

    await RemoveUnusedArrowsAsync();
  }

  protected async Task GenerateOutputArrowsIfAllowedAsync()
  {
    if (!IsArrowsUpdateAllowed())
    {
      return;
    }

    await GenerateOutputArrowsAsync();
  }

  /// <summary>
  /// Updates need a parent container and no arrow connector being dragged; otherwise a drag would
  /// be redone under the user.
  /// </summary>
  protected bool IsArrowsUpdateAllowed() => ParentNode is not null && !_node.Flowchart.IsAnyArrowConnectorDragging ? true : false;

  private async Task UpdateArrowsForNodesAsync(NodeViewModel outputNode, NodeViewModel inputNode)
  {
    //Get the first output connector of the specified output node.
    var defaultOutputConnector = outputNode.GetDefaultOutputConnector();
    if (defaultOutputConnector is null)
    {
      return;
    }

    //Update the arrow for the connector.
    await UpdateArrowForOutputConnectorAsync(defaultOutputConnector, inputNode);
  }

  protected async Task UpdateArrowForOutputConnectorAsync(NodeConnectorViewModel outputConnector, NodeViewModel inputNode)
  {
    if (outputConnector is null)
    {
      return;
    }

    //Get the arrow of same type as the connector, if it exists.
    var arrow = _generatedArrowsSource.FirstOrDefault(a => a.SourceNodeConnector.GetType() == outputConnector.GetType());

    //Attempt to get the output node. That node's connector's arrows may need updating.
    var outputNode = outputConnector.ParentNode;

    //If an arrow of same type as the connector doesn't exist, create it. Else, update the connector and nodes to which the arrow is attached.
    if (arrow is null)
    {
      arrow = new ArrowViewModel(outputConnector, inputNode, _node.Flowchart, false);
      _generatedArrowsSource.Add(arrow);
    }
    else if (arrow.StartArrowConnector.AttachedNode != outputNode || arrow.EndArrowConnector.AttachedNode != inputNode)
    {
      arrow.UpdateSourceNodeConnector(outputConnector);
      arrow.StartArrowConnector.Attach(outputNode!);
      arrow.EndArrowConnector.Attach(inputNode);
    }

    // Called for new and existing arrows alike.
    await arrow.AddToFlowchartAsync();
  }

  protected async Task CreateArrowAsync(NodeConnectorViewModel sourceNodeConnector, NodeViewModel? endNode, bool isEndBeingDragged, bool highDisplayPriorityOnAddition = false)
  {
    // An existing arrow of the same connector type is reused; a null endNode leaves its end as it
    // was.
    var arrow = _generatedArrowsSource.FirstOrDefault(x => x.SourceNodeConnector.GetType() == sourceNodeConnector.GetType());
    if (arrow is null)
    {
      arrow = new ArrowViewModel(sourceNodeConnector, endNode, _node.Flowchart, isEndBeingDragged);
      _generatedArrowsSource.Add(arrow);
    }
    else
    {
      arrow.StartArrowConnector.Attach(sourceNodeConnector.ParentNode!);
      if (endNode is not null)
      {
        arrow.EndArrowConnector.Attach(endNode);
      }
    }

    arrow.HighDisplayPriorityOnAddition = highDisplayPriorityOnAddition;
    arrow.StartArrowConnector.HighDisplayPriorityOnAddition = highDisplayPriorityOnAddition;
    arrow.EndArrowConnector.HighDisplayPriorityOnAddition = highDisplayPriorityOnAddition;

    await arrow.AddToFlowchartAsync();
  }

  private void DetachArrows(ObservableCollection<ArrowViewModel>? arrows)
  {
    if (arrows is null)
    {
      return;
    }

    foreach (var arrow in arrows)
    {
      arrow.StartArrowConnector.Detach();
      arrow.EndArrowConnector.Detach();
    }
  }

  private async Task RemoveUnusedArrowsAsync()
  {
    // ToList snapshots the list because RemoveArrowAsync removes items from it during the loop.
    var arrowsToRemove = _generatedArrowsSource
     .Where(x => !x.StartArrowConnector.IsAttached || !x.EndArrowConnector.IsAttached)
     .ToList();
    foreach (var arrowToRemove in arrowsToRemove)
    {
      await RemoveArrowAsync(arrowToRemove);
    }
  }

  private async void HandleParentContainerChildCollectionChanged(object? sender, ChildCollectionChangedEventArgs e) => await HandleParentChildsChangedAsync(e.AffectedChildNode);

  private async Task HandleParentChildsChangedAsync(NodeViewModel addedOrRemovedChild)
  {
    if (addedOrRemovedChild.Step is null)
    {
      return;
    }

    if (_stepIdsIgnoreList.Contains(addedOrRemovedChild.Step.Id))
    {
      _stepIdsIgnoreList.Remove(addedOrRemovedChild.Step.Id);
      return;
    }

    //Regenerate all the arrows in case an addition was made from a children collection change. If this is the last node then nothing will get updated.
    var shouldUpdateArrows = ParentNode?
      .ChildNodes
      .Count(x => x is not StartNodeViewModel) == ParentNode?.Step?.Childs.Count;
    if (shouldUpdateArrows)
    {
      await GenerateOutputArrowsIfAllowedAsync();
    }
  }

  public void AddStepIdToIgnoreList(string stepId) => _stepIdsIgnoreList.Add(stepId);
}
