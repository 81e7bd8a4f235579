/*
 * Pairs the previously and newly attached node for a change notification; either may be null, such
 * as when nothing was attached before.
 */
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Models;

internal sealed class AttachedNodeChangedEventArgs
{
  internal NodeViewModel? OldAttachedNode { get; }
  internal NodeViewModel? NewAttachedNode { get; }

  internal AttachedNodeChangedEventArgs(NodeViewModel? oldAttachedNode, NodeViewModel? newAttachedNode)
  {
    OldAttachedNode = oldAttachedNode;
    NewAttachedNode = newAttachedNode;
  }
}
