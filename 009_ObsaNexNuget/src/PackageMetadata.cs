namespace ObsaNex.Nuget;

/// <summary> What the nuspec of a package says about it. </summary>
public class PackageMetadata
{
    public string Id { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Version { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string? Tags { get; set; }

    public string? Authors { get; set; }

    public string License { get; set; } = "Unknown";
}
