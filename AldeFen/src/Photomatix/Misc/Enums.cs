// The enumerations shared by the library and the program. Several files name one value
// differently (the loaders' names, the batch names, the preview pieces' names); each such name is
// a member here with that one value, so every caller's test holds.
namespace Photomatix.Misc
{
    /// <summary>Image file formats, as files, loaders and savers name them.</summary>
    public enum EImageFormatType
    {
        UNKNOWN = 0, Unrecognized = 0, None = 0,
        JPEG = 1, JpegByIJL = 1, Jpeg = 1, JPG = 1, JPEGImage = 1,
        /// <summary>8- and 16-bit TIFF.</summary>
        TIFF8 = 2, TiffByLibTiff = 2, Tiff8 = 2, TIFF = 2, Tiff = 2, TiffImage = 2,
        PSD16 = 3, PsdByPsd = 3, Psd = 3, PhShopImage = 3,
        PSD32 = 4,
        JpegPsdByPsd = 5,
        /// <summary>Radiance RGBE, also the in-memory form of a merged HDR.</summary>
        HDR = 6, Radiance = 6, Rgbe = 6, HdrSource = 6,
        EXR = 7, ExrByMne = 7, Openexr = 7,
        TIFF32 = 8, TIFF_32 = 8,
        RAW = 9, DngByLibRaw = 9, Raw = 9, FormatRaw64 = 9,
        /// <summary>Floating-point DNG, read and written.</summary>
        RAW_FLOAT = 10, Raw16PpmByLibRaw = 10, Dng32 = 10, DNG_32 = 10,
        /// <summary>Half-float DNG.</summary>
        Dng16 = 11,
        DRDNG = 12, DNG = 12,
        BMP = 13, BmpByWin = 13,
        PNG = 14,
        ProphotoTIFF = 15,
        /// <summary>A reduced copy of a raw photo, already converted: not a raw file itself.</summary>
        RawImage = 16,
        FromatSynthetic = 17
    }

    public enum EPhotoImageType
    {
        Source = 0,
        Image = 1,
        HDR = 2
    }

    /// <summary>Output colour spaces; the number is the one the engine and the Radiance header use.</summary>
    public enum EColorProfile
    {
        Raw = 0,
        AdobeRGB = 1,
        sRGB = 2,
        ProPhoto = 3
    }

    /// <summary>The colour space numbers as the batch settings store them.</summary>
    public enum EColorSpaceType
    {
        sRGB = EColorProfile.sRGB
    }

    /// <summary>
    /// Kinds of document that are tone mapped: 0 is the 32-bit RGBE image, 1 and 2 the 16-bit
    /// documents, then the 8-bit one.
    /// </summary>
    public enum EHdrDocumentType
    {
        ERadianceRgbeDocument = 0, Hdr = 0, hdr32 = 0,
        EOpenExrDocument = 1, Openexr = 1,
        ETiffDocument = 2, hdr16 = 2, LDR_16BITS = 2,
        ldr = 3,
        Multi = 4
    }

    /// <summary>The four tone-mapping methods (1 to 4); 0 is none.</summary>
    public enum EToneMappingMethod
    {
        NoToneMapping = 0,
        DetailsEnhancer = 1, Details = 1, DetailsEnhancerTM = 1, TONEMAPPING_DETAIL_ENHANCE = 1,
        NaturalRealEstate = 1, Original = 1,
        ToneCompressor = 2, Compressor = 2, Fusion = 2, Tones = 2, Contrast = 2,
        ToneCompressorTM = 2, TONEMAPPING_TONE_COMPRESS = 2,
        ContrastOptimizer = 3, FusionEnhance = 3, ColorChroma = 3, TonedDown = 3,
        ContrastOptimizerTM = 3, TONEMAPPING_CONTRAST_OPTIMIZER = 3,
        ToneBalancer = 4, FineTuning = 4, Balance = 4, Tradition = 4, TONEMAPPING_TONE_BALANCER = 4
    }

    /// <summary>
    /// Method numbers of the settings files: below AlignHDR the tone-mapping methods, from it on
    /// the exposure fusion methods whose settings are kept in files.
    /// </summary>
    public enum EMethod
    {
        NONE = 0,
        DetailsEnhancer = EToneMappingMethod.DetailsEnhancer,
        Fusion = EToneMappingMethod.ToneCompressor,
        TonemapHighkeyDesaturated = EToneMappingMethod.ContrastOptimizer,
        BWTonemap = EToneMappingMethod.ToneBalancer,
        AlignHDR = EBlendingType.AdjustedNoBlur,
        Blending = EBlendingType.Intensive,
        HDRAlign = EBlendingType.HighSpeedPreview,
        HDRBlending = EBlendingType.ExposureFusionWithNaturalBoost
    }

    /// <summary>
    /// The exposure fusion methods, numbered from 10 after the tone-mapping ones; the execution
    /// names (MultiSpeed, CompaqMode...) are the same methods as the Blender runs them.
    /// </summary>
    public enum EBlendingType
    {
        /// <summary>Fusion/Natural.</summary>
        AdjustedNoBlur = 10, BlendingFromPTGui = 10, Fusion = 10, Normal = 10, EXPOSURE_FUSION = 10,
        MultiSpeed = 10,
        Intensive = 11, ProcessingMode_StackExposures = 11, EXPOSURE_FUSION_INTENSIVE = 11, CompaqMode = 11,
        /// <summary>Fusion/Auto.</summary>
        HighSpeedPreview = 12, EXPOSURE_FUSION_AUTO_WB = 12,
        TwoImagesMixing = 13, DetailBooster = 13,
        /// <summary>Average of the exposures.</summary>
        MertensNoAlign = 14, ProcessingMode_LDR = 14, BrushAverage = 14,
        /// <summary>Fusion/Interior (real estate).</summary>
        ExposureFusionWithNaturalBoost = 15, BlendingFast = 15, RealisticFusion = 15, RealEstate = 15,
        EXPOSURE_FUSION_FAST = 15, HighSpeed = 15,
        EXPOSURE_FUSION_WRAP = 16
    }

