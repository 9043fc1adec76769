/*
 * Gathers the fixed English interface strings into get-only static properties, grouped by screen:
 * menus, load notes and errors, preview captions and tooltips, light smoothing, crop and resize,
 * and final-processing progress. Each getter returns the same literal every time and nothing is
 * formatted here, so a caller filling a {0} or {1} text through string.Format must pass at least
 * as many arguments as there are placeholders, or a FormatException is thrown.
 */
namespace DorveDex.Misc
{
    /// <summary>
    /// The program's English texts. Those with {0}, {1} are format strings: the placeholders are
    /// the ones their callers fill.
    /// </summary>
    public static class DynamicText
    {
        #region Input screen

        public static string TextMenuHelpManual { get { return "User Manual"; } }
        public static string TextMenuHelpAbout { get { return "About"; } }
        /// <summary>
        /// Ends with an ellipsis and takes no argument, unlike the error text that follows, which
        /// carries the failure as {0}.
        /// </summary>
        public static string TextGeneratingPreview { get { return "Generating preview..."; } }
        /// <summary>{0}: the error.</summary>
        public static string TextErrorBuildingPreview { get { return "The preview could not be built: {0}"; } }
        /// <summary>{0}: the most photos taken.</summary>
        public static string TextNoteNumPhotosLimited { get { return "Only {0} photos can be loaded at once."; } }
        /// <summary>
        /// These two notes carry no file name or reason, unlike the loading texts below that take
        /// {0} and {1}.
        /// </summary>
        public static string TextNoteUnsupportedImageFormat { get { return "This image format is not supported."; } }
        public static string TextNoteErrLoadingImage { get { return "The image could not be loaded."; } }
        /// <summary>{0}: the file name.</summary>
        public static string TextProgressLoadingImages { get { return "Loading {0}..."; } }
        /// <summary>{0}: the error.</summary>
        public static string TextErrorLoadingImages { get { return "The images could not be loaded: {0}"; } }
        /// <summary>
        /// Ends with a colon and no newline; each TextErrorLoadingSomeImagesReason entry starts
        /// with a newline, so appending one entry per file, such as "a.jpg: not supported", puts
        /// every file on its own line under this header.
        /// </summary>
        public static string TextErrorLoadingSomeImages { get { return "Some images could not be loaded:"; } }
        /// <summary>{0}: the file, {1}: the reason.</summary>
        public static string TextErrorLoadingSomeImagesReason { get { return "\n{0}: {1}"; } }
        /// <summary>
        /// Two wordings of one action, singular and plural; nothing here chooses between them.
        /// </summary>
        public static string TextResetAndLoadOtherForOneImage { get { return "Load another photo"; } }
        public static string TextResetAndLoadOtherForMultiImages { get { return "Load other photos"; } }

        #endregion

        #region Preview screen

        public static string TextEnhanced { get { return "Enhanced"; } }
        /// <summary>
        /// Show/Hide Settings and Show Original/Show Preview come as opposite pairs, so a caption
        /// that flips between them must be switched by its caller.
        /// </summary>
        public static string TextShowSettings { get { return "Show Settings"; } }
        public static string TextHideSettings { get { return "Hide Settings"; } }
        public static string TextShowOriginal { get { return "Show Original"; } }
        public static string TextShowPreview { get { return "Show Preview"; } }
        public static string TextPreview { get { return "Preview"; } }
        public static string TextThumbnails { get { return "Thumbnails"; } }
        public static string TextUnlisted { get { return "Unlisted"; } }
        public static string TextSavePreset { get { return "Save Preset..."; } }
        public static string TextLoadPreset { get { return "Load Preset..."; } }
        /// <summary>
        /// The first two tooltips tell the two preset sets apart; the rest describe single sliders,
        /// and several state what higher and lower values do.
        /// </summary>
        public static string TooltipPresetsBracketedPhotos { get { return "Presets for bracketed photos"; } }
        public static string TooltipPresetsSinglePhoto { get { return "Presets for a single photo"; } }
        public static string TooltipSldEnhancerStrength { get { return "Strength of the local contrast enhancement"; } }
        public static string TooltipSldEnhancerLuminosity { get { return "Brightens the shadows (higher) or darkens them (lower)"; } }
        public static string TooltipSldEnhancerMicrocontrast { get { return "Accentuates local details"; } }
        public static string TooltipSldCompressorCompression { get { return "Compresses the tonal range"; } }
        public static string TooltipSldCompressorContrast { get { return "Adapts the contrast to the image"; } }
        public static string TooltipSldCompressorTemperature { get { return "Makes the colours warmer (higher) or cooler (lower)"; } }
        public static string TooltipSldOptimizerLightingEffect { get { return "Makes the lighting look more natural (lower) or more pronounced (higher)"; } }

