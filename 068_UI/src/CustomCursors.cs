/*
 * Looks up the drag and grab cursors in application resources on first access and caches them in
 * static fields. Application.Current must exist at that point.
 */
using System.Windows;
using System.Windows.Input;

namespace UI;

internal static class CustomCursors
{
    private static Cursor? _dragCursor;
    private static Cursor? _grabCursor;

    private static ResourceKey DragCursorResourceKey => UI.Styles.Cursors.DragCursor;
    private static ResourceKey GrabCursorResourceKey => UI.Styles.Cursors.GrabCursor;

    /// <summary>
    /// FindResource throws when the key is missing, so a failed lookup caches nothing and is tried
    /// again on the next access.
    /// </summary>
    internal static Cursor DragCursor => _dragCursor ??= (Cursor)Application.Current.FindResource(DragCursorResourceKey);
    internal static Cursor GrabCursor => _grabCursor ??= (Cursor)Application.Current.FindResource(GrabCursorResourceKey);
}
