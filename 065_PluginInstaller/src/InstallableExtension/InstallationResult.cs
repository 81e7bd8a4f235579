namespace PluginInstaller.InstallableExtension;

/// <summary>
/// Outcome of a provider's check, install or uninstall. The parameterless form means "not installed";
/// a non-null result of an install is shown to the user through ExtensionViewModel.ShowMessageInteraction.
/// </summary>
public sealed class InstallationResult
{
    public InstallationResult()
    {
    }

    public InstallationResult(string? message, string? caption, bool isInstalled, string? shortVersionDesc, string? longVersionDesc)
    {
        Message = message;
        Caption = caption;
        IsInstalled = isInstalled;
        ShortVersionDesc = shortVersionDesc;
        LongVersionDesc = longVersionDesc;
    }

    public string? Message { get; }

    /// <summary>Title of the message box that shows Message.</summary>
    public string? Caption { get; }

    /// <summary>Where the user can download the add-on by hand when it could not be installed.</summary>
    public string? DownloadUrl { get; init; }

    public bool IsInstalled { get; }

    public string? ShortVersionDesc { get; }

    public string? LongVersionDesc { get; }

    public bool ForceShowLongVersionDesc { get; init; }
}
