using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using DynamicData;

namespace EVVIVIO.Recorder.Mvvm.ViewModels;

public sealed partial class RecorderViewModel
{
  private void CommandToStartListener()
  {
    // Each recorded action is appended to the list; a listener error goes to the error handler and
    // listening goes on.
    _actionsSubscription = _actionsObservable
      .SelectMany(item => item.Match(
        action =>
        {
          _recordedActionsSource.Add(CreateRecorderActionViewModel(action));
          return Observable.Return(Unit.Default);
        },
        exception => HandleActionListenerErrorAsync(exception).ToObservable()))
      .Subscribe();
    ActionListenerState = ActionListenerState.Active;
  }
}
