using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using Xunit;

namespace Engine.Tests;

/// <summary> The sibling rules Studio's paste checks (AllowedPrecedingSiblings / AllowedSubsequentSiblings). </summary>
public sealed class StepSiblingRuleTests
{
    [AllowedPrecedingSiblings(typeof(WriteLog))]
    [AllowedSubsequentSiblings(typeof(CommentStep))]
    public sealed class OnlyAfterWriteLog : Activity
    {
        public override void Execute(int? optionID) { }
    }

    [Fact]
    public void StepsFollowAndPrecedeOnlyTheirAllowedSiblings()
    {
        var ruled = StepFactory.Create(typeof(OnlyAfterWriteLog));
        var log = StepFactory.Create(typeof(WriteLog));
        var comment = new CommentStep();

        Assert.True(ruled.CanFollow(log));
        Assert.False(ruled.CanFollow(comment));
        Assert.True(ruled.CanPrecede(comment));
        Assert.False(ruled.CanPrecede(log));
        Assert.True(log.CanFollow(comment));
    }
}