    /// <summary>
    /// Noise reduction modes. The batch names count the same frames as the processing names:
    /// EnhanceDetails the darker half (Static), Natural the darker half and the middle one
    /// (MostExposed), ByExposureFrame the merged image once (GenerateHDR).
    /// </summary>
    public enum ENoiseReductionType
    {
        None = 0, NoNoiseReduction = 0,
        EnhanceDetails = 1, Static = 1,
        Natural = 2, MostExposed = 2,
        Strong = 3,
        ByExposureFrame = 4, GenerateHDR = 4,
        HandHeldShotWithOneExposureMasked = 5,
        NoiseReductionFast = 6,
        BlenderReduction = 7
    }

    /// <summary>Deghosting: Strong detects the moving objects, Moderate takes them from a mask.</summary>
    public enum EGhostingType
    {
        None = 0, NoGhostReduction = 0,
        Strong = 1, Movement = 1,
        Moderate = 2, ImportGhostMapFile = 2, RetouchedImage = 2
    }

    /// <summary>Ghost detection levels, stored by their number.</summary>
    public enum EGhostingDetection
    {
    }

    /// <summary>Alignment; the command-line tool gets the number plus one.</summary>
    public enum EAlignmentType
    {
        /// <summary>By translation.</summary>
        HandHeldShot = 0, Sharp = 0,
        /// <summary>By rotation and translation.</summary>
        TripodShot = 1,
        TripodShot_NoLightChange = 2,
        BestEvenUseful = 3
    }

    /// <summary>Response curve used to merge; 1 is the curve read from the colour profile.</summary>
    public enum ECurveType
    {
        Profile = 0,
        VirtualSensor = 1,
        ToneCurve = 2
    }

    public enum EExposureInfo
    {
        NoExposureInformation = 0,
        UnreliableExposureInformation = 1,
        ExpositionInformationFound = 2, Ok = 2
    }

    /// <summary>How the batch settles the EV spacing; 0 keeps the photos' own.</summary>
    public enum EEVChoiceType
    {
        Enter = 1,
        EnterForce = 2
    }

    /// <summary>White balance presets; a preset's number is its colour temperature in kelvin.</summary>
    public enum EWhiteBalance
    {
        AsShot = 0,
        Auto = -1,
        Custom = -2,
        Unchanged = -3,
        NONE = -4,
        Daylight = 5200,
        Cloudy = 6000,
        Shade = 7000,
        Tungsten = 3200,
        Fluorescent = 4000
    }

    public enum EEXposureSide
    {
        Under = 0,
        Normal = 1,
        Over = 2
    }

    /// <summary>Colour bands of the per-colour adjustments; Global stands for the whole image.</summary>
    public enum ESettingsColorNames
    {
        Global = 0,
        Red, Orange, Yellow, Green, Aqua, Blue, Purple, Magenta
    }

    /// <summary>Value of parameter 15 of the tone-mapping settings.</summary>
    public enum PanoProcessingMode
    {
        PanoNo360 = 0,
        Pano360 = 1
    }

    /// <summary>Value of parameter 16 of the Details Enhancer settings.</summary>
    public enum DetailSmoothingMode
    {
        Light = 0,
        Full = 1
    }

    public enum EProductType
    {
        Application = 0,
        PhotoshopPlugin = 1, ToneMappingPlugin = 1
    }

    public enum EConvertType
    {
        Hdr2Ldr = 0, ToneMapping = 0,
        Ldr2Hdr = 1,
        Watermark = 2
    }

    public enum ELoggingType
    {
        Update = 0,
        Progress = 1,
        Error = 2,
        Process = 3,
        Debug = 4
    }

    public enum EProcessDoneState
    {
        Success = 0, UserCompleted = 0,
        Cancelled = 1, UserCancelled = 1,
        Error = 2
    }

    /// <summary>Mirror-ball unwrapping; the engine gets 1 for inverse, 2 for direct, 0 otherwise.</summary>
    public enum EInterpolationMethod
    {
        Average = 0,
        InverseFunction = 1,
        DirectFunction = 2
    }

    /// <summary>
    /// Which suffix output names take: the default one or the user's. Both processors put it
    /// before the extension.
    /// </summary>
    public enum EDefaultNameSuffixType
    {
        Default = 0,
        PrefixFilename = 1, BeforeExt = 1
    }

    /// <summary>Output names built from every file of the bracket; otherwise from the first.</summary>
    public enum EBracketDefaultNamingType
    {
        FullBracket = 0
    }

    /// <summary>Raw conversion quality, passed to the engine as its conversion type.</summary>
    public enum EDemosaicingQuality
    {
        /// <summary>The fast half-size conversion.</summary>
        DCBI = 2
    }

    /// <summary>Return codes of the engine.</summary>
    public enum EReturnCode
    {
        OutOfMemory = -4
    }

    public enum ECustomControlSize
    {
        Small = 0,
        Normal = 1
    }

    public enum ECustomControlColorScheme
    {
        Standard = 0
    }
}
