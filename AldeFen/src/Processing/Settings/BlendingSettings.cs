/*
 * Gives a typed view of a keyed property store for the blending methods, with each property
 * reading or writing one named key. Several saturation and midtone properties are aliases of
 * GlobalSaturation and GlobalBrightness, so the methods share those values. SetParams and
 * GetParams convert between the native float array and these properties, choosing slots by
 * BlendingType, which is itself stored as an int key. Loading tries the base cache, then a native
 * read through InteropWrapper, then applies the result with SetParams; saving turns GetParams into
 * an InteropPM.WriteXmp call. The constructors start from defaults, the sticky file, an XMP file
 * or a built-in preset.
 */
using System;
using System.Collections;
using System.Collections.Specialized;	// For StringCollection
using System.IO;
using System.Text;
using System.Xml;

using Photomatix.Misc;
using System.Windows.Forms;
using Photomatix.Misc.Exceptions;

namespace AldeFen.Processing.Settings
{
	public class BlendingSettings : SharedProcessingSettings
    {
        #region Preset SettingsFilename Constants

        /// <summary>
        /// Each alias shares its value with an earlier name, and the value indexes
        /// BuiltinPresetFilesAdjust, so Default equals Surreal2 (1) and opens "Surreal2.xmp", while
        /// BlackAndWhite equals MonochromeNatural (2) and opens "FusionBW.xmp"; enum order must
        /// match the array order.
        /// </summary>
        public enum EFusionAdjustBuiltinPreset
        { FusionAdjusted, Surreal2, MonochromeNatural, Painterly5, Soft4,
          // Second names the program's preview window uses.
          Optimizer1 = Painterly5, Default = Surreal2, Use1Image = Soft4, BlackAndWhite = MonochromeNatural, Optimizer2 = FusionAdjusted }

        /// <summary>
        /// RealEstate1 aliases Interior2 at value 0, which maps to "Interior2.xmp".
        /// </summary>
        public enum EFusionRealisticBuiltinPreset
        { Interior2, RealEstate1 = Interior2 }

        public static readonly string[] BuiltinPresetFilesAdjust = new string[]
		{"FusionAdjusted.xmp", "Surreal2.xmp", "FusionBW.xmp", "Painterly5.xmp", "Soft4.xmp"};

		public static readonly string[] BuiltinPresetFilesAdjustShortList = new string[]
		{ "FusionAdjusted.xmp" };

		public static readonly string[] BuiltinPresetFilesRealistic = new string[]
		{ "Interior2.xmp" };
 
		#endregion

		#region Early Tone Operator Properties

		#region Fusion Adjust
		public float AdjustAccentuation
		{
			get{ return GetPropertyFloat("AdjustAccentuation"); }
			set{ this["AdjustAccentuation"] = value; }
		}

		public float AdjustBlendingPoint
		{
			get{ return GetPropertyFloat("AdjustBlendingPoint"); }
			set{ this["AdjustBlendingPoint"] = value; }
		}

		public float AdjustShadows
		{
			get{ return GetPropertyFloat("AdjustShadows"); }
			set{ this["AdjustShadows"] = value; }
		}

		/// <summary>
		/// Shares GlobalSaturation with IntensiveColorSaturation and RealisticColorSaturation, so
		/// setting any one of them changes all three.
		/// </summary>
		public float AdjustColorSaturation
		{
			get{return GlobalSaturation;}
			set{GlobalSaturation = value;}
		}

		public float AdjustWhiteClip
		{
			// The stored key is "AdjustWhite", not the property name, and the XMP loaders match on
			// the key.
			get{ return GetPropertyFloat("AdjustWhite"); }
			set{ this["AdjustWhite"] = value; }
		}

		public float AdjustBlackClip
		{
			get{ return GetPropertyFloat("AdjustBlack"); }
			set{ this["AdjustBlack"] = value; }
		}

