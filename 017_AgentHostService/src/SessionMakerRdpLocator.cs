/*
 * Chooses between the wfreerdp and FreeRdpClient locators once, in the constructor, from the
 * UseLegacyRdpClient option. It then forwards process lookups to the chosen locator.
 */
using System.Diagnostics;
using Agent.Hosting.Options;
using Agent.Rdp;
using Agent.Rdp.FreeRdp;
using Microsoft.Extensions.Options;

namespace AgentHostService;

public sealed class SessionMakerRdpLocator : IRdpProcessLocator
{
    /// <summary>
    /// The public setter lets the choice made in the constructor be replaced later.
    /// </summary>
    public IRdpProcessLocator CurrentLocator { get; set; }
   
    public SessionMakerRdpLocator(IWFreeRdpLocator wFreeRdpLocator, IFreeRdpClientLocator rdpClientLocator, IOptions<RdpUserServiceOptions> rdpOptions)
    {
        // When the option is false, the wfreerdp "/u:" locator is used; when true, the legacy
        // FreeRdpClient "-u" locator is used.
        if (!rdpOptions.Value.UseLegacyRdpClient)
        {
            CurrentLocator = wFreeRdpLocator;     
        }
        else{
        CurrentLocator = rdpClientLocator;
        }

    }

    /// <summary>
    /// Returns whatever the selected locator returns, including null when no process matches.
    /// </summary>
    public Process? GetClientProcess(IUserSession session) => CurrentLocator.GetClientProcess(session);
}
