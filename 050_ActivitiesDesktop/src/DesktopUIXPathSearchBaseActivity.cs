/*
 * Base for desktop activities that locate elements by XPath and click them. The GetElement and
 * GetElements overloads block on a provider's asynchronous lookup under a token that fires after a
 * timeout in seconds or when the activity is cancelled. A lookup failure caused by that token is
 * replaced with a localized TaskCanceledException. The Click overloads run the element's click on
 * a separate task with a timeout in milliseconds. GetResultSafeTimeoutAsync lets the await end on
 * timeout or cancellation even if the click itself has not returned. GetRemoteRuntimer supplies a
 * Citrix runtimer only when RuntimerKind is Citrix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Activities.Desktop.Core;
using Activities.Desktop.Enums;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Remote;
using Desktop.Core.BlockInputProviders;

#nullable enable

namespace Activities.Desktop
{
    /// <summary>
    /// Отбрабатывает xpath и ищет элементы
    /// </summary>
    public abstract class DesktopUIXPathSearchBaseActivity : DesktopUIBaseActivity, IRemoteActivity, ICitrixRuntimerActivity
    {
        #region Const

        /// <summary>
        /// Milliseconds per second, used to turn the lookup timeouts given in seconds into
        /// CancellationTokenSource delays.
        /// </summary>
        public const int DurationOfSecond = 1000;
        /// <summary>
        /// Lookup timeout in seconds used when the caller passes zero or a negative value.
        /// </summary>
        private const int DefautTimeout = 30;

        #endregion

        #region Constructors

        public DesktopUIXPathSearchBaseActivity():this(null){}

        public DesktopUIXPathSearchBaseActivity(IBlockInputProvider? blockInputProvider) :base(blockInputProvider){}

        #endregion

        #region Properties

        [LocalizableScreenName(
            nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName),
            typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(
            nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description),
            typeof(global::Desktop.Core.Properties.Resources))]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter))]
        [PickerModeConverter(typeof(WindowsPickerModeConverter))]
        [IsRequired(true)]
        public string XPath { get; set; }

        [LocalizableScreenName(
            nameof(global::Desktop.Core.Properties.Resources.RuntimerKind_ScreenName),
            typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(
            nameof(global::Desktop.Core.Properties.Resources.RuntimerKind_Description),
            typeof(global::Desktop.Core.Properties.Resources))]
        public RuntimerKind RuntimerKind { get; set; }

        [LocalizableScreenName(
            nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_ScreenName),
            typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(
            nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_Description),
            typeof(global::Desktop.Core.Properties.Resources))]
        public VisualDesktopProvider VisualDesktopProvider { get; set; }

        #endregion

        #region Methods

        public DesktopUIElementUIA3 GetElement(VisualProvider.WindowsDesktop.Win32VisualProviderBase<DesktopUIElementUIA3> provider, string XPath, int timeout = 0)
        {
            var cancellationToken = CreateTimeCancelationToken(timeout);

            try
            {
                // Blocking on .Result wraps a provider failure in an AggregateException, and that
                // wrapper is what DetermineException returns when the token did not fire.
                return provider.GetElementByXPathAsync(XPath, cancellationToken).Result;
            }
            catch (Exception e)
            {
                // Whether the token fired is read after the failure; if the timeout or the
                // activity's cancellation fired, the failure is reported as a timeout-style
                // cancellation.
                throw DetermineException(e, cancellationToken.IsCancellationRequested);
            }
        }

        public DesktopUIElementMSAA GetElement(VisualProvider.WindowsDesktop.Win32VisualProviderBase<DesktopUIElementMSAA> provider, string XPath, int timeout = 0)
        {
            var cancellationToken = CreateTimeCancelationToken(timeout);

            try
            {
                return provider.GetElementByXPathAsync(XPath, cancellationToken).Result;
            }
            catch (Exception e)
            {
                throw DetermineException(e, cancellationToken.IsCancellationRequested);
            }
        }
        public List<UIElement> GetElements(VisualProvider.WindowsDesktop.Win32VisualProviderBase<DesktopUIElementUIA3> provider, string XPath, int timeout = 0)
        {
            var cancellationToken = CreateTimeCancelationToken(timeout);

            try
            {
                // The typed results are converted to a List of the base UIElement type, so both
                // overloads return the same type.
                return provider.GetElementsByXPathAsync(XPath, cancellationToken).Result.ToList<UIElement>();
            }
            catch (Exception e)
            {
                throw DetermineException(e, cancellationToken.IsCancellationRequested);
            }
        }

        public List<UIElement> GetElements(VisualProvider.WindowsDesktop.Win32VisualProviderBase<DesktopUIElementMSAA> provider, string XPath, int timeout = 0)
        {
            var cancellationToken = CreateTimeCancelationToken(timeout);

            try
            {
                return provider.GetElementsByXPathAsync(XPath, cancellationToken).Result.ToList<UIElement>();
            }
            catch (Exception e)
            {
                throw DetermineException(e, cancellationToken.IsCancellationRequested);
            }
        }

        public async Task Click(DesktopUIElementUIA3 element, MouseClickType clickType, bool focusBeforeClick, int offsetX, int offsetY, CoordinateType coordinateType, int timeoutMilliseconds)
        {
            // Unlike the lookups, this timeout is in milliseconds, and it is combined with the
            // activity's own CancellationToken.
            using var timeoutTokenSource = new CancellationTokenSource(timeoutMilliseconds);
            using var combinedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutTokenSource.Token, CancellationToken);
            
            var cancellationToken = combinedTokenSource.Token;

            // The await ends as soon as the click completes, fails, or the combined token fires;
            // the returned bool only signals completion.
            await GetResultSafeTimeoutAsync(() =>
            {
                // The blocker lives only for the click inside the task and is disposed when the
                // lambda returns.
                using var unblockInput = BlockInputProvider.UnblockAndCreateBlocker();

                element.Click(clickType, focusBeforeClick, offsetX, offsetY, coordinateType);

                return true;
            }, cancellationToken).ConfigureAwait(false);
        }

        public async Task Click(DesktopUIElementMSAA element, MouseClickType clickType, bool focusBeforeClick, int offsetX, int offsetY, CoordinateType coordinateType, int timeoutMilliseconds)
        {
            using var timeoutTokenSource = new CancellationTokenSource(timeoutMilliseconds);
            using var combinedTokenSource = CancellationTokenSource.CreateLinkedTokenSource(timeoutTokenSource.Token, CancellationToken);
            
            var cancellationToken = combinedTokenSource.Token;

            await GetResultSafeTimeoutAsync(() =>
            {
                using var unblockInput = BlockInputProvider.UnblockAndCreateBlocker();

                element.Click(clickType, focusBeforeClick, offsetX, offsetY, coordinateType);

                return true;
            }, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Runs function on another task and completes a TaskCompletionSource from it, so the
        /// caller stops waiting on cancellation even though function cannot be interrupted.
        /// </summary>
        private async Task<TResult> GetResultSafeTimeoutAsync<TResult>(Func<TResult> function,
            CancellationToken cancellationToken)
        {
            var taskCompletionSource = new TaskCompletionSource<TResult>();
            // Register runs the callback at once if the token is already cancelled. Only the first
            // of TrySetCanceled, TrySetResult or TrySetException takes effect.
            using (cancellationToken.Register(state =>
            {
                var (taskCompletionSource, cancellationToken) = (Tuple<TaskCompletionSource<TResult>, CancellationToken>)state;
                taskCompletionSource.TrySetCanceled(cancellationToken);
            }, Tuple.Create(taskCompletionSource, cancellationToken)))
            {
                // Passing the token means StartNew does not start the work if the token is already
                // cancelled; the registration above has then already cancelled the completion
                // source.
                Task.Factory.StartNew(state =>
                {
                    var (taskCompletionSource, function) = (Tuple<TaskCompletionSource<TResult>, Func<TResult>>)state;
                    try
                    {
                        var result = function();
                        taskCompletionSource.TrySetResult(result);
                    }
                    catch (Exception exception)
                    {
                        // An exception from function reaches the awaiting caller through the
                        // completion source instead of being lost on the background task.
                        taskCompletionSource.TrySetException(exception);
                    }
                }, Tuple.Create(taskCompletionSource, function), cancellationToken);

                // The registration is disposed only after this await, so cancellation can complete
                // the wait while function is still running.
                return await taskCompletionSource.Task.ConfigureAwait(false);
            }
        }

        public virtual IRemoteRuntimer? GetRemoteRuntimer(int? selectedOption)
        {
            // A null result means no remote runtimer for any other RuntimerKind.
            return RuntimerKind == RuntimerKind.Citrix
                ? this.GetCitrixRuntimer()
                : null;
        }

        /// <summary>
        /// Example: a timeout of 5 gives 5000 ms; 0 or a negative value gives 30 × 1000 = 30000 ms.
        /// The result is linked with the activity's CancellationToken, so either source cancels it.
        /// </summary>
        private CancellationToken CreateTimeCancelationToken(int timeout = 0)
        {
            var cancellationTokenSource = timeout > 0
                ? new CancellationTokenSource(timeout * DurationOfSecond)
                : new CancellationTokenSource(DefautTimeout * DurationOfSecond);

            return CancellationTokenSource.CreateLinkedTokenSource(CancellationToken, cancellationTokenSource.Token).Token;
        }

        /// <summary>
        /// Only the cancellation flag decides: when it is set, any failure is replaced by a
        /// TaskCanceledException with a localized message, and otherwise the original exception is
        /// rethrown unchanged.
        /// </summary>
        private Exception DetermineException(Exception exception, bool isCancel)
        {
            if (isCancel)
            {
                return new TaskCanceledException(Activities.Desktop.Properties.Resources.DesktopUI_TaskCanceledException);
            }

            return exception;
        }
        #endregion

    }
}
