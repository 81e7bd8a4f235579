/*
 * Describes a connection change as an action, the node involved and the arrow connector; Arrow is
 * read through the connector on each access, so it reflects that connector's current arrow.
 */
using UI.Flowchart.Enums;
using UI.Flowchart.ViewModels;
using UI.Flowchart.ViewModels.Connectors;
using UI.Flowchart.ViewModels.StepNodes;

namespace UI.Flowchart.Models;

internal sealed class ConnectionChangedEventArgs
{
  internal ConnectionAction Action { get; }
  internal NodeViewModel Node { get; }
  internal ArrowConnectorViewModel ArrowConnector { get; }
  internal ArrowViewModel Arrow { get => ArrowConnector.Arrow; }

  internal ConnectionChangedEventArgs(ConnectionAction action, NodeViewModel node, ArrowConnectorViewModel arrowConnector)
  {
    Action = action;
    Node = node;
    ArrowConnector = arrowConnector;
  }
}
