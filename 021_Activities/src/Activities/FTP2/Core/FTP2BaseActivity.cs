/*
 * Shared base for FTP activities. It holds the required connection and gives subclasses path
 * normalisation, name checks and existence guards, each failing with InvalidOperationException and
 * a localized message. The path helpers compose: PreparePath yields '/'-separated paths without a
 * trailing slash, and GetElementName, CombinePath and RenameElement work on that form. The Check*
 * guards query the server through Connection or the local disk through FileSystem. The file system
 * is injected, or resolved from the Splat locator when the field is null.
 */
using Activities.FTP2.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Core;
using VALVINOR.Enums;
using System.IO.Abstractions;
using System.Runtime.Serialization;
using VALVINOR.Extensions;
using Splat;
using System.Diagnostics.CodeAnalysis;
using VALVINOR;

namespace Activities.FTP2.Core;

[LocalizablePath(nameof(Resources.Path), typeof(Resources))]
[PlatformCompatibility(PlatformCompatibilityTypes.Desktop, PlatformCompatibilityTypes.Server)]
public abstract class FTP2BaseActivity : Activity
{
    /// <summary>
    /// Characters rejected in names; '/' and '\' are caught earlier with their own message, so this
    /// list reports the remaining ones.
    /// </summary>
    private static readonly char[] _invalidChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

    /// <summary>
    /// Kept out of serialized data; when it is null the FileSystem getter fills it on first use.
    /// </summary>
    [IgnoreDataMember]
    private IFileSystem? _fileSystem;

    protected FTP2BaseActivity(IFileSystem fileSystem)
    {
        _fileSystem = fileSystem;
    }

    /// <summary>
    /// Resolved at most once and then cached in the field.
    /// </summary>
    protected IFileSystem FileSystem => _fileSystem ??= Locator.Current.GetRequiredService<IFileSystem>();

    [LocalizableScreenName(nameof(Resources.Connection_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.Connection_Description), typeof(Resources))]
    [IsRequired(true)]
    public IFtpConnection? Connection { get; set; }

    [MemberNotNull(nameof(Connection))]
    protected void CheckConnection()
    {
        PropertyException.ThrowIfNull(Connection, nameof(Connection));
        // This is the flag kept by the connection object (for FTPConnection set by Connect and
        // cleared by Disconnect), so a closed connection is rejected even if reconnect is enabled.
        if (!Connection.IsConnected)
        {
            throw new InvalidOperationException(Resources.FTP_Exception_ClientNotConnected);
        }

        // Only with reconnect enabled is the live client state queried; a dropped session is
        // reopened here instead of failing the next operation.
        if (Connection.ShouldReconnect && !Connection.CheckIfConnected())
        {
            Connection.Connect();
        }
    }

