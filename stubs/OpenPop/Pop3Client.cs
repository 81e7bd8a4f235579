// Stands in for OpenPop.NET's OpenPop.Pop3.Pop3Client: the members 022_Activities calls, handed on to MailKit's Pop3Client.
using System.Net.Security;
using MailKit.Security;
using OpenPop.Mime;

namespace OpenPop.Pop3
{
    public class Pop3Client : IDisposable
    {
        private readonly MailKit.Net.Pop3.Pop3Client _client = new();

        /// <summary>
        /// Plain connection, or SSL from the start when useSsl (no STARTTLS, as in OpenPop).
        /// MailKit has one timeout for both directions: the receive timeout is used.
        /// </summary>
        public void Connect(string hostname, int port, bool useSsl, int receiveTimeout, int sendTimeout, RemoteCertificateValidationCallback certificateValidator)
        {
            _client.Timeout = receiveTimeout;
            if (certificateValidator != null)
            {
                _client.ServerCertificateValidationCallback = certificateValidator;
            }

            _client.Connect(hostname, port, useSsl ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.None);
        }

        /// <summary>
        /// Auto lets the server's capabilities choose (APOP or SASL when offered, else USER/PASS).
        /// </summary>
        public void Authenticate(string username, string password, AuthenticationMethod authenticationMethod)
        {
            _client.Authenticate(username, password);
        }

        public int GetMessageCount() => _client.Count;

        /// <summary>POP3 numbers messages from 1.</summary>
        public Message GetMessage(int messageNumber) => new Message(_client.GetMessage(messageNumber - 1));

        /// <summary>Marks the message; the server removes it when the session ends with QUIT.</summary>
        public void DeleteMessage(int messageNumber) => _client.DeleteMessage(messageNumber - 1);

        /// <summary>Ends the session with QUIT, so marked deletions take effect.</summary>
        public void Dispose()
        {
            if (_client.IsConnected)
            {
                _client.Disconnect(true);
            }

            _client.Dispose();
        }
    }

    public enum AuthenticationMethod
    {
        Auto,
    }
}
