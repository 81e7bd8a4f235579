using System.Linq;
using System.Threading.Tasks;
using VALVINOR.Engine;
using Xunit;

namespace Engine.Tests;

/// <summary>
/// The code editor's completion and method overloads see the step's context variables as typed locals.
/// </summary>
public sealed class CoderCompletionTests
{
    private static Context ContextWithInvoice()
    {
        var context = new Context();
        context.Add("invoiceTotal", "Main", default, typeof(decimal), 100m);
        return context;
    }

    [Fact]
    public void CompletionOffersContextVariablesAndTheirMembers()
    {
        var context = ContextWithInvoice();

        var names = Coder.GetComplitionList("invoice", 7, context, null).Select(i => i.Text).ToList();
        var members = Coder.GetComplitionList("invoiceTotal.", 13, context, null).Select(i => i.Text).ToList();

        Assert.Contains("invoiceTotal", names);
        Assert.Contains("ToString", members);
    }

    [Fact]
    public async Task OverloadsOfTheMethodAroundTheCaret()
    {
        var overloads = await Coder.GetMethodOverloadsAsync("Math.Max(invoiceTotal, ", 23, ContextWithInvoice(), null);

        Assert.True(overloads.Count > 1);
        Assert.All(overloads, o => Assert.Contains("Max(", o.DisplayString));
    }
}
