using VALVINOR.Engine;
using VALVINOR.Engine.Enums;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// Studio's context variables panel edits a paused run's variable as the statement "name = text" run against the run's context.
/// </summary>
public class ContextVariableEditTests
{
    [Fact]
    public void AssignmentStatementWritesTheNewValueBackToTheContext()
    {
        var context = new Context();
        context.Add("counter", "Main", DataElementType.Simple, typeof(int), 1);

        Coder.ExecuteCode("counter = 2 + 3;", Coder.DefaultNamespaces, context);

        Assert.Equal(5, context.Get("counter").Value);
    }
}
