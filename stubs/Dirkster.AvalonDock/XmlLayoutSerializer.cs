// Stands in for AvalonDock.Layout.Serialization.XmlLayoutSerializer: saves which anchorables (by ContentId) sit in
// which pane, visible and selected, and puts them back so on load.
using System.Xml.Linq;

namespace AvalonDock.Layout.Serialization
{
    public class XmlLayoutSerializer
    {
        private readonly DockingManager _manager;

        public XmlLayoutSerializer(DockingManager manager) => _manager = manager;

        public DockingManager Manager => _manager;

        public void Serialize(string filepath)
        {
            var panes = _manager.Layout.Descendents().OfType<ILayoutContainer>().Where(c => c.Children.OfType<LayoutAnchorable>().Any()).ToList();
            new XDocument(new XElement("LayoutRoot",
                panes.Select((pane, index) => new XElement(pane.GetType().Name, new XAttribute("Index", index),
                    pane.Children.OfType<LayoutAnchorable>().Select(a => new XElement("LayoutAnchorable",
                        new XAttribute("ContentId", a.ContentId ?? string.Empty),
                        new XAttribute("IsVisible", a.IsVisible),
                        new XAttribute("IsSelected", a.IsSelected))))))).Save(filepath);
        }

        /// <summary>Throws (XmlException, FormatException) when the file is not a saved layout.</summary>
        public void Deserialize(string filepath)
        {
            var root = XDocument.Load(filepath).Root ?? throw new FormatException("The layout file is empty.");
            var panes = _manager.Layout.Descendents().OfType<ILayoutContainer>().Where(c => c.Children.OfType<LayoutAnchorable>().Any()).ToList();
            var anchorables = _manager.Layout.Descendents().OfType<LayoutAnchorable>().ToList();

            foreach (var paneElement in root.Elements())
            {
                var index = (int)paneElement.Attribute("Index")!;
                var pane = index < panes.Count ? panes[index] : null;
                foreach (var element in paneElement.Elements("LayoutAnchorable"))
                {
                    var anchorable = anchorables.FirstOrDefault(a => a.ContentId == (string?)element.Attribute("ContentId"));
                    if (anchorable is null) continue;
                    if (pane is LayoutGroup<LayoutAnchorable> group && anchorable.Parent != pane)
                    {
                        anchorable.Parent?.RemoveChild(anchorable);
                        group.Children.Add(anchorable);
                    }

                    anchorable.IsVisible = (bool)element.Attribute("IsVisible")!;
                    anchorable.IsSelected = (bool)element.Attribute("IsSelected")!;
                }
            }
        }
    }
}
