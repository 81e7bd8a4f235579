// Stands in for AvalonEdit's TextView (ICSharpCode.AvalonEdit.Rendering): the text area's view, redrawn when
// the highlighting rules change; VisualLinesChanged tells listeners that it was redrawn.
using System;
using ICSharpCode.AvalonEdit.Rendering;

namespace ICSharpCode.AvalonEdit.Editing
{
    public partial class TextArea
    {
        private TextView _textView;

        public TextView TextView => _textView ??= new TextView(this);
    }
}

namespace ICSharpCode.AvalonEdit.Rendering
{
    public class TextView
    {
        private readonly System.Windows.UIElement _area;

        public TextView(System.Windows.UIElement area) => _area = area;

        public event EventHandler VisualLinesChanged;

        public void Redraw()
        {
            _area.InvalidateVisual();
            VisualLinesChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