    /// <summary>
    /// Example: @"dir\\sub\" becomes "dir/sub/", loses its trailing slash to give "dir/sub", and as
    /// a server path becomes "/dir/sub"; a local @"C:\data\" becomes "C:/data" with no leading
    /// slash added.
    /// </summary>
    protected static string PreparePath(string path, bool isServerPath)
    {
        // Pairs are replaced first so each double backslash becomes one slash, not two.
        if (path.Contains(@"\\") || path.Contains(@"\"))
        {
            path = path.Replace(@"\\", "/").Replace(@"\", "/");
        }

        if (string.IsNullOrEmpty(path))
        {
            throw new InvalidOperationException(Resources.FTP_Exception_EmptyPath);
        }

        // The server root is returned as is; a local "/" falls through and is cut to an empty
        // string.
        if (path.Equals("/") && isServerPath)
        {
            return path;
        }

        // Only one trailing slash is removed: "a//" becomes "a/".
        if (path.EndsWith(System.IO.Path.AltDirectorySeparatorChar))
        {
            var lastDivider = path.Length - 1;
            path = path.Remove(lastDivider);
        }
        
        if (isServerPath && !path.StartsWith(System.IO.Path.AltDirectorySeparatorChar))
        {
           path = path.Insert(0, System.IO.Path.AltDirectorySeparatorChar.ToString());
        }

        return path;
    }

    /// <summary>
    /// Returns the text after the last '/': "/dir/file.txt" gives "file.txt", and a path with no
    /// slash is returned whole because LastIndexOf gives -1. A trailing slash or a backslash
    /// throws.
    /// </summary>
    protected static string GetElementName(string path)
    {
        if (path.EndsWith(System.IO.Path.AltDirectorySeparatorChar) || path.Contains('\\'))
        {
            throw new InvalidOperationException();
        }

        var lastDividerIndex = path.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
        return path.Substring(lastDividerIndex + 1);
    }

    /// <summary>
    /// Checks run in this order, so ".a/b" reports the leading dot rather than the slash.
    /// </summary>
    protected static void CheckElementName(string name)
    {
        if (name.StartsWith('.'))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_NameStartsWithDot, name));
        }

        if (name.EndsWith('.'))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_NameEndsWithDot, name));
        }

        if (name.Contains(System.IO.Path.AltDirectorySeparatorChar) || name.Contains('\\'))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_PathSymbolsInName, name));
        }

        // The first offending character goes into the message with the name: "a:b?" reports ':'.
        var index = name.IndexOfAny(_invalidChars);
        if (index != -1)
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_InvalidChars, name, name[index]));
        }
    }

    /// <summary>
    /// ("/", "x") gives "/x" rather than "//x"; ("/dir", "x") gives "/dir/x". Any other parent
    /// ending in '/' would produce a double slash.
    /// </summary>
    protected static string CombinePath(string parentPath, string name)
    {
        if (parentPath == "/")
        {
            return System.IO.Path.AltDirectorySeparatorChar + name;
        }

        return parentPath + System.IO.Path.AltDirectorySeparatorChar + name;
    }

    /// <summary>
    /// Replaces the last segment: ("/dir/old.txt", "new.txt") gives start 5 and "/dir/new.txt";
    /// with no slash start is 0 and the whole string is replaced.
    /// </summary>
    protected static string RenameElement(string path, string newName)
    {
        if (path.EndsWith(System.IO.Path.AltDirectorySeparatorChar) || path.Contains('\\'))
        {
            throw new InvalidOperationException();
        }

        var start = path.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar) + 1;
        return path.Remove(start).Insert(start, newName);
    }

    protected void CheckServerDirectory(string path)
    {
        PropertyException.ThrowIfNull(Connection, nameof(Connection));
        // The root is treated as present without asking the server.
        if (path == "/")
        {
            return;
        }

        if (!Connection.DirectoryExists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_DirectoryNotFound, path));
        }
    }

    protected void CheckServerFile(string path)
    {
        PropertyException.ThrowIfNull(Connection, nameof(Connection));
        if (!Connection.FileExists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_FileNotFound, path));
        }
    }

    protected void CheckLocalDirectory(string path)
    {
        if (!FileSystem.Directory.Exists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_DirectoryNotFound, path));
        }
    }

    protected void CheckLocalFile(string path)
    {
        if (!FileSystem.File.Exists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_FileNotFound, path));
        }
    }

    /// <summary>
    /// Guards a target path: fails if a file or a directory already occupies it, checking files
    /// first.
    /// </summary>
    protected void CheckNoServerElement(string path)
    {
        PropertyException.ThrowIfNull(Connection, nameof(Connection));
        if (Connection.FileExists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_FileAlreadyExists, path));
        }

        if (Connection.DirectoryExists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_DirectoryAlreadyExists, path));
        }
    }

    /// <summary>
    /// Same guard on the local disk, through the file system abstraction.
    /// </summary>
    protected void CheckNoLocalElement(string path)
    {
        if (FileSystem.File.Exists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_FileAlreadyExists, path));
        }

        if (FileSystem.Directory.Exists(path))
        {
            throw new InvalidOperationException(string.Format(Resources.FTP_Exception_DirectoryAlreadyExists, path));
        }
    }
}
