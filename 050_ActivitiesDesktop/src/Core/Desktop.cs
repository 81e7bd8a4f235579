using System.Drawing;
using System.Runtime.InteropServices;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Logic;
using VALVINOR.Recorder;
using VALVINOR.Remote;
using Web.Core.CitrixRuntimer;

namespace Activities.Desktop
{
    public static class Constants
    {
        public static class Tags
        {
            public const string Windows = "Windows";
            public const string Input = "Input";
            public const string Keyboard = "Keyboard";
        }
    }

    /// <summary>
    /// The picker mode Studio starts for this property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class PickerModeAttribute : Attribute
    {
        public RecorderOrPickerMode Value { get; }

        /// <summary>
        /// Only top-level windows can be picked.
        /// </summary>
        public bool RootElementOnly { get; set; }

        public PickerModeAttribute(RecorderOrPickerMode value) => Value = value;
    }
}

namespace Activities.Desktop.Core
{
    using Activities.Desktop.Enums;

    /// <summary>
    /// Desktop activities that can run inside a Citrix session; they share the web activities' runtimer.
    /// </summary>
    public interface ICitrixRuntimerActivity : ICitrixWebActivity
    {
    }

    public static class CitrixRuntimerActivityExtensions
    {
        public static IRemoteRuntimer GetCitrixRuntimer<T>(this T activity) where T : Activity, ICitrixRuntimerActivity
            => CitrixWebActivityExtensions.GetCitrixRuntimer(activity);
    }

    /// <summary>
    /// Draws a frame round a screen rectangle for a while (the host registers one in Splat).
    /// </summary>
    public interface IHighliter
    {
        void Show(Rectangle rectangle, string text, int milliseconds);
    }

    /// <summary>
    /// The picker for XPath properties: UIA3 or MSAA after the step's VisualDesktopProvider.
    /// </summary>
    public sealed class WindowsVisualProviderConverter : IPropertyValueConverter
    {
        public object Convert(IEnumerable<StepPropertyValue> propertyValues)
            => propertyValues.FirstOrDefault(value => value.PropertyName == nameof(VisualDesktopProvider))?.Value is VisualDesktopProvider.MSAA
                ? typeof(WindowsDesktopProviderMSAA)
                : typeof(WindowsDesktopProvider);
    }

    /// <summary>
    /// Same choice as <see cref="WindowsVisualProviderConverter"/>, for properties that name the provider alone.
    /// </summary>
    public sealed class WindowsVisualDesktopProviderConverter : IPropertyValueConverter
    {
        public object Convert(IEnumerable<StepPropertyValue> propertyValues) => new WindowsVisualProviderConverter().Convert(propertyValues);
    }

    /// <summary>
    /// Inside Citrix only the picker works; here the recorder can be used too.
    /// </summary>
    public sealed class WindowsPickerModeConverter : IPropertyValueConverter
    {
        public object Convert(IEnumerable<StepPropertyValue> propertyValues)
            => propertyValues.FirstOrDefault(value => value.PropertyName == nameof(RuntimerKind))?.Value is RuntimerKind.Citrix
                ? RecorderOrPickerMode.PickerOnly
                : RecorderOrPickerMode.Picker;
    }

    internal static class Win32
    {
        public const int SW_SHOW = 5;

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool MoveWindow(IntPtr hWnd, int x, int y, int width, int height, bool repaint);

        [DllImport("user32.dll")]
        public static extern uint GetDpiForWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern uint GetDpiForSystem();
    }

    public static class Dpi
    {
        public const double Default = 96;

        public static double Current => OperatingSystem.IsWindows() ? Win32.GetDpiForSystem() : Default;

        public static double GetDpiforWindow(IntPtr hWnd) => OperatingSystem.IsWindows() ? Win32.GetDpiForWindow(hWnd) : Default;
    }

    public static class RectangleExtensions
    {
        /// <summary>
        /// Every side times <paramref name="k"/>, rounded.
        /// </summary>
        public static Rectangle Scale(this Rectangle rectangle, double k)
            => new((int)Math.Round(rectangle.X * k), (int)Math.Round(rectangle.Y * k), (int)Math.Round(rectangle.Width * k), (int)Math.Round(rectangle.Height * k));
    }
}