		/// <summary>
		/// Aliases GlobalBrightness, the same value RealisticMidtone exposes.
		/// </summary>
		public float AdjustMidtone
		{
			get{return GlobalBrightness;}
			set{GlobalBrightness = value;}
		}

		public float AdjustSharpness
		{
			get{ return GetPropertyFloat("AdjustSharpness"); }
			set{ this["AdjustSharpness"] = value; }
		}

		//for 360 images
		public bool AdjustIs360
		{
			// Stored under "IsPano360" and also set by the natural-boost method through slot 7.
			get{ return GetPropertyBool("IsPano360");}
			set{this["IsPano360"] = value;}
		}

		#endregion

		#region Intensive
		/// <summary>
		/// SetDefault sets this to 70 whatever the native defaults hold.
		/// </summary>
		public int IntensiveRadius
		{ 
			get { return GetPropertyInt("BlendingIntensiveRadius"); }
			set { this["BlendingIntensiveRadius"] = value;}
		}

		public float IntensiveColorSaturation
		{
			get{return GlobalSaturation;}
			set{GlobalSaturation = value;}
		}

		public float IntensiveStrength
		{
			get{ return GetPropertyFloat("BlendingIntensiveStrength"); }
			set{ this["BlendingIntensiveStrength"] = value; }
		}
		#endregion

		#region Two Images Mixing
		/// <summary>
		/// SetDefault and SetSticky both reset these two indexes to 0 and 1.
		/// </summary>
		public int TwoImagesIndexImage1
		{
			get{ return GetPropertyInt("TwoImagesIndexImage1"); }
			set{ this["TwoImagesIndexImage1"] = value; }
		}

		public int TwoImagesIndexImage2
		{
			get{ return GetPropertyInt("TwoImagesIndexImage2"); }
			set{ this["TwoImagesIndexImage2"] = value; }
		}
		#endregion

		#endregion

		#region Fusion Realistic

		public float RealisticStrength
		{
			get{ return GetPropertyFloat("RealisticStrength"); }
			set{ this["RealisticStrength"] = value; }
		}

		public float RealisticBlendingPoint
		{
			get{ return GetPropertyFloat("RealisticBlendingPoint"); } 
			set{this["RealisticBlendingPoint"] = value; } 
		}

		public float RealisticHighlights
		{
			get{ return GetPropertyFloat("RealisticHighlights"); }
			set{ this["RealisticHighlights"] = value; }
		}

		public float RealisticShadows
		{
			get{ return GetPropertyFloat("RealisticShadows"); }
			set{ this["RealisticShadows"] = value; }
		}

		public float RealisticColorSaturation
		{
			get{return GlobalSaturation;}
			set{GlobalSaturation = value;}
		}

		public float RealisticMidtone
		{
			get{return GlobalBrightness;}
			set{GlobalBrightness = value;}
		}

		public float RealisticSharpness
		{
			get{ return GetPropertyFloat("RealisticSharpness"); }
			set{ this["RealisticSharpness"] = value; }
		}

		public float RealisticRadiusFactor
		{
			get{ return GetPropertyFloat("RealisticRadiusFactor"); } 
			set{this["RealisticRadiusFactor"] = value; }
		}

		public float RealisticInfluence
		{
			get{ return GetPropertyFloat("RealisticInfluence"); }
			set{ this["RealisticInfluence"] = value; }
		}
		#endregion

		#region Value Conversions
		public override bool HasSticky
		{
			get
			{
				// FileInfo can throw on a malformed path; any SystemException is reported as no
				// sticky file.
				try
				{
					FileInfo fileInfo = new FileInfo(StickyFileName);
					return fileInfo.Exists;
				}
				catch (SystemException)
				{
					return false;
				}
			}
		}
	
		public override string StickyFileName
		{
			get
			{
				// Builds "{short method name}{sticky suffix}.{extension}" under the sticky
				// settings folder, so each blending method has its own sticky file.
				return Path.Combine(RegistryAccess.XmpSettingsStickyPath, String.Format(
					"{0}{1}.{2}", LocalText.GetMethodNameShort(BlendingType),
					RegistryAccess.XmpSettingsSuffixSticky,
					PhotomatixConstants.XmpDefaultExtension));
			}
		}
		#endregion

