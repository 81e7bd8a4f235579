using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Enums;
using Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces;

namespace Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Enums
{
	public enum ParameterOrientation
	{
		In,
		Out,
	}
}

namespace Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate.Interfaces
{
	/// <summary>An activity parameter of the generated project.</summary>
	public record ActivityParameter(string Name, Type Type, ParameterOrientation Orientation);

	public interface ISolutionGenerator
	{
		/// <summary>Writes folder/name.sln, folder/name/name.csproj and the activity class; returns the .sln path.</summary>
		string Generate(string folder, string activityName, IEnumerable<ActivityParameter> parameters);
	}
}

namespace Studio.ViewModels.ProjectScreen.Tools.ProjectVSTemplate
{
	/// <summary>
	/// Generates a Visual Studio solution with a class library holding one activity (an Activity subclass whose
	/// properties are the parameters, out ones marked IsOut) that references the engine assembly Studio runs on.
	/// </summary>
	public class SolutionGenerator : ISolutionGenerator
	{
		public string Generate(string folder, string activityName, IEnumerable<ActivityParameter> parameters)
		{
			var projectFolder = Path.Combine(folder, activityName);
			Directory.CreateDirectory(projectFolder);
			var engine = typeof(VALVINOR.Core.Activity).Assembly;
			var projectGuid = Guid.NewGuid().ToString("B").ToUpperInvariant();

			File.WriteAllText(Path.Combine(projectFolder, activityName + ".csproj"),
$@"<Project Sdk=""Microsoft.NET.Sdk"">
  <PropertyGroup>
    <TargetFramework>net10.0</TargetFramework>
    <Nullable>disable</Nullable>
  </PropertyGroup>
  <ItemGroup>
    <Reference Include=""{engine.GetName().Name}"">
      <HintPath>{engine.Location}</HintPath>
    </Reference>
  </ItemGroup>
</Project>
");

			var code = new StringBuilder();
			code.AppendLine("using VALVINOR.Core;")
				.AppendLine("using VALVINOR.Core.Attributes;")
				.AppendLine()
				.AppendLine($"namespace {activityName}")
				.AppendLine("{")
				.AppendLine($"    [ScreenName(\"{activityName}\")]")
				.AppendLine($"    public class {activityName} : Activity")
				.AppendLine("    {");
			foreach (var parameter in parameters)
			{
				if (parameter.Orientation == ParameterOrientation.Out)
					code.AppendLine("        [IsOut]");
				code.AppendLine($"        public {parameter.Type.FullName!.Replace('+', '.')} {parameter.Name} {{ get; set; }}").AppendLine();
			}

			code.AppendLine("        public override void Execute(int? optionID)")
				.AppendLine("        {")
				.AppendLine("        }")
				.AppendLine("    }")
				.AppendLine("}");
			File.WriteAllText(Path.Combine(projectFolder, activityName + ".cs"), code.ToString());

			var solutionPath = Path.Combine(folder, activityName + ".sln");
			File.WriteAllText(solutionPath,
$@"Microsoft Visual Studio Solution File, Format Version 12.00
Project(""{{9A19103F-16F7-4668-BE54-9A1E7A4F7556}}"") = ""{activityName}"", ""{activityName}\{activityName}.csproj"", ""{projectGuid}""
EndProject
");
			return solutionPath;
		}
	}
}
