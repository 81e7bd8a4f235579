/*
 * Checks whether an element can be found in the Browser by SearchString and SearchBy, and writes
 * the answer to the Result output. Any exception from the search or from the debug highlight turns
 * into Result = false. The exception to this is a cancelled run, which is rethrown. In a debug run
 * with highlighting enabled, the found element is highlighted and the activity waits for that
 * duration.
 */
using System;
using System.Threading.Tasks;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Enums;
using Web.Core;
using Activities.Web.Properties;

namespace Activities.Web
{
    [LocalizableScreenName(nameof(Resources.ElementExist_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ElementExist_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ElementExist_Description), typeof(Resources))]
    [Image(typeof(ElementExist), "Activities.Web.Icons.element_exists.svg")]
    [PathIndex(40, 70)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsApps, PlatformCompatibilityTypes.Citrix)]
    public class ElementExist : ASearchElementActivity
    {
        [LocalizableScreenName(nameof(Resources.ElementExist_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ElementExist_Result_Description), typeof(Resources))]
        [IsOut(true, false)]
        public bool Result { get; set; }

        public override void Execute(int? optionID)
        {
            try
            {
                // Timeout in seconds becomes milliseconds, so the default of 10 gives 10000. A
                // search that returns null is treated the same as one that throws.
                WebElement webElement = Browser.FindElement(SearchString, SearchBy, Timeout * 1000, CheckPauseOrCancel, CancellationToken);

                // Result is set before the highlight. If the highlight wait then throws, the catch
                // block resets it to false.
                Result = webElement != null;

                if (Result)
                {
                    // Same debug-highlight condition as the other element activities.
                    // DebugHighliteInfo is checked for null because its service may not be
                    // registered.
                    if (RunModeGetter.IsRun && RunModeGetter.RunMode == RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                    {
                        webElement?.Highlight(DebugHighliteInfo.HighlitingMilleconds);
                        Task.Delay(DebugHighliteInfo.HighlitingMilleconds, CancellationToken).Wait();
                    }
                }
            }
            catch (Exception)
            {
                // A failed search counts as not found; a cancelled run is still reported.
                Result = false;
                // Placed after Result is set, so even a cancelled run leaves Result false before
                // the OperationCanceledException propagates.
                CancellationToken.ThrowIfCancellationRequested();
            }
        }
    }
}
