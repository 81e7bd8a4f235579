/*
 * Supplies the Hyperlink inlines that show property values. It takes any cached hyperlink when one
 * is left and otherwise creates one. Either way the hyperlink is configured with the value, the
 * shared style and the click handler, then moved into the displayed set. Because hyperlinks are
 * reused, configuration has to reset every part a previous use could have left behind.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using VALVINOR.Logic;
using UI.LocalizationUI;

namespace UI.Controls.Flowchart.StepRepresentationItemFactories;

internal sealed class HyperlinkFactory : RepresentationItemFactory<Hyperlink>
{
    private const string FlowchartHyperlinkStyle = "FlowchartHyperlinkStyle";

    internal HyperlinkFactory()
    {
    }

    internal Hyperlink GetCachedHyperlinkOrCreateNew(StepPropertyValue propertyValue, EventHandler<RoutedEventArgs> hyperlinkClickHandler)
    {
        // The cache is a HashSet, so which cached hyperlink comes back first is unspecified. Any
        // of them is fine, because all of its state is rewritten below.
        Hyperlink propertyValueHyperlink = _cachedItems.FirstOrDefault();

        if (propertyValueHyperlink is null)
        {
            propertyValueHyperlink = CreateHyperlink(propertyValue, hyperlinkClickHandler);
        }
        else
        {
            ConfigureHyperlink(propertyValueHyperlink, propertyValue, hyperlinkClickHandler);
        }

        _displayedItems.Add(propertyValueHyperlink);
        _cachedItems.Remove(propertyValueHyperlink);

        return propertyValueHyperlink;
    }

    private Hyperlink CreateHyperlink(StepPropertyValue propertyValue, EventHandler<RoutedEventArgs> hyperlinkClickHandler)
    {
        var propertyValueHyperlink = new Hyperlink();

        ConfigureHyperlink(propertyValueHyperlink, propertyValue, hyperlinkClickHandler);

        return propertyValueHyperlink;
    }

    private void ConfigureHyperlink(Hyperlink hyperlink, StepPropertyValue propertyValue, EventHandler<RoutedEventArgs> hyperlinkClickHandler)
    {
        // The property value becomes the DataContext, which is how the click handler and the style
        // can reach the value behind the link.
        hyperlink.DataContext = propertyValue;
        // FindResource throws when the application has no resource with this key.
        hyperlink.Style = (Style)Application.Current.FindResource(FlowchartHyperlinkStyle);

        // Keeps exactly one Run as the link's first inline. Anything else found there is cleared
        // and replaced, so a reused link holds only its value text.
        if (hyperlink.Inlines.FirstOrDefault() is not Run hyperlinkRun)
        {
            hyperlinkRun = new Run();

            hyperlink.Inlines.Clear();
            hyperlink.Inlines.Add(hyperlinkRun);
        }

        // A null or empty value representation shows the localized UIElements.Empty text instead,
        // so the link always has something to click.
        hyperlinkRun.Text = string.IsNullOrEmpty(propertyValue.ValueRepresentation) ? UIElements.Empty : propertyValue.ValueRepresentation;

        // Removing before adding keeps a reused hyperlink from collecting a second subscription to
        // the same handler. The weak event manager subscribes without the hyperlink holding the
        // handler's target strongly.
        WeakEventManager<Hyperlink, RoutedEventArgs>.RemoveHandler(hyperlink, "Click", hyperlinkClickHandler);
        WeakEventManager<Hyperlink, RoutedEventArgs>.AddHandler(hyperlink, "Click", hyperlinkClickHandler);
    }
}
