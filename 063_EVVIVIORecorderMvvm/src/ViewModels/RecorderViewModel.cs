/*
 * Records user actions from a listener picked by the current mode and keeps them in an editable
 * list whose items can be removed or moved up and down. On completion it sends the list over
 * JSON-RPC. A DynamicData source list drives one set of subscriptions per item, and the bound
 * read-only collection exposes the items on the main thread. A published listener stream is
 * connected on activation and re-created whenever RecorderMode changes. ActionListenerState gates
 * the start and stop commands, and the per-item helpers use that state to pause listening while an
 * action is edited.
 */
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using DynamicData;
using OneOf;
using EVVIVIO.Recorder.Actions;
using EVVIVIO.Recorder.Actions.Listeners;
using EVVIVIO.Recorder.Options;
using EVVIVIO.Recorder.Picker;
using EVVIVIO.Recorder.Rpc;
using EVVIVIO.Recorder.Rpc.Messages;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public sealed partial class RecorderViewModel : ActivatableViewModel, IPickerOrRecorderViewModel
{
  private readonly IActionListenerFactory _actionListenerFactory;
  private readonly IRpcStreamFactory _rpcStreamFactory;
  private readonly IJsonRpcConnector _jsonRpcConnector;
  private readonly IAbstractFactory<RecorderActionViewModel> _recorderActionViewModelFactory;
  private readonly IRecorderApplicationOptions _applicationOptions;
  /// <summary>
  /// Mutable list of recorded actions; every edit goes through it and flows to
  /// _recordedActionsOutput.
  /// </summary>
  private readonly SourceList<RecorderActionViewModel> _recordedActionsSource = new();
  /// <summary>
  /// Assigned by Bind in the constructor and updated on the main thread after each source
  /// changeset.
  /// </summary>
  private readonly ReadOnlyObservableCollection<RecorderActionViewModel> _recordedActionsOutput;
  /// <summary>
  /// Shared, connectable stream of listener actions or errors; nothing flows until Connect runs on
  /// activation.
  /// </summary>
  private readonly IConnectableObservable<OneOf<RecorderAction, Exception>> _actionsObservable;
  /// <summary>
  /// Set to null by CommandToStopListener.
  /// </summary>
  private IDisposable? _actionsSubscription;
  public ReadOnlyObservableCollection<RecorderActionViewModel> RecordedActions => _recordedActionsOutput;
  [Reactive] 
  public VALVINOR.Recorder.RecorderOrPickerMode RecorderMode { get; set; }
  [Reactive]
  private ActionListenerState ActionListenerState { get; set; }

  public ReactiveCommand<Unit, Unit> StartListenerCommand { get; }
  public ReactiveCommand<Unit, Unit> StopListenerCommand { get; }
  public ReactiveCommand<Unit, Unit> CompleteCommand { get; }
  public ImmutableArray<VALVINOR.Recorder.RecorderOrPickerMode> RecorderModes { get; }

  private VALVINOR.Recorder.RecorderOrPickerMode RequestedRecorderMode => _applicationOptions.StartupRecorderPickerMode;

  public RecorderViewModel(IActionListenerFactory actionListenerFactory,
    IRpcStreamFactory rpcStreamFactory,
    IJsonRpcConnector jsonRpcConnector,
    IAbstractFactory<RecorderActionViewModel> recorderActionViewModelFactory,
    IRecorderApplicationOptions applicationOptions)
  {
    _actionListenerFactory = actionListenerFactory;
    _rpcStreamFactory = rpcStreamFactory;
    _jsonRpcConnector = jsonRpcConnector;
    _recorderActionViewModelFactory = recorderActionViewModelFactory;
    _applicationOptions = applicationOptions;

    // SubscribeMany makes each item's subscriptions live only while the item is in the list, so
    // removing an action also disposes its command handlers.
    _recordedActionsSource.Connect()
      .SubscribeMany(action => action.RemoveCommand.Subscribe(_ => _recordedActionsSource.Remove(action)))
      .SubscribeMany(action => action.UpCommand.Subscribe(_ =>
      {
        // Up swaps the item with its predecessor: an item at index 2 trades places with index 1,
        // and then the first and last flags are recomputed.
        var currentIdx = _recordedActionsSource.Items.IndexOf(action);
        var requestedIdx = currentIdx - 1;
        SwapActions(currentIdx, requestedIdx);
        ChangeIsFirstIsLastInRecordedActions();
      }))
      .SubscribeMany(action => action.DownCommand.Subscribe(_ =>
      {
        var currentIdx = _recordedActionsSource.Items.IndexOf(action);
        var requestedIdx = currentIdx + 1;
        SwapActions(currentIdx, requestedIdx);
        ChangeIsFirstIsLastInRecordedActions();
      }))
      .SubscribeMany(PauseActionListenerWhileEditingAction)
      .SubscribeMany(DisableCommandsOnAllActionsWhileHighlightingElement)
      .ObserveOn(RxApp.MainThreadScheduler)
      .Bind(out _recordedActionsOutput)
      .Subscribe();

    // Needs at least one registered mode, because the fallback reads index 0.
    RecorderModes = _actionListenerFactory.GetRegisteredModes().ToImmutableArray();
    // A requested startup mode that is not registered falls back to the first registered mode.
    RecorderMode = RecorderModes.Contains(RequestedRecorderMode) ? RequestedRecorderMode : RecorderModes[0];

    // Observable.Using creates a listener per mode and disposes it when unsubscribed. Switch drops
    // the previous mode's stream, so changing RecorderMode replaces the old listener.
    _actionsObservable = this.WhenAnyValue(x => x.RecorderMode)
        .Select(mode => Observable.Using(() => _actionListenerFactory.Create(mode), listener => listener.Actions))
        .Switch()
        .ObserveOn(RxApp.MainThreadScheduler)
        .Publish();

    // Starting Inactive lets StartListenerCommand run as soon as the view activates.
    ActionListenerState = ActionListenerState.Inactive;

    var actionListenerStateObservable = this.WhenAnyValue(x => x.ActionListenerState);
    // Start is enabled only while Inactive and stop only while Active, so at most one of them is
    // enabled.
    StartListenerCommand = ReactiveCommand.Create(CommandToStartListener,
      actionListenerStateObservable.Select(state => state == ActionListenerState.Inactive));
    StopListenerCommand = ReactiveCommand.Create(CommandToStopListener,
      actionListenerStateObservable.Select(state => state == ActionListenerState.Active));
    CompleteCommand = ReactiveCommand.CreateFromTask(CommandToCompleteAsync);

    // All three subscriptions end on deactivation. Disposing the Connect handle disconnects the
    // published stream and so disposes the current listener.
    this.WhenActivated(d =>
    {
      _actionsObservable.Connect().DisposeWith(d);
      Observable.Return(Unit.Default).InvokeCommand(StartListenerCommand).DisposeWith(d);
      _recordedActionsSource.CountChanged.Subscribe(_ => ChangeIsFirstIsLastInRecordedActions()).DisposeWith(d);
    });
  }

  private void CommandToStopListener()
  {
    // Relies on the command gating: stop runs only while Active, when a subscription is held.
    _actionsSubscription!.Dispose();
    _actionsSubscription = null;
    ActionListenerState = ActionListenerState.Inactive;
  }

  private async Task CommandToCompleteAsync(CancellationToken cancellationToken)
  {
    // Reads the stop command's current enabled state, so a running listener is stopped before
    // sending and no new actions arrive during the send.
    var canExecute = await StopListenerCommand.CanExecute.Take(1);
    if (canExecute)
      await StopListenerCommand.Execute();
    // A fresh stream per completion; the RPC proxy is disposed before the stream because using
    // declarations dispose in reverse order.
    await using var stream = _rpcStreamFactory.GetRpcStream();
    using var recorderRpcServer = _jsonRpcConnector.Attach<IRecorderRpcServer>(stream);
    // Sends the actions in the displayed order of the bound collection.
    var message = new RecorderActionsMessage { Actions = RecordedActions.Select(x => x.Action).ToImmutableArray() };
    await recorderRpcServer.SendRecorderActionsAsync(message, cancellationToken);
  }

  private RecorderActionViewModel CreateRecorderActionViewModel(RecorderAction action)
  {
    var actionViewModel = _recorderActionViewModelFactory.Create();
    actionViewModel.Action = action;

    return actionViewModel;
  }

  private IDisposable PauseActionListenerWhileEditingAction(RecorderActionViewModel actionViewModel)
  {
    // Per-item flag shared by the closures below; it marks that this item's edit stopped the
    // listener.
    var isEditingAction = false;
    var outerObservable = this
      .WhenAnyValue(x => x.ActionListenerState)
      .Where(state => state == ActionListenerState.Active && !isEditingAction)
      .Select(a =>
      {
        // When an edit begins while stop is allowed, the flag is set and the listener is stopped.
        var pauseObservable = actionViewModel.EditXPathCommand.IsExecuting
          .Where(isExecuting => isExecuting)
          .WithLatestFrom(StopListenerCommand.CanExecute, (_, canExecute) => canExecute)
          .Where(canExecute => canExecute)
          .Do(_ => isEditingAction = true)
          .SelectMany(_ => StopListenerCommand.Execute());

        // When the edit ends after this item paused the listener, the flag is cleared and the
        // listener restarts.
        var resumeObservable = actionViewModel.EditXPathCommand.IsExecuting
          .Where(isExecuting => !isExecuting & isEditingAction)
          .WithLatestFrom(StartListenerCommand.CanExecute, (_, canExecute) => canExecute)
          .Where(canExecute => canExecute)
          .Do(_ => isEditingAction = false)
          .SelectMany(_ => StartListenerCommand.Execute());
        return pauseObservable.Merge(resumeObservable);
      });

    // A stop not caused by editing switches to Never, which drops the watcher so edits made while
    // stopped never restart listening. A stop caused by editing leaves the flag set, keeping the
    // watcher alive to resume.
    var innerObservable = this.WhenAnyValue(x => x.ActionListenerState)
      .Where(state => state == ActionListenerState.Inactive && !isEditingAction)
      .Select(_ => Observable.Never<Unit>());
    return outerObservable.Merge(innerObservable).Switch().Subscribe();
  }

  private IDisposable DisableCommandsOnAllActionsWhileHighlightingElement(RecorderActionViewModel actionViewModel)
  {
    // While this item's highlight runs, the disabling subscriptions on every action stay alive.
    // When it ends, Switch moves to Never and disposes them.
    var outerObservable = actionViewModel.HighlightElementCommand
      .IsExecuting
      .Where(isExecuting => isExecuting)
      .Select(_ => GetDisablingCommandsOnAllActionsObservable());

    var innerObservable = actionViewModel.HighlightElementCommand
      .IsExecuting
      .Where(isExecuting => !isExecuting)
      .Select(_ => Observable.Never<Unit>());

    return outerObservable.Merge(innerObservable).Switch().Subscribe();
  }

  private IObservable<Unit> GetDisablingCommandsOnAllActionsObservable()
  {
    // Takes a snapshot of RecordedActions at subscribe time. Disposing the composite ends each
    // action's disabling subscription.
    return Observable.Create<Unit>(_ => 
    {
      var compositeDisposable = new CompositeDisposable();
      foreach (var recordedAction in RecordedActions)
      {
        compositeDisposable.Add(recordedAction.GetDisablingCommandsObservable().Subscribe());
      }

      return compositeDisposable;
    });
  }

  private void ChangeIsFirstIsLastInRecordedActions()
  {
    // Reads the source list, which already holds the current order, rather than the bound output
    // that is updated later on the main thread.
    var actions = _recordedActionsSource.Items.ToList();
    if (actions.Count == 0)
      return;

    // A single action is both first and last.
    if (actions.Count == 1)
    {
      actions[0].IsLast = true;
      actions[0].IsFirst = true;
      return;
    }

    // With three actions, index 0 is first, index 2 is last, and index 1 is neither.
    actions[0].IsFirst = true;
    actions[0].IsLast = false;

    actions[^1].IsFirst = false;
    actions[^1].IsLast = true;

    for (var i = 1; i < actions.Count - 1; i++)
    {
      actions[i].IsLast = false;
      actions[i].IsFirst = false;
    }
  }

  /// <summary>
  /// Running inside Edit makes the swap one changeset, so the bound output and the per-item
  /// subscriptions see one update.
  /// </summary>
  private void SwapActions(int indexA, int indexB) => _recordedActionsSource.Edit(list =>
      (list[indexA], list[indexB]) = (list[indexB], list[indexA]));

  private Task<Unit> HandleActionListenerErrorAsync(Exception exception)
    => Task.FromResult(Unit.Default);
}
