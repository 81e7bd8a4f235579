using VALVINOR.Logic;

namespace ObsaNex.Nuget;

/// <summary>
/// The local .nupkg cache of project dependencies: saving, finding and loading packages into the
/// assembly load context, and restoring what a project lists.
/// </summary>
public interface ILocalDependencyService
{
    string GetDependencyPath(string id, string version);

    string GetDependencyPath(ProjectDependency dependency);

    string GetFileName(string id, string version);

    /// <returns>The Base64 SHA-256 of the saved package, or null when it was not saved.</returns>
    string? SaveDependencyOnDisk(string fileName, string id, string version, byte[] bytes);

    Task<byte[]?> TryGetDependencyFromDisk(string id, string version);

    ProjectDependency? GetLocalDependency(ProjectDependency dependency);

    Task<string> LoadFromPackageAsync(byte[] bytes);

    Task<string> LoadFromPackageAsync(Stream stream);

    PackageMetadata GetPackageMetadata(byte[] bytes);

    bool CheckLocalCache(ProjectDependency dependency);

    /// <summary> Loads the dependencies of the project in (or beside) <paramref name="projectPath"/>, fetching missing ones first. </summary>
    Task<bool> DownloadAndInitializationFromProjectAsync(string projectPath);

    /// <summary> Fetches the project's dependencies that are not in the cache (Master or the NuGet service). </summary>
    Task ExternalNugetLoadingAsync(RobotizationProject? project);
}
