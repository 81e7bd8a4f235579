/*
 * Extends the base next-sibling arrow logic with an arrow from a container's internal header
 * connector to its first child. Activation adds a subscription to the container's own
 * child-collection changes beside the base parent subscription, and deactivation unhooks both.
 * Each child change, unless its step id is on the ignore list, refreshes the header arrow when
 * updates are allowed.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using UI.Flowchart.Models.EventArgs;
using UI.Flowchart.ViewModels.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.Services.ArrowsGenerators;

internal sealed class ContainerNodeArrowsGenerator : NodeArrowsGenerator<ContainerNodeViewModel>
{
  internal ContainerNodeArrowsGenerator(ContainerNodeViewModel node)
    : base(node)
  {
  }
  protected override void Activate(CompositeDisposable d)
  {
    base.Activate(d);
    _node.ChildCollectionChanged += HandleContainerChildCollectionChanged;
  }

  protected override void Deactivate()
  {
    base.Deactivate();
    _node.ChildCollectionChanged -= HandleContainerChildCollectionChanged;
  }

  protected override async Task GenerateOutputArrowsAsync()
  {
    // Inside a fixed-childs parent no next-sibling arrow is built, but the header arrow is still
    // refreshed.
    if (ParentNode is not FixedChildsContainerNodeViewModel)
    {
      await base.GenerateOutputArrowsAsync();
    }
    await UpdateInternalHeaderConnectorArrowAsync();
  }

  private async void HandleContainerChildCollectionChanged(object? sender, ChildCollectionChangedEventArgs e) => await HandleChildsChangedAsync(e.AffectedChildNode);

  private async Task HandleChildsChangedAsync(NodeViewModel addedOrRemovedChild)
  {
    if (addedOrRemovedChild.Step is null)
    {
      return;
    }

    // An ignored id is consumed once: this change is skipped and the id removed, so the next
    // change for that child is handled.
    if (_stepIdsIgnoreList.Contains(addedOrRemovedChild.Step.Id))
    {
      _stepIdsIgnoreList.Remove(addedOrRemovedChild.Step.Id);
      return;
    }

    if (IsArrowsUpdateAllowed())
    {
      await UpdateInternalHeaderConnectorArrowAsync();
    }
  }

  private async Task UpdateInternalHeaderConnectorArrowAsync()
  {
    //The header's output arrow should only be visible if it points to a visible child node and is part of a container and is not part of a fixed childs container.
    if (_node.IsRoot || _node.InternalHeaderConnector is null || _node.ChildNodes is null || _node.ChildNodes.Count == 0 || !_node.Display || _node is FixedChildsContainerNodeViewModel || !_node.IsWithinContainer)
    {
      await RemoveInternalHeaderArrowAsync();
      return;
    }
    // Points at the first child's target node rather than the child itself; with no target the
    // header arrow is removed.
    var childNode = _node.ChildNodes[0].GetTargetNode();
    if (childNode is null)
    {
      await RemoveInternalHeaderArrowAsync();
      return;
    }
    await UpdateArrowForOutputConnectorAsync(_node.InternalHeaderConnector, childNode);
  }

  private async Task RemoveInternalHeaderArrowAsync()
  {
    // Matches by connector instance, unlike the connector-type match used when arrows are created.
    var arrow = _generatedArrowsSource.FirstOrDefault(x => x.SourceNodeConnector == _node.InternalHeaderConnector);
    if (arrow is not null)
    {
      await RemoveArrowAsync(arrow);
    }
  }
}
