using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace DatabaseActivities.Tests;

/// <summary>
/// A database server started on 127.0.0.1 in its own temp folder for one test class; stopped and
/// its folder removed on dispose. As root, the server runs as the given system user.
/// </summary>
public abstract class Server : IDisposable
{
    private Process _process;
    private readonly StringBuilder _output = new();

    protected Server(string prefix, string user)
    {
        Dir = Directory.CreateTempSubdirectory(prefix).FullName;
        User = Environment.UserName == "root" ? user : null;
        if (User != null)
        {
            Process.Start("chown", $"{User} {Dir}")!.WaitForExit();
        }

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
    }

    public string Dir { get; }

    public int Port { get; }

    /// <summary>The signal that stops the server at once, without waiting for its clients.</summary>
    protected abstract string StopSignal { get; }

    /// <summary>The system user the server runs as (when started as root), or null.</summary>
    protected string User { get; }

    /// <summary>Runs a program (as <see cref="User"/> when set) to its end; throws with its errors if it fails.</summary>
    protected void Run(string fileName, string arguments)
    {
        using var process = Process.Start(StartInfo(fileName, arguments))!;
        var output = process.StandardOutput.ReadToEndAsync();
        var error = process.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
        {
            throw new InvalidOperationException($"{fileName} {arguments}: {output.Result}{error}");
        }
    }

    /// <summary>Starts the server and waits (30 s at most) until it takes connections.</summary>
    protected void Start(string fileName, string arguments)
    {
        _process = new Process { StartInfo = StartInfo(fileName, arguments) };
        _process.OutputDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.ErrorDataReceived += (_, e) => { lock (_output) _output.AppendLine(e.Data); };
        _process.Start();
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (!CanConnect())
        {
            if (_process.HasExited || DateTime.UtcNow > deadline)
            {
                Dispose();
                throw new InvalidOperationException($"{fileName} did not listen on port {Port}: {_output}");
            }

            Thread.Sleep(100);
        }
    }

    private ProcessStartInfo StartInfo(string fileName, string arguments) =>
        User == null
            ? new ProcessStartInfo(fileName, arguments) { RedirectStandardOutput = true, RedirectStandardError = true }
            : new ProcessStartInfo("setpriv", $"--reuid={User} --regid={User} --clear-groups {fileName} {arguments}") { RedirectStandardOutput = true, RedirectStandardError = true };

    private bool CanConnect()
    {
        try
        {
            using var client = new TcpClient();
            client.Connect(IPAddress.Loopback, Port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    public void Dispose()
    {
        if (_process != null && !_process.HasExited)
        {
            Process.Start("kill", $"-{StopSignal} {_process.Id}")!.WaitForExit();
            if (!_process.WaitForExit(10000))
            {
                _process.Kill(true);
                _process.WaitForExit();
            }
        }

        _process?.Dispose();
        Directory.Delete(Dir, true);
    }
}

/// <summary>Debian's PostgreSQL with a user "robot" (password "secret") checked by SCRAM over TCP.</summary>
public sealed class PostgresServer : Server
{
    public PostgresServer() : base("pg", "postgres")
    {
        var bin = Directory.GetDirectories("/usr/lib/postgresql").Max() + "/bin";
        File.WriteAllText($"{Dir}/pw", "secret");
        Run($"{bin}/initdb", $"-D {Dir}/data -U robot --pwfile={Dir}/pw --auth=scram-sha-256 -E UTF8");
        Start($"{bin}/postgres", $"-D {Dir}/data -k {Dir} -h 127.0.0.1 -p {Port}");
    }

    protected override string StopSignal => "INT";

    public string ConnectionString(string password) =>
        $"Host=127.0.0.1;Port={Port};Username=robot;Password={password};Database=postgres;Pooling=false";
}

/// <summary>Debian's MariaDB with a database and user "robot" (password "secret"), reached through its ODBC driver.</summary>
public sealed class MariaDbServer : Server
{
    public MariaDbServer() : base("maria", "mysql")
    {
        File.WriteAllText($"{Dir}/init.sql", """
            CREATE DATABASE IF NOT EXISTS robot;
            CREATE USER IF NOT EXISTS 'robot'@'127.0.0.1' IDENTIFIED BY 'secret';
            GRANT ALL ON robot.* TO 'robot'@'127.0.0.1';
            """);
        Run("mariadb-install-db", $"--no-defaults --datadir={Dir}/data --skip-test-db");
        Start("mariadbd", $"--no-defaults --datadir={Dir}/data --socket={Dir}/sock --pid-file={Dir}/pid --bind-address=127.0.0.1 --port={Port} --skip-name-resolve --skip-log-bin --init-file={Dir}/init.sql");
    }

    protected override string StopSignal => "TERM";

    public string ConnectionString =>
        $"Driver={{MariaDB Unicode}};Server=127.0.0.1;Port={Port};Database=robot;Uid=robot;Pwd=secret;";
}
