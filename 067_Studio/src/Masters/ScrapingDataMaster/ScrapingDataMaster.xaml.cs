/*
 * A wizard window that builds a scraping step from elements the user picks on screen. The public
 * SelectedProvider and RuntimerKind values decide which visual provider is used for picking and
 * which step type AbstractStep creates. Entering the first selection page opens a picker and
 * stores the parsed XPath settings. The second selection page refines those same settings from a
 * second pick. The finish page writes column definitions into an XML document, and Finish exposes
 * that document through XmlString as a quoted verbatim literal.
 */
using Gma.System.MouseKeyHook;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using Splat;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using VALVINOR.Logic;
using Studio.Assistive;
using Studio.Enums;
using System.Windows.Forms;
using UI.Windows;
using Studio.LocalizationUI;
using static Studio.Extensions.CircularLinkedList;
using System.Threading.Tasks;

namespace Studio.Masters.ScrapingDataMaster
{
    [Feature(Features.HideOldScraper, isEnabled: false)]
    public partial class ScrapingDataMaster : Window
    {
        /// <summary>
        /// When true, the finish page adds a column that reads the href attribute under
        /// LinkColumnName.
        /// </summary>
        public bool IncludeLink { get; set; }
        /// <summary>
        /// On by default, so unless it is turned off the finish page adds a column that reads
        /// innerText under ContentColumnName.
        /// </summary>
        public bool IncludeContent { get; set; } = true;
        public string ContentColumnName { get; set; } = "Column1";
        public string LinkColumnName { get; set; } = "Column2";

        /// <summary>
        /// Set only by the Finish handler, so it stays null until the wizard finishes.
        /// </summary>
        public string XmlString { get; private set; }

        /// <summary>
        /// Null means no first element has been chosen yet. The first selection page picks only
        /// while this is null, and both Previous and the restart button set it back to null.
        /// </summary>
        private VALVINOR.XPath.XPathSettings _firstElementXPathSettings;
        /// <summary>
        /// The second selection page picks an element whenever this is null; Previous and the
        /// restart button set it back to null.
        /// </summary>
        private string _secondElementXPath;

        /// <summary>
        /// Created on the first visit to the finish page and reused on later visits.
        /// </summary>
        private XDocument _XMLDocument;

        public ProviderType SelectedProvider { get; set; }

        public Activities.Desktop.Core.RuntimerKind RuntimerKind { get; set; }

        /// <summary>
        /// Each get creates a new step through StepFactory for the current SelectedProvider. Any
        /// provider other than Web or Desktop leaves the step null and throws the
        /// provider-not-found message.
        /// </summary>
        public AbstractStep AbstractStep
        {
            get
            {
                AbstractStep scrapingDataStep = null;
                switch (SelectedProvider)
                {
                    case ProviderType.Web:
                        scrapingDataStep = StepFactory.Create(typeof(Activities.Web.ScrapingData));
                        scrapingDataStep.SetOption(1, true);
                        break;
                    case ProviderType.Desktop:
                        scrapingDataStep = StepFactory.Create(typeof(Activities.Desktop.ScrapingData));
                        // The input property named RuntimerKind is found by name and given this
                        // window's RuntimerKind. If there is no such property, the step is
                        // returned without it.
                        if (scrapingDataStep.InPropertyValues != null)
                            foreach (var runtimerKind in scrapingDataStep.InPropertyValues)
                                if (runtimerKind.Property.Name == nameof(RuntimerKind))
                                {
                                    runtimerKind.Value = RuntimerKind;

                                    break;
                                }
                        
                        break;
                }

                if (scrapingDataStep == null)
                    throw new Exception(string.Format(Messages.MessageBox_ScrapingDataMaster_ProviderNotFoundFormat, SelectedProvider));

                return scrapingDataStep;
            }
        }

        public ScrapingDataMaster()
        {
            InitializeComponent();
        }

        #region wizard events

        private void ScrapingDataWizard_Help(object sender, RoutedEventArgs e)
        {
            switch (SelectedProvider)
            {
                case ProviderType.Web:
                    KnowledgeBaseManager.OpenScrappingMasterPageWeb();
                    break;
                case ProviderType.Desktop:
                    KnowledgeBaseManager.OpenScrappingMasterPageDesktop();
                    break;                    
            }

            // Marking the event handled stops the routed help event from travelling any further.
            e.Handled = true;
        }

