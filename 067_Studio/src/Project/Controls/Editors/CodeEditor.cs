/*
 * Extends an AvalonEdit text editor for script editing. It adds completion lists on "." or
 * Ctrl+Space, a method-overload popup on "(" or Ctrl+Alt+Space, a Ctrl+R rename dialog, a command
 * that pastes the clipboard as a verbatim string, and font scaling with Ctrl plus the mouse wheel
 * or keypad +/-. The font size is derived by coercion: FontScale is clamped, or forced to 1 while
 * scaling is disabled, and FontSize is its base value times FontScale, so each scale change
 * re-coerces FontSize and rescales the scroll offsets. Completion and overload data come from
 * Coder, given the text, caret offset, ScriptContext and the namespaces resolved by
 * GetScriptNamespaces.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ICSharpCode.AvalonEdit.CodeCompletion;
using System.Collections.Generic;
using Studio.Project.Helpers;
using CodeContractor.CodeAnalysis;
using Studio.Views.Editors;
using Studio.Views.ProjectScreen.Tools;
using GongSolutions.Wpf.DragDrop.Utilities;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.Text;
using Studio.ViewModels.ProjectScreen.Tools;
using Studio.Project.Commands;
using Studio.Settings;
using System.Threading.Tasks;
using VALVINOR.Logic;
using Studio.Interactions;
using UI;

namespace Studio.Project.Controls.Editors;

internal class CodeEditor : ICSharpCode.AvalonEdit.TextEditor
{
    /// <summary>
    /// Bounds applied by FontScaleCoerceValueCallback only while IsFontScalingEnabled is true.
    /// </summary>
    internal const double MinFontScale = 0.25;
    internal const double MaxFontScale = 8;
    private const double DefaultFontScale = 1;
    /// <summary>
    /// ScaleFont uses the small step below 1 and the large step above it, so the steps match on
    /// either side of 1.
    /// </summary>
    private const double FontScaleSmallDelta = 0.125;
    private const double FontScaleLargeDelta = 0.25;

    /// <summary>
    /// Registered so Text can be a binding target. The change callback copies a bound value into
    /// the editor's document, and skips the assignment when the text already matches, so a binding
    /// that echoes the current text does not replace the document.
    /// </summary>
    public static readonly DependencyProperty TextProperty =
        DependencyProperty.Register(
            nameof(Text),
            typeof(string),
            typeof(CodeEditor),
            new PropertyMetadata((obj, args) =>
            {
                var target = (ICSharpCode.AvalonEdit.TextEditor)obj;
                if (target.Text != (string)args.NewValue)
                    target.Text = (string)args.NewValue;
            }));

    /// <summary>
    /// Reads and writes the editor document directly rather than the dependency property value;
    /// bound values reach the document only through TextProperty's callback.
    /// </summary>
    public new string Text
    {
        get => base.Text;
        set => base.Text = value;
    }

    /// <summary>
    /// When true, Element_PreviewKeyDown moves keyboard focus to the next element on Tab.
    /// </summary>
    public static readonly DependencyProperty ChangeFocusOnTabProperty =
        DependencyProperty.Register(
            nameof(ChangeFocusOnTab),
            typeof(bool),
            typeof(CodeEditor),
            new PropertyMetadata(false));

    public bool ChangeFocusOnTab
    {
        get => (bool)GetValue(ChangeFocusOnTabProperty);
        set => SetValue(ChangeFocusOnTabProperty, value);
    }

    /// <summary>
    /// When true, Element_PreviewKeyDown moves focus to the next element on Enter pressed with no
    /// modifiers; Shift+Enter and similar combinations are not redirected.
    /// </summary>
    public static readonly DependencyProperty ChangeFocusOnEnterProperty =
        DependencyProperty.Register(
            nameof(ChangeFocusOnEnter),
            typeof(bool),
            typeof(CodeEditor),
            new PropertyMetadata(false));

    public bool ChangeFocusOnEnter
    {
        get => (bool)GetValue(ChangeFocusOnEnterProperty);
        set => SetValue(ChangeFocusOnEnterProperty, value);
    }

    public new static readonly DependencyProperty ScriptContextProperty =
        DependencyProperty.Register(nameof(ScriptContext), typeof(VALVINOR.Engine.Context), typeof(CodeEditor), new PropertyMetadata(null));

    public new VALVINOR.Engine.Context ScriptContext
    {
        get
        {
            // Forces any binding to re-read its source before returning, so the context reflects
            // the current source value even if the source raised no change notification.
            GetBindingExpression(ScriptContextProperty)?.UpdateTarget();

            return GetValue(ScriptContextProperty) as VALVINOR.Engine.Context;
        }

        set => SetValue(ScriptContextProperty, value);
    }

    public static readonly DependencyProperty ScriptDocumentProperty =
        DependencyProperty.Register(nameof(ScriptDocument), typeof(ViewModels.ProjectScreen.ScriptDocumentViewModel), typeof(CodeEditor), new PropertyMetadata(null));

    public ViewModels.ProjectScreen.ScriptDocumentViewModel ScriptDocument
    {
        get => (ViewModels.ProjectScreen.ScriptDocumentViewModel)GetValue(ScriptDocumentProperty);
        set => SetValue(ScriptDocumentProperty, value);
    }

    public static readonly DependencyProperty EditableStepPropertyValueProperty =
        DependencyProperty.Register(nameof(EditableStepPropertyValue), typeof(StepPropertyValue), typeof(CodeEditor), new PropertyMetadata(null));

    public StepPropertyValue EditableStepPropertyValue
    {
        get => (StepPropertyValue)GetValue(EditableStepPropertyValueProperty);
        set => SetValue(EditableStepPropertyValueProperty, value);
    }

    /// <summary>
    /// Inherited, so setting it on an ancestor applies to every nested editor. A change re-coerces
    /// FontScale from its base value: disabling resets the effective scale to 1, and re-enabling
    /// restores the clamped stored value.
    /// </summary>
    public static readonly DependencyProperty IsFontScalingEnabledProperty =
        DependencyProperty.Register(
            nameof(IsFontScalingEnabled),
            typeof(bool),
            typeof(CodeEditor),
            new FrameworkPropertyMetadata(
                false,
                FrameworkPropertyMetadataOptions.Inherits,
                IsFontScalingEnabledPropertyChangedCallback));

    public bool IsFontScalingEnabled
    {
        get => (bool)GetValue(IsFontScalingEnabledProperty);
        set => SetValue(IsFontScalingEnabledProperty, value);
    }

    private static void IsFontScalingEnabledPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        d.CoerceValue(FontScaleProperty);

    /// <summary>
    /// Also inherited, with a default of 1. A change re-coerces FontSize, which multiplies by the
    /// new scale.
    /// </summary>
    public static readonly DependencyProperty FontScaleProperty = DependencyProperty.Register(
        nameof(FontScale),
        typeof(double),
        typeof(CodeEditor),
        new FrameworkPropertyMetadata(
            DefaultFontScale,
            FrameworkPropertyMetadataOptions.Inherits,
            FontScalePropertyChangedCallback,
            FontScaleCoerceValueCallback));

    public double FontScale
    {
        get => (double)GetValue(FontScaleProperty);
        set => SetValue(FontScaleProperty, value);
    }

    private static void FontScalePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        d.CoerceValue(FontSizeProperty);

    /// <summary>
    /// With scaling enabled, a base value of 10 becomes 8 and 0.1 becomes 0.25; with scaling
    /// disabled, any base value yields 1.
    /// </summary>
    private static object FontScaleCoerceValueCallback(DependencyObject d, object baseValue) =>
        ((CodeEditor)d).IsFontScalingEnabled ? Math.Clamp((double)baseValue, MinFontScale, MaxFontScale) : DefaultFontScale;

    static CodeEditor()
    {
        // Overrides FontSize metadata for this type only, adding the scale-based coercion and the
        // scroll-preserving change callback.
        FontSizeProperty.OverrideMetadata(
            typeof(CodeEditor),
            new FrameworkPropertyMetadata(
                FontSizePropertyChangedCallback,
                FontSizeCoerceValueCallback));
    }

    private static void FontSizePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Before the template is applied there is no scroll viewer, so the size changes without
        // adjusting offsets.
        if (d is not CodeEditor editor || editor._scrollViewer is not { } scrollViewer)
            return;

        // Scales both offsets by the size ratio so the same content stays in view: going from 12
        // to 24 gives a ratio of 2, and a vertical offset of 300 becomes 600.
        var scale = (double)e.NewValue / (double)e.OldValue;
        var verticalOffset = scrollViewer.VerticalOffset * scale;
        var horizontalOffset = scrollViewer.HorizontalOffset * scale;

        scrollViewer.ScrollToVerticalOffset(verticalOffset);
        scrollViewer.ScrollToHorizontalOffset(horizontalOffset);
    }

    private static object FontSizeCoerceValueCallback(DependencyObject d, object baseValue)
    {
        var editor = (CodeEditor)d;

        // Multiplies the base, uncoerced size, so repeated coercion does not compound. With a base
        // of 12, a scale of 1.5 gives 18, and a later scale of 2 gives 24, not 36.
        return (double)baseValue * editor.FontScale;
    }

    /// <summary>
    /// Fallback namespace list used by GetScriptNamespaces when no ScriptDocument script is
    /// available.
    /// </summary>
    public IEnumerable<string> Namespaces { get; set; }

    /// <summary>
    /// Remains true until the window's Closed handler clears completionWindow.
    /// </summary>
    public bool IsCompletionWindowOpen => completionWindow is not null;

    /// <summary>
    /// The single completion window being tracked; CreateCompletionWindow closes and replaces it
    /// each time.
    /// </summary>
    private ICSharpCode.AvalonEdit.CodeCompletion.CompletionWindow completionWindow;
    private readonly MethodInfoPopup _methodInfoPopup;
    private ScrollViewer _scrollViewer;
    /// <summary>
    /// Left and right Ctrl are tracked separately by OnKeyDown and OnKeyUp, so releasing one Ctrl
    /// key while the other is held keeps CanScaleFont true.
    /// </summary>
    private bool _isLeftCtrlKeyPressed;
    private bool _isRightCtrlKeyPressed;
    private readonly ICommand PasteAsLiteral;

    private bool CanScaleFont => IsFontScalingEnabled && (_isLeftCtrlKeyPressed || _isRightCtrlKeyPressed);

    public CodeEditor()
        : base()
    {
        // TextEntered opens helpers after a character is typed. TextEntering commits the selected
        // completion item before a non-identifier character is inserted.
        TextArea.TextEntered += new TextCompositionEventHandler(TextEditor_TextArea_TextEntered);
        TextArea.TextEntering += new TextCompositionEventHandler(TextEditor_TextArea_TextEntering);
        PreviewKeyDown += new KeyEventHandler(Element_PreviewKeyDown);
        KeyDown += new KeyEventHandler(Element_KeyDown);

        // The same command instance drives the context menu item and the Ctrl+Alt+V key binding.
        PasteAsLiteral = new PasteAsLiteralCommand(PasteAsLiteralMethodAsync, CanExecuteCustomCommand);
        ContextMenu = new ContextMenu
        {
            ItemsSource = new[]
            {
                new MenuItem { Command = ApplicationCommands.Cut },
                new MenuItem { Command = ApplicationCommands.Copy },
                new MenuItem { Command = ApplicationCommands.Paste },
                new MenuItem
                {
                    Command = PasteAsLiteral,
                    Header = LocalizationUI.UIElements.PasteAsString_Header,
                    Name = "PasteAsString",
                    InputGestureText = LocalizationUI.UIElements.PasteAsString_KeyBinding
                }
            }
        };

        InputBindings.Add(new InputBinding(PasteAsLiteral, new KeyGesture(Key.V, ModifierKeys.Control | ModifierKeys.Alt, LocalizationUI.UIElements.PasteAsString_KeyBinding)));

        _methodInfoPopup = new MethodInfoPopup { PlacementTarget = TextArea };

        // Stored as the local base value. If scaling is disabled at this point, coercion yields 1,
        // but the settings value is reapplied once IsFontScalingEnabled becomes true.
        FontScale = ApplicationSettings.Default.CodeEditorFontScale;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();

        // Kept so FontSizePropertyChangedCallback can adjust the scroll offsets.
        _scrollViewer = (ScrollViewer)Template.FindName("PART_ScrollViewer", this);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        base.OnKeyDown(e);

        if (e.Key == Key.LeftCtrl)
            _isLeftCtrlKeyPressed = true;

        if (e.Key == Key.RightCtrl)
            _isRightCtrlKeyPressed = true;

        // Requires both a tracked Ctrl key and a modifier state of exactly Control, so Ctrl+Shift
        // with keypad +/- does not scale. Key.Add and Key.Subtract are the numeric keypad keys.
        if (CanScaleFont && e is { Key: Key.Add or Key.Subtract, KeyboardDevice: { Modifiers: ModifierKeys.Control } })
        {
            var increaseScale = e.Key == Key.Add;

            ScaleFont(increaseScale);

            e.Handled = true;
        }
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        base.OnKeyUp(e);

        if (e.Key == Key.LeftCtrl)
            _isLeftCtrlKeyPressed = false;

        if (e.Key == Key.RightCtrl)
            _isRightCtrlKeyPressed = false;
    }

    /// <summary>
    /// Handled in the preview phase and marked handled, so a Ctrl+wheel gesture scales the font
    /// instead of scrolling. A positive delta enlarges the text.
    /// </summary>
    protected override void OnPreviewMouseWheel(MouseWheelEventArgs e)
    {
        base.OnPreviewMouseWheel(e);

        if (!CanScaleFont)
            return;

        var increaseScale = e.Delta > 0;

        ScaleFont(increaseScale);

        e.Handled = true;
    }

    /// <summary>
    /// Produces a C# verbatim string literal by doubling each quote: a"b becomes @"a""b". Line
    /// breaks are kept as they are, which verbatim literals allow.
    /// </summary>
    internal static string ShieldingText(string text)
    {
        var shieldedText = text.Replace(@"""", @"""""");

        return $@"@""{shieldedText}""";
    }

    private void TextEditor_TextArea_TextEntered(object sender, TextCompositionEventArgs e)
    {
        switch (e.Text)
        {
            case ".":
                CreateCompletionWindow();
                break;
            case "(":
                // Queued on the dispatcher rather than awaited, so this input event completes
                // first; the returned task is not observed.
                Dispatcher.InvokeAsync(TryShowMethodArgumentsPopupAsync);
                break;
        }
    }

    private void TextEditor_TextArea_TextEntering(object sender, TextCompositionEventArgs e)
    {
        // While completion is open, typing a non-identifier character such as "(" or ";" inserts
        // the selected item first, so typing "Fo(" can commit "Foo(".
        if (e.Text.Length > 0 && completionWindow is not null)
        {
            if (!IsCharIdentifier(e.Text[0]))
                completionWindow.CompletionList.RequestInsertion(e);
        }
    }

    private void Element_PreviewKeyDown(object sender, KeyEventArgs e)
    {
        // Lets the open completion list receive navigation keys without these shortcuts
        // interfering.
        if (completionWindow is not null && completionWindow.IsVisible)
            return;

        switch (e.Key)
        {
            case Key.Tab when ChangeFocusOnTab:
                (sender as CodeEditor).TextArea.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                break;
            case Key.Enter when ChangeFocusOnEnter
                                && e.KeyboardDevice.Modifiers == ModifierKeys.None:
                (sender as CodeEditor).TextArea.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                break;
            case Key.Up when _methodInfoPopup.IsOpen:
                _methodInfoPopup.SelectUp();
                break;
            case Key.Down when _methodInfoPopup.IsOpen:
                _methodInfoPopup.SelectDown();
                break;
            // Runs in the preview phase, before the Backspace is applied, so the check uses the
            // text as it was before the deletion.
            case Key.Back when _methodInfoPopup.IsOpen:
                _methodInfoPopup.IsOpen = IsValidForMethodInfoPopup();
                break;
            case Key.Escape when _methodInfoPopup.IsOpen:
                _methodInfoPopup.IsOpen = false;
                break;
        }
    }

    private async void Element_KeyDown(object sender, KeyEventArgs e)
    {
        switch (e.Key)
        {
            // HasFlag requires both Ctrl and Alt but tolerates extra modifiers. The overload
            // lookup runs only if the parenthesis check passes, and a shown popup closes any open
            // completion window.
            case Key.Space when e.KeyboardDevice.Modifiers.HasFlag(ModifierKeys.Control | ModifierKeys.Alt):
                var methodInfoHandled = IsValidForMethodInfoPopup() && await Dispatcher.Invoke(TryShowMethodArgumentsPopupAsync);

                if (methodInfoHandled)
                    completionWindow?.Close();

                e.Handled = true;
                break;
            case Key.Space when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
                CreateCompletionWindow();

                if (CaretOffset > 0)
                {
                    // Walks back from the caret over identifier characters. For "obj.Na" with the
                    // caret at 6, filterText becomes "Na". The list preselects a match, and
                    // StartOffset moves back 2 from the caret, so the chosen item replaces "Na".
                    var filterText = "";
                    for (var i = CaretOffset; i > 0 && IsCharIdentifier(Text[i - 1]); i--)
                    {
                        var c = Text[i - 1];
                        filterText = c + filterText;
                    }
                    if (!string.IsNullOrEmpty(filterText))
                    {
                        completionWindow.CompletionList.SelectItem(filterText);
                        completionWindow.StartOffset -= filterText.Length;
                    }
                }

                e.Handled = true;
                break;
            case Key.R when e.KeyboardDevice.Modifiers == ModifierKeys.Control:
                // Rename target: the explicitly set EditableStepPropertyValue, otherwise the
                // DataContext if it is a StepPropertyValue.
                var editableStepPropertyValue = EditableStepPropertyValue ?? DataContext as StepPropertyValue;

                if (ScriptDocument is null || editableStepPropertyValue is null)
                {
                    e.Handled = true;
                    break;
                }

                var nameOfEntityToRename = string.Empty;

                // Uses the first identifier whose span contains the caret. The span end is
                // inclusive, so a caret just after the last letter still selects that name.
                foreach (var identifierNameSyntax in CSharpCodeAnalyzer.FindIdentifierNames(Text))
                {
                    var span = identifierNameSyntax.Span;
                    if (span.IntersectsWith(CaretOffset))
                    {
                        nameOfEntityToRename = identifierNameSyntax.Identifier.ValueText;

                        break;
                    }
                }

                if (nameOfEntityToRename.Length <= 0)
                {
                    e.Handled = true;
                    break;
                }

                var searchService = new VariableSearchService();

                var vm = new RenameVariableViewModel(searchService,
                                                     ScriptDocument,
                                                     ScriptContext,
                                                     editableStepPropertyValue,
                                                     nameOfEntityToRename);

                // The dialog opens only if occurrences were found and the view model allows
                // renaming.
                var entityOccurencesCount = await vm.Find.Execute();

                if (entityOccurencesCount > 0 && vm.CanRename)
                {
                    var window = WindowHelper.CreateStyledDialog(this.GetWindow());

                    window.Content = new RenameVariableView { ViewModel = vm };
                    window.SizeToContent = SizeToContent.Height;
                    window.Width = 500;
                    window.Title = LocalizationUI.UIElements.RenameVariableView_Title;

                    // The editor text is rewritten only when the dialog is confirmed and the
                    // editor sits inside an ExpressionPropertyEditorView. Both names are read back
                    // from the view model after the dialog closes.
                    if (window.ShowDialog() == true &&
                        this.GetVisualAncestor<ExpressionPropertyEditorView>() is { })
                        Text = searchService.ReplaceInText(Text,
                                                           vm.NameOfEntityToRename,
                                                           vm.NewEntityName);
                }

                e.Handled = true;
                break;
            default:
                // Any other key re-checks the popup, so it closes once the parenthesis and caret
                // conditions stop holding.
                if (_methodInfoPopup.IsOpen)
                    _methodInfoPopup.IsOpen = IsValidForMethodInfoPopup();

                break;
        }
    }

    private void CreateCompletionWindow()
    {
        completionWindow?.Close();
        // createdWindow captures this instance, so a Closed event raised later by an earlier
        // window cannot null out the newer one.
        completionWindow = new ICSharpCode.AvalonEdit.CodeCompletion.CompletionWindow(this.TextArea);
        var createdWindow = completionWindow;

        var completionDatas = completionWindow.CompletionList.CompletionData;

        var namespaces = GetScriptNamespaces();

        foreach (var completionItem in VALVINOR.Engine.Coder.GetComplitionList(Text,
                                                                         CaretOffset,
                                                                         ScriptContext,
                                                                         namespaces))
            completionDatas.Add(new CodeComplitionData(completionItem));

        completionWindow.Show();
        completionWindow.Closed += delegate
        {
            if (completionWindow == createdWindow)
                completionWindow = null;
        };

        // The completion window and the method popup are not left open together.
        _methodInfoPopup.IsOpen = false;
    }

    /// <summary>
    /// Counts every "(" and ")" in the whole text, regardless of caret position, and requires the
    /// caret to be past the last "(". For "Foo(a, (b" there are 2 opening and 0 closing
    /// parentheses, so the popup is valid with the caret at the end. For "Foo(a)" the counts
    /// balance, so it is invalid. With no "(" at all, LastIndexOf returns -1 but the counts are 0
    /// and 0, so it is invalid.
    /// </summary>
    private bool IsValidForMethodInfoPopup()
    {
        var openBracketsCount = 0;
        var closeBracketsCount = 0;

        for (var i = 0; i < Text.Length; i++)
        {
            switch (Text[i])
            {
                case '(':
                    openBracketsCount++;
                    continue;
                case ')':
                    closeBracketsCount++;
                    continue;
            }
        }

        var valid = CaretOffset > Text.LastIndexOf('(') &&
                    openBracketsCount > closeBracketsCount;

        return valid;
    }

    private async Task<bool> TryShowMethodArgumentsPopupAsync()
    {
        var namespaces = GetScriptNamespaces();
        var overloads = await VALVINOR.Engine.Coder.GetMethodOverloadsAsync(Text, CaretOffset, ScriptContext, namespaces);

        // With no overloads found, the popup closes and false tells the Ctrl+Alt+Space handler to
        // leave the completion window open.
        if (overloads.Count == 0)
        {
            _methodInfoPopup.IsOpen = false;

            return false;
        }

        _methodInfoPopup.Overloads.Clear();

        foreach (var overload in overloads)
            _methodInfoPopup.Overloads.Add(overload);

        // Starts at the first overload; Up and Down in Element_PreviewKeyDown move the selection.
        _methodInfoPopup.SelectedOverloadIndex = 0;

        var caretRectangle = TextArea.Caret.CalculateCaretRectangle();
        _methodInfoPopup.Position = new Point(Math.Min(caretRectangle.X, TextArea.ActualWidth), TextArea.Caret.Line * caretRectangle.Height);

        _methodInfoPopup.IsOpen = true;

        return true;
    }

    private bool IsCharIdentifier(char c) => char.IsLetterOrDigit(c) || c == '_';

    /// <summary>
    /// Steps are sized so scaling moves symmetrically around 1. From 1, increasing gives 1.25 and
    /// decreasing gives 0.875; from 0.875, increasing returns to 1. Values past the bounds are
    /// clamped by coercion, so 8 increased gives 8.25, which is coerced back to 8.
    /// </summary>
    private void ScaleFont(bool increaseScale)
    {
        double scaleDelta;
        
        if (FontScale > DefaultFontScale)
            scaleDelta = FontScaleLargeDelta;
        else if (FontScale < DefaultFontScale)
            scaleDelta = FontScaleSmallDelta;
        else
            scaleDelta = increaseScale ? FontScaleLargeDelta : FontScaleSmallDelta;

        if (!increaseScale)
            scaleDelta = -scaleDelta;

        FontScale += scaleDelta;
    }

    private IEnumerable<string> GetScriptNamespaces()
    {
        var script = ScriptDocument?.Script;

        // A present script always wins, even over a set Namespaces property. If the chosen source
        // yields null, the defaults are used.
        var namespaces = script is not null ? script.AllNamespaces : Namespaces;

        namespaces ??= VALVINOR.Engine.Coder.DefaultNamespaces;

        return namespaces;
    }

    /// <summary>
    /// Pastes by swapping the clipboard: the escaped literal is copied, the editor's Paste runs,
    /// and the original text is copied back. A clipboard holding say "hi" pastes @"say ""hi""". An
    /// empty clipboard does nothing.
    /// </summary>
    private async void PasteAsLiteralMethodAsync(object parameter)
    {
        var clipboardText = await SystemInteractions.GetClipboardText.Handle(Unit.Default);
        
        if (string.IsNullOrEmpty(clipboardText))
            return;

        var text = ShieldingText(clipboardText);

        await SystemInteractions.CopyText.Handle(text);
        
        Paste();

        await SystemInteractions.CopyText.Handle(clipboardText);
    }
    
    private bool CanExecuteCustomCommand(object parameter)
    {
        // The command is enabled only while the clipboard holds text.
        var canExecute = Clipboard.ContainsText();

        return canExecute;
    }
}
