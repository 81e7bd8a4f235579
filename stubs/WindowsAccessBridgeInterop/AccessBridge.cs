// Stands in for WindowsAccessBridgeInterop (the wrapper of WindowsAccessBridge-64.dll): the members 035 calls.
// There is no Java Access Bridge here, so no JVM is ever found and every bridge function answers "failed".
using System.Collections;
using System.Drawing;

namespace WindowsAccessBridgeInterop
{
    /// <summary>
    /// A Java object reference held by the bridge.
    /// </summary>
    public sealed class JavaObjectHandle
    {
        public JavaObjectHandle(int jvmId, long handle)
        {
            JvmId = jvmId;
            Handle = handle;
        }

        public int JvmId { get; }

        public long Handle { get; }
    }

    public class AccessBridge
    {
        public AccessBridgeFunctions Functions { get; } = new();

        public void Initialize() { }

        public List<AccessibleJvm> EnumJvms() => new();

        /// <summary>
        /// Null when the window is not a Java window.
        /// </summary>
        public AccessibleWindow CreateAccessibleWindow(IntPtr hwnd) => null;
    }

    /// <summary>
    /// The bridge's functions; each returns false when the JVM does not answer (here: always).
    /// </summary>
    public class AccessBridgeFunctions
    {
        public bool GetAccessibleContextInfo(int vmid, JavaObjectHandle ac, out AccessibleContextInfo info) { info = null; return false; }

        public bool GetAccessibleTableInfo(int vmid, JavaObjectHandle ac, out AccessibleTableInfo tableInfo) { tableInfo = default; return false; }

        public bool GetAccessibleTableCellInfo(int vmid, JavaObjectHandle at, int row, int column, out AccessibleTableCellInfo tableCellInfo) { tableCellInfo = default; return false; }

        public bool GetAccessibleTableColumnHeader(int vmid, JavaObjectHandle acParent, out AccessibleTableInfo tableInfo) { tableInfo = default; return false; }

        public bool GetAccessibleTextInfo(int vmid, JavaObjectHandle at, out AccessibleTextInfo textInfo, int x, int y) { textInfo = default; return false; }

        public bool GetAccessibleTextRange(int vmid, JavaObjectHandle at, int start, int end, char[] text, short length) => false;

        public bool GetAccessibleActions(int vmid, JavaObjectHandle ac, out string[] actions) { actions = Array.Empty<string>(); return false; }

        public bool DoAccessibleActions(int vmid, JavaObjectHandle ac, string[] actions, out int failure) { failure = 0; return false; }

        public bool RequestFocus(int vmid, JavaObjectHandle ac) => false;

        public bool SetTextContents(int vmid, JavaObjectHandle ac, string text) => false;

        public void AddAccessibleSelectionFromContext(int vmid, JavaObjectHandle acSelection, int i) { }

        public JavaObjectHandle GetActiveDescendent(int vmid, JavaObjectHandle ac) => null;

        public JavaObjectHandle GetAccessibleParentFromContext(int vmid, JavaObjectHandle ac) => null;

        public JavaObjectHandle GetAccessibleChildFromContext(int vmid, JavaObjectHandle ac, int i) => null;
    }

    public class AccessibleContextInfo
    {
        public string name;
        public string description;
        public string role;
        public string role_en_US;
        public string states;
        public string states_en_US;
        public int indexInParent;
        public int childrenCount;
        public int x;
        public int y;
        public int width;
        public int height;
        public bool accessibleText;
        public bool accessibleInterfaces;
        public bool accessibleTable;
    }

    public struct AccessibleTableInfo
    {
        public JavaObjectHandle accessibleContext;
        public JavaObjectHandle accessibleTable;
        public int rowCount;
        public int columnCount;
    }

    public struct AccessibleTableCellInfo
    {
        public JavaObjectHandle accessibleContext;
        public int row;
        public int column;
    }

    public struct AccessibleTextInfo
    {
        public int charCount;
        public int caretIndex;
        public int indexAtPoint;
    }

    /// <summary>
    /// The nodes from the JVM down to a node.
    /// </summary>
    public class Path<T> : IEnumerable<T>
    {
        private readonly List<T> _nodes;

