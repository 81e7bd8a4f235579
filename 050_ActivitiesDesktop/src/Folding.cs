/*
 * Changes a top-level window's show state: option 0 maximizes it, option 1 minimizes it and option
 * 2 restores it. Execute first resolves the Element XPath against the desktop, using either a
 * FlaUI UIA3 automation or an MSAA automation. In debug runs with highlighting enabled it draws a
 * highlight, then reads the target's native window handle. That handle is passed to
 * Win32.ShowWindow with the command matching the option. A missing target and a zero handle both
 * end in an InvalidOperationException.
 */
using System;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using VALVINOR.Engine;
using VALVINOR.Enums;
using Desktop.Core;
using Activities.Desktop.Core;
using FlaUI.UIA3;
using FlaUI.Core.AutomationElements;
using System.Drawing;

namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Desktop.Properties.Resources.Folding_ScreenName), typeof(Desktop.Properties.Resources))]
    [LocalizableDescription(nameof(Desktop.Properties.Resources.Folding_Description), typeof(Desktop.Properties.Resources))]
    [LocalizableOptionList(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.Folding_Option0), nameof(Desktop.Properties.Resources.Folding_Option1), nameof(Desktop.Properties.Resources.Folding_Option2))]
    [LocalizableOptionsDescriptions(typeof(Desktop.Properties.Resources), nameof(Desktop.Properties.Resources.Folding_Option0_Description), nameof(Desktop.Properties.Resources.Folding_Option1_Description), nameof(Desktop.Properties.Resources.Folding_Option2_Description))]
    [ImageAttribute(typeof(Folding), @"Activities.Desktop.Icons.folding.svg")]
    [PathIndex(50, 10)]
    [Tags("Windows")]
    public class Folding : DesktopUIBaseActivity
    {
        /// <summary>
        /// An XPath string rather than a UIElement. Execute evaluates it from the desktop element
        /// on every run, and picking is restricted to root elements.
        /// </summary>
        [LocalizableScreenName(nameof(Desktop.Properties.Resources.Folding_Element_ScreenName), typeof(Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Desktop.Properties.Resources.Folding_Element_Description), typeof(Desktop.Properties.Resources))]
        [IsRequired]
        [VisualProviderConverter(typeof(WindowsVisualDesktopProviderConverter), SelectorOptions = ElementSelectorOptions.RootElementOnly)]
        [PickerMode(VALVINOR.Recorder.RecorderOrPickerMode.Picker, RootElementOnly = true)]
        public string Element { get; set; }

        /// <summary>
        /// Declared here with a UIA3 default. Values other than UIA3 and MSAA skip both lookups,
        /// leave the handle zero and so end in the exception at the bottom of Execute.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public VisualDesktopProvider VisualDesktopProvider { get; set; } = VisualDesktopProvider.UIA3;

        /// <summary>
        /// Show commands passed as the second argument of Win32.ShowWindow: one per option, plus
        /// SW_SHOW, which is sent before maximizing.
        /// </summary>
        private const int SW_RESTORE = 9,
            SW_MAXIMIZE = 3,
            SW_SHOW = 5,
            SW_MINIMIZE = 6;
        public Folding() : base(null, null) { }
        public override void Execute(int? optionID)
        {
            IntPtr windowHandle = IntPtr.Zero;
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:

                    // The automation object is disposed at the end of this block, so only the
                    // plain handle value is carried out of it.
                    using (var uIA3Automation = new UIA3Automation())
                    {
                        var desktop = uIA3Automation.GetDesktop();
                        // A single lookup with no retry; if the window is not present at this
                        // moment, the activity fails at once.
                        var target = desktop.FindFirstByXPath(Element);
                        if (target is null)
                        {
                            throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                        }
                        if (RunModeGetter.IsRun && RunModeGetter.RunMode == RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                        {
                            target.DrawHighlight(true, Color.DarkOrange, TimeSpan.FromMilliseconds(DebugHighliteInfo.HighlitingMilleconds));
                        }
                        // ValueOrDefault yields IntPtr.Zero when the property is not supported,
                        // and that zero then reaches the final throw.
                        windowHandle = target.Properties.NativeWindowHandle.ValueOrDefault;
                    }
                    break;
                case VisualDesktopProvider.MSAA:
                    // This path creates the automation without a using block and finds the window
                    // through WindowsDesktopProviderMSAA.FindTargetWindow instead of an XPath
                    // query on the desktop element.
                    var automation = new MSAAAutomation();
                    var desktopElement = automation.GetDesktop();
                    var element = new WindowsDesktopProviderMSAA().FindTargetWindow(desktopElement, Element);
                    if (element is null)
                    {
                        throw new InvalidOperationException(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                    }
                    if (RunModeGetter.IsRun && RunModeGetter.RunMode == RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                    {
                        element.DrawHighlight(DebugHighliteInfo.HighlitingMilleconds);
                    }
                    windowHandle = element.NativeWindowHandle;
                    break;
            }

            if (windowHandle != IntPtr.Zero)
            {
                switch (optionID)
                {
                    // Option 0 sends SW_SHOW and then SW_MAXIMIZE as two separate calls, so the
                    // window is made visible before the maximize request.
                    case 0:
                        #region was need because of a bug with short set up maximization behaviour, where window goes normal state
                        Win32.ShowWindow(windowHandle, SW_SHOW);
                        Win32.ShowWindow(windowHandle, SW_MAXIMIZE);
                        break;
                    #endregion
                    case 1:
                        Win32.ShowWindow(windowHandle, SW_MINIMIZE);
                        break;
                    case 2:
                        Win32.ShowWindow(windowHandle, SW_RESTORE);
                        break;
                    // Any other option, including null, returns silently after the lookup, so the
                    // window is found and possibly highlighted but left as it is.
                    default:
                        return;
                }
            }
            else
                //window is not found
                throw new InvalidOperationException();
        }
        /// <summary>
        /// Returns the matching text for options 0 to 2 and an empty string for anything else,
        /// including null.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            switch (optionID)
            {
                case 0:
                    return Desktop.Properties.Resources.Folding_Representation_Option0;
                case 1:
                    return Desktop.Properties.Resources.Folding_Representation_Option1;
                case 2:
                    return Desktop.Properties.Resources.Folding_Representation_Option2;
                default:
                    return string.Empty;
            }
        }
    }
}
