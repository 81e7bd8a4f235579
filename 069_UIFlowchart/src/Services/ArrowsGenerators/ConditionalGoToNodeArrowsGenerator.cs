/*
 * Maintains a conditional go-to node's extra arrow toward the node whose step id equals its
 * GoToTargetId, alongside the next-sibling arrow the base generator builds. Activation watches
 * flowchart items and GoToTargetId, and GenerateGoToConditionTrueArrowAsync then reattaches the
 * existing GoToConditionTrue arrow, creates one from the right-middle connector, or removes it
 * when no target or connector exists.
 */
using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.Connectors.NodeConnectors.Conditional;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.ArrowsGenerators;

internal sealed class ConditionalGoToNodeArrowsGenerator : NodeArrowsGenerator<ConditionalGoToNodeViewModel>
{
  internal ConditionalGoToNodeArrowsGenerator(ConditionalGoToNodeViewModel node)
    : base(node)
  {
  }

  protected override void Activate(CompositeDisposable d)
  {
    // When the target node is added, all output arrows are regenerated, but only if
    // IsArrowsUpdateAllowed passes.
    _node.Flowchart.Items
      .ToObservableChangeSet()
      .OnItemAdded(async x =>
      {
        if (x is NodeViewModel node && node.Step?.Id == _node.Step?.GoToTargetId)
        {
          await GenerateOutputArrowsIfAllowedAsync();
        }
      })
      .Subscribe()
      .DisposeWith(d);

    // WhenAnyValue emits the current GoToTargetId on subscription, so the go-to arrow is built at
    // activation and again on each change, without the allowed-update check; a null Step
    // subscribes nothing.
    _node.Step?
      .WhenAnyValue(x => x.GoToTargetId).Select(_ => this)
      .Subscribe(async x => await x.GenerateGoToConditionTrueArrowAsync())
      .DisposeWith(d);

    _node.Flowchart.Items
      .ToObservableChangeSet()
      .OnItemAdded(HandleFlowchartItemAddedOrRemoved)
      .OnItemRemoved(HandleFlowchartItemAddedOrRemoved, invokeOnUnsubscribe: true)
      .Subscribe()
      .DisposeWith(d);
  }

  protected override async Task GenerateOutputArrowsAsync()
  {
    await base.GenerateOutputArrowsAsync();
    await GenerateGoToConditionTrueArrowAsync();
  }

  private async void HandleFlowchartItemAddedOrRemoved(FlowchartItemViewModel flowchartItem)
  {
    // Removals, including those replayed on unsubscribe, rerun the same rebuild as additions, but
    // only for the go-to target node.
    if (flowchartItem is not NodeViewModel node || node.Step == null || _node.Step == null || node.Step.Id != _node.Step.GoToTargetId)
    {
      return;
    }

    await GenerateGoToConditionTrueArrowAsync();
  }

  private async Task GenerateGoToConditionTrueArrowAsync()
  {
    // Start nodes are skipped even when their step id matches the target.
    var inputNode = _node.Flowchart.Nodes.FirstOrDefault(x => x is not StartNodeViewModel && x.Step?.Id == _node.Step?.GoToTargetId);
    var outputConnector = _node.RightMiddleNodeConnector;
    var goToConditionTrueArrow = _node.OutputConnections
      .Select(x => x.Arrow)
      .FirstOrDefault(x => x.SourceNodeConnector.GetType() == typeof(GoToConditionTrueConnectorViewModel));

    // RemoveArrowAsync ignores null, so this does nothing when no go-to arrow exists yet.
    if (inputNode == null || outputConnector == null)
    {
      await RemoveArrowAsync(goToConditionTrueArrow);
      return;
    }

    if (goToConditionTrueArrow != null)
    {
      goToConditionTrueArrow.StartArrowConnector.Attach(_node);
      goToConditionTrueArrow.EndArrowConnector.Attach(inputNode);
    }
    else
    {
      //Create an arrow between this node and the node that has the id equal to the GoToTargetId, if it exists.
      await CreateArrowAsync(outputConnector, inputNode, false);
    }
  }
}
