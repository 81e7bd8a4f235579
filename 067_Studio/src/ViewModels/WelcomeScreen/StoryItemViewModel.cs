using System;
using System.Reactive;
using ReactiveUI;

namespace Studio.ViewModels.WelcomeScreen
{
	public enum StoryItemTypes
	{
		File,
		Project,
	}

	/// <summary>
	/// A recently opened script or project on the welcome screen. OpenFile yields its path and
	/// DeleteStoryItemCommand the item itself; the welcome screen acts on both.
	/// </summary>
	public class StoryItemViewModel : ReactiveObject
	{
		private string _catalog;

		public StoryItemViewModel(StoryItemTypes type, string fullPath, DateTime openDateTime)
		{
			Type = type;
			FullPath = fullPath;
			Name = System.IO.Path.GetFileName(fullPath);
			CatalogFullPath = System.IO.Path.GetDirectoryName(fullPath) ?? string.Empty;
			_catalog = CatalogFullPath;
			OpenDateTime = openDateTime;
			OpenFile = ReactiveCommand.Create(() => FullPath);
			DeleteStoryItemCommand = ReactiveCommand.Create(() => this);
		}

		public StoryItemTypes Type { get; }

		public string FullPath { get; }

		public string Name { get; }

		public string CatalogFullPath { get; }

		/// <summary>The folder as shown: shortened from the left to the width the view has.</summary>
		public string Catalog
		{
			get => _catalog;
			private set => this.RaiseAndSetIfChanged(ref _catalog, value);
		}

		public DateTime OpenDateTime { get; }

		public ReactiveCommand<Unit, string> OpenFile { get; }

		public ReactiveCommand<Unit, StoryItemViewModel> DeleteStoryItemCommand { get; }

		/// <summary>
		/// Fits the folder into maxLength characters, keeping its end: "C:\a\b\c\d" at 7 gives "...\c\d".
		/// </summary>
		public void UpdateCatalogLength(int maxLength)
		{
			const string ellipsis = "...";
			Catalog = CatalogFullPath.Length <= maxLength || maxLength <= ellipsis.Length
				? CatalogFullPath
				: ellipsis + CatalogFullPath[^(maxLength - ellipsis.Length)..];
		}
	}
}
