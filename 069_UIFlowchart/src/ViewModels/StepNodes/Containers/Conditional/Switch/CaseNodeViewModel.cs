using VALVINOR.Logic;
using ReactiveUI;

namespace UI.Flowchart.ViewModels.StepNodes.Containers.Conditional.Switch;

/// <summary>
/// Представление Script block также известное как Case container в блок-схеме.
/// </summary>
public sealed class CaseNodeViewModel : ContainerNodeViewModel
{
    /// <summary>
    /// Инициализирует экземпляр класса <see cref="CaseNodeViewModel"/>.
    /// </summary>
    /// <param name="parentContainerNode">Родительский или вышестоящий в иерархии контейнер.</param>
    /// <param name="step">Script block step.</param>
    /// <param name="flowchart">Блок-схема.</param>
    public CaseNodeViewModel(ContainerNodeViewModel? parentContainerNode, ExecutableStep step, FlowchartViewModel flowchart) : base(parentContainerNode, step, flowchart)
    {
    }
}
