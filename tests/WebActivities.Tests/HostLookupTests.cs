using System.IO.Pipes;
using Activities.Web.Core.CoreBrowsers;
using NLog;
using NLog.Config;
using NLog.Targets;
using ObsaNex.Helpers.Pipes.Services;
using Splat;
using StreamJsonRpc;
using Web.Core;
using Web.Core.Browsers.Chromium;

namespace WebActivities.Tests;

/// <summary>
/// Tab lookups and the event catcher against the extension's side played here: 059's pipe (JSON-RPC,
/// as on Linux) and the web host's message service, answering as the extension does. The Chromium
/// gives the private pipe folder and the chromium wrapper on PATH.
/// </summary>
public sealed class HostLookupTests : IDisposable
{
    /// <summary>059's pipe for Chrome: chromeMessagingPipe_ and the user's name (\, - and . as _).</summary>
    private static readonly string PipeName = "chromeMessagingPipe_" + Environment.UserName.Replace("\\", "_").Replace("-", "_").Replace(".", "_");

    /// <summary>The one web host the core browsers keep (they take it once per process).</summary>
    private static readonly WebHostReplies WebHost = new();

    private readonly Chromium _chromium = new("<!DOCTYPE html><html><head><title>Orders</title></head></html>");
    private readonly CancellationTokenSource _stop = new();

    public void Dispose()
    {
        _stop.Cancel();
        _chromium.Dispose();
    }

    [Fact]
    public void ObsoleteTabLookupsAskAgainWhenTheHostFailsTheFirstRequest()
    {
        // The host fails the first request of each lookup, as before its browser side is there.
        var failed = 0;
        Serve(PipeName + "_10", _ => Interlocked.Exchange(ref failed, 1) == 0 ? throw new InvalidOperationException("not ready") : """{"message":42}""");
        (int, string) Lookup(Func<(int, string)> lookup)
        {
            failed = 0;
            return lookup();
        }

#pragma warning disable CS0618
        Assert.Equal((42, PipeName + "_10"), Lookup(() => Lookups.ByUrl("127.0.0.1")));
        Assert.Equal((42, PipeName + "_10"), Lookup(() => Lookups.ByHeader("Orders")));
        Assert.Equal((42, PipeName + "_10"), Lookup(() => ChromeBrowser.AttachByTabUrl("127.0.0.1", false) is var b ? (b.TabId, b.CurrentPipeName) : default));
        Assert.Equal((42, PipeName + "_10"), Lookup(() => ChromeBrowser.AttachByTabHeader("Orders") is var b ? (b.TabId, b.CurrentPipeName) : default));
#pragma warning restore CS0618
    }

    [Fact]
    public async Task CoreAttachByHeaderFailsWhenNoTabHasThatHeader()
    {
        await WithWebHost("""{"message":-1}""", async () =>
            await Assert.ThrowsAsync<AttachToTabUrlException>(() => ChromeCoreBrowser.AttachByTabHeaderAsync<ChromeCoreBrowser>("Absent", TimeSpan.FromSeconds(1))));

        Assert.Equal(new[] { "getTabIdByTabHeader Absent" }, WebHost.Requests);
    }

    [Fact]
    public async Task CoreBuilderWithTabHeaderOrAddressAttachesToThatTab()
    {
        await WithWebHost("""{"message":42}""", async () =>
        {
            var byHeader = await CoreBrowserBuilder.Instance.UseYandex().SetTabHeader("Orders").SetTimeout(1000).BuildAsync();
            var byUrl = await CoreBrowserBuilder.Instance.UseYandex().SetTabUrl("127.0.0.1").SetTimeout(1000).BuildAsync();

            Assert.Equal(42, Assert.IsType<YandexCoreBrowser>(byHeader).TabId);
            Assert.Equal(42, Assert.IsType<YandexCoreBrowser>(byUrl).TabId);
        });

        Assert.Equal(new[] { "getTabIdByTabHeader Orders", "getTabIdByTabUrl 127.0.0.1" }, WebHost.Requests);
    }

    [Fact]
    public void EventCatcherLogsTheStatusThatEndsItsPipeLoopOrItsStop()
    {
        var logged = new MemoryTarget { Layout = "${message}|${exception:format=message}" };
        var config = new LoggingConfiguration();
        config.AddRuleForAllLevels(logged);
        var before = LogManager.Configuration;
        LogManager.Configuration = config;
        try
        {
            Serve(PipeName + "_events", _ => """{"message":"Extension not ready"}""");

            ChromiumEventCatcher.Start(false, BrowserType.Chrome, _stop.Token);
            Assert.True(SpinWait.SpinUntil(() => logged.Logs.Count == 1, 10000), "nothing logged after Start");
            ChromiumEventCatcher.Stop(BrowserType.Chrome);
            Assert.True(SpinWait.SpinUntil(() => logged.Logs.Count == 2, 10000), "nothing logged after Stop");

            Assert.Equal(new[]
            {
                $"Event catching on {PipeName}_events stopped.|Extension not ready",
                $"Stopping event catching on {PipeName}_events failed.|Extension not ready"
            }, logged.Logs);
        }
        finally
        {
            LogManager.Configuration = before;
        }
    }

    /// <summary>059's side of a pipe from now on: every connection (a ping or a request) answered by reply.</summary>
    private void Serve(string pipe, Func<string, string> reply)
    {
        var target = new PipeReplies(reply);
        NamedPipeServerStream Listen() => new(pipe, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
        var next = Listen();
        _ = Task.Run(async () =>
        {
            for (; ; next = Listen())
            {
                try
                {
                    await next.WaitForConnectionAsync(_stop.Token);
                }
                catch (OperationCanceledException)
                {
                    await next.DisposeAsync();
                    return;
                }
                JsonRpc.Attach(next, target);
            }
        });
    }

    private static async Task WithWebHost(string reply, Func<Task> test)
    {
        WebHost.Reply = _ => reply;
        WebHost.Requests.Clear();
        Locator.CurrentMutable.RegisterConstant<IWebHostMessageService>(WebHost);
        try
        {
            await test();
        }
        finally
        {
            Locator.CurrentMutable.UnregisterCurrent<IWebHostMessageService>();
        }
    }

    private sealed class PipeReplies(Func<string, string> reply)
    {
        public Task<string> ExecuteFunctionAsync(string functionJson) => Task.FromResult(reply(functionJson));
    }

    /// <summary>The protected lookups of the Chromium browsers on 059's Chrome pipes.</summary>
    private sealed class Lookups : ChromeBrowser
    {
#pragma warning disable CS0618
        public static (int, string) ByUrl(string url) => GetTabIdByUrl(PipeName, "Chrome", url, false);

        public static (int, string) ByHeader(string header) => GetTabIdByHeader(PipeName, "Chrome", header);
#pragma warning restore CS0618
    }
}
