/*
 * Gathers a snapshot of the local machine for the server: CreateClientInfo calls each static
 * getter once and packs the machine name, current time, one MAC address, OS description and local
 * license state into a ClientInfo.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using VALVINOR.Engine;
using EVVIVIO.RPA.Contracts.SignalR.Model;
using QLicense;

namespace VALVINOR.Master
{
	public class MachineInfo
	{
		#region Public Methods

		public static ClientInfo CreateClientInfo()
		{
			return new ClientInfo
			{
				ComputerName = GetMachineName(),
				DateTime = GetDateTime(),
				MacAddress = GetMacAdress(),
				OperationSystem = GetOS(),
				UsingLocalLicense = GetLocalLicense()
			};
		}

		public static DateTimeOffset GetDateTime()
		{
			return DateTime.Now;
		}

		public static string GetMacAdress()
		{
			// Only interfaces that are up and not loopback count, and their addresses are sorted
			// so the same one is picked whatever order the system lists the interfaces in.
			var macAddr = (
				from nic in NetworkInterface.GetAllNetworkInterfaces()
				where nic.OperationalStatus == OperationalStatus.Up && !(nic.NetworkInterfaceType == NetworkInterfaceType.Loopback)
				select nic.GetPhysicalAddress().ToString()
			).Order().FirstOrDefault();

			return macAddr ?? string.Empty;
		}

		public static bool GetLocalLicense()
		{
			return Validate.ValidateLicenseByPath(null).Status == LicenseStatus.VALID;
		}

		public static string GetMachineName()
		{
			return Environment.MachineName;
		}

		public static string GetOS()
		{
			return System.Runtime.InteropServices.RuntimeInformation.OSDescription;
		}

		#endregion Public Methods
	}
}
