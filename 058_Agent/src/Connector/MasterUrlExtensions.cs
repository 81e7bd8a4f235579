namespace Connector.Communication.MasterApi.Extensions;

public static class MasterUrlExtensions
{
    /// <summary>An absolute http or https address.</summary>
    public static bool IsValidMasterUrl(this string url)
        => Uri.TryCreate(url, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
}
