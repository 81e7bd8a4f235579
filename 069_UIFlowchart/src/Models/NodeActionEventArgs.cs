/*
 * Wraps a node action for event handlers; the second and third constructors fix the action to
 * PropertyChanged or BoundsChanged and store that payload, while the first leaves both payloads
 * null, so PropertyChangedName is null too.
 */
using System.ComponentModel;
using UI.Flowchart.Enums;

namespace UI.Flowchart.Models;

internal sealed class NodeActionEventArgs
{
  internal NodeAction NodeAction { get; }
  internal PropertyChangedEventArgs? PropertyChangedEventArgs { get; }
  internal BoundsChangedEventArgs? BoundsChangedEventArgs { get; }
  internal string? PropertyChangedName { get => PropertyChangedEventArgs?.PropertyName; }

  internal NodeActionEventArgs(NodeAction nodeAction)
  {
    NodeAction = nodeAction;
  }

  internal NodeActionEventArgs(PropertyChangedEventArgs propertyChangedEventArgs)
  {
    NodeAction = NodeAction.PropertyChanged;
    PropertyChangedEventArgs = propertyChangedEventArgs;
  }

  internal NodeActionEventArgs(BoundsChangedEventArgs boundsChangedEventArgs)
  {
    NodeAction = NodeAction.BoundsChanged;
    BoundsChangedEventArgs = boundsChangedEventArgs;
  }
}
