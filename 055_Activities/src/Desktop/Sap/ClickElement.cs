/*
 * Activity that clicks a SAP GUI element. The element is either found by XPath within
 * SearchTimeout seconds (option 0) or supplied in Element (option 1). The click goes either
 * through the element's own scripting Click, or physically with the FlaUI mouse at the centre of
 * the element's screen rectangle. On the physical path, the session window named in the XPath can
 * first be brought to the front with Win32 calls. An element found by the search is disposed after
 * the click, while a supplied one is left to its owner.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Activities.Desktop.Core;
using Activities.Desktop.Core.Helpers;
using Activities.Desktop.Core.Sap;
using Activities.SAP;
using VALVINOR.Core.Attributes;
using Desktop.Core.Properties;
using FlaUI.Core.Input;

namespace Activities.Desktop.Sap
{
    using Properties = global::Activities.SAP.Properties;

    [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_ScreenName), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_Description), typeof(Activities.SAP.Properties.Resources))]
    [LocalizableOptionList(typeof(Activities.SAP.Properties.Resources), nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_Option0), nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_Option1))]
    [LocalizableOptionsDescriptions(typeof(Activities.SAP.Properties.Resources), nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_Option0_Description), nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_Option1_Description))]
    [PathIndex(270, 60)]
    public class ClickElement : BaseSapActivity
    {
        /// <summary>
        /// Extracts the session number that follows "ses[": for example,
        /// "/app/con[0]/ses[2]/wnd[0]" yields "2". The lookbehind keeps "ses[" itself out of the
        /// match.
        /// </summary>
        private static readonly Regex SessionIndex = new(@"(?<=ses\[)\d+");

        private const uint SW_RESTORE = 9;

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx,
            int cy, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, uint nCmdShow);

        private static readonly IntPtr HWND_TOPMOST = new(-1);
        private static readonly IntPtr HWND_NOTOPMOST = new(-2);

        /// <summary>
        /// These flags keep the window's size and position and change only its Z-order and
        /// visibility.
        /// </summary>
        private const uint SWP_NOSIZE = 0x0001;
        private const uint SWP_NOMOVE = 0x0002;
        private const uint SWP_SHOWWINDOW = 0x0040;

        [LocalizableScreenName(nameof(Resources.ClickElement_ClickType_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ClickElement_ClickType_Description), typeof(Resources))]

        public MouseClickType ClickType { get; set; }

        [LocalizableScreenName(nameof(Resources.ClickElement_Element_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ClickElement_Element_Description), typeof(Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }

        [LocalizableScreenName(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.XPathSearchBaseActivity_SearchTimeout_Description), typeof(Resources))]
        [Options(0)]
        public int SearchTimeout { get; set; } = 4;

        [LocalizableScreenName(nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_IsProgrammaticClick_ScreenName), typeof(Activities.SAP.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.SAP.Properties.Resources.Sap_ClickElement_IsProgrammaticClick_Description), typeof(Activities.SAP.Properties.Resources))]
        [Options(0, 1)]
        public bool IsProgrammaticClick { get; set; } = true;

        [LocalizableScreenName(nameof(Resources.ClickElement_FocusBeforeClick_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ClickElement_FocusBeforeClick_Description), typeof(Resources))]
        [Options(0, 1)]
        public bool FocusBeforeClick { get; set; } = true;

        public override void Execute(int? optionID)
        {
            var sapGuiProvider = new SapGuiProvider(SearchTimeout);
            // Option 0 runs the XPath search under TimeoutHelper with a non-null condition and a
            // SearchTimeout limit, calling CheckPauseOrCancel before each search call, and takes
            // the element from Item2. Any other option uses Element as given.
            UIElement element = optionID == 0
                ? TimeoutHelper.DoWithTimeoutAsync(
                        () =>
                        {
                            CheckPauseOrCancel();
                            return sapGuiProvider.GetElementByXPathAsync(XPath, CancellationToken);
                        }, elem => elem != null, TimeSpan.FromSeconds(SearchTimeout)
                    )
                    .Result.Item2
                : Element;

            if (element == null)
            {
                throw new InvalidOperationException(Resources.Message_ElementNotFound);
            }

            // Blocks until the debug highlight task finishes, so the highlight is done before the
            // click.
            HighliteOnDebugAsync(element).Wait();

            // For SAP components, the programmatic path goes through scripting calls such as Press
            // or SelectNode rather than the mouse.
            if (IsProgrammaticClick)
            {
                element.Click(clickType: ClickType, focusBeforeClick: FocusBeforeClick);
            }
            else
            {
                if (FocusBeforeClick)
                {
                    // Relies on the XPath containing "ses[n]". Without a match, the window is not
                    // brought to the front and only the element is focused.
                    var sessionMatch = XPath == null ? Match.Empty : SessionIndex.Match(XPath);
                    if (sessionMatch.Success)
                    {
                        // The window is looked up by the session index. Iconic means minimised, so
                        // the window is restored before it is brought forward.
                        var window = sapGuiProvider.GuiWindowById(Convert.ToInt32(sessionMatch.Value));
                        IntPtr hWnd = new IntPtr(window.Handle);

                        if (window.Iconic)
                        {
                            ShowWindow(hWnd, SW_RESTORE);
                        }

                        // Setting HWND_TOPMOST and then HWND_NOTOPMOST puts the window above all
                        // others and then drops the always-on-top state. This leaves the window in
                        // front without pinning it there.
                        SetWindowPos(hWnd, HWND_TOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
                        SetWindowPos(hWnd, HWND_NOTOPMOST, 0, 0, 0, 0, SWP_NOSIZE | SWP_NOMOVE | SWP_SHOWWINDOW);
                    }

                    element.Focus();
                }

                Rectangle rectangle = element.GetRectangle();
                // Clicks the centre of the rectangle. For example, X 100 with Width 81 gives 100 +
                // 40 = 140, because integer division drops the half.
                var point = new Point(rectangle.X + rectangle.Width / 2, rectangle.Y + rectangle.Height / 2);

                Mouse.Position = point;

                switch (ClickType)
                {
                    case MouseClickType.LeftClick:
                        Mouse.LeftClick(point);
                        break;

                    case MouseClickType.RightClick:
                        Mouse.RightClick(point);
                        break;

                    case MouseClickType.DoubleClick:
                        Mouse.LeftDoubleClick(point);
                        break;

                    case MouseClickType.MiddleClick:
                        Mouse.Position = point;
                        Mouse.Click(point, MouseButton.Middle);
                        break;

                    case MouseClickType.MouseDown:
                        Mouse.Position = point;
                        Mouse.Down(MouseButton.Left);
                        break;

                    case MouseClickType.MouseUp:
                        Mouse.Position = point;
                        Mouse.Up(MouseButton.Left);
                        break;

                    // Any click type not listed above is rejected.
                    default:
                        throw new NotImplementedException();
                }
            }

            // Only an element found by this activity is disposed; a supplied Element belongs to
            // the caller and may be used again.
            if (optionID == 0)
            {
                element.Dispose();
            }
        }
        /// <summary>
        /// Option 0 gets its own representation text, and every other option shares the second one.
        /// </summary>
        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0)
                return Activities.SAP.Properties.Resources.Sap_ClickElement_Representation_Option0;

            return Activities.SAP.Properties.Resources.Sap_ClickElement_Representation_Option1;
        }
    }
}
