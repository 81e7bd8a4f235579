namespace Activities.Web.Core
{
    /// <summary>
    /// The hardware click ClickElement makes (DownOnly/UpOnly press or release the left button only).
    /// </summary>
    public enum MouseClickType
    {
        Left,
        Right,
        Double,
        Middle,
        DownOnly,
        UpOnly
    }
}
