namespace Runner.Core.InterfaceOptions
{
    /// <summary>
    /// What a chat command asks of the main window while it runs.
    /// </summary>
    public class UserInterfaceOptions
    {
        public bool AreVisibleCommands { get; set; }
    }
}
