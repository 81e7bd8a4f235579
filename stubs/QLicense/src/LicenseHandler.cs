// Stand-in for QLicense.LicenseHandler from the in-house QLicense library (not served by any registry).
// It has no publisher key, so it can verify no signature and never accepts a licence.
using System.Security.Cryptography;
using System.Text;

namespace QLicense
{
    public static class LicenseHandler
    {
        /// <summary>
        /// Checks a BASE64 licence string against the certificate. Every licence is refused:
        /// the status is INVALID whatever the string, the certificate or the machine binding.
        /// </summary>
        public static LicenseInfo ParseLicenseFromBASE64String(Type licenseObjType, string licenseString, byte[] certPubKeyData, bool checkMachineBinding)
        {
            var info = new LicenseInfo { Status = LicenseStatus.INVALID };

            if (string.IsNullOrWhiteSpace(licenseString))
            {
                info.ValidationMsg = "License string is empty.";
            }
            else if (certPubKeyData == null || certPubKeyData.Length == 0)
            {
                info.ValidationMsg = "No certificate to verify the license against.";
            }
            else
            {
                info.ValidationMsg = "The license signature cannot be verified.";
            }

            return info;
        }

        /// <summary>
        /// A 32-byte id derived from this machine (SHA-256 of its machine id, or of its name when
        /// the system has none), stable across runs.
        /// </summary>
        public static byte[] GenerateUIDBytes()
        {
            return SHA256.HashData(Encoding.UTF8.GetBytes(GetMachineId()));
        }

        private static string GetMachineId()
        {
            if (OperatingSystem.IsWindows())
            {
                var guid = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography", "MachineGuid", null) as string;
                if (!string.IsNullOrWhiteSpace(guid))
                {
                    return guid;
                }
            }
            else
            {
                foreach (var path in new[] { "/etc/machine-id", "/var/lib/dbus/machine-id" })
                {
                    if (File.Exists(path))
                    {
                        var id = File.ReadAllText(path).Trim();
                        if (id.Length > 0)
                        {
                            return id;
                        }
                    }
                }
            }

            return Environment.MachineName;
        }
    }
}
