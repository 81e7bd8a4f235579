/*
 * Code-behind for a WPF window that connects an AssistantMainViewModel to controls for building a
 * regular expression from user examples or a free prompt, trying it against text in an AvalonEdit
 * editor with live match highlighting, toggling regex options and showing positive and negative
 * test results. All wiring happens inside WhenActivated, and most subscriptions are added to the
 * activation disposable so they end when the view deactivates. View-model busy and connection
 * flags drive which buttons are visible or enabled. Changes to the regex result, its options, the
 * generated input string or the editor text all funnel into HighlightRegexMatches, which pushes
 * the current regex into the editor's highlighting definition and redraws. Closing runs the
 * AssignOutProperty command, whose result closes the window, and Ctrl+Enter, Ctrl+Z and Ctrl+Y are
 * routed to commands.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Studio.Views.GPT.Helpers;
using ICSharpCode.AvalonEdit.Highlighting;
using ReactiveUI;
using Studio.Assistive;
using UI;
using Studio.ViewModels.GPT.Assistant;
using System.Windows.Controls.Primitives;
using System.Reactive;

namespace Studio.Views.GPT.Assistant;

public partial class AssistantMainView : ReactiveWindow<AssistantMainViewModel>
{
    public AssistantMainView()
    {
        // Named controls must exist before the bindings below reference them, so this runs first.
        InitializeComponent();
        this.WhenActivated(d =>
        {
            // Two-way: expanding the left expander sets IsUsingExamples, and the view model can
            // expand or collapse it.
            this.Bind(ViewModel,
                    vm => vm.IsUsingExamples,
                    v => v.leftExpander.IsExpanded)
                .DisposeWith(d);
            // The examples expander is locked while examples are being created so they cannot be
            // edited mid-run.
            this.OneWayBind(ViewModel,
                    vm => vm.IsCreactingGptExamples,
                    v => v.leftExpander.IsEnabled,
                    value => !value)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.IsUsingExamples,
                    v => v.leftExpanderLabel.Visibility,
                    isUsing => isUsing ? Visibility.Collapsed : Visibility.Visible)
                .DisposeWith(d);
            // Reads IsGeneratingRegEx at the moment IsGptConnected changes; the subscription below
            // also writes this Visibility, so whichever source emitted last decides it.
            this.OneWayBind(ViewModel,
                    vm => vm.IsGptConnected,
                    v => v.executeQueryWithExamplesButton.Visibility,
                    isConnected =>
                        isConnected && !ViewModel!.IsGeneratingRegEx
                            ? Visibility.Visible
                            : Visibility.Collapsed)
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.GenerateRegEx,
                    v => v.executeQueryWithExamplesButton)
                .DisposeWith(d);
            // A bool is bound to Visibility here, relying on ReactiveUI's bool-to-Visibility
            // conversion; while generating, the run button is hidden, and it is only shown when
            // connected.
            this.WhenAnyValue(v => v.ViewModel!.IsGeneratingRegEx)
                .Select(value => ViewModel!.IsGptConnected ? !value : false)
                .BindTo(this, v => v.executeQueryWithExamplesButton.Visibility)
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.CancelGeneratingRegEx,
                    v => v.cancelExecutingGptQueryFromExamplesButton)
                .DisposeWith(d);
            // The cancel button is the mirror of the run button: visible exactly while generation
            // is in progress.
            this.WhenAnyValue(v => v.ViewModel!.IsGeneratingRegEx)
                .BindTo(this, v => v.cancelExecutingGptQueryFromExamplesButton.Visibility)
                .DisposeWith(d);
            // Each result of GenerateRegEx switches the layout from the examples pane to the
            // result pane.
            ViewModel!.GenerateRegEx
                .Subscribe(_ =>
                {
                    leftExpander.IsExpanded = false;
                    rightExpander.IsExpanded = true;
                })
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.UserExamples, v => v.userExamplesTextBox.Text)
                .DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel!.IsGptConnected)
                .Subscribe(isConnected =>
                {
                    gptInputExpander.Visibility =
                        isConnected ? Visibility.Visible : Visibility.Collapsed;
                })
                .DisposeWith(d);
            // WhenAnyValue emits the current value on subscription, so the input expander starts
            // collapsed and collapses again whenever its visibility changes.
            this.WhenAnyValue(v => v.gptInputExpander.IsVisible)
                .Subscribe(_ => gptInputExpander.IsExpanded = false)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.SystemContext, v => v.systemContextTextBox.Text)
                .DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel!.IsGptConnected)
                .Subscribe(isConnected =>
                {
                    // The result heading text is one of two localized strings, chosen by the
                    // connection state.
                    regExResultTextBlock.Text = isConnected
                        ? LocalizationUI.UIElements.GptAssistant_RegEx_GPT
                        : LocalizationUI.UIElements.GptAssistant_RegEx;
                })
                .DisposeWith(d);
            // The prompt box and the examples pane are alternatives: the prompt is hidden whenever
            // examples are in use.
            this.OneWayBind(ViewModel,
                    vm => vm.IsUsingExamples,
                    v => v.promptGroupBox.Visibility,
                    isUsing => isUsing ? Visibility.Collapsed : Visibility.Visible)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.Prompt, v => v.promptTextBox.Text).DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.ExecuteGptQuery,
                    v => v.executeGptQueryButton)
                .DisposeWith(d);
            // Same pattern as the examples pane: run and cancel buttons swap visibility on
            // IsGeneratingRegEx.
            this.WhenAnyValue(v => v.ViewModel!.IsGeneratingRegEx)
                .Select(value => !value)
                .BindTo(this, v => v.executeGptQueryButton.Visibility)
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.CancelGeneratingRegEx,
                    v => v.cancelExecutingGptQueryButton)
                .DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel!.IsGeneratingRegEx)
                .BindTo(this, v => v.cancelExecutingGptQueryButton.Visibility)
                .DisposeWith(d);
            // The result text box gets the busy flag passed to HandleBusyness on every change.
            this.WhenAnyValue(v => v.ViewModel.IsGeneratingRegEx)
                .Subscribe(isBusy => regExResultTextBox.HandleBusyness(isBusy))
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.GenerateInString,
                    v => v.generateInStringButton)
                .DisposeWith(d);
            // Strips leading @ characters and quotes and trailing quotes, so a C# literal such as
            // @"a\d+" becomes a\d+ in the editor; this assignment also changes textEditor.Text and
            // so triggers highlighting.
            this.WhenAnyValue(v => v.ViewModel!.InPropertyString)
                .Subscribe(str => textEditor.Text =
                    str.TrimStart('@').TrimStart('"').TrimEnd('"'))
                .DisposeWith(d);

            // The custom definition is installed before the error event is observed and before any
            // code reads MainRuleSet.Rules.
            textEditor.SyntaxHighlighting = new AvalonEditHighLightingDefinition();
            // Turns the editor's highlighting-error event into an observable; ObserveOnDispatcher
            // runs the handler on the UI thread because it touches controls.
            Observable
                .FromEventPattern<HighLightingErrorEventHandler, string>(
                    handler => textEditor.OnHighLightingError += handler,
                    handler => textEditor.OnHighLightingError -= handler)
                .ObserveOnDispatcher()
                .Subscribe(pattern =>
                {
                    highlightingErrorTextBlock.Visibility = Visibility.Visible;
                    highlightingErrorTextBlock.Text = pattern.EventArgs;
                    // Clearing the rules drops the pattern that failed, so the editor stops
                    // highlighting until HighlightRegexMatches installs a new rule.
                    textEditor.SyntaxHighlighting.MainRuleSet.Rules?.Clear();
                })
                .DisposeWith(d);
            // A null or empty result leaves no pattern to highlight, so any old match rule is
            // removed.
            this.WhenAnyValue(v => v.ViewModel!.RegExResult)
                .Where(text => string.IsNullOrEmpty(text))
                .Subscribe(_ => textEditor.SyntaxHighlighting.MainRuleSet.Rules?.Clear())
                .DisposeWith(d);
            // Four triggers are merged into one; each WhenAnyValue also emits its current value on
            // subscription, so highlighting runs several times on activation and then on every
            // change of result, options, generated string or editor text.
            Observable.Merge(
                    this.WhenAnyValue(v => v.ViewModel!.RegExResult).Select(_ => true),
                    this.WhenAnyValue(v => v.ViewModel!.RegExOptions).Select(_ => true),
                    this.WhenAnyObservable(v => v.ViewModel!.GenerateInString)
                        .Select(_ => true),
                    this.WhenAnyValue(v => v.textEditor.Text)
                        .Select(_ => true)
                )
                .Subscribe(_ => HighlightRegexMatches())
                .DisposeWith(d);
            // RegExResultErrorVisibility is set by HighlightRegexMatches; this only reflects it on
            // the error label.
            this.OneWayBind(ViewModel,
                    vm => vm.RegExResultErrorVisibility,
                    v => v.regExResultErrorTextBlock.Visibility,
                    isError => isError ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);

            this.Bind(ViewModel, vm => vm.RegExResult, v => v.regExResultTextBox.Text)
                .DisposeWith(d);
            copyResultButton.Events().Click
                .Subscribe(_ => Clipboard.SetText(ViewModel!.RegExResult))
                .DisposeWith(d);
            // The flag is toggled before animating because AnimateRegexOptions reads the new value
            // to choose its direction.
            showRegexOptionsButton.Events().Click
                .Subscribe(_ =>
                {
                    ViewModel!.ShowRegExOptions = !ViewModel.ShowRegExOptions;
                    AnimateRegexOptions();
                });
            this.Bind(ViewModel, vm => vm.RegExOptionIgnoreCase,
                    v => v.optionIgnoreCaseToggleButton.IsChecked)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RegExOptionMultiLine,
                    v => v.optionMultiLineToggleButton.IsChecked)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RegExOptionSingleLine,
                    v => v.optionSingleLineToggleButton.IsChecked)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RegExOptionExplicitCapture,
                    v => v.optionExplicitCaptureToggleButton.IsChecked)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RegExOptionIgnorePatternWhitespace,
                    v => v.optionIgnorePatternWhitespaceToggleButton.IsChecked)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RegExOptionRightToLeft,
                    v => v.optionRightToLeftToggleButton.IsChecked)
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RegExOptionECMAScript,
                    v => v.optionECMAScriptToggleButton.IsChecked)
                .DisposeWith(d);
            // With ECMAScript on, only IgnoreCase and MultiLine stay enabled, matching the .NET
            // rule that RegexOptions.ECMAScript may only be combined with IgnoreCase and
            // Multiline; other combinations make Regex throw.
            this.WhenAnyValue(v => v.ViewModel!.RegExOptionECMAScript)
                .Subscribe(isSelected =>
                {
                    optionRightToLeftToggleButton.IsEnabled =
                        optionCultureInvariantToggleButton.IsEnabled =
                            optionIgnorePatternWhitespaceToggleButton.IsEnabled =
                                optionExplicitCaptureToggleButton.IsEnabled =
                                    optionSingleLineToggleButton.IsEnabled =
                                        !isSelected;
                })
                .DisposeWith(d);
            this.Bind(ViewModel, vm => vm.RegExOptionCultureInvariant,
                    v => v.optionCultureInvariantToggleButton.IsChecked)
                .DisposeWith(d);

            this.WhenAnyValue(v => v.rightExpander.IsExpanded)
                .Subscribe(isExpanded =>
                    rightExpanderLabel.Visibility = isExpanded
                        ? Visibility.Collapsed
                        : Visibility.Visible)
                .DisposeWith(d);

            // Two sources feed one Visibility: the inverted creating flag and the command's
            // CanExecute, and the button follows whichever emitted last.
            this.WhenAnyValue(v => v.ViewModel!.IsCreactingGptExamples)
                .Select(value => !value)
                .Merge(this.WhenAnyObservable(v => v.ViewModel!.RefreshAndCheckGptExamples
                        .CanExecute)
                    .Select(value => value)
                )
                .Subscribe(isEnabled => refreshGptExamplesButton.Visibility =
                    isEnabled ? Visibility.Visible : Visibility.Collapsed)
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.RefreshAndCheckGptExamples,
                    v => v.refreshGptExamplesButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.CancelGeneratingGptExamples,
                    v => v.cancelRefreshingGptExamplesButton)
                .DisposeWith(d);
            this.WhenAnyValue(v => v.ViewModel!.IsCreactingGptExamples)
                .BindTo(this, v => v.cancelRefreshingGptExamplesButton.Visibility)
                .DisposeWith(d);
            // Both result lists get the same busy flag as one array.
            this.WhenAnyValue(v => v.ViewModel!.IsCreactingGptExamples)
                .Subscribe(
                    isBusy => new Control[] { positiveTestResultsListBox, negativeTestResultsListBox }
                        .HandleBusyness(isBusy))
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    vm => vm.ClearTestResults,
                    v => v.clearTestResultsButton)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.PositiveTestResults,
                    v => v.positiveTestResultsListBox.ItemsSource)
                .DisposeWith(d);
            this.OneWayBind(ViewModel,
                    vm => vm.NegativeTestResults,
                    v => v.negativeTestResultsListBox.ItemsSource)
                .DisposeWith(d);
            
            this.BindCommand(ViewModel, 
                x => x.ShowGptConnectPanel, 
                x => x.gptConnectionButton).DisposeWith(d);
            // The connection button is disabled while either long-running operation is active, so
            // the connection is not changed mid-request.
            this.WhenAnyValue(
                    x => x.ViewModel!.IsGeneratingRegEx,
                    x => x.ViewModel!.IsCreactingGptExamples,
                    (generating, creating) => !generating && !creating)
                .BindTo(this, x => x.gptConnectionButton.IsEnabled)
                .DisposeWith(d);
            this.OneWayBind(
                    ViewModel, 
                    x => x.IsGptConnected,
                    x => x.gptConnectIndicator.Fill,
                    connected => connected ? Brushes.LightGreen : Brushes.Red)
                .DisposeWith(d);
            
            this.BindCommand(ViewModel,
                    x => x.UnDo,
                    x => x.unDoButton)
                .DisposeWith(d);
            this.BindCommand(ViewModel,
                    x => x.ReDo,
                    x => x.reDoButton)
                .DisposeWith(d);
            // The close button does not close directly; it runs AssignOutProperty, and the
            // subscription below closes the window once the command emits.
            this.BindCommand(ViewModel,
                    x => x.AssignOutProperty,
                    x => x.closeButton)
                .DisposeWith(d);
            ViewModel.AssignOutProperty
                .Subscribe(_ => this.GetWindow().Close())
                .DisposeWith(d);
            
            // The modifier test is an exact match, so Ctrl+Shift+Enter does not fire; the event is
            // marked handled so later handlers on the route skip it, and InvokeCommand only
            // executes when the command can execute.
            this.GetWindow().Events().KeyDown
                .Where(e => e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Enter)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel!.AssignOutProperty)
                .DisposeWith(d);
            
            // Ctrl+Z is mapped to the view model's UnDo command the same way.
            this.GetWindow().Events().KeyDown
                .Where(e => e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Z)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel!.UnDo)
                .DisposeWith(d);
            // Ctrl+Y is mapped to ReDo the same way.
            this.GetWindow().Events().KeyDown
                .Where(e => e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.Y)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default)
                .InvokeCommand(this, v => v.ViewModel!.ReDo)
                .DisposeWith(d);
        });
    }

    private void OnExpandLeft(
        object sender,
        RoutedEventArgs e)
    {
        // Grows the left pane from 0 to 200 over 0.2 s each time this fires; the animation holds
        // its end value, overriding any local Width.
        var animation = new DoubleAnimation
        {
            Duration = TimeSpan.FromSeconds(0.2),
            From = 0,
            To = 200
        };
        leftPaneBorder.BeginAnimation(WidthProperty, animation);
    }

    private void OnExpandRight(
        object sender,
        RoutedEventArgs e)
    {
        // Same 0 to 200 width animation for the right pane.
        var animation = new DoubleAnimation
        {
            Duration = TimeSpan.FromSeconds(0.2),
            From = 0,
            To = 200
        };
        rightPaneBorder.BeginAnimation(WidthProperty, animation);
    }

    private void AnimateRegexOptions()
    {
        // Opening animates MaxHeight 0 to 100; closing starts from the actual height, so a panel
        // 80 px tall shrinks 80 to 0 with no pause that starting from 100 would cause.
        var animation = new DoubleAnimation
        {
            Duration = TimeSpan.FromSeconds(0.2),
            From = ViewModel!.ShowRegExOptions ? 0 : regexOptionsPanel.ActualHeight,
            To = ViewModel!.ShowRegExOptions ? 100 : 0
        };
        regexOptionsPanel.BeginAnimation(MaxHeightProperty, animation);
    }

    /// <summary>
    /// Called after each merged trigger; it rebuilds the highlighting rule from the current regex
    /// and options and reports pattern errors through RegExResultErrorVisibility.
    /// </summary>
    private void HighlightRegexMatches()
    {
        // Cleared first so an error from an earlier invalid pattern vanishes once a valid one is
        // processed.
        ViewModel!.RegExResultErrorVisibility = false;
        var rules = textEditor.SyntaxHighlighting.MainRuleSet.Rules;
        // With no rule collection there is nothing to update, and the method returns without
        // redrawing.
        if (rules != null)
        {
            try
            {
                var regex = ViewModel!.CurrentRegExWithOptions;
                // A null regex or an empty pattern leaves the existing rules untouched.
                if (regex != null && regex.ToString() != string.Empty)
                {
                    if (textEditor.SyntaxHighlighting is AvalonEditHighLightingDefinition highLightingDefinition)
                    {
                        highLightingDefinition.UpdateRegExRule(regex);
                    }
                }
            }
            catch (ArgumentException)
            {
                // Any ArgumentException thrown in the try block, such as from an invalid pattern,
                // shows the error label and removes the rules so stale matches are not drawn.
                ViewModel!.RegExResultErrorVisibility = true;
                rules.Clear();
            }
            finally
            {
                // Any message left by the highlighting-error handler is cleared on every attempt,
                // valid or not.
                if (highlightingErrorTextBlock.Visibility == Visibility.Visible)
                {
                    highlightingErrorTextBlock.Visibility = Visibility.Collapsed;
                    highlightingErrorTextBlock.Text = string.Empty;
                }
                // Rule changes do not repaint on their own, so the view is redrawn to show the new
                // highlighting.
                textEditor.TextArea.TextView.Redraw();
            }
        }
    }
}
