/*
 * Collects every user-visible string as compile-time constants, grouped by where they appear:
 * names, step progress, errors, batch reports, exposure advice, preset labels and settings. A few
 * members compute their result. Two properties read the current thread's culture, one builds the
 * program title from the assembly version, and the method-name lookups map enum values to display
 * names and to file-safe short forms. All fields are const, so C# copies their values into the
 * callers when they are compiled. A caller in another assembly keeps the old text until it is
 * rebuilt.
 */
using System;
using System.Globalization;
using System.Reflection;

namespace Photomatix.Misc
{
    /// <summary>
    /// The texts the library and the program show, in English. A text with {n} is a format string
    /// that its callers fill; the progress view matches the words before {0}, so those words
    /// begin each such text.
    /// </summary>
    public static class LocalText
    {
        #region Language

        /// <summary>The user's language is German (the texts stay English).</summary>
        public static bool IsLanguageGerman
        {
            // TwoLetterISOLanguageName drops the region, so "de-DE", "de-AT" and "de-CH" all give
            // true. The culture is read again on each access, so a culture change on the calling
            // thread shows up on the next call.
            get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "de"; }
        }

        /// <summary>
        /// Works like the German check: any culture whose language part is "it", such as "it-CH",
        /// gives true.
        /// </summary>
        public static bool IsLanguageItalian
        {
            get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "it"; }
        }

        #endregion

        #region Names

        /// <summary>The program's name and version, with the build number when asked for.</summary>
        public static string GetApplicationNameWithFullVersion(bool withBuildNumber)
        {
            Version v = (Assembly.GetEntryAssembly() ?? typeof(LocalText).Assembly).GetName().Version;
            return "DorveDex " + v.ToString(withBuildNumber ? 4 : 3);
        }

        /// <summary>
        /// Any value besides the four listed, including a none or unknown value, is named "No tone
        /// mapping".
        /// </summary>
        public static string GetMethodName(EToneMappingMethod method)
        {
            switch (method)
            {
                case EToneMappingMethod.DetailsEnhancer: return "Details Enhancer";
                case EToneMappingMethod.ToneCompressor: return "Tone Compressor";
                case EToneMappingMethod.ContrastOptimizer: return "Contrast Optimizer";
                case EToneMappingMethod.ToneBalancer: return "Tone Balancer";
                default: return "No tone mapping";
            }
        }

        /// <summary>
        /// Every member without its own case is named "Fusion/Wrap". A blending type added later
        /// shows that name until it gets a case here.
        /// </summary>
        public static string GetMethodName(EBlendingType method)
        {
            switch (method)
            {
                case EBlendingType.AdjustedNoBlur: return "Fusion/Natural";
                case EBlendingType.Intensive: return "Fusion/Intensive";
                case EBlendingType.HighSpeedPreview: return "Fusion/Auto";
                case EBlendingType.TwoImagesMixing: return "Fusion/2 Images";
                case EBlendingType.MertensNoAlign: return "Average";
                case EBlendingType.ExposureFusionWithNaturalBoost: return "Fusion/Interior";
                default: return "Fusion/Wrap";
            }
        }

        /// <summary>The method's name as file names use it.</summary>
        public static string GetMethodNameShort(EToneMappingMethod method)
        {
            // Only spaces are removed: "Details Enhancer" becomes "DetailsEnhancer" and "No tone
            // mapping" becomes "Notonemapping".
            return GetMethodName(method).Replace(" ", "");
        }

        public static string GetMethodNameShort(EBlendingType method)
        {
            // Slashes are removed as well, since a "/" in a file name would read as a folder
            // separator. For example, "Fusion/Natural" becomes "FusionNatural", while "Average"
            // stays as it is.
            return GetMethodName(method).Replace(" ", "").Replace("/", "");
        }

        /// <summary>
        /// Same text as the name given for MertensNoAlign above. The two are separate values, so
        /// editing one leaves the other unchanged.
        /// </summary>
        public const string TextTxtAve = "Average";
        /// <summary>
        /// Label for the file-dialog filter that lists every supported extension at once.
        /// </summary>
        public const string TextAllImagesExtensionLabel = "All supported images";

        #endregion

        #region Progress

        /// <summary>
        /// Step texts without a placeholder are shown as written. The "on {0}" and "with {0}" forms
        /// take the name of one image or method.
        /// </summary>
        public const string TextTxtLoad2 = "Loading images...";
        /// <summary>
        /// {0} takes the raw file's name. For example, "IMG_1.cr2" reads "Converting raw file
        /// IMG_1.cr2...".
        /// </summary>
        public const string TextTxtLoad3 = "Converting raw file {0}...";
        public const string TextTxtAlign = "Aligning images...";
        public const string TextTxtCombiHdr = "Merging to HDR...";
        public const string TextHdrProcessingDetectGhosts = "Detecting ghosts...";
        public const string TextTxtReduceCA = "Reducing chromatic aberrations...";
        public const string TextTxtReduceNoise = "Reducing noise...";
        public const string TextTxtLensCorrection = "Correcting lens distortion...";
        public const string TextTxtGenerateExposures = "Generating exposures...";
        /// <summary>
        /// The per-image forms of the chromatic aberration, noise and lens steps. For example,
        /// "a.tif" reads "Reducing noise on a.tif...".
        /// </summary>
        public const string TextReducingCAOnImage = "Reducing chromatic aberrations on {0}...";
        public const string TextReducingNoiseOnImage = "Reducing noise on {0}...";
        public const string TextLensCorrectingImage = "Correcting lens distortion on {0}...";
        /// <summary>
        /// With GetMethodName(EToneMappingMethod.ToneBalancer) this reads "Tone mapping with Tone
        /// Balancer...". With GetMethodName(EBlendingType.Intensive), the text below reads "Fusing
        /// exposures with Fusion/Intensive...".
        /// </summary>
        public const string TextToneMappingProcessingStatus = "Tone mapping with {0}...";
        public const string TextBlendingProcessingStatus = "Fusing exposures with {0}...";

        #endregion

        #region Errors

        /// <summary>
        /// Error messages shown as they stand, except the lens-camera, photo-count, bit-depth and
        /// export texts, which take arguments.
        /// </summary>
        public const string TextMsgErrBadFileType = "This file type is not supported.";
        public const string TextMsgErrDim = "The images don't all have the same size.";
        public const string TextMsgErrProcessNoImages = "There are no images to process.";
        public const string TextMsgErrLensCorrectionNoCamera = "The camera model is missing from the image's metadata.";
        /// <summary>
        /// {0} takes the camera model read from the metadata. For example, "X100" reads "No lens
        /// correction is known for the camera X100.".
        /// </summary>
        public const string TextMsgErrLensCorrectionCantFindCamera = "No lens correction is known for the camera {0}.";
        public const string TextMsgErrLensCorrectionNoDatabase = "The lens correction data can't be found.";
        /// <summary>
        /// ProcessException uses this text for the OutOfMemory return code, and so do the
        /// chromatic-aberration and noise out-of-memory exceptions.
        /// </summary>
        public const string TextMsgOutOfMemory = "There is not enough memory to process the images.";
        public const string TextMsgOutOfMemCombine = "There is not enough memory to merge the images.";
        /// <summary>
        /// Used by the deghosting out-of-memory exception, which is why it suggests running again
        /// without ghost removal.
        /// </summary>
        public const string TextMsgOutOfMemoryDeghosting = "There is not enough memory to remove ghosts. Try without ghost removal.";
        public const string TextMsgOutOfMemoryRawPhotos = "Converting the raw files to TIFF first needs less memory.";
        /// <summary>
        /// {0} takes a photo count. For example, 8 reads "Try with fewer than 8 photos.".
        /// </summary>
        public const string TextMsgOutOfMemoryTooManyPhotos = "Try with fewer than {0} photos.";
        /// <summary>
        /// {0} takes a file type name. For example, "TIFF" reads "Saving the TIFF files in 8 bits
        /// first needs less memory.".
        /// </summary>
        public const string TextMsgOutOfMemory16bitDepth = "Saving the {0} files in 8 bits first needs less memory.";
        /// <summary>
        /// The placeholders are out of order. {0} is the folder, {1} the program and {2} the
        /// setting, so the arguments go folder, program, setting even though the program appears
        /// first in the sentence.
        /// </summary>
        public const string TextExportProgramNotFound = "The program {1} was not found in {0}. Check the path set for {2}.";

        #endregion

        #region Batch

        /// <summary>
        /// {0} takes a count and {1} a name that ends with an ellipsis. For example, 3 and
        /// "IMG_1.cr2" read "Converting 3 raw files (IMG_1.cr2...)...". The loading, aligning,
        /// noise and merging texts below follow the same pattern.
        /// </summary>
        public const string TextTxtRaw = "Converting {0} raw files ({1}...)...";
        public const string TextMsgBatchLoading = "Loading {0} images ({1}...)...";
        public const string TextMsgBatchAlign = "Aligning {0} images ({1}...)...";
        public const string TextMsgBatchReducingNoise = "Reducing noise on {0} images ({1}...)...";
        public const string TextMsgBatchStripHdri = "Merging {0} images to HDR in strips ({1}...)...";
        public const string TextMsgBatchHdri = "Merging {0} images to HDR ({1}...)...";
        /// <summary>
        /// {0} takes the strip being processed. For example, 2 reads "Processing strip 2...".
        /// </summary>
        public const string TextMsgBatchStripProcess = "Processing strip {0}...";
        public const string TextMsgBatchProcessingWith = "Processing with {0}...";
        public const string TextMsgBatchProcessingWithPreset = "Processing with the preset {0}...";
        /// <summary>
        /// {0} takes the output location and ends the sentence without a full stop. A folder path
        /// therefore is not followed by a dot that could be read as part of it.
        /// </summary>
        public const string TextMsgBatchEnd = "Batch finished. The results are in {0}";
        /// <summary>
        /// The three ways a batch can end: finished without output, stopped by an error, or stopped
        /// on request.
        /// </summary>
        public const string TextMsgBatchEndNoOutput = "Batch finished, but no image was written.";
        public const string TextMsgBatchEnderror = "The batch stopped on an error.";
        public const string TextMsgBatchStop = "The batch was stopped.";
        public const string TextMsgBatchErrCode = "Error";
        /// <summary>
        /// Three texts about strip processing: alignment is skipped, JPEG input is refused, and a
        /// request to align is refused.
        /// </summary>
        public const string TextMsgBatchWarnStripAlign = "Images are not aligned when processed in strips.";
        public const string TextMsgBatchStripJpeg = "JPEG files can't be processed in strips.";
        public const string TextMsgBatchStripAlignErr = "Images processed in strips can't be aligned.";
        public const string TextMsgBatchErrev = "The exposure values of the images can't be determined.";
        public const string TextMsgBatchErrinfo = "The image information can't be read.";
        public const string TextMsgBatchErrload = "An image can't be loaded.";
        /// <summary>
        /// Same wording as the single-set size error above, but a separate value, so the batch text
        /// can change on its own.
        /// </summary>
        public const string TextMsgBatchErrsize = "The images don't all have the same size.";
        public const string TextMsgBatchErrcomp = "This compression is not supported.";
        public const string TextMsgBatchErrzip = "Compressed files are not supported.";
        public const string TextMsgBatchRaw2 = "A raw file can't be converted.";
        public const string TextMsgBatchChan = "The images don't all have the same number of channels.";
        public const string TextMsgBatchDepth = "The images don't all have the same bit depth.";
        /// <summary>
        /// {0} takes the mask's image count and {1} the set's size. For example, 5 and 3 read "The
        /// ghost mask covers 5 images, but the set has only 3.".
        /// </summary>
        public const string TextMsgBatchErrTooManyMaskImgs = "The ghost mask covers {0} images, but the set has only {1}.";
        public const string TextMsgOutOfMemoryBatch = "There is not enough memory to process this set.";
        /// <summary>
        /// The three batch out-of-memory texts range from a plain message, to a suggestion to use
        /// strips, to a suggestion to convert to TIFF first and then use strips.
        /// </summary>
        public const string TextMsgOutOfMemoryBatchUseStrip = "There is not enough memory to process this set. Try processing in strips.";
        public const string TextMsgOutOfMemoryBatchConvertUseStrip = "There is not enough memory to process this set. Try converting the images to TIFF and processing in strips.";
        public const string TextUnsupportedDNGBatch = "This DNG file is not supported.";
        /// <summary>
        /// {0} takes the image and {1}x{2} its new width and height. For example, ("a.tif", 4000,
        /// 3000) reads "Cropping a.tif to 4000x3000.".
        /// </summary>
        public const string TextBatchReportApplySmallestCrop = "Cropping {0} to {1}x{2}.";
        /// <summary>
        /// {0} names the set and {1} takes the reason, such as an exception's message.
        /// </summary>
        public const string TextBatchPreviewErrorProcessingSet = "The set of {0} can't be processed: {1}";
        /// <summary>
        /// {0} takes the source file and {1} the target. For example, ("a.cr2", "TIFF") reads
        /// "Converting a.cr2 to TIFF...".
        /// </summary>
        public const string TextMsgConvConv = "Converting {0} to {1}...";

        #endregion

        #region Exposure report

        /// <summary>
        /// The opening line of the exposure advice. The sentences after it cover spacing, changes
        /// in aperture or ISO, how well the brightest photo covers the shadows, and how well the
        /// darkest photo covers the highlights.
        /// </summary>
        public const string TextExposureReportFirstSentence = "About the exposures of these photos:";
        public const string TextExposureReportSpacingTooLarge = "The exposures are far apart; a spacing of 2 EV or less gives a better merge.";
        public const string TextExposureReportSpacingTooNarrow = "The exposures are close together; fewer photos with a wider spacing would do.";
        public const string TextExposureReportApertureChanged = "The aperture changes between the photos; bracket with the shutter speed instead.";
        public const string TextExposureReportIsoChanged = "The ISO changes between the photos; bracket with the shutter speed instead.";
        /// <summary>
        /// {0} takes the ISO value. For example, 1600 reads "The photos were taken at ISO 1600,
        /// which adds noise.".
        /// </summary>
        public const string TextExposureReportIsoTooHigh = "The photos were taken at ISO {0}, which adds noise.";
        public const string TextExposureReportMostOverGood = "The brightest photo shows the shadows well.";
        public const string TextExposureReportMostOverNotDarkEnough = "The brightest photo may not show the darkest areas well.";
        public const string TextExposureReportMostOverMayNotCover = "The brightest photo does not show the shadows well.";
        public const string TextExposureReportIfTooDarkAddMore = "If the shadows look too dark, add a brighter photo.";
        public const string TextExposureReportIfTooDarkOrISO400 = "If the shadows look too dark, add a brighter photo or raise the ISO to 400.";
        public const string TextExposureReportIncreaseISO = "Raise the ISO or add a brighter photo.";
        public const string TextExposureReportBetterAddOver = "It is better to add a brighter photo.";
        public const string TextExposureReportMostUnderGood = "The darkest photo shows the highlights well.";
        public const string TextExposureReportMostUnderNotLightEnough = "The darkest photo may not show the brightest areas well.";
        public const string TextExposureReportBrightNotCovered = "The brightest areas are not shown well; add a darker photo.";
        /// <summary>
        /// Single and Multi come in pairs that differ only in number. The choice between them
        /// depends on whether one or several of the darkest photos are meant.
        /// </summary>
        public const string TextExposureReportUnderQuiteDarkSingle = "The darkest photo is quite dark.";
        public const string TextExposureReportUnderQuiteDarkMulti = "The darkest photos are quite dark.";
        public const string TextExposureReportUnderTooDarkSingle = "The darkest photo is too dark and adds little.";
        public const string TextExposureReportUnderTooDarkMulti = "The darkest photos are too dark and add little.";

        #endregion

        #region Presets

        /// <summary>
        /// Names of the built-in preset groups. Each name is an independent constant.
        /// </summary>
        public const string TextBuiltinPresetsShortList = "Short List";
        public const string TextBuiltinPresetsRealistic = "Realistic";
        public const string TextBuiltinPresetsArchitecture = "Architecture";
        public const string TextBuiltinPresetsArtistic = "Artistic";
        public const string TextBuiltinPresetsBlackAndWhite = "Black and White";
        public const string TextBuiltinPresetsContrastOptimizer = "Contrast Optimizer";
        public const string TextBuiltinPresetsDetailsEnhancer = "Details Enhancer";
        public const string TextBuiltinPresetsExposureFusion = "Exposure Fusion";
        public const string TextBuiltinPresetsToneBalancer = "Tone Balancer";
        public const string TextBuiltinPresetsToneCompressor = "Tone Compressor";

        /// <summary>
        /// Thumbnail labels for the presets. Several labels repeat a text used elsewhere, such as
        /// "Realistic", "Architecture" and "Black and White". The constant, not the visible text,
        /// is what tells them apart.
        /// </summary>
        public const string TextPresetThumbnailsEnhancerDefault = "Detailed";
        public const string TextPresetThumbnailsContrastOptimizerDefault = "Balanced";
        public const string TextPresetThumbnailsToneBalancerDefault = "Realistic";
        public const string TextPresetThumbnailsCompressorDefault = "Compressed";
        public const string TextPresetThumbnailsFusionDefault = "Natural";
        public const string TextPresetThumbnailsFusionAuto = "Auto";
        public const string TextPresetThumbnailsFusionAdjusted = "Adjusted";
        public const string TextPresetThumbnailsFusionMonochromeNatural = "Monochrome Natural";
        public const string TextPresetThumbnailsEnhancerPainterly = "Painterly";
        public const string TextPresetThumbnailsEnhancerPainterly2 = "Painterly 2";
        public const string TextPresetThumbnailsEnhancerPainterly3 = "Painterly 3";
        public const string TextPresetThumbnailsEnhancerPainterly4 = "Painterly 4";
        public const string TextPresetThumbnailsEnhancerPainterly5 = "Painterly 5";
        public const string TextPresetThumbnailsOptimizerVibrant = "Vibrant";
        public const string TextPresetThumbnailsEnhancerSurreal = "Surreal";
        public const string TextPresetThumbnailsEnhancerSurreal2 = "Surreal 2";
        public const string TextPresetThumbnailsEnhancerGrunge = "Grunge";
        public const string TextPresetThumbnailsEnhancerGrunge2 = "Grunge 2";
        public const string TextPresetThumbnailsEnhancerCreative = "Creative";
        public const string TextPresetThumbnailsEnhancerCreative2 = "Creative 2";
        public const string TextPresetThumbnailsEnhancerCreative3 = "Creative 3";
        public const string TextPresetThumbnailsEnhancerEnhanced = "Enhanced";
        public const string TextPresetThumbnailsOptimizerEnhanced2 = "Enhanced 2";
        public const string TextPresetThumbnailsToneBalancerRealistic2 = "Realistic 2";
        public const string TextPresetThumbnailsEnhancerSoft = "Soft";
        public const string TextPresetThumbnailsEnhancerSoft2 = "Soft 2";
        public const string TextPresetThumbnailsEnhancerSoft3 = "Soft 3";
        public const string TextPresetThumbnailsEnhancerSoft4 = "Soft 4";
        public const string TextPresetThumbnailsEnhancerSmooth = "Smooth Skies";
        public const string TextPresetThumbnailsEnhancerSmooth2 = "Smooth Skies 2";
        public const string TextPresetThumbnailsCompressorDeep = "Deep";
        public const string TextPresetThumbnailsToneBalancerVibrant2 = "Vibrant 2";
        public const string TextPresetThumbnailsEnhancerBlackAndWhite = "Black and White";
        public const string TextPresetThumbnailsEnhancerBlackAndWhite2 = "Black and White 2";
        public const string TextPresetThumbnailsOptimizerBlackAndWhite3 = "Black and White 3";
        public const string TextPresetThumbnailsToneBalancerRealisticBW = "Realistic Black and White";
        public const string TextPresetThumbnailsCompressorMonochromePhotographic = "Monochrome Photographic";
        public const string TextPresetThumbnailsEnhancerMonochromeArtistic = "Monochrome Artistic";
        /// <summary>
        /// The "Interior" label sits under a Realistic name, in line with the "Fusion/Interior"
        /// blending name above.
        /// </summary>
        public const string TextPresetThumbnailsRealisticDefault = "Interior";
        public const string TextPresetThumbnailsRealisticInterior2 = "Interior 2";
        public const string TextPresetThumbnailsContrastOptimizerArchitecture = "Architecture";
        public const string TextPresetThumbnailsEnhancerArchitecture2 = "Architecture 2";
        public const string TextPresetThumbnailsToneBalancerArchitecture3 = "Architecture 3";

        /// <summary>
        /// The photogrammetry set reuses labels from the main set under its own constants, so
        /// renaming one set leaves the other as it is.
        /// </summary>
        public const string TextPresetThumbnailsPhotogrammetryEnhancerDefault = "Detailed";
        public const string TextPresetThumbnailsPhotogrammetryFusionDefault = "Natural";
        public const string TextPresetThumbnailsPhotogrammetryContrastOptimizerDefault = "Balanced";
        public const string TextPresetThumbnailsPhotogrammetryToneBalancerDefault = "Realistic";
        public const string TextPresetThumbnailsPhotogrammetryCompressorDefault = "Compressed";
        public const string TextPresetThumbnailsPhotogrammetryEnhancerEnhanced = "Enhanced";
        public const string TextPresetThumbnailsPhotogrammetryFusionIntensive = "Intensive";
        public const string TextPresetThumbnailsPhotogrammetryOptimizerEnhanced2 = "Enhanced 2";
        public const string TextPresetThumbnailsPhotogrammetryEnhancerPainterly = "Painterly";
        public const string TextPresetThumbnailsPhotogrammetryRealisticInterior2 = "Interior 2";
        public const string TextPresetThumbnailsPhotogrammetryOptimizerVibrant = "Vibrant";
        public const string TextPresetThumbnailsPhotogrammetryAverage = "Average";
        public const string TextPresetThumbnailsPhotogrammetryEnhancerBlackAndWhite = "Black and White";

        #endregion

        #region Settings

        /// <summary>
        /// Entries of the white balance list, with "As Shot" first and "Custom" last.
        /// </summary>
        public const string TextCmbWbAsshot = "As Shot";
        public const string TextCmbWbAuto = "Auto";
        public const string TextCmbWbDaylight = "Daylight";
        public const string TextCmbWbCloudy = "Cloudy";
        public const string TextCmbWbShade = "Shade";
        public const string TextCmbWbTungsten = "Tungsten";
        public const string TextCmbWbFluo = "Fluorescent";
        public const string TextCmbWbCustom = "Custom";

        /// <summary>
        /// Slider and check box labels: sharpness, the highlight and shadow sliders, and the
        /// lighting-effects toggle.
        /// </summary>
        public const string TextEFC_SliderSharpness = "Sharpness";
        public const string TextRealisticHL = "Highlights";
        public const string TextRealisticSH = "Shadows";
        public const string TextUnCheckedLightingLabel = "Lighting effects";

        /// <summary>
        /// Tool tips for the adjustment sliders. Several say what raising or lowering the value
        /// does, which keeps them tied to each slider's direction.
        /// </summary>
        public const string TextToolTipAdjustAccentuation = "Strengthens the local contrast.";
        public const string TextToolTipAdjustBlendingPoint = "Moves the blend towards the darker or the brighter exposures.";
        public const string TextToolTipAdjustSaturation = "Sets the colour saturation.";
        public const string TextToolTipAdjustSharpness = "Sharpens the details; high values can show noise and halos.";
        public const string TextToolTipRealisticMidtone = "Sets the contrast of the midtones.";
        public const string TextTooltipColorSaturationAll = "Sets the saturation of all colours.";
        public const string TextTooltipColorBrightness = "Sets the brightness.";
        public const string TextTooltipContrastOptimizerStrength = "Sets how strongly the contrast is optimized.";
        public const string TextTooltipContrastOptimizerToneCompression = "Compresses the tones: higher values brighten the shadows and darken the highlights.";
        public const string TextTooltipContrastOptimizerMidtone = "Sets the contrast of the midtones.";
        public const string TextTooltipToneBalancerStrength = "Sets how strongly the tones are balanced.";
        public const string TextTooltipToneBalancerLighting = "Sets the lighting: lower values look more natural.";
        public const string TextTooltipToneBalancerBrightnessBoost = "Brightens the image.";

        #endregion
    }
}
