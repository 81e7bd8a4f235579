// Stands in for ReactiveUI.Events.WPF: more UIElement events as observables (see Events.cs).
using System.Reactive.Linq;
using System.Windows.Input;

namespace System.Windows
{
    public partial class UIElementEvents
    {
        public IObservable<MouseButtonEventArgs> MouseRightButtonDown => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(h => (_, e) => h(e), x => _data.MouseRightButtonDown += x, x => _data.MouseRightButtonDown -= x);
    }
}
