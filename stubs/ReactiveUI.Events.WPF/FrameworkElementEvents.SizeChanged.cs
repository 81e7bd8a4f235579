// Stands in for ReactiveUI.Events.WPF: FrameworkElement.SizeChanged as an observable (see Events.cs).
using System.Reactive.Linq;

namespace System.Windows
{
    public partial class FrameworkElementEvents
    {
        public IObservable<SizeChangedEventArgs> SizeChanged => Observable.FromEvent<SizeChangedEventHandler, SizeChangedEventArgs>(h => (_, e) => h(e), x => _data.SizeChanged += x, x => _data.SizeChanged -= x);
    }
}
