namespace Activities.Image.Enums
{
    /// <summary>
    /// The options of WaitWhileImageOnScreen: wait while the image is on screen (0), or while it is not (1).
    /// </summary>
    public enum ImageStates
    {
        ImageOnScreen,
        ImageNotOnScreen
    }
}
