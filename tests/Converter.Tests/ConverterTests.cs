using UIPathConverter.UIPathStructure.Enums;
using VALVINOR.Core.Base;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;
using WWFConverter.EVVIVIO_Converter;
using WWFConverter.UIPathParser;
using WWFConverter.UIPathParser.ParsingResult.Impl;
using Xunit;

namespace Converter.Tests
{
    public class ConverterTests : IDisposable
    {
        private const string Head = @"<Activity x:Class=""{0}"" xmlns=""http://schemas.microsoft.com/netfx/2009/xaml/activities""
  xmlns:scg=""clr-namespace:System.Collections.Generic;assembly=mscorlib"" xmlns:ui=""http://schemas.uipath.com/workflow/activities""
  xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"">";

        private const string MainXaml = @"
  <x:Members><x:Property Name=""in_Name"" Type=""InArgument(x:String)"" /></x:Members>
  <TextExpression.NamespacesForImplementation><scg:List x:TypeArguments=""x:String""><x:String>System</x:String></scg:List></TextExpression.NamespacesForImplementation>
  <Sequence DisplayName=""Main"">
    <Sequence.Variables>
      <Variable x:TypeArguments=""x:Int32"" Name=""count"" Default=""1"" />
      <Variable x:TypeArguments=""x:String"" Name=""greeting"" />
    </Sequence.Variables>
    <Assign DisplayName=""Greet"">
      <Assign.To><OutArgument x:TypeArguments=""x:String"">[greeting]</OutArgument></Assign.To>
      <Assign.Value><InArgument x:TypeArguments=""x:String"">[""Hello "" &amp; in_Name]</InArgument></Assign.Value>
    </Assign>
    <If Condition=""[count &lt;&gt; 0 AndAlso Not String.IsNullOrEmpty(greeting)]"" DisplayName=""Check"">
      <If.Then>
        <Assign>
          <Assign.To><OutArgument x:TypeArguments=""x:Int32"">[count]</OutArgument></Assign.To>
          <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[count Mod 2]</InArgument></Assign.Value>
        </Assign>
      </If.Then>
    </If>
    <ui:MessageBox Text=""[greeting]"" DisplayName=""Show"" />
  </Sequence>
</Activity>";

        private const string FlowXaml = @"
  <Flowchart DisplayName=""Flow"">
    <Flowchart.Variables><Variable x:TypeArguments=""x:Int32"" Name=""n"" Default=""5"" /></Flowchart.Variables>
    <Flowchart.StartNode><x:Reference>__ReferenceID0</x:Reference></Flowchart.StartNode>
    <FlowStep x:Name=""__ReferenceID0"">
      <Assign DisplayName=""Double"">
        <Assign.To><OutArgument x:TypeArguments=""x:Int32"">[n]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[n * 2]</InArgument></Assign.Value>
      </Assign>
      <FlowStep.Next>
        <FlowDecision x:Name=""__ReferenceID1"" Condition=""[n &gt; 5]"" DisplayName=""Big?"">
          <FlowDecision.True>
            <FlowStep x:Name=""__ReferenceID2""><ui:LogMessage Message=""[n.ToString]"" /></FlowStep>
          </FlowDecision.True>
        </FlowDecision>
      </FlowStep.Next>
    </FlowStep>
  </Flowchart>
</Activity>";

