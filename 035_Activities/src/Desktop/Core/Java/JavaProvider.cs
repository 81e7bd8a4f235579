/*
 * Finds Java UI elements through the Java Access Bridge: by screen point, by XPath across every
 * running JVM, or as the top-level windows of each JVM. It also builds XPath strings that lead
 * back to an element. A single static AccessBridge is initialized once on a thread that owns a WPF
 * Dispatcher, and each lookup runs on the thread pool through it. GetXPathToElement walks the node
 * path from the root to the element and joins one step per node from GetXPathPart. Each step
 * carries name, role or id predicates and a sibling index when needed, with every value quoted by
 * ToXPathLiteral.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Xml.XPath;
using Activities.Desktop.Core.Java.Enums;
using Activities.Java.Core;
using VALVINOR.XPath.Recognize;
using VisualProvider.WindowsDesktop;
using WindowsAccessBridgeInterop;
using WindowsAccessBridgeInterop.Win32;
using Point = System.Drawing.Point;

namespace Activities.Desktop.Core.Java
{
    public class JavaProvider : Win32VisualProviderBase<JavaElement>
    {
        /// <summary>
        /// The initializer runs for each new provider, but ??= on the static field means all
        /// providers share the first JavaDesktopXPathProcessor created.
        /// </summary>
        protected override IXPathProcessorFactory XPathProcessorFactory { get; } = _xPathProcessorFactory ??= new JavaDesktopXPathProcessor();
        
        private static IXPathProcessorFactory _xPathProcessorFactory;

        /// <summary>
        /// Longest predicate value written as an exact match; longer values are cut to this many
        /// characters and matched with starts-with.
        /// </summary>
        private const int _valueMaxLength = 150;

        /// <summary>
        /// One bridge for the whole process, created and initialized in the static constructor
        /// before any provider method can use it.
        /// </summary>
        private static readonly AccessBridge _accessBridge;

        static JavaProvider()
        {
            _accessBridge = new AccessBridge();
            
            // To use Java Access Bridge functions we need a Dispatcher.
            // We could check if there is one already by retrieving the Dispatcher from Application.Current.
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher is null)
            {
                // Create a separate thread with its own Dispatcher to have an Access Bridge initialized in case
                // we are not calling functions from a thread with an existing Dispatcher. 
                using var readyEvent = new ManualResetEventSlim(false);
                // The new thread publishes its own Dispatcher and then blocks in Dispatcher.Run to
                // keep it pumping; as a background STA thread it does not keep the process alive.
                var dispatcherThread = new Thread(() =>
                {
                    dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;
                    readyEvent.Set();
                    System.Windows.Threading.Dispatcher.Run();
                })
                {
                    IsBackground = true, Name = "Java Access Bridge Thread"
                };

                dispatcherThread.SetApartmentState(ApartmentState.STA);
                dispatcherThread.Start();

                // Without this wait, Invoke below could run before the new thread has assigned
                // dispatcher.
                readyEvent.Wait();
            }

            // Initialize runs on the Dispatcher's thread, whether that is the application's or the
            // one started above.
            dispatcher.Invoke(_accessBridge.Initialize);
        }

        /// <summary>
        /// Quotes a value as an XPath 1.0 string literal. With no apostrophe it uses single quotes,
        /// and with apostrophes but no double quotes it uses double quotes. With both, it splits at
        /// each apostrophe: a'b"c becomes concat('a', "'", 'b"c').
        /// </summary>
        private static string ToXPathLiteral(string value)
        {
            if (!value.Contains('\''))
            {
                return $"'{value}'";
            }

            if (!value.Contains('"'))
            {
                return $"\"{value}\"";
            }

            return "concat('" + value.Replace("'", "', \"'\", '") + "')";
        }

        /// <summary>
        /// Builds one location step for a node: the node kind name (Jvm, Window or Element), a
        /// bracketed predicate list, and a 1-based position when more than one sibling could match
        /// the same step. Any other node class throws InvalidDataException.
        /// </summary>
        private static string GetXPathPart(AccessibleNode node)
        {
            // Siblings of the node in the parent's order; a node without a parent has none, so it
            // gets no index.
            IEnumerable<AccessibleNode> GetParentChildren()
            {
                return node.GetParent()?.GetChildren() ?? Array.Empty<AccessibleNode>();
            }

            string xPathPart = null;

            var nodeType = (node switch
            {
                AccessibleJvm => NodeType.Jvm,
                AccessibleWindow => NodeType.Window,
                AccessibleContextNode => NodeType.Element,
                _ => throw new InvalidDataException($"Unknown node type: {node.GetType()}")
            });

            xPathPart = $"{nodeType}";
            
            var elementPredicates = new Dictionary<string, string>();

            // A JVM contributes its title as name and an element its accessible name; a window
            // contributes neither name nor role.
            string predicateValue = node is AccessibleJvm accessibleJvm ? accessibleJvm.GetTitle() : (node as AccessibleContextNode)?.GetInfo().name;

            if (!string.IsNullOrEmpty(predicateValue))
            {
                elementPredicates["name"] = predicateValue;
            }

            predicateValue = (node as AccessibleContextNode)?.GetRole();

            if (!string.IsNullOrEmpty(predicateValue))
            {
                elementPredicates["role"] = predicateValue;
            }
            
            // Only JVMs and windows carry an id, taken from the JVM id or the window handle.
            var id = (node as AccessibleJvm)?.JvmId ?? ((node as AccessibleWindow)?.Hwnd);
            
            predicateValue = id?.ToString();

            if (!string.IsNullOrEmpty(predicateValue))
            {
                elementPredicates["id"] = predicateValue;
            }

            IEnumerable<AccessibleNode> nodesWithSimilarPredicates = null;
            if (elementPredicates.Count > 0)
            {
                var attributes = 0;
                var predicates = "[";
                foreach (var pair in elementPredicates)
                {
                    // Values are written as XPath string literals, so quotes inside them are kept.
                    var length = pair.Value.Length;
                    // Predicates are joined with and. A 200-character name, for example, becomes
                    // starts-with(@name, ...) over its first 150 characters instead of an equality
                    // test.
                    predicates += (attributes > 0 ? " and " : "") +
                                  (
                                      length > _valueMaxLength
                                          ? $"starts-with(@{pair.Key}, {ToXPathLiteral(pair.Value.Substring(0, _valueMaxLength))})"
                                          : $"@{pair.Key}={ToXPathLiteral(pair.Value)}"
                                  );
                    attributes++;
                }

                xPathPart += predicates + "]";

                // For elements, the candidates for the index are the siblings whose role and name
                // match the values just written, so the position counts only look-alike siblings.
                if (nodeType is NodeType.Element)
                {
                    if (elementPredicates.TryGetValue("role", out string theRole) && elementPredicates.TryGetValue("name", out string theName))
                    {
                        nodesWithSimilarPredicates = GetParentChildren().OfType<AccessibleContextNode>().Where(contextNode => contextNode.GetName() == theName && contextNode.GetRole() == theRole);
                    }
                    else if (elementPredicates.TryGetValue("role", out theRole))
                    {
                        nodesWithSimilarPredicates = GetParentChildren().OfType<AccessibleContextNode>().Where(contextNode => contextNode.GetRole() == theRole);
                    }
                    else if (elementPredicates.TryGetValue("name", out theName))
                    {
                        nodesWithSimilarPredicates = GetParentChildren().OfType<AccessibleContextNode>().Where(contextNode => contextNode.GetName() == theName);
                    }
                }
                else if (elementPredicates.ContainsKey("id"))
                {
                    // An id is taken to identify a JVM or window on its own, so the node is its
                    // only candidate and no index is written.
                    nodesWithSimilarPredicates = new[] { node };
                }
            }

            // With no predicates, or for a JVM or window without an id, the index counts all
            // siblings of the same node kind.
            nodesWithSimilarPredicates ??= (nodeType switch
            {
                NodeType.Jvm => GetParentChildren().Where(x => x is AccessibleJvm),
                NodeType.Window => GetParentChildren().Where(x => x is AccessibleWindow),
                NodeType.Element => GetParentChildren().Where(x => x is not AccessibleJvm && x is not AccessibleWindow),
                _ => throw new InvalidOperationException($"Invalid node type: {nodeType}")
            });

            // The index is the 1-based position of the node among the candidates, so the second of
            // three matching buttons gets [2]; a single candidate gets no index.
            if (nodesWithSimilarPredicates.Count() > 1)
            {
                var index = 1;
                foreach (var child in nodesWithSimilarPredicates)
                {
                    if (child.Equals(node))
                    {
                        break;
                    }

                    index += 1;
                }

                xPathPart += $"[{index}]";
            }
            
            return xPathPart;
        }
        
        /// <summary>
        /// Returns an absolute XPath of one step per node from the root down, leaving out JVM
        /// steps. When the path holds only the element itself, its step is prefixed with // so it
        /// can match anywhere.
        /// </summary>
        public static string GetXPathToElement(JavaElement element)
        {
            var targetElement = element.Node;
            var path = targetElement.BuildNodePath();
            
            try
            {
                return path.Count == 1
                    ? "//" + GetXPathPart(element.Node)
                    : "/" + string.Join('/',
                        path.Where(node => node is not AccessibleJvm).Select(GetXPathPart));
            }
            finally
            {
                // Every path node except the target is disposed; the target is still held by
                // element, so it is skipped.
                foreach (var node in path)
                {
                    if (ReferenceEquals(targetElement, node))
                    {
                        continue;
                    }
                    node.Dispose();
                }
            }
        }
        
        /// <summary>
        /// Maps a screen point to the native window under it and asks the bridge for the node path
        /// at that point. A null window or a null path yields null; otherwise the deepest node is
        /// wrapped.
        /// </summary>
        public override Task<JavaElement> GetElementByCoordinatesAsync(int x, int y, CancellationToken cancellationToken = default)
        {
            return Task.Run(() =>
            {
                var point = new Point(x, y);
                var windowHandle = NativeMethods.WindowFromPoint(point);
                var path = (_accessBridge.CreateAccessibleWindow(windowHandle))?.GetNodePathAt(point);
                if (path is not null)
                {
                    return new JavaElement(path.Leaf as AccessibleContextNode);
                }
                else
                {
                    return null;
                }
            }, cancellationToken);
        }

        /// <summary>
        /// Searches each JVM in enumeration order and returns the first match from the first JVM
        /// that has one, or null when none matches. The token goes only to Task.Run and is not
        /// checked between JVMs.
        /// </summary>
        public override Task<JavaElement> GetElementByXPathAsync(string xpath, CancellationToken cancellationToken = default)
        {
            return Task.Run(() =>
            {
                foreach (var jvm in _accessBridge.EnumJvms())
                {
                    var root = new AccessibleNodeXPathNavigator(jvm);

                    var nav = root.SelectSingleNode(xpath);
                    if (nav is not null)
                    {
                        return new JavaElement(nav.UnderlyingObject as AccessibleNode);
                    }
                }
                return null;
            }, cancellationToken);
        }

        /// <summary>
        /// Unlike the single lookup, collects every match from every JVM in JVM order; the list is
        /// empty when nothing matches.
        /// </summary>
        public override Task<IReadOnlyCollection<JavaElement>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default)
        {
            return Task.Run<IReadOnlyCollection<JavaElement>>(() =>
            {
                List<JavaElement> javaElements = new();
                foreach (var jvm in _accessBridge.EnumJvms())
                {
                    var root = new AccessibleNodeXPathNavigator(jvm);

                    var select = root.Select(xpath);
                    foreach (XPathNavigator nav in select)
                    {
                        javaElements.Add(new JavaElement((AccessibleNode)nav.UnderlyingObject));
                    }
                }
                return javaElements;
            }, cancellationToken);
        }

        /// <summary>
        /// Treats each window of each JVM as a tree root. Cancellation is checked before every JVM
        /// and every window, so a cancel ends the scan with OperationCanceledException rather than
        /// a partial list.
        /// </summary>
        public override Task<IReadOnlyList<JavaElement>> GetVisualTreeRootsAsync(CancellationToken cancellationToken = default)
        {
            return Task.Run<IReadOnlyList<JavaElement>>(() =>
            {
                List<JavaElement> items = new();
                foreach (var jvm in _accessBridge.EnumJvms())
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    
                    foreach (AccessibleWindow window in jvm.Windows)
                    {
                        cancellationToken.ThrowIfCancellationRequested();

                        items.Add(new JavaElement(window));
                    }
                }
                // Drops spare capacity before the list is wrapped in a read-only view.
                items.TrimExcess();

                return items.AsReadOnly();
            }, cancellationToken);
        }

        protected override JavaElement GetWindowFromHandle(nint hWnd)
        {
            return null;
        }
    }
}
