using System.Collections.Immutable;
using EVVIVIO.Recorder.Actions;
using EVVIVIO.Recorder.Rpc.Messages;
using Newtonsoft.Json;

namespace EVVIVIO.Recorder.Rpc
{
    /// <summary>
    /// What Studio serves to the recorder over JSON-RPC.
    /// </summary>
    public interface IRecorderRpcServer : IDisposable
    {
        Task SendRecorderActionsAsync(RecorderActionsMessage message, CancellationToken cancellationToken = default);
    }
}

namespace EVVIVIO.Recorder.Rpc.Messages
{
    /// <summary>
    /// The recorded actions in the order shown; each carries its concrete type so Studio gets clicks and typing apart.
    /// </summary>
    public sealed record RecorderActionsMessage
    {
        [JsonProperty(ItemTypeNameHandling = TypeNameHandling.Auto)]
        public ImmutableArray<RecorderAction> Actions { get; init; } = ImmutableArray<RecorderAction>.Empty;
    }
}
