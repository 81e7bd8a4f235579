/*
 * Kinds of mouse click, including separate left-button press and release.
 */
namespace Activities.Image.Enums
{
    public enum MouseClickType
    {
        Left,
        Right,
        Double,
        Middle,
        LeftDown,
        LeftUp
    }
}
