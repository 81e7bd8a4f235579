/*
 * Captures a bitmap of one desktop UI element, or of the whole screen when Element is blank, and
 * may write it to ImagePath before exposing it as the Picture output Result. Execute picks the
 * capture route from VisualDesktopProvider: UIA3 resolves the XPath against a FlaUI desktop root,
 * and MSAA asks the MSAA provider for a bitmap with its location. When saving, a feature flag
 * chooses between two routes. One encodes in memory with an encoder picked by GetEncoderInfo and a
 * clamped quality from GetEncoderParameters, then writes through IFileSystem. The other creates
 * the folder with System.IO and calls CaptureImage.ToFile.
 */
using VALVINOR.Core.Attributes;
using CodeContractor.FeatureManagement;
using FlaUI.Core.AutomationElements;
using FlaUI.Core.Capturing;
using FlaUI.UIA3;
using Images.Core;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Activities.Desktop.Core;
using VisualProvider.WindowsDesktop;
using Splat;
using VALVINOR.Extensions;
using Activities.Desktop.Properties;

namespace Activities.Desktop
{
    /// <summary>
    /// Activity for making screenshot.
    /// </summary>
    [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
    [LocalizableRepresentation(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Representation), typeof(Activities.Desktop.Properties.Resources))]
    [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Description), typeof(Activities.Desktop.Properties.Resources))]
    [Image(typeof(DoScreenshot), "Activities.Desktop.Icons.do_screenshot.svg")]
    [PathIndex(50,150)]
    [Tags(Constants.Tags.Windows)]
    public class DoScreenshot : DesktopUIBaseActivity
    {
        /// <summary>
        /// Starting value of Quality, so a new activity encodes at 80 unless the user changes it.
        /// </summary>
        private static readonly int _defaultQuality = 80;
        /// <summary>
        /// Lower clamp bound applied by GetEncoderParameters; a Quality of 0 or any negative number
        /// is raised to 1.
        /// </summary>
        private static readonly int _minAllowedQuality = 1;
        /// <summary>
        /// Upper clamp bound applied by GetEncoderParameters; a Quality of 150 is lowered to 100.
        /// </summary>
        private static readonly int _maxAllowedQuality = 100;
        /// <summary>
        /// Splitting a codec list such as "*.JPG;*.JPEG;*.JPE;*.JFIF" on both characters yields
        /// ".JPG", ".JPEG", ".JPE" and ".JFIF", which is the form Path.GetExtension returns once
        /// upper-cased.
        /// </summary>
        private static readonly char[] _filenameExtensionSeparator = new[] { '*', ';' };
        /// <summary>
        /// Searched for as a substring of each codec's extension list to find the fallback encoder
        /// when the path's extension matches no codec.
        /// </summary>
        private static readonly string _flauiDefaultFilenameExtensionCodec = "*.PNG";

        /// <summary>
        /// Kept out of serialized activity data; the FileSystem property fetches a replacement
        /// whenever the field is null.
        /// </summary>
        [System.Runtime.Serialization.IgnoreDataMember]
        private IFileSystem _fileSystem;

        /// <summary>
        /// Uses the real disk-backed file system.
        /// </summary>
        public DoScreenshot()
            : this(new FileSystem())
        {
        }

        /// <summary>
        /// The file system can be supplied, for example a mock in tests. Null is rejected at once
        /// rather than surfacing later during a save.
        /// </summary>
        public DoScreenshot(IFileSystem fileSystem)
            : base(runModeGetter: null)
        {
            _fileSystem = fileSystem 
                ?? throw new ArgumentNullException(nameof(fileSystem));
        }

        [LocalizableScreenName(nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_ScreenName), typeof(global::Desktop.Core.Properties.Resources))]
        [LocalizableDescription(nameof(global::Desktop.Core.Properties.Resources.VisualDesktopProvider_Description), typeof(global::Desktop.Core.Properties.Resources))]
        public Core.VisualDesktopProvider VisualDesktopProvider { get; set; }

        /// <summary>
        /// Element for making screenshot.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Element_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Element_Description), typeof(Activities.Desktop.Properties.Resources))]
        [VisualProviderConverter(typeof(WindowsVisualDesktopProviderConverter))]
        [PickerMode(VALVINOR.Recorder.RecorderOrPickerMode.PickerOnly)]
        public string Element { get; set; } = string.Empty;

        /// <summary>
        /// Path to save image.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_ImagePath_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_ImagePath_Description), typeof(Activities.Desktop.Properties.Resources))]
        [IsFilePathChooser(VALVINOR.Enums.FileType.Image)]
        public string ImagePath { get; set; } = string.Empty;

        /// <summary>
        /// Quality of image.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Quality_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Quality_Description), typeof(Activities.Desktop.Properties.Resources))]
        [IsRequired]
        public int Quality { get; set; } = _defaultQuality;

        /// <summary>
        /// Output property with result bitmap.
        /// </summary>
        [LocalizableScreenName(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Result_ScreenName), typeof(Activities.Desktop.Properties.Resources))]
        [LocalizableDescription(nameof(Activities.Desktop.Properties.Resources.DoScreenshot_Result_Description), typeof(Activities.Desktop.Properties.Resources))]
        [IsOut(true, false)]
        public Picture Result { get; set; }

        /// <summary>
        /// Returns the stored file system, or resolves one from the Splat locator and caches it in
        /// the field for later calls.
        /// </summary>
        private IFileSystem FileSystem 
            => _fileSystem ?? (_fileSystem = Locator.Current.GetRequiredService<IFileSystem>());

        /// <summary>
        /// Captures first, then optionally saves, then publishes Result, so Result is set only if
        /// capture and any save succeed.
        /// </summary>
        public override void Execute(int? optionID)
        {
            CaptureImage captureImage = null;
            // A blank or whitespace-only Element means no element lookup and a full-screen
            // capture.
            if (!string.IsNullOrWhiteSpace(Element))
            {
                switch (VisualDesktopProvider)
                {
                    case Core.VisualDesktopProvider.UIA3:
                        {
                            // The automation object is disposed at the end of this block, so the
                            // element is found, highlighted and captured inside it.
                            using (UIA3Automation uIA3Automation = new UIA3Automation())
                            {
                                // The XPath is evaluated from the desktop root; a null result
                                // means nothing matched and is turned into an error below.
                                AutomationElement captureElement = uIA3Automation.GetDesktop().FindFirstByXPath(Element);
                                if (captureElement == null)
                                {
                                    throw new InvalidOperationException(Activities.Desktop.Properties.Resources.DoScreenshot_ElementException);
                                }

                                // Highlighting happens only in a real Debug run with debug
                                // highlighting enabled. The returned value is not needed.
                                if (RunModeGetter.IsRun && RunModeGetter.RunMode == VALVINOR.Engine.RunMode.Debug && DebugHighliteInfo != null && DebugHighliteInfo.EnableHighliteOnDebug)
                                {
                                    _ = captureElement.DrawHighlight(true, System.Drawing.Color.DarkOrange, TimeSpan.FromMilliseconds(DebugHighliteInfo.HighlitingMilleconds));
                                }

                                // Captures the screen area covered by the found element.
                                captureImage = Capture.Element(captureElement);
                            }
                            break;
                        }
                    case Core.VisualDesktopProvider.MSAA:
                        {
                            WindowsDesktopProviderMSAA provider = new WindowsDesktopProviderMSAA();
                            // Blocks on the asynchronous lookup with a default cancellation token,
                            // so this search cannot be cancelled from here.
                            DesktopUIElementMSAA desktopUiElement = provider
                                .GetElementByXPathAsync(Element, default)
                                .GetAwaiter()
                                .GetResult();

                            // The two tuple items are passed unchanged into the CaptureImage
                            // constructor.
                            var result = desktopUiElement.GetBitmapWithLocation();
                            captureImage = new CaptureImage(result.Item1, result.Item2);
                            break;
                        }
                }
            }
            else
            {
                // Used when Element is blank: captures the full screen.
                captureImage = Capture.Screen();
            }

            if (!string.IsNullOrWhiteSpace(ImagePath))
            {
                // The new route encodes with an explicit encoder and quality and writes through
                // IFileSystem. The else branch uses System.IO directly and never reads Quality.
                if (RpaFeatureManager.Default.IsEnabled(Features.NEW_FILE_SYSTEM))
                {
                    // For a bare file name such as "shot.png" the directory part is empty, so no
                    // folder is created and the file goes to the current directory.
                    string directory = FileSystem.Path.GetDirectoryName(ImagePath);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        FileSystem.Directory.CreateDirectory(directory);
                    }

                    // For "report.JPG" this picks the JPEG encoder, and Quality 80 is passed
                    // through unchanged.
                    var encoder = GetEncoderInfo(ImagePath);
                    var encoderParameters = GetEncoderParameters(Quality);

                    // Encoding into memory first means the bytes reach disk only through the
                    // IFileSystem abstraction, not through Bitmap.Save opening a file itself.
                    using (var stream = new MemoryStream())
                    {
                        captureImage.Bitmap.Save(
                            stream: stream,
                            encoder: encoder,
                            encoderParams: encoderParameters
                        );
                        // Overwrites any existing file at ImagePath.
                        FileSystem.File.WriteAllBytes(ImagePath, stream.ToArray());
                    }
                }
                else
                {
                    // Same folder rule as the new route, but against the real disk.
                    string directory = System.IO.Path.GetDirectoryName(ImagePath);
                    if (!string.IsNullOrEmpty(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    captureImage.ToFile(ImagePath);
                }
            }

            // Wraps the captured bitmap whether or not it was saved.
            Result = new Picture(captureImage.Bitmap);
        }

        /// <summary>
        /// Matches the path's extension against each encoder's extension list and returns the first
        /// match. A path with no extension, or with one no encoder lists, gets the encoder whose
        /// list contains "*.PNG". If no such encoder exists, it gets the first encoder, and First
        /// throws if there are none.
        /// </summary>
        private static ImageCodecInfo GetEncoderInfo(string path)
        {
            var codecs = ImageCodecInfo.GetImageEncoders();
            // Upper-cased because encoder extension lists are written in capitals; "shot.jpg"
            // becomes ".JPG".
            var encoderExtension = System.IO.Path.GetExtension(path).ToUpper();
            if (!string.IsNullOrEmpty(encoderExtension))
            {
                foreach (var codec in codecs)
                {
                    // Codecs with no extension list are skipped rather than split.
                    if (codec.FilenameExtension is not null &&
                        codec.FilenameExtension
                        .Split(_filenameExtensionSeparator, StringSplitOptions.RemoveEmptyEntries)
                        .Contains(encoderExtension)
                       )
                    {
                        return codec;
                    }
                }
            }

            // A substring check on the raw list, unlike the split comparison above.
            var defaultEncoder = codecs.FirstOrDefault(
                codec => codec.FilenameExtension is not null &&
                         codec.FilenameExtension.Contains(_flauiDefaultFilenameExtensionCodec)
                );

            return defaultEncoder ?? codecs.First();
        }

        /// <summary>
        /// Clamps quality into 1..100 and wraps it as the single Encoder.Quality parameter; for
        /// example 0 becomes 1, 80 stays 80, and 250 becomes 100.
        /// </summary>
        private static EncoderParameters GetEncoderParameters(int quality)
        {
            // byte (1-100)
            long qualityAllowed = quality;
            if (qualityAllowed < _minAllowedQuality)
            {
                qualityAllowed = _minAllowedQuality;
            }

            if (qualityAllowed > _maxAllowedQuality)
            {
                qualityAllowed = _maxAllowedQuality;
            }

            EncoderParameters encoderParameters = new EncoderParameters(1);
            // The value is held as a long, so this overload of EncoderParameter is used.
            encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, qualityAllowed);
            return encoderParameters;
        }
    }
}
