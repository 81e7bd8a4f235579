using System;

namespace VALVINOR.Remote;

/// <summary>
/// Flags written after the frame length; GZipCompressedData means the rest of the frame is gzip'd.
/// </summary>
[Flags]
public enum MessageFlags
{
    None = 0,
    GZipCompressedData = 1,
}
