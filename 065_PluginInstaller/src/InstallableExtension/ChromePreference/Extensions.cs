/*
 * Maps the extensions section of a Chrome preferences file.
 */
using System.Text.Json.Serialization;

namespace PluginInstaller.InstallableExtension.ChromePreference
{
    public class Extensions
    {
        [JsonPropertyName("external_uninstalls")]
        public object[] ExternalUninstalls { get; set; }
    }
}
