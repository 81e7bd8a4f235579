/*
 * Builds the view for a comment step: on activation, reactive pipelines decide whether the
 * collapse toggle is visible, based on the settings' display mode, whether the text box is being
 * edited, and a measured wrapped line count compared with the configured height. Settings update
 * events become one shared observable that feeds both the display-mode and height streams.
 * Double-clicking the border raises the text box above it and focuses it, and losing focus
 * restores the order. Typed text is copied into the bound step, and Escape moves focus onward.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using BR.Helpers;
using VALVINOR.Logic;
using ReactiveUI;
using Splat;
using VALVINOR.Extensions;
using Studio.Settings;
using Studio.ViewModels.ProjectScreen;

namespace Studio.Views.ProjectScreen;

public partial class StringsCommentStepView : ReactiveUserControl<CommentStep>
{
    public StringsCommentStepView()
    {
        // Activate runs on each activation, and everything added to its CompositeDisposable is
        // disposed on deactivation, so handlers do not outlive the view.
        this.WhenActivated(Activate);
        InitializeComponent();
    }

    private void Activate(System.Reactive.Disposables.CompositeDisposable d)
    {
        var settings = Locator.Current.GetRequiredService<IApplicationSettings>();
        // Publish().RefCount() attaches a single SettingsUpdated handler however many streams
        // derive from it, and detaches it when the last subscriber leaves.
        var settingsUpdatedObservable = Observable.FromEventPattern(
            handler => settings.SettingsUpdated += handler,
            handler => settings.SettingsUpdated -= handler
        ).Publish().RefCount();

        // StartWith emits the current mode at once so the toggle is set before any update;
        // Replay(1) lets both filtering branches below share one sequence.
        var commentsDisplayModeObservable = settingsUpdatedObservable.Select(_ => settings.CommentsDisplayMode)
            .StartWith(settings.CommentsDisplayMode)
            .DistinctUntilChanged()
            .Replay(1)
            .RefCount();

        var commentsHeightObservable = settingsUpdatedObservable.Select(_ => settings.CommentsHeigth)
            .StartWith(settings.CommentsHeigth)
            .DistinctUntilChanged();

        var isEditingObservable = MainCommentTextBox.WhenAnyValue(x => x.IsKeyboardFocusWithin);

        // Text changes and layout passes both trigger recounting, since a width change alters
        // wrapping; DistinctUntilChanged drops the repeated equal counts that layout passes
        // produce.
        var lineCountObservable = Observable.Merge(
                Observable.FromEventPattern<TextChangedEventHandler, TextChangedEventArgs>(
                    handler => MainCommentTextBox.TextChanged += handler,
                    handler => MainCommentTextBox.TextChanged -= handler
                ).Select(_ => Unit.Default),
                Observable.FromEventPattern(
                    handler => MainCommentTextBox.LayoutUpdated += handler,
                    handler => MainCommentTextBox.LayoutUpdated -= handler
                ).Select(_ => Unit.Default)
            )
            .Select(_ => CalculateLineCount(MainCommentTextBox))
            .DistinctUntilChanged();

        // Emits only once all three sources have a value; for example, with a height of 3, a count
        // of 5 and no editing, the toggle is shown.
        var shouldShowCollapseToggleObservable = Observable.CombineLatest(
            isEditingObservable,
            lineCountObservable,
            commentsHeightObservable,
            (isEditing, lineCount, commentHeight) => !isEditing && lineCount > commentHeight
        );

        var displayModeSpecificObservables = Observable.Merge(
            commentsDisplayModeObservable
                .Where(displayMode => displayMode == CommentsDisplayMode.Collapsed)
                .Select(_ => shouldShowCollapseToggleObservable),
            commentsDisplayModeObservable
                .Where(displayMode => displayMode == CommentsDisplayMode.Expanded)
                .Select(_ => Observable.Return(false))
        );

        // Switch drops the previous inner stream on each mode change, so Expanded yields a single
        // false and Collapsed follows the combined condition.
        displayModeSpecificObservables
            .Switch()
            .Select(shouldShow => shouldShow ? Visibility.Visible : Visibility.Collapsed)
            .ObserveOn(RxApp.MainThreadScheduler)
            .BindTo(CollapseTextBlock, x => x.Visibility)
            .DisposeWith(d);

        MainCommentTextBox.Events().Loaded
            .Do(_ =>
            {
                if (settings.CommentsDisplayMode == CommentsDisplayMode.Collapsed)
                {
                    // On load the collapsed state is reset to match the current display mode,
                    // whatever it was before.
                    ViewModel.IsCollapsed = true;
                }
                else
                {
                    ViewModel.IsCollapsed = false;
                }
            })
            .Subscribe()
            .DisposeWith(d);

        // Handle double mouse left button down to focus comment text box and move it on top
        MainCommentBorder.Events().MouseLeftButtonDown
            .Where(args => args.ClickCount == 2)
            .Do(_ =>
            {
                // Skipped when already focused, so a double-click during editing does not move the
                // caret; the z-order swap puts the text box above the border.
                if (!MainCommentTextBox.IsFocused)
                {
                    Panel.SetZIndex(MainCommentBorder, 0);
                    Panel.SetZIndex(MainCommentTextBox, 1);
                    MainCommentTextBox.Focus();
                    MainCommentTextBox.CaretIndex = MainCommentTextBox.Text.Length;
                }
            })
            .Subscribe()
            .DisposeWith(d);

        // Handle click on collapse text block to toggle the collapsed state
        CollapseTextBlock.Events().MouseLeftButtonDown
            .Do(_ =>
            {
                // Flips the collapsed state regardless of the display mode.
                ViewModel.IsCollapsed = !ViewModel.IsCollapsed;
            })
            .Subscribe()
            .DisposeWith(d);

        MainCommentTextBox.Events().LostFocus
            .Do(_ =>
            {
                // Puts the border back on top once editing ends.
                Panel.SetZIndex(MainCommentTextBox, 0);
                Panel.SetZIndex(MainCommentBorder, 1);
            })
            .Subscribe()
            .DisposeWith(d);
    }

    private int CalculateLineCount(TextBox textBox)
    {
        var lines = textBox.Text.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        var typeface = new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch);
        int lineCount = 0;

        foreach (var line in lines)
        {
            var formattedText = new FormattedText(
                line,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                typeface,
                textBox.FontSize,
                Brushes.Black,
                new NumberSubstitution(),
                TextFormattingMode.Display
            );

            double totalWidth = textBox.ActualWidth - textBox.Padding.Left - textBox.Padding.Right;
            int wrappedLines = (int)Math.Ceiling(formattedText.Width / totalWidth);
            lineCount += wrappedLines;
        }

        return lineCount;
    }

    private void CommentBox_TextChanged(object sender, TextChangedEventArgs e)
    {
        // Writes to the step only when the sender's DataContext is a CommentStep and the sender is
        // a TextBox.
        var commentStep = (sender as FrameworkElement)?.DataContext as CommentStep;
        var text = (sender as TextBox)?.Text;

        if (commentStep is not null && text is not null)
        {
            commentStep.Text = text;
        }
    }

    private void HandleCommentBoxKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        if (sender is TextBox textBox && e.Key == System.Windows.Input.Key.Escape)
        {
            // Moving focus away fires LostFocus, which restores the border above the text box.
            textBox.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Next));
        }
    }
}
