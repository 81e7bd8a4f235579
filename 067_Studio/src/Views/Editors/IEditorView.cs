namespace Studio.Views.Editors
{
	/// <summary>The view of an editor window; ForceClose lets the window close without asking again.</summary>
	public interface IEditorView
	{
		bool ForceClose { get; set; }
	}
}
