// Stands in for RoslynPad's RoslynCodeEditor.ToolTipColor (the background of its quick-info tooltips).
using System.Windows.Media;

namespace RoslynPad.Editor
{
    public partial class RoslynCodeEditor
    {
        public Brush? ToolTipColor { get; set; }
    }
}
