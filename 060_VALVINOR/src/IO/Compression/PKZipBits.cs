/*
 * Bit flags stored in a 16-bit short; Utf8Encoded is bit 11, which is the value 2048.
 */
using System;

namespace VALVINOR.IO.Compression
{
    [Flags]
    internal enum PKZipBits : short
    {
        None = 0,
        Utf8Encoded = 1 << 11
    }
}
