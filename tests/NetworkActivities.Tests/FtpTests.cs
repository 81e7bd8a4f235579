using Activities.FTP2;
using Activities.FTP2.Core;
using VALVINOR;
using VALVINOR.Core.Base;

namespace NetworkActivities.Tests;

/// <summary>
/// Debian's pyftpdlib on a loopback address (FTPConnection always uses port 21) with one user
/// whose root is a temp folder.
/// </summary>
public sealed class FtpTests : IDisposable
{
    private readonly Server _server;
    private readonly string _host = Server.FreeLoopbackHost(21);

    public FtpTests()
    {
        var dir = Server.NewDir("ftp");
        Directory.CreateDirectory($"{dir}/root");
        _server = Server.Start(dir, "/usr/bin/python3", $"-m pyftpdlib -i {_host} -p 21 -w -d {dir}/root -u robot -P secret", _host, 21);
    }

    public void Dispose() => _server.Dispose();

    private ScriptBuilder Connect() => new ScriptBuilder()
        .WithScriptVariables("ftp", typeof(IFtpConnection))
        .WithStep<CreateConnection>()
            .WithPropertyValue(nameof(CreateConnection.Host), _host)
            .WithPropertyValue(nameof(CreateConnection.UserName), "robot")
            .WithPropertyValue(nameof(CreateConnection.Password), "secret")
            .WithPropertyValue(nameof(CreateConnection.ConnectionName), "reports")
            .WithPropertyExpression(nameof(CreateConnection.Connection), "ftp");

    [Fact]
    public async Task UploadsListsDownloadsAndRenames()
    {
        var local = Path.Combine(_server.Dir, "report.txt");
        File.WriteAllText(local, "quarterly numbers");
        Directory.CreateDirectory($"{_server.Dir}/down");
        var script = Connect()
            .WithScriptVariables("names", typeof(List<string>))
            .WithScriptVariables("exists", typeof(bool))
            .WithStep<CreateDirectory>().WithPropertyExpression(nameof(CreateDirectory.Connection), "ftp")
                .WithPropertyValue(nameof(CreateDirectory.ServerParentDirectoryPath), "/")
                .WithPropertyValue(nameof(CreateDirectory.DirectoryName), "in")
            .WithStep<UploadFile>().WithPropertyExpression(nameof(UploadFile.Connection), "ftp")
                .WithPropertyValue(nameof(UploadFile.ServerParentDirectoryPath), "in")
                .WithPropertyValue(nameof(UploadFile.LocalFilePath), local)
            .WithStep<GetElementsList>().WithPropertyExpression(nameof(GetElementsList.Connection), "ftp")
                .WithPropertyValue(nameof(GetElementsList.ServerDirectoryPath), "/in")
                .WithPropertyExpression(nameof(GetElementsList.ItemsList), "names")
            .WithStep<DownloadFile>().WithPropertyExpression(nameof(DownloadFile.Connection), "ftp")
                .WithPropertyValue(nameof(DownloadFile.ServerFilePath), "/in/report.txt")
                .WithPropertyValue(nameof(DownloadFile.LocalParentDirectoryPath), $"{_server.Dir}/down")
            .WithStep<RenameFile>().WithPropertyExpression(nameof(RenameFile.Connection), "ftp")
                .WithPropertyValue(nameof(RenameFile.ServerFilePath), "/in/report.txt")
                .WithPropertyValue(nameof(RenameFile.NewFileName), "final")
            .WithStep<PathExists>().WithOption(0).WithPropertyExpression(nameof(PathExists.Connection), "ftp")
                .WithPropertyValue(nameof(PathExists.ServerFilePath), "/in/final.txt")
                .WithPropertyExpression(nameof(PathExists.PathExistence), "exists")
            .WithStep<CloseConnection>().WithPropertyExpression(nameof(CloseConnection.Connection), "ftp")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "string.Join(\",\", names) + \" \" + exists + \" \" + ftp.IsConnected")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal(new[] { "report.txt True False" }, run.Log);
        Assert.Equal("quarterly numbers", File.ReadAllText($"{_server.Dir}/down/report.txt"));
        Assert.True(File.Exists($"{_server.Dir}/root/in/final.txt"));
    }

    [Fact]
    public async Task DeletingAMissingFileFails()
    {
        var script = Connect()
            .WithStep<DeleteFile>().WithPropertyExpression(nameof(DeleteFile.Connection), "ftp")
                .WithPropertyValue(nameof(DeleteFile.ServerFilePath), "/nothing.txt")
            .Build();

        var run = await RobotRun.RunAsync(script);

        // The designer keeps no text for this message, so its key is the text.
        Assert.StartsWith("FTP_Exception_FileNotFound: ", Assert.Single(run.Errors));
    }
}
