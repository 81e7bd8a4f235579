using Activities.Desktop.Core.Java;
using WindowsAccessBridgeInterop;

namespace Activities.Java.Core
{
    /// <summary>
    /// What the Java activities ask of an accessible context through the Access Bridge.
    /// </summary>
    internal static class AccessibleContextNodeExtensions
    {
        public static string GetName(this AccessibleContextNode node) => node.GetInfo().name;

        /// <summary>
        /// The role in English ("push button", "combo box").
        /// </summary>
        public static string GetRole(this AccessibleContextNode node) => node.GetInfo().role_en_US;

        /// <summary>
        /// The states in English ("enabled", "focusable", "checked").
        /// </summary>
        public static string[] GetStates(this AccessibleContextNode node)
            => (node.GetInfo().states_en_US ?? string.Empty).Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);

        public static bool HasState(this AccessibleContextNode node, string state) => node.GetStates().Contains(state);

        /// <summary>
        /// The nearest ancestor with the role, or null.
        /// </summary>
        public static AccessibleContextNode GetParentWithRole(this AccessibleContextNode node, string role)
        {
            for (var parent = node.GetParent() as AccessibleContextNode; parent is not null; parent = parent.GetParent() as AccessibleContextNode)
                if (parent.GetRole() == role)
                    return parent;
            return null;
        }

        public static void AddSelection(this AccessibleContextNode node, int index)
            => node.AccessBridge.Functions.AddAccessibleSelectionFromContext(node.JvmId, node.AccessibleContextHandle, index);

        public static bool SupportsAccessibleAction(this AccessibleContextNode node, AccessibleAction action)
            => FindAction(node, action) is not null;

        /// <summary>
        /// Does the action under the first of its names the node knows; throws when it knows none.
        /// </summary>
        public static void DoAction(this AccessibleContextNode node, AccessibleAction action)
        {
            var name = FindAction(node, action) ?? throw new InvalidOperationException(Properties.Resources.Exception_JavaActionIsNotAvailable);
            node.AccessBridge.Functions.DoAccessibleActions(node.JvmId, node.AccessibleContextHandle, new[] { name }, out _);
        }

        public static void RequestFocus(this AccessibleContextNode node)
            => node.AccessBridge.Functions.RequestFocus(node.JvmId, node.AccessibleContextHandle);

        public static void SetTextContents(this AccessibleContextNode node, string text)
            => node.AccessBridge.Functions.SetTextContents(node.JvmId, node.AccessibleContextHandle, text);

        /// <summary>
        /// The selected item of a list or combo box, or null.
        /// </summary>
        public static AccessibleContextNode GetActiveDescendent(this AccessibleContextNode node)
            => node.AccessBridge.Functions.GetActiveDescendent(node.JvmId, node.AccessibleContextHandle) is { } handle ? new AccessibleContextNode(node.AccessBridge, handle) : null;

        private static string FindAction(AccessibleContextNode node, AccessibleAction action)
            => node.AccessBridge.Functions.GetAccessibleActions(node.JvmId, node.AccessibleContextHandle, out var names)
                ? action.LocalizedNames.FirstOrDefault(names.Contains) : null;
    }
}
