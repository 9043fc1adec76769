using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;

using System.Security.Cryptography;
using System.ComponentModel;

using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using System.Security.Policy;
using System.Collections.Generic;

namespace AldeFen.Processing.Settings
{
    /// <summary>
    /// Settings stored as key/value pairs in the Hashtable; subclasses map them to and from the
    /// flat float parameter arrays used by the native calls.
    /// </summary>
    public abstract class XmpSettings : Hashtable
    {

        public enum ESettingsType { None, Default, Sticky };

        private static ToneMappingSettings defaultToneCompressorSettings;
        private static ToneMappingSettings defaultDetailsEnhancerSettings;

        /// <summary>
        /// Shared by all instances and keyed by XMP file path; methodsCache always holds the same
        /// keys, so both must be added and removed together.
        /// </summary>
        protected static Dictionary<String, float[]> settingsCache = new Dictionary<string, float[]>();
        protected static Dictionary<String, int> methodsCache = new Dictionary<string, int>();

        protected bool allowFireSettingsChanged = true;

        private string lastFileNameLoaded;

        public abstract void SetParams(object[] tmParams);
        public abstract void SetDefault();
        public abstract void SetSticky();
        public abstract void SaveXmpParams(String xmpFileName);

        public abstract XmpSettings GetCopy();

        //virtual property if method number is overriden then no need to write extra code
        public virtual int MethodNumber { get { return (int)EMethod.NONE; } set { } }
        public XmpSettings() { }

        public XmpSettings(XmpSettings baseSettings)
            : this()
        {
            this.ApplySettings(baseSettings);
            lastFileNameLoaded = baseSettings.lastFileNameLoaded;
        }

        /// <summary>
        /// Missing keys return null instead of going through the base lookup, and the typed getters
        /// below rely on that.
        /// </summary>
        public override object this[object key]
        {
            get
            {
                if (this.ContainsKey(key))
                    return base[key];

                return null;
            }
            set
            {
                base[key] = value;
            }
        }

        public static ToneMappingSettings DefaultToneCompressorSettings
        {
            get
            {
                if (defaultToneCompressorSettings == null)
                {
                    defaultToneCompressorSettings = new ToneMappingSettings(EToneMappingMethod.Fusion);
                    defaultToneCompressorSettings.SetDefault();
                }
                return defaultToneCompressorSettings;
            }
        }

        public static ToneMappingSettings DefaultDetailsEnhancerSettings
        {
            get
            {
                if (defaultDetailsEnhancerSettings == null)
                {
                    defaultDetailsEnhancerSettings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
                    defaultDetailsEnhancerSettings.SetDefault();
                }
                return defaultDetailsEnhancerSettings;
            }
        }

        /// <summary>
        /// Equality compares only GetParams values, so keys outside the parameter array are
        /// ignored. GetParams returns null in this base class, so only subclasses that override it
        /// can be compared.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as XmpSettings;
            if (other != null)
            {
                float[] thisParams = this.GetParams();
                float[] otherParams = other.GetParams();
                bool res = thisParams.Length == otherParams.Length;
                for (int i = 0; i < thisParams.Length && res; i++)
                    if (thisParams[i] != otherParams[i])
                        res = false;
                return res;
            }
            else
                return false;
        }

        /// <summary>
        /// Compares these settings with the settings of an XMP file or a default preset
        /// ("*" followed by the method number).
        /// </summary>
        /// <param name="xmpFile2Comp">path to the XMP file or default preset to compare with</param>
        /// <returns></returns>
        public bool EqualsFile(String xmpFile2Comp)
        {
            XmpSettings csettings = this.GetCopy();
            bool defaultSetting = xmpFile2Comp.StartsWith("*");
            // A name starting with "*" is a default preset followed by a method number (for
            // example "*3" means method 3); anything else is read as an XMP file, and an
            // unreadable file gives method 0.
            int methodNumberOtherFile = defaultSetting ? int.Parse(xmpFile2Comp.Split("*".ToCharArray())[1]) : DetermineXmpFileMethod(xmpFile2Comp);

            if (methodNumberOtherFile != this.MethodNumber)
                return false;

            // The copy is compared, so this instance is never changed by the load or the reset.
            if (defaultSetting)
                csettings.SetDefault();
            else
                csettings.LoadXmpParams(xmpFile2Comp);
            return this.Equals(csettings);
        }

