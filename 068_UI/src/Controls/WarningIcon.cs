/*
 * A control with no members of its own; its look comes from the default style for its type.
 */
using System.Windows;
using System.Windows.Controls;

namespace UI.Controls;

public class WarningIcon : Control
{
    static WarningIcon()
    {
        DefaultStyleKeyProperty.OverrideMetadata(
            typeof(WarningIcon), new FrameworkPropertyMetadata(typeof(WarningIcon)));
    }
}
