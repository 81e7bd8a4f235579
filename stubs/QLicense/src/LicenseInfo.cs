// Stand-in for QLicense.LicenseInfo from the in-house QLicense library (not served by any registry).
using QLicense.Base;

namespace QLicense
{
    /// <summary>
    /// Result of a licence check: its status and a message explaining it.
    /// </summary>
    public class LicenseInfo
    {
        public LicenseStatus Status { get; set; } = LicenseStatus.INVALID;

        public string ValidationMsg { get; set; }

        /// <summary>The licence parsed from the file; null while no licence was accepted.</summary>
        public LicenseEntity Entity { get; set; }
    }
}
