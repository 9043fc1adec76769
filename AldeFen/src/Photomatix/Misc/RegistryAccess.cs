using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using Photomatix.Utils;

namespace Photomatix.Misc
{
    /// <summary>
    /// The program's stored preferences, kept in the registry under HKCU\Software\RallaNo\DorveDex
    /// (Mono keeps the registry in files), its folders, and the temporary files it creates.
    /// A value that was never stored reads as its default.
    /// </summary>
    public static class RegistryAccess
    {
        private const string KeyPath = @"Software\RallaNo\DorveDex";

        /// <summary>Noise reduction of raw photos; -1 means off.</summary>
        public enum ERawNoiseLevel
        {
            Low = 0
        }

        private static object GetValue(string subKey, string name, object defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(subKey == null ? KeyPath : KeyPath + "\\" + subKey))
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
        }

        private static int GetInt(string name, int defaultValue)
        {
            return Convert.ToInt32(GetValue(null, name, defaultValue));
        }

        private static bool GetBool(string name, bool defaultValue)
        {
            return GetInt(name, defaultValue ? 1 : 0) != 0;
        }

        private static string GetString(string name, string defaultValue)
        {
            return Convert.ToString(GetValue(null, name, defaultValue));
        }

        private static void SetValue(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
                key.SetValue(name, value);
        }

        #region Folders

        /// <summary>The folder of the running program, with its trailing separator.</summary>
        public static string MainApplicationPath
        {
            get
            {
                Assembly main = Assembly.GetEntryAssembly() ?? typeof(RegistryAccess).Assembly;
                string dir = Path.GetDirectoryName(main.Location);
                return dir.EndsWith(Path.DirectorySeparatorChar.ToString()) ? dir : dir + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>The built-in presets, beside the program.</summary>
        public static string BuiltinSettingsPath
        {
            get { return Path.Combine(MainApplicationPath, "Presets"); }
        }

        /// <summary>The ICC profiles, beside the program; ends with a separator.</summary>
        public static string IccProfilesPath
        {
            get { return Path.Combine(MainApplicationPath, "ICCProfiles") + Path.DirectorySeparatorChar; }
        }

        private static string UserDataPath
        {
            get
            {
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "RallaNo"), "DorveDex");
            }
        }

        /// <summary>
        /// The user's presets, created when asked for (the save dialog opens there); ends with a
        /// separator, as the preview window joins file names to it.
        /// </summary>
        public static string XmpSettingsPath
        {
            get { return Directory.CreateDirectory(Path.Combine(UserDataPath, "Presets")).FullName + Path.DirectorySeparatorChar; }
        }

        /// <summary>The settings each method kept from its last use; created when asked for.</summary>
        public static string XmpSettingsStickyPath
        {
            get { return Directory.CreateDirectory(Path.Combine(UserDataPath, "Sticky")).FullName; }
        }

        public static string XmpSettingsSuffixSticky
        {
            get { return "_Sticky"; }
        }

