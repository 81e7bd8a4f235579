/*
 * Produces a Picture either from an image file (option 0) or from a screenshot of a chosen screen
 * rectangle (option 1), and stores it in Result. File access goes through IFileSystem and capture
 * goes through IVirtualScreen. Both are taken from the constructor or, when null, resolved lazily
 * from Splat's Locator and cached. Execute rejects any other option, including null, while
 * GetRepresentation returns empty text for such options.
 */
using System;
using System.Drawing;
using System.IO.Abstractions;
using System.Runtime.Serialization;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Enums;
using Activities.Image.Properties;
using VALVINOR.Extensions;
using Images.Core;
using Splat;
using VALVINOR.Core.Attributes;

namespace Activities.Image
{
    /// <summary>
    /// Retrieve an image from a file or screen.
    /// </summary>
    [LocalizableScreenName(nameof(Resources.GetImage_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.GetImage_Description), typeof(Resources))]
    [Image(typeof(GetImage), "Activities.Image.Icons.get_image.svg")]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.GetImage_Option0), nameof(Resources.GetImage_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.GetImage_Option0_Description), nameof(Resources.GetImage_Option1_Description))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows, PlatformCompatibilityTypes.Wpf)]
    [SuggestedForFileTypes(nameof(FilePath), ".jpg", ".jpe", ".jpeg", ".png", ".bmp", ".tif", ".tiff")]
    [PathIndex(110, 10)]
    public class GetImage : ImageActivityBase
    {
        /// <summary>
        /// File path from which to get the image
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetImage_FilePath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetImage_FilePath_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.Source, "*.jpg", "*.jpe", "*.jpeg", "*.png", "*.bmp", "*.tif", "*.tiff")]
        public string FilePath { get; set; }

        /// <summary>
        /// Screen area to get the image
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetImage_Coordinates_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetImage_Coordinates_Description), typeof(Resources))]
        [IsRequired(true)]
        [Options(1)]
        public Rectangle Coordinates { get; set; } = new Rectangle(0, 0, 0, 0);

        /// <summary>
        /// The image obtained as a result of working with a file or screen
        /// </summary>
        [LocalizableScreenName(nameof(Resources.GetImage_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.GetImage_Result_Description), typeof(Resources))]
        [IsOut(true)]
        public Picture Result { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GetImage() : this(null, null)
        {
        }

        /// <summary>
        /// Constructor of method
        /// </summary>
        /// <param name="fileSystem">File service provider.</param>
        /// <param name="virtualScreen">Screenshot implementation instance.</param>
        public GetImage(IFileSystem fileSystem, IVirtualScreen virtualScreen)
        {
            // Either service may be null here, as the default constructor passes nulls; the
            // matching property below fills it on first use.
            _fileSystem = fileSystem;
            _virtualScreen = virtualScreen;
        }

        #region Dependencies

        /// <summary>
        /// Excluded from serialization, so after deserialization it is null until FileSystem
        /// resolves it.
        /// </summary>
        [IgnoreDataMember]
        private IFileSystem _fileSystem;

        [IgnoreDataMember]
        private IVirtualScreen _virtualScreen;

        /// <summary>
        /// Each property returns the injected service or resolves it once through Locator.Current
        /// and caches it in the backing field.
        /// </summary>
        private IFileSystem FileSystem => _fileSystem ?? (_fileSystem = Locator.Current.GetRequiredService<IFileSystem>());
        private IVirtualScreen VirtualScreen => _virtualScreen ?? (_virtualScreen = Locator.Current.GetRequiredService<IVirtualScreen>());
        #endregion

        /// <inheritdoc/>
        public override void Execute(int? optionID)
        {
            // A null optionID fails both this test and the next one, so it reaches the final else
            // and throws.
            if (optionID.HasValue && optionID == 0)
            {
                // Fails with a PropertyException naming FilePath before any file access is
                // attempted.
                PropertyException.ThrowIfNull(FilePath, nameof(FilePath));
                // Reads the entire file into memory in one call; the bytes are handed to Picture
                // unchanged.
                var imageByteArray = FileSystem.File.ReadAllBytes(FilePath);
                Result = new Picture(imageByteArray);
            }
            else if (optionID.HasValue && optionID == 1)
            {
                PropertyException.ThrowIfNull(Coordinates, nameof(Coordinates));
                // Rejects a rectangle with zero or negative width or height. The default
                // Rectangle(0, 0, 0, 0) fails here, so a size must be set before option 1 can run;
                // a 100x0 area, for example, throws ArgumentException.
                if (Coordinates.Width <= 0 || Coordinates.Height <= 0)
                {
                    throw new ArgumentException(Resources.GetImage_Exception_EmptyCoordinates);
                }
                // Captures only the given region, whereas the template search passes null to
                // capture the whole screen.
                Result = VirtualScreen.GetScreenshot(Coordinates);
            }
            else
            {
                // Any option other than 0 or 1, including null, ends up here.
                throw new ArgumentOutOfRangeException(nameof(optionID));
            }
        }

        /// <summary>
        /// Gets representation of the option
        /// </summary>
        /// <param name="optionID">Id of the option</param>
        public override string GetRepresentation(int? optionID)
        {
            if (optionID == 0) return Resources.GetImage_Representation_Option0;
            else if (optionID == 1) return Resources.GetImage_Representation_Option1;
            // Unknown options get empty text instead of an exception, unlike Execute.
            return "";
        }
    }
}
