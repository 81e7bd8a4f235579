namespace Agent
{
    using System;
    using System.IO;

    using Rdp;
    using Rdp.FreeRdp;

    internal sealed class AgentFreeRdpClientLocator : IFreeRdpClientLocator
    {
        public string GetRdpClientExecutablePath()
        {
            // The client must sit in a FreeRdpClient folder beside the application; a missing file
            // throws instead of returning a path.
            string target = Path.Join(AppContext.BaseDirectory, "FreeRdpClient", "FreeRdpClient.exe");

            if (!File.Exists(target))
                throw new FileNotFoundException("Unable to find FreeRdpClient executable.", target);

            return target;
        }

        /// <summary>
        /// The running client is found by the user argument it was started with (see 028's
        /// ProcessFreeRdpClientFactory).
        /// </summary>
        public System.Diagnostics.Process? GetClientProcess(IUserSession session)
            => ObsaNex.Helpers.ProcessHelper.GetByNameAndArgument("FreeRdpClient.exe", "-u " + session.UserName.Name);
    }
}
