namespace ObsaNex.Nuget;

/// <summary>
/// A NuGet feed that is a local folder of {id}.{version}.nupkg files (as written by `nuget add`
/// or `dotnet pack`, flat or in id/version subfolders). Nothing is fetched over the network.
/// </summary>
public class LocalFolderNugetService : INugetService
{
    private readonly string _feedDirectory;
    private readonly ILocalDependencyService _localDependencyService;

    public LocalFolderNugetService(string feedDirectory, ILocalDependencyService localDependencyService)
    {
        _feedDirectory = feedDirectory;
        _localDependencyService = localDependencyService;
    }

    public async Task DownloadAndSavePackageAsync(string id, string version)
    {
        var fileName = _localDependencyService.GetFileName(id, version);
        var package = Directory.Exists(_feedDirectory)
            ? Directory.EnumerateFiles(_feedDirectory, "*.nupkg", SearchOption.AllDirectories)
                .FirstOrDefault(path => string.Equals(Path.GetFileName(path), fileName, StringComparison.OrdinalIgnoreCase))
            : null;
        if (package == null)
        {
            throw new FileNotFoundException(fileName, Path.Combine(_feedDirectory, fileName));
        }

        _localDependencyService.SaveDependencyOnDisk(fileName, id, version, await File.ReadAllBytesAsync(package));
    }
}
