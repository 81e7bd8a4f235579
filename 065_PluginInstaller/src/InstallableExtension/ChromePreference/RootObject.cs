/*
 * Maps the top level of a Chrome preferences JSON document.
 */
using System.Text.Json.Serialization;

namespace PluginInstaller.InstallableExtension.ChromePreference
{
    public class RootObject
    {
        [JsonPropertyName("extensions")]
        public Extensions Extensions { get; set; }
    }
}
