/*
 * Holds one process-wide IMasterConnection that any code can read or replace.
 */
using VALVINOR.IO;
using EVVIVIO.RPA.Contracts.SignalR.Model;

namespace VALVINOR.Master
{
	public static class MasterConnection
	{
		public static IMasterConnection GlobalConnection { get; set; }
	}
}
