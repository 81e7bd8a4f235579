/*
 * Wraps one recorded action for display and editing: it derives description, XPath and screenshot
 * text from Action and exposes commands to highlight matching elements, edit the XPath in a picker
 * window, and remove or move the action. The remove, up and down commands run empty bodies. Most
 * commands are gated by CommandsEnabled, which stays false while any subscription from
 * GetDisablingCommandsObservable is alive. The highlight gate is a replayed connectable observable
 * that is connected only while the view model is activated. Editing works on a cloned copy of the
 * settings and replaces Action only when the picker is confirmed.
 */
using System.Diagnostics.CodeAnalysis;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading;
using VALVINOR.Extensions;
using VALVINOR.Extensions.XPath;
using VALVINOR.XPath;
using DynamicData;
using DynamicData.Aggregation;
using EVVIVIO.Recorder.Actions;
using EVVIVIO.Recorder.Mvvm.Localization;
using EVVIVIO.Recorder.Picker;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public class RecorderActionViewModel : ActivatableViewModel
{
    /// <summary>
    /// How long each highlight lasts; it is passed to the picker on every execution.
    /// </summary>
    private static readonly TimeSpan _highlightDuration = TimeSpan.FromSeconds(3);

    private readonly IElementPickerFactory _elementPickerFactory;
    private readonly IConnectableObservable<bool> _canExecuteHiglightCommandObservable;
    private readonly IAbstractFactory<PickerViewModel> _pickerViewModelFactory;
    private readonly IAbstractFactory<ElementInformationViewModel> _elementInformationViewModelFactory;
    private RecorderAction _action;
    /// <summary>
    /// The number of live subscriptions made through GetDisablingCommandsObservable. Commands are
    /// enabled again only when this count falls back to zero.
    /// </summary>
    private int _disablingCommandsSubscribeCount;

    public Interaction<PickerViewModel, Unit> ShowPickerWindowInteraction { get; } = new();

    public RecorderActionViewModel(
        IElementPickerFactory elementPickerFactory,
        IAbstractFactory<PickerViewModel> pickerViewModelFactory,
        IAbstractFactory<ElementInformationViewModel> elementInformationViewModelFactory)
    {
        _elementPickerFactory = elementPickerFactory;
        _pickerViewModelFactory = pickerViewModelFactory;
        _elementInformationViewModelFactory = elementInformationViewModelFactory;

        // Starts true so that commands are usable before any disabling subscription exists.
        CommandsEnabled = true;

        this.WhenAnyValue(x => x.Action, GetActionDescription)
            .ToPropertyEx(this, x => x.Description);

        this.WhenAnyValue(x => x.Action, action => action?.XPathSettings.XPath)
            .ToPropertyEx(this, x => x.XPath);

        this.WhenAnyValue(x => x.Action, action => action?.XPathSettings.ScreenShotBase64)
            .ToPropertyEx(this, x => x.ScreenShotBase64);

        // Built before HighlightElementCommand because it is that command's canExecute. Nothing
        // flows through it until Activate connects it.
        _canExecuteHiglightCommandObservable = CanExecuteHighlightCommand();

        HighlightElementCommand = ReactiveCommand.CreateFromTask<HighlightResult>(
            CommandToHighlightElementAsync,
            _canExecuteHiglightCommandObservable);

        // Needs a non-null Action because the edit reads Action.XPathSettings and
        // Action.RecorderMode.
        EditXPathCommand = ReactiveCommand.CreateFromTask(
            CommandToEditXPathAsync,
            canExecute: this
                .WhenAnyValue(x => x.CommandsEnabled, x => x.Action, (commandsEnabled, action) => commandsEnabled && action is not null));

        RemoveCommand = ReactiveCommand.Create(
            () => { },
            canExecute: this.WhenAnyValue(x => x.CommandsEnabled, selector: commandsEnabled => commandsEnabled));

        // Up and Down depend only on list position, not on CommandsEnabled.
        UpCommand = ReactiveCommand.Create(
            () => { },
            canExecute: this.WhenAnyValue(x => x.IsFirst, selector: isFirst => isFirst is not true));

        DownCommand = ReactiveCommand.Create(
            () => { },
            canExecute: this.WhenAnyValue(x => x.IsLast, selector: isLast => isLast is not true));

        this.WhenActivated(Activate);
    }

    [MemberNotNull(nameof(Action))]
    public string? Description { [MemberNotNull(nameof(Action))] [ObservableAsProperty] get; }

    [MemberNotNull(nameof(Action))]
    public string? XPath { [MemberNotNull(nameof(Action))] [ObservableAsProperty] get; }

    [ObservableAsProperty]
    public string? ScreenShotBase64 { get; }

    public ReactiveCommand<Unit, HighlightResult> HighlightElementCommand { get; }
    public ReactiveCommand<Unit, Unit> EditXPathCommand { get; }
    public ReactiveCommand<Unit, Unit> RemoveCommand { get; }
    public ReactiveCommand<Unit, Unit> UpCommand { get; }
    public ReactiveCommand<Unit, Unit> DownCommand { get; }

    [Reactive]
    public bool IsFirst { get; set; }

    [Reactive]
    public bool IsLast { get; set; }

    /// <summary>
    /// The backing field is unset until the first assignment, and the setter rejects null, so once
    /// set it never returns to null. RaiseAndSetIfChanged uses default equality, so assigning an
    /// equal record raises no change.
    /// </summary>
    internal RecorderAction Action
    {
        get => _action;
        [param: DisallowNull] set
        {
            ArgumentNullException.ThrowIfNull(value);
            this.RaiseAndSetIfChanged(ref _action, value);
        }
    }

    [Reactive]
    private bool CommandsEnabled { get; set; }

    /// <summary>
    /// Each subscription increments the counter, and only the first one (count 1) disables the
    /// commands. Each disposal decrements it, and only the last one (count 0) re-enables them. For
    /// example, with two overlapping subscriptions, disposing the first leaves the count at 1 and
    /// the commands disabled. The observable never emits values.
    /// </summary>
    internal IObservable<Unit> GetDisablingCommandsObservable()
        => Observable.Create<Unit>(_ =>
        {
            if (Interlocked.Increment(ref _disablingCommandsSubscribeCount) is 1)
            {
                CommandsEnabled = false;
            }

            return Disposable.Create(this, viewModel =>
            {
                if (Interlocked.Decrement(ref viewModel._disablingCommandsSubscribeCount) is 0)
                {
                    viewModel.CommandsEnabled = true;
                }
            });
        });

    /// <summary>
    /// Emits a match-count text after each successful highlight and a fixed failure text for each
    /// exception the command throws.
    /// </summary>
    public IObservable<string> GetDynamicDescriptionObservable()
    {
        var statusObservable = HighlightElementCommand
            .Select(result => string.Format(Resources.MatchingElementsFormat, result.ElementCount));
        var errorObservable = HighlightElementCommand
            .ThrownExceptions
            .Do(exception => { })
            .Select(_ => Resources.FailedToHighlightElement);

        return statusObservable.Merge(errorObservable);
    }

    private void Activate(CompositeDisposable d)
    {
        // Connecting starts the replayed canExecute pipeline. Disposing d on deactivation
        // disconnects it again.
        _canExecuteHiglightCommandObservable
            .Connect()
            .DisposeWith(d);
    }

    /// <summary>
    /// Creates a new picker for the action's mode on each run and highlights using the current
    /// XPath property value.
    /// </summary>
    private Task<HighlightResult> CommandToHighlightElementAsync(CancellationToken cancellationToken)
        => CreateElementPicker().HighlightElementsAsync(XPath, _highlightDuration, cancellationToken);

    private async Task CommandToEditXPathAsync()
    {
        var infoViewModel = _elementInformationViewModelFactory.Create();
        // Cloning keeps edits made in the picker away from the current action unless they are
        // confirmed.
        infoViewModel.XPathSettings = Action.XPathSettings.Clone();

        var viewModel = _pickerViewModelFactory.Create();
        viewModel.ElementInformationViewModel = infoViewModel;
        viewModel.PickerMode = Action.RecorderMode;

        // Waits until a registered handler finishes showing the picker. ReactiveUI throws if no
        // handler handles it.
        await ShowPickerWindowInteraction.Handle(viewModel);

        if (viewModel.IsConfirmed)
        {
            // The with-expression produces a new record, so the setter raises a change, which
            // updates Description, XPath and the highlight gate.
            Action = Action with
            {
                XPathSettings = viewModel.ElementInformationViewModel.XPathSettings
            };
        }
    }

    private IElementPicker CreateElementPicker()
        => _elementPickerFactory.Create(Action.RecorderMode);

    private IConnectableObservable<bool> CanExecuteHighlightCommand()
    {
        // Yields null while there is no action. StartWith makes the first value null so hasXPath
        // starts false. Replay(1).RefCount shares one subscription between the two consumers
        // below.
        var xPathSettingsObservable = this
            .WhenAnyValue(x => x.Action, x => x.Action.XPathSettings, (action, xPathSettings) => action is null ? null : xPathSettings)
            .StartWith(default(XPathSettings))
            .Replay(1)
            .RefCount();

        var hasXPathObservable = xPathSettingsObservable
            .Select(xPathSettings => xPathSettings is not null);

        // Counts attributes flagged as C# expressions across all nodes. It follows new settings
        // objects and new Nodes collections through Switch, and follows edits to each node's
        // Attributes and each attribute's flag through AutoRefresh. For example, two flagged
        // attributes give a count of 2, and clearing one leaves 1, so highlighting stays blocked.
        // StartWith(0) lets CombineLatest emit before any count arrives.
        var attributeWithExpressionCountObservable = xPathSettingsObservable
            .WhereNotNull()
            .Select(xPathSettings =>
                xPathSettings.WhenAnyValue(x => x.Nodes))
            .Switch()
            .Select(nodes => nodes.AsObservableChangeSet())
            .Switch()
            .AutoRefresh(node => node.Attributes)
            .TransformMany(node => node.Attributes)
            .AutoRefresh(attribute => attribute.IsCSharpExpression)
            .Filter(attribute => attribute.IsCSharpExpression)
            .Count()
            .StartWith(0);

        // The result is true only when commands are enabled, settings exist and no attribute is an
        // expression. Replay(1) hands the latest value to late subscribers once connected.
        return this
            .WhenAnyValue(x => x.CommandsEnabled)
            .CombineLatest(
                hasXPathObservable,
                attributeWithExpressionCountObservable,
                (commandsEnabled, hasXPath, attributeWithExpressionCount) =>
                    commandsEnabled && hasXPath && attributeWithExpressionCount is 0)
            .Replay(1);
    }

    [return: NotNullIfNotNull(nameof(action))]
    private static string? GetActionDescription(RecorderAction? action)
    {
        var lastElementName = CreateNameForLastElementIn(action?.XPathSettings);

        return action switch
        {
            ClickElementRecorderAction { ClickType: var clickType } when lastElementName is not null => string.Format(Resources.Action_ClickElement, clickType, lastElementName),
            TypeIntoElementRecorderAction { Text: var text } when lastElementName is not null => string.Format(Resources.Action_TypeTextIntoElement, text, lastElementName),
            ClickElementRecorderAction { ClickType: var clickType } => string.Format(Resources.Action_Click, clickType),
            TypeIntoElementRecorderAction { Text: var text } => string.Format(Resources.Action_TypeText, text),
            _ => null
        };
    }

    /// <summary>
    /// Returns null when there are no settings or when TakeLastEnabledNode yields nothing.
    /// </summary>
    private static string? CreateNameForLastElementIn(XPathSettings? settings)
    {
        if (settings?.TakeLastEnabledNode() is { } node)
        {
            return CreateNameFor(node);
        }

        return null;
    }

    private static string? CreateNameFor(XPathNode node)
    {
        // Gathers the values of the listed identifying attributes and joins them. When none are
        // present, only the node name is returned, with no parentheses.
        var attributeValues = node
            .FindAttributesNamed("AutomationId", "Name", "id", "class", "name")
            .Select(attribute => attribute.Value)
            .Join();

        return attributeValues.IsNotEmpty()
            ? $"{node.Name} ({attributeValues})"
            : node.Name;
    }
}
