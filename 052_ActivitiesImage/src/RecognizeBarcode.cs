/*
 * Reads barcodes from an image and stores every decoded result in Result. Option 0 loads the
 * picture from the file at ImagePath; any other option, including null, uses the Target picture as
 * given. ImageScale is validated first. Formats (a flags value, All by default), Autorotate and
 * ImageScale are then passed to PictureOperations.FindAllBarcodes. The class is marked as
 * supported on Windows only.
 */
using System.Collections.Generic;
using System.Runtime.Versioning;
using VALVINOR;
using VALVINOR.Core;
using VALVINOR.Enums;
using Activities.Image.Properties;
using Images.Core;
using Images.Core.Entities;
using Images.Core.Enums;
using VALVINOR.Core.Attributes;

namespace Activities.Image
{
    /// <summary>
    /// Finding data in the barcode
    /// </summary>
    [LocalizableScreenName(nameof(Resources.RecognizeBarcode_ScreenName), typeof(Resources))]
    [LocalizableDescription(nameof(Resources.RecognizeBarcode_Description), typeof(Resources))]
    [Image(typeof(RecognizeBarcode), "Activities.Image.Icons.recognize_barcode.svg")]
    [LocalizableOptionList(typeof(Resources), nameof(Resources.RecognizeBarcode_Option0), nameof(Resources.RecognizeBarcode_Option1))]
    [LocalizableOptionsDescriptions(typeof(Resources), nameof(Resources.RecognizeBarcode_Option0_Description), nameof(Resources.RecognizeBarcode_Option1_Description))]
    [PlatformCompatibility(PlatformCompatibilityTypes.Windows)]
    [SupportedOSPlatform("windows")]
    [SuggestedForFileTypes(nameof(ImagePath), ".jpg", ".jpe", ".jpeg", ".png", ".bmp", ".tif", ".tiff")]
    [PathIndex(110, 60)]
    public class RecognizeBarcode : ImageActivityBase
    {
        /// <summary>
        /// Picture path with barcode field
        /// </summary>
        [LocalizableScreenName(nameof(Resources.RecognizeBarcode_ImagePath_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.RecognizeBarcode_ImagePath_Description), typeof(Resources))]
        [Options(0)]
        [IsRequired(true)]
        [IsFilePathChooser(FileType.Source, "*.jpg", "*.jpe", "*.jpeg", "*.png", "*.bmp", "*.tif", "*.tiff")]
        public string ImagePath { get; set; }

        /// <summary>
        /// Picture as an image with a barcode field
        /// </summary>
        [LocalizableScreenName(nameof(Resources.RecognizeBarcode_Target_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.RecognizeBarcode_Target_Description), typeof(Resources))]
        [Options(1)]
        [IsImageChooser(true)]
        [IsRequired(true)]
        public Picture Target { get; set; }
        
        /// <summary>
        /// Collection of entities with recognized barcode data
        /// </summary>
        [LocalizableScreenName(nameof(Resources.RecognizeBarcode_Result_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.RecognizeBarcode_Result_Description), typeof(Resources))]
        [IsOut(true)]
        public List<BarcodeScannerResult> Result { get; set; }

        /// <summary>
        /// Autorotate barcode reader property
        /// </summary>
        [LocalizableScreenName(nameof(Resources.RecognizeBarcode_Autorotate_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.RecognizeBarcode_Autorotate_Description), typeof(Resources))]
        public bool Autorotate { get; set; } = true;

        /// <summary>
        /// Flags of recognized barcode formats
        /// </summary>
        [LocalizableScreenName(nameof(Resources.RecognizeBarcode_Formats_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.RecognizeBarcode_Formats_Description), typeof(Resources))]
        [IsMultipleEnumOptionsPicker(true)]
        public BarcodeFormat Formats { get; set; } = BarcodeFormat.All;

        /// <summary>
        /// Barcode reading speed
        /// </summary>
        [LocalizableScreenName(nameof(Resources.RecognizeBarcode_ImageScale_ScreenName), typeof(Resources))]
        [LocalizableDescription(nameof(Resources.RecognizeBarcode_ImageScale_Description), typeof(Resources))]
        public int ImageScale { get; set; } = 100;

        /// <summary>
        /// Default constructor.
        /// </summary>
        public RecognizeBarcode()
        {
        }

        /// <inheritdoc />
        public override void Execute(int? optionID)
        {
            // The check runs before any image is loaded, so a scale of 0 or below fails without
            // touching the file; no upper bound is enforced here.
            if (ImageScale <= 0)
            {
                // The PropertyException names ImageScale so the failing property can be
                // identified.
                throw new PropertyException(nameof(ImageScale), "Значение масштаба изображения должно быть больше 0");
            }

            Picture picture;
            // Only the value 0 selects the file path; null and every other value fall through to
            // Target.
            if (optionID == 0)
            {
                // ImagePath is passed to CreateFromFile without a null check in this method.
                picture = PictureOperations.CreateFromFile(ImagePath);
            }
            else
            {
                // The Target picture is used as it is, with no null check in this method.
                picture = Target;
            }

            // Replaces Result on each run with the list returned for this picture and these
            // settings. The defaults pass scale 100, all formats and autorotation on.
            Result = PictureOperations.FindAllBarcodes(picture, Formats, Autorotate, ImageScale);
        }

        /// <summary>
        /// Gets representation of the option
        /// </summary>
        /// <param name="optionID">Id of the option</param>
        public override string GetRepresentation(int? optionID)
        {
            // Splits on 0 versus everything else, matching the branch Execute takes.
            if (optionID == 0) return Resources.RecognizeBarcode_Representation_Option0;
            else return Resources.RecognizeBarcode_Representation_Option1;
        }
    }
}