		public override object Clone()
		{
			Hashtable h = (Hashtable)base.Clone();
			return new BlendingSettings(this);
		}

		#region Constructors
		public BlendingSettings() { }

		/// <summary>
		/// Any type other than Sticky, including None, falls back to the defaults.
		/// </summary>
		public BlendingSettings(EBlendingType method, XmpSettings.ESettingsType settingType):this()
		{
			BlendingType = method;
			if (settingType == XmpSettings.ESettingsType.Default)
				SetDefault();
			else if (settingType == XmpSettings.ESettingsType.Sticky)
				SetSticky();
			else
				SetDefault();
		}

		/// <summary>
		/// The categories are appended after the settings have been loaded.
		/// </summary>
		public BlendingSettings(EBlendingType method, XmpSettings.ESettingsType settingType, params string[] categories):
			this(method, settingType)
		{
			SettingsCategories.AddRange(categories);
		}

		public BlendingSettings(EBlendingType method, string initXmpFile):this()
		{
			InitialXmpFileName = initXmpFile;
			// BlendingType must be set before loading, because the native read and SetParams both
			// switch on it.
			BlendingType = method;
			LoadXmpParams(initXmpFile);
		}

		public BlendingSettings(XmpSettings baseSettings): base(baseSettings) { }

		#region Builtin Preset Constructors
		/// <summary>
		/// The preset's numeric value indexes the file array, so an alias loads the same file as
		/// the name it aliases.
		/// </summary>
		public BlendingSettings(EBlendingType method, EFusionAdjustBuiltinPreset preset):
			this(method, Path.Combine(RegistryAccess.BuiltinSettingsPath, BuiltinPresetFilesAdjust[(int)preset])) { }

		public BlendingSettings(EBlendingType method, EFusionRealisticBuiltinPreset preset):
			this(method, Path.Combine(RegistryAccess.BuiltinSettingsPath, BuiltinPresetFilesRealistic[(int)preset])) { }

		#endregion

		#region with categories
		public BlendingSettings(EBlendingType method, EFusionAdjustBuiltinPreset preset, params string[] categories)
			: this(method, preset)
		{
			SettingsCategories.AddRange(categories);
		}

		public BlendingSettings(EBlendingType method, EFusionRealisticBuiltinPreset preset, params string[] categories)
			: this(method, preset)
		{
			SettingsCategories.AddRange(categories);
		}
		#endregion

		#region CTOR over ride
		/// <summary>
		/// None sends construction through SetDefault.
		/// </summary>
		public BlendingSettings(EBlendingType method) : this(method, XmpSettings.ESettingsType.None)
		{
		}

		public BlendingSettings(EBlendingType method, params string[] categories) : this(method)
		{
			SettingsCategories.AddRange(categories);
		}

		#endregion


