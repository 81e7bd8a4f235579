/*
 * Keeps an on-disk cache of NuGet package files and loads the assemblies inside them into the
 * running process. Packages are stored under a fixed folder in local application data as
 * id/version/file name, and GetCachePath keeps every resolved path inside that folder. A static,
 * lock-guarded list of cache entries (file name, id, version, Base64 SHA-256 hash) is filled by a
 * background rescan and extended on each save, and GetLocalDependency searches it. Loading picks a
 * compatible lib folder, loads each .dll or .exe through the assembly load context service, and
 * attaches a Roslyn metadata reference and XML docs. Project loading reads a .pixproj file, tries
 * the cache, downloads what is missing from NuGet or a master server, then retries once.
 */
using VALVINOR.Core;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using Microsoft.CodeAnalysis;
using NLog;
using NuGet.Frameworks;
using NuGet.Packaging;
using NuGet.Versioning;
using ObsaNex.Assemblies;
using ObsaNex.Nuget.Localization;
using Splat;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Runtime.Versioning;
using System.Security.Cryptography;

namespace ObsaNex.Nuget;

public class LocalDependencyService : ILocalDependencyService
{
    /// <summary>
    /// Relative URL prefix; DowanloadDependency appends name and version, e.g.
    /// "/api/Dependencies/Download/Foo/1.0.0".
    /// </summary>
    private const string DownloadMasterLink = "/api/Dependencies/Download/";
    /// <summary>
    /// ReLoadAsync needs more than this many path segments so it can take file name, version and id
    /// from the last three.
    /// </summary>
    private const int PathBlockCount = 3;
    private const string UnknownLicense = "Unknown";

    /// <summary>
    /// Static, so all instances share one list; every access locks on the list itself because
    /// ReLoadAsync fills it on a thread-pool thread.
    /// </summary>
    private static readonly List<ProjectDependency> _cacheDependencies = new();
    private static Logger _logger = LogManager.GetLogger("NugetLogger");

    private readonly string _cacheDependencyDirectoryPath;
    private readonly NuGetFramework _currentFramework;
    private readonly IHttpClientService _httpClientService;
    private readonly IAssemblyLoadContextService _assemblyLoadContextService;
    /// <summary>
    /// Scratch folder used only by the stream-to-temp-file loading path.
    /// </summary>
    private readonly string _tmpDirectory = Path.Combine(Path.GetTempPath(), "nupkg");

    public LocalDependencyService(
        IHttpClientService httpClientService,
        IAssemblyLoadContextService assemblyLoadContextService)
    {
        _cacheDependencyDirectoryPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
           "EVVIVIO", "EVVIVIO Studio", "Dependencies");
        // Computed once per instance and used to choose which lib folder of a package is
        // compatible.
        _currentFramework = GetCurrentFramework();
        if (_cacheDependencies.Count == 0)
        {
            // Fire-and-forget rescan, started only while the shared list is empty; it is not
            // awaited, so lookups made right after construction may find nothing yet.
            Task.Run(ReLoadAsync);
        }

