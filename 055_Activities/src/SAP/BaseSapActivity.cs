/*
 * Gives SAP activities a required XPath property and a way to highlight a found element while
 * debugging. Run-mode and highlight-settings services can be passed to the constructors. When they
 * are not passed, each is fetched from the Splat service locator the first time its property is
 * read. HighliteOnDebugAsync reads both services. It draws a rectangle and pauses for the
 * highlight time only during a running Debug session with highlighting turned on, and the pause
 * honours the activity's cancellation token.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Activities.Desktop.Core;
using Activities.SAP.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.ScriptEnvironment;
using VALVINOR.Engine;
using Activities.Desktop.SAP;
using Splat;
// ReSharper disable CheckNamespace

namespace Activities.SAP
{
    public abstract class BaseSapActivity : BaseRemoteSapActivity
    {
        /// <summary>
        /// Null until a constructor supplies it or RunModeGetter fills it on first read.
        /// IgnoreDataMember keeps it out of the activity's serialized data.
        /// </summary>
        [IgnoreDataMember] private IRunModeGetter _runModeGetter;

        [IgnoreDataMember] private IDebugHighliteInfo _debugHighliteInfo;

        /// <summary>
        /// Leaves both services null, so each is resolved from the locator when first needed.
        /// </summary>
        public BaseSapActivity() : this(null, null)
        {
        }

        public BaseSapActivity(IRunModeGetter runModeGetter) : this(runModeGetter, null)
        {
        }

        public BaseSapActivity(IDebugHighliteInfo debugHighliteInfo) : this(null, debugHighliteInfo)
        {
        }
        
        /// <summary>
        /// The other constructors chain here. Null arguments are allowed and mean the service is
        /// resolved later.
        /// </summary>
        public BaseSapActivity(IRunModeGetter runModeGetter, IDebugHighliteInfo debugHighliteInfo)
        {
            _runModeGetter = runModeGetter;
            _debugHighliteInfo = debugHighliteInfo;
        }

        #region Properties

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options((int)Sap_XpathPropertyVariant.First)]
        [VisualProviderConverter(typeof(SapVisualProviderConverter))]
        [IsRequired]
        public string XPath { get; set; }

        /// <summary>
        /// Stores the first resolved service in the field. GetDefaultScriptRunMode throws
        /// InvalidOperationException when no IRunModeGetter is registered, so reading this property
        /// can throw.
        /// </summary>
        protected IRunModeGetter RunModeGetter => _runModeGetter ?? (_runModeGetter = GetDefaultScriptRunMode());
        /// <summary>
        /// Unlike RunModeGetter, this can stay null when nothing is registered. Because the cached
        /// value is then null, the locator is asked again on every read.
        /// </summary>
        protected IDebugHighliteInfo DebugHighliteInfo => _debugHighliteInfo ?? (_debugHighliteInfo = GetDefaultDebugHighliteInfo());

        #endregion

        #region Methods

        protected async Task HighliteOnDebugAsync(UIElement element)
        {
            // Highlighting only happens in an active Debug-mode run with highlighting enabled; any
            // other state skips the drawing and the delay.
            if (RunModeGetter.IsRun &&
                RunModeGetter.RunMode == RunMode.Debug &&
                DebugHighliteInfo != null &&
                DebugHighliteInfo.EnableHighliteOnDebug)
            {
                await DrawRectangleAsync(element, DebugHighliteInfo.HighlitingMilleconds);
            }
        }



        /// <summary>
        /// Returns at once, with no delay, when no IHighliter is registered. A null duration
        /// becomes TimeSpan.FromSeconds(2).TotalMilliseconds, which is 2000.
        /// </summary>
        private async Task DrawRectangleAsync(UIElement element, int? millesonds = null)
        {
            var highliter = Splat.Locator.Current.GetService<IHighliter>();
            if (highliter == null)
            {
                return;
            }

            int millisecondsOrDefault = millesonds ?? (int)TimeSpan.FromSeconds(2).TotalMilliseconds;
            Rectangle rectangle = element.GetRectangle();
            highliter.Show(rectangle, string.Empty, millisecondsOrDefault);
            // Waits as long as the highlight is shown, so the run pauses while it is visible. If
            // the token is cancelled, the wait ends by throwing.
            await Task.Delay(millisecondsOrDefault, CancellationToken);
        }
        
        private static IRunModeGetter GetDefaultScriptRunMode()
        {
            return Splat.Locator.Current.GetService<IRunModeGetter>()
                   ?? throw new InvalidOperationException(
                       $"Service of type {typeof(IRunModeGetter)} is not registered.");
        }
        
        private static IDebugHighliteInfo GetDefaultDebugHighliteInfo()
        {
            return Splat.Locator.Current.GetService<IDebugHighliteInfo>();
        }

        #endregion

        private const int DefaultSearchTime = 30;

        public override void Execute(int? optionID)
        {
            
        }
    }
}
