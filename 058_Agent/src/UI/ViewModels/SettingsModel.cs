/*
 * Plain property bag holding a URL, a UID and three boolean option flags.
 */
namespace Agent.UI.ViewModels;

public class SettingsModel
{
	public string URL { get; set; }

	public string UID { get; set; }

	public bool AutoConnectOnStartup { get; set; }
    public bool StopRobotOnRDPException { get; set; }
    public bool LegacySessionAuth { get; set; }
}
