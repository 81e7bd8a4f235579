/*
 * Wraps one Java accessibility node as a UI element that automation code can query and act on.
 * Behavior depends on the node's kind: context nodes report states, names, roles, bounds and text,
 * and they support clicks, focus and text entry. JVM and window nodes contribute mainly ids,
 * handles and titles. Selector properties come from GetPropertyNames paired with GetPropertyValue,
 * and an element is identified for later lookup by its XPath string. Dispose disposes the wrapped
 * node.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using Activities.Desktop.Core.Java.Enums;
using Activities.Desktop.Enums;
using Activities.Java.Core;
using Activities.Java.Properties;
using VALVINOR.Serialization;
using FlaUI.Core.Input;
using FlaUI.Core.Overlay;
using FlaUI.Core.Tools;
using Windows.Win32;
using Windows.Win32.Foundation;
using WindowsAccessBridgeInterop;

using Point = System.Drawing.Point;
using Rect = System.Drawing.Rectangle;

namespace Activities.Desktop.Core.Java
{
    [DataContract]
    public class JavaElement : UIElement, IIdentifiable<JavaElement>, IIdentifiable
    {
        #region Constructors

        public JavaElement(AccessibleNode element)
        {
            Node = element ?? throw new ArgumentNullException(nameof(element));
        }

        #endregion

        #region Properties

        /// <summary>
        /// One overlay manager is shared by all elements and is created on the first highlight that
        /// has a positive duration.
        /// </summary>
        private static readonly Lazy<IOverlayManager> _manager = new(() => new WinFormsOverlayManager());

        /// <summary>
        /// JVM and window nodes never count as enabled, because only context nodes carry states.
        /// </summary>
        public override bool IsEnabled => Node is AccessibleContextNode xCtxEnabled && xCtxEnabled.HasState("enabled");

        /// <summary>
        /// The value is true when the element lacks the "visible" state.
        /// </summary>
        public override bool IsOffScreen => Node is AccessibleContextNode xCtxVisible && !xCtxVisible.HasState("visible");

        /// <summary>
        /// Walks up from the node itself through GetParent until it reaches a window node and
        /// returns that window's handle. If no node on the way is a window, the result is zero.
        /// </summary>
        public override IntPtr NWHandle
        {
            get
            {
                AccessibleNode node = Node;
                AccessibleWindow? window = null;

                for (; node != null && (window = node as AccessibleWindow) == null; node = node.GetParent()) { ; }

                return window?.Hwnd ?? 0;
            }
        }

        public override string Name => (Node as AccessibleContextNode)?.GetName();

        internal AccessibleNode Node { get; }

        internal NodeType NodeType => Node is AccessibleJvm ? NodeType.Jvm : Node is AccessibleWindow ? NodeType.Window : NodeType.Element;

        /// <summary>
        /// The JVM id for a JVM node, the window handle as an int for a window node, and 0 for
        /// every other node.
        /// </summary>
        internal int Id => Node is AccessibleJvm jvm ? jvm.JvmId :
            Node is AccessibleWindow window ? window.Hwnd.ToInt32() : 0;

        #endregion

        #region Methods

        /// <summary>
        /// The click type, focus flag and offsets are ignored, because the click goes through the
        /// accessibility API, not the mouse. Labels under a tree, combo box or list, and page tabs
        /// under a tab list, are clicked by selecting their index in that container. Otherwise the
        /// click action is tried first, then the popup toggle action. A node that matches none of
        /// these, including any JVM or window node, throws.
        /// </summary>
        public override void Click(MouseClickType clickType = MouseClickType.LeftClick, bool focusBeforeClick = true, int offsetX = 50, int offsetY = 50)
        {
            if (Node is AccessibleContextNode ctxNode)
            {
                switch (ctxNode.GetRole())
                {
                    case "label":
                        // Containers are tried in the order tree, combo box, list. The selection
                        // index is the label's own index in its parent, so a label at index 3 adds
                        // selection 3 to the container.
                        if (ctxNode.GetParentWithRole("tree") is AccessibleContextNode tree)
                        {
                            tree.AddSelection(ctxNode.GetIndexInParent());
                            return;
                        }

                        if (ctxNode.GetParentWithRole("combo box") is AccessibleContextNode comboBox)
                        {
                            comboBox.AddSelection(ctxNode.GetIndexInParent());
                            return;
                        }

                        if (ctxNode.GetParentWithRole("list") is AccessibleContextNode list)
                        {
                            list.AddSelection(ctxNode.GetIndexInParent());
                            return;
                        }

                        break;

                    case "page tab":
                        if (ctxNode.GetParentWithRole("page tab list") is AccessibleContextNode tabList)
                        {
                            tabList.AddSelection(ctxNode.GetIndexInParent());
                            return;
                        }

                        break;
                }

                if (ctxNode.SupportsAccessibleAction(AccessibleAction.Click))
                {
                    ctxNode.DoAction(AccessibleAction.Click);
                    return;
                }

                if (ctxNode.SupportsAccessibleAction(AccessibleAction.TogglePopup))
                {
                    ctxNode.DoAction(AccessibleAction.TogglePopup);
                    return;
                }
            }

            throw new InvalidOperationException(Resources.Exception_JavaActionIsNotAvailable);
        }

        /// <summary>
        /// Brings the first window node on the node's path to the foreground, then requests focus
        /// on the node if it reports the focusable state. Exceptions from either step are
        /// swallowed.
        /// </summary>
        public override void Focus()
        {
            Path<AccessibleNode> path = Node.BuildNodePath();
            try
            {
                if (path.OfType<AccessibleWindow>().FirstOrDefault() is AccessibleWindow window)
                {
                    _ = PInvoke.SetForegroundWindow((HWND)window.Hwnd);
                }

                if (Node is AccessibleContextNode ctxNode && ctxNode.HasState("focusable"))
                {
                    ctxNode.RequestFocus();
                }
            }
            catch
            {
            }
            finally
            {
                // Every path node except this element's own node is disposed here, because the
                // element still uses Node after Focus returns.
                foreach (AccessibleNode node in path)
                {
                    if (!ReferenceEquals(node, Node))
                    {
                        node.Dispose();
                    }
                }
            }
        }

        public override void HoverOn()
        {
            // The rectangle comes from GetRectangle, which is empty for JVM and window nodes.
            var position = GetRectangle().Center();
            Mouse.Position = position;
            Mouse.Position = position;
        }

        /// <summary>
        /// Existence means the context node reports the showing state; JVM and window nodes always
        /// give false.
        /// </summary>
        public override bool Exist() => Node is AccessibleContextNode xCtxEnabled && 
            xCtxEnabled.HasState("showing");

        /// <summary>
        /// Chooses text by role. A combo box gives its active descendant's name. Check boxes and
        /// radio buttons give "True" or "False" from the checked state. Nodes with accessible text
        /// give their full text, read up to charCount. Any other context node gives its name, and a
        /// JVM gives its title. Null results and window nodes give an empty string.
        /// </summary>
        public override string GetText()
        {
            string? text = null;
            if (Node is AccessibleJvm jvm)
            {
                text = jvm.GetTitle();
            }
            else if (Node is AccessibleContextNode xCtx)
            {
                string role = xCtx.GetRole();
                if (role == "combo box")
                {
                    using AccessibleContextNode? descendant = xCtx.GetActiveDescendent();
                    text = descendant?.GetName();
                }
                else if (role == "check box" || role == "radio button")
                {
                    text = Array.IndexOf(xCtx.GetStates(), "checked") > -1 ? bool.TrueString : bool.FalseString;
                }
                else if (xCtx.SupportsAccessibleText() && xCtx.GetAccessibleTextInfo() is AccessibleTextInfo info)
                {
                    using var reader = new AccessibleTextReader(xCtx, info.charCount);
                    text = reader.ReadToEnd();
                }
                else
                {
                    text = xCtx.GetName();
                }
            }

            return text ?? string.Empty;
        }

        /// <summary>
        /// Replaces the whole text contents; a node without accessible text is silently left
        /// unchanged.
        /// </summary>
        public override void EnterText(string text)
        {
            if (Node is AccessibleContextNode ctxNode && ctxNode.SupportsAccessibleText())
            {
                ctxNode.SetTextContents(text);
            }
        }

        /// <summary>
        /// A duration of zero or less draws nothing, so a call with the default argument has no
        /// effect.
        /// </summary>
        public override void Highlight(int milliseconds = 0)
        {
            if (milliseconds > 0)
                _manager.Value.Show(GetRectangle(), Color.DarkOrange, milliseconds);
        }

        /// <summary>
        /// The bounds come from the node's context info; JVM and window nodes return Rect.Empty.
        /// </summary>
        public override Rect GetRectangle()
        {
            if (Node is AccessibleContextNode ctxNode)
            {
                AccessibleContextInfo box = ctxNode.GetInfo();
                return new Rect(box.x, box.y, box.width, box.height);
            }

            return Rect.Empty;
        }

        public override string GetXPathToElement() => JavaProvider.GetXPathToElement(this);

        public override List<UIElement> GetChildElements() =>
            Node.GetChildren().Select(x=> new JavaElement(x)).ToList<UIElement>();

        /// <summary>
        /// Returns null when the node reports no parent.
        /// </summary>
        public override UIElement GetParent() =>
            Node.GetParent() is { } parent
                ? new JavaElement(parent)
                : null;

        public override void Scroll(ScrollDirection scrollDirection, double scrollPercent)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Disposes the wrapped node, which Focus leaves undisposed.
        /// </summary>
        public override void Dispose()
        {
            Node.Dispose();
        }

        /// <summary>
        /// ControlType is the context node's role when it is non-empty, otherwise the node kind
        /// name (Jvm, Window or Element). ProcessId returns Id as text: the JVM id, the window
        /// handle, or 0. Unknown names, and names that do not apply to the node kind, return null.
        /// </summary>
        protected override string GetPropertyValue(string propertyName)
        {
            const string processId = "ProcessId";
            const string name = "name";
            const string role = "role";
            const string controlType = "ControlType";

            switch (propertyName)
            {
                case controlType:
                    {
                        if (Node is AccessibleContextNode ctxNode)
                        {
                            string propertyValue = ctxNode.GetRole();

                            if (propertyValue != null && !string.IsNullOrEmpty(propertyValue))
                            {
                                return propertyValue;
                            }
                        }

                        return NodeType.ToString();
                    }
                case processId:
                    return Id.ToString();
                case "id":
                    if (Node is AccessibleJvm jvm)
                    {
                        return jvm.JvmId.ToString();
                    }

                    if (Node is AccessibleWindow window)
                    {
                        return window.Hwnd.ToString();
                    }

                    break;

                case name:
                    if (Node is AccessibleJvm jvmName)
                    {
                        return jvmName.GetTitle();
                    }

                    if (Node is AccessibleContextNode ctxNodeName)
                    {
                        return ctxNodeName.GetInfo().name;
                    }

                    break;
                // role applies only to context nodes; other kinds fall through to null.
                case role when Node is AccessibleContextNode ctxNodeRole:
                    return ctxNodeRole.GetRole();
            }

            return null;
        }

        /// <summary>
        /// Lists the names GetPropertyValue answers for this node kind. Every node gets ControlType
        /// and ProcessId; JVM nodes add name and id, windows add id, and context nodes add name and
        /// role.
        /// </summary>
        protected override IEnumerable<string> GetPropertyNames()
        {
            yield return "ControlType";
            yield return "ProcessId";

            if (Node is AccessibleJvm)
            {
                yield return "name";
                yield return "id";
            }
            else if (Node is AccessibleWindow)
            {
                yield return "id";
            }

            if (Node is AccessibleContextNode ctxNode)
            {
                yield return "name";
                yield return "role";
            }
        }

        /// <summary>
        /// The identifier holds only the XPath string, computed by JavaProvider when this is
        /// called.
        /// </summary>
        public ISerializableIdentifier<JavaElement> GetIdentifier()
        {
            return new JavaElementXPathIdentifier
            {
                XPath = GetXPathToElement()
            };
        }

        /// <summary>
        /// Routes the non-generic interface to the same XPath identifier.
        /// </summary>
        ISerializableIdentifier IIdentifiable.GetIdentifier() => GetIdentifier();

        #endregion
    }
}
