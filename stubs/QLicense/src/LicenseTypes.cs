// Stand-in for QLicense.LicenseTypes from the in-house QLicense library (not served by any registry).
namespace QLicense
{
    /// <summary>The kind of a licence; Invalid is the default, so an unfilled licence names no kind.</summary>
    public enum LicenseTypes
    {
        Invalid = 0
    }
}
