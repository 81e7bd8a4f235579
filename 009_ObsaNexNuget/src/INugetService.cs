using NuGet.Protocol.Core.Types;
using VALVINOR.Logic;

namespace ObsaNex.Nuget;

/// <summary> A package feed that dependencies missing from the local cache are fetched from. </summary>
public interface INugetService
{
    /// <summary> Saves package <paramref name="id"/> <paramref name="version"/> into the local dependency cache. </summary>
    Task DownloadAndSavePackageAsync(string id, string version);

    Task<IReadOnlyList<IPackageSearchMetadata>> SearchAsync(string searchText, int skip, int take, CancellationToken cancellationToken = default);

    /// <summary> The metadata of one version, or of the newest one when <paramref name="version"/> is null; null when the feed has no such package. </summary>
    Task<IPackageSearchMetadata?> GetMetadataAsync(string id, string? version, CancellationToken cancellationToken = default);

    /// <summary> The versions the feed has of <paramref name="id"/>, newest first. </summary>
    Task<IReadOnlyList<VersionInfo>> GetVersionsAsync(string id, CancellationToken cancellationToken = default);

    /// <summary> The package and, recursively, the packages it depends on for the running framework (each once, the package first). </summary>
    Task<IReadOnlyList<IPackageSearchMetadata>> ResolvePackagesAsync(string id, string version, CancellationToken cancellationToken = default);

    /// <summary>
    /// Saves the package and its dependencies into the local cache, loads them, and adds (or replaces) the package in
    /// the project's dependencies; the project is saved.
    /// </summary>
    Task<ProjectDependency> InstallAsync(RobotizationProject project, string id, string version, CancellationToken cancellationToken = default);
}
