using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Models.EventArgs;

internal sealed class ChildCollectionChangedEventArgs
{
  internal NodeViewModel AffectedChildNode { get; }
  internal ChildCollectionChangedAction ChildCollectionChangedAction { get; }

  internal ChildCollectionChangedEventArgs(NodeViewModel affectedChildNode, ChildCollectionChangedAction action)
  {
    AffectedChildNode = affectedChildNode;
    ChildCollectionChangedAction = action;
  }
}
