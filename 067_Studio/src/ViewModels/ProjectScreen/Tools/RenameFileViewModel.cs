using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using ReactiveUI;

namespace Studio.ViewModels.ProjectScreen.Tools
{
	/// <summary>The rename dialog of a project file; Rename yields the new full path (same folder, valid, free name).</summary>
	public class RenameFileViewModel : ReactiveObject
	{
		private readonly string _filePath;
		private string _newFileName;

		public RenameFileViewModel(string filePath, bool isScript)
		{
			_filePath = filePath;
			IsScript = isScript;
			FileToRename = Path.GetFileName(filePath);
			_newFileName = FileToRename;
			Rename = ReactiveCommand.Create(() => NewFilePath, this.WhenAnyValue(x => x.NewFileName).Select(IsValid));
		}

		public string FileToRename { get; }

		public bool IsScript { get; }

		public string NewFileName
		{
			get => _newFileName;
			set => this.RaiseAndSetIfChanged(ref _newFileName, value);
		}

		/// <summary>A script keeps its extension when the new name has none.</summary>
		public string NewFilePath
		{
			get
			{
				var name = NewFileName.Trim();
				if (IsScript && !Path.HasExtension(name))
					name += Path.GetExtension(_filePath);
				return Path.Combine(Path.GetDirectoryName(_filePath)!, name);
			}
		}

		public ReactiveCommand<Unit, string> Rename { get; }

		private bool IsValid(string name) =>
			!string.IsNullOrWhiteSpace(name)
			&& name.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
			&& name.Trim() != FileToRename
			&& !File.Exists(NewFilePath);
	}
}
