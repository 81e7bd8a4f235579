/*
 * Locates SAP GUI elements for desktop automation by talking to the running SAP GUI scripting
 * engine through its registered COM object. Every lookup goes through GetSapGuiROT to get that
 * object and GetAllSession to flatten all connections into one sequence of sessions. XPath lookups
 * read the Id attribute, use the number after "ses[" as the position in that flattened sequence,
 * and wrap the found component in a type-specific element. Coordinate lookups pick the session
 * whose active window contains the point, then walk its component tree depth-first, falling back
 * to the engine's own position search when cancelled.
 */
using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using VALVINOR.XPath;
using VisualProvider;
using VisualProvider.WindowsDesktop;
using FlaUI.Core.AutomationElements;
using FlaUI.UIA3;
using Activities.Desktop.Core.Sap.Extensions;
using Microsoft.VisualBasic;
using System.Drawing;
using System.Diagnostics;
using sapfewse;
using Activities.SAP.Core;

namespace Activities.Desktop.Core.Sap;

public class SapGuiProvider : Win32VisualProviderBase<SapGuiElement>
{
    /// <summary>
    /// Lookbehind captures only the digits after "ses[", so an Id containing "ses[1]/wnd[0]" yields
    /// "1".
    /// </summary>
    private static readonly Regex SessionIndex = new(@"(?<=ses\[)\d+");
    public const string SapGuiProcessName = "saplogon";

    public SapGuiProvider() : this(null)
    {
    }

    public SapGuiProvider(int activeGuiWindowTimeoutSeconds) : this(TimeSpan.FromSeconds(activeGuiWindowTimeoutSeconds))
    {
    }

    /// <summary>
    /// A null timeout makes GuiWindowById try once and let any error escape; a value turns on
    /// retrying until it elapses.
    /// </summary>
    public SapGuiProvider(TimeSpan? activeGuiWindowTimeout)
    {
        ActiveGuiWindowTimeout = activeGuiWindowTimeout;
    }

    public TimeSpan? ActiveGuiWindowTimeout { get; }

    public static int? SapGuiProcessId
    {
        get
        {
            // Returns the id of the first matching process, or null if none runs. Every Process
            // instance returned is disposed, not just the one read.
            var processes = Process.GetProcessesByName(SapGuiProcessName);
            var processId = processes.Length == 0 ? (int?)null : processes[0].Id;
            foreach (var instance in processes)
                instance.Dispose();
            return processId;
        }
    }

    /// <summary>
    /// Queries the scripting engine again on each enumeration, so each use sees the sessions open
    /// at that moment.
    /// </summary>
    private IEnumerable<GuiSession> GuiSessions => GetAllSession(GetSapGuiROT());

    /// <summary>
    /// The id is a position in the flattened list of sessions across all connections, not an index
    /// within one connection.
    /// </summary>
    public GuiFrameWindow GuiWindowById(int id)
    {
        var sapGuiRot = GetSapGuiROT();

        if (ActiveGuiWindowTimeout.HasValue)
        {
            var timeout = ActiveGuiWindowTimeout.Value;
            var start = DateTime.UtcNow;
            Exception lastException;
            // The body always runs at least once, so lastException is set before the throw even
            // when the timeout is zero.
            do
            {
                try
                {
                    return GetAllSession(sapGuiRot).ElementAt(id).ActiveWindow;
                }
                catch (Exception e)
                {
                    lastException = e;
                }
            } while (DateTime.UtcNow - start < timeout);

            // Rethrows the last failure once the timeout has passed without a session at that
            // position having an active window.
            throw lastException;
        }

        return GetAllSession(sapGuiRot).ElementAt(id).ActiveWindow;
    }

    public override Task<SapGuiElement> GetElementByCoordinatesAsync(int x, int y,
        CancellationToken cancellationToken = default)
    {
        // Uses the session whose active window holds the point, or the first session, and searches
        // only within its active window.
        if (ActiveGuiSessionByCoordinate(x, y).ActiveWindow is not GuiVComponent activeWindow)
        {
            return Task.FromResult<SapGuiElement>(null);
        }

        return FindElementByCoordinatesAsync(x, y, activeWindow, cancellationToken);
    }

