/*
 * Turns unmodified F2 presses in the object's window, or in the object itself when it is a window,
 * into Unit signals, marking each matching key event handled so it stops propagating.
 */
#nullable enable
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using UI;

namespace Studio.Extensions
{
    internal static class DependencyObjectExtensions
    {
        internal static IObservable<Unit> GetStepTitleFocusObservable(this DependencyObject obj)
        {
            var sourceElement = obj as Window ?? obj.GetWindow();
            return sourceElement.Events().KeyDown
                .Where(e =>
                       e?.Key is Key.F2
                       && e.KeyboardDevice?.Modifiers == ModifierKeys.None)
                .Do(e => e.Handled = true)
                .Select(_ => Unit.Default);
        }
    }
}
