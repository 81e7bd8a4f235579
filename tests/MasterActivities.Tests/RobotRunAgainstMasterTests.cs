using System.Security;
using Activities.Master.Data;
using Activities.Master.IDP;
using Activities.Queues;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObsaNex.MasterConnection.QueueHost;
using Robot.Core;
using Robot.Core.Impl.SerializationTypes;
using Robot.Core.SerializationTypes;
using Runner.Core.Models.Connections;
using Runner.Core.Services;
using Splat;
using VALVINOR;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using VALVINOR.Master;
using VALVINOR.Master.Queues;
using Xunit;

// MasterConnection.GlobalConnection is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MasterActivities.Tests;

/// <summary>
/// Scripts run through RobotCoreExecutor as the Runner starts them; the activities reach the
/// stand-in orchestrator through the Runner's RunnerActivitiesConnection, set up as the Runner's
/// connect command does (Master connector, then the queue hub).
/// </summary>
public sealed class RobotRunAgainstMasterTests : IAsyncLifetime
{
    private readonly string _dir = Directory.CreateTempSubdirectory("master-run").FullName;
    private readonly RobotCoreExecutor _robot = new();
    private readonly List<string> _log = new();
    private readonly List<string> _output = new();
    private readonly List<string> _errors = new();
    private WebApplication _master = null!;
    private RunnerConnectionsService _connections = null!;

    public async Task InitializeAsync()
    {
        _robot.ConnectionLog += (_, e) => _log.Add(e.Message);
        _robot.OutputDataReceived += (_, line) => _output.Add(line);
        _robot.ErrorDataReceived += (_, line) => _errors.Add(line);
        _master = MasterStandIn.StandInServer.Build(new[] { "--urls=http://127.0.0.1:0" });
        await _master.StartAsync();
    }

    public async Task DisposeAsync()
    {
        MasterConnection.GlobalConnection = null;
        if (_connections?.QueueConnection != null)
            await _connections.QueueConnection.DisposeAsync();
        await _master.DisposeAsync();
        Directory.Delete(_dir, true);
    }

    private async Task ConnectAsync()
    {
        var uri = _master.Urls.First() + "/";
        _connections = new RunnerConnectionsService();
        _connections.CreateMasterConnector(uri, "admin", "admin");
        await _connections.MasterConnector.ConnectAsync();
        await _connections.QueueConnection.StartAsync();
        Locator.CurrentMutable.RegisterConstant<IRunnerConnectionsService>(_connections);
        MasterConnection.GlobalConnection = new RunnerActivitiesConnection();
    }

