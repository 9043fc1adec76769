/*
 * Holds the parameters of one tone-mapping method as entries in the inherited keyed store, exposes
 * them as typed properties, and converts them to and from the float array used by the interop
 * layer and XMP files. Which slot maps to which property depends on Method, so Method must be set
 * before parameters are loaded or packed. For that reason the file-loading constructors chain
 * through the method-only constructor first. Built-in presets are enum values that index parallel
 * arrays of XMP file names. Loading runs through the settings cache or the interop reader into
 * SetParams, and saving runs GetParams into the interop XMP writer.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml.Serialization;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Photomatix.Utils;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// Values are read back with Convert.ToSingle or Convert.ToBoolean, so a stored entry only has
    /// to be convertible, not already of the property's type. If the indexer yields null, Convert
    /// turns it into 0 or false.
    /// </summary>
    public class ToneMappingSettings : SharedProcessingSettings
    {
        #region Builtin settings
        /// <summary>
        /// Each value is an index into BuiltinPresetFilesDetailsEnhancer. The preset constructors
        /// cast it to int and read that slot, so the enum numbering and the array order must stay
        /// in step.
        /// </summary>
        public enum EDetailsEnhancerBuiltinPreset
        {
            Natural = 0,
            SoftDE = 1,
            Soft2 = 2,
            Soft3 = 3,
            SmoothSkies = 4,
            SmoothSkies2 = 5,
            SmoothSkies3 = 6,
            Painterly = 7,
            Painterly2 = 8,
            Painterly3 = 9,
            Painterly4 = 10,
            Surreal = 11,
            Grunge = 12,
            Grunge2 = 13,
            Creative = 14,
            Creative2 = 15,
            Creative3 = 16,
            Enhanced = 17,
            BlackAndWhite = 18,
            BlackAndWhite2 = 19,
            MonochromeArtistic = 20,
            // Second names the program's preview window uses.
            Painterly1 = Painterly, Surreal1 = Surreal, Grunge1 = Grunge, Creative1 = Creative, Soft1 = SoftDE,
            Smooth1 = SmoothSkies, Smooth2 = SmoothSkies2, BlackAndWhite1 = BlackAndWhite,
            BlackAndWhite3 = MonochromeArtistic, REOptimizer1 = Natural
        }

        /// <summary>
        /// Entry n is the file for preset value n. For example, SmoothSkies (4) loads Smooth.xmp
        /// and BlackAndWhite (18) loads DefaultBW.xmp. A new preset must go into the same position
        /// here and in the enum.
        /// </summary>
        public static readonly string[] BuiltinPresetFilesDetailsEnhancer =
            new[]
            {
                "Natural.xmp",
                "SoftDE.xmp",
                "Soft2.xmp",
                "Soft3.xmp",
                "Smooth.xmp",
                "Smooth2.xmp",
                "Smooth3.xmp",
                "Painterly.xmp",
                "Painterly2.xmp",
                "Painterly3.xmp",
                "Painterly4.xmp",
                "Surreal.xmp",
                "Grunge.xmp",
                "Grunge2.xmp",
                "Creative.xmp",
                "Creative2.xmp",
                "Creative3.xmp",
                "Enhanced.xmp",
                "DefaultBW.xmp",
                "BW2.xmp",
                "ArtisticBW.xmp",
            };

        /// <summary>
        /// Eight names, each also in the full Details Enhancer list. No enum indexes this list, so
        /// its positions do not match preset numbers.
        /// </summary>
        public static readonly string[] BuiltinPresetFilesDetailsEnhancerShortList =
            new[]
            {
                "Natural.xmp",
                "Painterly.xmp",
                "Enhanced.xmp",
                "Surreal.xmp",
                "Grunge.xmp",
                "Creative.xmp",
                "Smooth.xmp",
                "DefaultBW.xmp"
            };

        /// <summary>
        /// Values index BuiltinPresetFilesToneCompressor. Default and BlackAndWhite alias 0 and 1.
        /// </summary>
        public enum EToneCompressorBuiltinPreset
        {
            Deep = 0,
            MonochromePhotographic = 1,
            // Second names the program's preview window uses.
            Default = Deep, BlackAndWhite = MonochromePhotographic
        }

        /// <summary>
        /// Slot 0 is Deep and slot 1 is MonochromePhotographic. A cast preset value outside 0 to 1
        /// makes the preset constructors throw IndexOutOfRangeException before anything loads.
        /// </summary>
        public static readonly string[] BuiltinPresetFilesToneCompressor =
            new[]
            {
                "CompressorDeep.xmp",
                "PhotographicBW.xmp"
            };

        /// <summary>
        /// Values index BuiltinPresetFilesContrastOptimizer. Default aliases Vibrant (1), so the
        /// Default preset loads Vibrant.xmp rather than the first file.
        /// </summary>
        public enum EContrastOptimizerBuiltinPreset
        {
            Soft = 0,
            Vibrant = 1,
            Enhanced2 = 2,
            Interior3 = 3,
            BlackAndWhite3 = 4,
            // Second names the program's preview window uses.
            Default = Vibrant, Optimizer2 = Enhanced2, BlackAndWhite = BlackAndWhite3, OptimizerArchitecture = Interior3
        }

        /// <summary>
        /// Five files in enum order, from Soft at 0 to BlackAndWhite3 at 4, which loads BW3.xmp.
        /// </summary>
        public static readonly string[] BuiltinPresetFilesContrastOptimizer =
            new[]
            {
                "Soft.xmp",
                "Vibrant.xmp",
                "Enhanced2.xmp",
                "Interior3.xmp",
                "BW3.xmp",
            };

        /// <summary>
        /// Two-name subset of the Contrast Optimizer files, holding Soft and Vibrant.
        /// </summary>
        public static readonly string[] BuiltinPresetFilesContrastOptimizerShortList =
            new[]
            {
                "Soft.xmp",
                "Vibrant.xmp",
            };
        /// <summary>
        /// One-entry list holding only the file of the Realistic2 Tone Balancer preset.
        /// </summary>
        public static readonly string[] BuiltinPresetFilesToneBalancerShortList =
            new[]
            {
                "Realistic2.xmp",
            };

        /// <summary>
        /// Values index BuiltinPresetFilesToneBalancer. RealEstate aliases Interior4 (1) and so
        /// loads Interior4.xmp.
        /// </summary>
        public enum EToneBalancerBuiltinPreset
        {
            Realistic2 = 0,
            Interior4 = 1,
            Vibrant2 = 2,
            RealisticBW = 3,
            // Second names the program's preview window uses.
            RealisticAlternative1 = Realistic2, Vibrant = Vibrant2, BlackAndWhite = RealisticBW, RealEstate = Interior4
        }

        /// <summary>
        /// Four files in enum order. RealisticBW (3) is the last valid index.
        /// </summary>
        public static readonly string[] BuiltinPresetFilesToneBalancer =
            new[]
            {
                "Realistic2.xmp",
                "Interior4.xmp",
                "Vibrant2.xmp",
                "RealisticBW.xmp"
            };
        #endregion

        /// <summary>
        /// Typed view of MethodNumber, reading and writing the same integer under the "Method" key.
        /// An integer with no enum member still round-trips as a number.
        /// </summary>
        public EToneMappingMethod Method
        {
            get
            {
                return (EToneMappingMethod)MethodNumber;
            }
            set
            {
                MethodNumber = (int)value;
            }
        }

        /// <summary>
        /// Reads through GetPropertyInt and writes through the indexer. Neither accessor checks the
        /// range, so any int can be stored.
        /// </summary>
        public override int MethodNumber
        {
            get
            {
                return GetPropertyInt("Method");
            }
            set
            {
                this["Method"] = value;
            }
        }

        /// <summary>
        /// SetDefault passes this to the default-parameter lookup, so it has to be set before
        /// SetDefault runs.
        /// </summary>
        public EHdrDocumentType DocumentType
        {
            get
            {
                return (EHdrDocumentType)GetPropertyInt("DocumentType");
            }
            set
            {
                this["DocumentType"] = (int)value;
            }
        }

        /// <summary>
        /// Shares the inherited GlobalBrightness with Gamma, so setting either one changes both.
        /// ValFactor returns the same value.
        /// </summary>
        public float Brightness
        {
            get { return GlobalBrightness; }
            set
            {
                GlobalBrightness = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Used by three methods in different slots: slot 1 for Compressor and FusionEnhance, and
        /// slot 2 for FineTuning.
        /// </summary>
        public float Compression
        {
            get { return Convert.ToSingle(this["Compression"]); }
            set
            {
                this["Compression"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Only FusionEnhance maps this value, to slot 2.
        /// </summary>
        public float LightingEffect
        {
            get { return Convert.ToSingle(this["LightingEffect"]); }
            set
            {
                this["LightingEffect"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Alias of Brightness, and so of GlobalBrightness.
        /// </summary>
        public float ValFactor { get { return Brightness; } }

        /// <summary>
        /// Maps Contrast linearly: -10 gives 0, 0 gives 0.5 and 10 gives 1. The float divisor keeps
        /// the fraction.
        /// </summary>
        public float ValAdapt { get { return (Contrast + 10) / 20f; } }

        public float Contrast
        {
            get { return Convert.ToSingle(this["Contrast"]); }
            set
            {
                this["Contrast"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Only FineTuning maps this value, to slot 1.
        /// </summary>
        public float Lighting
        {
            get { return Convert.ToSingle(this["Lighting"]); }
            set
            {
                this["Lighting"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// GetParams packs this into slot 17 for FineTuning only. Unlike most setters here, setting
        /// it raises no settings-changed event.
        /// </summary>
        public float ScalingFloor
        {
            get { return Convert.ToSingle(this["ScalingFloor"]); }
            set
            {
                this["ScalingFloor"] = value;
            }
        }

        /// <summary>
        /// Packed into slot 18 for FineTuning. Like ScalingFloor, its setter raises no
        /// settings-changed event.
        /// </summary>
        public float ScalingCeil
        {
            get { return Convert.ToSingle(this["ScalingCeil"]); }
            set
            {
                this["ScalingCeil"] = value;
            }
        }

        /// <summary>
        /// Slot 1 for DetailsEnhancer, and slot 0 for FusionEnhance and FineTuning.
        /// </summary>
        public float Strength
        {
            get { return Convert.ToSingle(this["Strength"]); }
            set
            {
                this["Strength"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Slot 0 for DetailsEnhancer but slot 9 for FusionEnhance.
        /// </summary>
        public float Luminosity
        {
            get { return Convert.ToSingle(this["Luminosity"]); }
            set
            {
                this["Luminosity"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// DetailsEnhancer slot 5. Equals compares it only when IsSmoothingLight is true and
        /// otherwise compares Smoothing.
        /// </summary>
        public float LightSmoothing
        {
            get { return Convert.ToSingle(this["LightSmoothing"]); }
            set
            {
                this["LightSmoothing"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Second accessor for GlobalBrightness, identical to Brightness.
        /// </summary>
        public float Gamma
        {
            get { return GlobalBrightness; }
            set
            {
                GlobalBrightness = value;
                FireSettingsChangedEvent();
            }
        }

        public float SaturationHighlights
        {
            get { return Convert.ToSingle(this["SaturationHighlights"]); }
            set
            {
                this["SaturationHighlights"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float SaturationShadows
        {
            get { return Convert.ToSingle(this["SaturationShadows"]); }
            set
            {
                this["SaturationShadows"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The stored key is spelled "Microcontrast", not like the property, and any code reading
        /// the store by key must use that spelling. Slot 6 for DetailsEnhancer and slot 5 for
        /// FineTuning.
        /// </summary>
        public float MicroContrast
        {
            get { return Convert.ToSingle(this["Microcontrast"]); }
            set
            {
                this["Microcontrast"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Stored under "Microsmoothing". DetailsEnhancer slot 7.
        /// </summary>
        public float MicroSmoothing
        {
            get { return Convert.ToSingle(this["Microsmoothing"]); }
            set
            {
                this["Microsmoothing"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float HighlightsSmoothing
        {
            get { return Convert.ToSingle(this["HighlightsSmoothing"]); }
            set
            {
                this["HighlightsSmoothing"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float ShadowsSmoothing
        {
            get { return Convert.ToSingle(this["ShadowsSmoothing"]); }
            set
            {
                this["ShadowsSmoothing"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float ShadowsClipping
        {
            get { return Convert.ToSingle(this["ShadowsClipping"]); }
            set
            {
                this["ShadowsClipping"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Stored as a bool but carried in slot 15 as a PanoProcessingMode value. SetParams treats
        /// only the Pano360 value as true.
        /// </summary>
        public bool IsPano360
        {
            get { return Convert.ToBoolean(this["IsPano360"]); }
            set
            {
                this["IsPano360"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// The settable smoothing value - this is passed to tmParams
        /// </summary>
        public float Smoothing
        {
            // DetailsEnhancer slot 17. Equals compares it only when IsSmoothingLight is false.
            get { return Convert.ToSingle(this["Smoothing"]); }
            set
            {
                this["Smoothing"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// SetParams derives this from slot 16 being exactly 0. GetParams writes it back as a
        /// DetailSmoothingMode value.
        /// </summary>
        public bool IsSmoothingLight
        {
            get { return Convert.ToBoolean(this["IsSmoothingLight"]); }
            set
            {
                this["IsSmoothingLight"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Backed by the inherited GlobalSaturation.
        /// </summary>
        public float ColorSaturation
        {
            get { return GlobalSaturation; }
            set
            {
                GlobalSaturation = value;
                FireSettingsChangedEvent();
            }
        }

        public float WhitePoint
        {
            get { return Convert.ToSingle(this["WhitePoint"]); }
            set
            {
                this["WhitePoint"] = value;
                FireSettingsChangedEvent();
            }
        }

        public float BlackPoint
        {
            get { return Convert.ToSingle(this["BlackPoint"]); }
            set
            {
                this["BlackPoint"] = value;
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Backed by the inherited GlobalTemperature. Equals compares it exactly for every method.
        /// </summary>
        public float Temperature
        {
            get { return GlobalTemperature; }
            set
            {
                GlobalTemperature = value;
                FireSettingsChangedEvent();
            }
        }

        public override bool HasSticky
        {
            get
            {
                try
                {
                    var fi = new FileInfo(StickyFileName);
                    return fi.Exists;
                }
                catch (SystemException /* e */)
                {
                    // Path problems such as invalid characters or an over-long name make FileInfo
                    // throw exceptions derived from SystemException. Those cases are reported as
                    // no sticky file.
                    return false;
                }
            }
        }

        public override string StickyFileName
        {
            get
            {
                // One file per method under the sticky settings path. The name is the method's
                // short display name, then the sticky suffix, a dot and the default XMP extension.
                return Path.Combine(RegistryAccess.XmpSettingsStickyPath,
                                    String.Format("{0}{1}.{2}",
                                                  LocalText.GetMethodNameShort(Method),
                                                  RegistryAccess.XmpSettingsSuffixSticky,
                                                  PhotomatixConstants.XmpDefaultExtension));
            }
        }

        public ToneMappingSettings() : base()
        {
        }

        /// <summary>
        /// Method is assigned before DocumentType. Neither assignment loads any parameters.
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method, EHdrDocumentType docType) : this()
        {
            this.Method = method;
            this.DocumentType = docType;
        }

        /// <summary>
        /// Uses the Hdr document type.
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method) :
            this(method, EHdrDocumentType.Hdr)
        {
        }

        /// <summary>
        /// Copy constructor - needed by XmpSettings subclasses
        /// Subclasses must define their own.
        /// </summary>
        /// <param name="baseSettings"></param>
        public ToneMappingSettings(XmpSettings baseSettings) : base(baseSettings)
        {
        }

        /// <summary>
        /// Chains through the method-only constructor so Method is set before the file is read,
        /// because both the interop reader and the slot mapping depend on it.
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method, string initXmpFile) :
            this(method)
        {
            // Recorded before loading, so the name is kept even if LoadXmpParams throws.
            InitialXmpFileName = initXmpFile;
            LoadXmpParams(initXmpFile);
        }

        /// <summary>
        /// Details Enhancer built-in constructor
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EDetailsEnhancerBuiltinPreset preset) :
                this(method,
                    Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesDetailsEnhancer[(int)preset]))
        {
        }

        /// <summary>
        /// Details Enhancer built-in constructor, with doc type
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EDetailsEnhancerBuiltinPreset preset, EHdrDocumentType docType) :
                this(method,
                     Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesDetailsEnhancer[(int)preset]))
        {
            // Applied after the preset file has loaded, so the load itself ran with the Hdr type
            // set by the method-only constructor.
            this.DocumentType = docType;
        }

        /// <summary>
        /// Contrast Optimizer built-in constructor, with doc type
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EContrastOptimizerBuiltinPreset preset,
            EHdrDocumentType docType) :
                this(method,
                     Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesContrastOptimizer[(int)preset]))
        {
            // As in the other preset constructors, the document type is set only after the file
            // has loaded.
            this.DocumentType = docType;
        }

        /// <summary>
        /// Detail's Enhancer builtin constructor - preset with doc types and category list
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EDetailsEnhancerBuiltinPreset preset,
            EHdrDocumentType docType, params string[] categories) :
                this(method, preset, docType)
        {
            // Categories are appended after the preset load and the document type. An empty params
            // list adds nothing.
            this.SettingsCategories.AddRange(categories);
        }

        /// <summary>
        /// Contrast Optimizer builtin constructor - preset with doc types and category list
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EContrastOptimizerBuiltinPreset preset,
            EHdrDocumentType docType, params string[] categories) :
                this(method, preset, docType)
        {
            // Same order as the Details Enhancer variant: load, then document type, then
            // categories.
            this.SettingsCategories.AddRange(categories);
        }

        /// <summary>
        /// Loads the Contrast Optimizer preset with the Hdr document type. The array index is
        /// evaluated in the initializer, so an out-of-range preset throws before any loading.
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EContrastOptimizerBuiltinPreset preset) :
                this(method,
                    Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesContrastOptimizer[(int)preset]))
        {
        }

        /// <summary>
        /// Tone compressor built-in constructor
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EToneCompressorBuiltinPreset preset) :
                this(method,
                    Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesToneCompressor[(int)preset]))
        {
        }

        /// <summary>
        /// Tone compressor built-in constructor, with doc type.
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EToneCompressorBuiltinPreset preset, EHdrDocumentType docType) :
                this(method,
                     Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesToneCompressor[(int)preset]))
        {
            // Set after the Tone Compressor file has loaded.
            this.DocumentType = docType;
        }

        /// <summary>
        /// Tone compressor builtin constructor - preset with doc types and category list
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EToneCompressorBuiltinPreset preset,
            EHdrDocumentType docType, params string[] categories) :
                this(method, preset, docType)
        {
            // Categories go in last, after the preset and the document type.
            this.SettingsCategories.AddRange(categories);
        }

        /// <summary>
        /// Tone balancer built-in constructor
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EToneBalancerBuiltinPreset preset) :
                this(method,
                    Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesToneBalancer[(int)preset]))
        {
        }

        /// <summary>
        /// Tone balancer built-in constructor, with doc type.
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EToneBalancerBuiltinPreset preset, EHdrDocumentType docType) :
                this(method,
                     Path.Combine(RegistryAccess.BuiltinSettingsPath,
                                 ToneMappingSettings.BuiltinPresetFilesToneBalancer[(int)preset]))
        {
            // Set after the Tone Balancer file has loaded.
            this.DocumentType = docType;
        }

        /// <summary>
        /// Tone balancer builtin constructor - preset with doc types and category list
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method,
            ToneMappingSettings.EToneBalancerBuiltinPreset preset,
            EHdrDocumentType docType, params string[] categories) :
                this(method, preset, docType)
        {
            // Categories are appended last.
            this.SettingsCategories.AddRange(categories);
        }

        /// <summary>
        /// Sticky or default constructor
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method, XmpSettings.ESettingsType settingType)
            : this(method)
        {
            // Default reads built-in defaults for the Hdr document type set by the method-only
            // constructor, and Sticky loads the per-method sticky file. Any other setting type
            // adds no loading step.
            if (settingType == XmpSettings.ESettingsType.Default)
                SetDefault();
            else
            if (settingType == XmpSettings.ESettingsType.Sticky)
                SetSticky();
        }

        /// <summary>
        /// Sticky or default constructor, with category list
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method, XmpSettings.ESettingsType settingType,
            EHdrDocumentType docType, params string[] categories)
            : this(method, settingType, docType)
        {
            // Chains to the document-type variant, so the document type is already in place when
            // defaults or the sticky file load. Categories are added last.
            this.SettingsCategories.AddRange(categories);
        }

        /// <summary>
        /// Sticky or default constructor, specify document type
        /// </summary>
        public ToneMappingSettings(EToneMappingMethod method, XmpSettings.ESettingsType settingType,
            EHdrDocumentType docType)
            : this(method)
        {
            // Set before SetDefault, so the built-in defaults are looked up for this document type
            // rather than for Hdr.
            this.DocumentType = docType;
            if (settingType == XmpSettings.ESettingsType.Default)
                SetDefault();
            else
            if (settingType == XmpSettings.ESettingsType.Sticky)
                SetSticky();
        }

        /// <summary>
        /// Converts a parameter value to the corresponding slider value.
        /// <params name="val"> The parameter value </params>
        /// <params name="valPower"> The power used for the conversion </params>
        /// <returns>
        /// The slider value corresponding to the parameter value
        /// </returns>
        /// </summary>
        public int ParamToSlider(int val, double valPower)
        {
            // Pure pass-through to the interop conversion. This instance's settings play no part.
            return InteropPM.ParamToSlider(val, valPower);
        }

        /// <summary>
        /// <params name="val">The new slider value</params>
        /// <params name="valPower">The power used for the conversion</params>
        /// <returns>
        /// the parameter value corresponding to the slider value
        /// </returns>
        /// </summary>
        public int SliderToParam(int val, double valPower)
        {
            // Converts in the opposite direction to ParamToSlider, also entirely through the
            // interop layer.
            return InteropPM.SliderToParam(val, valPower);
        }

        /// <summary>
        /// Set the generic tonemapping parameters. <br/>
        /// <b> The marshaled array is copied in this call, so the C++ object is free to be released after calling this.</b>
        /// </summary>
        public void SetParams(float[] tmParams)
        {
            // Locking the instance stops two calls on the same object from interleaving their
            // assignments into one set of properties.
            lock (this)
            {
                // The flag stays cleared while the individual setters below run. It is restored
                // just before the explicit FireSettingsChangedEvent at the end.
                allowFireSettingsChanged = false;
                // The base class handles its part of the array first. The slots named below are
                // then assigned here.
                base.SetParams(tmParams);
                // White and black points sit in slots 3 and 4 for every method.
                WhitePoint = tmParams[3];
                BlackPoint = tmParams[4];
                // Slot 16 is read for every method, so any array shorter than 17 entries throws
                // IndexOutOfRangeException. The result is used only for DetailsEnhancer: exactly 0
                // means light smoothing, and any other value means not.
                var isSmoothingLight = tmParams[16] == 0;
                // A Method with no case here gets only the base class's values and the white and
                // black points.
                switch (Method)
                {
                    case EToneMappingMethod.DetailsEnhancer:
                        // DetailsEnhancer reads every slot from 0 to 17 except 2, 8 and 12, so its
                        // array needs at least 18 entries.
                        Luminosity = tmParams[0];
                        Strength = tmParams[1];
                        IsSmoothingLight = isSmoothingLight;
                        LightSmoothing = tmParams[5];
                        Smoothing = tmParams[17];
                        MicroContrast = tmParams[6];
                        MicroSmoothing = tmParams[7];
                        HighlightsSmoothing = tmParams[9];
                        ShadowsSmoothing = tmParams[10];
                        ShadowsClipping = tmParams[11];
                        SaturationHighlights = tmParams[13];
                        SaturationShadows = tmParams[14];
                        IsPano360 = tmParams[15] == (float)PanoProcessingMode.Pano360;
                        break;
                    case EToneMappingMethod.Compressor:
                        Compression = tmParams[1];
                        Contrast = tmParams[2];
                        break;
                    case EToneMappingMethod.FusionEnhance:
                        Strength = tmParams[0];
                        Compression = tmParams[1];
                        LightingEffect = tmParams[2];
                        Luminosity = tmParams[9];
                        IsPano360 = tmParams[15] == (float)PanoProcessingMode.Pano360;
                        break;
                    case EToneMappingMethod.FineTuning:
                        Strength = tmParams[0];
                        Lighting = tmParams[1];
                        Compression = tmParams[2];
                        MicroContrast = tmParams[5];
                        IsPano360 = tmParams[15] == (float)PanoProcessingMode.Pano360;
                        break;
                }
                allowFireSettingsChanged = true;
                // punt - always fire some settings changed since
                // may have changed multiple settings
                FireSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Equality depends on the method. After the common checks, only the properties the current
        /// Method maps into the array are compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Requires the exact same runtime type, so a subclass instance never equals a plain
            // ToneMappingSettings.
            if (obj == null || obj.GetType() != this.GetType())
                return false;
            var settings = obj as ToneMappingSettings;
            if (settings == null)
                return false;
            if (settings.Method != this.Method)
                return false;
            // White and black points may differ by up to 0.005: 0.100 and 0.104 match, while 0.100
            // and 0.106 do not. Every other float in this method is compared exactly.
            if (Math.Abs(settings.WhitePoint - this.WhitePoint) > 0.005 ||
                Math.Abs(settings.BlackPoint - this.BlackPoint) > 0.005)
                return false;
            if (settings.Temperature != this.Temperature ||  settings.ColorSaturation != this.ColorSaturation)
                return false;
            // do not compare category or any seasctive information!
            if (!base.Equals(obj))
                return false;
            if (settings.Method == EToneMappingMethod.DetailsEnhancer)
            {
                // IsSmoothingLight is compared first, so both sides are in the same mode. Then
                // only the matching slider must agree: LightSmoothing in light mode, Smoothing
                // otherwise.
                return
                    settings.Luminosity == this.Luminosity &&
                    settings.Strength == this.Strength &&
                    settings.ColorSaturation == this.ColorSaturation &&
                    settings.MicroContrast == this.MicroContrast &&
                    settings.MicroSmoothing == this.MicroSmoothing &&
                    settings.IsSmoothingLight == this.IsSmoothingLight &&
                    ((settings.IsSmoothingLight) ? (settings.LightSmoothing == this.LightSmoothing) : (settings.Smoothing == this.Smoothing)) &&
                    settings.Gamma == this.Gamma &&
                    settings.HighlightsSmoothing == this.HighlightsSmoothing &&
                    settings.ShadowsClipping == this.ShadowsClipping &&
                    settings.ShadowsSmoothing == this.ShadowsSmoothing &&
                    settings.SaturationHighlights == this.SaturationHighlights &&
                    settings.SaturationShadows == this.SaturationShadows &&
                    settings.IsPano360 == this.IsPano360;
            }
            else
            if (settings.Method == EToneMappingMethod.Compressor)
            {
                return
                    settings.Brightness == this.Brightness &&
                    settings.Compression == this.Compression &&
                    settings.Contrast == this.Contrast;
            }
            else
            if (settings.Method == EToneMappingMethod.FusionEnhance)
            {
                return
                    settings.Strength == this.Strength &&
                    settings.Compression == this.Compression &&
                    settings.LightingEffect == this.LightingEffect &&
                    settings.Luminosity == this.Luminosity &&
                    settings.Gamma == this.Gamma &&
                    settings.ColorSaturation == this.ColorSaturation &&
                    settings.Temperature == this.Temperature &&
                    settings.IsPano360 == this.IsPano360;
            }
            else
            if (settings.Method == EToneMappingMethod.FineTuning)
            {
                return
                    settings.Strength == this.Strength &&
                    settings.Lighting == this.Lighting &&
                    settings.Compression == this.Compression &&
                    settings.MicroContrast == this.MicroContrast &&
                    settings.IsPano360 == this.IsPano360;
            }
            // Methods without a branch above are equal once the common checks and base.Equals
            // pass.
            return true;
        }

        /// <summary>
        /// <params name="tmParamsO">
        /// The array of the settings, as stored in the XmpSettings data structure
        /// </params>
        /// </summary>
        public override void SetParams(object[] tmParamsO)
        {
            // A null array throws here before any copy.
            var floatParams = new float[tmParamsO.Length];
            for (var i = 0; i < tmParamsO.Length; ++i)
                floatParams[i] = (float)tmParamsO[i];
            // Forwards to the float[] overload, which takes the lock and applies the values.
            SetParams(floatParams);
        }

        /// <summary>
        /// Load tone mapping params out of an xmp file.
        /// <params name="xmpFileName">
        /// The path to the xmp file.
        /// </params>
        /// </summary>
        /// <returns>
        /// Always returns null; the loaded parameters are applied to this object.
        /// </returns>
        public override float[] LoadXmpParams(string xmpFileName)
        {
            // A null from the base load counts as a miss.
            var tmParams = base.LoadXmpParams(xmpFileName);
            if (tmParams == null)
            {
                // On a miss, the file is read through InteropWrapper for the current Method. The
                // result is added to the cache under this SettingsType, the file name and the
                // method number.
                tmParams = InteropWrapper.GetXmpParams(xmpFileName, Method);
                XmpSettings.AddSettingsToCache(SettingsType, xmpFileName, tmParams, MethodNumber);
            }
            // Both paths end here, so loaded values always reach the properties through SetParams.
            SetParams(tmParams);
            return null;
        }

        /// <summary>
        /// Store the current parameters into the given xmp file.
        /// <params name="xmpFileName"></params>
        /// </summary>
        public override void SaveXmpParams(string xmpFileName)
        {
            // The trace calls before and after the write only log the array and a debug dump; they
            // do not change either.
            MiscUtils.TraceMsg("In SaveXmpParams({0})", xmpFileName);
            // Packs the current properties into the array laid out for this Method.
            var tmParams = GetParams();
            MiscUtils.TraceMsg("***About to WriteXmp, fixed tmParams is: {0}\n", MiscUtils.DumpArray(tmParams));
            MiscUtils.TraceMsg("***And debug dump is:\n{0}", GetDebugDump());
            MiscUtils.TraceMsg("***File and method num are: {0} {1}", xmpFileName, (int)Method);
            var rc = InteropPM.WriteXmp(xmpFileName, (int)Method, tmParams);
            // A negative return code from the writer becomes a PhotomatixException carrying that
            // code. Any other code is taken as written.
            if (rc < 0)
                throw new PhotomatixException("Couldn't save XMP params, rc=" + rc);
            MiscUtils.TraceMsg("***Done WriteXmp, fixed tmParams is: {0}\n", MiscUtils.DumpArray(tmParams));
            MiscUtils.TraceMsg("***Unfixed tmParams is:\n{0}\n",  MiscUtils.DumpArray(tmParams));
            MiscUtils.TraceMsg("***And debug dump is:\n{0}", GetDebugDump());
        }

        /// <summary>
        /// Resets back to builtin default values
        /// </summary>
        public override void SetDefault()
        {
            // Defaults come from the interop layer for this Method and DocumentType, so
            // DocumentType must already be set.
            var tmParams = InteropWrapper.GetDefaultXmpParams((int)Method, (int)DocumentType);
            // The override goes into the array before SetParams, so it reaches LightSmoothing like
            // any loaded value.
            if (Method == EToneMappingMethod.DetailsEnhancer)
                tmParams[5] = 2; // light smoothing = 2 as default
            SetParams(tmParams);
        }

        public override void SetSticky()
        {
            var sticky = StickyFileName;
            try
            {
                // Switched before loading, so a cache entry made by LoadXmpParams is filed under
                // the Sticky type. It stays Sticky even when loading fails and defaults are used.
                SettingsType = XmpSettings.ESettingsType.Sticky;
                LoadXmpParams(sticky);
                // For DetailsEnhancer, the registry's 360-panorama flag replaces whatever slot 15
                // of the sticky file held.
                if (Method == EToneMappingMethod.DetailsEnhancer)
                    IsPano360 = RegistryAccess.ToneMap360;
            }
            catch (XmpSettingsException /* x */)
            {
                // Only XmpSettingsException leads to defaults. Any other exception from loading
                // propagates to the caller.
                SetDefault();
            }
        }

        /// <summary>
        /// Writes the sticky file and then, for DetailsEnhancer, copies IsPano360 into the
        /// registry, which is the value SetSticky reads back. Every exception is swallowed, and a
        /// failed write skips the registry update.
        /// </summary>
        public override void SaveSticky()
        {
            try
            {
                SaveXmpParams(StickyFileName);
                if (Method == EToneMappingMethod.DetailsEnhancer)
                    RegistryAccess.ToneMap360 = IsPano360;
            }
            catch (Exception /* e */)
            {
                // Handle with smug oblivion
            }
        }

        public override XmpSettings GetCopy()
        {
            // The copy starts from the same Method with the Hdr document type. ApplySettings then
            // copies this object's settings onto it, without reloading any file.
            var newSettings = new ToneMappingSettings(this.Method);
            newSettings.ApplySettings(this);
            return newSettings;
        }

        /// <summary>
        /// Returns a new instance built by the XmpSettings copy constructor from this object.
        /// </summary>
        public override object Clone()
        {
            var hashtable = (System.Collections.Hashtable)base.Clone();
            return new ToneMappingSettings(this);
        }

        // Convenience method to convert properties of scripting object back into
        // float array
        public override float[] GetParams()
        {
            MiscUtils.TraceMsg("In GetParams(Method={0})", LocalText.GetMethodName(Method));

            // Starts from the base class's array, then overwrites slots 3 and 4 and the
            // method-specific slots. Slots not named for the current Method keep the base values.
            var tmParams = base.GetParams();
            tmParams[3] = WhitePoint;
            tmParams[4] = BlackPoint;
            switch (Method)
            {
                // DetailsEnhancer fills slots 0, 1, 5 to 7, 9 to 11 and 13 to 17, so the base
                // array must hold at least 18 entries.
                case EToneMappingMethod.DetailsEnhancer:
                    tmParams[0] = Luminosity;
                    tmParams[1] = Strength;
                    tmParams[5] = LightSmoothing;
                    tmParams[6] = MicroContrast;
                    tmParams[7] = MicroSmoothing;
                    tmParams[9] = HighlightsSmoothing;
                    tmParams[10] = ShadowsSmoothing;
                    tmParams[11] = ShadowsClipping;
                    tmParams[13] = SaturationHighlights;
                    tmParams[14] = SaturationShadows;
                    // Booleans are encoded as enum values that SetParams decodes. Slot 15 is
                    // compared with Pano360 and slot 16 with 0.
                    tmParams[15] = IsPano360 ? (float)PanoProcessingMode.Pano360 : (float)PanoProcessingMode.PanoNo360;
                    tmParams[16] = IsSmoothingLight ? (float)DetailSmoothingMode.Light : (float)DetailSmoothingMode.Full;
                    tmParams[17] = Smoothing;
                    break;
                case EToneMappingMethod.Compressor:
                    tmParams[1] = Compression;
                    tmParams[2] = Contrast;
                    break;
                case EToneMappingMethod.FusionEnhance:
                    tmParams[0] = Strength;
                    tmParams[1] = Compression;
                    tmParams[2] = LightingEffect;
                    tmParams[9] = Luminosity;
                    tmParams[15] = IsPano360 ? (float)PanoProcessingMode.Pano360 : (float)PanoProcessingMode.PanoNo360;
                    break;
                // FineTuning also writes slots 17 and 18 from ScalingFloor and ScalingCeil, so the
                // array needs at least 19 entries for this method.
                case EToneMappingMethod.FineTuning:
                    tmParams[0] = Strength;
                    tmParams[1] = Lighting;
                    tmParams[2] = Compression;
                    tmParams[5] = MicroContrast;
                    tmParams[15] = IsPano360 ? (float)PanoProcessingMode.Pano360 : (float)PanoProcessingMode.PanoNo360;
                    tmParams[17] = ScalingFloor;
                    tmParams[18] = ScalingCeil;
                    break;
            }
            MiscUtils.TraceMsg("About to exit GetParams, tmParams are: {0}\n", MiscUtils.DumpArray(tmParams));
            return tmParams;
        }
    }
}