        _httpClientService = httpClientService;
        _assemblyLoadContextService = assemblyLoadContextService;
    }

    /// <summary>
    /// Getting the nuget package path by id and version
    /// </summary>
    /// <param name="id"></param>
    /// <param name="version"></param>
    /// <returns></returns>
    public string GetDependencyPath(
        string id,
        string version,
        string fileName)
    {
        // The caller's file name is used as given; GetCachePath throws ArgumentException if the
        // combined path leaves the cache root.
        return GetCachePath(
            id,
            version,
            fileName);
    }

    /// <summary>
    /// Getting the nuget package path by id and version
    /// </summary>
    /// <param name="id"></param>
    /// <param name="version"></param>
    /// <returns></returns>
    public string GetDependencyPath(string id, string version)
    {
        // For id "Foo" and version "1.2.0" this resolves to <root>/Foo/1.2.0/Foo.1.2.0.nupkg.
        return GetCachePath(
            id,
            version,
            GetFileName(id, version));
    }

    /// <summary>
    /// Getting the nuget package path by dependency name and version
    /// </summary>
    /// <param name="dependency"></param>
    /// <returns></returns>
    public string GetDependencyPath(ProjectDependency dependency)
    {
        // Uses the dependency's Name rather than its Id for both the folder and the file name.
        return GetCachePath(
            dependency.Name,
            dependency.Version,
            GetFileName(dependency.Name, dependency.Version));
    }

    private string GetCachePath(params string[] parts)
    {
        // Normalizes the root and strips a trailing separator so the prefix test below compares
        // like with like.
        var basePath = Path.TrimEndingDirectorySeparator(Path.GetFullPath(_cacheDependencyDirectoryPath));
        // GetFullPath resolves ".." segments, so parts such as "..", "x" land outside the root; an
        // absolute part makes Combine drop the root and is caught by the same test.
        var fullPath = Path.GetFullPath(Path.Combine(basePath, Path.Combine(parts)));
        // Requiring a separator after the root rejects sibling folders like "Dependencies2" and
        // the root itself.
        if (!fullPath.StartsWith(basePath + Path.DirectorySeparatorChar, StringComparison.Ordinal))
        {
            throw new ArgumentException("The dependency path is outside of the dependency cache directory.");
        }

        return fullPath;
    }

    /// <summary>
    /// Getting a nuget package file name by id and version
    /// </summary>
    /// <param name="id"></param>
    /// <param name="version"></param>
    /// <returns></returns>
    public string GetFileName(string id, string version)
    {
        return id + "." + version + ".nupkg";
    }

    /// <summary>
    /// Save the nuget package to disk in the format id.version.nupkg.
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="version"></param>
    /// <param name="id"></param>
    /// <param name="bytes"></param>
    /// <returns>Returns a hash if the package was saved and null if it was not saved</returns>
    public string? SaveDependencyOnDisk(string fileName, string id, string version, byte[] bytes)
    {
        try
        {
            // Path rejection throws here and is turned into a null result by the catch below.
            var path = GetDependencyPath(id, version, fileName);
            var directoryPath = Path.GetDirectoryName(path);
            if (directoryPath == null)
            {
                return null;
            }

            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Overwrites any existing file at the same path.
            File.WriteAllBytes(path, bytes);
            // Hashes the exact bytes written, which is what ReLoadAsync computes from disk later,
            // so lookups by hash match across restarts.
            var hash = SHA256.HashData(bytes);
            // A new entry is added even if one for the same file already exists; List.Find returns
            // the earliest match.
            AddDependencyInCache(fileName, version, id, hash);
            return Convert.ToBase64String(hash);
        }
        catch
        {
            // Any failure, including I/O errors and path rejection, is reported as null rather
            // than thrown.
            return null;
        }
    }

    /// <summary>
    /// Always uses the standard id.version.nupkg name; an id or version that escapes the cache root
    /// throws ArgumentException here.
    /// </summary>
    public async Task<byte[]?> TryGetDependencyFromDisk(string id, string version)
    {
        var filename = GetFileName(id, version);
        var savedPath = GetDependencyPath(id, version, filename);
        if (File.Exists(savedPath))
        {
            return await File.ReadAllBytesAsync(savedPath);
        }

        return null;
    }

    public ProjectDependency? GetLocalDependency(ProjectDependency dependency)
    {
        // Without a hash there is nothing to match, so entries cannot be found by id alone.
        if (string.IsNullOrEmpty(dependency.Hash))
        {
            return null;
        }

        return GetLocalDependency(dependency.Id, dependency.FileName, dependency.Hash);
    }

    public ProjectDependency? GetLocalDependency(string id, string filename, string hash)
    {
        if (string.IsNullOrEmpty(hash))
        {
            return null;
        }

        ProjectDependency? localDependency;
        lock (_cacheDependencies)
        {
            // First pass matches on Id and hash together.
            localDependency = _cacheDependencies.Find(x =>
                x.Id == id && x.Hash == hash);
        }
        if (localDependency is not null)
        {
            return localDependency;
        }

        // Second pass matches on file name and hash, used when the entry's Id does not match the
        // requested id.
        if (!string.IsNullOrEmpty(filename))
        {
            // if dependency donwloaded from master, id is a file name
            lock (_cacheDependencies)
            {
                localDependency = _cacheDependencies.Find(x =>
                    x.FileName == filename && x.Hash == hash);
            }
            return localDependency;
        }

        return null;
    }

    /// <summary>
    /// Loading the project dependencies from the local cache.
    /// </summary>
    /// <param name="dependencies"></param>
    /// <returns></returns>
    public async Task<(bool IsMasterLoaded, bool IsNugetLoaded)> LoadProjectDependencyAsync(List<ProjectDependency> dependencies)
    {
        // Both flags start true and the local helper only ever sets them to false, so one missing
        // package marks its whole category failed.
        var isMasterLoaded = true;
        var isNugetLoaded = true;
        foreach (var dependency in dependencies)
        {
            // Nested dependencies are loaded before their parent, one level deep only.
            foreach (var item in dependency.Dependencies ?? new())
            {
                await LoadFromCacheAsync(item);
            }

            await LoadFromCacheAsync(dependency);
        }

        return (isMasterLoaded, isNugetLoaded);

        async Task LoadFromCacheAsync(ProjectDependency dependency)
        {
            await Task.Delay(10);
            // No MasterUrl means a NuGet package; CheckLocalCache requires a non-empty file at the
            // computed path.
            if (string.IsNullOrEmpty(dependency.MasterUrl))
            {
                var path = GetDependencyPath(dependency);
                if (CheckLocalCache(dependency))
                {
                    await using var fileStream = new FileStream(path, FileMode.Open);
                    await LoadFromPackageAsync(fileStream);
                }
                else
                {
                    isNugetLoaded = false;
                }
            }
            else
            {
                // Master-server branch: a missing or zero-length file marks master loading as
                // failed.
                var path = GetDependencyPath(dependency);
                if (File.Exists(path))
                {
                    await using var fileStream = new FileStream(path, FileMode.Open);
                    if (fileStream.Length > 0)
                    {
                        // The returned package file name is not needed here.
                        _ = await LoadFromPackageAsync(fileStream);
                    }
                    else
                    {
                        isMasterLoaded = false;
                    }
                }
                else
                {
                    isMasterLoaded = false;
                }
            }
        }
    }

    public async Task<string> LoadFromPackageAsync(byte[] bytes)
    {
        // A byte array always takes the temp-file path, whatever the process bitness.
        await using var packMemoruStream = new MemoryStream(bytes);
        return await LoadPackageAsync(packMemoruStream);
    }

    public async Task<string> LoadFromPackageAsync(Stream stream)
    {
        // A 64-bit process loads each assembly from memory; otherwise each one is copied to a
        // temporary file first.
        if (Environment.Is64BitProcess)
        {
            return LoadPackage64(stream);
        }
        else
        {
            return await LoadPackageAsync(stream);
        }
    }

    private async Task<string> LoadPackageAsync(Stream packageStream)
    {
        // The reader wraps the caller's stream and is not disposed here, so the caller still owns
        // the stream.
        var reader = new PackageArchiveReader(packageStream);
        var nugetSpecification = reader.NuspecReader;
        var id = nugetSpecification.GetId();
        var version = nugetSpecification.GetVersion();
        var libItems = reader.GetLibItems();
        var libs = new List<string>();
        // Takes the first compatible framework group, in the reader's order, that contains a .dll
        // or .exe; if none does, libs is the last compatible group's items or empty, and nothing
        // is loaded.
        foreach (var item in libItems)
        {
            if (DefaultCompatibilityProvider.Instance.IsCompatible(_currentFramework, item.TargetFramework))
            {
                libs = item.Items.ToList();
                if (libs.Exists(CheckAssembly))
                {
                    break;
                }
            }
        }

        foreach (var filename in libs)
        {
            if (CheckAssembly(filename))
            {
                // Random file name inside the scratch folder, which is created if needed.
                var tmpFileName = CreateTempFile();
                await using var tmpFileStream = new FileStream(tmpFileName, FileMode.OpenOrCreate);
                try
                {
                    // Looks up the archive entry by its exact path from the lib list.
                    var libAssembly = reader.EnumeratePackageEntries(new[] { filename }, "").First();
                    await using var zipStream = libAssembly.PackageEntry.Open();
                    zipStream.CopyTo(tmpFileStream);
                    await tmpFileStream.FlushAsync();
                    // Rewound before loading and again before building the metadata reference,
                    // because each read consumes the stream.
                    tmpFileStream.Position = 0;
                    var assembly = _assemblyLoadContextService.LoadFromStream(tmpFileStream, id);
                    // Case-sensitive substring test on the full entry path, e.g.
                    // "lib/net6.0/Foo.Activities.dll".
                    if (filename.Contains("Activities"))
                    {
                        ActivityManager.LoadActivitiesRuntime(assembly);
                    }

                    tmpFileStream.Position = 0;
                    var reference = MetadataReference.CreateFromStream(tmpFileStream);
                    _assemblyLoadContextService.AssemblyReady(assembly, reference);
                    // Looks for a sibling .xml file in the same lib folder; null if the package
                    // has none.
                    var xmlDoc = GetXmlDoc(reader, libs, filename);
                    _assemblyLoadContextService.AddXmlDocToAssembly(assembly, xmlDoc);
                }
                catch (Exception ex)
                {
                    // A failure is logged with the package id and the remaining assemblies are
                    // still tried.
                    _logger.Warn(ex.Message + $" [{id}]");
                }
                finally
                {
                    // Closed before deletion so the temp file is removed on success and failure
                    // alike.
                    tmpFileStream.Close();
                    if (File.Exists(tmpFileName))
                    {
                        File.Delete(tmpFileName);
                    }
                }
            }
        }

        // The name comes from the nuspec id and version, not from the file the stream was read
        // from.
        return $"{id}.{version}.nupkg";
    }

    private string CreateTempFile()
    {
        var randomTmpFile = Path.Combine(_tmpDirectory, Path.GetRandomFileName());
        var directory = Path.GetDirectoryName(randomTmpFile);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }

        return randomTmpFile;
    }

    private string LoadPackage64(Stream packageStream)
    {
        // Same lib-folder selection as LoadPackageAsync.
        var reader = new PackageArchiveReader(packageStream);
        var nugetSpecification = reader.NuspecReader;
        var id = nugetSpecification.GetId();
        var version = nugetSpecification.GetVersion();
        var libItems = reader.GetLibItems();
        var libs = new List<string>();
        foreach (var item in libItems)
        {
            if (DefaultCompatibilityProvider.Instance.IsCompatible(_currentFramework, item.TargetFramework))
            {
                libs = item.Items.ToList();
                if (libs.Exists(CheckAssembly))
                {
                    break;
                }
            }
        }

        foreach (var filename in libs)
        {
            if (CheckAssembly(filename))
            {
                try
                {
                    var libAssembly = reader.EnumeratePackageEntries(new[] { filename }, "").First();
                    using var memoryStream = new MemoryStream();
                    using var zipStream = libAssembly.PackageEntry.Open();
                    zipStream.CopyTo(memoryStream);
                    // Copies the bytes out before the stream is handed to the loader, because
                    // CreateFromImage needs its own copy.
                    var bytes = memoryStream.ToArray();
                    // Rewinds after CopyTo left the position at the end.
                    memoryStream.Position = 0;
                    var assembly = _assemblyLoadContextService.LoadFromStream(memoryStream, id);
                    if (filename.Contains("Activities"))
                    {
                        ActivityManager.LoadActivitiesRuntime(assembly);
                    }

                    var reference = MetadataReference.CreateFromImage(bytes);
                    _assemblyLoadContextService.AssemblyReady(assembly, reference);
                    var xmlDoc = GetXmlDoc(reader, libs, filename);
                    _assemblyLoadContextService.AddXmlDocToAssembly(assembly, xmlDoc);
                }
                catch (Exception ex)
                {
                    _logger.Warn(ex.Message + $" [{id}]");
                }
            }
        }

        return $"{id}.{version}.nupkg";
    }

    public PackageMetadata GetPackageMetadata(byte[] bytes)
    {
        using var memoryStream = new MemoryStream(bytes);
        return GetPackageMetadata(memoryStream);
    }

    public PackageMetadata GetPackageMetadata(Stream stream)
    {
        // Name is set to the package id.
        var metadata = new PackageMetadata();
        var reader = new PackageArchiveReader(stream);
        var nugetSpecification = reader.NuspecReader;
        metadata.Id = nugetSpecification.GetId();
        metadata.Name = metadata.Id;
        // Normalized form, e.g. version "1.0" becomes "1.0.0".
        metadata.Version = nugetSpecification.GetVersion().ToNormalizedString();
        metadata.Description = nugetSpecification.GetDescription();
        metadata.Tags = nugetSpecification.GetTags();
        metadata.Authors = nugetSpecification.GetAuthors();
        // Missing license metadata and any exception while reading it both give "Unknown".
        try
        {
            var licenseMetadata = nugetSpecification.GetLicenseMetadata();
            metadata.License = licenseMetadata?.License ?? UnknownLicense;
        }
        catch
        {
            metadata.License = UnknownLicense;
        }

        return metadata;
    }

    public NuGetFramework GetCurrentFramework()
    {
        // Reads this assembly's TargetFrameworkAttribute, e.g. ".NETCoreApp,Version=v8.0", and
        // parses it to net8.0; without the attribute any framework is assumed.
        var frameworkString = Assembly.GetExecutingAssembly()
            .GetCustomAttributes(true).OfType<TargetFrameworkAttribute>()
            .Select(x => x.FrameworkName).FirstOrDefault();
        return frameworkString != null
            ? NuGetFramework.ParseFrameworkName(
                frameworkString, new DefaultFrameworkNameProvider())
            : NuGetFramework.AnyFramework;
    }

    public bool CheckLocalCache(ProjectDependency dependency)
    {
        var path = GetDependencyPath(dependency);
        // A zero-length file counts as not cached, so an empty file is downloaded again.
        return File.Exists(path) && new FileInfo(path).Length > 0;
    }

    public async Task<bool> DownloadAndInitializationFromProjectAsync(string projectPath)
    {
        string? directory;
        // Accepts either a project file path or a directory path.
        if (File.Exists(projectPath))
        {
            directory = Path.GetDirectoryName(projectPath) ?? string.Empty;
        }
        else
        {
            directory = projectPath;
        }

        if (string.IsNullOrEmpty(directory))
        {
            return false;
        }

        // Recursive search; the first .pixproj file returned by the file system is used.
        var filePath = GetEvvivioProjectFile(directory);
        if (filePath == null)
        {
            return false;
        }

        var fileSaver = new FileSaver(filePath);
        Exception? exception = null;
        // A null project or a reported read exception both reject the project.
        var project = fileSaver.ReadProject(out exception);
        if (project == null || exception != null)
        {
            return false;
        }

        var dependencies = project.Dependencies;
        if (dependencies == null)
        {
            return false;
        }

        // First pass uses only what is already cached.
        var (IsMasterLoaded, IsNugetLoaded) = await LoadProjectDependencyAsync(dependencies);
        if (!IsMasterLoaded || !IsNugetLoaded)
        {
            // Downloads what is missing, then a second pass decides the result.
            await ExternalNugetLoadingAsync(project);
            (IsMasterLoaded, IsNugetLoaded) = await LoadProjectDependencyAsync(dependencies);
        }

        return IsMasterLoaded && IsNugetLoaded;
    }

    /// <inheritdoc/>
    public async Task ExternalNugetLoadingAsync(RobotizationProject? project)
    {
        // Resolved through Splat's Locator at call time; without a registered NuGet service
        // nothing is downloaded.
        var nugetService = Locator.Current.GetService<INugetService>();
        if (nugetService is null || _httpClientService is null)
        {
            return;
        }

        // A null project is treated as having no dependencies.
        foreach (var dependency in project?.Dependencies ?? new())
        {
            foreach (var item in dependency.Dependencies ?? new())
            {
                await DowanloadDependency(item);
            }

            await DowanloadDependency(dependency);
        }

        async Task DowanloadDependency(ProjectDependency dependency)
        {
            // Packages already cached with non-empty files are skipped, so repeated calls do not
            // download again.
            if (CheckLocalCache(dependency))
            {
                return;
            }

            var savedPath = GetDependencyPath(dependency);
            if (string.IsNullOrEmpty(dependency.MasterUrl))
            {
                // The service stores the file itself; the check below looks at the savedPath
                // computed above, and nothing is loaded if no file is there.
                await nugetService.DownloadAndSavePackageAsync(dependency.Id, dependency.Version);
            }
            else
            {
                var url = DownloadMasterLink + dependency.Name + "/" + dependency.Version;
                var stream = await _httpClientService.DownloadFileStreamAsync(url, true);
                if (stream is null)
                {
                    // A null stream throws with a localized message, which ends
                    // ExternalNugetLoadingAsync and skips the remaining dependencies.
                    throw new WebException(Resources.LocalDependencyService_LoadFromMaster_ErrorLoading);
                }

                // The returned stream is closed at once so the file can be reopened for loading
                // below.
                await using var file = SaveStreamOnDisk(dependency.Name, dependency.Version, stream, out savedPath);
                file.Close();
            }

            // Loads the freshly saved package into the process.
            if (File.Exists(savedPath))
            {
                await using var fileStream = new FileStream(savedPath, FileMode.Open);
                if (fileStream.Length > 0)
                {
                    await LoadFromPackageAsync(fileStream);
                }
            }
        }
    }

    public Stream SaveStreamOnDisk(
        string packageId,
        string version,
        Stream stream,
        out string nugetFilePath)
    {
        // The standard path is computed first only to find and create its directory.
        nugetFilePath = GetDependencyPath(packageId, version);
        var directory = Path.GetDirectoryName(nugetFilePath);
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory!);
        }

        // Rebuilt from the absolute directory plus file name, giving the same path as above and
        // passing the same root check.
        nugetFilePath = GetCachePath(directory!, GetFileName(packageId, version));
        // The caller owns the returned stream, which is left positioned after the copied data.
        var file = new FileStream(nugetFilePath, FileMode.OpenOrCreate);
        stream.CopyTo(file);
        return file;
    }

    private static string? GetEvvivioProjectFile(string? directoryProject)
    {
        if (string.IsNullOrEmpty(directoryProject))
        {
            return null;
        }

        // Searches all subdirectories and returns null if no .pixproj file exists.
        return Directory.GetFiles(directoryProject, "*.pixproj", SearchOption.AllDirectories)
            .FirstOrDefault();
    }

    private static string? GetXmlDoc(
        PackageArchiveReader reader,
        IReadOnlyCollection<string> libs,
        string filename)
    {
        // "lib/net6.0/Foo.dll" becomes "lib/net6.0/Foo.xml"; backslashes from GetDirectoryName are
        // turned into forward slashes to match archive entry paths.
        var xmlPath = Path.Join(
            Path.GetDirectoryName(filename),
            Path.GetFileNameWithoutExtension(filename) + ".xml").Replace("\\", "/");
        if (libs.Contains(xmlPath))
        {
            var libAssembly = reader.EnumeratePackageEntries(new[] { xmlPath }, "").First();
            using var memoryStream = new MemoryStream();
            using var zipStream = libAssembly.PackageEntry.Open();
            zipStream.CopyTo(memoryStream);
            return System.Text.Encoding.UTF8.GetString(memoryStream.ToArray());
        }

        return null;
    }

    private bool CheckAssembly(string path)
    {
        // Case-sensitive, so ".DLL" or ".EXE" is not treated as an assembly.
        var extension = Path.GetExtension(path);
        if (extension != ".dll" && extension != ".exe")
        {
            return false;
        }

        return true;
    }

    private async Task ReLoadAsync()
    {
        try
        {
            lock (_cacheDependencies)
            {
                _cacheDependencies.Clear();
            }
            // A missing cache directory throws DirectoryNotFoundException, an IOException, which
            // is ignored below and leaves the list empty.
            var paths = Directory.GetFiles(_cacheDependencyDirectoryPath, "*.nupkg", SearchOption.AllDirectories);
            using var sha256Hash = SHA256.Create();
            foreach (var path in paths)
            {
                // Splits on backslash only and reverses, e.g.
                // "...\Dependencies\Foo\1.0.0\Foo.1.0.0.nupkg" gives [Foo.1.0.0.nupkg, 1.0.0, Foo,
                // Dependencies, ...].
                var splitedPath = path.Split('\\').Reverse().ToList();
                if (splitedPath.Count > PathBlockCount)
                {
                    var name = splitedPath[0];
                    var version = splitedPath[1];
                    var id = splitedPath[2];
                    // Hashes the whole file, the same value SaveDependencyOnDisk records when
                    // saving.
                    var hash = SHA256.HashData(await File.ReadAllBytesAsync(path));
                    AddDependencyInCache(name, version, id, hash);
                }
            }
        }
        catch (IOException)
        {
        }
        catch (Exception ex)
        {
            // Other errors are logged and stop the scan, keeping the entries added so far.
            _logger.Warn(ex.Message ?? "");
        }
    }

    /// <summary>
    /// The hash is stored as Base64, the same form that GetLocalDependency compares against.
    /// </summary>
    private static void AddDependencyInCache(string name, string version, string id, byte[] hash)
    {
        lock (_cacheDependencies)
        {
            _cacheDependencies.Add(new ProjectDependency
            {
                FileName = name,
                Hash = Convert.ToBase64String(hash),
                Id = id,
                Version = version,
            });
        }
    }
}
