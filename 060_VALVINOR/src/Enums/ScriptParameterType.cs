using System;

namespace VALVINOR.Enums
{
    /// <summary>
    /// A bit-flag set. Each member is a distinct power of two, so a parameter can carry several
    /// kinds at once.
    /// </summary>
    [Flags]
    public enum ScriptParameterType
    {
        None = 0,

        File = 0x0001,

        Bool = 0x0002,

        Freeze = 0x0004,

        Directory = 0x0008,

        Hidden = 0x0010,

        DateTime = 0x0020,

        ReadOnlyValue = 0x0040,

        TimeSpan = 0x0080,

        Switch = 0x0100,

        // Other names for File and Directory (not bits of their own): the Runner's path row opens
        // its picker for either name.
        OpenFileDialog = File,

        OpenFolderDialog = Directory,

        StorageValue = 0x0800,

        Capture = 0x1000,

        Text = 0x2000,

        ReadOnly = 0x4000,

        Result = 0x8000,

        Lock = 0x10000,

        Locked = 0x20000,

        Disable = 0x40000,

        Invisible = 0x80000,

        Folder = 0x100000
    }
}
