using System.Drawing;
using Desktop.Core.Keyboard;

namespace EVVIVIO.Recorder.Input
{
    /// <summary>
    /// Global keyboard and mouse events as observables.
    /// </summary>
    public interface IHookEventListener
    {
        IObservable<IKeyboardEvent> KeyboardKeyDown { get; }
        IObservable<IKeyboardEvent> KeyboardKeyUp { get; }
        IObservable<IMouseEvent> MouseMove { get; }
        IObservable<IMouseClickEvent> MouseDown { get; }
        IObservable<IMouseScrollEvent> MouseScroll { get; }
    }

    public interface IKeyboardEvent
    {
        EmulatedKeyCode KeyCode { get; }
    }

    public interface IMouseEvent
    {
        Point Location { get; }
    }

    public interface IMouseClickEvent : IMouseEvent
    {
        bool Handled { get; set; }
        Activities.Desktop.Core.MouseClickType ClickType { get; }
    }

    public interface IMouseScrollEvent : IMouseEvent
    {
    }
}
