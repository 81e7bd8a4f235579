/*
 * Exposes a tree of Java accessibility nodes to XPath queries by implementing XPathNavigator over
 * it. The navigator keeps a cursor made of three parts: the current node, a stack of ancestors
 * pushed on each descent to a first child, and an index that, when set, points at one of three
 * synthetic attributes (name, role, id) of the current node. Sibling moves look up the current
 * node among the children of the node on top of the ancestor stack, so they work only after
 * descending with MoveToFirstChild. The node given to the constructor reports itself as the XPath
 * root, and clones copy the whole cursor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using Activities.Desktop.Core.Java.Enums;
using WindowsAccessBridgeInterop;

namespace Activities.Desktop.Core.Java
{
    public class AccessibleNodeXPathNavigator : XPathNavigator
    {
        #region Constructors

        public AccessibleNodeXPathNavigator(AccessibleNode rootElement)
        {
            _rootElement = rootElement;
            _parents = new Stack<AccessibleNode>();
            _currentElement = rootElement;
        }

        #endregion
        #region Properties

        private bool _isRootChild => _currentElement.GetParent() == _rootElement;
        /// <summary>
        /// Holds NoAttributeValue (-1) while the cursor is on an element. Otherwise it is an
        /// ElementAttributes value: 0 for name, 1 for role, 2 for id.
        /// </summary>
        private int _attributeIndex = NoAttributeValue;

        private bool IsInAttribute => _attributeIndex != NoAttributeValue;

        /// <summary>
        /// Every element reports attributes because the three synthetic attributes are always
        /// defined for it, while an attribute itself has none.
        /// </summary>
        public override bool HasAttributes => !IsInAttribute;

        public override string Value
        {
            get
            {
                if (IsInAttribute == false)
                {
                    // An element's string value is the node's own ToString text, not the
                    // concatenated descendant text that XPath uses for XML elements.
                    return _currentElement.ToString();
                }

                return GetAttributeValue(_attributeIndex);
            }
        }

        public override object UnderlyingObject => _currentElement;

        public override XPathNodeType NodeType
        {
            get
            {
                if (IsInAttribute)
                {
                    return XPathNodeType.Attribute;
                }

                // Only the constructor's root node is reported as Root, so an absolute path such
                // as /Jvm matches the root's children by name rather than the root itself.
                if (_currentElement.Equals(_rootElement))
                {
                    return XPathNodeType.Root;
                }

                return XPathNodeType.Element;
            }
        }

        public override string LocalName
        {
            get
            {
                if (IsInAttribute)
                {
                    return GetAttributeName(_attributeIndex);
                }

                // The element name comes from the node's runtime type: a JVM node gives
                // NodeType.Jvm, a window gives NodeType.Window, and anything else gives
                // NodeType.Element. Each is converted to its member name, so a path reads like
                // /Jvm/Window/Element.
                return (_currentElement switch
                {
                    AccessibleJvm _ => Enums.NodeType.Jvm,
                    AccessibleWindow _ => Enums.NodeType.Window,
                    _ => Enums.NodeType.Element
                }).ToString();
            }
        }

        public override string Name => LocalName;

        public override XmlNameTable NameTable => throw new NotImplementedException();

        public override string NamespaceURI => string.Empty;

        public override string Prefix => string.Empty;

        public override string BaseURI => string.Empty;

        /// <summary>
        /// Elements are never reported empty; whether children exist is only found out by
        /// MoveToFirstChild.
        /// </summary>
        public override bool IsEmptyElement => false;

        #endregion

        #region Methods

        /// <summary>
        /// The clone copies the current element, attribute index and parent stack, so
        /// MoveToNext, MoveToPrevious and MoveToParent work on it as on the source.
        /// </summary>
        public override XPathNavigator Clone()
        {
            // MoveTo cannot fail here, because both navigators share the same root.
            var clone = new AccessibleNodeXPathNavigator(_rootElement);
            clone.MoveTo(this);
            return clone;
        }
        /// <summary>
        /// From an element, this always lands on index 0 (name). From an attribute it returns
        /// false, since attributes have no attributes.
        /// </summary>
        public override bool MoveToFirstAttribute()
        {
            if (IsInAttribute)
            {
                return false;
            }

            _attributeIndex = 0;
            return true;
        }

        public override bool MoveToNextAttribute()
        {
            // The last index is the member count minus one (3 - 1 = 2, id), so there is no next
            // attribute after index 2. On an element the index is -1, which passes this check, but
            // the next check then returns false.
            if (_attributeIndex >= Enum.GetNames(typeof(ElementAttributes)).Length - 1)
            {
                return false;
            }

            if (IsInAttribute == false)
            {
                return false;
            }

            ++_attributeIndex;

            return true;
        }

        /// <summary>
        /// Reads an attribute of the current element by name without moving; the namespace argument
        /// is ignored. Names are matched with Enum.TryParse without ignoring case, so "name"
        /// matches but "Name" returns an empty string.
        /// </summary>
        public override string GetAttribute(string localName, string namespaceUri)
        {
            if (IsInAttribute)
            {
                // An attribute node has no attributes, so an empty string is returned, which XPath
                // treats as "not present".
                return string.Empty;
            }

            var attributeIndex = GetAttributeIndexFromName(localName);
            if (attributeIndex != NoAttributeValue)
            {
                return GetAttributeValue(attributeIndex);
            }
            return string.Empty;
        }

        /// <summary>
        /// On an unknown name, the cursor stays on the element and false is returned.
        /// </summary>
        public override bool MoveToAttribute(string localName, string namespaceUri)
        {

            if (IsInAttribute)
            {
                return false;
            }

            var attributeIndex = GetAttributeIndexFromName(localName);
            if (attributeIndex != NoAttributeValue)
            {
                _attributeIndex = attributeIndex;
                return true;
            }

            return false;
        }


        public override bool MoveToFirstNamespace(XPathNamespaceScope namespaceScope)
        {
            throw new NotImplementedException();
        }

        public override bool MoveToNextNamespace(XPathNamespaceScope namespaceScope)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears the attribute index and the ancestor stack together, so sibling moves from the
        /// root fail, since they need a stack top.
        /// </summary>
        public override void MoveToRoot()
        {
            _attributeIndex = NoAttributeValue;
            _currentElement = _rootElement;
            _parents.Clear();
        }

        /// <summary>
        /// Takes the child at the current index plus one from the parent on top of the stack. The
        /// stack is left unchanged because the parent stays the same. With an empty stack, as at
        /// the root, there is no sibling.
        /// </summary>
        public override bool MoveToNext()
        {
            if (IsInAttribute)
            {
                return false;
            }

            if (_parents.TryPeek(out AccessibleNode? peekElement))
            {
                // Example: if the current node is child 2 of its parent, the sibling is child 3.
                // If there is no child 3, ElementAtOrDefault yields null and the cursor stays put.
                var currentElementIndex = GetCurrentElementIndex();
                // -1 means the node was found neither among the parent's children nor through its
                // own reported index.
                if (currentElementIndex == NoAttributeValue)
                {
                    return false;
                }

                var siblingElement = peekElement.GetChildren().ElementAtOrDefault(currentElementIndex + 1);
                if (siblingElement == null)
                {
                    return false;
                }

                _currentElement = siblingElement;
                return true;
            }

            return false;
        }

        public override bool MoveToPrevious()
        {
            if (IsInAttribute)
            {
                return false;
            }

            if (_parents.TryPeek(out AccessibleNode? peekElement))
            {
                var currentElementIndex = GetCurrentElementIndex();
                if (currentElementIndex == NoAttributeValue)
                {
                    return false;
                }

                // For the first child, the index minus one is -1, for which ElementAtOrDefault
                // returns null, so there is no previous sibling.
                var siblingElement = peekElement.GetChildren().ElementAtOrDefault(currentElementIndex - 1);
                if (siblingElement == null)
                {
                    return false;
                }

                _currentElement = siblingElement;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Pushing the current node before descending keeps the stack equal to the path from the
        /// root down to the current node's parent; MoveToParent pops it back.
        /// </summary>
        public override bool MoveToFirstChild()
        {
            if (IsInAttribute)
            {
                return false;
            }

            var firstChild = _currentElement.GetChildren().FirstOrDefault();
            if (firstChild == null)
            {
                return false;
            }

            _parents.Push(_currentElement);
            _currentElement = firstChild;
            return true;
        }

        public override bool MoveToParent()
        {
            // An attribute's parent is its owning element, so only the attribute index is cleared.
            if (IsInAttribute)
            {
                _attributeIndex = NoAttributeValue;
                return true;
            }

            // The navigator never climbs above the root it was given, even if the underlying node
            // reports a parent.
            if (_currentElement.Equals(_rootElement))
            {
                return false;
            }

            if (_parents.TryPop(out AccessibleNode? parent))
            {
                _currentElement = parent;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Only a navigator of this type over an equal root can be copied. The current node,
        /// attribute index and ancestor stack are all taken over.
        /// </summary>
        public override bool MoveTo(XPathNavigator other)
        {
            if (!(other is AccessibleNodeXPathNavigator otherNavigator))
            {
                return false;
            }

            if (!_rootElement.Equals(otherNavigator._rootElement))
            {
                return false;
            }

            _currentElement = otherNavigator._currentElement;
            _attributeIndex = otherNavigator._attributeIndex;

            _parents.Clear();
            // Enumerating a Stack yields the top first. Reversing gives bottom-first order, so
            // pushing in that order rebuilds the same stack instead of an inverted one.
            foreach (AccessibleNode parentElement in otherNavigator._parents.Reverse())
            {
                _parents.Push(parentElement);
            }

            return true;
        }

        /// <summary>
        /// Nodes carry no XML ids, so id() lookups always fail.
        /// </summary>
        public override bool MoveToId(string id)
        {
            return false;
        }

        /// <summary>
        /// Positions match when both the node and the attribute index are equal; the ancestor
        /// stacks are not compared.
        /// </summary>
        public override bool IsSamePosition(XPathNavigator other)
        {
            if (!(other is AccessibleNodeXPathNavigator otherNavigator))
            {
                return false;
            }

            if (!_rootElement.Equals(otherNavigator._rootElement))
            {
                return false;
            }

            return _currentElement.Equals(otherNavigator._currentElement) && _attributeIndex == otherNavigator._attributeIndex;
        }

        #endregion
        #region Private methods

        private string GetAttributeValue(int attributeIndex)
        {
            // Null for JVM and window nodes. Name and role on those nodes then yield null.
            var information = (_currentElement as AccessibleContextNode)?.GetInfo();

            // Indexes outside ElementAttributes (0 to 2) throw before any lookup.
            if (!Enum.IsDefined(typeof(ElementAttributes), attributeIndex)) { throw new ArgumentOutOfRangeException("attributeIndex"); }
            switch (attributeIndex)
            {
                // id is defined only for JVM nodes (their JVM id) and window nodes (their window
                // handle as a number); other nodes give null.
                case (int)ElementAttributes.id:
                    return _currentElement switch
                    {
                        AccessibleJvm jvm => jvm.JvmId.ToString(),
                        AccessibleWindow window => window.Hwnd.ToString(),
                        _ => null
                    };
                case (int)ElementAttributes.name:
                    return information?.name;
                case (int)ElementAttributes.role:
                    return information?.role;
                default:
                    throw new ArgumentOutOfRangeException("attributeIndex");
            }
        }

        /// <summary>
        /// Casts the index back to the enum and takes its member name, so 0 gives "name". An
        /// undefined index makes Enum.GetName return null, and that throws.
        /// </summary>
        private string GetAttributeName(int attributeIndex)
        {
            ElementAttributes? attributeName = (ElementAttributes)attributeIndex;
            return Enum.GetName(typeof(ElementAttributes), attributeName) ?? throw new ArgumentOutOfRangeException("attributeIndex");
        }

        /// <summary>
        /// Names that do not parse map to NoAttributeValue (-1), which callers treat as "no such
        /// attribute".
        /// </summary>
        private int GetAttributeIndexFromName(string attributeName)
        {
            if (Enum.TryParse(attributeName, out ElementAttributes attributeType))
            {
                return (int)attributeType;
            }
            return NoAttributeValue;
        }

        /// <summary>
        /// Looks for the node among the parent's current children with Array.IndexOf, which
        /// compares by Equals. If it is not found, a context node falls back to the index it
        /// reports in its parent. With no parent on the stack, or if both lookups miss, the result
        /// is -1.
        /// </summary>
        private int GetCurrentElementIndex()
        {
            int currentElementIndex = NoAttributeValue;
            if (_parents.TryPeek(out AccessibleNode? peekParent))
            {
                currentElementIndex = Array.IndexOf(peekParent.GetChildren().ToArray(), _currentElement);

                if (currentElementIndex == NoAttributeValue)
                {
                    if (_currentElement is AccessibleContextNode contextNode)
                    {
                        currentElementIndex = contextNode.GetIndexInParent();
                    }
                }
            }

            return currentElementIndex;
        }

        #endregion
        #region Fields

        /// <summary>
        /// Serves both as "not on an attribute" and as "sibling index not found", matching what
        /// Array.IndexOf returns on a miss.
        /// </summary>
        private const int NoAttributeValue = -1;
        private readonly AccessibleNode _rootElement;
        /// <summary>
        /// Holds the ancestors of the current node, nearest on top; it is empty at the root.
        /// </summary>
        private readonly Stack<AccessibleNode> _parents;
        private AccessibleNode _currentElement;

        #endregion

        /// <summary>
        /// Declaration order fixes the attribute indexes (name 0, role 1, id 2) and the order in
        /// which MoveToNextAttribute visits them.
        /// </summary>
        private enum ElementAttributes
        {
            name,
            role,
            id,
        }
    }
}
