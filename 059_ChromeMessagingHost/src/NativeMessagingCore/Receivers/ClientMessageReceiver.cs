/*
 * Base class for receivers that pass client requests to the browser over standard input and
 * output. Each message in either direction is a 4-byte length prefix followed by UTF-8 JSON.
 * Subclasses implement ListenAsync for their client stream. For each request they call SendData,
 * then ReadData, and send the browser's reply back to their client.
 */
using System.Buffers;
using System.Runtime.InteropServices;
using System.Text;

using ChromeMessagingHost.Extensions;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using NLog;

namespace ChromeMessagingHost.NativeMessagingCore.Receivers;

public abstract class ClientMessageReceiver : IClientMessageReceiver
{
    #region Private Static Methods
    /// <summary>
    /// Reads repeatedly, because one Read may return fewer bytes than requested. At end of stream
    /// it stops early and leaves the unread tail of the buffer unchanged.
    /// </summary>
    internal static void ReadAll( Stream stream, Span<byte> buffer )
    {
        int totalBytesRead = 0;

        while ( totalBytesRead < buffer.Length )
        {
            int bytesRead = stream.Read( buffer.Slice( totalBytesRead, buffer.Length - totalBytesRead ) );
            if ( bytesRead == 0 )
            {
                break;
            }
            totalBytesRead += bytesRead;
        }
    }

    protected JObject? ReadData()
    {
        Logger.Debug( $"Waiting for Data" );

        // note: we can't assume data will be sent in a single block
        // so just keep reading until we get expected number of bytes

        Stream stdin = Console.OpenStandardInput();
        Span<byte> lengthBytes = stackalloc byte[ 4 ];
        ReadAll( stdin, lengthBytes );
        // BitConverter reads the prefix in the machine's byte order. A length of 0 gives an empty
        // string, which Json.NET deserializes to null; the subclasses treat null as the browser
        // having disconnected.
        int length = BitConverter.ToInt32( lengthBytes );
        Logger.Debug( $"Incoming {length} B of data." );

        ArrayPool<byte> pool = ArrayPool<byte>.Shared;
        // The rented array may be longer than length, so only the first length bytes are sliced,
        // filled and decoded.
        byte[] rentedBuffer = pool.Rent( length );

        try
        {
            Span<byte> buffer = rentedBuffer.AsSpan( 0, length );
            ReadAll( stdin, buffer );
            string content = _encoding.GetString(buffer);
            return JsonConvert.DeserializeObject<JObject>( content );

        }
        finally
        {
            // clearArray is false, so the message bytes remain in the array that goes back to the
            // shared pool.
            pool.Return(rentedBuffer, clearArray: false);
        }    }

    /// <summary>
    /// Writes the length prefix one byte at a time, least significant byte first, then the payload,
    /// and then flushes. For example, a 300-byte payload gives the prefix 2C 01 00 00.
    /// </summary>
    protected async Task SendData( JObject data )
    {
        byte[] responseBytes = _encoding.GetBytes( data.ToString( Formatting.None) );
        Stream stdout = Console.OpenStandardOutput();
        stdout.WriteByte( ( byte ) ( responseBytes.Length & 0xFF ) );
        stdout.WriteByte( ( byte ) ( ( responseBytes.Length >> 8 ) & 0xFF ) );
        stdout.WriteByte( ( byte ) ( ( responseBytes.Length >> 16 ) & 0xFF ) );
        stdout.WriteByte( ( byte ) ( ( responseBytes.Length >> 24 ) & 0xFF ) );

        await stdout.WriteAsync( responseBytes );
        await stdout.FlushAsync();
    }
    #endregion Protected Methods

    /// <summary>
    /// The logger is created on first use of the Logger property.
    /// </summary>
    private readonly Lazy<ILogger> _loggerLazy;

    #region Protected Constructors
    protected ClientMessageReceiver()
    {
        _loggerLazy = new Lazy<ILogger>( LogManager.GetCurrentClassLogger );
        _encoding = Encoding.UTF8;
    }
    #endregion Protected Constructors

    /// <summary>
    /// UTF-8 is used to encode outgoing messages and decode incoming ones.
    /// </summary>
    private readonly Encoding _encoding = Encoding.UTF8;

    #region Protected Properties
    protected ILogger Logger => _loggerLazy.Value;
    #endregion Protected Properties

    #region Public Methods
    public abstract Task ListenAsync( Stream clientStream );
    #endregion Public Methods
}
