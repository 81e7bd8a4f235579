// Stands for the 1C:Enterprise 8.3 platform's COM objects: the COM connector (ProgID
// "V83.COMConnector", an external connection to an infobase) and the automation server
// ("V83.Application", the client with a window). The platform is a host program that is not
// installed here, so connecting fails the way it does on a machine without it (class not
// registered); the objects a real connection hands back are late bound (dynamic).
using System.Runtime.InteropServices;

namespace V83
{
    public sealed class COMConnector
    {
        /// <summary> Connects to the infobase the 1C connection string names; returns its global context. </summary>
        public object Connect(string connectionString) => throw NotInstalled(nameof(COMConnector));

        internal static COMException NotInstalled(string name) =>
            new COMException($"Class not registered: V83.{name} (1C:Enterprise 8.3 is not installed)", unchecked((int)0x80040154));
    }

    public sealed class Application
    {
        public bool Visible { get; set; }

        /// <summary> Starts the client on the infobase the 1C connection string names; true on success. </summary>
        public bool Connect(string connectionString) => throw COMConnector.NotInstalled(nameof(Application));

        /// <summary> Ends the client; with askUser false no questions are shown. </summary>
        public void Exit(bool askUser)
        {
        }
    }
}