		#endregion
		public EBlendingType BlendingType
		{
			get { return (EBlendingType)MethodNumber; }
			set { MethodNumber = (int)value; }
		}
		/// <summary>
		/// BlendingType is kept as this int under the "BlendingType" key.
		/// </summary>
		public override int MethodNumber
		{
			get { return GetPropertyInt("BlendingType"); }
			set { this["BlendingType"] = value; }
		}
		public void SetParams(float[] blendingParams)
		{
			// Change events are suppressed while the base and per-method slots are written, so
			// listeners get one event at the end instead of one per property.
			lock (this)
			{
				allowFireSettingsChanged = false;
				base.SetParams (blendingParams);
				// The array must be long enough for the method: AdjustedNoBlur reads up to index 8
				// and the natural-boost case up to index 10, and a shorter array throws
				// IndexOutOfRangeException.
				switch (BlendingType)
				{
					case EBlendingType.MertensNoAlign:	            //MERT_EXP_WL_COEF_P4;	//4
						break;
					case EBlendingType.AdjustedNoBlur:				//MERT_AlignEarlyProc
						AdjustAccentuation = blendingParams[0];	    //MERT_EXP_NonLinear
						AdjustBlendingPoint = blendingParams[1];	//MERT_EXP_Contrast
						AdjustShadows = blendingParams[2];	    	//MERT_EXP_Strength
						AdjustWhiteClip = blendingParams[4];	    //MERT_EXP_Wl
						AdjustBlackClip = blendingParams[5];		//MERT_EXP_Lightness
						// Any positive value counts as true: 0.5f gives true, 0 or -1 gives false.
						AdjustIs360 = blendingParams[7] > 0;	    //MERT_EXP_Flat 
						AdjustSharpness = blendingParams[8];		//MERT_EXP_Sharpness
						break;
					case EBlendingType.Intensive:		            //MERT_CONTRAST
						IntensiveStrength = blendingParams[0];	    //MERT_CONTRAST_Contrast
						// The float is truncated, so 70.9 gives a radius of 70.
						IntensiveRadius = (int)blendingParams[2];	//MERT_CONTRAST_Blur	
						break;
					case EBlendingType.TwoImagesMixing:
						TwoImagesIndexImage1 = (int)blendingParams[0];
						TwoImagesIndexImage2 = (int)blendingParams[1];
						break;				
					case EBlendingType.ExposureFusionWithNaturalBoost:
						RealisticStrength = blendingParams[0];
						RealisticHighlights = blendingParams[1];
						RealisticShadows = blendingParams[2];
						AdjustIs360 = blendingParams[7] > 0;	    //MERT_EXP_Flat
						RealisticSharpness = blendingParams[8];
						RealisticRadiusFactor = blendingParams[9];
						RealisticInfluence = blendingParams[10];
						break;
				}

				allowFireSettingsChanged = true;
				FireSettingsChangedEvent();
			}
		}

		#region More convenience methods for dealing with params
		public override void SetParams(object[] tmParamsO)
		{
			float[] tmParams = new float[tmParamsO.Length];
			for (int i = 0; i < tmParamsO.Length; i++)
				tmParams[i] = (float)tmParamsO[i];
			SetParams(tmParams);
		}
		public override float[] GetParams()
		{
			// Starts from the base array and overwrites only the slots the current method owns.
			float[] blendingParams = base.GetParams();
			#region Cases
			switch (BlendingType)
			{
				case EBlendingType.MertensNoAlign:	            //MERT_EXP_WL_COEF_P4;	//4
					break;
				case EBlendingType.AdjustedNoBlur:	            //MERT_AlignEarlyProc
					blendingParams[0] = AdjustAccentuation;	    //MERT_EXP_NonLinear
					blendingParams[1] = AdjustBlendingPoint;	//MERT_EXP_Contrast
					blendingParams[2] = AdjustShadows;	    	//MERT_EXP_Strength
					blendingParams[4] = AdjustWhiteClip;	    //MERT_EXP_Wl
					blendingParams[5] = AdjustBlackClip;		//MERT_EXP_Lightness
					// Slot 7 is written only when the flag is set; when it isn't, the base value
					// stays.
					if (AdjustIs360) blendingParams[7] = 1.0f;	//MERT_EXP_Flat
                    blendingParams[8] = AdjustSharpness;		//MERT_EXP_Sharpness
					break;
				case EBlendingType.Intensive:		            //MERT_CONTRAST
					blendingParams[0] = IntensiveStrength;	    //MERT_CONTRAST_Contrast
					blendingParams[2] = IntensiveRadius;	    //MERT_CONTRAST_Blur
					break;
				case EBlendingType.TwoImagesMixing:
					blendingParams[0] = TwoImagesIndexImage1;
					blendingParams[1] = TwoImagesIndexImage2;
					break;
				case EBlendingType.ExposureFusionWithNaturalBoost:
					blendingParams[0] = RealisticStrength;
					blendingParams[1] = RealisticHighlights;
					blendingParams[2] = RealisticShadows;
					if (AdjustIs360) blendingParams[7] = 1.0f;	//MERT_EXP_Flat
					blendingParams[8] = RealisticSharpness;
					blendingParams[9] = 1.0f;
					break;
			}
			#endregion
			return blendingParams;
		}
		#endregion
		#region Common Methods

