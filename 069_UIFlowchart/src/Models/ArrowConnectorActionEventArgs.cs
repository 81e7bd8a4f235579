/*
 * Carries an arrow-connector action to event handlers; the property-change constructor fixes the
 * action to PropertyChanged and keeps its args, so PropertyChangedName stays null for every other
 * action.
 */
using System.ComponentModel;
using UI.Flowchart.Enums;

namespace UI.Flowchart.Models;

internal sealed class ArrowConnectorActionEventArgs
{
  internal ArrowConnectorAction ArrowConnectorAction { get; }
  internal PropertyChangedEventArgs? PropertyChangedEventArgs { get; }
  internal string? PropertyChangedName { get => PropertyChangedEventArgs?.PropertyName; }

  internal ArrowConnectorActionEventArgs(ArrowConnectorAction arrowConnectorAction)
  {
    ArrowConnectorAction = arrowConnectorAction;
  }

  internal ArrowConnectorActionEventArgs(PropertyChangedEventArgs propertyChangedEventArgs)
  {
    ArrowConnectorAction = ArrowConnectorAction.PropertyChanged;
    PropertyChangedEventArgs = propertyChangedEventArgs;
  }
}
