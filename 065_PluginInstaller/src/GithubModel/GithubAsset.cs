/*
 * Maps one downloadable file of a GitHub release to its name and download URL.
 */
using Newtonsoft.Json;
namespace PluginInstaller.GithubModel;

internal sealed class GithubAsset
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("browser_download_url")]
    public string BrowserDownloadUrl { get; set; }
}
