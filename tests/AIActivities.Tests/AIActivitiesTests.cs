using Activities.AIChat;
using Activities.ChatGPT;
using Activities.ML.GPT;
using Activities.ML.GPT.Actions;
using Activities.ML.GPT.VectorDB;
using ChatGPT;
using Embeddings.Models;
using EVVIVIO.GPT.Engine;
using EVVIVIO.GPT.Engine.Core.Models.Functions;
using Microsoft.AspNetCore.Builder;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Core.Base;
using VALVINOR.Logic;

namespace AIActivities.Tests;

/// <summary>Starts the OpenAI stand-in on a free loopback port and points both engines at it.</summary>
public sealed class StandInFixture : IAsyncLifetime
{
    public const string Key = "sk-test";
    private WebApplication _app = null!;

    public async Task InitializeAsync()
    {
        _app = OpenAIStandIn.StandIn.Create(["--urls=http://127.0.0.1:0", "--ApiKey=" + Key]);
        await _app.StartAsync();
        ChatGPTEngine.BaseDomain = PIXGPTEngine.BaseDomain = _app.Urls.First();
    }

    public async Task DisposeAsync() => await _app.DisposeAsync();
}

public class AIActivitiesTests(StandInFixture standIn) : IClassFixture<StandInFixture>
{
    private static ScriptBuilder Configure(string key) => new ScriptBuilder()
        .WithScriptVariables("engine", typeof(ChatGPTEngine))
        .WithScriptVariables("answer", typeof(string))
        .WithStep<ConfigureChatGPTEngine>()
            .WithPropertyValue(nameof(ConfigureChatGPTEngine.APIKey), key)
            .WithPropertyValue(nameof(ConfigureChatGPTEngine.Model), ChatGPTModels.Model.Gpt_4)
            .WithPropertyExpression(nameof(ConfigureChatGPTEngine.GPTEngine), "engine")
        .WithStep<CompleteQueryGPT>()
            .WithPropertyExpression(nameof(CompleteQueryGPT.GPTEngine), "engine")
            .WithPropertyValue(nameof(CompleteQueryGPT.Query), "What is two plus two?")
            .WithPropertyExpression(nameof(CompleteQueryGPT.Answer), "answer");

