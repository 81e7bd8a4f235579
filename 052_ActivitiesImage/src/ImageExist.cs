using System.Linq;
using Activities.Image.Properties;
using VALVINOR.Core;
using VALVINOR.Enums;
using Images.Core;
using VALVINOR.Core.Attributes;

namespace Activities.Image
{
    /// <summary>
    /// Checking for an image in the search area.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.ImageExist_ScreenName), typeof(Resources))]
    [LocalizableRepresentation(nameof(Resources.ImageExist_Representation), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.ImageExist_Description), typeof(Resources))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Wpf)]
    [Image(typeof(ImageExist), "Activities.Image.Icons.image_exist.svg")]
    [PathIndex(110, 30)]
    public class ImageExist : FindImageBase
    {
        /// <summary>
        /// Returns bool of success
        /// </summary>
        [LocalizableScreenName(nameof(Resources.ImageExist_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.ImageExist_Result_Description), typeof(Resources))]
        [IsOut(true)]
        public bool Result { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImageExist() : this(null, null)
        {
        }

        /// <summary>
        /// New instance of <see cref="ImageExist"/>
        /// </summary>
        /// <param name="virtualScreen">Screenshot implementation instance.</param>
        /// <param name="imageMatcher">Image comparer implementation instance.</param>
        public ImageExist(IVirtualScreen virtualScreen, IImageMatcher imageMatcher) : base(virtualScreen, imageMatcher)
        {
        }

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            // Any stops at the first match, so a full search is never needed just to answer
            // whether the image is there.
            Result = GetMatchingScreenAreas().Any();
        }
    }
}