        public Path(IEnumerable<T> nodes) => _nodes = nodes.ToList();

        public int Count => _nodes.Count;

        public T Leaf => _nodes.LastOrDefault();

        public IEnumerator<T> GetEnumerator() => _nodes.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class AccessibleNode : IDisposable
    {
        protected AccessibleNode(AccessBridge accessBridge) => AccessBridge = accessBridge;

        public AccessBridge AccessBridge { get; }

        public abstract int JvmId { get; }

        public abstract AccessibleNode GetParent();

        public abstract IEnumerable<AccessibleNode> GetChildren();

        public Path<AccessibleNode> BuildNodePath()
        {
            var nodes = new List<AccessibleNode>();
            for (var node = this; node is not null; node = node.GetParent())
                nodes.Insert(0, node);
            return new Path<AccessibleNode>(nodes);
        }

        /// <summary>
        /// The path down to the deepest node whose bounds hold <paramref name="point"/>; null when none does.
        /// </summary>
        public virtual Path<AccessibleNode> GetNodePathAt(Point point) => null;

        public virtual void Dispose() { }
    }

    public class AccessibleJvm : AccessibleNode
    {
        public AccessibleJvm(AccessBridge accessBridge, int jvmId) : base(accessBridge) => JvmId = jvmId;

        public override int JvmId { get; }

        public List<AccessibleWindow> Windows { get; } = new();

        public string GetTitle() => $"JVM {JvmId}";

        public override AccessibleNode GetParent() => null;

        public override IEnumerable<AccessibleNode> GetChildren() => Windows;
    }

    public class AccessibleContextNode : AccessibleNode
    {
        public AccessibleContextNode(AccessBridge accessBridge, JavaObjectHandle ac) : base(accessBridge) => AccessibleContextHandle = ac;

        public JavaObjectHandle AccessibleContextHandle { get; }

        public override int JvmId => AccessibleContextHandle.JvmId;

        public AccessibleContextInfo GetInfo()
            => AccessBridge.Functions.GetAccessibleContextInfo(JvmId, AccessibleContextHandle, out var info) ? info
                : throw new InvalidOperationException("The Java Access Bridge did not answer.");

        public int GetIndexInParent() => GetInfo().indexInParent;

        public bool SupportsAccessibleTable() => GetInfo().accessibleTable;

        public bool SupportsAccessibleText() => GetInfo().accessibleText;

        public AccessibleTextInfo? GetAccessibleTextInfo()
            => AccessBridge.Functions.GetAccessibleTextInfo(JvmId, AccessibleContextHandle, out var info, 0, 0) ? info : null;

        public override AccessibleNode GetParent()
            => AccessBridge.Functions.GetAccessibleParentFromContext(JvmId, AccessibleContextHandle) is { } parent ? new AccessibleContextNode(AccessBridge, parent) : null;

        public override IEnumerable<AccessibleNode> GetChildren()
            => Enumerable.Range(0, GetInfo().childrenCount)
                .Select(i => AccessBridge.Functions.GetAccessibleChildFromContext(JvmId, AccessibleContextHandle, i))
                .Where(child => child is not null)
                .Select(child => new AccessibleContextNode(AccessBridge, child));
    }

    public class AccessibleWindow : AccessibleContextNode
    {
        public AccessibleWindow(AccessBridge accessBridge, IntPtr hwnd, JavaObjectHandle ac) : base(accessBridge, ac) => Hwnd = hwnd;

        public IntPtr Hwnd { get; }
    }

    /// <summary>
    /// Reads a node's text through the bridge.
    /// </summary>
    public class AccessibleTextReader : StringReader
    {
        public AccessibleTextReader(AccessibleContextNode node, int length) : base(Read(node, length)) { }

        private static string Read(AccessibleContextNode node, int length)
        {
            var buffer = new char[length + 1];
            return node.AccessBridge.Functions.GetAccessibleTextRange(node.JvmId, node.AccessibleContextHandle, 0, length - 1, buffer, (short)buffer.Length)
                ? new string(buffer, 0, length) : string.Empty;
        }
    }
}

namespace WindowsAccessBridgeInterop.Win32
{
    public static class NativeMethods
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr WindowFromPoint(Point point);
    }
}
