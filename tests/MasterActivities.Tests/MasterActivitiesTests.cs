using Activities.Queues;
using Xunit;

namespace MasterActivities.Tests;

public class MasterActivitiesTests
{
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
