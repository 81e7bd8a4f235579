using System.Reflection;
using System.Runtime.Versioning;
using NuGet.Common;
using NuGet.Configuration;
using NuGet.Frameworks;
using NuGet.Packaging.Core;
using NuGet.Protocol;
using NuGet.Protocol.Core.Types;
using NuGet.Versioning;
using VALVINOR.Logic;

namespace ObsaNex.Nuget;

/// <summary>
/// A NuGet feed through NuGet.Protocol: the given source, else the first enabled source of the user's NuGet.Config,
/// else nuget.org; any source NuGet accepts, a local folder of .nupkg files included. Downloaded packages go into the
/// local dependency cache.
/// </summary>
public class NugetOrgService : INugetService
{
    public const string NugetOrgSource = "https://api.nuget.org/v3/index.json";

    private readonly ILocalDependencyService _localDependencyService;
    private readonly SourceRepository _repository;
    private readonly NuGetFramework _framework;

    /// <param name="iconService">Not needed here: the package manager asks it for icons itself.</param>
    public NugetOrgService(INugetIconService iconService, ILocalDependencyService localDependencyService, string? source = null)
    {
        _localDependencyService = localDependencyService;
        _repository = Repository.Factory.GetCoreV3(source ?? ConfiguredSource());
        var frameworkName = Assembly.GetExecutingAssembly().GetCustomAttribute<TargetFrameworkAttribute>()?.FrameworkName;
        _framework = frameworkName != null ? NuGetFramework.ParseFrameworkName(frameworkName, DefaultFrameworkNameProvider.Instance) : NuGetFramework.AnyFramework;
    }

    private static string ConfiguredSource() =>
        new PackageSourceProvider(Settings.LoadDefaultSettings(null)).LoadPackageSources().FirstOrDefault(s => s.IsEnabled)?.Source ?? NugetOrgSource;

    public async Task DownloadAndSavePackageAsync(string id, string version)
    {
        var resource = await _repository.GetResourceAsync<FindPackageByIdResource>();
        using var cache = new SourceCacheContext();
        using var stream = new MemoryStream();
        if (!await resource.CopyNupkgToStreamAsync(id, NuGetVersion.Parse(version), stream, cache, NullLogger.Instance, CancellationToken.None))
        {
            throw new FileNotFoundException(_localDependencyService.GetFileName(id, version));
        }

        _localDependencyService.SaveDependencyOnDisk(_localDependencyService.GetFileName(id, version), id, version, stream.ToArray());
    }

    public async Task<IReadOnlyList<IPackageSearchMetadata>> SearchAsync(string searchText, int skip, int take, CancellationToken cancellationToken = default)
    {
        var resource = await _repository.GetResourceAsync<PackageSearchResource>(cancellationToken);
        var found = await resource.SearchAsync(searchText ?? string.Empty, new SearchFilter(includePrerelease: true), skip, take, NullLogger.Instance, cancellationToken);
        return found.ToList();
    }

    public async Task<IPackageSearchMetadata?> GetMetadataAsync(string id, string? version, CancellationToken cancellationToken = default)
    {
        var resource = await _repository.GetResourceAsync<PackageMetadataResource>(cancellationToken);
        using var cache = new SourceCacheContext();
        if (version != null)
        {
            return await resource.GetMetadataAsync(new PackageIdentity(id, NuGetVersion.Parse(version)), cache, NullLogger.Instance, cancellationToken);
        }

        var all = await resource.GetMetadataAsync(id, true, false, cache, NullLogger.Instance, cancellationToken);
        return all.MaxBy(m => m.Identity.Version);
    }

    public async Task<IReadOnlyList<VersionInfo>> GetVersionsAsync(string id, CancellationToken cancellationToken = default)
    {
        var resource = await _repository.GetResourceAsync<FindPackageByIdResource>(cancellationToken);
        using var cache = new SourceCacheContext();
        var versions = await resource.GetAllVersionsAsync(id, cache, NullLogger.Instance, cancellationToken);
        return versions.OrderByDescending(v => v).Select(v => new VersionInfo(v)).ToList();
    }

    public async Task<IReadOnlyList<IPackageSearchMetadata>> ResolvePackagesAsync(string id, string version, CancellationToken cancellationToken = default)
    {
        var result = new List<IPackageSearchMetadata>();
        var pending = new Queue<(string Id, NuGetVersion Version)>();
        pending.Enqueue((id, NuGetVersion.Parse(version)));
        while (pending.Count > 0)
        {
            var (packageId, packageVersion) = pending.Dequeue();
            if (result.Exists(m => string.Equals(m.Identity.Id, packageId, StringComparison.OrdinalIgnoreCase)))
            {
                continue;
            }

            var metadata = await GetMetadataAsync(packageId, packageVersion.ToNormalizedString(), cancellationToken)
                ?? throw new FileNotFoundException(_localDependencyService.GetFileName(packageId, packageVersion.ToNormalizedString()));
            result.Add(metadata);

            // The dependency group of the framework nearest to the running one; the lowest version a range allows.
            var group = NuGetFrameworkUtility.GetNearest(metadata.DependencySets, _framework, g => g.TargetFramework);
            foreach (var dependency in group?.Packages ?? Enumerable.Empty<PackageDependency>())
            {
                var available = (await GetVersionsAsync(dependency.Id, cancellationToken)).Select(v => v.Version);
                var best = dependency.VersionRange.FindBestMatch(available)
                    ?? throw new FileNotFoundException($"{dependency.Id} {dependency.VersionRange}");
                pending.Enqueue((dependency.Id, best));
            }
        }

        return result;
    }

    public async Task<ProjectDependency> InstallAsync(RobotizationProject project, string id, string version, CancellationToken cancellationToken = default)
    {
        var packages = await ResolvePackagesAsync(id, version, cancellationToken);
        var installed = new List<ProjectDependency>();
        foreach (var package in packages)
        {
            var dependency = ToDependency(package.Identity.Id, package.Identity.Version.ToNormalizedString());
            if (!_localDependencyService.CheckLocalCache(dependency))
            {
                await DownloadAndSavePackageAsync(dependency.Id, dependency.Version);
            }

            var bytes = await _localDependencyService.TryGetDependencyFromDisk(dependency.Id, dependency.Version);
            if (bytes != null)
            {
                await _localDependencyService.LoadFromPackageAsync(bytes);
            }

            installed.Add(dependency);
        }

        var root = installed[0];
        root.Dependencies = installed.Skip(1).ToList();
        project.Dependencies.RemoveAll(d => string.IsNullOrEmpty(d.MasterUrl) && string.Equals(d.Id, root.Id, StringComparison.OrdinalIgnoreCase));
        project.Dependencies.Add(root);
        project.Save();
        return root;
    }

    private ProjectDependency ToDependency(string id, string version) => new()
    {
        Id = id,
        Name = id,
        Version = version,
        FileName = _localDependencyService.GetFileName(id, version),
    };
}
