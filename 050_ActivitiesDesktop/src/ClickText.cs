/*
 * Finds a piece of text on screen by OCR and clicks it. It captures either the element found by
 * XPath (through UIA3 or MSAA) or the given element's rectangle from the screen, and re-encodes
 * the image as JPEG. It passes the image to the OCR provider, which returns text boxes mapped to
 * their strings. GetPoint picks a box by substring match, or by fuzzy search as a fallback, and
 * turns it into screen coordinates. The capture methods store the captured area's screen bounds in
 * _rectangle, and GetPoint reads that field, so a capture must always come before the point is
 * computed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Activities.Desktop.Core;
using Activities.ProviderOCR;
using VALVINOR.Core;
using VALVINOR.Core.Attributes;
using Desktop.Core;
using Desktop.Core.BlockInputProviders;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Capturing;
using FlaUI.Core.Input;
using FlaUI.UIA3;
using MouseButton = FlaUI.Core.Input.MouseButton;

namespace Activities.Desktop
{
    /// <summary>
    /// The two entries in the option list match optionID 0 (XPath lookup, where XPath carries
    /// Options(0)) and optionID 1 (given element, where Element carries Options(1)).
    /// </summary>
    [LocalizableScreenName("ClickText_ScreenName", typeof(Properties.Resources))]
    [LocalizableDescription("ClickText_Description", typeof(Properties.Resources))]
    [Image(typeof(ClickText), "Activities.Desktop.Icons.click_text.svg")]
    [LocalizableOptionList(typeof(Properties.Resources), "ClickText_Option0", "ClickText_Option1")]
    [LocalizableOptionsDescriptions(typeof(Properties.Resources), "ClickText_Option0_Description",
        "ClickText_Option1_Description")]
    [LocalizablePath("DesktopMouseActivity_Path", typeof(global::Desktop.Core.Properties.Resources))]
    [PathIndex(50, 80, 30)]
    [Tags("Windows")]
    public class ClickText : DesktopUIBaseActivity
    {
        /// <summary>
        /// 50 percent puts the click in the middle of the matched text box on each axis.
        /// </summary>
        private const int MiddleByPercentOnImage = 50;
        /// <summary>
        /// Screen bounds of the captured area. GetTextInfoByXPath or GetTextInfoByElement sets it,
        /// and GetPoint adds its X and Y to the OCR box, which is relative to the image.
        /// </summary>
        private Rectangle _rectangle;

        /// <summary>
        /// Passing null makes the base class resolve the input blocker lazily from the service
        /// locator on first use.
        /// </summary>
        public ClickText() : this(null)
        {
        }
        public ClickText(IBlockInputProvider blockInputProvider) : base(blockInputProvider)
        {
        }
        
        [LocalizableScreenName("ClickText_ClickType_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_ClickType_Description", typeof(Properties.Resources))]
        public MouseClickType ClickType { get; set; }

        [LocalizableScreenName("ClickText_IgnoreCase_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_IgnoreCase_Description", typeof(Properties.Resources))]
        public bool IgnoreCase { get; set; } = true;

        [LocalizableScreenName("ClickText_Text_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_Text_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public string Text { get; set; }

        /// <summary>
        /// When true, GetPoint falls back to LevenshtaineSearch.Search if no OCR string contains
        /// Text as a substring.
        /// </summary>
        [LocalizableScreenName("ClickText_Levenshtaine_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_Levenshtaine_Description", typeof(Properties.Resources))]
        public bool Levenshtaine { get; set; } = true;

        [LocalizableScreenName("ClickText_XPath_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_XPath_Description", typeof(Properties.Resources))]
        [VisualProviderConverter(typeof(WindowsVisualDesktopProviderConverter))]
        [PickerMode(VALVINOR.Recorder.RecorderOrPickerMode.Recorder)]
        [IsRequired(true)]
        [Options(0)]
        public string XPath { get; set; }
        [LocalizableScreenName("VisualDesktopProvider_ScreenName", typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription("VisualDesktopProvider_Description", typeof(global::Desktop.Core.Properties.Resources))]
        public VisualDesktopProvider VisualDesktopProvider { get; set; }

        [LocalizableScreenName("ClickText_Element_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_Element_Description", typeof(Properties.Resources))]
        [Options(1)]
        [IsRequired(true)]
        public UIElement Element { get; set; }

        /// <summary>
        /// Horizontal position inside the matched text box as a percentage of its width: 0 is the
        /// left edge and 100 the right. The code does not clamp the value, so values outside 0 to
        /// 100 land outside the box.
        /// </summary>
        [LocalizableScreenName("ClickText_PercentX_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_PercentX_Description", typeof(Properties.Resources))]
        public int PercentX { get; set; } = MiddleByPercentOnImage;

        [LocalizableScreenName("ClickText_PercentY_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_PercentY_Description", typeof(Properties.Resources))]
        public int PercentY { get; set; } = MiddleByPercentOnImage;

        /// <summary>
        /// Receives the prepared bitmap and returns a map from text rectangles, relative to that
        /// bitmap, to the recognised strings.
        /// </summary>
        [LocalizableScreenName("ClickText_Provider_ScreenName", typeof(Properties.Resources))]
        [LocalizableDescription("ClickText_Provider_Description", typeof(Properties.Resources))]
        [IsRequired(true)]
        public IProviderOCR Provider { get; set; }

        /// <summary>
        ///     Метод активности
        /// </summary>
        public override void Execute(int? optionID)
        {
            // Only optionID 0 uses the XPath lookup; any other value, null included, uses Element.
            var result = optionID == 0 ? GetTextInfoByXPath() : GetTextInfoByElement();

            // Must run after the capture above, because GetPoint uses the _rectangle that the
            // capture just set.
            var point = GetPoint(_rectangle, result);

            Click(point);
        }
        private Dictionary<Rectangle, string> GetTextInfoByXPath()
        {
            Bitmap bitmap;
            switch (VisualDesktopProvider)
            {
                case VisualDesktopProvider.UIA3:
                    // The automation object is disposed only after the capture and the bounding
                    // rectangle have been read from the element.
                    using (var automation = new UIA3Automation())
                    {
                        var element = GetUIElement(automation);

                        if (RunModeGetter.IsRun
                            && RunModeGetter.RunMode == VALVINOR.Engine.RunMode.Debug
                            && DebugHighliteInfo is not null
                            && DebugHighliteInfo.EnableHighliteOnDebug)
                        {
                            element.DrawHighlight(true, System.Drawing.Color.DarkOrange, TimeSpan.FromMilliseconds(DebugHighliteInfo.HighlitingMilleconds));
                        }

                        bitmap = PrepareBitmap(Capture.Element(element).Bitmap);
                        // BoundingRectangle is in screen coordinates, which GetPoint needs as the
                        // offset of the captured image.
                        _rectangle = element.BoundingRectangle;
                    }
                break;
                case VisualDesktopProvider.MSAA:
                    {
                        var element = GetUIElement();

                        if (RunModeGetter.IsRun
                            && RunModeGetter.RunMode == VALVINOR.Engine.RunMode.Debug
                            && DebugHighliteInfo is not null
                            && DebugHighliteInfo.EnableHighliteOnDebug)
                        {
                            element.Highlight(DebugHighliteInfo.HighlitingMilleconds);
                        }

                        (bitmap, _rectangle) = element.GetBitmapWithLocation();
                        bitmap = PrepareBitmap(bitmap);
                    }
                    break;
                default:
                    // For any other provider value nothing is captured and a null bitmap goes to
                    // the OCR provider.
                    bitmap = null;
                    break;
            }
            return Provider.Run(bitmap);
        }

        private AutomationElement GetUIElement(UIA3Automation automation)
        {
            var path = automation.GetDesktop().GetXPathToElement(null);
            // Searches from the desktop root and returns the first match; no match raises an
            // InvalidOperationException with a localized message.
            var element = automation.GetDesktop().FindFirstByXPath(XPath);
            if (element == null)
            {
                throw new InvalidOperationException(Activities.Desktop.Properties.Resources.DoScreenshot_ElementException);
            }

            return element;
        }

        private Core.DesktopUIElementMSAA GetUIElement()
        {
            // Blocks synchronously on the asynchronous MSAA lookup with no cancellation, so the
            // call waits until the provider finishes.
            var element = new WindowsDesktopProviderMSAA().GetElementByXPathAsync(XPath, System.Threading.CancellationToken.None).GetAwaiter().GetResult();
            if (element == null)
            {
                throw new InvalidOperationException(Activities.Desktop.Properties.Resources.DoScreenshot_ElementException);
            }

            return element;
        }

        public Dictionary<Rectangle, string> GetTextInfoByElement()
        {
            // The element's rectangle is treated as screen coordinates, both for the screen copy
            // and later as the click offset.
            _rectangle = Element.GetRectangle();   

            // A zero width or height makes the Bitmap constructor throw an ArgumentException.
            var bitmap = new Bitmap(_rectangle.Width, _rectangle.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            var gr = Graphics.FromImage(bitmap);
            // Copies whatever is visible at those screen coordinates, so any window covering the
            // element ends up in the image.
            gr.CopyFromScreen(_rectangle.Left, _rectangle.Top, 0, 0, bitmap.Size);
            bitmap = PrepareBitmap(bitmap);
            return Provider.Run(bitmap);
        }

        /// <summary>
        /// Round-trips the image through JPEG and returns a new bitmap copied from the image read
        /// back from that stream; the input bitmap is not disposed.
        /// </summary>
        private static Bitmap PrepareBitmap(Bitmap bitmap)
        {
            using var ms = new MemoryStream();

            bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Jpeg);
            using var decoded = new Bitmap(ms);
            // A bitmap built from a stream needs that stream for its whole lifetime, so the pixels
            // are copied into a bitmap that does not depend on the disposed MemoryStream.
            return new Bitmap(decoded);
        }

        private Point GetPoint(Rectangle rectangle, Dictionary<Rectangle, string> properties)
        {
            var comparison = IgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            // Takes the first entry, in the dictionary's enumeration order, whose string contains
            // Text. With IgnoreCase, "OK" matches "Press ok".
            var property = properties.FirstOrDefault(x => x.Value.Contains(Text, comparison));
            Rectangle result = property.Key;

            // Fuzzy search runs only when the exact substring search found nothing and
            // Levenshtaine is enabled.
            if (result == default && Levenshtaine)
            {
                result = LevenshtaineSearch.Search(properties, Text, IgnoreCase);
            }

            // An all-zero Rectangle is the not-found marker from both searches.
            if (result == default)
            {
                throw new InvalidOperationException(Activities.Desktop.Properties.Resources.ClickText_NotFound);
            }

            // Example: box (10, 20, 40×10), capture at (100, 200), both percents 50. Then fx = 10
            // + 100 + 20 = 130 and fy = 20 + 200 + 5 = 225.
            var fx = result.X + rectangle.X + result.Width * (PercentX / 100f);
            var fy = result.Y + rectangle.Y + result.Height * (PercentY / 100f);

            // Convert.ToInt32 rounds a float to the nearest integer, and halves go to the even
            // neighbour, so 130.5 becomes 130.
            return new Point(Convert.ToInt32(fx), Convert.ToInt32(fy));
        }

        private void Click(Point point)
        {
            // The returned blocker is disposed when the method returns, after the mouse action.
            using var unblockInput = BlockInputProvider.UnblockAndCreateBlocker();

            // A ClickType value not listed below performs no mouse action.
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
                    Mouse.Click(point, MouseButton.Middle);
                    break;

                case MouseClickType.MouseDown:
                    // MouseDown and MouseUp move the pointer first and then press or release only
                    // the left button, so a drag can be built from two activities.
                    Mouse.Position = point;
                    Mouse.Down(MouseButton.Left);
                    break;

                case MouseClickType.MouseUp:
                    Mouse.Position = point;
                    Mouse.Up(MouseButton.Left);
                    break;
            }
        }

        public override string GetRepresentation(int? optionID)
        {
            // Matches Execute's choice: 0 gives the XPath text, and any other value gives the
            // element text.
            return optionID == 0
                ? Activities.Desktop.Properties.Resources.ClickText_Representation_Option0
                : Activities.Desktop.Properties.Resources.ClickText_Representation_Option1;
        }
    }
}
