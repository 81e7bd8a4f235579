/*
 * Locates the wfreerdp executable in a folder beside the application's base directory, and finds a
 * running client process for a user session by matching the executable name and a "/u:<user name>"
 * argument.
 */
using System.Diagnostics;
using System.Runtime.Versioning;
using Agent.Rdp;
using Agent.Rdp.FreeRdp;
using ObsaNex.Helpers;

namespace AgentHostService;

[SupportedOSPlatform("windows")]
internal sealed class AgentHostWFreeRdpLocator : IWFreeRdpLocator
{
    const string ClientName = "wfreerdp";
    const string ClientExe = ClientName + ".exe";

    public string GetRdpClientExecutablePath()
    {
        // Same layout as the other client: a base of C:\App\bin\ resolves to
        // C:\App\wfreerdp\wfreerdp.exe.
        var candidatePath = Path.GetFullPath(Path.Join(AppContext.BaseDirectory, "..", ClientName, ClientExe));

        if (!File.Exists(candidatePath))
        {
            throw new FileNotFoundException("Unable to find FreeRdpClient executable.", candidatePath);
        }

        return candidatePath;
    }

    public Process? GetClientProcess(IUserSession session)
    {
        // This client takes the user in the "/u:name" form, so the search string differs from the
        // "-u name" form used for FreeRdpClient.exe.
        var args = $"/u:{session.UserName.Name}";
        return ProcessHelper.GetByNameAndArgument(ClientExe, args);
    }
}
