// Stand-in for QLicense.LicenseStatus from the in-house QLicense library (not served by any registry).
namespace QLicense
{
    /// <summary>
    /// INVALID is the default value, so a result nobody filled in never reads as valid.
    /// </summary>
    public enum LicenseStatus
    {
        INVALID = 0,
        INCOMPLETE,
        SUCCESS,
        VALID,
        Ok,
        Licensed
    }
}
