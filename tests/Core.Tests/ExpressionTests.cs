using CodeContractor;
using CodeContractor.Exceptions;
using ObsaNex.Assemblies;
using Splat;
using Xunit;

namespace Core.Tests;

public class ExpressionTests
{
    public ExpressionTests() =>
        Locator.CurrentMutable.RegisterLazySingleton<IAssemblyLoadContextService>(() => new AssemblyLoadContextService());

    [Fact]
    public void CodeIsCompiledAndTheClassCreated()
    {
        var code = "using System; public class Adder { public int Add(int a, int b) => a + b; public string Now() => DateTime.Today.Year.ToString(); }";
        dynamic adder = new CSExpressionExecutor().EvaluateCode(code, "Adder");
        Assert.Equal(5, (int)adder.Add(2, 3));
    }

    [Fact]
    public void CompilationErrorsAreReportedRelativeToExecute()
    {
        var code = string.Join(Environment.NewLine, "public class Broken {", "public void Execute()", "{", "int x = \"text\";", "}", "}");
        var error = Assert.Throws<CompilationException>(() => new CSExpressionExecutor().EvaluateCode(code, "Broken"));
        Assert.Contains("Line:1", error.Message);
        Assert.NotEmpty(new CSExpressionExecutor().AnalyzeCode(code, "Broken"));
    }
}
