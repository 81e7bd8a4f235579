/*
 * Keeps a node's lists of incoming and outgoing arrow connectors in step with attach and detach
 * calls, and re-raises their changes as one event. Attach puts a start connector in the output
 * list and any other in the input list. It adds only when the connector is absent, and subscribes
 * to PropertyChanged only after a real add, so a repeated Attach adds neither a second entry nor a
 * second handler. Detach removes from the matching list, unsubscribes and raises Detached without
 * checking whether the connector was listed.
 */
using System;
using System.ComponentModel;

using DynamicData;

using UI.Flowchart.Models;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Services.StepNodes;

internal sealed class NodeAttachDetachService
{
    private readonly NodeViewModel _node;
    private readonly ISourceList<ArrowConnectorViewModel> _inputConnectionsSource;
    private readonly ISourceList<ArrowConnectorViewModel> _outputConnectionsSource;

    internal NodeAttachDetachService(NodeViewModel node, ISourceList<ArrowConnectorViewModel> inputConnectionsSource, ISourceList<ArrowConnectorViewModel> outputConnectionsSource)
    {
        _node = node;
        _inputConnectionsSource = inputConnectionsSource;
        _outputConnectionsSource = outputConnectionsSource;
    }

    internal event EventHandler<ArrowConnectorActionEventArgs>? ArrowConnectorActionEvent;

    internal void Attach(ArrowConnectorViewModel connector)
    {
        // Set inside the Edit lambda and read once Edit has returned; it stays false when the
        // connector was already in the list.
        bool isItemAdded = false;
        if (connector.IsStart)
        {
            _outputConnectionsSource.Edit(x =>
            {
                if (!x.Contains(connector))
                {
                    x.Add(connector);
                    isItemAdded = true;
                }
            });
        }
        else
        {
            _inputConnectionsSource.Edit(x =>
            {
                if (!x.Contains(connector))
                {
                    x.Add(connector);
                    isItemAdded = true;
                }
            });
        }

        // Subscribing only on a real add keeps one handler per listed connector, so each property
        // change is re-raised once.
        if (isItemAdded)
        {
            connector.PropertyChanged += HandleConnectorPropertyChanged;
            RaiseArrowConnectorActionEvent(connector, new ArrowConnectorActionEventArgs(Enums.ArrowConnectorAction.Attached));
        }
    }

    internal void Detach(ArrowConnectorViewModel connector)
    {
        if (connector.IsStart)
        {
            _outputConnectionsSource.Remove(connector);
        }
        else
        {
            _inputConnectionsSource.Remove(connector);
        }

        connector.PropertyChanged -= HandleConnectorPropertyChanged;
        RaiseArrowConnectorActionEvent(connector, new ArrowConnectorActionEventArgs(Enums.ArrowConnectorAction.Detached));
    }

    /// <summary>
    /// The sender is cast to ArrowConnectorViewModel, which holds because this handler is only
    /// attached to such connectors in Attach.
    /// </summary>
    private void HandleConnectorPropertyChanged(object? sender, PropertyChangedEventArgs e) => RaiseArrowConnectorActionEvent((ArrowConnectorViewModel)sender!, new ArrowConnectorActionEventArgs(e));

    private void RaiseArrowConnectorActionEvent(ArrowConnectorViewModel sender, ArrowConnectorActionEventArgs eventArgs) => ArrowConnectorActionEvent?.Invoke(sender, eventArgs);
}
