using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;

namespace VALVINOR.Engine.Fingerprint
{
    /// <summary>
    /// Fingerprint built from the machine name, operating system, processor count, machine id and
    /// the MAC addresses of the physical network interfaces.
    /// </summary>
    public sealed class SystemFingerprint : ISystemFingerprint
    {
        public string MachineName { get; private set; }

        public string UserName { get; private set; }

        public string OperatingSystem { get; private set; }

        public string OSArchitecture { get; private set; }

        public int ProcessorCount { get; private set; }

        /// <summary>
        /// The system's machine id (MachineGuid on Windows, /etc/machine-id on Linux); empty when
        /// the system has none.
        /// </summary>
        public string MachineId { get; private set; }

        public IReadOnlyList<string> MacAddresses { get; private set; } = Array.Empty<string>();

        public void GetInfo()
        {
            MachineName = Environment.MachineName;
            UserName = Environment.UserName;
            OperatingSystem = RuntimeInformation.OSDescription;
            OSArchitecture = RuntimeInformation.OSArchitecture.ToString();
            ProcessorCount = Environment.ProcessorCount;
            MachineId = ReadMachineId();
            MacAddresses = NetworkInterface.GetAllNetworkInterfaces()
                .Where(nic => nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(nic => nic.GetPhysicalAddress().ToString())
                .Where(mac => mac.Length > 0)
                .Distinct()
                .Order()
                .ToArray();
        }

        /// <summary>
        /// SHA-256 of the machine-bound fields as upper-case hex; the user name is left out, so every
        /// user of a machine gets the same hash. Gathers the information first if that was not done.
        /// </summary>
        public string GetHashString()
        {
            if (MachineName is null)
            {
                GetInfo();
            }

            var source = string.Join("|", MachineName, OperatingSystem, OSArchitecture, ProcessorCount, MachineId, string.Join(",", MacAddresses));

            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(source)));
        }

        private static string ReadMachineId()
        {
            if (System.OperatingSystem.IsWindows())
            {
                return Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string ?? string.Empty;
            }

            foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
            {
                if (File.Exists(path))
                {
                    return File.ReadAllText(path).Trim();
                }
            }

            return string.Empty;
        }
    }
}
