/*
 * Renders text into a single SelectableTextBlock (controlTextBox). The text is either the content
 * pieces of an attached IMessage, styled bold, italic or underlined, or a plain string whose
 * hyperlinks become clickable nested text blocks. Setting Text or IsExpanded schedules a full
 * rebuild of the inlines on the UI thread through StylizationInlineBlocks, which hands each piece
 * to ContentStylized or HyperlinkStilized. The Tag of the text block keeps the last plain string
 * given to HyperlinkStilized, and the clipboard interaction bound from the view model reads that
 * Tag to decide what to copy. An optional trailing link opens a file picker and passes the chosen
 * path to the main window view model.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.ReactiveUI;
using Runner.Core.Models.Messages;
using Runner.Core.Models.Messages.Content;
using Runner.Core.Services;
using Runner.Core.ViewModels;
using Runner.Core.ViewModels.Controls;
using Runner.Core.ViewModels.Messages;
using Runner.LocalizationUI;
using ReactiveUI;
using Splat;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using StylizedTextType = Runner.Core.Models.Messages.Content.StylizedTextType;

namespace Runner.Controls;

public partial class BaloonText : ReactiveUserControl<BaloonTextViewModel>
{
    /// <summary>
    /// Last value given to StylizationInlineBlocks; Text returns it, and IsExpanded re-renders from
    /// it.
    /// </summary>
    private string? _localText;

    /// <summary>
    /// When set, rendering walks this message's AllContent instead of the plain text. Setting it
    /// does not redraw; the change shows at the next Text or IsExpanded assignment.
    /// </summary>
    private IMessage? _message;

    /// <summary>
    /// When true, every content piece is cut down through GetShortMesage before it is rendered.
    /// </summary>
    private bool _isExpanded;

    /// <summary>
    /// Reset at the start of each render and set by GetShortMesage once a piece has been cut, which
    /// ends the content loop.
    /// </summary>
    private bool _overflowText = false;

    /// <summary>
    /// When true, each render ends with the choose-file link; like Message, it takes effect only at
    /// the next render.
    /// </summary>
    private bool _isOpenFileDialog = false;

    public static readonly StyledProperty<string> TextProperty =
        AvaloniaProperty.Register<BaloonText, string>(nameof(Text));

    public static readonly StyledProperty<double> OffsetProperty =
        AvaloniaProperty.Register<BaloonText, double>(nameof(Offset));

    public static readonly StyledProperty<FlyoutBase?> FlyoutProperty =
        AvaloniaProperty.Register<BaloonText, FlyoutBase?>(nameof(Flyout));

    public static readonly StyledProperty<IMessage?> MessageProperty =
    AvaloniaProperty.Register<BaloonText, IMessage?>(nameof(Flyout));

    public static readonly StyledProperty<bool> IsExpandedProperty =
        AvaloniaProperty.Register<BaloonText, bool>(nameof(IsExpanded));

    public static readonly StyledProperty<bool> IsOpenFileDialogProperty =
        AvaloniaProperty.Register<BaloonText, bool>(nameof(IsOpenFileDialog));

    public static readonly StyledProperty<double> MaxWidthTextProperty = AvaloniaProperty.Register<BaloonText, double>(nameof(MaxWidthText), 0);

    public BaloonText()
    {
        InitializeComponent();

        // If no view model was assigned, one is resolved from the Splat locator before the
        // clipboard interaction is bound; the binding is disposed on deactivation.
        this.WhenActivated(d =>
        {
            if (ViewModel is null)
            {
                ViewModel = Locator.Current.GetService<BaloonTextViewModel>();
            }
            this.BindInteraction(ViewModel, vm => vm.SetClipboardTextInteration, SetClipboardSelectedTextInteraction).DisposeWith(d);
        });
    }

    public double MaxWidthText
    {
        get
        {
            return controlTextBox.MaxWidth;
        }
        set
        {
            controlTextBox.MaxWidth = value;
        }
    }

    public bool IsOpenFileDialog
    {
        get
        {
            return _isOpenFileDialog;
        }
        set
        {
            _isOpenFileDialog = value;
        }
    }

    public bool IsExpanded
    {
        get
        {
            return _isExpanded;
        }
        set
        {
            // The field is written inside the scheduled action, so the getter keeps returning the
            // old value until the main-thread scheduler runs it. The redraw is skipped while no
            // text has been rendered.
            Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
            {
                _isExpanded = value;
                if (!string.IsNullOrEmpty(_localText))
                {
                    StylizationInlineBlocks(_localText);
                }
            });
        }
    }

    public IMessage? Message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
        }
    }

    public FlyoutBase? Flyout
    {
        get
        {
            return controlTextBox.ContextFlyout;
        }
        set
        {
            controlTextBox.ContextFlyout = value;
        }
    }

    public string? Text
    {
        get
        {
            // A null stored text reads as an empty string.
            return _localText ?? string.Empty;
        }
        set
        {
            // Rendering is deferred the same way, so _localText and the getter change only when
            // the scheduled render runs.
            Scheduler.Schedule(RxApp.MainThreadScheduler, () =>
            {
                StylizationInlineBlocks(value);
            });
        }
    }

    public double Offset
    {
        get
        {
            return controlTextBox.Margin.Bottom;

        }
        set
        {
            // Offset is stored as the bottom margin; the other three sides are copied unchanged.
            controlTextBox.Margin = new Thickness(
                controlTextBox.Margin.Left,
                controlTextBox.Margin.Top,
                controlTextBox.Margin.Right,
                value);
        }
    }

    private string GetShortMesage(string message)
    {
        // The result is at most LargeMessageCharCount long. For example, with a limit of 10 and a
        // 3-character end marker, a 15-character message keeps its first 7 characters plus the
        // marker.
        if (message.Length > SimpleMessageViewModel.LargeMessageCharCount)
        {
            _overflowText = true;
            return message.Substring(
                0,
                SimpleMessageViewModel.LargeMessageCharCount - SimpleMessageViewModel.ShortMessageEnd.Length)
                + SimpleMessageViewModel.ShortMessageEnd;
        }
        return message;
    }

    private void StylizationInlineBlocks(string? value)
    {
        // Order matters: the overflow flag must be cleared before the loop, and _localText must be
        // stored even when the method returns early, so that IsExpanded can redraw later.
        _overflowText = false;
        _localText = value;
        if (controlTextBox.Inlines == null)
        {
            return;
        }
        controlTextBox.Inlines.Clear();
        if (_message != null)
        {
            foreach (var content in _message.AllContent)
            {
                // The check runs before each piece, so the piece that was cut is still shown and
                // only the pieces after it are dropped.
                if (_overflowText && _isExpanded)
                {
                    break;
                }
                ContentStylized(content, controlTextBox);
            }

        }
        else
        {
            // The passed value is rendered only when no message is attached.
            HyperlinkStilized(value, controlTextBox);
        }
        if (_isOpenFileDialog)
        {
            controlTextBox.Inlines.Add(new Run(" "));
            controlTextBox.Inlines.Add(new Run(" "));
            // If the localized string is null, an empty link is added.
            SelectableTextBlock linkTextBlock = CreateOpenFileTextBlock(Runner.LocalizationUI.Resources.FileDialog_ChooseFile ?? "");
            controlTextBox.Inlines.Add(linkTextBlock);
        }
    }

    private SelectableTextBlock CreateOpenFileTextBlock(string textLink)
    {
        var selectableTextBlock = new SelectableTextBlock
        {
            Text = textLink,
            Foreground = Brushes.Blue,
            TextDecorations = TextDecorations.Underline,
            TextWrapping = TextWrapping.WrapWithOverflow,
            TextTrimming = TextTrimming.CharacterEllipsis
        };

        selectableTextBlock.MaxWidth = 200;

        selectableTextBlock.ContextMenu = null;
        selectableTextBlock.ContextFlyout = null;
        selectableTextBlock.Cursor = new Cursor(StandardCursorType.Hand);
        // Tunnel routing lets the block receive the press before any bubbling handler.
        selectableTextBlock.AddHandler(InputElement.PointerPressedEvent, ChooseFile, RoutingStrategies.Tunnel);
        return selectableTextBlock;
    }

    private async void ChooseFile(object? sender, PointerPressedEventArgs e)
    {
        // Only a left-button press opens the picker. If the dialog is cancelled, or the window's
        // DataContext is not a MainWindowViewModel, nothing else happens.
        var pointerPoint = e.GetCurrentPoint(this);
        var pointerProperties = pointerPoint.Properties;
        if (pointerProperties.IsLeftButtonPressed)
        {
            Avalonia.Controls.TopLevel? top = Avalonia.Controls.TopLevel.GetTopLevel(this);

            if (top != null)
            {
                var pickerOptions = new FilePickerOpenOptions()
                {
                    Title = Runner.LocalizationUI.Resources.FileDialog_ChooseFile,
                    AllowMultiple = false
                };

                var files = await top.StorageProvider.OpenFilePickerAsync(pickerOptions);

                if (files != null && files.Count > 0)
                {
                    var path = files[0].Path.LocalPath;
                    if (top.DataContext is MainWindowViewModel vm)
                    {
                        await vm.SetSelectedFilePathCommand.Execute(path);
                    }
                }
            }
        }
    }

    private void ContentStylized(IContent content, SelectableTextBlock selectableTextBlock)
    {
        if (selectableTextBlock.Inlines == null)
        {
            return;
        }
        if (string.IsNullOrEmpty(content.Data))
        {
            return;
        }
        // A newline is appended and doubled newlines are collapsed in one pass. "a" becomes "a"
        // plus one newline; "a" plus a newline also ends with exactly one newline.
        string message = content.Data + Environment.NewLine;
        message = message.Replace(Environment.NewLine + Environment.NewLine, Environment.NewLine ?? "");
        if (_isExpanded)
        {
            message = GetShortMesage(message);
        }
        if (content is StylizedTextContent stylizedText)
        {
            var run = new Run(message);
            if (stylizedText.Style.HasFlag(StylizedTextType.Bold))
            {
                run.FontWeight = FontWeight.Bold;
            }
            if (stylizedText.Style.HasFlag(StylizedTextType.Italic))
            {
                run.FontStyle = FontStyle.Italic;
            }
            // A dotted-underline style is drawn as an ordinary underline.
            if (stylizedText.Style.HasFlag(StylizedTextType.DotedUnderline))
            {
                run.TextDecorations = TextDecorations.Underline;
            }
            selectableTextBlock.Inlines.Add(run);
        }
        else if (content is TextContent)
        {
            // Other content types add nothing.
            HyperlinkStilized(message, controlTextBox);
        }
    }

    private void HyperlinkStilized(string? value, SelectableTextBlock selectableTextBlock)
    {
        // Tag is overwritten on every call, so with several text pieces it holds only the last
        // one; the clipboard handler relies on it.
        selectableTextBlock.Tag = value;
        if (selectableTextBlock.Inlines == null)
        {
            return;
        }
        var matches = HyperlinkService.ParseHyperlinkGeneratedRegex().Matches(value ?? string.Empty);
        if (matches.Count > 0)
        {
            selectableTextBlock.Inlines.Add(new Run(" "));
            selectableTextBlock.Inlines.Add(new Run(" "));
            var links = matches.Select(x => x.Value).ToArray();
            // Splitting on every matched link gives one more text piece than there are links. "see
            // L now", with L matched, gives "see " and " now", rendered as two spaces, "see ", the
            // link block, two spaces and " now".
            var texts = value.Split(links, StringSplitOptions.None);
            for (int x = 0; x < texts.Length; x++)
            {
                // An empty piece, such as when the text starts with a link, is rendered as a
                // single space.
                var run = new Run((string.IsNullOrEmpty(texts[x]) ? " " : string.Empty) + texts[x]);
                selectableTextBlock.Inlines.Add(run);
                if (x < links.Length)
                {
                    SelectableTextBlock linkTextBlock = CreateHyperLinkTextBlock(links[x]);
                    selectableTextBlock.Inlines.Add(linkTextBlock);
                    selectableTextBlock.Inlines.Add(new Run(" "));
                    selectableTextBlock.Inlines.Add(new Run(" "));
                }
            }
        }
        else
        {
            selectableTextBlock.Inlines.Add(new Run(value));
        }
    }

    private SelectableTextBlock CreateHyperLinkTextBlock(string textLink)
    {
        var selectableTextBlock = new SelectableTextBlock
        {
            Text = textLink,
            Foreground = Brushes.Blue,
            TextDecorations = TextDecorations.Underline,
            TextWrapping = TextWrapping.WrapWithOverflow,
            TextTrimming = TextTrimming.CharacterEllipsis
        };

        selectableTextBlock.MaxWidth = 300;

        selectableTextBlock.ContextMenu = null;
        selectableTextBlock.ContextFlyout = null;
        // OpenUrlImpl reads the URL back from this Tag.
        selectableTextBlock.Tag = textLink;
        selectableTextBlock.Cursor = new Cursor(StandardCursorType.Hand);
        selectableTextBlock.AddHandler(InputElement.PointerPressedEvent, OpenUrlImpl, RoutingStrategies.Tunnel);

        return selectableTextBlock;
    }

    private void OpenUrlImpl(object? sender, PointerPressedEventArgs e)
    {
        var pointerPoint = e.GetCurrentPoint(this);
        var pointerProperties = pointerPoint.Properties;
        if (pointerProperties.IsLeftButtonPressed)
        {
            if (sender is TextBlock textBlock)
            {
                // SelectableTextBlock derives from TextBlock, so the sender cast matches the link
                // blocks.
                HyperlinkService.OpenUrl(textBlock.Tag?.ToString()?.Trim() ?? "");
            }
        }
    }

    private IObservable<Unit> SetClipboardSelectedTextInteraction(IInteractionContext<Unit, Unit> context)
    {
        // This runs on the main-thread scheduler because it reads the selection and uses the
        // clipboard.
        return Observable.StartAsync(async () =>
        {
            if (!string.IsNullOrEmpty(controlTextBox.SelectedText))
            {
                var tagStr = controlTextBox.Tag?.ToString();
                // A backwards selection has its end before its start, so the range is normalized.
                // Start 8 and end 3 give start 3 and length 5.
                int selectionStart = Math.Min(controlTextBox.SelectionStart, controlTextBox.SelectionEnd);
                int selectionLength = Math.Abs(controlTextBox.SelectionEnd - controlTextBox.SelectionStart);
                // Rendering inserts space runs and link blocks, so positions in the shown text may
                // not line up with Tag. In that case this is null or different text.
                string? selectedTagText = tagStr != null && selectionStart >= 0 && selectionStart + selectionLength <= tagStr.Length
                    ? tagStr.Substring(selectionStart, selectionLength)
                    : null;
                string? selectedText = controlTextBox.SelectedText;
                // When the range read from Tag matches the selection, the selection is copied as
                // is.
                if (selectedTagText == selectedText)
                {
                    await TopLevel.GetTopLevel(this)!.Clipboard!.SetTextAsync(controlTextBox.SelectedText);
                }
                else
                {
                    if (!string.IsNullOrEmpty(tagStr))
                    {
                        var matches = HyperlinkService.ParseHyperlinkGeneratedRegex().Matches(tagStr);
                        if (matches.Count > 0)
                        {
                            // When it does not match, the first link found in Tag is appended
                            // after a space. If Tag is empty, nothing is copied.
                            selectedText = $"{selectedText} {matches.FirstOrDefault()}";
                        }
                        await TopLevel.GetTopLevel(this)!.Clipboard!.SetTextAsync(selectedText);
                    }
                }
            }
            else
            {
                // With no selection, the whole plain text from Tag is copied.
                await TopLevel.GetTopLevel(this)!.Clipboard!.SetTextAsync(controlTextBox.Tag?.ToString());
            }
            // An output is always set, so the view model's interaction call completes even when
            // nothing was copied.
            context.SetOutput(Unit.Default);
        }, RxApp.MainThreadScheduler);
    }
}