        private readonly string _root = Directory.CreateTempSubdirectory("converter-tests").FullName;

        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public async Task ConvertsProjectAndReadsItBack()
        {
            var source = Directory.CreateDirectory(Path.Combine(_root, "source")).FullName;
            File.WriteAllText(Path.Combine(source, "project.json"),
                @"{""name"":""Demo"",""description"":""Sample"",""schemaVersion"":""4.0"",""main"":""Main.xaml"",""expressionLanguage"":""VisualBasic""}");
            File.WriteAllText(Path.Combine(source, "Main.xaml"), string.Format(Head, "Main") + MainXaml);
            Directory.CreateDirectory(Path.Combine(source, "Sub"));
            File.WriteAllText(Path.Combine(source, "Sub", "Flow.xaml"), string.Format(Head, "Flow") + FlowXaml);
            Directory.CreateDirectory(Path.Combine(source, "Data"));
            File.WriteAllText(Path.Combine(source, "Data", "data.txt"), "x");

            // As 040's MainViewModel: parse, then convert into a subfolder named after the project.
            var parsed = await UIPathParser.ParseFromFileAsync(Path.Combine(source, "project.json"),
                new UIPathParsingSettings(null, ExpressionLanguage.CSharp, false));
            var target = Path.Combine(_root, "out", ((ProjectParsingResult)parsed).ProjectName);
            EVVIVIOConverter.ConvertInDirectory(target, new ConverterSettings(parsed, null, true, false));

            Assert.Equal(new[] { "ui:LogMessage", "ui:MessageBox" }, parsed.NotDetectedActivities.Select(a => a.ActivityName).OrderBy(x => x));
            Assert.Equal(2, parsed.ScriptsInformation.Count);

            var project = new FileSaver(Path.Combine(target, "project.pixproj")).ReadProject(out var projectError);
            Assert.Null(projectError);
            Assert.Equal("Demo", project.Name);
            Assert.Equal(new[] { "Data/data.txt", "Main.evvivio", "Sub/Flow.evvivio" }, project.Files.Select(f => f.Path.Replace('\\', '/')).OrderBy(x => x));
            Assert.True(project.Files.Single(f => f.IsMain).Path.EndsWith("Main.evvivio"));

            var main = new FileSaver(Path.Combine(target, "Main.evvivio")).ReadScript(out var mainError);
            Assert.Null(mainError);
            var steps = main.Logic.Childs;
            var greet = steps.OfType<ExecutableStep>().Single(s => s.Text == "Greet");
            Assert.Equal("greeting", Expression(greet, "To"));
            Assert.Equal("\"Hello \" + in_Name", Expression(greet, "Value"));
            var check = steps.OfType<ExecutableStep>().Single(s => s.ActivityType == typeof(If));
            Assert.Equal("count != 0 && !string.IsNullOrEmpty(greeting)", Expression(check, "Condition"));
            Assert.Equal("count % 2", Expression(check.Childs[0].Childs.OfType<ExecutableStep>().Single(), "Value"));
            Assert.Contains(steps.OfType<CommentStep>(), c => c.Text.Contains("NAME: ui:MessageBox"));

            var flow = new FileSaver(Path.Combine(target, "Sub", "Flow.evvivio")).ReadScript(out var flowError);
            Assert.Null(flowError);
            var decision = flow.Logic.Childs.OfType<ExecutableStep>().Single(s => s.ActivityType == typeof(If));
            Assert.Equal("n > 5", Expression(decision, "Condition"));
            Assert.Contains(decision.Childs[0].Childs.OfType<CommentStep>(), c => c.Text.Contains("NAME: ui:LogMessage"));
        }

