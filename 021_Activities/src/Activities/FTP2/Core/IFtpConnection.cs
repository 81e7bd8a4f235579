using FluentFTP;

namespace Activities.FTP2.Core
{
    /// <summary>
    /// Interface of the class to handle FTP connections. Does not have IDisposable interface because it must be in the
    /// context like other connection types.
    /// </summary>
    public interface IFtpConnection
    {
        #region Properties

        /// <summary>
        /// Host of the server.
        /// </summary>
        string Host { get; }

        /// <summary>
        /// Username with which we are connected to the host.
        /// </summary>
        string Username { get; }

        /// <summary>
        /// Name of the connection, used by the user to differentiate and identify different connections.
        /// </summary>
        string ConnectionName { get; }

        /// <summary>
        /// Boolean indicating if we are connected to the remote machine.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Boolean indicating if the connection should automatically reconnect if it detects an unexpected disconnect.
        /// </summary>
        bool ShouldReconnect { get; }
        #endregion



        /// <summary>
        /// Checks if the connection is still alive. If it isn't alive, it either reconnects or throws an exception.
        /// </summary>
        /// <returns>True if the connection was alive</returns>
        bool CheckIfConnected();

        /// <summary>
        /// Connects the client to the remote machine
        /// </summary>
        void Connect();

        /// <summary>
        /// Disconnects the host from the remote machine
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Checks if a remote file exists in the provided path
        /// </summary>
        /// <param name="path">Path where the file should be located</param>
        /// <returns>True if the file is located in the provided path</returns>
        bool FileExists(string path);

        /// <summary>
        /// Checks if a remote folder exists in the provided path
        /// </summary>
        /// <param name="path">Path where the folder should be located</param>
        /// <returns>True if the folder is located in the provided path</returns>
        bool DirectoryExists(string path);

        /// <summary>
        /// Creates a directory in the provided path
        /// </summary>
        /// <param name="path">Path where the directory will be created</param>
        void CreateDirectory(string path);

        /// <summary>
        /// Deletes a file in the FTP server
        /// </summary>
        /// <param name="path">File given by the user</param>
        void DeleteFile(string path);

        /// <summary>
        /// Deletes an empty directory in the FTP server
        /// </summary>
        /// <param name="path">Directory given by the user</param>
        void DeleteDirectory(string path);

        /// <summary>
        /// Downloads a file from the FTP server
        /// </summary>
        /// <param name="localPath">Host path where the file will be downloaded</param>
        /// <param name="remotePath">FTP server path where the file is located</param>
        void DownloadFile(string localPath, string remotePath);

        /// <summary>
        /// Downloads a directory from the FTP server
        /// </summary>
        /// <param name="localPath">Host path where the directory will be downloaded</param>
        /// <param name="remotePath">FTP server path where the directory is located</param>
        void DownloadDirectory(string localPath, string remotePath);

        /// <summary>
        /// Uploads a file to the FTP server
        /// </summary>
        /// <param name="localPath">Host path where the file is located</param>
        /// <param name="remotePath">FTP server path where the file will be uploaded</param>
        void UploadFile(string localPath, string remotePath);

        /// <summary>
        /// Uploads a directory to the FTP server
        /// </summary>
        /// <param name="localPath">Host path where the directory is located</param>
        /// <param name="remotePath">FTP server path where the directory will be uploaded</param>
        void UploadDirectory(string localPath, string remotePath);

        /// <summary>
        /// Moves a file in the same server from a path to another
        /// </summary>
        /// <param name="path">Path of the file</param>
        /// <param name="dest">Path where the file will be moved to</param>
        void MoveFile(string path, string dest);

        /// <summary>
        /// Moves a directory in the same server from a path to another
        /// </summary>
        /// <param name="path">Path of the directory</param>
        /// <param name="dest">Path where the directory will be moved to</param>
        void MoveDirectory(string path, string dest);

        /// <summary>
        /// Retrieves a list of all the items in a given directory
        /// </summary>
        /// <param name="path">Path of the directory</param>
        /// <returns>List of the items in that directory</returns>
        FtpListItem[] GetListing(string path);
    }
}
