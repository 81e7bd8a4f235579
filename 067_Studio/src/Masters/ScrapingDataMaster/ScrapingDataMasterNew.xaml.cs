/*
 * A window that starts element picking as soon as it loads, using one visual provider at a time,
 * and then closes itself. The registered providers sit in a linked list. A global keyboard hook
 * turns Ctrl+K into cancelling the current pick and moving on to the next provider, wrapping back
 * to the first. A successful pick stores a step that matches the provider type, plus a list of
 * XPath settings. Those settings become XmlString, with one innerText column per setting.
 */
using Gma.System.MouseKeyHook;
using CodeContractor.FeatureManagement;
using EVVIVIO.FeatureFlags;
using Splat;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using VALVINOR.Logic;
using DynamicData;
using OneOf;
using Studio.Assistive;
using Studio.Enums;
using System.Windows.Forms;
using UI.Windows;
using Studio.LocalizationUI;
using static Studio.Extensions.CircularLinkedList;
using System.Threading;
using System.Threading.Tasks;

namespace Studio.Masters.ScrapingDataMaster
{
    [Feature(Features.HideOldScraper, isEnabled: true)]
    public partial class ScrapingDataMasterNew : Window
    {
        /// <summary>
        /// Providers in lookup order; NextOrFirst walks this list as a ring when switching.
        /// </summary>
        private LinkedList<VisualProvider.IVisualProvider> visualproviders = new LinkedList<VisualProvider.IVisualProvider>();

        /// <summary>
        /// Cancelled by Ctrl+K and replaced after each switch, because a cancelled source stays
        /// cancelled.
        /// </summary>
        private CancellationTokenSource CancelationTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Set together with the cancel, so RunSelectElementAsync reads a null result as "switch
        /// provider" rather than "stop".
        /// </summary>
        private bool ChangeProvider = false;

        /// <summary>
        /// Null until a pick succeeds; CreateXmlString does nothing while it is null.
        /// </summary>
        private IEnumerable<VALVINOR.XPath.XPathSettings> xPathSettings;

        public ScrapingDataMasterNew()
        {
            InitializeComponent();
            InitializeLinkedList();
            // Selection is started by the Loaded event rather than by any user action.
            Loaded += ScrapingDataMasterNew_Activated;
        }

        public string XmlString { get; private set; }
        public AbstractStep AbstractStep { get; private set; }

