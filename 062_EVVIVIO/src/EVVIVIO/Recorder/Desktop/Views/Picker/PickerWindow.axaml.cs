/*
 * Avalonia window that lets the user run an element-picking view model. On activation it binds
 * commands to buttons and binds highlight counts, XPath nodes, the element screenshot and error
 * text to controls, and disposes every subscription with the activation. While the pick command
 * runs, each pointer movement over the window flips it between the top-right and top-left screen
 * corners; it starts top-right when loaded. A result from the complete command, or a click on
 * cancel, closes the window.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.ReactiveUI;
using EVVIVIO.Recorder.Desktop.Extensions;
using EVVIVIO.Recorder.Desktop.Localization;
using EVVIVIO.Recorder.Mvvm.ViewModels;
using ReactiveUI;

namespace EVVIVIO.Recorder.Desktop.Views.Picker
{
    public partial class PickerWindow : ReactiveWindow<PickerViewModel>
    {
        /// <summary>
        /// Corner the window is placed in: set to TopRight in the constructor, toggled by
        /// SwapScreenCorner and read by MoveToCurrentScreenCorner.
        /// </summary>
        private ScreenCorner _currentScreenCorner;

        public PickerWindow()
        {
            InitializeComponent();
            _currentScreenCorner = ScreenCorner.TopRight;

            // Every subscription made here is added to d, so it is disposed when the view
            // deactivates and made again on the next activation.
            this.WhenActivated(d =>
            {
                ProcessToggleableContentBindings(d);
                ProcessNotificationTextBlockBindings(d);
                ProcessPickElementButtonBindings(d);
                ProcessHighlightElementsButtonBindings(d);
                ProcessCompletionButtonsBindings(d);
                ProcessXPathTreeViewBindings(d);
                ProcessElementScreenshotBindings(d);
                SwapScreenCornerWhenPickingElement(d);
                CloseWindowWhenCompleted(d);
                ReduceXPathBindings(d);
                ErrorTextBlockBindings(d);

                // Two-way binding, so the checkbox and ReverseXPathNodes stay in step whichever
                // side changes.
                this.Bind(ViewModel, vm => vm.ReverseXPathNodes, v => v.reverseCheckBox.IsChecked)
                    .DisposeWith(d);
            });
        }

        protected override void OnLoaded(RoutedEventArgs e)
        {
            // Places the window in its starting corner when it loads, before the base handler
            // runs.
            MoveToCurrentScreenCorner();
            base.OnLoaded(e);
        }

        private void SwapScreenCorner()
        {
            // Toggles between the two corners; any other value becomes TopRight.
            _currentScreenCorner = _currentScreenCorner == ScreenCorner.TopRight
                ? ScreenCorner.TopLeft
                : ScreenCorner.TopRight;
            MoveToCurrentScreenCorner();
        }

        private void MoveToCurrentScreenCorner()
        {
            var position = this.GetScreenCornerPosition(_currentScreenCorner);
            // When no position can be computed for the corner, the window stays where it is.
            if (position.HasValue)
            {
                Position = position.Value;
            }
        }

        private IObservable<Unit> GetPointerOverObservable()
        {
            var pointerMoved = this
                .GetObservable(PointerMovedEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble)
                .Select(_ => Unit.Default);

            // IsPointerOver is read once, when this method is called. If the pointer already sits
            // over the window, one value is emitted at once, so the window moves away without
            // waiting for a movement.
            if (!IsPointerOver)
            {
                return pointerMoved;
            }

            return pointerMoved.StartWith(Unit.Default);
        }

        private void ProcessToggleableContentBindings(CompositeDisposable d)
        {
            var isPicking = this.WhenAnyObservable(x => x.ViewModel.PickElementCommand.IsExecuting);

            // Secondary content is active while picking or reducing is executing, and inactive
            // only when both are idle.
            isPicking
                .CombineLatest(this.WhenAnyObservable(x => x.ViewModel.ReduceXPathCommand.IsExecuting))
                .Select(commands => commands.Item1 || commands.Item2)
                .BindTo(toggleableContent, x => x.IsSecondaryContentActive)
                .DisposeWith(d);

            // Help text changes only when a command starts. When it finishes, the last text stays.
            this.WhenAnyObservable(v => v.ViewModel.PickElementCommand.IsExecuting)
                .Where(x => x)
                .Select(_ => UI.PickerWindow_HelpDescription)
                .BindTo(helpDescriptionTextBlock, x => x.Text)
                .DisposeWith(d);

            this.WhenAnyObservable(v => v.ViewModel.ReduceXPathCommand.IsExecuting)
                .Where(x => x)
                .Select(_ => UI.PickerWindow_ReduceExecuting_HelpDescription)
                .BindTo(helpDescriptionTextBlock, x => x.Text)
                .DisposeWith(d);
        }

        private void ProcessNotificationTextBlockBindings(CompositeDisposable d)
        {
            // Publish().RefCount() shares one subscription to the highlight results among the
            // three bindings below.
            var highlightResults = this
                .WhenAnyObservable(v => v.ViewModel.HighlightCurrentElementCommand)
                .Publish()
                .RefCount();

            // The notification is shown (opacity 1) after a highlight result and hidden (0) after
            // a pick result. DistinctUntilChanged skips repeated writes of the same opacity.
            highlightResults
                .Select(_ => 1d)
                .Merge(this.WhenAnyObservable(v => v.ViewModel.PickElementCommand).Select(_ => 0d))
                .DistinctUntilChanged()
                .BindTo(notificationTextBlock, x => x.Opacity)
                .DisposeWith(d);

            // Colour from the match count: 3 gives orange, 1 gives green, and 0 or less gives red.
            highlightResults
                .Select(count => count switch
                {
                    > 1 => Brushes.Orange,
                    1 => Brushes.Green,
                    _ => Brushes.Red,
                })
                .BindTo(notificationTextBlock, x => x.Foreground)
                .DisposeWith(d);

            highlightResults
                .Select(count => string.Format(UI.MatchingElementsFormat, count))
                .BindTo(notificationTextBlock, x => x.Text)
                .DisposeWith(d);
        }

        private void ProcessPickElementButtonBindings(CompositeDisposable d)
        {
            this.BindCommand(ViewModel, vm => vm.PickElementCommand, v => v.pickElementButton)
                .DisposeWith(d);
        }

        private void ProcessHighlightElementsButtonBindings(CompositeDisposable d)
        {
            this.BindCommand(ViewModel, vm => vm.HighlightCurrentElementCommand, v => v.highlightElementsButton)
                .DisposeWith(d);
        }

        private void ProcessCompletionButtonsBindings(CompositeDisposable d)
        {
            this.BindCommand(ViewModel, vm => vm.CompleteCommand, v => v.completeConfirmButton)
                .DisposeWith(d);

            // Cancel closes the window directly, without running CompleteCommand.
            completeCancelButton
                .GetObservable(Button.ClickEvent, RoutingStrategies.Direct | RoutingStrategies.Bubble)
                .Do(_ => Close())
                .Subscribe()
                .DisposeWith(d);
        }

        private void ProcessXPathTreeViewBindings(CompositeDisposable d)
        {
            // The tree is visible only when there is at least one XPath node.
            this.WhenAnyValue(v => v.ViewModel.XPathNodes.Count)
                .Select(count => count > 0)
                .BindTo(xPathTreeView, x => x.IsVisible)
                .DisposeWith(d);

            this.WhenAnyValue(v => v.ViewModel.XPathNodes)
                .BindTo(xPathTreeView, x => x.ItemsSource)
                .DisposeWith(d);
        }

        private void ProcessElementScreenshotBindings(CompositeDisposable d)
        {
            // StartWith(null) keeps the expander hidden until a screenshot arrives.
            // Replay(1).RefCount() shares the latest value with both subscribers below.
            var screenshots = this
                .WhenAnyValue(v => v.ViewModel.ElementInformationViewModel.XPathSettings.ScreenShotBase64)
                .StartWith((string)null)
                .Replay(1)
                .RefCount();

            Func<string, bool> hasScreenshot = base64 => !string.IsNullOrEmpty(base64);

            screenshots
                .Select(hasScreenshot)
                .BindTo(elementScreenshotExpander, x => x.IsVisible)
                .DisposeWith(d);

            // Null or empty strings are filtered out before decoding. Each remaining string is
            // decoded to bytes, wrapped in a MemoryStream and loaded as a Bitmap for the image.
            screenshots
                .Where(hasScreenshot)
                .Select(Convert.FromBase64String)
                .Select(buffer => new MemoryStream(buffer))
                .Select(stream => new Bitmap(stream))
                .BindTo(elementScreenshotImage, x => x.Source)
                .DisposeWith(d);
        }

        private void SwapScreenCornerWhenPickingElement(CompositeDisposable d)
        {
            // Replay(1).RefCount() lets both branches below share one subscription and see the
            // latest picking state.
            var isPicking = this
                .WhenAnyObservable(x => x.ViewModel.PickElementCommand.IsExecuting)
                .Replay(1)
                .RefCount();

            var whilePicking = isPicking
                .Where(picking => picking)
                .Select(_ => GetPointerOverObservable().Do(_ => SwapScreenCorner()));

            var whileIdle = isPicking
                .Where(picking => !picking)
                .Select(_ => Observable.Never<Unit>());

            // Switch keeps only the newest inner stream. Starting a pick subscribes to pointer
            // movement, which swaps corners. Stopping replaces it with Never, which unsubscribes
            // the pointer stream, so swapping stops.
            whilePicking
                .Merge(whileIdle)
                .Switch()
                .Subscribe()
                .DisposeWith(d);
        }

        private void CloseWindowWhenCompleted(CompositeDisposable d)
        {
            // Close runs on the main thread scheduler because the command result may not arrive on
            // the UI thread.
            this.WhenAnyObservable(v => v.ViewModel.CompleteCommand)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do(_ => Close())
                .Subscribe()
                .DisposeWith(d);
        }

        private void ErrorTextBlockBindings(CompositeDisposable d)
        {
            // The error block is visible only when the text has a non-whitespace character.
            this.WhenAnyValue(x => x.ViewModel.ErrorText)
                .Select(text => !string.IsNullOrWhiteSpace(text))
                .BindTo(errorTextBlock, x => x.IsVisible)
                .DisposeWith(d);

            this.OneWayBind(ViewModel, vm => vm.ErrorText, v => v.errorTextBlock.Text)
                .DisposeWith(d);
        }

        private void ReduceXPathBindings(CompositeDisposable d)
        {
            this.BindCommand(ViewModel, vm => vm.ReduceXPathCommand, v => v.reduceButton)
                .DisposeWith(d);
        }
    }
}
