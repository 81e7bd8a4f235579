/*
 * Declares a server contract that raises events for incoming messages and disconnects, sends text
 * to one socket by id, and starts asynchronously but stops synchronously.
 */
using System;
using System.Threading.Tasks;

namespace WebMessagingHost;

public interface IWebSocketServer
{
    event EventHandler<ConnectionMessage> OnInstanceMessageReceived;
    event EventHandler<ConnectionMessage> OnMessageReceived;
    event EventHandler<string> OnDisconnect;
    Task SendDataToExtensionAsync(string socketId, string sourceMessage);
    Task StartServerAsync();
    void StopServer();
}
