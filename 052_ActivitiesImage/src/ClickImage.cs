/*
 * Clicks at a point inside the first screen area where the inherited template search finds the
 * Target picture, and throws when nothing matches. Execute takes that rectangle, converts PercentX
 * and PercentY into an absolute point within it, moves the cursor there and then clicks with the
 * button chosen in ClickType. The mouse emulator comes from the constructor or, when that was
 * null, is resolved from Splat's Locator on first use.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;
using Activities.Desktop.Core;
using Activities.Image.Properties;
using VALVINOR.Core;
using VALVINOR.Enums;
using VALVINOR.Extensions;
using Desktop.Core.Mouse;
using Images.Core;
using Splat;
using IVirtualScreen = Images.Core.IVirtualScreen;
using MouseClickType = Activities.Image.Enums.MouseClickType;
using VALVINOR.Core.Attributes;

namespace Activities.Image
{
    /// <summary>
    /// Find an image and perform click
    /// </summary>
    [LocalizableScreenName(nameof(Resources.ClickImage_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ClickImage_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ClickImage_Description), typeof(Resources))]
    [Image(typeof(ClickImage), "Activities.Image.Icons.click_image.svg")]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Wpf)]
    [PathIndex(110, 50)]
    public class ClickImage : FindImageBase
    {
        /// <summary>
        /// Percent of width of image at which the action will be performed
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ClickImage_PercentX_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ClickImage_PercentX_Description), typeof(Resources))]
        public int PercentX { get; set; } = 50;

        /// <summary>
        /// Percentage of height of image at which the action will be performed
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ClickImage_PercentY_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ClickImage_PercentY_Description), typeof(Resources))]
        public int PercentY { get; set; } = 50;

        #region Dependencies

        /// <summary>
        /// Excluded from serialization, so a deserialized activity has null here and the
        /// MouseEmulator property resolves the emulator when it is first needed.
        /// </summary>
        [IgnoreDataMember]
        private IMouseEmulator _mouseEmulator;

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ClickImage() : this(null, null, null)
        {
            
        }

        /// <summary>
        /// New instance of <see cref="ClickImage"/>
        /// </summary>
        /// <param name="mouseEmulator">Mouse emulator implementation instance</param>
        /// <param name="virtualScreen">Screenshot implementation instance</param>
        /// <param name="imageMatcher">Image comparer implementation instance</param>
        public ClickImage(IMouseEmulator mouseEmulator, IVirtualScreen virtualScreen, IImageMatcher imageMatcher) : base(virtualScreen, imageMatcher)
        {
            _mouseEmulator = mouseEmulator;
        }

        /// <summary>
        /// Returns the injected emulator, or on first use resolves one through Locator.Current and
        /// stores it in the field so later calls reuse that instance.
        /// </summary>
        private IMouseEmulator MouseEmulator => _mouseEmulator ?? (_mouseEmulator = Locator.Current.GetRequiredService<IMouseEmulator>());

        /// <summary>
        /// Mouse button to emulate
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ClickImage_ClickType_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ClickImage_ClickType_Description), typeof(Resources))]
        public MouseClickType ClickType { get; set; }

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            var matchingScreenArea = GetMatchingScreenAreas().FirstOrDefault();
            // With no match, FirstOrDefault gives the default Rectangle (all zeros), which IsEmpty
            // detects; a match whose location and size were all zero would be treated the same
            // way.
            if (matchingScreenArea.IsEmpty)
            {
                throw new Exception(Resources.ClickImage_NotFoundImageError);
            }

            // Offsets from the area's top-left corner by the percentages: an area at X=100, Y=200
            // sized 40x30 with both percents at 50 gives (100+20, 200+15) = (120, 215). Math.Round
            // rounds halves to even, so a 25-pixel width at 50% adds 12, and percents outside
            // 0..100 are not clamped, which can put the point outside the area.
            var clickPoint = new Point((int)(matchingScreenArea.X + Math.Round(matchingScreenArea.Width * (this.PercentX / (float)100))), (int)(matchingScreenArea.Y + Math.Round(matchingScreenArea.Height * (this.PercentY / (float)100))));
            // Casts between the two MouseClickType enums by numeric value, so their members must
            // keep matching values.
            var emuType = (Activities.Desktop.Core.MouseClickType)ClickType;

            // The cursor is moved first because Click receives only the button type, not a
            // position.
            MouseEmulator.MoveCursorTo(clickPoint);
            MouseEmulator.Click(emuType);
        }
    }
}
