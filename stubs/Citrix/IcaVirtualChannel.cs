// Stands for the Citrix ICA virtual channel API (open a named channel of the current ICA session as a
// byte stream). There is no ICA session or Citrix runtime here, so opening always fails.
using System;
using System.IO;

namespace Citrix.Ica
{
    public static class IcaVirtualChannel
    {
        public static Stream Open(string channelName) =>
            throw new PlatformNotSupportedException($"The Citrix ICA virtual channel '{channelName}' is not available: no ICA session.");
    }
}
