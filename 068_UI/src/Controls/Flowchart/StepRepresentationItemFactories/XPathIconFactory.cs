using System.Linq;
using System.Windows;
using System.Windows.Documents;
using UI.Styles;

namespace UI.Controls.Flowchart.StepRepresentationItemFactories;

/// <summary>
/// Hands out inline icons marking a value with an element selector (XPath); the caller sets the
/// screenshot tooltip.
/// </summary>
internal sealed class XPathIconFactory : RepresentationItemFactory<InlineUIContainer>
{
    internal XPathIconFactory()
    {
    }

    internal InlineUIContainer GetCachedXPathIconOrCreateNew()
    {
        InlineUIContainer container = _cachedItems.FirstOrDefault();

        if (container is null)
        {
            var icon = new PathIcon();
            icon.SetResourceReference(FrameworkElement.StyleProperty, Icons.TargetIconStyle);
            container = new InlineUIContainer(icon) { BaselineAlignment = BaselineAlignment.Center };
        }

        _displayedItems.Add(container);
        _cachedItems.Remove(container);

        return container;
    }
}
