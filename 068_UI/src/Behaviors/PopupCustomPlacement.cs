/*
 * Custom popup placement choices; only bottom-right is defined.
 */
namespace UI.Behaviors;

public enum PopupCustomPlacement
{
    BottomRight
}