        /// <summary>
        /// Numbers columns from zero. For example, two settings give Column0 and Column1, both
        /// reading innerText at their own XPaths, with the same verbatim quoting as the older
        /// wizard.
        /// </summary>
        private void CreateXmlString()
        {
            if (xPathSettings == null)
                return;

            XDocument xDoc = new XDocument(
                new XElement("pointpath",
                    new XElement("columns")
                )
            );

            for (int i = 0; i < xPathSettings.Count(); i++)
                AddToXMLDocument(xDoc, $"Column{i}", "innerText", xPathSettings.ElementAt(i).XPath);

            XmlString = $"@\"{xDoc.ToString().Replace("\"", "\"\"")}\"";
        }

        private void InitializeLinkedList()
        {
            // listado de providers a iterar
            var providersName = new List<string>
            {
                typeof(Activities.Desktop.Core.WindowsDesktopProvider).FullName,
                typeof(Web.Core.VisualProvider.CompositeWebProvider).FullName
            };

            // Names without a registered factory are skipped, so the list may hold fewer than two
            // providers.
            foreach (var name in providersName)
            {
                var provider = Locator.Current.GetService<Func<VisualProvider.IVisualProvider>>(name);
                if (provider != null)
                    visualproviders.AddLast(provider.Invoke());
            }
        }

        /// <summary>
        /// The window always closes when selection ends, whether the pick succeeded, was cancelled
        /// or threw. The hook is detached and disposed first, and CreateXmlString runs only if
        /// selection did not throw.
        /// </summary>
        private async Task GetSelectorsAsync()
        {
            var token = CancelationTokenSource.Token;
            var globalHook = Hook.GlobalEvents();

            globalHook.KeyDown += KeyDownEvent;

            try
            {
                await RunSelectElementAsync(visualproviders.First, token);
                CreateXmlString();
            }
            finally
            {
                globalHook.KeyDown -= KeyDownEvent;
                globalHook.Dispose();
                CancelationTokenSource.Dispose();
                Close();
            }
        }

        /// <summary>
        /// Because the hook is global, Ctrl+K is seen even while this window is minimized for
        /// picking.
        /// </summary>
        private void KeyDownEvent(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            if (e.Control && e.KeyCode == Keys.K)
            {
                CancelationTokenSource.Cancel();
                ChangeProvider = true;
            }
        }

        /// <summary>
        /// Recursive: each provider switch calls this again with the next node and a new token. It
        /// ends at the first non-null result, or at a null result that did not come from a switch.
        /// </summary>
        private async Task RunSelectElementAsync(LinkedListNode<VisualProvider.IVisualProvider> nodeVisualProvider, CancellationToken token)
        {
            var result = await SelectElementAsync(nodeVisualProvider.Value, token);

            if (result == null)
            {
                if (!ChangeProvider)
                    return;

                ChangeProvider = false;
                CancelationTokenSource = new CancellationTokenSource();
                await RunSelectElementAsync(nodeVisualProvider.NextOrFirst(), CancelationTokenSource.Token);
            }
            else
            {
                AbstractStep = CreateStep(nodeVisualProvider.Value);
                xPathSettings = result;
            }
        }

        /// <summary>
        /// Chooses the step by runtime type. Providers derived from WebVisualProviderBase get the
        /// web step with option 1 set. WindowsDesktopProvider gets the desktop step with
        /// RuntimerKind fixed to Windows. Any other provider throws.
        /// </summary>
        private AbstractStep CreateStep(VisualProvider.IVisualProvider provider)
        {
            AbstractStep step = null;

            if(provider is Web.Core.VisualProvider.WebVisualProviderBase)
            {
                step = StepFactory.Create(typeof(Activities.Web.ScrapingData));
                step.SetOption(1, true);

            }
            else if(provider is Activities.Desktop.Core.WindowsDesktopProvider)
                {
                    step = StepFactory.Create(typeof(Activities.Desktop.ScrapingData));
                    if (step.InPropertyValues != null)
                        foreach (var runtimerKind in step.InPropertyValues)
                            if (runtimerKind.Property.Name == nameof(Activities.Desktop.Core.RuntimerKind))
                            {
                                runtimerKind.Value = Activities.Desktop.Core.RuntimerKind.Windows;

                                break;
                            }
                }

            if (step == null)
                throw new Exception(string.Format(Messages.MessageBox_ScrapingDataMaster_ProviderNotFoundFormat, provider));

            return step;
        }

        /// <summary>
        /// Unlike the older wizard, exceptions other than cancellation are shown in an error box
        /// and become null. With ChangeProvider false, that null ends the selection.
        /// </summary>
        private async Task<IEnumerable<VALVINOR.XPath.XPathSettings>> SelectElementAsync(VisualProvider.IVisualProvider provider, CancellationToken token)
        {
            var selectionWindow = new Recorder.SelectionWindows.VisualProviderSelectionWindow(provider);
            WindowState oldWindowState = WindowState;
            WindowState = WindowState.Minimized;
            try
            {
                return await selectionWindow.SelectStructElementAsync(token);
            }
            catch (TaskCanceledException)
            {
                return null;
            }
            catch (Exception ex)
            {
                MessageBoxes.ShowError(this, ex.Message, UIElements.ScrapingDataMaster_NewSraper_Error_Caption);

                return null;
            }
            finally
            {
                WindowState = oldWindowState;
            }
        }

        /// <summary>
        /// First() is used because the skeleton built in CreateXmlString always contains a columns
        /// element.
        /// </summary>
        private void AddToXMLDocument(XDocument xDoc, string columnName, string attrName, string xPath)
        {
            xDoc.Descendants("columns").First().Add(
                new XElement("column",
                    new XAttribute("name", columnName),
                    new XAttribute("attrname", attrName),
                    new XAttribute("xpath", xPath)
                )
            );
        }

        #region wizard events
        /// <summary>
        /// Despite its name, this handles Loaded; as an event handler it has to be async void.
        /// </summary>
        private async void ScrapingDataMasterNew_Activated(object sender, EventArgs e)
        {
            await GetSelectorsAsync();
        }
        #endregion
    }
}
