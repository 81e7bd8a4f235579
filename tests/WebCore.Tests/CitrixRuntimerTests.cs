using System.Net;
using System.Net.Sockets;
using VALVINOR.Core;
using VALVINOR.Remote;
using VALVINOR.Remote.Citrix;
using VALVINOR.Remote.Client;
using VALVINOR.Remote.Commands;
using VALVINOR.Remote.IO;
using Xunit;
using Serializer = CitrixSerializer.CitrixSerializer;

namespace WebCore.Tests;

public class UpperCaseActivity : Activity
{
    public string Text { get; set; }
    public string Result { get; set; }

    public override void Execute(int? optionID)
    {
        if (Text == null) throw new InvalidOperationException("No text to convert.");
        Result = Text.ToUpperInvariant();
    }
}

/// <summary>
/// The remote side over loopback TCP: answers the handshake with its version (or, below 1.3, with an
/// error as a host without the handshake does), pings once from 1.3 on, and executes the activity.
/// </summary>
internal sealed class LoopbackRemoteHost : IRemoteStreamFactory, IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    private readonly ObjectReader _reader = new(Serializer.SerializerLazy.Value);
    private readonly ObjectWriter _writer = new(Serializer.SerializerLazy.Value);
    private readonly Version _version;

    public LoopbackRemoteHost(Version version)
    {
        _version = version;
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public async Task<Stream> CreateStreamAsync(CancellationToken cancellationToken)
    {
        var client = new TcpClient();
        await client.ConnectAsync((IPEndPoint)_listener.LocalEndpoint, cancellationToken);
        return client.GetStream();
    }

    private async Task ServeAsync()
    {
        while (true)
        {
            using var connection = await _listener.AcceptTcpClientAsync();
            var stream = connection.GetStream();
            var request = await _reader.ReadObjectAsync(stream);
            RemoteMessage answer;
            switch (request)
            {
                case HandshakeRequest when _version >= new Version(1, 3):
                    answer = new HandshakeResponse { ServerVersion = _version };
                    break;
                case ExecuteActivityRequest execute:
                    if (_version >= new Version(1, 3))
                        await _writer.WriteObjectAsync(stream, new PingMessage(), typeof(PingMessage));
                    try
                    {
                        execute.Activity.Execute(execute.SelectedOption);
                        answer = new ExecuteActivityResponse { Activity = execute.Activity };
                    }
                    catch (Exception e)
                    {
                        answer = new RemoteErrorResponse { Message = e.Message };
                    }
                    break;
                default:
                    answer = new RemoteErrorResponse { Message = $"Unknown request {request?.GetType().Name}." };
                    break;
            }
            await _writer.WriteObjectAsync(stream, answer, answer.GetType());
        }
    }

    public void Dispose() => _listener.Stop();
}

public class CitrixRuntimerTests
{
    private static IRemoteRuntimer CreateRuntimer(IRemoteStreamFactory streams)
    {
        var reader = new ObjectReader(Serializer.SerializerLazy.Value);
        var writer = new ObjectWriter(Serializer.SerializerLazy.Value);
        var client = new HandshakeRemoteClient(new Dictionary<Version, IRemoteClient>
        {
            { new Version(1, 3, 0, 0), new PingingRemoteClient(new RepeatableRemoteStreamFactory(streams), reader: reader, writer: writer) },
            { new Version(0, 0), new RemoteClient(new RepeatableRemoteStreamFactory(streams), reader: reader, writer: writer) },
        });
        return new CitrixRemoteRuntimer(client, new RemoteMessageFactory(new RemoteMessageFactoryOptions { MessageVersion = new Version(3, 0) }));
    }

    [Fact]
    public async Task ActivityRunsRemotelyAfterHandshakeAndComesBackWithItsResult()
    {
        using var host = new LoopbackRemoteHost(new Version(1, 3, 0, 0));
        var runtimer = CreateRuntimer(host);

        var result = await runtimer.ExecuteActivityRemotelyAsync(new UpperCaseActivity { Text = "citrix" }, 0, CancellationToken.None);

        Assert.Equal("CITRIX", Assert.IsType<UpperCaseActivity>(result).Result);
    }

    [Fact]
    public async Task RemoteFailureOnHostWithoutHandshakeEndsInRemoteMessage()
    {
        using var host = new LoopbackRemoteHost(new Version(1, 0));
        var runtimer = CreateRuntimer(host);

        var error = await Assert.ThrowsAsync<RemoteExecutionException>(
            () => runtimer.ExecuteActivityRemotelyAsync(new UpperCaseActivity(), 0, CancellationToken.None));

        Assert.Equal("No text to convert.", error.Message);
    }
}
