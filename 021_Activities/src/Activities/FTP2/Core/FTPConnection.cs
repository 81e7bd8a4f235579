/*
 * Wraps a FluentFTP client behind IFtpConnection, keeping host, user, connection name and
 * reconnect setting, and forwarding each file operation to the client with fixed overwrite and
 * sync policies. The first constructor builds an FtpClient from the credentials, and the password
 * is not kept as a property; the second takes a ready client. IsConnected is a flag set by
 * Connect, Disconnect or its public setter, while CheckIfConnected asks the client for its live
 * state.
 */
using FluentFTP;
using FluentFTP.Rules;

namespace Activities.FTP2.Core;

public class FTPConnection : IFtpConnection
{
    private readonly IFtpClient _client;

    public FTPConnection(string host, string username, string password, string connectionName, bool shouldReconnect)
    {
        _client = new FtpClient(host, username, password);
        Host = host;
        Username = username;
        ConnectionName = connectionName;
        ShouldReconnect = shouldReconnect;
    }

    public FTPConnection(IFtpClient client, string host, string username, string password, string connectionName, bool shouldReconnect)
    {
        _client = client;
        Host = host;
        Username = username;
        ConnectionName = connectionName;
        ShouldReconnect = shouldReconnect;
    }

    public string Host { get; }

    public string Username { get; }

    public string ConnectionName { get; }

    public bool IsConnected { get; set; }

    public bool ShouldReconnect { get; }

    public void Connect()
    {
        _client.Connect();
        // Copied from the client after the call, so a Connect that returns without a session
        // leaves the flag false.
        IsConnected = _client.IsConnected;
    }

    public void Disconnect()
    {
        _client.Disconnect();
        // Cleared without reading the client, so the flag is false after any Disconnect that does
        // not throw.
        IsConnected = false;
    }

    public bool CheckIfConnected()
    {
        return _client.IsConnected;
    }

    /// <summary>
    /// Existence is confirmed by the reported object type too, so true means the server lists a
    /// file there; this takes two server calls.
    /// </summary>
    public bool FileExists(string path)
    {
        if (_client.FileExists(path))
        {
            var info = _client.GetObjectInfo(path); 
            return info.Type.Equals(FtpObjectType.File);
        }
        return false;
    }

    /// <summary>
    /// Same two-step check, true only when the object is a directory.
    /// </summary>
    public bool DirectoryExists(string path)
    {
        if (_client.DirectoryExists(path))
        {
            var info = _client.GetObjectInfo(path);
            return info.Type.Equals(FtpObjectType.Directory);
        }
        return false;
    }

    public void CreateDirectory(string path)
    {
        _client.CreateDirectory(path);
    }

    public void DeleteFile(string path)
    {  
        _client.DeleteFile(path);
    }

    public void DeleteDirectory(string path)
    {
        _client.DeleteDirectory(path);
    }

    /// <summary>
    /// An existing local file is overwritten.
    /// </summary>
    public void DownloadFile(string localPath, string remotePath)
    {
        _client.DownloadFile(localPath, remotePath, FtpLocalExists.Overwrite);
    }

    public void DownloadDirectory(string localPath, string remotePath)
    {
        // Update mode adds and refreshes files without deleting local extras; files already
        // present locally are skipped.
        _client.DownloadDirectory(localPath, remotePath, FtpFolderSyncMode.Update, FtpLocalExists.Skip);
    }

    public void UploadFile(string localPath, string remotePath)
    {
        // An existing remote file is overwritten.
        _client.UploadFile(localPath, remotePath, FtpRemoteExists.Overwrite);
    }

    public void UploadDirectory(string localPath, string remotePath)
    {
        // Adds and refreshes remote files without deleting extras; existing remote files are
        // skipped.
        _client.UploadDirectory(localPath, remotePath, FtpFolderSyncMode.Update, FtpRemoteExists.Skip);
    }

    public void MoveFile(string path, string dest)
    {
        // An existing file at the destination is replaced.
        _client.MoveFile(path, dest, FtpRemoteExists.Overwrite);
    }

    public void MoveDirectory(string path, string dest)
    {
        _client.MoveDirectory(path, dest, FtpRemoteExists.Overwrite);
    }

    public FtpListItem[] GetListing(string path)
    {
        return _client.GetListing(path);
    }
}
