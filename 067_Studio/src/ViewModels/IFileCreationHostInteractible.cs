using ReactiveUI;
using Studio.ViewModels.Creation;

namespace Studio.ViewModels
{
	/// <summary>A view model that opens the file-creation dialog; the output is whether a file was created.</summary>
	public interface IFileCreationHostInteractible
	{
		Interaction<FileCreationHostViewModel, bool> ShowFileCreationDialogInteraction { get; }
	}
}