		public override bool Equals(object obj)
		{
			// Requires the exact same runtime type, the same method and equal base settings; types
			// without a branch below, such as TwoImagesMixing, are then equal. Floats are compared
			// exactly.
			if (obj.GetType() != this.GetType())
				return false;

			BlendingSettings other = obj as BlendingSettings;

			if (other == null)
				return false;
			else if (other.BlendingType != BlendingType)
				return false; 
			else if (! base.Equals(obj))
				return false;

			#region Blending Types
			else if (other.BlendingType == EBlendingType.AdjustedNoBlur)
			{
				return 
					other.AdjustAccentuation == AdjustAccentuation &&
					other.AdjustBlendingPoint == AdjustBlendingPoint &&
					other.AdjustShadows == AdjustShadows &&
					other.AdjustColorSaturation == AdjustColorSaturation &&
					other.AdjustWhiteClip == AdjustWhiteClip &&
					other.AdjustBlackClip == AdjustBlackClip &&
					other.AdjustMidtone == AdjustMidtone &&
					other.AdjustSharpness == AdjustSharpness &&
					other.AdjustIs360 == AdjustIs360;
			}
			 else if(other.BlendingType == EBlendingType.Intensive)
			{
				return
				other.IntensiveRadius == IntensiveRadius &&
					other.IntensiveColorSaturation == IntensiveColorSaturation &&
					other.IntensiveStrength == IntensiveStrength;
			}
	
			else if(other.BlendingType == EBlendingType.ExposureFusionWithNaturalBoost)
			{
				return
					other.RealisticStrength == RealisticStrength &&
					other.RealisticBlendingPoint == RealisticBlendingPoint &&
					other.RealisticHighlights == RealisticHighlights &&
					other.RealisticShadows == RealisticShadows &&
					other.RealisticColorSaturation == RealisticColorSaturation &&
					other.RealisticMidtone == RealisticMidtone &&
					other.RealisticSharpness == RealisticSharpness &&
					other.AdjustIs360 == AdjustIs360;
			}
			#endregion

			else return true;
		}
		#endregion

		#region File Handling
		#region Xml Loading/Saving methods

		// Load _Blending.xmp file & set all parameters from the settings.
		public void LoadXmpParamsOld(string xmpFileName)
		{
			// Change events stay off while keys are rewritten one by one.
			allowFireSettingsChanged = false;
			try
			{
				// Resetting first makes every key exist with a typed value, so each element below
				// is parsed according to the type that key already holds.
				SetDefault (); // Need to explicitly get empty values ...
				XmlDocument aXmlDoc = new XmlDocument ();
				// With no resolver, external references in the file are not fetched.
				aXmlDoc.XmlResolver = null;
				aXmlDoc.Load (xmpFileName);
				XmlNode aSettingsNode = aXmlDoc.SelectSingleNode("settings");
				foreach (XmlNode aNode in aSettingsNode.ChildNodes)
				{
					string name = aNode.Name;

					// Elements whose names aren't existing keys are ignored, and elements without
					// a text child are skipped.
					if (ContainsKey(name))
					{
						object obj = this[name];
						Type t = obj.GetType();

						if( aNode.FirstChild is XmlText )
						{
							XmlText xText = aNode.FirstChild as XmlText;
							string val = xText.Value;

							if(t.Equals(typeof(float)))
								this[name] = float.Parse(val);

							else if(t.Equals(typeof(int)))
								this[name] = int.Parse(val);
				
							else if(t.Equals(typeof(bool)))
								this[name] = bool.Parse(val);

							else this[name] = val;
						}
						
					}
				}
				
			}
			finally
			{
				allowFireSettingsChanged = true;
			}
		}
		// Takes the params from the base loader, or else reads them natively and caches them.
		public override float[] LoadXmpParams(string xmpFileName)
		{
			float[] tmParams = base.LoadXmpParams(xmpFileName);
			// A null from the base means nothing is cached, so the params are read natively and
			// cached under SettingsType, file name and MethodNumber.
			if (tmParams == null)
			{
				tmParams = InteropWrapper.GetXmpParams(xmpFileName, BlendingType);
				XmpSettings.AddSettingsToCache(SettingsType, xmpFileName, tmParams, MethodNumber);
			}
			// Applies the params to this object and raises one change event; callers receive null
			// rather than the array.
			SetParams(tmParams);
			return null;
		}
		public void SaveXmpParamsOld(string xmpFileName)
		{
			// Saves all the Metadata of the object.
		
			XmlWriter writer = new XmlTextWriter(xmpFileName,new UTF8Encoding());
			XmlDocument doc = new XmlDocument();
			doc.LoadXml("<settings/>");
			
			// Writes one element per key, with the value's .NET type name as an attribute and its
			// ToString text as content.
			foreach(string key in Keys )
			{
				object val = this[key];
			
				XmlElement elem = doc.CreateElement(key);
				
				elem.SetAttribute("type", val.GetType().ToString());
			
				XmlText text = doc.CreateTextNode(val.ToString());
				
				elem.AppendChild(text);
				
				doc.DocumentElement.AppendChild(elem);
			}
			doc.WriteTo(writer);
			writer.Close ();
		}

