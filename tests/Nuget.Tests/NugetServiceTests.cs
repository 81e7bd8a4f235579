using System.Text.Json;
using Microsoft.Extensions.DependencyInjection;
using ObsaNex.MasterConnection.MasterConnectors;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Packaging.Core;
using NuGet.Versioning;
using ObsaNex.Assemblies;
using ObsaNex.Nuget;
using Splat;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Xunit;

namespace Nuget.Tests;

/// <summary> The package manager's feed service against a local folder feed; the dependency cache goes to a temp folder. </summary>
public class NugetServiceTests
{
    private static readonly string Root = Path.Combine(Path.GetTempPath(), "nuget-tests-" + Guid.NewGuid().ToString("N"));
    private static readonly string Feed = Path.Combine(Root, "feed");

    static NugetServiceTests()
    {
        // LocalDependencyService keeps its cache under LocalApplicationData (which reads as "" while the folder is missing).
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateDirectory(Path.Combine(Root, "data")).FullName);
        Directory.CreateDirectory(Feed);
        Pack("Acme.Util", "1.0.0", null, "Utilities for tests");
        Pack("Acme.Util", "2.0.0", null, "Utilities for tests");
        Pack("Acme.Activities", "1.2.0", ("Acme.Util", "[1.0.0, )"), "Activities for tests");
    }

    private static void Pack(string id, string version, (string Id, string Range)? dependency, string description)
    {
        var builder = new PackageBuilder { Id = id, Version = NuGetVersion.Parse(version), Description = description };
        builder.Authors.Add("tests");
        var readme = Path.Combine(Root, id + version + ".txt");
        File.WriteAllText(readme, id);
        builder.AddFiles(Root, Path.GetFileName(readme), "content");
        if (dependency is { } d)
        {
            builder.DependencyGroups.Add(new PackageDependencyGroup(NuGetFramework.Parse("net10.0"),
                new[] { new PackageDependency(d.Id, VersionRange.Parse(d.Range)) }));
        }

        using var file = File.Create(Path.Combine(Feed, $"{id}.{version}.nupkg"));
        builder.Save(file);
    }

    private static (NugetOrgService Feed, LocalDependencyService Cache) Services()
    {
        var cache = new LocalDependencyService(new HttpClientService(), new AssemblyLoadContextService());
        return (new NugetOrgService(new NugetIconService(new HttpClientService()), cache, Feed), cache);
    }

    [Fact]
    public async Task Search_and_versions_come_from_the_folder_feed()
    {
        var (feed, _) = Services();

        var found = await feed.SearchAsync("Acme.Activities", 0, 10);
        var versions = await feed.GetVersionsAsync("Acme.Util");

        Assert.Contains(found, m => m.Identity.Id == "Acme.Activities" && m.Description == "Activities for tests");
        Assert.Equal(new[] { "2.0.0", "1.0.0" }, versions.Select(v => v.Version.ToNormalizedString()));
        Assert.Null(await feed.GetMetadataAsync("Acme.Missing", "1.0.0"));
    }

    [Fact]
    public async Task Install_takes_the_lowest_allowed_dependency_caches_both_and_saves_the_project()
    {
        var (feed, cache) = Services();
        var projectPath = Path.Combine(Root, "project", "Robot.pixproj");
        Directory.CreateDirectory(Path.GetDirectoryName(projectPath)!);
        var project = new RobotizationProject(projectPath);

        var installed = await feed.InstallAsync(project, "Acme.Activities", "1.2.0");

        Assert.Equal("1.0.0", Assert.Single(installed.Dependencies).Version);
        Assert.True(cache.CheckLocalCache(installed));
        Assert.True(cache.CheckLocalCache(installed.Dependencies[0]));
        var saved = new FileSaver(projectPath).ReadProject(out var error);
        Assert.Null(error);
        Assert.Equal("Acme.Activities", Assert.Single(saved.Dependencies).Id);
    }

    [Fact]
    public async Task A_package_left_empty_in_the_cache_is_downloaded_again_when_the_project_loads()
    {
        var (feed, cache) = Services();
        Locator.CurrentMutable.RegisterConstant<INugetService>(feed);
        var projectPath = Path.Combine(Root, "empty", "Robot.pixproj");
        Directory.CreateDirectory(Path.GetDirectoryName(projectPath)!);
        var dependency = new ProjectDependency { Id = "Acme.Util", Name = "Acme.Util", Version = "2.0.0" };
        new RobotizationProject(projectPath) { Dependencies = { dependency } }.Save();
        var cached = cache.GetDependencyPath(dependency);
        Directory.CreateDirectory(Path.GetDirectoryName(cached)!);
        File.WriteAllBytes(cached, Array.Empty<byte>()); // what an interrupted download leaves

        Assert.True(await cache.DownloadAndInitializationFromProjectAsync(projectPath));
        Assert.Equal(File.ReadAllBytes(Path.Combine(Feed, "Acme.Util.2.0.0.nupkg")), File.ReadAllBytes(cached));
    }

    [Fact]
    public async Task Download_of_a_version_the_feed_lacks_fails()
    {
        var (feed, _) = Services();

        await Assert.ThrowsAsync<FileNotFoundException>(() => feed.DownloadAndSavePackageAsync("Acme.Util", "9.9.9"));
    }

    [Fact]
    public async Task Master_dependencies_are_listed_and_one_is_fetched_with_the_connection_token()
    {
        await using var master = MasterStandIn.StandInServer.Build(new[] { "--urls=http://127.0.0.1:0" });
        await master.StartAsync();
        var bytes = File.ReadAllBytes(Path.Combine(Feed, "Acme.Util.2.0.0.nupkg"));
        master.Services.GetRequiredService<MasterStandIn.Store>().Dependencies[("Acme.Util", "2.0.0")] =
            new("Acme.Util", "2.0.0", "Utilities for tests", "tests", null, bytes);
        // What Studio's UserConnection hands over on connecting.
        var address = master.Urls.First() + "/";
        var connector = new MasterConnector(new Uri(address), "admin", "admin");
        await connector.RequestTokenAsync();
        var http = new HttpClientService();
        http.SetBaseUrl(address);
        http.SetBearerToken(connector.AccessToken);
        var cache = new LocalDependencyService(http, new AssemblyLoadContextService());
        Locator.CurrentMutable.RegisterConstant<INugetService>(new NugetOrgService(new NugetIconService(http), cache, Feed));
        var dependency = new ProjectDependency { Id = "Acme.Util", Name = "Acme.Util", Version = "2.0.0", MasterUrl = address };
        var project = new RobotizationProject(Path.Combine(Root, "master", "Robot.pixproj")) { Dependencies = { dependency } };

        // The dependency manager's list (GET /api/Dependencies), then its download of the chosen version.
        await using var list = await http.DownloadFileStreamAsync("/api/Dependencies", true);
        var package = Assert.Single(JsonDocument.Parse(list!).RootElement.EnumerateArray());
        http.SetBaseUrl(address); // connecting again, after requests were sent
        await cache.ExternalNugetLoadingAsync(project);

        Assert.Equal("Acme.Util", package.GetProperty("name").GetString());
        Assert.Equal("2.0.0", Assert.Single(package.GetProperty("versions").EnumerateArray()).GetString());
        Assert.Equal(bytes, File.ReadAllBytes(cache.GetDependencyPath(dependency)));
    }
}