    [Fact]
    public async Task ScriptWorksQueueItemWithAttachmentAndDataAndCredentials()
    {
        await ConnectAsync();
        var file = Path.Combine(_dir, "invoice.txt");
        await File.WriteAllTextAsync(file, "invoice 7");
        var script = new ScriptBuilder()
            .WithScriptVariables("pushedId", typeof(string)).WithScriptVariables("id", typeof(string))
            .WithScriptVariables("value", typeof(string)).WithScriptVariables("attachmentId", typeof(string))
            .WithScriptVariables("bytes", typeof(byte[])).WithScriptVariables("greeting", typeof(string)).WithScriptVariables("item", typeof(QueueItemData))
            .WithScriptVariables("login", typeof(string)).WithScriptVariables("password", typeof(SecureString))
            .WithStep<PushElement>().WithOption(0).WithPropertyValue(nameof(PushElement.QueueName), "invoices")
                .WithPropertyValue(nameof(PushElement.Data), "inv-7").WithPropertyExpression(nameof(PushElement.ID), "pushedId")
            .WithStep<GetElement>().WithPropertyValue(nameof(GetElement.QueueName), "invoices")
                .WithPropertyExpression(nameof(GetElement.ID), "id").WithPropertyExpression(nameof(GetElement.Value), "value")
                .WithPropertyExpression(nameof(GetElement.QueueItemData), "item")
            .WithStep<SetComment>().WithPropertyExpression(nameof(SetComment.ItemData), "item").WithPropertyValue(nameof(SetComment.Comment), "checked")
            .WithStep<AddAnAttachment>().WithPropertyExpression(nameof(AddAnAttachment.ID), "id")
                .WithPropertyValue(nameof(AddAnAttachment.FilePath), file).WithPropertyExpression(nameof(AddAnAttachment.AttachmentId), "attachmentId")
            .WithStep<GetAnAttachment>().WithPropertyExpression(nameof(GetAnAttachment.ID), "id")
                .WithPropertyExpression(nameof(GetAnAttachment.AttachmentId), "attachmentId").WithPropertyExpression(nameof(GetAnAttachment.FileBytes), "bytes")
            .WithStep<ConfirmElement>().WithPropertyExpression(nameof(ConfirmElement.ID), "id").WithPropertyValue(nameof(ConfirmElement.Status), true)
            .WithStep<SetData>().WithOption((int)DataActivityOptions.ByKey).WithPropertyValue(nameof(SetData.Key), "greeting")
                .WithPropertyExpression(nameof(SetData.Value), "value + \" done\"")
            .WithStep<GetData>().WithOption((int)DataActivityOptions.ByKey).WithPropertyValue(nameof(GetData.Key), "greeting")
                .WithPropertyExpression(nameof(GetData.Value), "greeting")
            .WithStep<SetDataAsCredentials>().WithOption((int)DataActivityOptions.ByKey2).WithPropertyValue(nameof(SetDataAsCredentials.Key), "erp")
                .WithPropertyValue(nameof(SetDataAsCredentials.LoginNonSecure), "robot")
                .WithPropertyExpression(nameof(SetDataAsCredentials.Password), "new System.Net.NetworkCredential(\"\", \"s3cret\").SecurePassword")
            .WithStep<GetDataAsCredentials>().WithOption((int)DataActivityOptions.ByKey2).WithPropertyValue(nameof(GetDataAsCredentials.Key), "erp")
                .WithPropertyExpression(nameof(GetDataAsCredentials.LoginNonSecure), "login")
                .WithPropertyExpression(nameof(GetDataAsCredentials.Password), "password")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                "System.Text.Encoding.UTF8.GetString(bytes) + \"|\" + greeting + \"|\" + login + \"|\" + new System.Net.NetworkCredential(\"\", password).Password")
            .Build();

        var variables = await RunAsync(script);

