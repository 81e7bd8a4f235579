/*
 * Shifts a top-level application window by a relative offset while keeping its size. Execute finds
 * the window through the inherited VisualDesktopProvider, UIA3 or MSAA, with a single GetElement
 * call and no timeout retry, then takes its native handle and current rectangle. Win32.MoveWindow
 * is then called with the old position plus Xvalue and Yvalue and with the old width and height. A
 * failed call raises an exception.
 */
using Activities.Desktop.Core;
using Activities.Desktop.Properties;
using VALVINOR.Core.Attributes;
using VALVINOR.Enums;
using VALVINOR.Recorder;
using System;
using System.Drawing;

namespace Activities.Desktop
{
    [LocalizableScreenName(nameof(Resources.MoveWindow_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.MoveWindow_Description), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.MoveWindow_Representation), typeof(Resources))]
    [Image(typeof(MoveApplicationWindow), "Activities.Desktop.Icons.move_application_window.svg")]
    [PathIndex(50, 20)]
    [Tags("Windows")]
    public class MoveApplicationWindow : DesktopUISearchWithTimeOutBaseActivity
    {
        /// <summary>
        /// The picker and selector options restrict picking to root elements and stop the selector
        /// at the first root found.
        /// </summary>
        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.XPathSearchBaseActivity_XPath_Description), typeof(global::Desktop.Core.Properties.Resources))]
        [VisualProviderConverter(typeof(WindowsVisualProviderConverter), SelectorOptions = ElementSelectorOptions.StopAfterFirstRootFound)]
        [PickerMode(RecorderOrPickerMode.Picker, RootElementOnly = true)]
        [IsRequired(true)]
        public string XPath { get; set; }

        /// <summary>
        /// Horizontal offset added to the window's current X; it is not an absolute position, and
        /// negative values move the window left.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.MoveWindow_Xvalue_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.MoveWindow_Xvalue_Description), typeof(Resources))]
        [IsRequired(true)]
        public int Xvalue { get; set; }

        /// <summary>
        /// Vertical offset added to the current Y, in the same relative manner as Xvalue.
        /// </summary>
        [LocalizableScreenName(nameof(Resources.MoveWindow_Yvalue_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.MoveWindow_Yvalue_Description), typeof(Resources))]
        [IsRequired(true)]
        public int Yvalue { get; set; }

        /// <summary>
        /// Executes the Move window activity
        /// </summary>
        public override void Execute(int? optionID)
        {
            Rectangle rect = Rectangle.Empty;
            IntPtr windowHandler = IntPtr.Zero;
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    {
                        var desktopProvider = new WindowsDesktopProvider();

                        // One search attempt only; this activity has no SearchTimeout loop.
                        var winElement = GetElement(desktopProvider, XPath, TimeToSearchElement);

                        if (winElement == null)
                        {
                            throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                        }

                        // The handle and rectangle are both read from the found element and used
                        // after the switch.
                        windowHandler = winElement.NWHandle;
                        rect = winElement.GetRectangle();
                        break;
                    }
                case VisualDesktopProvider.MSAA:
                    {
                        var desktopProvider = new WindowsDesktopProviderMSAA();

                        var winElement = GetElement(desktopProvider, XPath, TimeToSearchElement);

                        if (winElement == null)
                        {
                            throw new Exception(global::Desktop.Core.Properties.Resources.Message_ElementNotFound);
                        }

                        windowHandler = winElement.NWHandle;
                        rect = winElement.GetRectangle();
                        break;
                    }
            }

            //Move window
            var result = Win32.MoveWindow(windowHandler, rect.Location.X + Xvalue, rect.Location.Y + Yvalue, rect.Width, rect.Height, true);

            // Example: a window at (100, 200) sized 800 by 600, with Xvalue 50 and Yvalue -20, is
            // asked to move to (150, 180) and stays 800 by 600; a false result from MoveWindow
            // becomes an exception.
            if (!result)
            {
                throw new Exception(global::Desktop.Core.Properties.Resources.Message_CantMoveWindow);
            }
        }
    }
}
