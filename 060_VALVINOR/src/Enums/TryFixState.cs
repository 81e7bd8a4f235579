/*
 * Internal states from Starting to Stop, valued 0 through 4.
 */
namespace VALVINOR.Enums
{
    internal enum TryFixState
    {
        Starting,

        Trying,

        Fixing,

        Retry,

        Stop
    }
}
