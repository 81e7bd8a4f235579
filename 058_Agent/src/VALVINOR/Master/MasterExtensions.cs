/*
 * Guards for master calls: VerifyConnection throws unless the status is Connected, and
 * VerifyVersion throws LowMasterVersionException unless the master's version is at least the
 * required one; for example, master 2.1 passes a 2.0 requirement.
 */
namespace VALVINOR.Master
{
    using System;

    using VALVINOR.Master.Exceptions;

    internal static class MasterExtensions
    {
        internal static void VerifyConnection(this IMasterStatus connection)
        {
            if (connection.Status != Enum.ConnectionStatus.Connected)
                throw new NotConnectedToMasterException();
        }

        internal static void VerifyVersion(this IMasterStatus connection, Version apiVersion, string? message = null)
        {
            if (!IsCompatibleWith(connection, apiVersion))
                throw new LowMasterVersionException(apiVersion, message);
        }

        internal static bool IsCompatibleWith(this IMasterStatus connection, Version apiVersion) => connection.MasterVersion >= apiVersion;
    }
}
