namespace Agent.Rdp.FreeRdp;

/// <summary>Finds the FreeRdpClient program (048).</summary>
public interface IFreeRdpClientLocator : IRdpProcessLocator
{
    string GetRdpClientExecutablePath();
}

/// <summary>Finds wfreerdp.</summary>
public interface IWFreeRdpLocator : IRdpProcessLocator
{
    string GetRdpClientExecutablePath();
}
