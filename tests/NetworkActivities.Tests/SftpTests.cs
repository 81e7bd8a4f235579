using Activities.SFTP;
using Renci.SshNet;
using VALVINOR;
using VALVINOR.Core.Base;

namespace NetworkActivities.Tests;

/// <summary>
/// Debian's sshd on a loopback address (SFTPConnect always uses port 22), letting the current user
/// in by a key made for the test; password logins are offered but never succeed.
/// </summary>
public sealed class SftpTests : IDisposable
{
    private readonly Server _server;
    private readonly string _host = Server.FreeLoopbackHost(22);

    public SftpTests()
    {
        var dir = Server.NewDir("sftp");
        Server.Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {dir}/host_key");
        Server.Run("ssh-keygen", $"-q -t ed25519 -N \"\" -f {dir}/user_key");
        File.Copy($"{dir}/user_key.pub", $"{dir}/authorized_keys");
        File.WriteAllText($"{dir}/sshd_config", $"""
            ListenAddress {_host}:22
            HostKey {dir}/host_key
            PidFile {dir}/sshd.pid
            AuthorizedKeysFile {dir}/authorized_keys
            StrictModes no
            UsePAM no
            PasswordAuthentication yes
            KbdInteractiveAuthentication no
            PermitRootLogin prohibit-password
            AllowUsers {Environment.UserName}
            Subsystem sftp internal-sftp
            """);
        // sshd started as root needs its privilege separation folder, which the init system
        // normally makes.
        Directory.CreateDirectory("/run/sshd");
        _server = Server.Start(dir, "/usr/sbin/sshd", $"-D -e -f {dir}/sshd_config", _host, 22);
    }

    public void Dispose() => _server.Dispose();

    [Fact]
    public async Task UploadsListsDownloadsAndDeletesByKeyFile()
    {
        var local = Path.Combine(_server.Dir, "report.txt");
        File.WriteAllText(local, "quarterly numbers");
        var remote = Path.Combine(_server.Dir, "remote");
        var script = new ScriptBuilder()
            .WithScriptVariables("client", typeof(ISftpClient))
            .WithScriptVariables("names", typeof(List<string>))
            .WithStep<SFTPConnect>().WithOption(1)
                .WithPropertyValue(nameof(SFTPConnect.Host), _host)
                .WithPropertyValue(nameof(SFTPConnect.UserName), Environment.UserName)
                .WithPropertyValue(nameof(SFTPConnect.Password), "unused")
                .WithPropertyValue(nameof(SFTPConnect.KeyFilePath), $"{_server.Dir}/user_key")
                .WithPropertyExpression(nameof(SFTPConnect.Connection), "client")
            .WithStep<AddFolder>().WithPropertyExpression(nameof(AddFolder.Connection), "client")
                .WithPropertyValue(nameof(AddFolder.RemotePath), remote)
            .WithStep<UploadFile>().WithPropertyExpression(nameof(UploadFile.Connection), "client")
                .WithPropertyValue(nameof(UploadFile.RemotePath), remote + "/")
                .WithPropertyValue(nameof(UploadFile.FilePath), local)
            .WithStep<GetListOfFiles>().WithPropertyExpression(nameof(GetListOfFiles.Connection), "client")
                .WithPropertyValue(nameof(GetListOfFiles.RemoteDirectory), remote)
                .WithPropertyExpression(nameof(GetListOfFiles.FileNames), "names")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "string.Join(\",\", names.OrderBy(n => n))")
            .WithStep<DownloadFile>().WithPropertyExpression(nameof(DownloadFile.Connection), "client")
                .WithPropertyValue(nameof(DownloadFile.RemoteFilePath), remote + "/report.txt")
                .WithPropertyValue(nameof(DownloadFile.FolderPath), $"{_server.Dir}/down/")
            .WithStep<DeleteFolderOrPath>().WithPropertyExpression(nameof(DeleteFolderOrPath.Connection), "client")
                .WithPropertyValue(nameof(DeleteFolderOrPath.RemotePath), remote)
                .WithPropertyValue(nameof(DeleteFolderOrPath.ForceDelete), true)
            .WithStep<SFTPDisconnect>().WithPropertyExpression(nameof(SFTPDisconnect.Connection), "client")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "report.txt" }, run.Log);
        Assert.Equal("quarterly numbers", File.ReadAllText($"{_server.Dir}/down/report.txt"));
        Assert.False(Directory.Exists(remote));
    }

    [Fact]
    public async Task WrongPasswordIsRefused()
    {
        var script = new ScriptBuilder()
            .WithStep<SFTPConnect>().WithOption(0)
                .WithPropertyValue(nameof(SFTPConnect.Host), _host)
                .WithPropertyValue(nameof(SFTPConnect.UserName), Environment.UserName)
                .WithPropertyValue(nameof(SFTPConnect.Password), "wrong")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.StartsWith("Permission denied (password).", Assert.Single(run.Errors));
    }
}
