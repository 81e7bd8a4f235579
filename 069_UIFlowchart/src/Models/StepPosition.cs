using VALVINOR.Logic;

namespace UI.Flowchart.Models;

/// <summary>
/// A slot among a parent step's children: the step at ChildIndex, or the end when past the last.
/// </summary>
internal sealed class StepPosition
{
  internal StepPosition(AbstractStep parentStep, int childIndex)
  {
    ParentStep = parentStep;
    ChildIndex = childIndex;
  }

  internal AbstractStep ParentStep { get; }
  internal int ChildIndex { get; }
  internal bool IsLastInParent => ChildIndex >= ParentStep.Childs.Count - 1;
}
