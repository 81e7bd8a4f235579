/*
 * Clicks a Java UI element, either one found by XPath or one passed in. Option 0 looks the element
 * up through JavaProvider within SearchTimeout seconds and disposes it afterwards; any other
 * option uses Element as given and leaves it open. The click is then either programmatic or real
 * mouse input at the element's center, after optional focus and debug highlighting. When the
 * UseWinCancellationToken feature is enabled, the click is awaited through a TaskCompletionSource
 * that ends on timeout or activity cancellation.
 */
using System;
using System.Threading.Tasks;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Java;
using Activities.Java.Core;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using FlaUI.Core.Tools;
using VisualProvider.WindowsDesktop;
using JavaResources = Activities.Java.Properties.Resources;

namespace Activities.Desktop.Java
{
    [LocalizableScreenName(nameof(JavaResources.Java_ClickElement_ScreenName), typeof(Activities.Java.Properties.Resources))]
    [LocalizableDescription(nameof(JavaResources.Java_ClickElement_Description), typeof(Activities.Java.Properties.Resources))]
    [LocalizableOptionList(typeof(Activities.Java.Properties.Resources), nameof(JavaResources.Java_ClickElement_Option0), nameof(JavaResources.Java_ClickElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(Activities.Java.Properties.Resources), nameof(JavaResources.Java_ClickElement_Option0_Description), nameof(JavaResources.Java_ClickElement_Option1_Description))]
    [PathIndex(200, 30)]
    public class ClickElement : Activities.Java.JavaUIBaseActivity
    {
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public int SearchTimeout { get; set; } = 4;

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_ClickType_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_ClickType_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public MouseClickType ClickType { get; set; }
        
        [LocalizableScreenName(nameof(JavaResources.Java_ClickElement_IsProgrammaticClick_ScreenName), typeof(Activities.Java.Properties.Resources))]
        [LocalizableDescription(nameof(JavaResources.Java_ClickElement_IsProgrammaticClick_Description), typeof(Activities.Java.Properties.Resources))]
        [Options(0, 1)]
        public bool IsProgrammaticClick { get; set; } = true;


        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_Element_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_Element_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.ClickElement_FocusBeforeClick_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.ClickElement_FocusBeforeClick_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public bool FocusBeforeClick { get; set; } = true;

        public override void Execute(int? optionID)
        {
            UIElement currentElement;
            if (optionID == 0)
            {
                // TimeoutHelper gets the lookup, a non-null success test and SearchTimeout as a
                // TimeSpan; Item2 of its result is the element. CheckPauseOrCancel runs before
                // each lookup call.
                currentElement = TimeoutHelper
                    .DoWithTimeoutAsync(() =>
                    {
                        CheckPauseOrCancel();
                        return new JavaProvider().GetElementByXPathAsync(XPath, CancellationToken);
                    }, x => x is not null, TimeSpan.FromSeconds(SearchTimeout)).Result.Item2;

            }
            else
            {
                currentElement = Element;
            }

            // Covers both a search that ended without a match and a missing Element.
            if (currentElement == null)
            {
                throw new Exception(Activities.Java.Properties.Resources.Message_ElementNotFound);
            }
            
            using var timeoutCancellationTokenSource = new System.Threading.CancellationTokenSource(SearchTimeout * DesktopUIXPathSearchBaseActivity.DurationOfSecond);
            // The linked token fires when either the click timeout or the activity's own
            // cancellation fires.
            using var linkedCancellationTokenSource = 
                System.Threading.CancellationTokenSource.CreateLinkedTokenSource(timeoutCancellationTokenSource.Token, CancellationToken);
            var cancellationToken = linkedCancellationTokenSource.Token;
            if (CodeContractor.FeatureManagement.RpaFeatureManager.Default.IsEnabled(CodeContractor.FeatureManagement.Features.UseWinCancellationToken))
            {
                // Wait rethrows failures wrapped in AggregateException, including cancellation of
                // the awaited task.
                ClickWithCancellationToken(currentElement, cancellationToken).Wait();
            }
            else
            {
                Click(currentElement).Wait();
            }

            // Only the element found by the search is disposed here; a passed-in Element stays
            // open for its owner.
            if (optionID == 0)
                currentElement.Dispose();
        }

        /// <summary>
        /// Runs the synchronous click through GetResultSafeTimeoutAsync so the wait ends on
        /// cancellation; the true result only fills the generic type.
        /// </summary>
        private async Task ClickWithCancellationToken(UIElement element,
            System.Threading.CancellationToken cancellationToken)
        {
            await
                GetResultSafeTimeoutAsync<bool>(() => {
                    Click(element).GetAwaiter().GetResult();
                    return true;
                }, cancellationToken).ConfigureAwait(false);
        }

        private async Task Click(UIElement element)
        {
            await HighliteOnDebugAsync(element).ConfigureAwait(false);
            
            if (FocusBeforeClick)
            {
                try
                {
                    element.Focus();
                }
                catch
                {
                    //ignored
                    //we could not set focus, so just try to click
                }
            }

            if (IsProgrammaticClick)
            {
                element.Click(ClickType);
            }
            else
            {
                // The target is the center of the element's rectangle, rescaled by the ratio of
                // the window's DPI to Dpi.Default when they differ.
                var centerLocation = element.GetRectangle().Center();
                var dpi = Dpi.GetDpiforWindow(element.NWHandle);
                if (dpi != Dpi.Default)
                {
                    var newScale = dpi / Dpi.Default;
                    centerLocation = centerLocation.Scale(newScale);
                }

                // The element is hovered and the cursor placed on the center before any button
                // action.
                element.HoverOn();
                FlaUI.Core.Input.Mouse.Position = centerLocation;
                
                switch (ClickType)
                {
                    case MouseClickType.LeftClick:
                        FlaUI.Core.Input.Mouse.LeftClick(centerLocation);
                        break;
                    case MouseClickType.RightClick:
                        FlaUI.Core.Input.Mouse.RightClick(centerLocation);
                        break;
                    case MouseClickType.DoubleClick:
                        FlaUI.Core.Input.Mouse.LeftDoubleClick(centerLocation);
                        break;
                    // MouseDown and MouseUp press or release only the left button, without the
                    // matching release or press; any other ClickType throws
                    // NotImplementedException.
                    case MouseClickType.MouseDown:
                        FlaUI.Core.Input.Mouse.Position = centerLocation;
                        FlaUI.Core.Input.Mouse.Down(FlaUI.Core.Input.MouseButton.Left);
                        break;
                    case MouseClickType.MouseUp:
                        FlaUI.Core.Input.Mouse.Position = centerLocation;
                        FlaUI.Core.Input.Mouse.Up(FlaUI.Core.Input.MouseButton.Left);
                        break;
                    default:
                        throw new System.NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Runs function on a new task. The returned task ends with its result or exception, or is
        /// canceled as soon as the token fires, whichever comes first; the Try calls make later
        /// outcomes no-ops. Cancellation does not stop function, which keeps running after the wait
        /// ends. The registration is disposed once the await finishes, so the callback cannot fire
        /// later.
        /// </summary>
        private async Task<TResult> GetResultSafeTimeoutAsync<TResult>(System.Func<TResult> function, System.Threading.CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<TResult>();
            using (cancellationToken.Register((state) =>
            {
                var (tcs, ct) = ((TaskCompletionSource<TResult>, System.Threading.CancellationToken))state;
                tcs.TrySetCanceled(ct);
            }, (tcs, cancellationToken)))
            {
                // If the token is already canceled, the registration cancels the result at once
                // and StartNew does not run function.
                _ = Task.Factory.StartNew(state =>
                {
                    var (tcs, function) = ((TaskCompletionSource<TResult>, System.Func<TResult>))state;
                    try
                    {
                        var result = function();
                        tcs.TrySetResult(result);
                    }
                    catch (System.Exception ex)
                    {
                        tcs.TrySetException(ex);
                    }
                }, (tcs, function), cancellationToken);

                return await tcs.Task.ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Option 0 gets its own representation text; every other value, null included, gets the
        /// option 1 text.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            return optionID switch
            {
                0 => JavaResources.Java_ClickElement_Representation_Option0,
                _ => JavaResources.Java_ClickElement_Representation_Option1,
            };
        }
    }
}
