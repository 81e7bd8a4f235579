using System.Drawing;
using FlaUI.Core.AutomationElements;
using FlaUI.UIA3;
using VisualProvider.WindowsDesktop;

namespace Activities.Desktop.Core
{
    /// <summary>
    /// Finds desktop elements through UI Automation (UIA3), by point, handle or XPath from the desktop.
    /// </summary>
    public class WindowsDesktopProvider : Win32VisualProviderBase<DesktopUIElementUIA3>
    {
        private static DesktopUIElementUIA3 Wrap(AutomationElement element) => element is null ? null : new DesktopUIElementUIA3(element);

        /// <summary>
        /// One automation object for all lookups, here and in DesktopElementNativeHandleIdentifier: the returned
        /// elements keep using it, so it is never disposed.
        /// </summary>
        internal static readonly Lazy<UIA3Automation> SharedAutomation = new(() => new UIA3Automation());

        private static T WithDesktop<T>(Func<UIA3Automation, T> function)
        {
            return function(SharedAutomation.Value);
        }

        public override Task<DesktopUIElementUIA3> GetElementByCoordinatesAsync(int x, int y, CancellationToken cancellationToken = default)
            => Task.Run(() => WithDesktop(automation => Wrap(automation.FromPoint(new Point(x, y)))), cancellationToken);

        public override Task<DesktopUIElementUIA3> GetElementByXPathAsync(string xpath, CancellationToken cancellationToken = default)
            => Task.Run(() => WithDesktop(automation => Wrap(automation.GetDesktop().FindFirstByXPath(xpath))), cancellationToken);

        public override Task<IReadOnlyCollection<DesktopUIElementUIA3>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default)
            => Task.Run(() => WithDesktop<IReadOnlyCollection<DesktopUIElementUIA3>>(automation => automation.GetDesktop().FindAllByXPath(xpath).Select(Wrap).ToList()), cancellationToken);

        public override Task<IReadOnlyList<DesktopUIElementUIA3>> GetVisualTreeRootsAsync(CancellationToken cancellationToken = default)
            => Task.Run(() => WithDesktop<IReadOnlyList<DesktopUIElementUIA3>>(automation => automation.GetDesktop().FindAllChildren().Select(Wrap).ToList()), cancellationToken);

        protected override DesktopUIElementUIA3 GetWindowFromHandle(nint hWnd) => WithDesktop(automation => Wrap(automation.FromHandle(hWnd)));
    }

    /// <summary>
    /// Finds desktop elements through MSAA: an XPath is matched against the paths of the desktop's elements.
    /// </summary>
    public class WindowsDesktopProviderMSAA : Win32VisualProviderBase<DesktopUIElementMSAA>
    {
        private static IEnumerable<MSAAElement> Descendants(MSAAElement element)
            => element.Children.SelectMany(child => Descendants(child).Prepend(child));

        private static IEnumerable<MSAAElement> Find(string xpath)
            => Descendants(new MSAAAutomation().GetDesktop()).Where(element => element.GetXPathToElement() == xpath);

        /// <summary>
        /// The top-level window (a child of <paramref name="desktop"/>) that <paramref name="xpath"/> is in, or null.
        /// </summary>
        public MSAAElement FindTargetWindow(MSAAElement desktop, string xpath)
            => desktop.Children.FirstOrDefault(window => xpath == window.GetXPathToElement() || xpath.StartsWith(window.GetXPathToElement() + "/", StringComparison.Ordinal));

        public override Task<DesktopUIElementMSAA> GetElementByCoordinatesAsync(int x, int y, CancellationToken cancellationToken = default)
            => Task.Run(() => new MSAAAutomation().FromPoint(new Point(x, y)) is { } element ? new DesktopUIElementMSAA(element) : null, cancellationToken);

        public override Task<DesktopUIElementMSAA> GetElementByXPathAsync(string xpath, CancellationToken cancellationToken = default)
            => Task.Run(() => Find(xpath).FirstOrDefault() is { } element ? new DesktopUIElementMSAA(element) : null, cancellationToken);

        public override Task<IReadOnlyCollection<DesktopUIElementMSAA>> GetElementsByXPathAsync(string xpath, CancellationToken cancellationToken = default)
            => Task.Run<IReadOnlyCollection<DesktopUIElementMSAA>>(() => Find(xpath).Select(element => new DesktopUIElementMSAA(element)).ToList(), cancellationToken);

        public override Task<IReadOnlyList<DesktopUIElementMSAA>> GetVisualTreeRootsAsync(CancellationToken cancellationToken = default)
            => Task.Run<IReadOnlyList<DesktopUIElementMSAA>>(() => new MSAAAutomation().GetDesktop().Children.Select(element => new DesktopUIElementMSAA(element)).ToList(), cancellationToken);

        protected override DesktopUIElementMSAA GetWindowFromHandle(nint hWnd) => new(new MSAAAutomation().FromHandle(hWnd));
    }
}
