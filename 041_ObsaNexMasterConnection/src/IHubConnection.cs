namespace ObsaNex.MasterConnection;

/// <summary>
/// The core calls of a hub connection; the typed helpers in Extensions.HubConnectionExtensions build on them.
/// </summary>
public interface IHubConnection
{
    Task<object?> InvokeCoreAsync(string methodName, Type returnType, object?[] args, CancellationToken cancellationToken = default);

    Task SendCoreAsync(string methodName, object?[] args, CancellationToken cancellationToken = default);

    IDisposable On(string methodName, Type[] parameterTypes, Func<object?[], object, Task> handler, object state);
}
