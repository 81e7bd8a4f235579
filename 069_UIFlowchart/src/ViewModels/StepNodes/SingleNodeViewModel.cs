using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using VALVINOR.Logic;
using UI.Flowchart.Services.ArrowsGenerators;
using UI.Flowchart.Services.StepNodes;
using UI.Flowchart.ViewModels.StepNodes.Containers;

namespace UI.Flowchart.ViewModels.StepNodes;

/// <summary>
/// A node with no child nodes. Its size is set by the view and kept in step with the step model.
/// </summary>
public class SingleNodeViewModel : NodeViewModel
{
    private readonly SizeSynchronizationService _sizeSynchronizationService;

    public SingleNodeViewModel(ContainerNodeViewModel parentContainerNode, AbstractStep step, FlowchartViewModel flowchart)
        : base(parentContainerNode, step, flowchart)
    {
        _sizeSynchronizationService = new SizeSynchronizationService(this);

        // HasSize is computed from Width and Height, so it is announced whenever the size changes.
        BoundsChanged += (_, e) =>
        {
            if (e.IsSizeChanged)
                this.RaisePropertyChanged(nameof(HasSize));
        };

        this.WhenActivated(d => _sizeSynchronizationService.Activate(d));
    }

    /// <summary>
    /// True while the user drags a resize handle; the size goes to the step when it ends.
    /// </summary>
    [Reactive] public bool IsResizing { get; set; }

    internal override IEnumerable<FlowchartItemViewModel> EnumerateChildItems() =>
        NodeConnectors.Cast<FlowchartItemViewModel>()
            .Concat(ArrowsGenerator?.GeneratedOutputArrows ?? Enumerable.Empty<ArrowViewModel>());

    internal override IEnumerable<FlowchartItemViewModel> EnumerateNestedChildItems() => EnumerateChildItems();

    private protected override INodeArrowsGenerator InitArrowsGenerator() => new SingleNodeArrowsGenerator(this);
}