		public override void SaveXmpParams (string xmpFileName)
		{
			// Saves through the native InteropPM.WriteXmp rather than the C# version above.

			float[] tmParams = GetParams ();
			int rc = 0;

			// Only these three methods are written; for the rest rc stays 0, nothing is saved and
			// no exception is thrown.
			if ((BlendingType == EBlendingType.Intensive) ||
				(BlendingType == EBlendingType.AdjustedNoBlur) ||
				(BlendingType == EBlendingType.ExposureFusionWithNaturalBoost))
			{
				int methodNum = (int)BlendingType;
                rc = InteropPM.WriteXmp(xmpFileName, methodNum, tmParams);
			}

			// A negative native code means the write failed.
			if (rc < 0)
				throw new PhotomatixException ("Couldn't save XMP params, rc=" + rc.ToString ());
		}
		#endregion

		public override void SetDefault()
		{
			// Native defaults are applied first; the fixed values below then override whatever
			// those defaults put in the same properties.
			SetParams (InteropWrapper.GetDefaultXmpParams ((int)BlendingType));

			#region early methods

			AdjustIs360 = false;
			IntensiveRadius = 70;

			TwoImagesIndexImage1 = 0;
			TwoImagesIndexImage2 = 1;
			#endregion

			#region both_realistic_methods
			RealisticRadiusFactor = 5;
			RealisticInfluence = 10;
			#endregion
		}

		public override void SetSticky()
		{
			try
			{
				// Set before loading so that the cache entry made by LoadXmpParams is recorded as
				// sticky.
				this.SettingsType = XmpSettings.ESettingsType.Sticky;
				this.LoadXmpParams (StickyFileName);
				this.TwoImagesIndexImage1 = 0;
				this.TwoImagesIndexImage2 = 1;
			}
			catch (Exception)
			{
				// A missing or unreadable sticky file, or any other exception, leaves the defaults
				// in place instead.
				this.SetDefault ();
			}
		}
		public override void SaveSticky ()
		{
			try
			{
				// Failures are swallowed, so a sticky file that couldn't be written is only
				// noticed on the next load.
				SaveXmpParams(StickyFileName);
			}
			catch(Exception)
			{}
		}
		#endregion
		public override XmpSettings GetCopy()
		{
			// The new object starts from defaults for the same method before ApplySettings copies
			// this one's values.
			BlendingSettings copy = new BlendingSettings (BlendingType);
			copy.ApplySettings (this);
			return copy;
		}
	}
}
