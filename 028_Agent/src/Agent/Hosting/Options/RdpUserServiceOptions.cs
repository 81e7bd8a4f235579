namespace Agent.Hosting.Options;

/// <summary>Which RDP client logs agent users on.</summary>
public class RdpUserServiceOptions
{
    /// <summary>True: the FreeRdpClient program; false: wfreerdp.</summary>
    public bool UseLegacyRdpClient { get; set; }
}
