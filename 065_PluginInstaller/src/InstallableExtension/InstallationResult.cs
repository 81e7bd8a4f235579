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

    public InstallationResult(string? message, string? detail, bool isInstalled, string? shortVersionDesc, string? longVersionDesc)
    {
        Message = message;
        Detail = detail;
        IsInstalled = isInstalled;
        ShortVersionDesc = shortVersionDesc;
        LongVersionDesc = longVersionDesc;
    }

    public string? Message { get; }

    public string? Detail { get; }

    public bool IsInstalled { get; }

    public string? ShortVersionDesc { get; }

    public string? LongVersionDesc { get; }

    public bool ForceShowLongVersionDesc { get; init; }
}
