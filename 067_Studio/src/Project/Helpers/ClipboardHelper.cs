using System.Threading.Tasks;
using System.Windows;
using Studio.ViewModels.ProjectScreen;
using VALVINOR.Logic;

namespace Studio.Project.Helpers
{
	/// <summary>The clipboard formats Studio puts its own data in.</summary>
	public static class DataFormats
	{
		/// <summary>Copied steps (the XML of StepSerializer).</summary>
		public const string CopyStepFormat = StepSerializer.ClipboardFormat;
	}

	public static class ClipboardHelper
	{
		/// <summary>Fresh copies of the steps on the clipboard; null when it holds none.</summary>
		public static Task<AbstractStep[]?> GetSteps() =>
			Task.FromResult(Clipboard.GetData(DataFormats.CopyStepFormat) is string text ? StepSerializer.Deserialize(text) : null);
	}
}
