/*
 * Fills a step's tooltip text block from the step's representation template. In that template,
 * "[Name]" placeholders are replaced by hyperlinks to the matching property values, and the text
 * around them is kept as plain runs. Values with a screenshot also get an icon whose tooltip shows
 * the image. Like the main-line builder, it recycles its own runs, hyperlinks and icons through
 * private factories, so every rebuild reuses the inlines of the previous one after clearing the
 * text block.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VALVINOR.Logic;
using UI.AttachedProperties;
using UI.Controls.Flowchart.StepRepresentationItemFactories;

namespace UI.Controls.Flowchart;

internal sealed class ToolTipRepresentationBuilder : RepresentationBuilder
{    
    private readonly EventHandler<RoutedEventArgs> _hyperlinkClickHandler;

    private readonly RunFactory _toolTipRunFactory;
    private readonly HyperlinkFactory _toolTipHyperlinkFactory;
    private readonly XPathIconFactory _toolTipXPathIconFactory;

    internal ToolTipRepresentationBuilder(FlowchartStepRepresentation representationControl, EventHandler<RoutedEventArgs> hyperlinkClickHandler)
        : base(representationControl)
    {
        _hyperlinkClickHandler = hyperlinkClickHandler;

        _toolTipRunFactory = new RunFactory();
        _toolTipHyperlinkFactory = new HyperlinkFactory();
        _toolTipXPathIconFactory = new XPathIconFactory();
    }

    internal bool IsToolTipEmpty { get; private set; }

    private TextBlock ToolTipTextBlock => _representationControl.ToolTipTextBlock;

    internal void FillTooltipTextBlock()
    {
        // Set first so that each early return below leaves the tooltip marked as empty.
        IsToolTipEmpty = true;

        if (Step is null || ToolTipTextBlock is null)
        {
            return;
        }

        _toolTipRunFactory.CacheAllDisplayedItems();
        _toolTipHyperlinkFactory.CacheAllDisplayedItems();
        _toolTipXPathIconFactory.CacheAllDisplayedItems();

        ToolTipTextBlock.Inlines.Clear();

        // A value passes when its property name appears anywhere in the template. Values are
        // ordered by the first position of that name, which gives the placeholders in
        // left-to-right order.
        var propertyValues = Step.PropertyValues
            .Where(spv => Step.Representation.Contains(spv.PropertyName))
            .OrderBy(spv => Step.Representation.IndexOf(spv.PropertyName));

        int propertyValuesCount = propertyValues.Count();

        BaselineAlignment baselineAlignment = (BaselineAlignment)ToolTipTextBlock.GetValue(TextBlockAttachedProperties.BaselineAlignmentProperty);

        // A template with no matching values is shown whole as a single plain run, so static
        // tooltip text still appears.
        if (propertyValuesCount == 0 && !string.IsNullOrEmpty(Step.Representation))
        {
            Run regularTextRun = _toolTipRunFactory.GetCachedRunOrCreateNew(Step.Representation, baselineAlignment);
                       
            ToolTipTextBlock.Inlines.Add(regularTextRun);

            IsToolTipEmpty = false;

            return;
        }

        // Position in the template just past the last placeholder consumed. Text between it and
        // the next placeholder becomes that value's leading plain run.
        int startSearchIndex = 0;

        for (int propertyValueIndex = 0; propertyValueIndex < propertyValuesCount; propertyValueIndex++)
        {
            StepPropertyValue propertyValue = propertyValues.ElementAt(propertyValueIndex);

            string representationString = Step.Representation;
            string placeholder = "[" + propertyValue.PropertyName + "]";

            // The search starts at the beginning of the template, not at startSearchIndex. A
            // placeholder found before the current position gives a negative length, and that
            // value is skipped by the check below.
            int propertyNameIndex = representationString.IndexOf(placeholder);

            int length = propertyNameIndex - startSearchIndex;

            // if the property name is present in the representation string at or after the search start then
            // add the regular text part between the property names and display the property value
            if (propertyNameIndex >= 0 && length >= 0)
            {
                string regularText = representationString.Substring(startSearchIndex, length);

                // For "Click [Target] after [Delay] s", "[Target]" at 6 gives the run "Click " and
                // moves the start to 14. "[Delay]" at 21 then gives " after " and moves the start
                // to 28, leaving " s" as the tail.
                startSearchIndex = propertyNameIndex + placeholder.Length;

                // if property value has XPathSettings with a screenshot, show the xpath icon
                if (propertyValue.XPathSettings is not null && !string.IsNullOrEmpty(propertyValue.XPathSettings.ScreenShotBase64))
                {
                    AddXPathToolTipPart(ToolTipTextBlock, propertyValue, regularText, baselineAlignment);
                }
                else
                {
                    AddRegularToolTipPart(ToolTipTextBlock, propertyValue, regularText, baselineAlignment);
                }

                // The tail is appended only when the last value in the ordering matched its
                // placeholder; otherwise the text after the last placeholder is not shown.
                if (propertyValueIndex == propertyValuesCount - 1)
                {
                    // append the tail of the representation string
                    regularText = representationString[startSearchIndex..];

                    // Adding a string makes the collection wrap it in a new Run, so the tail never
                    // comes from the run factory's cache.
                    ToolTipTextBlock.Inlines.Add(regularText);
                }
            }
        }

        // At this point a count of zero can only mean the template itself was empty.
        IsToolTipEmpty = propertyValuesCount == 0;
    }

    /// <summary>
    /// Adds, in order, the plain text before the placeholder, the screenshot icon, and then the
    /// value hyperlink. The screenshot is decoded into a new Image on every rebuild.
    /// </summary>
    private void AddXPathToolTipPart(TextBlock toolTipTextBlock, StepPropertyValue propertyValue, string regularText, BaselineAlignment baselineAlignment)
    {
        Run regularTextRun = _toolTipRunFactory.GetCachedRunOrCreateNew(regularText, baselineAlignment);

        Hyperlink propertyValueHyperlink = _toolTipHyperlinkFactory.GetCachedHyperlinkOrCreateNew(propertyValue, _hyperlinkClickHandler);

        InlineUIContainer xPathImageInlineContainer = _toolTipXPathIconFactory.GetCachedXPathIconOrCreateNew();

        xPathImageInlineContainer.ToolTip = GetImageFromBase64(propertyValue.XPathSettings.ScreenShotBase64);

        toolTipTextBlock.Inlines.Add(regularTextRun);
        toolTipTextBlock.Inlines.Add(xPathImageInlineContainer);
        toolTipTextBlock.Inlines.Add(propertyValueHyperlink);
    }

    /// <summary>
    /// Adds the plain text before the placeholder followed by the value hyperlink, with no icon.
    /// </summary>
    private void AddRegularToolTipPart(TextBlock toolTipTextBlock, StepPropertyValue propertyValue, string regularText, BaselineAlignment baselineAlignment)
    {
        Run regularTextRun = _toolTipRunFactory.GetCachedRunOrCreateNew(regularText, baselineAlignment);

        Hyperlink propertyValueHyperlink = _toolTipHyperlinkFactory.GetCachedHyperlinkOrCreateNew(propertyValue, _hyperlinkClickHandler);

        toolTipTextBlock.Inlines.Add(regularTextRun);
        toolTipTextBlock.Inlines.Add(propertyValueHyperlink);
    }
}