        Assert.Equal(new[] { "invoice 7|inv-7 done|robot|s3cret" }, _log);
        Assert.Equal(variables["pushedId"], variables["id"]);
        var store = _master.Services.GetRequiredService<MasterStandIn.Store>();
        var item = store.QueueItems[int.Parse(variables["id"])];
        Assert.Equal((2, "checked"), (item.Status, item.Comment));
        Assert.Equal("invoice.txt", Assert.Single(store.Attachments.Values, a => a.ItemId == item.Id).NameWithExtension);
        Assert.True(store.Data["erp"].IsCredential);
    }

    [Fact]
    public async Task ScriptPushesDraftMovesItToNewFindsItByFilterAndAttachesAFileAgain()
    {
        await ConnectAsync();
        var file = Path.Combine(_dir, "form.txt");
        await File.WriteAllTextAsync(file, "form 1");
        const string dictionary = "new System.Collections.Generic.Dictionary<string, object>";
        var script = new ScriptBuilder()
            .WithScriptVariables("id", typeof(string)).WithScriptVariables("items", typeof(List<QueueItemData>))
            .WithScriptVariables("attachmentId", typeof(string)).WithScriptVariables("newId", typeof(string))
            .WithStep<PushElement>().WithOption(1).WithPropertyValue(nameof(PushElement.QueueName), "forms")
                .WithPropertyExpression(nameof(PushElement.FormField),
                    "new VALVINOR.Master.FormModels.FormFieldModel { CollectionOfVariables = { new VALVINOR.Master.FormModels.FormFieldVariable { Id = \"amount\", Value = \"\" } } }")
                .WithPropertyExpression(nameof(PushElement.InputData), dictionary + " { [\"amount\"] = 120 }").WithPropertyExpression(nameof(PushElement.ID), "id")
            .WithStep<ChangeElementStatusFromDraftToNewActivity>().WithPropertyExpression(nameof(ChangeElementStatusFromDraftToNewActivity.Id), "id")
                .WithPropertyExpression(nameof(ChangeElementStatusFromDraftToNewActivity.InputData), dictionary + " { [\"amount\"] = 125 }")
            .WithStep<GetElementsByFilter>().WithPropertyValue(nameof(GetElementsByFilter.QueueName), "forms")
                .WithPropertyExpression(nameof(GetElementsByFilter.Result), "items")
            .WithStep<AddAnAttachment>().WithPropertyExpression(nameof(AddAnAttachment.ID), "id")
                .WithPropertyValue(nameof(AddAnAttachment.FilePath), file).WithPropertyExpression(nameof(AddAnAttachment.AttachmentId), "attachmentId")
            .WithStep<AttachAnAttachment>().WithPropertyExpression(nameof(AttachAnAttachment.ID), "id")
                .WithPropertyExpression(nameof(AttachAnAttachment.AttachmentId), "attachmentId")
                .WithPropertyExpression(nameof(AttachAnAttachment.NewAttachmentId), "newId")
            .WithStep<WriteLog>().WithPropertyExpression(nameof(WriteLog.Text),
                "string.Join(\";\", items.Select(i => i.Id + \"|\" + i.Data + \"|\" + i.InputData))")
            .Build();

        var variables = await RunAsync(script);

        Assert.Equal(new[] { variables["id"] + "|{\"CollectionOfVariables\":[{\"Id\":\"amount\",\"Value\":120}]}|{\"amount\":125}" }, _log);
        var store = _master.Services.GetRequiredService<MasterStandIn.Store>();
        Assert.Equal(new[] { variables["attachmentId"], variables["newId"] },
            store.Attachments.Values.Where(a => a.ItemId == int.Parse(variables["id"])).OrderBy(a => a.Id).Select(a => a.Id.ToString()));
    }

    [Fact]
    public async Task ScriptPushesDraftWithABlankFormVariableAndNoInputData()
    {
        await ConnectAsync();
        var script = new ScriptBuilder()
            .WithScriptVariables("id", typeof(string))
            .WithStep<PushElement>().WithOption(1).WithPropertyValue(nameof(PushElement.QueueName), "forms")
                .WithPropertyExpression(nameof(PushElement.FormField),
                    "new VALVINOR.Master.FormModels.FormFieldModel { CollectionOfVariables = { new VALVINOR.Master.FormModels.FormFieldVariable { Id = \"amount\", Value = \"\" } } }")
                .WithPropertyExpression(nameof(PushElement.ID), "id")
            .Build();

        var variables = await RunAsync(script);

        var store = _master.Services.GetRequiredService<MasterStandIn.Store>();
        Assert.Equal("{\"CollectionOfVariables\":[{\"Id\":\"amount\",\"Value\":null}]}", store.QueueItems[int.Parse(variables["id"])].Data);
    }

    [Fact]
    public async Task ScriptSendsDocumentToIdpAndReadsResultComputedFromIt()
    {
        await ConnectAsync();
        var file = Path.Combine(_dir, "passport.txt");
        await File.WriteAllTextAsync(file, "Name: Ivan\nNumber: 4510 123456\n");
        var script = new ScriptBuilder()
            .WithScriptVariables("id", typeof(string)).WithScriptVariables("result", typeof(string)).WithScriptVariables("recognized", typeof(string))
            .WithScriptVariables("fromBytes", typeof(string))
            .WithStep<SendToIDPProcess>().WithOption(1).WithPropertyValue(nameof(SendToIDPProcess.ProcessName), "passports")
                .WithPropertyValue(nameof(SendToIDPProcess.PicturePath), file).WithPropertyExpression(nameof(SendToIDPProcess.Id), "id")
            .WithStep<GetFromIdpProcess>().WithPropertyExpression(nameof(GetFromIdpProcess.Id), "id")
                .WithPropertyExpression(nameof(GetFromIdpProcess.JsonResult), "result")
            .WithStep<RecognizeByTemplate>().WithOption(1).WithPropertyValue(nameof(RecognizeByTemplate.TemplateName), "passport")
                .WithPropertyValue(nameof(RecognizeByTemplate.PicturePath), file).WithPropertyExpression(nameof(RecognizeByTemplate.JsonResult), "recognized")
            .WithStep<SendToIDPProcess>().WithOption(2).WithPropertyValue(nameof(SendToIDPProcess.ProcessName), "passports")
                .WithPropertyExpression(nameof(SendToIDPProcess.PictureBytes), "System.Text.Encoding.UTF8.GetBytes(\"Number: 77\")")
                .WithPropertyExpression(nameof(SendToIDPProcess.Id), "id")
            .WithStep<GetFromIdpProcess>().WithPropertyExpression(nameof(GetFromIdpProcess.Id), "id")
                .WithPropertyExpression(nameof(GetFromIdpProcess.JsonResult), "fromBytes")
            .Build();

        var variables = await RunAsync(script);

        var result = JObject.Parse(variables["result"]);
        Assert.Equal("passports", (string?)result["process"]);
        Assert.Equal("passport.txt", (string?)result["fileName"]);
        Assert.Equal("4510 123456", (string?)JObject.Parse(variables["recognized"])["fields"]!["Number"]);
        Assert.Equal("77", (string?)JObject.Parse(variables["fromBytes"])["fields"]!["Number"]);
    }

    [Fact]
    public async Task ScriptWithoutOrchestratorConnectionEndsNotConnected()
    {
        var script = new ScriptBuilder().WithScriptVariables("id", typeof(string))
            .WithStep<GetElement>().WithPropertyValue(nameof(GetElement.QueueName), "invoices").WithPropertyExpression(nameof(GetElement.ID), "id")
            .WithStep<WriteLog>().WithPropertyValue(nameof(WriteLog.Text), "after")
            .Build();

        await RunAsync(script, finished: false);

        Assert.Empty(_log);
        Assert.StartsWith("Not connected to EVVIVIO Master.: ", Assert.Single(_errors));
    }

    /// <summary> Saves the script as a project's main script, runs it and returns the final variables (none when it failed). </summary>
    private async Task<Dictionary<string, string>> RunAsync(Script script, bool finished = true)
    {
        var projectPath = Path.Combine(_dir, "project.pixproj");
        script.Path = Path.Combine(_dir, "Main.evvivio");
        script.Save();
        var project = new RobotizationProject(projectPath);
        project.AddFile(script.Path);
        project.SetMainScript(script.Path);
        new FileSaver(projectPath).Save(project);

        var entryPoint = EntryPointExtractor.ExtractEntryPoint(projectPath, false, RobotStartedBy.Runner);
        await _robot.StartAsync(projectPath, entryPoint, null, false, false, RobotStartedBy.Runner);

        if (finished)
            Assert.Empty(_errors);
        var end = _output.SingleOrDefault(line => line.StartsWith("------End_params "));
        Assert.Equal(finished, end != null);
        return end == null ? new() : JsonConvert.DeserializeObject<FinishedScriptParameters>(end["------End_params ".Length..])!
            .ScriptParameters.ToDictionary(p => p.Name, p => p.Value);
    }
}