    public override Task<SapGuiElement> GetElementByXPathAsync(string xpath,
        CancellationToken cancellationToken = default)
    {
        // The parsed XPath's first node carries the attributes used below. A missing or blank Id
        // yields a null element rather than an error.
        var xs = XPathSettings.TryParse(xpath, out _);

        var rootnode = xs.Nodes.FirstOrDefault();
        var idAttribute = rootnode?.Attributes.FirstOrDefault(x => x.Name.Equals("Id"));
        if (string.IsNullOrWhiteSpace(idAttribute?.Value))
        {
            return Task.FromResult<SapGuiElement>(null);
        }

        var session = SessionIndex.Match(idAttribute.Value).Value;
        var guiWindow = GuiWindowById(Convert.ToInt32(session));
        // Quotes around the Id value are trimmed before the engine searches the window for the
        // component.
        var element = guiWindow?.FindById(idAttribute.Value.Trim('\''));


        SapGuiElement retElement = null;
        switch (element)
        {
            case GuiGridView gridView:
                {
                    var gridElement = new SapGuiGridElement(gridView);

                    // Only enabled attributes count. With one, the whole grid is returned. With
                    // exactly three, one visible cell is matched by RowIndex and ColumnKey. Any
                    // other count leaves the result null.
                    var attributes = rootnode?.Attributes.Where(a => a.IsEnabled).ToArray();
                    if (attributes?.Length == 1)
                    {
                        retElement = gridElement;
                        break;
                    }

                    if (attributes?.Length == 3)
                    {
                        var rowIndexValue = attributes
                            .FirstOrDefault(x => x.Name == "RowIndex")
                            ?.Value.Trim('\'');
                        var columnKeyValue = attributes?.FirstOrDefault(x => x.Name == "ColumnKey")
                            ?.Value
                            .Trim('\'');

                        if (rowIndexValue == null || columnKeyValue == null)
                        {
                            break;
                        }


                        // Only visible cells are searched, so a row scrolled out of view gives
                        // null.
                        retElement = gridElement.VisibleCells.FirstOrDefault(cell =>
                            cell.RowIndex.ToString() == rowIndexValue &&
                            cell.ColumnKey == columnKeyValue);
                    }

                    break;
                }
            case GuiTree treeView:
                {
                    var keyAttribute = rootnode?.Attributes.FirstOrDefault(x => x.Name.Equals("Key"));
                    var columnAttribute = rootnode?.Attributes.FirstOrDefault(x => x.Name.Equals("ColumnName"));

                    // With no Key the whole tree is returned. Key alone returns that node if the
                    // tree has it. Key plus ColumnName returns a cell only when both exist.
                    // Otherwise the result is null.
                    if (keyAttribute == null)
                    {
                        retElement = new SapGuiTreeElement(treeView);
                        break;
                    }

                    if (columnAttribute == null)
                    {
                        var key = keyAttribute.Value?.Trim('\'');
                        if (key != null && treeView.HasNodeKey(key))
                        {
                            retElement = new SapGuiTreeNodeElement(treeView, key);
                            break;
                        }
                    }

                    var nodeKey = keyAttribute.Value?.Trim('\'');
                    if (nodeKey == null || !treeView.HasNodeKey(nodeKey))
                    {
                        break;
                    }

                    var columnName = columnAttribute?.Value?.Trim('\'');
                    if (columnName == null || !treeView.HasNodeColumnName(columnName))
                    {
                        break;
                    }

                    retElement = new SapGuiTreeCellElement(treeView, nodeKey, columnName);
                    break;
                }
            case GuiToolbar toolbar:
                retElement = new Activities.SAP.Core.Toolbar.SapGuiToolbarElement(toolbar);
                break;
            case GuiStatusbar statusbar:
                retElement = new SapGuiStatusBarElement(statusbar);
                break;
            case GuiTableControl tableControl:
                retElement = new SapGuiTableControlElement(tableControl, guiWindow);
                break;
            case GuiToolbarControl guiToolbar:
                retElement = new Activities.SAP.Core.Toolbar.SapGuiToolbarControlElement(guiToolbar);
                break;
            case GuiSimpleContainer simpleContainer:
                retElement = new SapGuiSimpleContainerElement(simpleContainer);
                break;
            case GuiMenubar guiMenu:
                retElement = new Activities.SAP.Core.Toolbar.Menubar.SapGuiMenubarElement(guiMenu);
                break;
            // Any other component type goes through the generic parser, which may leave the result
            // null.
            default:
                SapGuiElement.TryParse(element, out retElement);
                break;
        }

        return Task.FromResult(retElement);
    }

