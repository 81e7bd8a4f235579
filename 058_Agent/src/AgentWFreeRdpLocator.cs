namespace Agent
{
    using System;
    using System.IO;

    using Rdp;
    using Rdp.FreeRdp;

    internal sealed class AgentWFreeRdpLocator : IWFreeRdpLocator
    {
        public string GetRdpClientExecutablePath()
        {
            // Same rule for wfreerdp: it must be in a wfreerdp folder under the base directory or
            // this throws.
            string target = Path.Join(AppContext.BaseDirectory, "wfreerdp", "wfreerdp.exe");

            if (!File.Exists(target))
                throw new FileNotFoundException("Unable to find wfreerdp executable.", target);

            return target;
        }

        /// <summary>
        /// The running client is found by the user argument it was started with (see 028's
        /// ProcessFreeRdpClientFactory).
        /// </summary>
        public System.Diagnostics.Process? GetClientProcess(IUserSession session)
            => ObsaNex.Helpers.ProcessHelper.GetByNameAndArgument("wfreerdp.exe", $"/u:{session.UserName.Name}");
    }
}
