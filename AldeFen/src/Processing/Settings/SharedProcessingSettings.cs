/*
 * Holds colour adjustments (saturation, temperature, brightness) for the whole image and for each
 * named colour, along with four blend values, and moves them to and from a flat float parameter
 * array. Global and blend values live in the inherited string-keyed store, so their setters raise
 * the settings-changed event. Per-colour values live in a private dictionary and raise no event.
 * Copying, equality and applying all walk every colour and setting through the same get and set
 * pair. GetParams and SetParams choose array slots for the global values by checking whether the
 * runtime object is a ToneMappingSettings or a BlendingSettings.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Photomatix.Misc;

namespace AldeFen.Processing.Settings
{
	/// <summary>
	/// Base for the tone-mapping and blending settings types that SetParams and GetParams test for.
	/// It adds per-colour adjustments and blend values on top of the XMP-backed store.
	/// </summary>
	public class SharedProcessingSettings : XmpSettings
	{
		public SharedProcessingSettings(XmpSettings baseSettings) : base(baseSettings) { }
		public SharedProcessingSettings() : base() { }

		#region public members

		/// <summary>
		/// Each global or blend property reads its value back through Convert.ToSingle from the
		/// base indexer. Each setter stores the value and then fires the change event.
		/// </summary>
		public float GlobalSaturation { get { return Convert.ToSingle(this["GlobalSaturation"]); } set { this["GlobalSaturation"] = value; FireSettingsChangedEvent(); } }
		public float GlobalBrightness { get { return Convert.ToSingle(this["GlobalBrightness"]); } set { this["GlobalBrightness"] = value; FireSettingsChangedEvent(); } }
		public float GlobalTemperature { get { return Convert.ToSingle(this["GlobalTemperature"]); } set { this["GlobalTemperature"] = value; FireSettingsChangedEvent(); } }
		public float BlendOpacity { get { return Convert.ToSingle(this["BlendOpacity"]);}  set { this["BlendOpacity"]=value; FireSettingsChangedEvent(); } }
		public float BlendRelativeEV { get { return Convert.ToSingle(this["BlendRelativeEV"]); } set { this["BlendRelativeEV"] = value; FireSettingsChangedEvent(); } }
		public float BlendSelectionsCount { get { return Convert.ToSingle(this["BlendSelectionsCount"]); } set { this["BlendSelectionsCount"] = value; FireSettingsChangedEvent(); } }
		/// <summary>
		/// This value is stored under the key "BlendCustomPhoto", not under the property's own
		/// name, so any code that reads the store by key must use that string.
		/// </summary>
		public float BlendWithCustomPhoto { get { return Convert.ToSingle(this["BlendCustomPhoto"]); } set { this["BlendCustomPhoto"] = value; FireSettingsChangedEvent(); } }

		//Singles
		private Dictionary<ESettingsColorNames, float[]> singleColors = new Dictionary<ESettingsColorNames, float[]>(30);
		//Const values for arrays in singleColors
		public enum ESettingColorIndex
		{
			/// <summary>
			/// These numbers are the positions inside each singleColors array and also set the
			/// order of the outer loops that lay out the parameter array.
			/// </summary>
			Saturation = 0,
			Temperature = 1,
			Brightness = 2,
		};

		/// <summary>
		/// Global is answered from the three global properties. Any index other than Saturation or
		/// Brightness returns GlobalTemperature. Other colours read their dictionary array, and a
		/// missing entry, a null array or an index past its end returns 0 rather than throwing.
		/// </summary>
		public float GetGivenColorSettingAtIndex(ESettingsColorNames givenColor, ESettingColorIndex settingColorIndex)
		{
			if (givenColor == ESettingsColorNames.Global)
			{
				switch (settingColorIndex)
				{
					case ESettingColorIndex.Saturation:
						return GlobalSaturation;
					case ESettingColorIndex.Brightness:
						return GlobalBrightness;
					default:
						return GlobalTemperature;
				}
			}
			// Checking key, null and length first means a colour that was never set reads as 0.
			if (singleColors.ContainsKey(givenColor) && singleColors[givenColor] != null && (int)settingColorIndex < singleColors[givenColor].Length)
			{
				return singleColors[givenColor][(int)settingColorIndex];
			}
			return 0;
		}
		public float GetGivenColorSaturation(ESettingsColorNames givenColor)
		{
			return GetGivenColorSettingAtIndex(givenColor, ESettingColorIndex.Saturation);
		}

		public float GetGivenColorBrightness(ESettingsColorNames givenColor)
		{
			return GetGivenColorSettingAtIndex(givenColor, ESettingColorIndex.Brightness);
		}

		public float GetGivenColorTemperature(ESettingsColorNames givenColor)
		{
			return GetGivenColorSettingAtIndex(givenColor, ESettingColorIndex.Temperature);
		}
		
		/// <summary>
		/// Writes to Global go through the property setters and fire the change event. Writes to
		/// other colours only touch the dictionary and fire nothing.
		/// </summary>
		public void SetGivenColorSettingAtIndex(ESettingsColorNames givenColor, ESettingColorIndex settingColorIndex, float colorValue)
		{
			if (givenColor == ESettingsColorNames.Global)
			{
				if (settingColorIndex == ESettingColorIndex.Saturation)
					GlobalSaturation = colorValue;
				else if (settingColorIndex == ESettingColorIndex.Brightness)
					GlobalBrightness = colorValue;
				else
					GlobalTemperature = colorValue;
				return;
			}
			// A fresh array of NumberOfParamsPerCustomColor zeros replaces a missing or null
			// entry, so the first write to a colour leaves its other two settings at 0.
			if(!singleColors.ContainsKey(givenColor) || singleColors[givenColor] == null || (int)settingColorIndex > singleColors[givenColor].Length)
			{
				singleColors[givenColor] = new float[NumberOfParamsPerCustomColor];
			}
			singleColors[givenColor][(int)settingColorIndex] = colorValue;
		}

		public void SetGivenColorSaturation(ESettingsColorNames givenColor, float colorValue)
		{
			SetGivenColorSettingAtIndex(givenColor, ESettingColorIndex.Saturation, colorValue); 
		}

		public void SetGivenColorBrightness(ESettingsColorNames givenColor, float colorValue)
		{
			SetGivenColorSettingAtIndex(givenColor, ESettingColorIndex.Brightness, colorValue);
		}

		public void SetGivenColorTemperature(ESettingsColorNames givenColor, float colorValue)
		{
			SetGivenColorSettingAtIndex(givenColor, ESettingColorIndex.Temperature, colorValue);
		}

		#endregion

		#region Equals, GetCopy and comparison methods

		/// <summary>
		/// ApplySettings copies the base store and the colour and blend values. The second
		/// ApplyColorSettings writes the same colour values again.
		/// </summary>
		public override XmpSettings GetCopy()
		{
			SharedProcessingSettings settings = new SharedProcessingSettings();
			settings.ApplySettings(this);
			settings.ApplyColorSettings(this);
			return settings;
		}
		/// <summary>
		/// Two instances are equal only if they match on the four blend values and on every colour
		/// and setting pair, Global included. Fields held only in the base store are not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			SharedProcessingSettings ps2 = obj as SharedProcessingSettings;
			if (ps2 == null)
				return false;
			if (BlendOpacity != ps2.BlendOpacity ||
				BlendRelativeEV != ps2.BlendRelativeEV ||
				BlendWithCustomPhoto != ps2.BlendWithCustomPhoto ||
				BlendSelectionsCount != ps2.BlendSelectionsCount )
				return false;

			// This offset is advanced each pass but never used to index anything in this method.
			int i=CustomColorParamStartIndex;
			for (int si = 0; si < NumberOfSettingsPerColor; si++)
			{
				ESettingColorIndex settingIndex = (ESettingColorIndex)si;
				for (int ci = 0; ci < TotalNumberOfColors; ci++)
				{
					ESettingsColorNames colorIndex = (ESettingsColorNames)ci;
					if (ps2.GetGivenColorSettingAtIndex(colorIndex, settingIndex) != GetGivenColorSettingAtIndex(colorIndex, settingIndex))
						return false;
				}
				i += CustomColorParamStepBetweenColors;
			}

			return true;
		}

		/// <summary>
		/// Gets the first color that has different values in the given settings, according to the defined order of colors in the enumeration <see cref="ESettingsColorNames"/>
		/// </summary>
		public static ESettingsColorNames GetFirstDifferentColor(SharedProcessingSettings oldSetting, SharedProcessingSettings newSetting)
		{
			for (int ci = 0; ci < TotalNumberOfColors; ci++)
			{
				ESettingsColorNames colorIndex = (ESettingsColorNames)ci;
				for (int si = 0; si < NumberOfSettingsPerColor; si++)
				{
					ESettingColorIndex settingIndex = (ESettingColorIndex)si;
					if (oldSetting.GetGivenColorSettingAtIndex(colorIndex, settingIndex) != newSetting.GetGivenColorSettingAtIndex(colorIndex, settingIndex))
					{
						return colorIndex;
					}
				}
			}
			return ESettingsColorNames.Global;
		}
		#endregion
		
		#region Colors and blending settings only

		/// <summary>
		/// Returns a new instance whose colour values match this one. Its blend values and base
		/// store keep whatever the parameterless constructor sets.
		/// </summary>
		public SharedProcessingSettings GetColorSettings()
		{
			SharedProcessingSettings settings = new SharedProcessingSettings();
			settings.ApplyColorSettings(this);
			return settings;
		}

		/// <summary>
		/// Same as GetColorSettings but copies only the four blend values.
		/// </summary>
		public SharedProcessingSettings GetBlendingSettings()
		{
			SharedProcessingSettings settings = new SharedProcessingSettings();
			settings.ApplyBlendingSettings(this);
			return settings;
		}

		/// <summary>
		/// A null argument leaves this instance unchanged. Otherwise every colour, Global included,
		/// is overwritten, so the three global setters fire their change events.
		/// </summary>
		public void ApplyColorSettings(SharedProcessingSettings settings2Apply)
		{
			if (settings2Apply == null)
				return;
			int i = CustomColorParamStartIndex;
			for (int si = 0; si < NumberOfSettingsPerColor; si++)
			{
				ESettingColorIndex settingIndex = (ESettingColorIndex)si;
				for (int ci = 0; ci < TotalNumberOfColors; ci++)
				{
					ESettingsColorNames colorIndex = (ESettingsColorNames)ci;
					SetGivenColorSettingAtIndex(colorIndex, settingIndex, settings2Apply.GetGivenColorSettingAtIndex(colorIndex, settingIndex));
				}
				i += CustomColorParamStepBetweenColors;
			}
			return ;
		}

		/// <summary>
		/// Each assignment goes through a property setter, so copying fires four change events.
		/// </summary>
		private void ApplyBlendingSettings(SharedProcessingSettings settings2Apply)
		{
			BlendOpacity = settings2Apply.BlendOpacity;
			BlendRelativeEV = settings2Apply.BlendRelativeEV;
			BlendWithCustomPhoto = settings2Apply.BlendWithCustomPhoto;
			BlendSelectionsCount = settings2Apply.BlendSelectionsCount;
		}

		#endregion

		#region Apply & save params
		/// <summary>
		/// The argument is cast with as, so for a non-SharedProcessingSettings argument
		/// ApplyColorSettings sees null and returns without doing anything.
		/// </summary>
		public override void ApplySettings(XmpSettings settings2Apply)
		{
			base.ApplySettings(settings2Apply);
			ApplyColorSettings(settings2Apply as SharedProcessingSettings);
			ApplyBlendingSettings(settings2Apply as SharedProcessingSettings);
		}

		/// <summary>
		/// No XMP file is written for this type. Overrides can supply their own saving.
		/// </summary>
		public override void SaveXmpParams(string xmpFileName)
		{
			return;
		}

		public override void SetSticky()
		{
			return;
		}

		/// <summary>
		/// Only the Original method takes its global defaults from a freshly defaulted Original
		/// ToneMappingSettings. Every other method gets zeros. Blend values are zeroed and
		/// per-colour values are left as they were.
		/// </summary>
		public override void SetDefault()
		{
			float brightness = 0, saturation = 0, temperature=0;
			if (MethodNumber == (int)EToneMappingMethod.Original)
			{
				ToneMappingSettings ptmSettings = new ToneMappingSettings(EToneMappingMethod.Original);
				ptmSettings.SetDefault();
				brightness = ptmSettings.GlobalBrightness;
				saturation = ptmSettings.GlobalSaturation;
				temperature = ptmSettings.GlobalTemperature;
			}
			GlobalBrightness = brightness;
			GlobalSaturation = saturation;
			GlobalTemperature = temperature;
			BlendOpacity = 0;
			BlendRelativeEV = 0;
			BlendSelectionsCount = 0;
			BlendWithCustomPhoto = 0;
		}

		/// <summary>
		/// Reverses GetParams and uses the same slot table. For example, a ToneCompressor reads
		/// saturation from slot 13 and brightness from slot 0. If the object is neither subtype,
		/// the global values are left untouched. The array needs at least 56 entries for the blend
		/// slots, plus enough for the colour block.
		/// </summary>
		public void SetParams(float[] tmParams)
		{
			ToneMappingSettings ToneMapSettings = this as ToneMappingSettings;

			if (ToneMapSettings != null)
			{
				// Temperature sits in slot 12 for every tone-mapping method. Saturation and
				// brightness move between slots depending on the method.
				GlobalTemperature = tmParams[12];
				if (ToneMapSettings.Method == EToneMappingMethod.Original)
				{
					GlobalSaturation = tmParams[2];
					GlobalBrightness = tmParams[8];
				}
				else if (ToneMapSettings.Method == EToneMappingMethod.ContrastOptimizer || 
					ToneMapSettings.Method == EToneMappingMethod.ToneBalancer)
				{
					GlobalSaturation = tmParams[13];
					GlobalBrightness = tmParams[8];
				}
				else if (ToneMapSettings.Method == EToneMappingMethod.ToneCompressor)
				{
					GlobalSaturation = tmParams[13];
					GlobalBrightness = tmParams[0];
				}
			}
			else
			{
				BlendingSettings blendingSettings = this as BlendingSettings;
				if (blendingSettings != null)
				{
					// Both of these blending types read saturation from slot 3, while the other
					// blending types use slot 1 or 13.
					if (blendingSettings.BlendingType == EBlendingType.BlendingFromPTGui
						|| blendingSettings.BlendingType == EBlendingType.BlendingFast)
					{
						GlobalBrightness = tmParams[6];
						GlobalSaturation = tmParams[3];
						GlobalTemperature = tmParams[12];
					}
					else if (blendingSettings.BlendingType == EBlendingType.ProcessingMode_StackExposures)
					{
						GlobalSaturation = tmParams[1];
						GlobalBrightness = tmParams[6];
						GlobalTemperature = tmParams[12];
					}
					else
					{
						GlobalSaturation = tmParams[13];
						GlobalBrightness = tmParams[6];
						GlobalTemperature = tmParams[12];
					}
				}
			}
			// Slot 54 is skipped: the blend values use slots 51, 52, 53 and 55.
			BlendOpacity = tmParams[51];
			BlendRelativeEV = tmParams[52];
			BlendWithCustomPhoto = tmParams[53];
			BlendSelectionsCount = tmParams[55];

			int i = CustomColorParamStartIndex;
			for (int si = 0; si < NumberOfSettingsPerColor; si++)
			{
				ESettingColorIndex settingIndex = (ESettingColorIndex)si;
				// The loop starts at 1, so the colour with enum value 0 is never read from the
				// array. Each setting's block begins at 20 plus 10 times the setting index. For
				// example, Temperature (si 1) for colour 2 is read from slot 32.
				for (int ci = 1; ci < TotalNumberOfColors; ci++)
				{
					ESettingsColorNames colorIndex = (ESettingsColorNames)ci;
					SetGivenColorSettingAtIndex(colorIndex, settingIndex, tmParams[i + ci]);
				}
				i += CustomColorParamStepBetweenColors;
			}
			return ;
		}

		/// <summary>
		/// Each element is unboxed with a direct (float) cast, so an element boxed as double or int
		/// throws InvalidCastException.
		/// </summary>
		public override void SetParams(object[] tmParamsO)
		{
			float[] tmParamsF = new float[tmParamsO.Length];
			for (int i = 0; i < tmParamsO.Length; i++)
				tmParamsF[i] = (float)tmParamsO[i];
			SetParams(tmParamsF);
		}

		/// <summary>
		/// Builds a fresh 60-slot array in which any slot this method does not write stays 0.
		/// Global values land in slots chosen by subtype and method, in the same layout SetParams
		/// reads.
		/// </summary>
		public override float[] GetParams()
		{
			float[] tmParams = new float[60];

			ToneMappingSettings ToneMapSettings = this as ToneMappingSettings;
			if (ToneMapSettings != null)
			{
				tmParams[12] = GlobalTemperature;
				if (ToneMapSettings.Method == EToneMappingMethod.Original)
				{
					tmParams[2] = GlobalSaturation;
					tmParams[8] = GlobalBrightness;
				}
				else if (ToneMapSettings.Method == EToneMappingMethod.ContrastOptimizer || 
					ToneMapSettings.Method == EToneMappingMethod.ToneBalancer)
				{
					tmParams[13] = GlobalSaturation;
					tmParams[8] = GlobalBrightness;
				}
				else if (ToneMapSettings.Method == EToneMappingMethod.ToneCompressor)
				{
					tmParams[13] = GlobalSaturation;
					tmParams[0] = GlobalBrightness;
				}
			}
			else
			{
				BlendingSettings blendingSettings = this as BlendingSettings;
				if (blendingSettings != null)
				{
					if (blendingSettings.BlendingType == EBlendingType.BlendingFromPTGui
						|| blendingSettings.BlendingType == EBlendingType.BlendingFast)
					{
						tmParams[6] = GlobalBrightness;
						tmParams[3] = GlobalSaturation;
						tmParams[12] = GlobalTemperature;
					}
					else if (blendingSettings.BlendingType == EBlendingType.ProcessingMode_StackExposures)
					{
						tmParams[1] = GlobalSaturation;
						tmParams[6] = GlobalBrightness;
						tmParams[12] = GlobalTemperature;
					}
					else
					{
						tmParams[13] = GlobalSaturation;
						tmParams[6] = GlobalBrightness;
						tmParams[12] = GlobalTemperature;
					}
				}
			}
			tmParams[51] = BlendOpacity;
			tmParams[52] = BlendRelativeEV;
			tmParams[53] = BlendWithCustomPhoto;
			tmParams[55] = BlendSelectionsCount;

			// Saturation fills slots 21 onward, Temperature 31 onward and Brightness 41 onward.
			// The colour value is the offset within each block, and colour 0 is left out.
			int i = CustomColorParamStartIndex;
			for (int si = 0; si<NumberOfSettingsPerColor; si++)
			{
				ESettingColorIndex settingIndex = (ESettingColorIndex)si;
				for (int ci = 1; ci < TotalNumberOfColors; ci++)
				{
					ESettingsColorNames colorIndex = (ESettingsColorNames)ci;
					tmParams[i + ci] = GetGivenColorSettingAtIndex(colorIndex, settingIndex);
				}
				i += CustomColorParamStepBetweenColors;
			}
			return tmParams;
		}
		#endregion
		
		#region settings array for builtin presets

		/// <summary>
		/// This method returns the builtin presets settings for photogrammetry
		/// </summary>
		public static XmpSettings[] GetPhotogrammetryBuiltinSettings(EHdrDocumentType docType)
		{
			return new XmpSettings[]{
			new ToneMappingSettings(EToneMappingMethod.Original, XmpSettings.ESettingsType.Default, docType,  LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsDetailsEnhancer),
					/*#### Default Exposure fusion ## */

			new BlendingSettings(EBlendingType.BlendingFromPTGui, XmpSettings.ESettingsType.Default,  LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsArchitecture, LocalText.TextBuiltinPresetsExposureFusion),
					/*#### Default Contrast Optimizer ## */
 
			new ToneMappingSettings( EToneMappingMethod.ContrastOptimizer, XmpSettings.ESettingsType.Default,  docType, 
				 LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsContrastOptimizer),
					/*#### Default Tone balancer ## */

			new ToneMappingSettings( EToneMappingMethod.ToneBalancer, XmpSettings.ESettingsType.Default,  docType, 
				 LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsArchitecture, LocalText.TextBuiltinPresetsToneBalancer),
					/*#### Default Tone compressor ## */

			new ToneMappingSettings( EToneMappingMethod.ToneCompressor, XmpSettings.ESettingsType.Default,  docType, 
				 LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsToneCompressor),
					/*#### Enhanced Enhancer ## */

			new ToneMappingSettings( EToneMappingMethod.Original, ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Enhanced, docType, 
				 LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsDetailsEnhancer),
					/*#### Intensive fusion ## */
			new BlendingSettings(EBlendingType.ProcessingMode_StackExposures, XmpSettings.ESettingsType.Default,
				 LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsExposureFusion),
					/*#### Enhanced Contrast Optimizer ## */
			new ToneMappingSettings( EToneMappingMethod.ContrastOptimizer, ToneMappingSettings.EContrastOptimizerBuiltinPreset.Enhanced2, docType, 
				 LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsContrastOptimizer),
					/*#### Painterly Enhancer ## */
			new ToneMappingSettings( EToneMappingMethod.Original, ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly, docType, 
				 LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsArtistic, LocalText.TextBuiltinPresetsDetailsEnhancer),
					/*#### Interior2 fusion ## */
			new BlendingSettings(EBlendingType.BlendingFast, BlendingSettings.EFusionRealisticBuiltinPreset.Interior2,
				 LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsArchitecture, LocalText.TextBuiltinPresetsExposureFusion),
					/*#### Vibrant Contrast Optimizer ## */
			new ToneMappingSettings( EToneMappingMethod.ContrastOptimizer, ToneMappingSettings.EContrastOptimizerBuiltinPreset.Vibrant, docType, 
				 LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsArtistic, LocalText.TextBuiltinPresetsContrastOptimizer),
					/*#### Average fusion ## */
			new BlendingSettings(EBlendingType.ProcessingMode_LDR,
				 LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsExposureFusion),
					/*#### Black and White Enhancer ## */
			new ToneMappingSettings( EToneMappingMethod.Original, ToneMappingSettings.EDetailsEnhancerBuiltinPreset.BlackAndWhite, docType, 
				 LocalText.TextBuiltinPresetsShortList, LocalText.TextBuiltinPresetsRealistic, LocalText.TextBuiltinPresetsBlackAndWhite, LocalText.TextBuiltinPresetsDetailsEnhancer)
			};
		}

		/// <summary>
		/// One label per entry returned by GetPhotogrammetryBuiltinSettings, in the same order, 13
		/// in all. Adding or reordering a preset means editing both lists together.
		/// </summary>
		public static readonly string[] LabelsTextPhotogrammetry = new string[]
		{
			LocalText.TextPresetThumbnailsPhotogrammetryEnhancerDefault,
			LocalText.TextPresetThumbnailsPhotogrammetryFusionDefault,
			LocalText.TextPresetThumbnailsPhotogrammetryContrastOptimizerDefault,
			LocalText.TextPresetThumbnailsPhotogrammetryToneBalancerDefault,
			LocalText.TextPresetThumbnailsPhotogrammetryCompressorDefault,
			LocalText.TextPresetThumbnailsPhotogrammetryEnhancerEnhanced,
			LocalText.TextPresetThumbnailsPhotogrammetryFusionIntensive,
			LocalText.TextPresetThumbnailsPhotogrammetryOptimizerEnhanced2,
			LocalText.TextPresetThumbnailsPhotogrammetryEnhancerPainterly,
			LocalText.TextPresetThumbnailsPhotogrammetryRealisticInterior2,
			LocalText.TextPresetThumbnailsPhotogrammetryOptimizerVibrant,
			LocalText.TextPresetThumbnailsPhotogrammetryAverage,
			LocalText.TextPresetThumbnailsPhotogrammetryEnhancerBlackAndWhite,
		};
		#endregion
		
		#region Private variables
		/// <summary>
		/// Both counts come from the enum member count. Adding a colour or a setting therefore
		/// changes the loop bounds and the parameter array slots used.
		/// </summary>
		private static int TotalNumberOfColors = Enum.GetValues(typeof(ESettingsColorNames)).Length;
		private static int NumberOfSettingsPerColor = Enum.GetValues(typeof(ESettingColorIndex)).Length;
		/// <summary>
		/// In GetParams and SetParams each setting owns a block of 10 slots starting at 20, and
		/// each colour's value sits at its enum value within that block.
		/// </summary>
		private const int CustomColorParamStartIndex = 20;
		private const int CustomColorParamStepBetweenColors = 10;
		/// <summary>
		/// This is the length of each per-colour array, one slot for each ESettingColorIndex value.
		/// </summary>
		private const int NumberOfParamsPerCustomColor = 3;
		#endregion
	}
}