    public override async Task<IReadOnlyCollection<SapGuiElement>> GetElementsByXPathAsync(string xpath,
        CancellationToken cancellationToken = default)
    {
        var element = await GetElementByXPathAsync(xpath, cancellationToken);
        // An XPath here resolves to at most one element, so the collection holds zero or one item.
        return element is null ? Array.Empty<SapGuiElement>() : new[] { element };
    }

    public override Task<IReadOnlyList<SapGuiElement>> GetVisualTreeRootsAsync(
        CancellationToken cancellationToken = default)
    {
        var result = new List<SapGuiElement>();
        // One root per session: its active window, skipped when it cannot be wrapped as an
        // element.
        foreach (var guiSession in GetAllSession(GetSapGuiROT()))
        {
            if (!SapGuiElement.TryParse(guiSession.ActiveWindow, out var window))
            {
                continue;
            }

            result.Add(window);
        }

        return Task.FromResult<IReadOnlyList<SapGuiElement>>(result);
    }

    public void StartTransaction(string transaction)
    {
        var sapGuiRot = GetSapGuiROT() ?? throw new InvalidOperationException(Activities.SAP.Properties.Resources.Exception_SapGuiApplicationIsNotRunning);
        // Runs the transaction in the first session of the flattened sequence.
        GetAllSession(sapGuiRot).First().StartTransaction(transaction);
    }

    protected override bool IsPointValid(int x, int y)
    {
        AutomationElement element = null;
        int processId = default;
        try
        {
            // Asks UI Automation which element lies under the point. Any failure there counts as
            // an invalid point.
            using (var automation = new UIA3Automation())
            {
                element = automation.FromPoint(new Point(x, y));
            }
        }
        catch
        {
            element = null;
        }

        var getProcessIdResult = element?.Properties.ProcessId.TryGetValue(out processId);
        if (getProcessIdResult is true)
        {
            using var process = Process.GetProcessById(processId);
            // The point is valid only when the element under it belongs to a process named
            // saplogon.
            return process.ProcessName == SapGuiProcessName;
        }

        return false;
    }

    protected override SapGuiElement GetWindowFromHandle(IntPtr hWnd)
    {
        return null;
    }


