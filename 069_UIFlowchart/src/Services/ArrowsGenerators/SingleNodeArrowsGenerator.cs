/*
 * Applies the base generator's next-sibling arrow behaviour to single nodes unchanged.
 */
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.ArrowsGenerators;

internal sealed class SingleNodeArrowsGenerator : NodeArrowsGenerator<SingleNodeViewModel>
{
  internal SingleNodeArrowsGenerator(SingleNodeViewModel node)
    : base(node)
  {
  }
}
