/*
 * Abstract base for a Windows desktop visual provider over element type T that lets the user pick
 * an on-screen element with the mouse and turns it into XPath data. Global hook handlers feed
 * cursor points into a shared container. A thread-pool loop resolves each point to an element, or
 * to a top-level window when AppendWindowToXPath is set, and raises ElementHighlighted. The mouse
 * wheel walks the hovered element's ancestors, a left click ends the selection and Escape or
 * cancellation yields null. The chosen element becomes UIElementData (an XPath plus a screenshot
 * with a margin), or a set of XPathSettings for the enclosing grid-like structure. Subclasses
 * supply the lookups by coordinates, XPath and window handle.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Activities.Desktop.Core.Helpers;
using VALVINOR.Enums;
using VALVINOR.XPath;
using VALVINOR.XPath.Recognize;
using Gma.System.MouseKeyHook;
using Images.Core;
using VisualProvider.VisualElement;
using VisualProvider.WindowsDesktop.ElementParser;
using Windows.Win32;
using Windows.Win32.Foundation;
using Windows.Win32.UI.WindowsAndMessaging;

namespace VisualProvider.WindowsDesktop;

public abstract class Win32VisualProviderBase<T> : IVisualProviderCoordinates, IVisualProvider, IVisualProviderXPath, IVisualProviderHighlightEvents where T : class, IVisualElementXPath
{
    /// <summary>
    /// Each PostProcessXPath call asks this factory for a new processor, so a subclass can override
    /// it to change how every produced XPath is post-processed.
    /// </summary>
    protected virtual IXPathProcessorFactory XPathProcessorFactory { get; } = new DefaultXPathProcessorFactory();
    /// <summary>
    /// Names of all StructElements members; FindContainerElement matches XPath node names against
    /// these exactly.
    /// </summary>
    private readonly string[] _collectionName = Enum.GetNames(typeof(StructElements));
    /// <summary>
    /// Each coordinate lookup gets this budget; a lookup cancelled by it yields default instead of
    /// an element.
    /// </summary>
    private static readonly TimeSpan GetElementByCoordinateTimeout = TimeSpan.FromMilliseconds(200);
    /// <summary>
    /// Pixels added on every side of the screenshot: bounds (100, 50, 200x30) become (90, 40,
    /// 220x50).
    /// </summary>
    private const int ExtraMargin = 10;

    /// <summary>
    /// While true, wheel events pass through to the system and only re-queue the cursor point, and
    /// left clicks do not end the selection.
    /// </summary>
    public bool IgnoreSelection { get; set; }
    public event EventHandler<IVisualElement> ElementHighlighted;
    public event EventHandler HighlightStopped;
    public Task<UIElementData> SelectElementAsync(CancellationToken cancellationToken = default) => SelectElementAsync(ElementSelectorOptions.None, cancellationToken);

    public async Task<UIElementData> SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default)
    {
        var selectedElement = await SelectElement(null, options, cancellationToken);
        return selectedElement == null ? null : GetVisualElementData(selectedElement);
    }

    /// <summary>
    /// Selects an element, then uses its XPath to find the innermost node named like a
    /// StructElements member. It maps that node back to the element or one of its parents and lets
    /// that member's parser expand the grid into XPath settings.
    /// </summary>
    public async Task<IEnumerable<XPathSettings>> SelectStructElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken = default)
    {
        var element = await SelectElement(null, options, cancellationToken);
        if (element is null) return null;
        var elementXPath = XPathSettings.TryParse(element.GetXPath(), out _);
        // For nodes [Window, Table, Row, Cell] with Table matching, index is 2, so the parent at
        // position 1 (the grandparent) is used; index 0 means the selected element itself.
        var index = FindContainerElement(elementXPath, out var elementName);
        // No node in the XPath names a structure element.
        if (index == -1) throw new InvalidOperationException();
        var gridElement = (index == 0 ? element : element.EnumerateParents().ElementAt(index - 1)) as IVisualElementGridPatternProperty;
        // The container exists in the XPath but does not expose the grid pattern.
        if (gridElement is null) throw new InvalidOperationException();
        // The result is not checked, because elementName came from Enum.GetNames and so always
        // parses.
        Enum.TryParse(elementName, out StructElements structElement);
        return structElement.GetClassForEnumValue().Parse(gridElement, PostProcessXPath);
    }

    /// <summary>
    /// Returns null when the XPath cannot be parsed; only UIElementData carries a screenshot to
    /// attach.
    /// </summary>
    public XPathSettings ConvertElementDataToXPath(VisualElementData data)
    {
        var xpathSettings = XPathSettings.TryParse(data.XPath, out _);
        if (xpathSettings is not null)
        {
            if (data is UIElementData uiElementData) xpathSettings.SetScreenShotBase64(uiElementData.ScreenShotBase64);
            PostProcessXPath(xpathSettings);
            return xpathSettings;
        }
        return null;
    }

    public UIElementData GetVisualElementData(IVisualElementXPath visualElement)
    {
        // Elements without bounds get no screenshot; the capture covers the bounds grown by
        // ExtraMargin on every side.
        var screenshotBase64 = visualElement is IVisualElementBounds visualElementBounds
                                   ? visualElementBounds.GetRectangle() is var bounds
                                         ? new Rectangle(bounds.X - ExtraMargin,
                                                         bounds.Y - ExtraMargin,
                                                         bounds.Width + 2 * ExtraMargin,
                                                         bounds.Height + 2 * ExtraMargin)
                                               .GetBitmapFromScreenRegion()
                                               .ConvertBitmapToBase64()
                                         : null
                                   : null;
        var xpath = visualElement.GetXPath();
        // An element with a blank XPath gives null even if a screenshot was taken.
        return xpath is not null && !string.IsNullOrWhiteSpace(xpath) ? new UIElementData(xpath, screenshotBase64) : null;
    }

    /// <summary>
    /// A child window under the point is replaced by its root ancestor, so window-only matching
    /// always resolves to a top-level window. A null handle gives default. The token only stops the
    /// work if it has not started yet.
    /// </summary>
    public Task<T> GetWindowByCoordinatesAsync(int x, int y, CancellationToken cancellationToken = default) => Task.Run(() => PInvoke.WindowFromPoint(new Point(x, y)) switch
    {
        var hWnd when hWnd.IsNull => default(T),
        var hWnd when (PInvoke.GetWindowLong(hWnd, WINDOW_LONG_PTR_INDEX.GWL_STYLE) & (int)WINDOW_STYLE.WS_CHILDWINDOW) == (int)WINDOW_STYLE.WS_CHILDWINDOW => GetWindowFromHandle((nint)PInvoke.GetAncestor(hWnd, GET_ANCESTOR_FLAGS.GA_ROOT)),
        var hWnd => GetWindowFromHandle((nint)hWnd)
    }, cancellationToken);

    /// <summary>
    /// Subclasses implement the actual element lookups and the conversion from a window handle.
    /// </summary>
    public abstract Task<T> GetElementByCoordinatesAsync(int x, int y, CancellationToken cancellationToken = default);
    public abstract Task<T> GetElementByXPathAsync(string xpath, CancellationToken cancellationToken = default);
    public abstract Task<IReadOnlyCollection<T>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default);
    public abstract Task<IReadOnlyList<T>> GetVisualTreeRootsAsync(CancellationToken cancellationToken = default);
    protected abstract T GetWindowFromHandle(nint hWnd);
    /// <summary>
    /// Explicit interface members adapt the T-typed methods to the interface signatures that return
    /// IVisualElement.
    /// </summary>
    async Task<IVisualElement> IVisualProviderCoordinates.GetElementByCoordinatesAsync(int x, int y, CancellationToken cancellationToken) => await GetElementByCoordinatesAsync(x, y, cancellationToken).ConfigureAwait(false);
    async Task<IVisualElement> IVisualProviderXPath.GetElementByXPathAsync(string xpath, CancellationToken cancellationToken) => await GetElementByXPathAsync(xpath, cancellationToken).ConfigureAwait(false);
    async Task<IReadOnlyCollection<IVisualElement>> IVisualProviderXPath.GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken) => await GetElementsByXPathAsync(xpath, cancellationToken).ConfigureAwait(false);
    async Task<VisualElementData> IVisualProvider.SelectElementAsync(ElementSelectorOptions options, CancellationToken cancellationToken) => await SelectElementAsync(options, cancellationToken);
    VisualElementData IVisualProvider.GetVisualElementData(IVisualElementXPath visualElement) => GetVisualElementData(visualElement);
    /// <summary>
    /// Override to ignore some cursor positions; a rejected point keeps the previous element, which
    /// is still highlighted again.
    /// </summary>
    protected virtual bool IsPointValid(int x, int y) => true;
    protected void PostProcessXPath(XPathSettings xpathSettings) => XPathProcessorFactory.CreateXPathProcessor().ProcessXPath(xpathSettings);
    protected virtual void OnElementHighlighted(T element) => ElementHighlighted?.Invoke(this, element);
    protected virtual void OnHighlightStopped() => HighlightStopped?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Runs either the window or the element lookup under a timeout-bound token and returns default
    /// if it is cancelled; whether the timeout interrupts a running lookup depends on how the
    /// callee honours the token.
    /// </summary>
    private async Task<T> GetElementOrWindowByCoordinatesAsync(bool windowOnly, int x, int y, TimeSpan timeout)
    {
        using (var source = new CancellationTokenSource(timeout))
        {
            Func<int, int, CancellationToken, Task<T>> getElement = windowOnly ? GetWindowByCoordinatesAsync : GetElementByCoordinatesAsync;
            try
            {
                return await getElement(x, y, source.Token).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                return default;
            }
        }
    }

    /// <summary>
    /// lastHoveredElement is captured by the hook handlers, the loop and the ancestor factory, so
    /// all of them see and change the same variable.
    /// </summary>
    private async Task<T> SelectElement(T lastHoveredElement, ElementSelectorOptions options, CancellationToken cancellationToken = default)
    {
        var isTracking = true;
        var escapePressed = false;
        TimeSpan getElementByCoordinateTimeout = GetElementByCoordinateTimeout;
        // The factory reads lastHoveredElement whenever it runs and builds a list of the element
        // followed by its parents of type T. The list is empty on cancellation or when nothing is
        // hovered.
        var lastHoveredElementAncestors = new AncestorsForTracker<T>(() =>
                                                                                 cancellationToken.IsCancellationRequested || lastHoveredElement is null
                                                                                     ? new List<T>()
                                                                                     : lastHoveredElement.EnumerateParents().OfType<T>().Prepend(lastHoveredElement).ToList());
        // The hooks are disposed in finally, which detaches every handler registered below
        // whatever way the selection ends.
        IKeyboardMouseEvents hookEvents = Hook.GlobalEvents();

        try
        {
            using var container = new ConcurrentItemContainer<Point?>();

            isTracking = true;
            // Escape stops the loop, marks the result as cancelled and drops the hovered element.
            hookEvents.KeyDown += (_,
                                   evt) =>
                                  {
                                      // stop if Escape is hit!
                                      if (evt.KeyCode == Keys.Escape)
                                      {
                                          isTracking = false;
                                          escapePressed = true;
                                          lastHoveredElement = null;
                                      }
                                  };

            // When IgnoreSelection is set, the event is not handled, so the target window scrolls.
            // The cursor point is re-queued so the loop resolves whatever now lies under it.
            // Otherwise the wheel delta moves the selection along the ancestor list.
            hookEvents.MouseWheelExt += (_,
                                         evt) =>
                                        {
                                            // avoid further default processing by the system
                                            evt.Handled = !IgnoreSelection;

                                            //don't change selected element when IgnoreSelection is true
                                            if (IgnoreSelection)
                                            {
                                                container.SetData(evt.Location);
                                                return;
                                            }
                                            lastHoveredElementAncestors.Move(evt.Delta);

                                            if (lastHoveredElementAncestors.SelectedElement is not null)
                                                OnElementHighlighted(lastHoveredElementAncestors.SelectedElement);
                                        };

            // A left click ends tracking and is swallowed so the target application never receives
            // it; other buttons are ignored.
            hookEvents.MouseDownExt += (_,
                                        evt) =>
                                       {
                                           if (!IgnoreSelection)
                                           {
                                               if (evt.Button == MouseButtons.Left)
                                               {
                                                   evt.Handled = true;
                                                   isTracking = false;
                                               }
                                           }
                                       };

            hookEvents.MouseMove += (_,
                                     evt) =>
                                    {
                                        container.SetData(evt.Location);
                                    };

            // Last point that passed IsPointValid; used for a final lookup after the loop.
            Point? lastValidPoint = null;

            // With AppendWindowToXPath, every lookup returns the top-level window instead of the
            // deepest element.
            var matchWindowOnly = options.HasFlag(ElementSelectorOptions.AppendWindowToXPath);
            // The loop polls every 100 ms, so the isTracking flag and cancellation are noticed
            // even when the mouse is still.
            await Task.Run(async () =>
            {
                while (isTracking && !cancellationToken.IsCancellationRequested)
                {
                    // wait for point coordinates on stored or new mouse moves
                    if (!container.WaitForData(100)) continue;

                    var point = container.TakeData();

                    if (point is not null && IsPointValid(point.Value.X, point.Value.Y))
                    {
                        var elementUnderCursor = await GetElementOrWindowByCoordinatesAsync(matchWindowOnly, point.Value.X, point.Value.Y, getElementByCoordinateTimeout).ConfigureAwait(false);

                        // A lookup that timed out sets this to default, so nothing is highlighted
                        // for that point.
                        lastHoveredElement = elementUnderCursor;
                        lastValidPoint = point;
                    }
                    // Reset only runs after a new point is taken, so a wheel-chosen ancestor
                    // survives until the mouse moves again.
                    lastHoveredElementAncestors.Reset();
                    if (lastHoveredElement != null)
                        OnElementHighlighted(lastHoveredElement);
                }
            });
            // Raised however the loop ended, including Escape and cancellation.
            OnHighlightStopped();

            // Cancellation or Escape returns null even if an element was already hovered, so
            // neither a wheel-chosen ancestor nor the last valid point produces a result below.
            if (cancellationToken.IsCancellationRequested || escapePressed) return null;
            // A wheel-chosen ancestor wins; otherwise the last valid point is looked up again for
            // a fresh element; with neither, the result is null.
            if (lastHoveredElementAncestors.SelectedElement != null)
            {
                lastHoveredElement = lastHoveredElementAncestors.SelectedElement;
            }
            else if (lastValidPoint.HasValue)
            {
                var elementUnderCursor = await GetElementOrWindowByCoordinatesAsync(matchWindowOnly, lastValidPoint.Value.X,
                                                                                    lastValidPoint.Value.Y, getElementByCoordinateTimeout)
                                                   .ConfigureAwait(false);
                lastHoveredElement = elementUnderCursor;
            }
            return lastHoveredElement;
        }
        finally { hookEvents?.Dispose(); }
    }

    /// <summary>
    /// Scans nodes from last to first and returns how many nodes follow the innermost match, so a
    /// match on the last node gives 0. It gives -1 and an empty name when no node matches.
    /// </summary>
    private int FindContainerElement(XPathSettings xPathSettings, out string containerName)
    {
        containerName = string.Empty;
        for (int i = 1; i <= xPathSettings.Nodes.Count; i++)
        {
            var node = xPathSettings.Nodes[^i];
            if (_collectionName.Contains(node.Name))
            {
                containerName = node.Name;
                return i - 1;
            }
        }

        return -1;
    }
}
