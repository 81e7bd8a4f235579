/*
 * Base class for desktop activities that supplies three services: an input blocker, the script run
 * mode and the debug highlight settings. Each can be passed to a constructor. Otherwise it is
 * fetched from the Splat service locator the first time its property is read, and then cached. The
 * blocker and the run mode must be registered or an exception is thrown; the highlight settings
 * may be missing. HighliteOnDebugAsync uses the run mode and the settings to decide whether to
 * draw a rectangle around an element while debugging.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Activities.Desktop.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Core.ScriptEnvironment;
using Desktop.Core.BlockInputProviders;
using Splat;

#nullable enable

namespace Activities.Desktop
{
    [LocalizablePath(nameof(Activities.Desktop.Properties.Resources.DesktopBaseActivity_Path), typeof(Activities.Desktop.Properties.Resources))]
    [Image(typeof(DesktopUIBaseActivity), "Activities.Desktop.Icons.desktop_base.png")]
    public abstract class DesktopUIBaseActivity : Activity
    {
        #region Fields

        /// <summary>
        /// Kept out of serialization, so a deserialized activity resolves these services again from
        /// the locator.
        /// </summary>
        [IgnoreDataMember] private IBlockInputProvider? _blockInputProvider;
        [IgnoreDataMember] private IRunModeGetter? _runModeGetter;
        [IgnoreDataMember] private IDebugHighliteInfo? _debugHighliteInfo;

        #endregion

        #region Constructors

        public DesktopUIBaseActivity() : this(null, null, null)
        {
        }
        
        public DesktopUIBaseActivity(IBlockInputProvider? blockInputProvider) : this(blockInputProvider, null, null)
        {
        }

        public DesktopUIBaseActivity(IRunModeGetter runModeGetter) : this(null, runModeGetter, null)
        {
        }

        public DesktopUIBaseActivity(IDebugHighliteInfo debugHighliteInfo) : this(null, null, debugHighliteInfo)
        {
        }

        public DesktopUIBaseActivity(IRunModeGetter runModeGetter, IDebugHighliteInfo debugHighliteInfo) : this(null, runModeGetter, debugHighliteInfo)
        {
        }

        /// <summary>
        /// Any argument may be null; a null service is resolved lazily by the matching property.
        /// </summary>
        public DesktopUIBaseActivity(IBlockInputProvider? blockInputProvider, IRunModeGetter? runModeGetter, IDebugHighliteInfo? debugHighliteInfo)
        {
            _blockInputProvider = blockInputProvider;
            _runModeGetter = runModeGetter;
            _debugHighliteInfo = debugHighliteInfo;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The ??= stores the resolved provider, so the locator is queried once; an unregistered
        /// service throws InvalidOperationException on first access.
        /// </summary>
        protected IBlockInputProvider BlockInputProvider =>
            _blockInputProvider ??= GetDefaultBlockInputProvider();

        protected IRunModeGetter RunModeGetter => _runModeGetter ??= GetDefaultScriptRunMode(); 

        /// <summary>
        /// May stay null. A null result is not cached, so each access queries the locator again
        /// until a service is registered.
        /// </summary>
        protected IDebugHighliteInfo? DebugHighliteInfo => _debugHighliteInfo ??= GetDefaultDebugHighliteInfo();
        #endregion

        #region Methods

        protected async Task HighliteOnDebugAsync(UIElement element)
        {
            // Highlights only during a debug run with highlighting enabled; otherwise it returns
            // at once without delay.
            if (RunModeGetter.IsRun
                && RunModeGetter.RunMode == VALVINOR.Engine.RunMode.Debug
                && DebugHighliteInfo is not null
                && DebugHighliteInfo.EnableHighliteOnDebug)
            {
                await DrawRectangleAsync(element, DebugHighliteInfo.HighlitingMilleconds);
            }
        }

        /// <summary>
        /// Returns immediately, with no wait, when no IHighliter is registered.
        /// </summary>
        protected virtual async Task DrawRectangleAsync(UIElement element, int? millesonds)
        {
            var highliter = Locator.Current.GetService<IHighliter>();
            if (highliter is null)
                return;

            // A null duration defaults to 2000 ms.
            var millis = millesonds ?? (int)TimeSpan.FromSeconds(2).TotalMilliseconds;

            var rectangle = element.GetRectangle();
            highliter.Show(rectangle, string.Empty, millis);

            // Waits for the highlight's duration so the following step starts after it. Cancelling
            // the activity's token ends the wait with a TaskCanceledException.
            await Task.Delay(millis, CancellationToken);
        }

        private static IBlockInputProvider GetDefaultBlockInputProvider()
        {
            return Locator.Current.GetService<IBlockInputProvider>()
                   ?? throw new InvalidOperationException($"Service of type {typeof(IBlockInputProvider)} is not registered.");
        }

        private static IRunModeGetter GetDefaultScriptRunMode()
        {
            return Locator.Current.GetService<IRunModeGetter>()
                   ?? throw new InvalidOperationException($"Service of type {typeof(IRunModeGetter)} is not registered.");
        }

        private static IDebugHighliteInfo? GetDefaultDebugHighliteInfo()
        {
            return Locator.Current.GetService<IDebugHighliteInfo>() ;
        }


        #endregion

    }

}
