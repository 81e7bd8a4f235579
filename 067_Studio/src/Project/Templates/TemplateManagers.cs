using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using VALVINOR;
using VALVINOR.Logic;
using VALVINOR.Logic.Savers;

namespace Studio.Project
{
	/// <summary>A script template: an .evvivio script whose steps a new script starts with (none for the empty template).</summary>
	public record ScriptTemplate(string Name, string Description, string? FilePath);

	/// <summary>A project template: a folder holding a project file and its scripts (none for the empty template).</summary>
	public record ProjectTemplate(string Name, string Description, string? DirectoryPath);

	public interface IScriptTemplateManager
	{
		IReadOnlyList<ScriptTemplate> GetTemplates();

		/// <summary>Writes a new script at scriptPath from the template and returns its path.</summary>
		string CreateScript(ScriptTemplate template, string scriptPath);
	}

	public interface IProjectTemplateManager
	{
		IReadOnlyList<ProjectTemplate> GetTemplates();

		/// <summary>Creates directory/name/name.pixproj (a project with a Main script, or the template's copy) and returns the project file path.</summary>
		string CreateProject(ProjectTemplate template, string directory, string name);
	}

	internal static class StudioFiles
	{
		public const string Extension = ".evvivio";
		public const string ProjectExtension = ".pixproj";

		/// <summary>The template that starts from nothing (an empty script, a project with an empty Main script).</summary>
		public const string EmptyTemplateName = "Empty";

		/// <summary>Templates shipped beside Studio and saved by the user, one folder each.</summary>
		public static readonly string TemplatesRoot = System.IO.Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "EVVIVIO", "Templates");
	}

	public class ScriptTemplateManager : IScriptTemplateManager
	{
		private readonly IFileSystem _fileSystem;

		public ScriptTemplateManager(IFileSystem fileSystem)
		{
			_fileSystem = fileSystem ?? new FileSystem();
		}

		private string Folder => _fileSystem.Path.Combine(StudioFiles.TemplatesRoot, "Scripts");

		public IReadOnlyList<ScriptTemplate> GetTemplates()
		{
			var templates = new List<ScriptTemplate> { new(StudioFiles.EmptyTemplateName, string.Empty, null) };
			if (_fileSystem.Directory.Exists(Folder))
				templates.AddRange(_fileSystem.Directory.GetFiles(Folder, "*" + StudioFiles.Extension)
					.OrderBy(f => f)
					.Select(f => new ScriptTemplate(_fileSystem.Path.GetFileNameWithoutExtension(f), string.Empty, f)));
			return templates;
		}

		public string CreateScript(ScriptTemplate template, string scriptPath)
		{
			var name = _fileSystem.Path.GetFileNameWithoutExtension(scriptPath);
			Script script;
			if (template.FilePath is null)
			{
				script = new ScriptBuilder().Build();
				script.Name = name;
			}
			else
			{
				script = new FileSaver(_fileSystem, template.FilePath).ReadScript(out var exception) ?? throw exception;
				script.Name = name;
			}

			var directory = _fileSystem.Path.GetDirectoryName(scriptPath);
			if (!string.IsNullOrEmpty(directory))
				_fileSystem.Directory.CreateDirectory(directory);
			new FileSaver(_fileSystem, scriptPath).Save(script);
			return scriptPath;
		}
	}

	public class ProjectTemplateManager : IProjectTemplateManager
	{
		private const string MainScriptName = "Main";

		private static string Folder => System.IO.Path.Combine(StudioFiles.TemplatesRoot, "Projects");

		public IReadOnlyList<ProjectTemplate> GetTemplates()
		{
			var templates = new List<ProjectTemplate> { new(StudioFiles.EmptyTemplateName, string.Empty, null) };
			if (Directory.Exists(Folder))
				templates.AddRange(Directory.GetDirectories(Folder).OrderBy(d => d)
					.Select(d => new ProjectTemplate(System.IO.Path.GetFileName(d), string.Empty, d)));
			return templates;
		}

		public string CreateProject(ProjectTemplate template, string directory, string name)
		{
			var projectDirectory = System.IO.Path.Combine(directory, name);
			Directory.CreateDirectory(projectDirectory);
			var projectPath = System.IO.Path.Combine(projectDirectory, name + StudioFiles.ProjectExtension);

			if (template.DirectoryPath is null)
			{
				var scriptPath = System.IO.Path.Combine(projectDirectory, MainScriptName + StudioFiles.Extension);
				new ScriptTemplateManager(new FileSystem()).CreateScript(new ScriptTemplate(MainScriptName, string.Empty, null), scriptPath);
				var project = new RobotizationProject(projectPath) { Name = name };
				project.AddFile(scriptPath);
				project.SetMainScript(System.IO.Path.GetRelativePath(projectDirectory, scriptPath));
				project.Save();
				return projectPath;
			}

			// The template folder is copied as is; its project file takes the new name.
			foreach (var file in Directory.GetFiles(template.DirectoryPath, "*", SearchOption.AllDirectories))
			{
				var target = System.IO.Path.Combine(projectDirectory, System.IO.Path.GetRelativePath(template.DirectoryPath, file));
				Directory.CreateDirectory(System.IO.Path.GetDirectoryName(target)!);
				File.Copy(file, target, false);
			}

			var copied = Directory.GetFiles(projectDirectory, "*" + StudioFiles.ProjectExtension)
				.Select(f => (path: f, project: new FileSaver(f).ReadProject(out _)))
				.FirstOrDefault(p => p.project != null);
			if (copied.project == null)
				throw new InvalidDataException(template.DirectoryPath);
			copied.project.Name = name;
			copied.project.RenameProjectFile(name);
			copied.project.Save();
			return copied.project.FilePath;
		}
	}
}
