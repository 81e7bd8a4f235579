using System.Collections.Generic;
using ReactiveUI;
using VALVINOR.Core;

namespace Studio.ViewModels.DragDrop
{
	/// <summary>The activities offered for a dropped file; the one picked (SelectedActivity) becomes the step.</summary>
	public class FileDropSuggestionsViewModel : ReactiveObject
	{
		private Activity? _selectedActivity;

		public FileDropSuggestionsViewModel(string fileName, IReadOnlyList<Activity> activities)
		{
			FileName = fileName;
			Activities = activities;
		}

		public string FileName { get; }

		public IReadOnlyList<Activity> Activities { get; }

		public Activity? SelectedActivity
		{
			get => _selectedActivity;
			set => this.RaiseAndSetIfChanged(ref _selectedActivity, value);
		}
	}
}
