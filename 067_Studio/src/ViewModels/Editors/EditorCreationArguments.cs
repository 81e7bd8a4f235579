using Studio.ViewModels.ProjectScreen;
using VALVINOR.Engine;
using VALVINOR.Logic;

namespace Studio.ViewModels.Editors
{
	/// <summary>What an editor opens on: the property, its step, the script document (for undo) and the step's context.</summary>
	public record EditorCreationArguments(StepPropertyValue StepPropertyValue, AbstractStep Step, ScriptDocumentViewModel ScriptDocument, Context ScriptContext);
}