    [Fact]
    public async Task ScriptCompletesClassifiesEmbedsAndChatsWithAFunctionCall()
    {
        var script = Configure(StandInFixture.Key)
            .WithScriptVariables("cls", typeof(string))
            .WithScriptVariables("accuracy", typeof(int))
            .WithScriptVariables("vector", typeof(VectorEmbeddings))
            .WithScriptVariables("functions", typeof(List<Function>))
            .WithScriptVariables("chat", typeof(ChatManager))
            .WithScriptVariables("reply", typeof(string))
            .WithScriptVariables("fn", typeof(string))
            .WithScriptVariables("args", typeof(Dictionary<string, string>))
            .WithStep<TextClassification>()
                .WithPropertyExpression(nameof(TextClassification.GPTEngine), "engine")
                .WithPropertyValue(nameof(TextClassification.TextDocument), "Invoice 42: total amount due 100 USD.")
                .WithPropertyExpression(nameof(TextClassification.Classes),
                    "new Dictionary<string, string> { [\"Letter\"] = \"a personal letter\", [\"Invoice\"] = \"a bill with an amount due\" }")
                .WithPropertyExpression(nameof(TextClassification.ResultClass), "cls")
                .WithPropertyExpression(nameof(TextClassification.Accuracy), "accuracy")
            .WithStep<GetEmbeddings>()
                .WithPropertyExpression(nameof(GetEmbeddings.EmbeddingEngine), "engine")
                .WithPropertyValue(nameof(GetEmbeddings.Text), "cats purr")
                .WithPropertyExpression(nameof(GetEmbeddings.Embeddings), "vector")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                "answer + \"|\" + cls + \"|\" + (accuracy > 0) + \"|\" + vector.Vector.Length")
            .WithStep<DefineAIChatFunction>()
                .WithPropertyValue(nameof(DefineAIChatFunction.FunctionName), "get_weather")
                .WithPropertyValue(nameof(DefineAIChatFunction.FunctionDescription), "Weather of a city")
                .WithPropertyValue(nameof(DefineAIChatFunction.Arguments), new ExpressionArguments(new[]
                    { new ArgumentItem { ArgumentName = "city", Type = typeof(string).ToString(), Description = "City name", IsRequired = true } }))
                .WithPropertyExpression(nameof(DefineAIChatFunction.OutputFunctions), "functions")
            .WithStep<ConfigureAIChat>()
                .WithPropertyExpression(nameof(ConfigureAIChat.GPTEngine), $"new EVVIVIO.GPT.Engine.PIXGPTEngine(\"{StandInFixture.Key}\")")
                .WithPropertyValue(nameof(ConfigureAIChat.SystemContext), "You answer weather questions.")
                .WithPropertyExpression(nameof(ConfigureAIChat.Result), "chat");
        // Each send branches to OnFunctionCall and runs again after it: the first branch captures the
        // function's result, which gives the final answer; the second does not, so the send fails.
        foreach (var city in new[] { "Paris", "Oslo" })
        {
            script.WithStep<SendToAIChatWithFunctions>()
                .WithPropertyExpression(nameof(SendToAIChatWithFunctions.ChatManager), "chat")
                .WithPropertyValue(nameof(SendToAIChatWithFunctions.UserMessage), "Call get_weather for city " + city)
                .WithPropertyExpression(nameof(SendToAIChatWithFunctions.Functions), "functions")
                .WithPropertyExpression(nameof(SendToAIChatWithFunctions.AssistantAnswer), "reply")
                .OnManagerBranch<OnFunctionCall>(b =>
                {
                    b.WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "fn + \" \" + args[\"city\"]");
                    if (city == "Paris")
                    {
                        b.WithStep<CaptureFunctionResult>()
                            .WithPropertyExpression(nameof(CaptureFunctionResult.ChatManager), "chat")
                            .WithPropertyExpression(nameof(CaptureFunctionResult.FunctionResult), "\"Sunny in \" + args[\"city\"]");
                    }
                })
                .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "reply");
        }
        var built = script.Build();
        foreach (var branch in built.Logic.Childs.SelectMany(s => s.Childs).OfType<ExecutableStep>().Where(s => s.Activity is OnFunctionCall))
        {
            branch.SetPropertyExpression(nameof(OnFunctionCall.FunctionName), "fn");
            branch.SetPropertyExpression(nameof(OnFunctionCall.Arguments), "args");
        }

        var run = await RobotRun.RunAsync(built);

        Assert.Contains("Response from function is expected but not received.", Assert.Single(run.Errors));
        Assert.Equal(new[] { "What is two plus two?|Invoice|True|64", "Selected function: 'get_weather' With Arguments: 'city: Paris'", "get_weather Paris", "Sunny in Paris",
            "Selected function: 'get_weather' With Arguments: 'city: Oslo'", "get_weather Oslo" }, run.Log);
    }

    [Fact]
    public async Task ModelWrittenCodeChecksVariablesAndChecksAndTransformsATable()
    {
        var script = Configure(StandInFixture.Key)
            .WithScriptVariablesExpression("x", typeof(int), "7")
            .WithScriptVariablesExpression("table", typeof(System.Data.DataTable),
                "new Func<DataTable>(() => { var t = new DataTable(); t.Columns.Add(\"n\", typeof(int)); t.Rows.Add(1); t.Rows.Add(5); return t; })()")
            .WithStep<SmartCheck>()
                .WithPropertyExpression(nameof(SmartCheck.GPTEngine), "engine")
                .WithPropertyValue(nameof(SmartCheck.Condition), "x > 5 && x < 10")
                .WithPropertyExpression(nameof(SmartCheck.Result), "ok")
            .WithStep<SmartDataTableCheck>()
                .WithPropertyExpression(nameof(SmartDataTableCheck.GPTEngine), "engine")
                .WithPropertyExpression(nameof(SmartDataTableCheck.DataTable), "table")
                .WithPropertyValue(nameof(SmartDataTableCheck.Condition), "dt.Rows.Count == 3")
                .WithPropertyExpression(nameof(SmartDataTableCheck.Result), "three")
            .WithStep<SmartDataTableRowTransformation>()
                .WithPropertyExpression(nameof(SmartDataTableRowTransformation.GPTEngine), "engine")
                .WithPropertyExpression(nameof(SmartDataTableRowTransformation.DataTable), "table")
                .WithPropertyValue(nameof(SmartDataTableRowTransformation.Description), "dt.Select(\"n > 2\").CopyToDataTable()")
                .WithPropertyExpression(nameof(SmartDataTableRowTransformation.Result), "big")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text), "ok + \"|\" + three + \"|\" + big.Rows[0][\"n\"]")
            .Build();

        var run = await RobotRun.RunAsync(script);

        Assert.True(run.Errors.Count == 0, run.ToString());
        Assert.Equal("True|False|5", run.Log.Last());
    }

    [Fact]
    public async Task WrongKeyEndsTheScriptWithTheServiceError()
    {
        var run = await RobotRun.RunAsync(Configure("sk-wrong").WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after").Build());

        Assert.Empty(run.Log);
        Assert.Contains("invalid_api_key: Incorrect API key provided: sk-wrong.", Assert.Single(run.Errors));
    }

    /// <summary>The vector DB activities are internal (not in the activity list), so they run as the engine runs a step.</summary>
    [Fact]
    public async Task VectorDBIsFilledQueriedSavedAndLoaded()
    {
        var engine = new ChatGPTEngine(StandInFixture.Key, ChatGPTModels.Model.Gpt_4);
        var path = Path.GetTempFileName();
        var create = new CreateInMemoryVectorDB { EmbeddingEngine = engine };
        create.Execute(0);
        new AddDocumentToVectorDB { VectorDB = create.Instance, TextDocument = "cats purr and sleep. dogs bark at mail. birds sing at dawn.", ChunkSize = 20 }.Execute(null);
        new SaveInMemoryVectorDBInFile { VectorDB = create.Instance, PathToFile = path }.Execute(null);
        var load = new CreateInMemoryVectorDB { EmbeddingEngine = engine, PathToFile = path };
        load.Execute(1);
        var query = new QueryToVectorDB { VectorDB = load.Instance, Query = "why do dogs bark" };
        query.Execute(null);

        File.Delete(path);
        Assert.Equal("dogs bark at mail.", Assert.Single(query.Results).Content.Trim());
    }
}