        #endregion

        #region Light smoothing

        /// <summary>
        /// Tooltips for the light smoothing control, which offers both a slider and a five-preset
        /// mode in its place.
        /// </summary>
        public static string TooltipEnhancerSmoothing { get { return "Smooths the lighting of the image"; } }
        public static string TooltipChkEnhancerLightMode { get { return "Choose the lighting among five presets instead of the slider"; } }
        public static string TooltipEnhancerSmoothingSlider { get { return "Higher values give a more natural look"; } }
        public static string TooltipEnhancerSmoothingLabel { get { return "Lighting presets, from surreal to natural"; } }

        #endregion

        #region Crop, straighten and resize

        /// <summary>
        /// The 4:3 in the fixed-ratio tooltip is literal text; it is not computed from any ratio
        /// used elsewhere.
        /// </summary>
        public static string TextConstrainToOriginal { get { return "Constrain to original ratio"; } }
        public static string TooltipCropFixedRatioMLS { get { return "Keeps the 4:3 ratio that listing services ask for"; } }
        public static string TextCropLabelRE { get { return "Crop"; } }
        /// <summary>
        /// The resize texts that follow all take width as {0} and height as {1}; the three
        /// low-resolution ones share one wording, so only those numbers tell them apart, e.g. 800
        /// and 600 give "Low resolution (800 x 600)".
        /// </summary>
        public static string TextCropStraightenLabel { get { return "Crop & Straighten"; } }
        /// <summary>{0}: width, {1}: height.</summary>
        public static string TextResizeOptionKeepOriginal { get { return "Original size ({0} x {1})"; } }
        /// <summary>{0}: width, {1}: height.</summary>
        public static string TextResizeOptionHalfSize { get { return "Half size ({0} x {1})"; } }
        /// <summary>{0}: width, {1}: height.</summary>
        public static string TextResizeLowRes1280 { get { return "Low resolution ({0} x {1})"; } }
        /// <summary>{0}: width, {1}: height.</summary>
        public static string TextResizeLowRes1024 { get { return "Low resolution ({0} x {1})"; } }
        /// <summary>{0}: width, {1}: height.</summary>
        public static string TextResizeLowRes800 { get { return "Low resolution ({0} x {1})"; } }

        #endregion

        #region Final processing progress

        /// <summary>
        /// Short stage names; the TextFinalProcessing texts below are full phrases and cover more
        /// stages, including RAW conversion, ghost removal and the HDR merge.
        /// </summary>
        public static string TextAlign { get { return "Aligning"; } }
        public static string TextReducingNoise { get { return "Reducing noise"; } }
        public static string TextToneMapping { get { return "Tone mapping"; } }
        public static string TextFusingImages { get { return "Fusing images"; } }
        public static string TextFinalProcessingRawConvert { get { return "Converting the RAW files"; } }
        public static string TextFinalProcessingAlignment { get { return "Aligning the photos"; } }
        public static string TextFinalProcessingReduceNoise { get { return "Reducing the noise of the photos"; } }
        public static string TextFinalProcessingDeghosting { get { return "Removing ghosts while merging to HDR"; } }
        public static string TextFinalProcessingMergeToHdr { get { return "Merging the photos to HDR"; } }
        public static string TextFinalProcessingTonemapping { get { return "Tone mapping the HDR image"; } }
        public static string TextFinalProcessingFusing { get { return "Fusing the photos"; } }

        #endregion
    }
}
