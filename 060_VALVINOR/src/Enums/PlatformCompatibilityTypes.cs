/*
 * Platform tags with thirty members, numbered implicitly from Windows = 0 to Web = 29.
 */
namespace VALVINOR.Enums
{
    public enum PlatformCompatibilityTypes
    {
        /// <summary>
        /// Values follow declaration order, so inserting or reordering a member renumbers every
        /// member after it.
        /// </summary>
        Windows,
        Linux,
        PartiallyLinux,
        BotAgentOnWindows,
        BotAgentOnLinux,
        Server,
        Development,
        Javascript,
        Studio,
        Unattended,
        MacOS,
        BotVm,
        ControlRoom,
        Desktop,
        NET_Core,
        WindowsClassic,
        WindowsModern,
        Full,
        FullParallel,
        Wpf,
        WindowsLegacy,
        WindowsApps,
        Citrix,
        WindowsCopy,
        CitrixCopy,
        CitrixWindows,
        WindowsGeneral,
        Simulator,
        WindowsLibre,
        Web,
    }
}
