using System.Collections.Generic;
using System.Drawing;
using System.Runtime.Serialization;
using VALVINOR;
using VALVINOR.Extensions;
using Images.Core;
using Splat;
using VALVINOR.Core.Attributes;

namespace Activities.Image
{
    /// <summary>
    /// Find image activity base implementation
    /// </summary>
    public abstract class FindImageBase : ImageActivityBase
    {
        /// <summary>
        /// Template image
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Image.Properties.Resources.FindImageBase_Target_ScreenName), typeof(Activities.Image.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Image.Properties.Resources.FindImageBase_Target_Description), typeof(Activities.Image.Properties.Resources))]
        [IsImageChooser(true)]
        [IsRequired(true)]
        public Picture Target { get; set; }

        /// <summary>
        /// How accurately should the elements match
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Image.Properties.Resources.FindImageBase_Accuracy_ScreenName), typeof(Activities.Image.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Image.Properties.Resources.FindImageBase_Accuracy_Description), typeof(Activities.Image.Properties.Resources))]
        public double Accuracy { get; set; } = 0.8;

        #region Dependencies

        /// <summary>
        /// Not serialized, like the matcher below, so a deserialized activity resolves both
        /// services through the locator when they are first used.
        /// </summary>
        [IgnoreDataMember]
        private IVirtualScreen _virtualScreen;

        [IgnoreDataMember]
        private IImageMatcher _imageMatcher;

        #endregion

        /// <summary>
        /// Default constructor.
        /// </summary>
        protected FindImageBase() : this(null, null)
        {
        }

        /// <summary>
        /// New instance of <see cref="FindImageBase"/>
        /// </summary>
        /// <param name="virtualScreen">Screenshot implementation instance.</param>
        /// <param name="imageMatcher">Image comparer implementation instance.</param>
        protected FindImageBase(IVirtualScreen virtualScreen, IImageMatcher imageMatcher)
        {
            // Either argument may be null; the private properties below then fill it from the
            // locator on first access.
            _virtualScreen = virtualScreen;
            _imageMatcher = imageMatcher;
        }

        private IVirtualScreen VirtualScreen => _virtualScreen ?? (_virtualScreen = Locator.Current.GetRequiredService<IVirtualScreen>());

        private IImageMatcher ImageMatcher => _imageMatcher ?? (_imageMatcher = Locator.Current.GetRequiredService<IImageMatcher>());

        /// <summary>
        /// If set to True - will use fragmentation search.
        /// Fragmentation search could be useful, when your application is upscaled and captured template has different pixel colors than current live app.
        /// With this setting set to True - we will divide main screenshot and template on segments and compare them separately.
        /// This gives opportunity for computer vision to find matching area based on different methods.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Image.Properties.Resources.FindImageBase_WithFragmentation_ScreenName), typeof(Activities.Image.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Image.Properties.Resources.FindImageBase_WithFragmentation_Description), typeof(Activities.Image.Properties.Resources))]
        public bool WithFragmentation { get; set; }

        /// <summary>
        /// Base implementation of image search
        /// </summary>
        /// <returns>Enumerate result of the search in Screen Areas Coordinates</returns>
        protected IEnumerable<Rectangle> GetMatchingScreenAreas()
        {
            // Checked here and not inside the iterator's deferred part, though because this method
            // uses yield return, the check still only runs once enumeration starts.
            PropertyException.ThrowIfNull(Target, nameof(Target));

            // Passing null takes the whole virtual screen. The screenshot is disposed only after
            // enumeration finishes or stops early, so callers have to enumerate all of it or
            // dispose the enumerator.
            using (Picture screenshot = VirtualScreen.GetScreenshot(null))
            {
                var matchingOptions = GetImageMatchOptions();

                // Matches come back in screenshot pixel coordinates, starting at 0,0. The virtual
                // screen can begin at negative coordinates when a monitor sits left of or above
                // the primary one, so each match is shifted by the bounds' origin. For example,
                // with bounds starting at (-1920, 0), a match at (2000, 50) becomes (80, 50).
                var boundsToLocationOffset = VirtualScreen.GetBounds().Location;

                // The search runs lazily, so each caller's LINQ operator decides how much of it
                // actually runs.
                foreach (var matchingArea in ImageMatcher.GetMatchingAreas(screenshot, Target, matchingOptions))
                {
                    var screenArea = matchingArea;
                    // Rectangle is a struct, so Offset changes only this local copy and not the
                    // matcher's value.
                    screenArea.Offset(boundsToLocationOffset);
                    yield return screenArea;
                }
            }
        }

        /// <summary>
        /// The two true flags and the constant 127 are fixed here and cannot be set from the
        /// activity; only Accuracy and WithFragmentation come from user settings.
        /// </summary>
        private ImageMatchOptions GetImageMatchOptions()
            => new ImageMatchOptions(Accuracy, true, true, WithFragmentation, 127);
    }
}
