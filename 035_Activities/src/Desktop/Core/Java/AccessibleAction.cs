/*
 * Defines a fixed set of action descriptors. Each holds one or more action names that a Java
 * element may report for the same action. Instances exist only as the static properties below,
 * because the constructor is private.
 */
using System;
using System.Collections.Immutable;

namespace Activities.Desktop.Core.Java
{
    internal sealed class AccessibleAction
    {
        private AccessibleAction(params string[] localizedNames)
        {
            // Null or an empty list throws, so every instance holds at least one name. These
            // instances are built in static property initializers, so a failure here would surface
            // as a type initialization error.
            if (localizedNames == null || localizedNames.Length == 0)
            {
                throw new ArgumentException(null, nameof(localizedNames));
            }

            LocalizedNames = localizedNames.ToImmutableArray();
        }

        internal static AccessibleAction CaretEnd { get; } = new AccessibleAction("caret-end");

        internal static AccessibleAction Click { get; } = new AccessibleAction("click", "Щелкнуть");

        internal static AccessibleAction CloseFrame { get; } = new AccessibleAction("Закрыть окно");

        internal static AccessibleAction MaximizeFrame { get; } = new AccessibleAction("Развернуть");

        internal static AccessibleAction MinimizeFrame { get; } = new AccessibleAction("Свернуть");

        internal static AccessibleAction SelectAll { get; } = new AccessibleAction("select-all");

        internal static AccessibleAction TogglePopup { get; } = new AccessibleAction("togglePopup", "Открыть/закрыть комбинированный список");

        internal ImmutableArray<string> LocalizedNames { get; }
    }
}
