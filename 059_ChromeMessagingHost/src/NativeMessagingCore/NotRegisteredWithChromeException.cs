/*
 * Custom exception type that provides the standard constructors, including the protected one that
 * rebuilds an instance from serialization data.
 */
namespace ChromeMessagingHost.NativeMessagingCore;

[Serializable]
public class NotRegisteredWithChromeException : Exception
{
    public NotRegisteredWithChromeException()
    { }

    public NotRegisteredWithChromeException( string message ) : base( message )
    { }

    public NotRegisteredWithChromeException( string message, Exception inner ) : base( message, inner )
    { }

    /// <summary>
    /// Called by the serialization runtime to restore the message and the inner exception.
    /// </summary>
    protected NotRegisteredWithChromeException( System.Runtime.Serialization.SerializationInfo info,
                                                System.Runtime.Serialization.StreamingContext context ) : base( info, context )
    { }
}
