using Newtonsoft.Json;

namespace ChromeMessagingHost.NativeMessagingCore;

/// <summary>
/// The native-messaging host manifest. Chromium browsers read "allowed_origins", Firefox reads
/// "allowed_extensions"; each serializer drops the one its browser does not know.
/// </summary>
internal sealed class Manifest
{
    public Manifest( string name, string description, string path, string[] allowed )
    {
        Name = name;
        Description = description;
        Path = path;
        AllowedOrigins = allowed;
        AllowedExtensions = allowed;
    }

    [JsonProperty( "name" )]
    public string Name { get; }

    [JsonProperty( "description" )]
    public string Description { get; }

    [JsonProperty( "path" )]
    public string Path { get; }

    [JsonProperty( "type" )]
    public string Type => "stdio";

    [JsonProperty( "allowed_origins" )]
    public string[] AllowedOrigins { get; }

    [JsonProperty( "allowed_extensions" )]
    public string[] AllowedExtensions { get; }
}
