using VALVINOR.Enums;

namespace Studio.ViewModels.ProjectScreen.Panels
{
	/// <summary>An item of the parameters panel's runner type list: the runner type it sets on a parameter.</summary>
	public class RunnerTypeParameter
	{
		public ScriptParameterType scriptParameterType;
	}
}
