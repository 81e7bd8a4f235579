using System.IO.Compression;
using NuGet.Protocol.Core.Types;

namespace ObsaNex.Nuget;

public class NugetIconService : INugetIconService
{
    private readonly IHttpClientService _httpClientService;

    public NugetIconService(IHttpClientService httpClientService)
    {
        _httpClientService = httpClientService;
    }

    public async Task<byte[]?> GetIconAsync(IPackageSearchMetadata metadata)
    {
        var url = metadata.IconUrl;
        if (url == null)
        {
            return null;
        }

        try
        {
            if (url.IsFile)
            {
                // A local feed names an embedded icon as file:///path/package.nupkg#icon/path.png
                if (string.IsNullOrEmpty(url.Fragment))
                {
                    return await File.ReadAllBytesAsync(url.LocalPath);
                }

                using var archive = ZipFile.OpenRead(url.LocalPath);
                var entry = archive.GetEntry(Uri.UnescapeDataString(url.Fragment[1..]).Replace('\\', '/'));
                if (entry == null)
                {
                    return null;
                }

                await using var entryStream = entry.Open();
                return await ReadAllAsync(entryStream);
            }

            await using var stream = await _httpClientService.DownloadFileStreamAsync(url.AbsoluteUri, false);
            return stream == null ? null : await ReadAllAsync(stream);
        }
        catch (IOException)
        {
            return null;
        }
    }

    private static async Task<byte[]> ReadAllAsync(Stream stream)
    {
        using var memory = new MemoryStream();
        await stream.CopyToAsync(memory);
        return memory.ToArray();
    }
}
