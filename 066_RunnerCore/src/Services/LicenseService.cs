/*
 * Lends task contacts a license from the master connection. GetLicense first releases any license
 * the contact already holds, then requests a new one only when the master hub is connected and no
 * local license exists. The lock result's key is kept on the contact so ReleaseLicense can unlock
 * it later. The runner's own contact is rejected.
 */
using QLicense;
using ObsaNex.MasterConnection.MasterConnectors;
using Robot.Core;
using Runner.Core.Contacts;
using Runner.Core.Contacts.Tasks;
using Runner.Core.Util;

namespace Runner.Core.Services
{
    public class LicenseService : ILicenseService
    {
        private readonly IRobotExtended _robot;
        private readonly IRunnerConnectionsService _runnerConnectionsService;

        public LicenseService(IRobotExtended robot, IRunnerConnectionsService runnerConnectionsService)
        {
            _robot = robot;
            _runnerConnectionsService = runnerConnectionsService;
        }

        /// <summary>
        /// False when any link in the chain is null, not only when the hub is disconnected.
        /// </summary>
        public bool MasterConnected => _runnerConnectionsService?.MasterConnector?.HubConnection?.State == Microsoft.AspNetCore.SignalR.Client.HubConnectionState.Connected;
        public bool HaveLocalLicense => _robot.HaveLocalLicense;

        public async Task<string> GetLicense(ITaskContact contact)
        {
            // Releasing first keeps a contact from holding two licenses; for the runner contact
            // this throws, so GetLicense throws too.
            if (!string.IsNullOrEmpty(contact.MasterLicense))
            {
                await ReleaseLicense(contact);
            }
            if (MasterConnected && !HaveLocalLicense)
            {
                var lockedLicense = await _runnerConnectionsService.MasterConnector.LockLicenseAsync();
                // Key is stored for later release, Value is returned; both become null if the lock
                // returns nothing.
                contact.MasterLicense = lockedLicense?.Key;
                return lockedLicense?.Value;
            }

            return null;
        }

        public async Task ReleaseLicense(ITaskContact contact)
        {
            try
            {
                // Throws for the runner contact, but the finally block still clears its key.
                CheckRunnerContact(contact);
                var license = new CompetitveLicense() { Key = contact.MasterLicense };
                if (_runnerConnectionsService.MasterConnector != null)
                {
                    await _runnerConnectionsService.MasterConnector.UnlockLicenseAsync(license);
                }
            }
            finally
            {
                // The key is cleared even when unlocking fails or the connector is null, so the
                // contact never keeps a stale key.
                contact.MasterLicense = null;
            }
        }

        private static void CheckRunnerContact(IContact contact)
        {
            if (contact.Guid == ReservedGuids.RunnerContactGuid)
            {
                throw new ArgumentException("Runner don't use master license.");
            }
        }
    }
}
