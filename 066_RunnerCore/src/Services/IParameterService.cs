/*
 * Declares loading, saving and defaulting of project parameters kept under a contact folder, with
 * both synchronous and asynchronous forms of load and save.
 */
using Runner.Core.Models.Parameters;
using System;
using System.Threading.Tasks;

namespace Runner.Core.Services;

public interface IParameterService
{
	/// <summary>
	/// Asynchronously turns an expression string into a DateTime.
	/// </summary>
	Task<DateTime> GetDateTimeFromExpressionAsync(string expression);
	/// <summary>
	/// Takes a parameters object and returns one with default values applied.
	/// </summary>
	ProjectParameters InitDefaultValues(ProjectParameters parametersProject);
	Task<string> GetParameterStringForRobotAsync(string contactFolderPath);
	bool ProjectHasParameter(string contactFolderPath);
	/// <summary>
	/// collectionName is optional and defaults to null when omitted; the same holds for the other
	/// load and save members.
	/// </summary>
	Task<ProjectParameters> LoadParametersAsync(string contactFolderPath, string collectionName = null);
	ProjectParameters LoadParameters(string contactFolderPath, string collectionName = null);
	void SaveParameters(string contactFolderPath, ProjectParameters projectParameters, string collectionName = null);
	Task SaveParametersAsync(string contactFolderPath, ProjectParameters projectParameters, string collectionName = null);
	/// <summary>
	/// Reads from a project path rather than a contact folder.
	/// </summary>
	Task<ProjectParameters> ReadParametrsFromProjectAsync(string projectPath);
}
