using System.Runtime.InteropServices;

namespace EVVIVIO.Recorder.Input.LinuxGlobalHook
{
    /// <summary>
    /// Reads the key and button events of every readable /dev/input/event* device, each on its own
    /// background thread, and raises them as key down and key up.
    /// </summary>
    public sealed class AggregateInputReader
    {
        private const string InputDirectory = "/dev/input";
        private const ushort EvKey = 1;

        /// <summary>
        /// struct input_event: a timeval (two longs), then type, code (u16) and value (s32).
        /// </summary>
        private static readonly int _eventSize = 2 * IntPtr.Size + 8;

        public event Action<KeyPressEventArgs> OnKeyDown;
        public event Action<KeyPressEventArgs> OnKeyUp;

        public void StartListenEventsFiles()
        {
            if (!Directory.Exists(InputDirectory))
                return;

            foreach (var path in Directory.GetFiles(InputDirectory, "event*"))
            {
                FileStream stream;
                try
                {
                    stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1);
                }
                catch (Exception e) when (e is IOException or UnauthorizedAccessException)
                {
                    // Devices this user may not read are left out.
                    continue;
                }

                new Thread(() => ReadEvents(stream)) { IsBackground = true, Name = path }.Start();
            }
        }

        private void ReadEvents(FileStream stream)
        {
            var buffer = new byte[_eventSize];
            using (stream)
            {
                try
                {
                    while (true)
                    {
                        stream.ReadExactly(buffer);
                        var type = MemoryMarshal.Read<ushort>(buffer.AsSpan(_eventSize - 8));
                        if (type != EvKey)
                            continue;

                        var args = new KeyPressEventArgs((EventCode)MemoryMarshal.Read<ushort>(buffer.AsSpan(_eventSize - 6)));
                        // 1 is a press, 0 a release, 2 an auto-repeat (not raised).
                        switch (MemoryMarshal.Read<int>(buffer.AsSpan(_eventSize - 4)))
                        {
                            case 1: OnKeyDown?.Invoke(args); break;
                            case 0: OnKeyUp?.Invoke(args); break;
                        }
                    }
                }
                catch (Exception e) when (e is IOException or EndOfStreamException)
                {
                    // The device went away.
                }
            }
        }
    }

    /// <summary>
    /// One key or mouse-button event of an input device.
    /// </summary>
    public sealed class KeyPressEventArgs : EventArgs
    {
        private const ushort BtnMouseFirst = 0x110;
        private const ushort BtnMouseLast = 0x117;

        public KeyPressEventArgs(EventCode code) => Code = code;

        public EventCode Code { get; }

        public bool IsMouseKey => (ushort)Code is >= BtnMouseFirst and <= BtnMouseLast;
    }

    /// <summary>
    /// Key and button codes of linux/input-event-codes.h.
    /// </summary>
    public enum EventCode : ushort
    {
        Esc = 1,
        LeftCtrl = 29,
        RightCtrl = 97,
        LeftMouse = 0x110,
        RightMouse = 0x111,
        MiddleMouse = 0x112
    }
}
