using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Agent.Settings;

/// <summary>
/// Each property returns its own value when set, otherwise the shared settings value, otherwise a
/// default; JSON saving writes the resolved value, so shared values become user values once saved.
/// </summary>
public class UserSettings : IConnectionSettings, INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;
        
    private readonly GlobalSettings _globalSettings;

    private string _url;

    private string _uid;

    private bool? _autoConnectOnStartup;

    private bool? _stopRobotOnRDPException;

    private bool? _legacySessionAuth;

    private bool? _skipLaunchRDP;
    private bool? _showWindow;

    /// <summary>
    /// Parameterless constructor used when deserializing the user file; such an object has no
    /// shared settings behind it.
    /// </summary>
    public UserSettings() : this(null) { }

    public UserSettings(GlobalSettings globalSettings)
    {
        _globalSettings = globalSettings;
    }

    /// <summary>
    /// Only connection options are copied; SkipLaunchRDP, ShowWindow and Options keep their
    /// defaults.
    /// </summary>
    public static UserSettings CreateFromIConnectionSettings(IConnectionSettings connectionSettings)
    {
        return new UserSettings(null)
        {
            AutoConnect = connectionSettings.AutoConnect,
            AgentUid = connectionSettings.AgentUid,
            ConnectionUrl = connectionSettings.ConnectionUrl,
            LegacySessionAuth = connectionSettings.LegacySessionAuth,
            StopRobotOnRDPException = connectionSettings.StopRobotOnRDPException,
        };
    }

    public string ConnectionUrl
    {
        // Empty string, not null, when neither source has a value.
        get { return this._url ?? this._globalSettings?.ConnectionUrl ?? string.Empty; }
        set
        {
            this._url = value;
            this.OnPropertyChanged();
        }
    }

    public string AgentUid
    {
        get { return this._uid ?? this._globalSettings?.AgentUid ?? string.Empty; }
        set
        {
            this._uid = value;
            this.OnPropertyChanged();
        }
    }

    public bool AutoConnect
    {
        get { return _autoConnectOnStartup ?? _globalSettings?.AutoConnect ?? false; }
        set
        {
            this._autoConnectOnStartup = value;
            this.OnPropertyChanged();
        }
    }

    public bool LegacySessionAuth
    {
        get { return _legacySessionAuth ?? _globalSettings?.LegacySessionAuth ?? false; }
        set
        {
            this._legacySessionAuth = value;
            this.OnPropertyChanged();
        }
    }

    public bool StopRobotOnRDPException
    {
        get { return _stopRobotOnRDPException ?? _globalSettings?.StopRobotOnRDPException ?? false; }
        set
        {
            this._stopRobotOnRDPException = value;
            this.OnPropertyChanged();
        }
    }

    public bool SkipLaunchRDP
    {
        get { return _skipLaunchRDP ?? _globalSettings?.SkipLaunchRDP ?? false; }
        set
        {
            this._skipLaunchRDP = value;
            this.OnPropertyChanged();
        }
    }

    public bool ShowWindow
    {
        // Falls back to false here even though GlobalSettings defaults ShowWindow to true; that
        // true applies only when a shared file was loaded.
        get { return _showWindow ?? _globalSettings?.ShowWindow ?? false; }
        set
        {
            this._showWindow = value;
            this.OnPropertyChanged();
        }
    }
    /// <summary>
    /// Not backed by the shared settings and raises no change notification.
    /// </summary>
    public Agent.Rdp.WFreerdpConnectionOptions Options { get; set; }

    private void OnPropertyChanged([CallerMemberName] string prop = "")
    {
        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(prop));
    }
}
