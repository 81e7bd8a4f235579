/*
 * Argument guards for master-data access: ids must be zero or greater, and keys must contain a
 * non-whitespace character; otherwise an argument exception is thrown.
 */
namespace VALVINOR.Master.Data
{
    using System;

    using Exceptions;

    internal static class MasterDataExtensions
    {
        internal static void VerifyDataId(this IMasterData d, int id)
        {
            if (id < 0)
                throw new ArgumentOutOfRangeException(nameof(id));
        }

        internal static void VerifyDataKey(this IMasterData d, string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                throw new ArgumentException($"'{nameof(key)}' cannot be null or whitespace.", nameof(key));
        }
    }
}
