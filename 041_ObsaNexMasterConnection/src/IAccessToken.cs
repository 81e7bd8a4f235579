namespace ObsaNex.MasterConnection;

/// <summary>
/// A bearer token for Master that is fetched and refreshed on demand.
/// </summary>
public interface IAccessToken
{
    bool IsInitialized { get; }
    string Value { get; }
    DateTimeOffset ValidFrom { get; }
    DateTimeOffset ValidTo { get; }
    Task RefreshAsync(CancellationToken cancellationToken = default);
    void Deinitialize();
}
