/*
 * Maps the Chrome for Testing version list: each version carries its version string, revision and
 * chromedriver download URLs per platform. ChromeMilestone derives the leading version number, for
 * example "114.0.5735.90" gives "114".
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace PluginInstaller.GithubModel;



internal sealed class GithubChromeChromedriver
{
    [JsonProperty("platform")]
    public string Platform { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }
}

internal sealed class GithubChromeDownloads
{
    [JsonProperty("chromedriver")]
    public List<GithubChromeChromedriver> Chromedriver { get; set; } = new List<GithubChromeChromedriver>();
}

internal sealed class GithubChromeVersion
{
    [JsonProperty("version")]
    public string ChromeVersion { get; set; }

    [JsonProperty("revision")]
    public string Revision { get; set; }

    [JsonProperty("downloads")]
    public GithubChromeDownloads Downloads { get; set; }

    /// <summary>
    /// Takes the text before the first dot; with no dot the whole string is returned, and a null
    /// version throws.
    /// </summary>
    public string ChromeMilestone => ChromeVersion.Split('.')[0];
}

internal sealed class GithubChromeRoot
{
    [JsonProperty("versions")]
    public List<GithubChromeVersion> Versions { get; set; }
}
