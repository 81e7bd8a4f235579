/*
 * Keeps a node's on-screen size and its step's stored flowchart size in two-way sync. Node-side
 * sizes are written to the step once when the node first gets a size, and again each time a resize
 * ends. Step-side size changes resize the node and its parent container. A flag set during writes
 * stops the step's change from echoing back into the node.
 */
using System;
using System.Reactive.Linq;
using VALVINOR.Logic;
using ReactiveUI;
using System.Reactive.Disposables;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.StepNodes
{
    internal sealed class SizeSynchronizationService
    {
        private bool _isModelUpdateInProcess = false;
        private readonly SingleNodeViewModel _node;

        internal SizeSynchronizationService(SingleNodeViewModel node)
        {
            _node = node;
        }

        private AbstractStep? Step => _node.Step;

        internal void Activate(CompositeDisposable d)
        {
            // WhenAnyValue emits the current value at once, so Take(1) fires the first time
            // HasSize is true and writes without script notification.
            _node.WhenAnyValue(x => x.HasSize)
                .Where(_ => _node.HasSize)
                .Take(1)
                .Subscribe(_ => SetStepSize(_node, false))
                .DisposeWith(d);

            // Skip(1) drops the first non-resizing value, normally the initial one at
            // subscription, so only finished resizes are written.
            _node.WhenAnyValue(x => x.IsResizing)
                .Where(_ => !_node.IsResizing)
                .Skip(1)
                .Subscribe(_ => SetStepSize(_node))
                .DisposeWith(d);

            if (Step is null)
            {
                return;
            }

            Step
                .WhenAnyValue(x => x.WidthOnFlowchart, x => x.HeightOnFlowchart,
                    (width, height) => new
                    {
                        Node = _node,
                        Width = width,
                        Height = height
                    })
                .Subscribe(x =>
                {
                    // Ignores partial sizes and the echo of SetStepSize's own write.
                    if (!x.Width.HasValue || !x.Height.HasValue || _isModelUpdateInProcess)
                    {
                        return;
                    }

                    x.Node.SetSize(x.Width.Value, x.Height.Value);
                    x.Node.ParentContainerNode?.UpdateSize();
                }).DisposeWith(d);
        }

        internal void SetStepSize(NodeViewModel node, bool notifyScript = true)
        {
            _isModelUpdateInProcess = true;

            node.Step?.SetFlowchartStepSize(node.Width, node.Height, notifyScript);

            _isModelUpdateInProcess = false;
        }
    }
}
