/*
 * Serves a pipe client using line-delimited JSON: each request line gets exactly one reply line. A
 * ping is answered locally. Any other request is relayed to the browser over stdio, and the
 * browser's reply is written back as compact JSON. A null or blank line ends the session and
 * returns control to Host.
 */
using ChromeMessagingHost.Extensions;
using ChromeMessagingHost.Properties;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ChromeMessagingHost.NativeMessagingCore.Receivers;

internal sealed class StringClientMessageReceiver : ClientMessageReceiver
{
    #region Public Methods
    public override async Task ListenAsync( Stream clientStream )
    {
        // leaveOpen on both the reader and the writer leaves the pipe open, so Host can dispose
        // it.
        using ( StreamReader sr = new( clientStream, leaveOpen: true ) )
        {
            await using ( StreamWriter sw = new( clientStream, leaveOpen: true ) )
            {
                // AutoFlush makes each reply line reach the client as soon as it is written.
                sw.AutoFlush = true;
                while ( true )
                {
                    string requestJson = await sr.ReadLineAsync();
                    // A closed stream gives null, and that or a blank line ends this client's
                    // session; Host then opens the next pipe.
                    if ( string.IsNullOrWhiteSpace( requestJson ) )
                    {
                        Logger.Debug( $"Empty line from client" );
                        break;
                    }
                    try
                    {
                        JObject data = JObject.Parse( requestJson );
                        string? function = data[ "function" ]?.ToString();
                        Logger.Debug( $"Function call: " + function );
                        if ( function is "ping" )
                        {
                            await sw.WriteLineAsync( Utils.GetMessageFormat( "pong" ) );
                            continue;
                        }
                        // The whole request object is forwarded unchanged, including its function
                        // field.
                        await SendData( data );

                        JObject? chromeMessage = ReadData();
                        // A null reply means the browser closed stdio. The client is told that the
                        // port disconnected, and then Environment.Exit ends the process, so the
                        // continue after it is never reached.
                        if ( chromeMessage is null )
                        {
                            Logger.Debug( $"ChromeMessage is null" );
                            await sw.WriteLineAsync( Utils.GetMessageFormat( Resources.Message_PortDisconnected ) );
                            Logger.Debug( $"Host on exit" );
                            Environment.Exit( 0 );
                            continue;
                        }
                        await sw.WriteLineAsync( chromeMessage.ToString( Formatting.None, new JsonConverter[] { } ) );
                        Logger.Debug( $"ChromeMessage is writed" );
                        Logger.Trace( $"ChromeMessage is: {chromeMessage}" );
                    }
                    catch ( Exception exc )
                    {
                        await sw.WriteLineAsync( Utils.GetMessageFormat( Resources.Message_MessageParsingError ) );
                        Logger.Error( exc );
                    }
                }
            }
        }
    }
    #endregion Public Methods
}
