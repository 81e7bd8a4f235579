// Stands in for ReactiveUI.Events.WPF: element.Events() returns an object whose properties are the element's events
// as observables (Observable.FromEventPattern), one class per declaring WPF type, derived like the WPF types.
using System.ComponentModel;
using System.Reactive.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace System.Windows
{
    public partial class UIElementEvents
    {
        private readonly UIElement _data;

        public UIElementEvents(UIElement data) => _data = data;

        public IObservable<KeyEventArgs> KeyDown => Observable.FromEvent<KeyEventHandler, KeyEventArgs>(h => (_, e) => h(e), x => _data.KeyDown += x, x => _data.KeyDown -= x);
        public IObservable<KeyEventArgs> KeyUp => Observable.FromEvent<KeyEventHandler, KeyEventArgs>(h => (_, e) => h(e), x => _data.KeyUp += x, x => _data.KeyUp -= x);
        public IObservable<KeyEventArgs> PreviewKeyDown => Observable.FromEvent<KeyEventHandler, KeyEventArgs>(h => (_, e) => h(e), x => _data.PreviewKeyDown += x, x => _data.PreviewKeyDown -= x);
        public IObservable<RoutedEventArgs> LostFocus => Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(h => (_, e) => h(e), x => _data.LostFocus += x, x => _data.LostFocus -= x);
        public IObservable<MouseButtonEventArgs> MouseLeftButtonDown => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(h => (_, e) => h(e), x => _data.MouseLeftButtonDown += x, x => _data.MouseLeftButtonDown -= x);
        public IObservable<MouseButtonEventArgs> PreviewMouseLeftButtonDown => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(h => (_, e) => h(e), x => _data.PreviewMouseLeftButtonDown += x, x => _data.PreviewMouseLeftButtonDown -= x);
        public IObservable<MouseButtonEventArgs> PreviewMouseLeftButtonUp => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(h => (_, e) => h(e), x => _data.PreviewMouseLeftButtonUp += x, x => _data.PreviewMouseLeftButtonUp -= x);
        public IObservable<MouseButtonEventArgs> PreviewMouseRightButtonDown => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(h => (_, e) => h(e), x => _data.PreviewMouseRightButtonDown += x, x => _data.PreviewMouseRightButtonDown -= x);
    }

    public partial class FrameworkElementEvents : UIElementEvents
    {
        private readonly FrameworkElement _data;

        public FrameworkElementEvents(FrameworkElement data) : base(data) => _data = data;

        public IObservable<RoutedEventArgs> Loaded => Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(h => (_, e) => h(e), x => _data.Loaded += x, x => _data.Loaded -= x);
    }

    public class ControlEvents : FrameworkElementEvents
    {
        private readonly Control _data;

        public ControlEvents(Control data) : base(data) => _data = data;

        public IObservable<MouseButtonEventArgs> MouseDoubleClick => Observable.FromEvent<MouseButtonEventHandler, MouseButtonEventArgs>(h => (_, e) => h(e), x => _data.MouseDoubleClick += x, x => _data.MouseDoubleClick -= x);
    }

    public class ButtonBaseEvents : ControlEvents
    {
        private readonly ButtonBase _data;

        public ButtonBaseEvents(ButtonBase data) : base(data) => _data = data;

        public IObservable<RoutedEventArgs> Click => Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(h => (_, e) => h(e), x => _data.Click += x, x => _data.Click -= x);
    }

    public class ToggleButtonEvents : ButtonBaseEvents
    {
        private readonly ToggleButton _data;

        public ToggleButtonEvents(ToggleButton data) : base(data) => _data = data;

        public IObservable<RoutedEventArgs> Checked => Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(h => (_, e) => h(e), x => _data.Checked += x, x => _data.Checked -= x);
        public IObservable<RoutedEventArgs> Unchecked => Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(h => (_, e) => h(e), x => _data.Unchecked += x, x => _data.Unchecked -= x);
    }

    public class MenuItemEvents : ControlEvents
    {
        private readonly MenuItem _data;

        public MenuItemEvents(MenuItem data) : base(data) => _data = data;

        public IObservable<RoutedEventArgs> Click => Observable.FromEvent<RoutedEventHandler, RoutedEventArgs>(h => (_, e) => h(e), x => _data.Click += x, x => _data.Click -= x);
    }

    public class SelectorEvents : ControlEvents
    {
        private readonly Selector _data;

        public SelectorEvents(Selector data) : base(data) => _data = data;

        public IObservable<SelectionChangedEventArgs> SelectionChanged => Observable.FromEvent<SelectionChangedEventHandler, SelectionChangedEventArgs>(h => (_, e) => h(e), x => _data.SelectionChanged += x, x => _data.SelectionChanged -= x);
    }

    public class WindowEvents : ControlEvents
    {
        private readonly Window _data;

        public WindowEvents(Window data) : base(data) => _data = data;

        public IObservable<EventArgs> Closed => Observable.FromEvent<EventHandler, EventArgs>(h => (_, e) => h(e), x => _data.Closed += x, x => _data.Closed -= x);
        public IObservable<CancelEventArgs> Closing => Observable.FromEvent<CancelEventHandler, CancelEventArgs>(h => (_, e) => h(e), x => _data.Closing += x, x => _data.Closing -= x);
    }

    public class PopupEvents : FrameworkElementEvents
    {
        private readonly Popup _data;

        public PopupEvents(Popup data) : base(data) => _data = data;

        public IObservable<EventArgs> Closed => Observable.FromEvent<EventHandler, EventArgs>(h => (_, e) => h(e), x => _data.Closed += x, x => _data.Closed -= x);
    }

    public class DispatcherEvents
    {
        private readonly Dispatcher _data;

        public DispatcherEvents(Dispatcher data) => _data = data;

        public IObservable<EventArgs> ShutdownStarted => Observable.FromEvent<EventHandler, EventArgs>(h => (_, e) => h(e), x => _data.ShutdownStarted += x, x => _data.ShutdownStarted -= x);
    }

    public static class EventsMixin
    {
        public static UIElementEvents Events(this UIElement item) => new(item);
        public static FrameworkElementEvents Events(this FrameworkElement item) => new(item);
        public static ControlEvents Events(this Control item) => new(item);
        public static ButtonBaseEvents Events(this ButtonBase item) => new(item);
        public static ToggleButtonEvents Events(this ToggleButton item) => new(item);
        public static MenuItemEvents Events(this MenuItem item) => new(item);
        public static SelectorEvents Events(this Selector item) => new(item);
        public static WindowEvents Events(this Window item) => new(item);
        public static PopupEvents Events(this Popup item) => new(item);
        public static DispatcherEvents Events(this Dispatcher item) => new(item);
    }
}
