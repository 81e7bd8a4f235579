using System.Text.Json.Serialization;

namespace Activities.Web.Core.CoreBrowsers;

/// <summary>
/// What a launched browser hands its extension (base64 JSON after '#' on the spinner URI): the
/// launch arguments and the robot instance id, as ChromeCoreBrowser writes them.
/// </summary>
internal sealed record LaunchInfo(
    [property: JsonPropertyName("arguments")] string Arguments,
    [property: JsonPropertyName("id")] string Id);