        /// <summary>The program's temporary folder; created when asked for.</summary>
        public static string TemporaryDirectory
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DorveDex")).FullName; }
        }

        /// <summary>The folder photos were last opened from.</summary>
        public static string LastOpenDirectory
        {
            get { return GetString("LastOpenDirectory", Environment.GetFolderPath(Environment.SpecialFolder.MyPictures)); }
            set { SetValue("LastOpenDirectory", value ?? string.Empty); }
        }

        #endregion

        #region Temporary files

        private static readonly List<string> temporaryFiles = new List<string>();

        static RegistryAccess()
        {
            // What is still registered when the program ends is deleted then.
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => FileUtils.CleanTempFiles(temporaryFiles.ToArray());
        }

        /// <summary>A new file name in the temporary folder, or in the given folder when it is set.</summary>
        public static string GetTemporaryFileName(string folder)
        {
            return Path.Combine(folder ?? TemporaryDirectory, "dd" + Guid.NewGuid().ToString("N") + ".tmp");
        }

        public static string GetTemporaryFileName()
        {
            return GetTemporaryFileName(null);
        }

        /// <summary>Registers a file or folder to delete when the program ends.</summary>
        public static void AddTemporaryFile(string fileName)
        {
            lock (temporaryFiles)
                temporaryFiles.Add(fileName);
        }

        public static void AddTemporaryFiles(string[] fileNames)
        {
            lock (temporaryFiles)
                temporaryFiles.AddRange(fileNames);
        }

        /// <summary>Unregisters a file that its user deleted.</summary>
        public static void RemoveTemporaryFile(string fileName)
        {
            lock (temporaryFiles)
                temporaryFiles.Remove(fileName);
        }

        #endregion

        #region Processing preferences

        public static int NumberOfProcessors
        {
            get { return Environment.ProcessorCount; }
        }

        public static int NumberOfProcessorsToUse
        {
            get { return GetInt("NumberOfProcessorsToUse", NumberOfProcessors); }
        }

        public static bool IsPlatform64Bits
        {
            get { return Environment.Is64BitProcess; }
        }

        public static int RunningPlatformBits
        {
            get { return IntPtr.Size * 8; }
        }

        public static bool IsVistaOrGreater
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        /// <summary>Colour temperature for raw conversion: 0 as shot, -1 auto, -2 the custom temperature.</summary>
        public static int DefaultWhiteBalance
        {
            get { return GetInt("DefaultWhiteBalance", (int)EWhiteBalance.AsShot); }
        }

        public static int DefaultWhiteBalanceCustomTemperature
        {
            get { return GetInt("DefaultWhiteBalanceCustomTemperature", 6500); }
        }

        public static EColorProfile DefaultColorProfile
        {
            get { return (EColorProfile)GetInt("DefaultColorProfile", (int)EColorProfile.sRGB); }
        }

        /// <summary>Conversion type of raw photos; 0 is the engine's standard one.</summary>
        public static EDemosaicingQuality DemosaicingQuality
        {
            get { return (EDemosaicingQuality)GetInt("DemosaicingQuality", 0); }
        }

        public static bool ConsiderTiffAsRaw
        {
            get { return GetBool("ConsiderTiffAsRaw", false); }
        }

        public static bool RawCorrectCA
        {
            get { return GetBool("RawCorrectCA", false); }
        }

        public static ERawNoiseLevel RawReduceNoise
        {
            get { return (ERawNoiseLevel)GetInt("RawReduceNoise", -1); }
        }

        /// <summary>Strength of the raw noise reduction, in percent.</summary>
        public static int RawReduceNoiseStrenth
        {
            get { return GetInt("RawReduceNoiseStrength", 100); }
        }

        public static EBlendingType BlendingType
        {
            get { return (EBlendingType)GetInt("BlendingType", (int)EBlendingType.Fusion); }
        }

        public static bool ToneMap360
        {
            get { return GetBool("ToneMap360", false); }
            set { SetValue("ToneMap360", value ? 1 : 0); }
        }

        public static int JpegQuality
        {
            get { return GetInt("JpegQuality", 100); }
        }

        /// <summary>IPTC keyword written into saved images; empty for none.</summary>
        public static string TagKeyword
        {
            get { return GetString("TagKeyword", string.Empty); }
        }

        public static bool UseLightUISkin
        {
            get { return GetBool("UseLightUISkin", false); }
        }

        #endregion

        #region Output names

        public static EBracketDefaultNamingType BracketDefaultNameType
        {
            get { return (EBracketDefaultNamingType)GetInt("BracketDefaultNameType", (int)EBracketDefaultNamingType.FullBracket); }
        }

        public static bool PhotoNamingAppendSuffix
        {
            get { return GetBool("PhotoNamingAppendSuffix", true); }
        }

        public static EDefaultNameSuffixType PhotoNamingSuffixType
        {
            get { return (EDefaultNameSuffixType)GetInt("PhotoNamingSuffixType", (int)EDefaultNameSuffixType.Default); }
        }

        public static string PhotoNamingCustomSuffix
        {
            get { return GetString("PhotoNamingCustomSuffix", string.Empty); }
        }

        #endregion

        #region Registration

        public static string RegistrationKey
        {
            get { return GetString("RegistrationKey", string.Empty); }
        }

        public static string RegistrationUserID
        {
            get { return GetString("RegistrationUserID", string.Empty); }
        }

        public static string RegistrationKeyPMP
        {
            get { return GetString("RegistrationKeyPMP", string.Empty); }
        }

        public static string RegistrationUserIDPMP
        {
            get { return GetString("RegistrationUserIDPMP", string.Empty); }
        }

        #endregion

        /// <summary>Preferences stored per kind of processing ("General", "GenerateHDR").</summary>
        public static readonly CombinationSettingsStore CombinationSettings = new CombinationSettingsStore();

        public class CombinationSettingsStore
        {
            private static string SubKey(string category)
            {
                return "Combination\\" + category;
            }

            /// <summary>Noise reduction strength, in percent.</summary>
            public int GetNoiseReductionStrength(string category)
            {
                return Convert.ToInt32(GetValue(SubKey(category), "NoiseReductionStrength", 100));
            }

            /// <summary>Noise reduction mode for photos of the given format.</summary>
            public ENoiseReductionType GetReduceNoise(string category, EImageFormatType format)
            {
                object all = GetValue(SubKey(category), "ReduceNoise", (int)ENoiseReductionType.None);
                return (ENoiseReductionType)Convert.ToInt32(GetValue(SubKey(category), "ReduceNoise" + (int)format, all));
            }

            public bool GetDoLensCorrection(string category)
            {
                return Convert.ToInt32(GetValue(SubKey(category), "LensCorrection", 0)) != 0;
            }
        }
    }
}