        /// <summary>
        /// Copies all the settings of another instance into this one
        /// </summary>
        /// <param name="setting2Apply">settings to copy</param>
        public virtual void ApplySettings(XmpSettings setting2Apply)
        {
            // Keys are copied to an array first so the source is not enumerated while values are
            // being read out.
            lock (setting2Apply)
            {
                string[] keys = new string[setting2Apply.Keys.Count];
                int keyIndex = 0;
                foreach (DictionaryEntry entry in setting2Apply)
                {
                    keys[keyIndex] = (string)entry.Key;
                    keyIndex++;
                }
                foreach (string key in keys)
                {
                    this[key] = setting2Apply[key];
                }
            }
        }

        /// <summary>
        /// Checks whether every setting of this instance has the same value in another one
        /// </summary>
        /// <param name="settings">settings to compare with</param>
        /// <returns>true if all values match</returns>
        public bool CompareSettings(XmpSettings settings)
        {
            lock (this)
            {
                foreach (DictionaryEntry entry in this)
                {
                    // Only keys present in this instance are checked; extra keys in the other
                    // settings do not make the result false.
                    if (!object.Equals(entry.Value, settings[entry.Key]))
                        return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Creates a new XmpSettings by reading the XMP parameters from a source file
        /// using the proper child-class (ToneMapping, Blending)
        /// </summary>
        /// <param name="xmpFile">path to the source XMP parameters</param>
        /// <returns>child instance of XmpSettings</returns>
        public static XmpSettings GetSettingsForFile(String xmpFile)
        {
            //process preset file - hard coded preset in source file - not content of file itself

            bool defaultSetting = xmpFile.StartsWith("*");
            // Method numbers below AlignHDR are tone mapping methods and the rest are blending
            // methods; NONE or less, including 0 from a failed parse, gives null.
            int method = !defaultSetting ? DetermineXmpFileMethod(xmpFile) : int.Parse(xmpFile.Split("*".ToCharArray())[1]);

            XmpSettings res = null;

            if (method > (int)EMethod.NONE)
            {
                if (method < (int)EMethod.AlignHDR)
                {
                    res = new ToneMappingSettings((EToneMappingMethod)method);
                }
                else
                    res = new BlendingSettings((EBlendingType)method);

                if (!defaultSetting)
                    res.LoadXmpParams(xmpFile);
                else
                    res.SetDefault();
            }
            return res;
        }

        public event PhotomatixEvents.SettingsChangedHandler SettingsChanged;

        /// <summary>
        /// Handlers are skipped while allowFireSettingsChanged is false, which lets subclasses make
        /// bulk changes without firing an event for each one.
        /// </summary>
        protected void FireSettingsChangedEvent(bool manual)
        {
            if (this.SettingsChanged != null && this.allowFireSettingsChanged)
                this.SettingsChanged(manual);
        }

        protected void FireSettingsChangedEvent()
        {
            this.FireSettingsChangedEvent(true);
        }

        ESettingsType settingsType = ESettingsType.Default;

        /// <summary>
        /// type of xmp settings (default or sticky)
        /// </summary>
        public ESettingsType SettingsType
        {
            get
            {
                return this.settingsType;
            }

            set
            {
                this.settingsType = value;
            }
        }

        /// <summary>
        /// Category-based settings for available settings
        /// </summary>
        ArrayList settingsCategories = new ArrayList();

        public String LastFileNameLoaded { get { return this.lastFileNameLoaded; } }

        /// <summary>
        /// Categories that are available in the settings.
        /// </summary>
        public ArrayList SettingsCategories { get { return this.settingsCategories; } }

        /// <summary>
        /// Saves XMP settings to the cache.
        /// 
        /// </summary>
        /// <param name="xmpFileName"></param>
        /// <param name="parms"></param>
        /// <param name="methodNumber"></param>
        public static void AddSettingsToCache(XmpSettings.ESettingsType settingsType, String xmpFileName, float[] parms, int methodNumber)
        {
            // Sticky settings are never cached, because the same name can hold changing values.
            // The first entry for a file wins, and a null parameter array is not stored.
            if (settingsType != ESettingsType.Sticky && !settingsCache.ContainsKey(xmpFileName) && parms != null)
            {
                settingsCache.Add(xmpFileName, parms);
                methodsCache.Add(xmpFileName, methodNumber);
            }
        }

        public static void RemoveFromCache(String xmpFileName)
        {
            if (settingsCache.ContainsKey(xmpFileName))
            {
                settingsCache.Remove(xmpFileName);
                methodsCache.Remove(xmpFileName);
            }
        }

        private bool defaultSticky = true;

        public virtual bool DefaultSticky
        {
            get
            {
                return this.defaultSticky;
            }
            set
            {
                this.defaultSticky = value;
            }
        }

        /// <summary>
        /// Remembers the XMP file name and returns its cached settings
        /// </summary>
        /// <param name="xmpFileName">Path to the XMP file containing the settings</param>
        /// <returns>Array of settings, or null if the file is not cached</returns>
        public virtual float[] LoadXmpParams(String xmpFileName)
        {
            // The file name is recorded even when the cache misses, and then null is returned. A
            // cached method that differs from this instance's method throws instead of returning
            // parameters for the wrong method.
            lastFileNameLoaded = xmpFileName;
            if (settingsCache.ContainsKey(xmpFileName))
            {
                if (methodsCache[xmpFileName] != this.MethodNumber)
                    throw new XmpSettingsException(-5, xmpFileName, this.MethodNumber);
                return settingsCache[xmpFileName];
            }
            else
                return null;
        }

        public static bool HasXmpParamsInCache(String xmpFileName)
        {
            if (settingsCache.ContainsKey(xmpFileName))
                return true;

            return false;
        }

        /// <summary>
        /// Reads the settings embedded in the photo's XMP data through the native parser; the
        /// parser's result must be positive before the values are applied with SetParams.
        /// </summary>
        public bool LoadEmbeddedSettings(PhotoImage photo)
        {
            if (photo == null || photo.ProcessingMethod <= 0)
                return false;

            if (photo.XmpData == null)
                return false;

            // These are fixed-size buffers that the native call fills; SetParams receives all 60
            // floats, each boxed as an object.
            float[] XmpParms = new float[60];
            byte[] buffer = new byte[64];
            int res = int.MinValue;

            res = InteropPM.GetSettingsFromXmp(photo.ProcessingMethod, photo.XmpData.Length, photo.XmpData, buffer, XmpParms);

            if (res > 0)
            {
                object[] vals = new object[XmpParms.Length];
                for (int i = 0; i < XmpParms.Length; i++)
                    vals[i] = XmpParms[i];
                this.SetParams(vals);
                return true;
            }
            else
                return false;
        }

        public virtual string StickyFileName { get { return ""; } }

        public string InitialXmpFileName { get; set; }

        public virtual void SaveSticky() { }



        public virtual float[] GetParams() { return null; }


        public virtual bool HasSticky { get { return false; } }

        /// <summary>
        /// Parses the file once and caches both its parameters and its method, so later calls for
        /// the same path skip the parse. Any failure gives 0, which callers treat as no method.
        /// </summary>
        public static int DetermineXmpFileMethod(String xmpFileName)
        {
            try
            {
                if (HasXmpParamsInCache(xmpFileName))
                {
                    return methodsCache[xmpFileName];
                }
                int iret = InteropPM.ParseXmp(xmpFileName, -1, null);

                float[] tmpParms = null;

                if (iret < (int)EMethod.AlignHDR)
                    tmpParms = InteropWrapper.GetXmpParams(xmpFileName, (EToneMappingMethod)iret);
                else
                    tmpParms = InteropWrapper.GetXmpParams(xmpFileName, (EBlendingType)iret);
                AddSettingsToCache(ESettingsType.Default, xmpFileName, tmpParms, iret);
                return iret;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        public virtual int DetermineFileMethod(String xmpFileName)
        {
            return DetermineXmpFileMethod(xmpFileName);
        }

        /// <summary>
        /// Method retrieving an XMP settings based on a method number
        /// </summary>
        /// <param name="method">Method number</param>
        /// <returns>Child class instance of XmpSettings</returns>
        public static XmpSettings GetXmpSettings(int method)
        {
            // Only these eight method numbers map to a settings class; any other number gives
            // null.
            if (method == (int)EMethod.DetailsEnhancer || method == (int)EMethod.Fusion || method == (int)EMethod.TonemapHighkeyDesaturated || method == (int)EMethod.BWTonemap)
                return new ToneMappingSettings((EToneMappingMethod)method);
            else if (method == (int)EMethod.AlignHDR || method == (int)EMethod.Blending || method == (int)EMethod.HDRAlign || method == (int)EMethod.HDRBlending)
                return new BlendingSettings((EBlendingType)method);
            else
                return null;
        }

        #region Property retrieving


        /// <summary>
        /// Retrieves a settings that is an integer
        /// </summary>
        /// <param name="key">Settings accessing string ID</param>
        /// <returns>int value</returns>
        public int GetPropertyInt(string key)
        {
            // Missing keys and values of another type give 0 rather than throwing; the other typed
            // getters below do the same with their own defaults.
            object setting = this[key];
            if (setting != null && setting is int)
            {
                return (int)this[key];
            }
            else
                return 0;
        }

        /// <summary>
        /// Retrieves a settings that is a float
        /// </summary>
        /// <param name="key">Settings accessing string ID</param>
        /// <returns>float value</returns>
        public float GetPropertyFloat(string key)
        {
            object setting = this[key];
            if (setting != null && setting is float)
            {
                return (float)this[key];
            }
            else
                return 0;
        }

        /// <summary>
        /// Retrieves a settings that is a string
        /// </summary>
        /// <param name="key">Settings accessing string ID</param>
        /// <returns>string value</returns>
        public string GetPropertyString(string key)
        {
            object setting = this[key];
            if (setting != null && setting is string)
            {
                return (string)this[key];
            }
            else
                return string.Empty;
        }

        /// <summary>
        /// Retrieves a settings that is a boolean
        /// </summary>
        /// <param name="key">Settings accessing string ID</param>
        /// <returns>bool value</returns>
        public bool GetPropertyBool(string key)
        {
            object setting = this[key];
            if (setting != null && setting is bool)
            {
                return (bool)this[key];
            }
            else
                return false;
        }

        /// <summary>
        /// Retrieves the aligning flag settings
        /// </summary>
        public virtual bool AlignImages { get { return GetPropertyBool("Align"); } set { this["Align"] = value; } }

        /// <summary>
        /// Retrieves the alignment type settings
        /// </summary>
        public EAlignmentType AlignmentType { get { return (EAlignmentType)GetPropertyInt("AlignmentType"); } set { this["AlignmentType"] = (int)value; } }

        /// <summary>
        /// Retrieves the alignment max shift proportion settings
        /// </summary>
        public float AlignmentMaxShiftProportion { get { return GetPropertyFloat("AlignmentMaxShiftProportion"); } set { this["AlignmentMaxShiftProportion"] = value; } }

        /// <summary>
        /// Retrieves the alignment crop flag settings
        /// </summary>
        public bool AlignmentCrop { get { return GetPropertyBool("AlignmentCrop"); } set { this["AlignmentCrop"] = value; } }

        /// <summary>
        /// Retrieves the flag allowing images of different sizes
        /// </summary>
        public bool AllowDifferentSize { get { return GetPropertyBool("AllowDifferentSize"); } set { this["AllowDifferentSize"] = value; } }
        #endregion

        /// <summary>
        /// Gets a debug dump of the XMP settings in order to be printed to the debug
        /// console.
        /// </summary>
        /// <returns>string of the current XMP settings</returns>
        public string GetDebugDump()
        {
            StringBuilder ret = new StringBuilder();
            // Each entry ends with a newline in the format prop[key]=value.
            foreach (object key in this.Keys)
            {
                object value = this[key];
                ret.AppendFormat("prop[{0}]={1}\n", key, value);
            }
            return ret.ToString();
        }

        /// <summary>
        /// Preset name value
        /// </summary>
        public String PresetName { get { return GetPropertyString("PresetName"); } set { this["PresetName"] = value; } }

        
    }
}
