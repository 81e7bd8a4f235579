using Microsoft.AspNetCore.SignalR.Client;

namespace ObsaNex.MasterConnection;

/// <summary>
/// Owns a hub connection to a Master instance; subclasses add the hub's calls and decide how it is
/// disposed.
/// </summary>
public abstract class HubConnectionWrapper : IAsyncDisposable
{
    protected HubConnectionWrapper(HubConnection connection, Uri serverUri)
    {
        Connection = connection ?? throw new ArgumentNullException(nameof(connection));
        ServerUri = serverUri;
    }

    public HubConnection Connection { get; }

    public Uri ServerUri { get; }

    public Task StartAsync(CancellationToken cancellationToken = default) => Connection.StartAsync(cancellationToken);

    public Task StopAsync(CancellationToken cancellationToken = default) => Connection.StopAsync(cancellationToken);

    public async ValueTask DisposeAsync()
    {
        await DisposeAsync(true).ConfigureAwait(false);
        GC.SuppressFinalize(this);
    }

    protected abstract ValueTask DisposeAsync(bool disposing);
}