        [Fact]
        public async Task ConvertedWorkflowDeclaresItsVariablesAndRuns()
        {
            File.WriteAllText(Path.Combine(_root, "project.json"), @"{""name"":""Run"",""description"":"""",""schemaVersion"":""4.0"",""main"":""Main.xaml""}");
            File.WriteAllText(Path.Combine(_root, "Main.xaml"), string.Format(Head, "Main") + @"
  <Sequence DisplayName=""Main"">
    <Sequence.Variables>
      <Variable x:TypeArguments=""x:Int32"" Name=""i"" Default=""0"" />
      <Variable x:TypeArguments=""x:String"" Name=""text"" Default=""[&quot;n&quot;]"" />
      <Variable x:TypeArguments=""x:Boolean"" Name=""big"" />
    </Sequence.Variables>
    <While Condition=""[i &lt; 3]"">
      <Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[i]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[i + 5]</InArgument></Assign.Value></Assign>
    </While>
    <If Condition=""[i &gt; 3]"">
      <If.Then><Assign><Assign.To><OutArgument x:TypeArguments=""x:String"">[text]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:String"">[text &amp; i.ToString()]</InArgument></Assign.Value></Assign></If.Then>
      <If.Else><Assign><Assign.To><OutArgument x:TypeArguments=""x:Boolean"">[big]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:Boolean"">[True]</InArgument></Assign.Value></Assign></If.Else>
    </If>
  </Sequence>
</Activity>");
            var parsed = await UIPathParser.ParseFromFileAsync(Path.Combine(_root, "project.json"),
                new UIPathParsingSettings(null, ExpressionLanguage.CSharp, false));
            var target = Path.Combine(_root, "out");
            EVVIVIOConverter.ConvertInDirectory(target, new ConverterSettings(parsed, null, true, false));

            var run = await RobotRun.RunAsync(new FileSaver(Path.Combine(target, "Main.evvivio")).ReadScript(out _));

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal(("5", "n5", "False"), (run.Variables["i"], run.Variables["text"], run.Variables["big"]));
        }

        [Fact]
        public async Task FlowchartDecisionLoopingBackRunsTheLoop()
        {
            // Without comments the loop's target is the first step the converter adds for it.
            var run = await ConvertAndRunAsync(@"
  <Flowchart>
    <Flowchart.Variables>
      <Variable x:TypeArguments=""x:Int32"" Name=""n"" Default=""0"" />
      <Variable x:TypeArguments=""x:Int32"" Name=""done"" Default=""0"" />
    </Flowchart.Variables>
    <Flowchart.StartNode><x:Reference>__ReferenceID0</x:Reference></Flowchart.StartNode>
    <FlowStep x:Name=""__ReferenceID0"">
      <Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[n]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[n + 1]</InArgument></Assign.Value></Assign>
      <FlowStep.Next>
        <FlowDecision x:Name=""__ReferenceID1"" Condition=""[n &lt; 5]"">
          <FlowDecision.True><x:Reference>__ReferenceID0</x:Reference></FlowDecision.True>
          <FlowDecision.False>
            <FlowStep x:Name=""__ReferenceID2"">
              <Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[done]</OutArgument></Assign.To>
                <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[n * 10]</InArgument></Assign.Value></Assign>
            </FlowStep>
          </FlowDecision.False>
        </FlowDecision>
      </FlowStep.Next>
    </FlowStep>
  </Flowchart>
</Activity>", false);

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal(("5", "50"), (run.Variables["n"], run.Variables["done"]));
        }

        [Fact]
        public async Task FlowchartSwitchBranchLoopingBackRunsTheLoop()
        {
            // The loop's target is the first step of a switch branch, converted without comments.
            var run = await ConvertAndRunAsync(@"
  <Flowchart>
    <Flowchart.Variables>
      <Variable x:TypeArguments=""x:String"" Name=""s"" Default=""k"" />
      <Variable x:TypeArguments=""x:Int32"" Name=""n"" Default=""0"" />
      <Variable x:TypeArguments=""x:Int32"" Name=""done"" Default=""0"" />
    </Flowchart.Variables>
    <Flowchart.StartNode><x:Reference>__ReferenceID0</x:Reference></Flowchart.StartNode>
    <FlowSwitch x:TypeArguments=""x:String"" x:Name=""__ReferenceID0"" Expression=""[s]"">
      <FlowStep x:Key=""k"" x:Name=""__ReferenceID1"">
        <Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[n]</OutArgument></Assign.To>
          <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[n + 1]</InArgument></Assign.Value></Assign>
        <FlowStep.Next>
          <FlowDecision x:Name=""__ReferenceID2"" Condition=""[n &lt; 3]"">
            <FlowDecision.True><x:Reference>__ReferenceID1</x:Reference></FlowDecision.True>
            <FlowDecision.False>
              <FlowStep x:Name=""__ReferenceID3"">
                <Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[done]</OutArgument></Assign.To>
                  <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[n * 10]</InArgument></Assign.Value></Assign>
              </FlowStep>
            </FlowDecision.False>
          </FlowDecision>
        </FlowStep.Next>
      </FlowStep>
    </FlowSwitch>
  </Flowchart>
</Activity>", false);

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal(("3", "30"), (run.Variables["n"], run.Variables["done"]));
        }

        [Fact]
        public async Task PlainStringAndBooleanDefaultsAreLiterals()
        {
            var run = await ConvertAndRunAsync(@"
  <Sequence>
    <Sequence.Variables>
      <Variable x:TypeArguments=""x:String"" Name=""text"" Default=""hello"" />
      <Variable x:TypeArguments=""x:Boolean"" Name=""flag"" Default=""True"" />
    </Sequence.Variables>
  </Sequence>
</Activity>", true);

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal(("hello", "True"), (run.Variables["text"], run.Variables["flag"]));
        }

        [Fact]
        public async Task BooleanLiteralsStringSwitchKeysAndBracketedArgumentDefaultsAreCSharp()
        {
            var run = await ConvertAndRunAsync(@"
  <x:Members>
    <x:Property Name=""in_Flag"" Type=""InArgument(x:Boolean)"" />
    <x:Property Name=""in_Sum"" Type=""InArgument(x:Int32)"" />
  </x:Members>
  <Flowchart>
    <Flowchart.Variables>
      <Variable x:TypeArguments=""x:String"" Name=""s"" Default=""b"" />
      <Variable x:TypeArguments=""x:Boolean"" Name=""hit"" />
    </Flowchart.Variables>
    <Flowchart.StartNode><x:Reference>__ReferenceID0</x:Reference></Flowchart.StartNode>
    <FlowSwitch x:TypeArguments=""x:String"" x:Name=""__ReferenceID0"" Expression=""[s]"">
      <FlowStep x:Key=""a"" x:Name=""__ReferenceID1""><Assign><Assign.To><OutArgument x:TypeArguments=""x:String"">[s]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:String"">was a</InArgument></Assign.Value></Assign></FlowStep>
      <FlowStep x:Key=""b"" x:Name=""__ReferenceID2""><Assign><Assign.To><OutArgument x:TypeArguments=""x:Boolean"">[hit]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:Boolean"">True</InArgument></Assign.Value></Assign></FlowStep>
    </FlowSwitch>
  </Flowchart>
</Activity>", false, @" Main.in_Flag=""True"" Main.in_Sum=""[7 Mod 2 + 4]""");

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal(("True", "5", "b", "True"), (run.Variables["in_Flag"], run.Variables["in_Sum"], run.Variables["s"], run.Variables["hit"]));
        }

