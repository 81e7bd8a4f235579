namespace ChromeMessagingHost.NativeMessagingCore.Receivers
{
    /// <summary>
    /// Receives input from the client (browser extension)
    /// </summary>
    public interface IClientMessageReceiver
    {
        /// <summary>
        /// Starts receiving messages from the client (browser extension)
        /// </summary>
        /// <param name="clientStream">The client stream.</param>
        Task ListenAsync(Stream clientStream);
    }

}
