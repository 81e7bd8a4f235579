/*
 * Master data types with fixed values, from Text = 0 through Credential2Step = 5.
 */
namespace VALVINOR.Master.Data
{
    public enum DataType
    {
        Text = 0,

        Int = 1,

        Bool = 2,

        SecureData = 3,

        AuthCredential = 4,

        Credential2Step = 5,
    }
}
