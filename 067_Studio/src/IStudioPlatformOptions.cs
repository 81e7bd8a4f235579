namespace Studio;

/// <summary>What the platform Studio runs on supports; WpfStudioPlatformOptions is the desktop's answer.</summary>
public interface IStudioPlatformOptions
{
    bool ResetSelectedStepsOnNavigation { get; }
    bool SupportsAllExtensions { get; }
    bool SupportsGitFeature { get; }
    bool SupportsProfilerFeature { get; }
    bool SupportsRecorderFeature { get; }
    bool SupportsScrapingDataMasterFeature { get; }
    bool NonModalEditorWindows { get; }
    bool ForceGettingProjectInfoBeforeUploading { get; }
}
