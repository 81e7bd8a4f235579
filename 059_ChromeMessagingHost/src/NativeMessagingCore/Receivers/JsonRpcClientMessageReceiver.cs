/*
 * Serves a pipe client through StreamJsonRpc. The client invokes ExecuteFunctionAsync with the
 * text of a JSON request. A ping is answered locally; any other request is relayed to the browser
 * over stdio, and the browser's reply is returned as compact JSON text.
 */
using System.Buffers;
using System.IO.Pipelines;

using ChromeMessagingHost.Extensions;
using ChromeMessagingHost.Properties;

using Microsoft.VisualStudio.Threading;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using StreamJsonRpc;

namespace ChromeMessagingHost.NativeMessagingCore.Receivers;

public class JsonRpcClientMessageReceiver : ClientMessageReceiver
{
    /// <summary>
    /// Makes this object the RPC target, so its public methods can be called, and waits until the
    /// connection completes.
    /// </summary>
    public override async Task ListenAsync( Stream clientStream )
    {
        using JsonRpc jsonRpc = JsonRpc.Attach( clientStream, this );
        await jsonRpc.Completion;
    }

    public async Task<string> ExecuteFunctionAsync( string functionJson, CancellationToken cancellationToken )
    {
        JObject data = JObject.Parse( functionJson );
        // A request whose function is ping gets a pong message at once, without contacting the
        // browser.
        if ( data[ "function" ]?.ToString() == "ping" ) return Utils.GetMessageFormat( "pong" ); // это вызовы servers.js pong приходит, если связь с браузером нативного хоста работает, у нас нет такой проверки

        await SendData( data );

        JObject? chromeMessage = ReadData();
        // A null reply means the browser side closed stdio. The disconnect message is returned
        // inside the try block, and the finally block then exits the process with code 0.
        if ( chromeMessage is null )
        {
            try
            {
                Logger.Debug( $"ChromeMessage is null" );
                return Utils.GetMessageFormat( Resources.Message_PortDisconnected );
            }
            finally
            {
                Logger.Debug( $"Host on exit" );
                Environment.Exit( 0 );
            }
        }
        Logger.Debug( $"ChromeMessage is written" );
        Logger.Trace( $"ChromeMessage is: {chromeMessage}" );
        return chromeMessage.ToString( Formatting.None, new JsonConverter[] { } );
    }
}
