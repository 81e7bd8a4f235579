/*
 * Checks licenses against a certificate, keeps one accepted license file in a fixed folder under
 * local application data, and raises static events when that stored file is added or deleted.
 * ValidateLicenseByPath prefers a given file and falls back to the stored copy. It stores a given
 * file only after that file parses successfully. ValidateLicense checks a license string without
 * touching disk, and TryDeleteLicense removes the stored copy.
 */
using Newtonsoft.Json;
using VALVINOR.Properties;
using NLog;
using QLicense;

namespace VALVINOR.Engine
{
    public static class Validate
    {
        /// <summary>
        /// Both events are raised with a null sender and empty args, so handlers cannot use the
        /// sender.
        /// </summary>
        public static event EventHandler LicenseAdded;
        public static event EventHandler LicenseDeleted;

        private static void OnLicenseAdded()
        {
            LicenseAdded?.Invoke(null, EventArgs.Empty);
        }

        private static void OnLicenseDeleted()
        {
            LicenseDeleted?.Invoke(null, EventArgs.Empty);
        }

        public static LicenseInfo ValidateLicenseByPath(string pathLic = null)
        {
            LicenseInfo info = new LicenseInfo();
            // An empty certificate result ends validation early with INVALID, before any file is
            // read.
            var cert = Certificate.GetCertificate();
            //check if certificate is invalid
            if (cert.Count() == 0)
            {
                info.Status = LicenseStatus.INVALID;
                info.ValidationMsg = LocalizedStrings.ErrorMessage_CertificateInvalid;
                return info;
            }

            // TryDeleteLicense builds the same folder and file name; the two must match, or
            // deletion misses the stored license.
            var destinationDirectoryName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO");
            var licDestinPath = Path.Combine(destinationDirectoryName, "license.lic");

            // A null or missing pathLic makes File.Exists return false, so validation falls back
            // to the stored copy.
            if (File.Exists(pathLic))
            {
                info = LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense), File.ReadAllText(pathLic), cert, true);
                if (info.Status == LicenseStatus.SUCCESS)
                {
                    if (!Directory.Exists(destinationDirectoryName))
                    {
                        Directory.CreateDirectory(destinationDirectoryName);
                    }

                    // Overwrites any earlier stored license; this runs only after SUCCESS, so a
                    // failing file never replaces the stored one.
                    File.Copy(pathLic, licDestinPath, true);

                    OnLicenseAdded();
                }
            }
            else if (File.Exists(licDestinPath))
            {
                // Reading the stored copy raises no event and does not copy the file again.
                info = LicenseHandler.ParseLicenseFromBASE64String(typeof(MyLicense),
                    File.ReadAllText(licDestinPath), cert, true);
            }
            else
            {
                // Having no file at all is reported as INCOMPLETE, unlike the INVALID certificate
                // case.
                info.ValidationMsg = LocalizedStrings.ErrorMessage_LicenseInvalid;
                info.Status = LicenseStatus.INCOMPLETE;
            }

            return info;
        }

        public static LicenseInfo ValidateLicense(string lic)
        {
            LicenseInfo info = new LicenseInfo();
            var cert = Certificate.GetCertificate();
            //Check if certificate is invalid
            if (cert.Count() == 0)
            {
                info.Status = LicenseStatus.INVALID;
                info.ValidationMsg = LocalizedStrings.ErrorMessage_CertificateInvalid;
                return info;
            }

            // Parses the string against a different license type than ValidateLicenseByPath does,
            // and never stores it or raises events.
            info = LicenseHandler.ParseLicenseFromBASE64String(typeof(CompetetiveRobotLicense), lic, cert, false);

            return info;
        }

        public static bool TryDeleteLicense(out string errorString)
        {
            errorString = "";
            try
            {
                var destinationDirectoryName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO");
                var licDestinPath = Path.Combine(destinationDirectoryName, "license.lic");

                if (File.Exists(licDestinPath))
                {
                    // LicenseDeleted fires only after the delete succeeds; any exception from the
                    // path lookup or the deletion is returned as its message, with false.
                    File.Delete(licDestinPath);
                    OnLicenseDeleted();
                    return true;
                }
                else
                {
                    errorString = "License file doesn't exist!";
                    return false;
                }
            }
            catch (Exception ex)
            {
                errorString = ex.Message;
                return false;
            }
        }
    }
}
