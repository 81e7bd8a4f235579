/*
 * Maps one GitHub release to its name and its list of assets.
 */
using Newtonsoft.Json;
namespace PluginInstaller.GithubModel;

internal sealed class GithubRelease
{
    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("assets")]
    public GithubAsset[] Assets { get; set; }
}
