/*
 * Turns key presses read from Linux input devices into reactive streams for keyboard down,
 * keyboard up and mouse down. The constructor starts the reader at once, then splits its key-down
 * event by IsMouseKey into a keyboard stream and a mouse stream that share one handler. Key-up
 * events are exposed for the keyboard only, and mouse move and scroll never emit. Two private
 * wrappers adapt the raw event args to the keyboard and mouse event interfaces.
 */
using System.Drawing;
using System.Reactive.Linq;
using System.Runtime.Versioning;
using Desktop.Core.Keyboard;
using EVVIVIO.Recorder.Input.LinuxGlobalHook;

namespace EVVIVIO.Recorder.Input
{
    /// <summary>
    /// An implementation of the <see cref="IHookEventListener"/> that integrates with the libinput events inside a Linux based OS.
    /// </summary>
    [SupportedOSPlatform("linux")]
    public sealed class LinuxHookEventListener
        : IHookEventListener
    {
        /// <summary>
        /// Creates a new <see cref="LinuxHookEventListener"/>.
        /// </summary>
        public LinuxHookEventListener()
        {
            var inputReader = new AggregateInputReader();
            // Reading starts before anyone subscribes; FromEvent attaches its handler only on
            // subscription, so presses raised earlier are not seen by any stream.
            inputReader.StartListenEventsFiles();

            // Publish().RefCount() attaches a single handler to OnKeyDown while KeyboardKeyDown or
            // MouseDown has any subscriber, and detaches it once both have unsubscribed.
            var keysPressAndMouse = Observable
                .FromEvent<KeyPressEventArgs>(h => inputReader.OnKeyDown += h, h => inputReader.OnKeyDown -= h)
                .Publish()
                .RefCount();
            // The two opposite filters split each key-down event into exactly one of
            // KeyboardKeyDown or MouseDown.
            KeyboardKeyDown = keysPressAndMouse.Where(e => !e.IsMouseKey).Select(args => new KeyboardEvent(args));
            MouseDown = keysPressAndMouse.Where(e => e.IsMouseKey).Select(args => new MouseClickEvent(args));

            // Mouse-button releases are dropped here, so no stream reports mouse-up; sharing after
            // Select gives every subscriber the same KeyboardEvent instance per press.
            KeyboardKeyUp = Observable
                .FromEvent<KeyPressEventArgs>(h => inputReader.OnKeyUp += h, h => inputReader.OnKeyUp -= h)
                .Where(e => !e.IsMouseKey)
                .Select(args => new KeyboardEvent(args))
                .Publish()
                .RefCount();
        }

        /// <inheritdoc cref="IHookEventListener.KeyboardKeyDown"/>
        public IObservable<IKeyboardEvent> KeyboardKeyDown { get; }

        /// <inheritdoc cref="IHookEventListener.KeyboardKeyUp"/>
        public IObservable<IKeyboardEvent> KeyboardKeyUp { get; }

        /// <inheritdoc cref="IHookEventListener.MouseMove"/>
        public IObservable<IMouseEvent> MouseMove => Observable.Never<IMouseEvent>();

        /// <inheritdoc cref="IHookEventListener.MouseDown"/>
        public IObservable<IMouseClickEvent> MouseDown { get; }

        /// <inheritdoc cref="IHookEventListener.MouseScroll"/>
        public IObservable<IMouseScrollEvent> MouseScroll => Observable.Never<IMouseScrollEvent>();

        private sealed class KeyboardEvent
            : IKeyboardEvent
        {
            /// <summary>
            /// The args are kept, and KeyCode is mapped anew on each read.
            /// </summary>
            private readonly KeyPressEventArgs _args;

            internal KeyboardEvent(KeyPressEventArgs args)
            {
                _args = args;
            }

            /// <summary>
            /// Only these three keys are mapped. Any other code reports NONE, so consumers can tell
            /// apart only Ctrl and Esc.
            /// </summary>
            public EmulatedKeyCode KeyCode => _args.Code switch
            {
                EventCode.LeftCtrl => EmulatedKeyCode.CONTROL,
                EventCode.RightCtrl => EmulatedKeyCode.RCONTROL,
                EventCode.Esc => EmulatedKeyCode.ESCAPE,
                _ => EmulatedKeyCode.NONE
            };
        }

        private sealed class MouseClickEvent
            : IMouseClickEvent
        {
            public MouseClickEvent(KeyPressEventArgs args)
            {
                // MouseDown already filters to mouse keys, so this only rejects direct
                // construction with keyboard args.
                if (!args.IsMouseKey)
                    throw new ArgumentException("Mouse click event expected", nameof(args));

                // Any mouse code other than left, right or middle is reported as a left click.
                ClickType = args.Code switch
                {
                    EventCode.LeftMouse => Activities.Desktop.Core.MouseClickType.LeftClick,
                    EventCode.RightMouse => Activities.Desktop.Core.MouseClickType.RightClick,
                    EventCode.MiddleMouse => Activities.Desktop.Core.MouseClickType.MiddleClick,
                    _ => Activities.Desktop.Core.MouseClickType.LeftClick
                };
            }

            /// <summary>
            /// The input events carry no pointer position, so every click reports the origin (0,
            /// 0).
            /// </summary>
            public Point Location => Point.Empty;

            public bool Handled
            {
                get;
                set;
            }

            public Activities.Desktop.Core.MouseClickType ClickType
            {
                get;
            }
        }
    }
}
