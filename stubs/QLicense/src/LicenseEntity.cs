// Stand-in for the licence base type of the in-house QLicense library (not served by any registry).
namespace QLicense.Base
{
    /// <summary>
    /// Base of the licence types a licence string is parsed into.
    /// </summary>
    public abstract class LicenseEntity
    {
        public LicenseTypes LicenseType { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime StopDate { get; set; }
    }
}
