/*
 * Builds a flowchart step's main line as a run of "Name: value" pairs separated by "; ". Each
 * value becomes a clickable hyperlink, and a value that carries a screenshot also gets an icon
 * whose tooltip shows that image. Every rebuild first moves the inlines shown by the previous
 * build back into the three factories' caches and then clears the text block. The same Run,
 * Hyperlink and icon objects are then reconfigured and reused instead of being created again. The
 * factories are private to each builder instance, so its reused inlines stay separate from those
 * of any other builder.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using VALVINOR.Logic;
using DynamicData;
using UI.AttachedProperties;
using UI.Controls.Flowchart.StepRepresentationItemFactories;

namespace UI.Controls.Flowchart;

internal sealed class PropertyValuePairRepresentationBuilder : RepresentationBuilder
{
    private const string PropertiesSeparator = "; ";

    /// <summary>
    /// Handed to every hyperlink this builder configures, so a click on any property value reaches
    /// the same handler.
    /// </summary>
    private readonly EventHandler<RoutedEventArgs> _hyperlinkClickHandler;

    private readonly RunFactory _mainRunFactory;
    private readonly HyperlinkFactory _mainHyperlinkFactory;
    private readonly XPathIconFactory _mainXPathIconFactory;

    internal PropertyValuePairRepresentationBuilder(FlowchartStepRepresentation representationControl, EventHandler<RoutedEventArgs> hyperlinkClickHandler)
        : base(representationControl)
    {
        _hyperlinkClickHandler = hyperlinkClickHandler;

        _mainRunFactory = new RunFactory();
        _mainHyperlinkFactory = new HyperlinkFactory();
        _mainXPathIconFactory = new XPathIconFactory();
    }

    internal bool IsRepresentationEmpty { get; private set; }

    private TextBlock TextBlock => _representationControl.MainTextBlock;

    internal void FillMainTextBlock()
    {
        if (Step is null || TextBlock is null)
        {
            return;
        }

        // Makes every inline shown by the last build available for reuse in this one, so the
        // factories only create new objects when this build needs more than last time.
        _mainRunFactory.CacheAllDisplayedItems();
        _mainHyperlinkFactory.CacheAllDisplayedItems();
        _mainXPathIconFactory.CacheAllDisplayedItems();

        // Detaches the previous inlines from the text block before the factories hand them out
        // again below.
        TextBlock.Inlines.Clear();

        // A value is kept when the step has no selected option, when its property defines no
        // options, or when the selected option id is among that property's options. The kept
        // values are ordered by the position of their property name in Step.Properties.
        IOrderedEnumerable<StepPropertyValue> propertyValues = Step.InPropertyValues
            .Where(spv => !Step.SelectedOptionId.HasValue || !spv.Property.Options.Any() || spv.Property.Options.Contains(Step.SelectedOptionId.Value))
            .OrderBy(spv => Step.Properties.Select(p => p.Name).IndexOf(spv.Property.Name));

        // The query is deferred, so this Count and each ElementAt in the loop run the filter and
        // sort again.
        int propertyValuesCount = propertyValues.Count();

        for (int index = 0; index < propertyValuesCount; index++)
        {
            StepPropertyValue propertyValue = propertyValues.ElementAt(index);
            // The separator goes only between pairs: three values give "A: x; B: y; C: z", with no
            // trailing separator.
            bool addSeparator = index < (propertyValuesCount - 1);

            // A value is shown with the screenshot icon only when it has XPath settings and a
            // non-empty base64 screenshot; otherwise it is shown as a plain key and hyperlink.
            if (propertyValue.XPathSettings is not null && !string.IsNullOrEmpty(propertyValue.XPathSettings.ScreenShotBase64))
            {
                AddXPathPropertyKeyValuePair(TextBlock, propertyValue, addSeparator);
            }
            else
            {
                AddRegularPropertyKeyValuePair(TextBlock, propertyValue, addSeparator);
            }
        }

        // True when no property value passed the option filter, including a step with no input
        // values.
        IsRepresentationEmpty = propertyValuesCount == 0;
    }

    private void AddXPathPropertyKeyValuePair(TextBlock textBlock, StepPropertyValue propertyValue, bool addSeparator)
    {
        string propertyKeyString = propertyValue.Property.ScreenName + ": ";
        // The key run takes the baseline alignment set on the text block through the attached
        // property, so reused runs follow the current setting.
        BaselineAlignment baselineAlignment = (BaselineAlignment)textBlock.GetValue(TextBlockAttachedProperties.BaselineAlignmentProperty);

        Run propertyKeyRun = _mainRunFactory.GetCachedRunOrCreateNew(propertyKeyString, baselineAlignment);
        Hyperlink propertyValueHyperlink = _mainHyperlinkFactory.GetCachedHyperlinkOrCreateNew(propertyValue, _hyperlinkClickHandler);
        InlineUIContainer xPathIconContainer = _mainXPathIconFactory.GetCachedXPathIconOrCreateNew();

        // The screenshot is decoded into a new Image on every build and placed on the icon's
        // tooltip, not on the text block itself.
        xPathIconContainer.ToolTip = GetImageFromBase64(propertyValue.XPathSettings.ScreenShotBase64);

        textBlock.Inlines.Add(propertyKeyRun);
        textBlock.Inlines.Add(xPathIconContainer);
        textBlock.Inlines.Add(propertyValueHyperlink);

        if (addSeparator)
        {
            textBlock.Inlines.Add(PropertiesSeparator);
        }
    }

    private void AddRegularPropertyKeyValuePair(TextBlock textBlock, StepPropertyValue propertyValue, bool addSeparator)
    {
        string propertyKeyString = propertyValue.Property.ScreenName + ": ";
        BaselineAlignment baselineAlignment = (BaselineAlignment)textBlock.GetValue(TextBlockAttachedProperties.BaselineAlignmentProperty);

        Run propertyKeyRun = _mainRunFactory.GetCachedRunOrCreateNew(propertyKeyString, baselineAlignment);
        Hyperlink propertyValueHyperlink = _mainHyperlinkFactory.GetCachedHyperlinkOrCreateNew(propertyValue, _hyperlinkClickHandler);

        textBlock.Inlines.Add(propertyKeyRun);
        textBlock.Inlines.Add(propertyValueHyperlink);

        if (addSeparator)
        {
            textBlock.Inlines.Add(PropertiesSeparator);
        }
    }
}
