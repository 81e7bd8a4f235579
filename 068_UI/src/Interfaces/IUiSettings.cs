namespace UI.Interfaces;

/// <summary>
/// The user's UI settings the controls read; the application registers the implementation.
/// </summary>
public interface IUiSettings
{
    /// <summary>
    /// Zoom the script documents open with (1 = 100 %).
    /// </summary>
    double ScriptDocumentScale { get; }
}
