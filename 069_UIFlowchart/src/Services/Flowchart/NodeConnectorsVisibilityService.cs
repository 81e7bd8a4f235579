#nullable enable

using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.Flowchart;

/// <summary>
/// Shows a node's connectors while the mouse is near it, or while an arrow end is dragged over it,
/// and hides them otherwise; nothing is shown while nodes are dragged.
/// </summary>
internal sealed class NodeConnectorsVisibilityService
{
    private readonly FlowchartViewModel _flowchart;

    internal NodeConnectorsVisibilityService(FlowchartViewModel flowchart) => _flowchart = flowchart;

    internal void Activate(CompositeDisposable d)
    {
        _flowchart.ItemPropertyChanged += HandleItemPropertyChanged;
        Disposable.Create(() => _flowchart.ItemPropertyChanged -= HandleItemPropertyChanged).DisposeWith(d);
    }

    private void HandleItemPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (sender is not NodeViewModel node
            || e.PropertyName is not (nameof(NodeViewModel.IsMouseNearStep) or nameof(NodeViewModel.IsAnyConnectorAttachingToStep) or nameof(NodeViewModel.IsDragging)))
            return;

        var show = (node.IsMouseNearStep || node.IsAnyConnectorAttachingToStep) && !_flowchart.Nodes.Any(n => n.IsDragging);

        foreach (var connector in node.NodeConnectors)
        {
            if (show)
                connector.Show();
            else
                connector.Hide();
        }
    }
}
