/*
 * Makes the browser go forward, trying at most five times with a one-second pause after each
 * failure and throwing a localized exception when all five fail. Each attempt runs on the thread
 * pool and is waited on synchronously; only whether that task faulted decides whether to stop or
 * retry.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using Activities.Web.Properties;
using Web.Core.Exceptions;
using System.Threading.Tasks;

namespace Activities.Web
{
    [LocalizableScreenName("GoForward_ScreenName", typeof(Resources))]
    [LocalizableRepresentation("GoForward_Representation", typeof(Resources))]
    [LocalizableDescription("GoForward_Description", typeof(Resources))]
    [LocalizablePath("WebTabsActivity_Path", typeof(Resources))]
    [Image(typeof(GoForward), "Activities.Web.Icons.go_forward.svg")]
    [PathIndex(40, 30, 50)]
    [PlatformCompatibility(PlatformCompatibilityTypes.WindowsCopy, PlatformCompatibilityTypes.CitrixCopy)]
    public class GoForward : ABrowserActivity
    {
        [LocalizableScreenName("GoForward_Timeout_ScreenName", typeof(Resources))]
        [LocalizableDescription("GoForward_Timeout_Description", typeof(Resources))]
        public int Timeout { get; set; } = 10;

        public override void Execute(int? optionID)
        {
            // Counts failed attempts; the loop ends by break on success or by throw once the count
            // reaches 5, so the while condition itself never stops it.
            var retryTime = 0;
            while(retryTime != 5)
            {
                // The async lambda contains no await, so GoForward runs synchronously on a pool
                // thread and any exception it throws faults the task.
                var goForwardTask = Task.Run(async () =>
                {
                    Browser.GoForward(Timeout * 1000);
                });
                // Wait rethrows a fault as AggregateException; it is caught here so the
                // IsFaulted check decides whether to retry.
                try
                {
                    goForwardTask.Wait();
                }
                catch (AggregateException)
                {
                }
                if(!goForwardTask.IsFaulted)
                {
                    break;
                }
                retryTime++;
                // Example: failures on attempts 1 to 4 each add a one-second pause; a fifth
                // failure throws at once, so a fully failing run pauses about 4 seconds plus the
                // attempts' own time.
                if (retryTime == 5)
                    throw new Exception(Resources.GoForward_Exception);

                // Fixed one-second pause that does not observe the cancellation token.
                Task.Delay(1000).Wait();
            }
        }
    }
}
