using ChatGPT;
using GPT.Core.Models;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace ChatGPT.Tests;

/// <summary>Starts the OpenAI stand-in on a free loopback port and points the engine at it.</summary>
public sealed class StandInFixture : IAsyncLifetime
{
    public const string Key = "sk-test";
    private WebApplication _app;

    public async Task InitializeAsync()
    {
        _app = OpenAIStandIn.StandIn.Create(["--urls=http://127.0.0.1:0", "--ApiKey=" + Key]);
        await _app.StartAsync();
        ChatGPTEngine.BaseDomain = _app.Urls.First();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();
}

public class ChatGPTEngineTests(StandInFixture standIn) : IClassFixture<StandInFixture>
{
    private readonly ChatGPTEngine _engine = new(StandInFixture.Key, ChatGPTModels.Model.Gpt_4);

    [Fact]
    public async Task CompletesQueryAfterConnectionTest()
    {
        Assert.True(await _engine.IsConnectionEstablished());
        Assert.Equal("What is two plus two?", await _engine.CompleteQuery("What is two plus two?", new GPTQueryOptions(), "Answer briefly."));
    }

    [Fact]
    public async Task ClassifiesTextByClassList()
    {
        var result = await _engine.ClassifyText("Invoice 42: total amount due 100 USD.",
            new() { ["Letter"] = "a personal letter", ["Invoice"] = "a bill with an amount due", [" "] = "blank keys are skipped" });
        Assert.Equal("Invoice", result.Class);
        Assert.InRange(result.Accuracy, 1, 100);
    }

    [Fact]
    public async Task WrongKeyEndsInApiError()
    {
        var engine = new ChatGPTEngine("sk-wrong", ChatGPTModels.Model.ChatGpt3_5Turbo);
        Assert.False(await engine.IsConnectionEstablished());
        var ex = await Assert.ThrowsAsync<Exception>(() => engine.CompleteQuery("hi", new GPTQueryOptions()));
        Assert.StartsWith("invalid_api_key: Incorrect API key provided", ex.Message);
    }
}
