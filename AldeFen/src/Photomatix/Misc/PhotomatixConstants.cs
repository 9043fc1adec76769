/*
 * Central constants for recognising and naming image files and for storing tone-mapping and
 * blending methods as plain numbers. The extension arrays group the accepted suffixes by format,
 * and the default extensions give the suffix used when writing. The method numbers are casts of
 * the EToneMappingMethod and EBlendingType members, so a preset or batch setting saved as an int
 * maps back to the same member. Because they are const, callers in other assemblies keep the
 * numbers they were built with until rebuilt.
 */
namespace Photomatix.Misc
{
    /// <summary>
    /// File extensions (lower case, without the dot) and the method numbers that presets and the
    /// batch tool use.
    /// </summary>
    public static class PhotomatixConstants
    {
        public static readonly string[] JpegExtensions = { "jpg", "jpeg", "jpe" };
        public static readonly string[] TiffExtensions = { "tif", "tiff" };
        public static readonly string[] PsdExtensions = { "psd", "psb" };
        public static readonly string[] HdrExtensions = { "hdr" };
        public static readonly string[] ExrExtensions = { "exr" };
        /// <summary>
        /// DNG is listed with the raw formats. Its own default extension below is the one used when
        /// a DNG is written.
        /// </summary>
        public static readonly string[] RawExtensions =
        {
            "dng", "crw", "cr2", "cr3", "nef", "nrw", "arw", "srf", "sr2", "orf", "raf", "rw2",
            "pef", "srw", "raw", "rwl", "mrw", "dcr", "kdc", "erf", "3fr", "mef", "mos", "x3f", "iiq"
        };

        public const string JpegDefaultExtension = "jpg";
        public const string TiffDefaultExtension = "tif";
        public const string HdrDefaultExtension = "hdr";
        public const string ExrDefaultExtension = "exr";
        public const string DngDefaultExtension = "dng";
        public const string XmpDefaultExtension = "xmp";
        /// <summary>
        /// The concatenation happens at compile time and gives the search pattern "*.xmp".
        /// </summary>
        public const string XmpSearchFilter = "*." + XmpDefaultExtension;

        // Method numbers, the same as EToneMappingMethod and EBlendingType.
        public const int ToneMappingMethodDetailsEnhancer = (int)EToneMappingMethod.DetailsEnhancer;
        public const int ToneMappingMethodToneCompressor = (int)EToneMappingMethod.ToneCompressor;
        public const int ToneMappingMethodContrastOptimizer = (int)EToneMappingMethod.ContrastOptimizer;
        public const int ToneMappingMethodToneBalancer = (int)EToneMappingMethod.ToneBalancer;
        /// <summary>
        /// The blending numbers come from EBlendingType, so they sit in that enum's range rather
        /// than EToneMappingMethod's. A stored number is read as one enum or the other depending on
        /// which kind of method it holds.
        /// </summary>
        public const int ToneMappingMethodAdjust = (int)EBlendingType.AdjustedNoBlur;
        public const int ToneMappingMethodIntensive = (int)EBlendingType.Intensive;
        public const int ToneMappingMethodAuto = (int)EBlendingType.HighSpeedPreview;
        public const int ToneMappingMethodAverage = (int)EBlendingType.MertensNoAlign;
        public const int ToneMappingMethodRealistic = (int)EBlendingType.ExposureFusionWithNaturalBoost;
    }
}
