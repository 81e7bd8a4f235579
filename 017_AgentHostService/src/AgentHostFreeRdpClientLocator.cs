/*
 * Locates the FreeRdpClient executable in a folder beside the application's base directory, and
 * finds a running client process for a user session by matching the executable name and a "-u
 * <user name>" argument.
 */
using System.Diagnostics;
using System.Runtime.Versioning;
using Agent.Rdp;
using Agent.Rdp.FreeRdp;
using ObsaNex.Helpers;

namespace AgentHostService;

[SupportedOSPlatform("windows")]
internal sealed class AgentHostFreeRdpClientLocator : IFreeRdpClientLocator
{
    const string ClientName = "FreeRdpClient";
    const string ClientExe = ClientName + ".exe";

    public string GetRdpClientExecutablePath()
    {
        // Joining ".." and resolving with GetFullPath steps out of the base directory: a base of
        // C:\App\bin\ gives C:\App\FreeRdpClient\FreeRdpClient.exe.
        var candidatePath = Path.GetFullPath(Path.Join(AppContext.BaseDirectory, "..", ClientName, ClientExe));

        if (!File.Exists(candidatePath))
        {
            // A missing executable throws rather than returning a path, and the exception carries
            // the path that was tried.
            throw new FileNotFoundException("Unable to find FreeRdpClient executable.", candidatePath);
        }

        return candidatePath;
    }

    public Process? GetClientProcess(IUserSession session)
    {
        var args = "-u " + session.UserName.Name;
        // May return null when no matching process is found.
        return ProcessHelper.GetByNameAndArgument(ClientExe, args);
    }
}
