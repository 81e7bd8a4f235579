using QLicense.Base;

namespace VALVINOR.Engine
{
    /// <summary>
    /// The local licence installed as license.lic; the type a licence file is parsed into.
    /// </summary>
    public class MyLicense : LicenseEntity
    {
    }

    /// <summary>
    /// A competitive (floating) robot licence handed out as a string; the type it is parsed into.
    /// </summary>
    public class CompetetiveRobotLicense : LicenseEntity
    {
    }
}