        [Fact]
        public async Task FlowSwitchWithCSharpValueExpressionTakesItsBranch()
        {
            var run = await ConvertAndRunAsync(@"
  <Flowchart>
    <Flowchart.Variables>
      <Variable x:TypeArguments=""x:String"" Name=""s"" Default=""b"" />
      <Variable x:TypeArguments=""x:Int32"" Name=""hit"" Default=""0"" />
    </Flowchart.Variables>
    <Flowchart.StartNode><x:Reference>__ReferenceID0</x:Reference></Flowchart.StartNode>
    <FlowSwitch x:TypeArguments=""x:String"" x:Name=""__ReferenceID0"">
      <FlowSwitch.Expression><mca:CSharpValue x:TypeArguments=""x:String"">s</mca:CSharpValue></FlowSwitch.Expression>
      <FlowStep x:Key=""a"" x:Name=""__ReferenceID1""><Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[hit]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[1]</InArgument></Assign.Value></Assign></FlowStep>
      <FlowStep x:Key=""b"" x:Name=""__ReferenceID2""><Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[hit]</OutArgument></Assign.To>
        <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[2]</InArgument></Assign.Value></Assign></FlowStep>
    </FlowSwitch>
  </Flowchart>
</Activity>", false, @" xmlns:mca=""clr-namespace:Microsoft.CSharp.Activities;assembly=System.Activities""");

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal("2", run.Variables["hit"]);
        }

        [Fact]
        public async Task IfWithLiteralConditionAttributeTakesItsBranch()
        {
            var run = await ConvertAndRunAsync(@"
  <Sequence>
    <Sequence.Variables>
      <Variable x:TypeArguments=""x:Int32"" Name=""a"" Default=""0"" />
      <Variable x:TypeArguments=""x:Int32"" Name=""b"" Default=""0"" />
    </Sequence.Variables>
    <If Condition=""True""><If.Then><Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[a]</OutArgument></Assign.To>
      <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[1]</InArgument></Assign.Value></Assign></If.Then></If>
    <If Condition=""False""><If.Else><Assign><Assign.To><OutArgument x:TypeArguments=""x:Int32"">[b]</OutArgument></Assign.To>
      <Assign.Value><InArgument x:TypeArguments=""x:Int32"">[2]</InArgument></Assign.Value></Assign></If.Else></If>
  </Sequence>
</Activity>", false);

            Assert.True(run.Errors.Count == 0, run.ToString());
            Assert.Equal(("1", "2"), (run.Variables["a"], run.Variables["b"]));
        }

        [Fact]
        public async Task FolderWithoutProjectJsonFails()
        {
            var error = await Assert.ThrowsAsync<FileNotFoundException>(() =>
                UIPathParser.ParseFromFileAsync(_root, new UIPathParsingSettings(null, ExpressionLanguage.CSharp, false)));
            Assert.Equal(Path.Combine(_root, "project.json"), error.FileName);
        }

        /// <summary>Converts a one-file project as 040 does and runs its main script as a robot; argumentDefaults are root attributes such as Main.in_X="1" or an xmlns declaration.</summary>
        private async Task<RobotRun> ConvertAndRunAsync(string mainXaml, bool addComments, string argumentDefaults = "")
        {
            File.WriteAllText(Path.Combine(_root, "project.json"), @"{""name"":""Run"",""description"":"""",""schemaVersion"":""4.0"",""main"":""Main.xaml""}");
            File.WriteAllText(Path.Combine(_root, "Main.xaml"), string.Format(Head, "Main").Replace("<Activity", "<Activity" + argumentDefaults) + mainXaml);
            var parsed = await UIPathParser.ParseFromFileAsync(Path.Combine(_root, "project.json"),
                new UIPathParsingSettings(null, ExpressionLanguage.CSharp, false));
            var target = Path.Combine(_root, "out");
            EVVIVIOConverter.ConvertInDirectory(target, new ConverterSettings(parsed, null, addComments, false));
            return await RobotRun.RunAsync(new FileSaver(Path.Combine(target, "Main.evvivio")).ReadScript(out _));
        }

        private static string Expression(ExecutableStep step, string property) =>
            step.PropertyValues.Single(v => v.PropertyName == property).Expression;
    }
}
