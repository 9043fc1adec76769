/*
 * Stores HDR merge options, such as tone curve, deghosting, noise reduction, lens correction and
 * output colour space, as typed properties over the string-keyed store inherited from XmpSettings.
 * Each getter reads its key through the matching GetProperty helper, and each setter writes the
 * same key through the indexer, so both sides of a property must name one key. Enum properties are
 * kept as ints and cast back on read.
 */
using Photomatix.Misc;

namespace AldeFen.Processing.Settings
{
    #region HdrSettings
    /// <summary>
    /// HDR settings are properties only; every XMP load, save, default and copy operation is a
    /// no-op, and GetCopy returns null.
    /// </summary>
    public class HdrSettings : XmpSettings
    {
    	#region getters_setters

        public HdrSettings()
        {}

        /// <summary>
        /// The incoming array is ignored, so positional parameters never reach these settings;
        /// values change only through the properties below.
        /// </summary>
        public override void SetParams(object[] tmParams)
        {
        }

        public override int DetermineFileMethod(string xmpFileName)
        {
            // -1 marks that no file method applies.
            return -1;
        }

        public override float[] LoadXmpParams(string xmpFileName)
        {
            // Nothing is read from the file, so callers get null instead of a parameter array.
            return null;
        }

        public override void SaveXmpParams(string xmpFileName)
        {
            // Nop for HdrSettings
        }

        public override void SetDefault()
        {
            // Nop for HdrSettings
        }

        public override void SetSticky()
        {
            // Nop for HdrSettings
        }

        public override XmpSettings GetCopy()
        {
            return null;
        }
        #endregion
        #region LOAD/SAVE
		/// <summary>
		/// CurveType and CurveTypeInt share the "CurveType" key, as typed and raw views of one
		/// value.
		/// </summary>
		public ECurveType CurveType
		{
			get {return (ECurveType)GetPropertyInt("CurveType");}
            set {this["CurveType"] = (int)value;}
        }
		
		public int CurveTypeInt
		{
			get {return GetPropertyInt("CurveType");}
            set {this["CurveType"] = value;}
        }

        public EGhostingType GhostingType
        {
            // The stored int is cast without a range check, so a value outside the enum's named
            // members comes back as an unnamed EGhostingType.
            get { return (EGhostingType)GetPropertyInt("Ghosting"); }
            set { this["Ghosting"] = (int)value; }
        }

		public EGhostingDetection GhostingDetection
		{
			// Stored under "GhostingStrength", a different key from DeghostingStrength.
			get { return (EGhostingDetection)GetPropertyInt("GhostingStrength"); }
			set { this["GhostingStrength"] = (int)value; }
		}

		public bool DeghostingEnabled
        {
			get { return GetPropertyBool("DeghostingEnabled"); }
            set { this["DeghostingEnabled"] = value; }
        }
		
		// The strength of the deghosting
		public int DeghostingStrength
        {
			get { return GetPropertyInt("DeghostingStrength"); }
			set { this["DeghostingStrength"] = value; }
        }
        public float DeghostingBaseExposure
        {
            // A float read back from the "DeghostingBaseExposure" key, unlike the int-backed
            // deghosting properties above.
            get { return GetPropertyFloat("DeghostingBaseExposure"); }
            set { this["DeghostingBaseExposure"] = value; }
        }
        public string GhostingMaskFile
        {
			// A string value, so it is read through GetPropertyString rather than one of the
			// numeric helpers.
			get { return GetPropertyString("GhostingMaskFile"); }
			set { this["GhostingMaskFile"] = value; }
		}

		public int OutputColorSpace
        {
            get { return GetPropertyInt("OutputColorSpace"); }
            set { this["OutputColorSpace"] = value; }
        }

		public int ColorTemperature
		{
			get { return GetPropertyInt("ColorTemperature"); }
			set { this["ColorTemperature"] = value; }
		}

        public bool StripByStrip
        {
            get { return GetPropertyBool("StripByStrip"); }
			set { this["StripByStrip"] = value; }
        }

        public float DefaultEV 
        {
            get { return GetPropertyFloat("DefaultEV"); }
            set { this["DefaultEV"] = value; }
        }

        public int ForceEvSpacing
        {
            get { return GetPropertyInt("ForceEvSpacing"); }
            set { this["ForceEvSpacing"] = value; }
        }
		public bool ReduceChromaticAberrations
		{
			// The stored key is "ReduceCA", not the property name, so anything that reads the
			// store by key must use that shorter name.
			get { return GetPropertyBool("ReduceCA"); }
		    set { this["ReduceCA"] = value; }
		}

		public ENoiseReductionType ReduceNoise
		{
			// Kept as an int like the other enum properties; the strength has its own key below.
			get { return (ENoiseReductionType) GetPropertyInt("ReduceNoise"); }
			set {this["ReduceNoise"] = (int)value;}
		}

		public int NoiseReductionStrength
		{
			get { return GetPropertyInt("NoiseReductionStrength"); }
			set { this["NoiseReductionStrength"] = value; }
		}

		public bool SaveAlignedOutput
		{
			// The key carries a "Property" prefix that the property name does not.
			get { return GetPropertyBool("PropertySaveAlignedOutput"); }
			set { this["PropertySaveAlignedOutput"] = value; }
		}

		public bool AutoLensCorrection
		{
			get { return GetPropertyBool("AutoLensCorrection"); }
			set { this["AutoLensCorrection"] = value; }
		}

		public string CompatibleLens
		{
			get { return GetPropertyString("CompatibleLens"); }
			set { this["CompatibleLens"] = value; }
		}

        #endregion
    }
    #endregion
}
