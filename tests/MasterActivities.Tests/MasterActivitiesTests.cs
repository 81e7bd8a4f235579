using Activities.Master.Data;
using Activities.Master.IDP;
using Activities.Queues;
using VALVINOR.Master;
using VALVINOR.Master.Exceptions;
using Xunit;

namespace MasterActivities.Tests;

public class MasterActivitiesTests
{
    // With no orchestrator connection every Master activity stops before doing any work.
    [Fact]
    public void ActivitiesWithoutOrchestratorConnectionFailNotConnected()
    {
        Assert.Null(MasterConnection.GlobalConnection);

        Assert.Throws<NotConnectedToMasterException>(() =>
            new PushElement { QueueName = "invoices", Data = "{}" }.Execute(0));
        Assert.Throws<NotConnectedToMasterException>(() =>
            new GetData { Key = "smtp-host" }.Execute((int)DataActivityOptions.ByKey));
        Assert.Throws<NotConnectedToMasterException>(() =>
            new GetFromIdpProcess { Id = "42" }.Execute(null));
    }

    // A queue comment whose escaped form reaches the orchestrator's limit is reported at design
    // time with the part's own message; a short one passes.
    [Fact]
    public void SetCommentValidatesCommentLength()
    {
        var activity = new SetComment();
        var value = new VALVINOR.Logic.StepPropertyValue(activity.Properties.Single(p => p.Name == nameof(SetComment.Comment)));

        value.Expression = "short comment";
        Assert.Empty(activity.Validate(new[] { value }));

        value.Expression = new string('ж', 400);
        var invalid = Assert.Single(activity.Validate(new[] { value }));
        Assert.Equal(nameof(SetComment.Comment), invalid.PropertyName);
        Assert.Contains("2020", invalid.Message);
        Assert.Contains("2400", invalid.Message);
    }
}
