/*
 * Locates the Target template on the screen through the inherited search and returns the matches
 * as screen rectangles. Option 0 keeps only the first match in Result. Any other option, including
 * null, collects every match into Rectangles. GetRepresentation splits the options the same way,
 * so the displayed text follows the branch Execute takes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using VALVINOR.Core;
using VALVINOR.Enums;
using Activities.Image.Properties;
using Images.Core;
using VALVINOR.Core.Attributes;

namespace Activities.Image
{
    /// <summary>
    /// Identify images on Screen and create a point.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.FindImageOnScreen_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.FindImageOnScreen_Description), typeof(Resources))]
    [Image(typeof(FindImageOnScreen), "Activities.Image.Icons.find_image.svg")]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.FindImageOnScreen_Option0), nameof(Resources.FindImageOnScreen_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.FindImageOnScreen_Option0_Description), nameof(Resources.FindImageOnScreen_Option1_Description))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Wpf)]
    [PathIndex(110, 20)]
    public class FindImageOnScreen : FindImageBase
    {
        /// <summary>
        /// Result of the first-match search option
        /// </summary>
        [LocalizableScreenName(nameof(Resources.FindImageOnScreen_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.FindImageOnScreen_Result_Description), typeof(Resources))]
        [IsOut(true)]
        [Options(0)]
        public Rectangle Result { get; set; }

        /// <summary>
        /// Result of the all-matches search option
        /// </summary>
        [LocalizableScreenName(nameof(Resources.FindImageOnScreen_Rectangles_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.FindImageOnScreen_Rectangles_Description), typeof(Resources))]
        [IsOut(true)]
        [Options(1)]
        public List<Rectangle> Rectangles { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public FindImageOnScreen() : this(null, null)
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="virtualScreen">Screenshot implementation instance.</param>
        /// <param name="imageMatcher">Image comparer implementation instance.</param>
        public FindImageOnScreen(IVirtualScreen virtualScreen, IImageMatcher imageMatcher) : base(virtualScreen, imageMatcher)
        {
        }

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            // Each call runs a fresh search. With no match, Result becomes the default empty
            // Rectangle rather than raising an error, and Rectangles becomes an empty list. Only
            // the output belonging to the chosen option is assigned, so the other keeps whatever
            // value it held before.
            if (optionID == 0) Result = GetMatchingScreenAreas().FirstOrDefault();
            else Rectangles = GetMatchingScreenAreas().ToList();
        }

        /// <summary>
        /// Gets representation of the option
        /// </summary>
        /// <param name="optionID">Id of the option</param>
        public override string GetRepresentation(int? optionID)
        {
            // Like Execute, this checks only for 0, so null and every other value get the
            // all-matches text.
            if (optionID == 0) return Resources.FindImageOnScreen_Representation_Option0;
            else return Resources.FindImageOnScreen_Representation_Option1;
        }
    }
}