    private async Task<SapGuiElement> FindElementByCoordinatesAsync(
        int x, 
        int y,
        GuiVComponent rootElement,
        CancellationToken cancellationtoken)
    {
        // For a tab strip, a point on a tab's header returns that tab directly, before the strip's
        // own bounds are tested.
        if (rootElement is GuiTabStrip guiTabStrip)
        {
            foreach (var tab in guiTabStrip.Children.Cast<GuiVComponent>())
            {
                // Each cancellation check abandons the tree walk and asks the engine for the
                // component at the point instead.
                if (cancellationtoken.IsCancellationRequested)
                {
                    return GetElementByCoordinateInSession(x, y);
                }

                var tabRectangle = new Rectangle(tab.ScreenLeft, tab.ScreenTop, tab.Width, tab.Height);
                if (tabRectangle.Contains(x, y))
                {
                    return new SapGuiVComponentElement(tab);
                }
            }
        }

        if (cancellationtoken.IsCancellationRequested)
        {
            return GetElementByCoordinateInSession(x, y);
        }

        if (rootElement is GuiTab activeTab)
        {
            // Only the selected tab is searched, and only through its first child. The search
            // restarts from that child.
            var parentTabStrip = (GuiTabStrip)activeTab.Parent;
            if (activeTab.Id == parentTabStrip.SelectedTab.Id)
            {
                var enumerator = activeTab.Children.GetEnumerator();
                enumerator.MoveNext();
                var mainElement = (GuiVComponent)enumerator.Current;

                return await FindElementByCoordinatesAsync(x, y, mainElement, cancellationtoken);
            }
        }

        if (cancellationtoken.IsCancellationRequested)
        {
            return GetElementByCoordinateInSession(x, y);
        }

        var rootcontrolRectangle =
            new Rectangle(rootElement.ScreenLeft, rootElement.ScreenTop, rootElement.Width, rootElement.Height);
        // Points outside the component end this branch with null so the caller tries the next
        // sibling. GuiBox frames are skipped even when they contain the point.
        if (!rootcontrolRectangle.Contains(x, y) || rootElement is GuiBox)
        {
            return null;
        }
        
        // Grids are not descended as containers. A visible cell under the point wins, otherwise
        // the grid itself.
        if (rootElement is GuiGridView gridView)
        {
            var gridElement = new SapGuiGridElement(gridView);
            foreach (var cell in gridElement.VisibleCells)
            {
                if (cancellationtoken.IsCancellationRequested)
                {
                    return GetElementByCoordinateInSession(x, y);
                }

                if (cell.GetRectangle().Contains(x, y))
                {
                    return cell;
                }
            }

            return gridElement;
        }

        if (rootElement is GuiVContainer guiVContainer)
        {
            // Children are searched in collection order, and the first non-null result is
            // returned, so the earliest matching child takes precedence.
            foreach (var child in guiVContainer.Children.Cast<GuiVComponent>())
            {
                if (cancellationtoken.IsCancellationRequested)
                {
                    return GetElementByCoordinateInSession(x, y);
                }

                var childResult = await FindElementByCoordinatesAsync(x, y, child, cancellationtoken);
                if (childResult != null)
                {
                    return childResult;
                }
            }
        }

        // Tree search has two levels: first the node whose rectangle holds the point, then a cell
        // of that node. It falls back to the node, or to the tree when no node matches.
        if (rootElement is GuiTree treeView)
        {
            var guiTree = new SapGuiTreeElement(treeView);
            SapGuiTreeNodeElement targetNode = null;
            var children = guiTree.GetChildElements().Cast<SapGuiTreeNodeElement>();
            foreach (var child in children)
            {
                if (child.GetRectangle().Contains(x, y))
                {
                    targetNode = child;
                    break;
                }
            }

            if (targetNode is null)
            {
                return guiTree;
            }

            var treeNodes = targetNode.GetChildElements().Cast<Activities.SAP.Core.SapGuiTreeCellElement>();
            foreach (var node in treeNodes)
            {
                if (node.GetRectangle().Contains(x, y))
                {
                    return node;
                }
            }

            return targetNode;
        }

        // Reached for components with no deeper match. The generic parser may return null here.
        SapGuiElement.TryParse(rootElement, out var retElement);
        return retElement;
    }

    private SapGuiElement GetElementByCoordinateInSession(int x, int y)
    {
        try
        {
            var session = ActiveGuiSessionByCoordinate(x, y);
            // The first item of the engine's result is read as the Id of the component at the
            // point, which is then looked up in the same session.
            var positionResult = session.FindByPosition(x, y) as GuiCollection;

            if (positionResult is not null &&
                positionResult.Item(0) is string content &&
                !string.IsNullOrEmpty(content))
            {
                SapGuiElement.TryParse(session.FindById(positionResult.Item(0).ToString()), out var retElement);
                return retElement;
            }

            return null;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Every session of every connection of the SAP GUI scripting engine behind <paramref name="sapGuiRot"/>.
    /// </summary>
    private static IEnumerable<GuiSession> GetAllSession(object sapGuiRot)
    {
        // Late binding calls GetScriptingEngine on the COM object to reach the GuiApplication.
        var application = (GuiApplication)sapGuiRot.GetType().InvokeMember("GetScriptingEngine", System.Reflection.BindingFlags.InvokeMethod, null, sapGuiRot, null);
        return application.Connections.Cast<GuiConnection>().SelectMany(connection => connection.Sessions.Cast<GuiSession>());
    }

    private static object GetSapGuiROT()
    {
        try
        {
            // Fetches the running object registered as "SAPGUI". Failure is reported as SAP GUI
            // not installed.
            return Interaction.GetObject("SAPGUI", null);
        }
        catch
        {
            throw new InvalidOperationException(Activities.SAP.Properties.Resources.Exception_SapGuiApplicationIsNotInstalled);
        }
    }

    private GuiSession ActiveGuiSessionByCoordinate(int x, int y)
    {
        foreach (var guiSession in GuiSessions)
        {
            var activeWindow = guiSession.ActiveWindow;
            var rectangle = new Rectangle(activeWindow.ScreenLeft, activeWindow.ScreenTop, activeWindow.Width,
                activeWindow.Height);

            if (rectangle.Contains(x, y))
            {
                return guiSession;
            }
        }

        // With no window holding the point, the first session is used. First throws when there are
        // no sessions at all.
        return GuiSessions.First();
    }
}
