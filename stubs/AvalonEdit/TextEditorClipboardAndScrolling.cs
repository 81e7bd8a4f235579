// Stands in for AvalonEdit's TextEditor.Paste() and its scroll bar visibility properties.
using System.Windows.Controls;

namespace ICSharpCode.AvalonEdit
{
    public partial class TextEditor
    {
        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => ScrollViewer.GetHorizontalScrollBarVisibility(TextArea);
            set => ScrollViewer.SetHorizontalScrollBarVisibility(TextArea, value);
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => ScrollViewer.GetVerticalScrollBarVisibility(TextArea);
            set => ScrollViewer.SetVerticalScrollBarVisibility(TextArea, value);
        }

        /// <summary>Pastes the clipboard text at the caret.</summary>
        public void Paste() => TextArea.Paste();
    }
}
