using System.Threading;
using System.Threading.Tasks;
using CodeContractor.JsonServices;

namespace ObsaNex.Helpers.Pipes.Services;

/// <summary>
/// The robot-side client of the web messaging host.
/// </summary>
public interface IWebHostMessageService
{
    /// <summary>
    /// The spinner image as a base64 data URI.
    /// </summary>
    string DefaultSpinner { get; }

    Task ConnectToWebHostAsync();

    /// <summary>
    /// Sends the message and returns the reply text ("{}" when none came in time).
    /// </summary>
    Task<string> SendMessageAndWaitSourceAsync(object message, CancellationToken cancellationToken = default);

    Task<JsonObject> SendMessageAndWaitAsync(object message, CancellationToken cancellationToken = default);

    string GetInstanceId();

    /// <summary>
    /// Ends a pending wait with the empty answer.
    /// </summary>
    void ManualReset();

    /// <summary>
    /// Makes the next connect start over with a new instance id.
    /// </summary>
    void SetErrorConnection();
}

public enum WebHostConnectStatus
{
    None,
    Disconnected,
    Connecting,
    Connected,
    Error,
}
