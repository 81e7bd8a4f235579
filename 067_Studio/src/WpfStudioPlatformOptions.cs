/*
 * Fixed platform answers for the WPF host: every feature and extension is on, editors open as
 * non-modal windows, and project info is not forced before uploading.
 */
namespace Studio;

internal sealed class WpfStudioPlatformOptions : IStudioPlatformOptions
{
    public bool ResetSelectedStepsOnNavigation => true;
    public bool SupportsAllExtensions => true;
    public bool SupportsGitFeature => true;
    public bool SupportsProfilerFeature => true;
    public bool SupportsRecorderFeature => true;
    public bool SupportsScrapingDataMasterFeature => true;
    public bool NonModalEditorWindows => true;
    public bool ForceGettingProjectInfoBeforeUploading => false;
}
