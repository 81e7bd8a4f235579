/*
 * Waits up to Timeout seconds until the target image either leaves the screen or appears on it,
 * depending on the chosen option. Execute links a timeout token with the activity's own
 * cancellation token and runs WaitImageOnScreen on a worker task, blocking until it ends. Each
 * pass of the loop checks both tokens and CheckPauseOrCancel, then rescans the screen for matches.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using VALVINOR.Core.Attributes;
using Images.Core;
using Activities.Image.Enums;
using Activities.Image.Properties;

namespace Activities.Image
{
    #region Class Attributes

    [LocalizableScreenName(nameof(Resources.WaitWhileImageOnScreen_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.WaitWhileImageOnScreen_Description), typeof(Resources))]
    [Image(typeof(WaitWhileImageOnScreen), "Activities.Image.Icons.wait_while_image_on_screen.svg")]
    [LocalizableOptionList(
        typeof(Resources),
        nameof(Resources.WaitWhileImageOnScreen_Option0),
        nameof(Resources.WaitWhileImageOnScreen_Option1)
        )]
    [LocalizableOptionsDescriptions(
        typeof(Resources),
        nameof(Resources.WaitWhileImageOnScreen_Option0_Description),
        nameof(Resources.WaitWhileImageOnScreen_Option1_Description)
        )]
    [PlatformCompatibility(VALVINOR.Enums.PlatformCompatibilityTypes.WindowsModern, VALVINOR.Enums.PlatformCompatibilityTypes.WindowsLegacy)]
    [PathIndex(110, 40)]

    #endregion
    public class WaitWhileImageOnScreen : FindImageBase
    {
        #region Activity parameters
        /// <summary>
        /// Seconds to wait. A negative value makes the CancellationTokenSource constructor in
        /// Execute throw ArgumentOutOfRangeException.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.WaitWhileImageOnScreen_Timeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.WaitWhileImageOnScreen_Timeout_Description), typeof(Resources))]
        public int Timeout { get; set; } = 30;
        #endregion

        #region Constructors

        public WaitWhileImageOnScreen() : this(default, default) { }

        public WaitWhileImageOnScreen(IVirtualScreen virtualScreen, IImageMatcher imageMatcher) : base(virtualScreen, imageMatcher) { }

        #endregion

        #region Methods

        public override void Execute(int? optionID)
        {
            using (var timeoutCancelTokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(Timeout)))
            using (var linkedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutCancelTokenSource.Token, CancellationToken))
            {
                var task = Task.Run(() => WaitImageOnScreen(optionID, linkedTokenSource.Token));

                try
                {
                    // GetAwaiter().GetResult() rethrows the task's own exception rather than an
                    // AggregateException. The catch filters test token state, not exception type,
                    // so any failure raised after a cancellation is handled as that cancellation.
                    task.GetAwaiter().GetResult();
                }
                catch (Exception e) when (timeoutCancelTokenSource.IsCancellationRequested)
                {
                    // Timeout is tested first, so if both tokens have fired the caller gets a
                    // TimeoutException with the original error as its inner exception.
                    throw new TimeoutException(Resources.WaitWhileImageOnScreen_TimeoutException, e);
                }
                catch when (CancellationToken.IsCancellationRequested)
                {
                    // Cancellation by the activity's own token ends the wait without an error.
                    return;
                }
            };
        }

        private void WaitImageOnScreen(int? optionID, CancellationToken cancellationToken)
        {
            bool isImageOnScreen;

            // With ImageOnScreen the loop repeats while a match exists and ends once none is
            // found. With ImageNotOnScreen it repeats until a match appears. A null or unknown
            // optionID runs the body once and returns.
            do
            {
                cancellationToken.ThrowIfCancellationRequested();
                CheckPauseOrCancel();

                isImageOnScreen = GetMatchingScreenAreas().Any();
            }
            while (optionID == (int)ImageStates.ImageOnScreen && isImageOnScreen || optionID == (int)ImageStates.ImageNotOnScreen && !isImageOnScreen);
        }

        /// <summary>
        /// Unknown or null options map to an empty string.
        /// </summary>
        public override string GetRepresentation(int? optionID) => optionID switch
        {
            (int)ImageStates.ImageOnScreen => Resources.WaitWhileImageOnScreen_Representation_Option0,
            (int)ImageStates.ImageNotOnScreen => Resources.WaitWhileImageOnScreen_Representation_Option1,
            _ => "",
        };

        #endregion
    }
}