        /// <summary>
        /// Leaving a selection page backwards clears the value that page chose, so its entry
        /// handler asks for a new pick when the page is reached again.
        /// </summary>
        private void ScrapingDataWizard_Previous(object sender, Xceed.Wpf.Toolkit.Core.CancelRoutedEventArgs e)
        {
            var currentPage = ScrapingDataWizard.CurrentPage;

            if (currentPage == FirstElementSelectionPage)
            {
                _firstElementXPathSettings = null;
            }
            else if (currentPage == SecondElementSelectionPage)
            {
                _secondElementXPath = null;
            }
        }

        private void ScrapingDataWizard_Finish(object sender, Xceed.Wpf.Toolkit.Core.CancelRoutedEventArgs e)
        {
            // Turns the XML into C# verbatim string literal form by doubling each quote and
            // wrapping the whole in @"...". For example, name="Column1" becomes name=""Column1"".
            // This needs the finish page to have been entered so that _XMLDocument exists.
            XmlString = $"@\"{_XMLDocument.ToString().Replace("\"", "\"\"")}\"";
        }

        #endregion

        #region Select first element page events

        private async void FirstElementSelectionPage_Enter(object sender, RoutedEventArgs e)
        {
            if (_firstElementXPathSettings == null)
            {
                var visualElement = await SelectElementAsync();
                if (visualElement?.XPath != null)
                {
                    var errors = "";

                    // Desktop elements are converted by the visual provider and never touch
                    // errors, so errors stays empty. Web XPaths are parsed by TryParse, which may
                    // report errors.
                    if (SelectedProvider == ProviderType.Desktop)
                        _firstElementXPathSettings = GetVisualProvider().ConvertElementDataToXPath(visualElement);
                    else
                        _firstElementXPathSettings = VALVINOR.XPath.XPathSettings.TryParse(visualElement.XPath, out errors);

                    // Empty error text counts as success, so the wizard stays on this page.
                    if (string.IsNullOrEmpty(errors))
                        return;

                    // The window is hidden while the message box is open and shown again after it
                    // closes.
                    Visibility = Visibility.Hidden;
                    MessageBoxes.Show(this, Messages.MessageBox_ScrapingMaster_FirstElementXPathParsing_Message,
                        Messages.MessageBox_ScrapingMaster_FirstElementXPathParsing_Caption);
                    Visibility = Visibility.Visible;
                }

                // Reached when picking was cancelled (no element or no XPath) or when parsing
                // reported errors; in both cases the wizard goes back to the intro page.
                ScrapingDataWizard.CurrentPage = IntroPage;
            }
        }

        #endregion

        #region Select second element page events

        /// <summary>
        /// The second pick does not store its own XPath. It reconfigures the first element's
        /// settings from the second element's XPath, so those settings must already be non-null.
        /// </summary>
        private async void SecondElementSelectionPage_Enter(object sender, RoutedEventArgs e)
        {
            if (_secondElementXPath == null)
            {
                var visualElement = await SelectElementAsync();
                if (visualElement?.XPath != null)
                {
                    try
                    {
                        var xpath = visualElement.XPath;
                        // For desktop, the element is converted to XPath settings first and only
                        // their XPath string is used.
                        if (SelectedProvider == ProviderType.Desktop)
                            xpath = GetVisualProvider().ConvertElementDataToXPath(visualElement)
                                .XPath;
                        
                        _firstElementXPathSettings.ReconfigureByXPath(xpath, false);
                    }
                    catch (Exception)
                    {
                        _secondElementXPath = null;

                        Visibility = Visibility.Hidden;
                        MessageBoxes.Show(this, Messages.MessageBox_ScrapingMaster_ElementsComparingError_Message,
                            Messages.MessageBox_ScrapingMaster_ElementsComparingError_Caption,
                            MessageBoxButton.OK);
                        Visibility = Visibility.Visible;
                        ScrapingDataWizard.CurrentPage = FirstElementSelectionPage;
                    }
                }
                else
                {
                    // A cancelled second pick also sends the user back to the first selection
                    // page.
                    ScrapingDataWizard.CurrentPage = FirstElementSelectionPage;
                }
            }
        }

        #endregion

        #region Finish page events

        private void FinishPage_Enter(object sender, RoutedEventArgs e)
        {
            // The document is created once and kept. Each time this page is entered, its columns
            // are cleared and added again, so going back and forth does not duplicate them.
            if (_XMLDocument == null)
                CreateXMLDocument();
            else
                _XMLDocument.Descendants("columns").FirstOrDefault()?.RemoveNodes();

            // Both columns use the first element's XPath, which the second pick may have
            // reconfigured; they differ only in the attribute read.
            if (IncludeContent)
                AddToXMLDocument(ContentColumnName, "innerText", _firstElementXPathSettings.XPath);

            if (IncludeLink)
                AddToXMLDocument(LinkColumnName, "href", _firstElementXPathSettings.XPath);

            FillPreviewTable();
        }

        #endregion

        /// <summary>
        /// Clearing both selections and jumping to the first page restarts element picking. The XML
        /// document is kept, and its columns are rebuilt on the next visit to the finish page.
        /// </summary>
        private void ScrapeAssociatedDataButton_Click(object sender, RoutedEventArgs e)
        {
            _firstElementXPathSettings = null;
            _secondElementXPath = null;
            ScrapingDataWizard.CurrentPage = FirstElementSelectionPage;
        }
        
        #region Additional methods

        /// <summary>
        /// Builds the empty skeleton &lt;pointpath&gt;&lt;columns/&gt;&lt;/pointpath&gt; that
        /// AddToXMLDocument fills.
        /// </summary>
        private void CreateXMLDocument()
        {
            _XMLDocument = new XDocument(
                new XElement("pointpath",
                    new XElement("columns")
                )
            );
        }

        /// <summary>
        /// Appends one column element to the first columns element, so CreateXMLDocument must have
        /// run first. For example, ("Column2", "href", x) adds &lt;column name="Column2"
        /// attrname="href" xpath="x" /&gt;.
        /// </summary>
        private void AddToXMLDocument(string columnName, string attrName, string xPath)
        {
            _XMLDocument.Descendants("columns").FirstOrDefault().Add(
                new XElement("column",
                    new XAttribute("name", columnName),
                    new XAttribute("attrname", attrName),
                    new XAttribute("xpath", xPath)
                )
            );
        }

        private void FillPreviewTable()
        {
        }

        /// <summary>
        /// Opens a picker for the current provider and minimizes this window while picking. The
        /// finally block restores the earlier window state even when picking fails.
        /// </summary>
        private async Task<VisualProvider.VisualElementData> SelectElementAsync()
        {
            var selectionWindow = new Recorder.SelectionWindows.VisualProviderSelectionWindow(GetVisualProvider());
            WindowState oldWindowState = WindowState;
            WindowState = WindowState.Minimized;
            try
            {
                return await selectionWindow.SelectElementAsync();
            }
            catch (TaskCanceledException)
            {
                // Cancellation becomes null, which the page handlers treat as no selection. Other
                // exceptions pass through to the caller.
                return null;
            }
            finally
            {
                WindowState = oldWindowState;
            }
        }

        /// <summary>
        /// Chooses the provider type by SelectedProvider: Desktop with Windows gives
        /// WindowsDesktopProvider, Desktop with Citrix gives the Citrix wrapper of it, and Web
        /// gives CompositeWebProvider. Any other combination leaves typeName null.
        /// </summary>
        private VisualProvider.IVisualProvider GetVisualProvider()
        {
            string typeName = null;
            switch (SelectedProvider)
            {
                case ProviderType.Desktop:
                {
                    if (RuntimerKind == Activities.Desktop.Core.RuntimerKind.Windows)
                        typeName = typeof(Activities.Desktop.Core.WindowsDesktopProvider).FullName;
                    else if (RuntimerKind == Activities.Desktop.Core.RuntimerKind.Citrix)
                        typeName = typeof(CitrixVisualProvider.CitrixVisualProvider<Activities.Desktop.Core.WindowsDesktopProvider>).FullName;

                    break;
                }
                case ProviderType.Web:
                    typeName = typeof(Web.Core.VisualProvider.CompositeWebProvider).FullName;
                    break;
            }
            // Looks up a provider factory in Splat's Locator, keyed by the type's full name as
            // contract. The factory is then invoked to return the provider.
            var provider = typeName != null ? Locator.Current.GetService<Func<VisualProvider.IVisualProvider>>(typeName) : null;
            // A null typeName and an unregistered factory end up here alike and throw the
            // provider-not-found message.
            if (provider == null)
                throw new Exception(string.Format(Messages.MessageBox_ScrapingDataMaster_ProviderNotFoundFormat, SelectedProvider));

            return provider();
        }

        #endregion
    }
}
