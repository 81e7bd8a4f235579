using System.Windows.Media;

namespace UI.Controls.Flowchart.Virtualization;

/// <summary>
/// Makes and takes back the visuals a VirtualContainer shows for its data objects.
/// </summary>
public interface IVisualFactory
{
    Visual Realize(object item);

    bool Virtualize(Visual visual);

    Visual RemoveCachedItem(object item);
}
