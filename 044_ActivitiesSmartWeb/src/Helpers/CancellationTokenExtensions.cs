using System;
using System.Threading;

namespace VALVINOR.Extensions
{
    /// <summary>
    /// CancellationToken.WithTimeout, which SmartClick/SmartInput call: a source cancelled by the
    /// token or when the time is up.
    /// </summary>
    internal static class CancellationTokenExtensions
    {
        public static CancellationTokenSource WithTimeout(this CancellationToken token, TimeSpan timeout)
        {
            var source = CancellationTokenSource.CreateLinkedTokenSource(token);
            source.CancelAfter(timeout);
            return source;
        }
    }
}
