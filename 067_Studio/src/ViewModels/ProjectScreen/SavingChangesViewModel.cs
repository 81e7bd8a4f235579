using ReactiveUI;

namespace Studio.ViewModels.ProjectScreen
{
	/// <summary>The save-changes dialog for a file: its window's result is true to save, false to discard, null to cancel.</summary>
	public class SavingChangesViewModel : ReactiveObject
	{
		public SavingChangesViewModel(string fileName) => FileName = fileName;

		public string FileName { get; }
	}
}
