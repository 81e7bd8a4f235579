namespace ObsaNex.Nuget;

/// <summary> A package feed that dependencies missing from the local cache are fetched from. </summary>
public interface INugetService
{
    /// <summary> Saves package <paramref name="id"/> <paramref name="version"/> into the local dependency cache. </summary>
    Task DownloadAndSavePackageAsync(string id, string version);
}
