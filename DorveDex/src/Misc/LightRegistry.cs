using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;
using AldeFen;
using Photomatix.Misc;

namespace DorveDex.Misc
{
    /// <summary>
    /// The program's edition and its stored window state and choices.
    /// </summary>
    public static class LightRegistry
    {
        /// <summary>
        /// The program's own key, the one RegistryAccess keeps its settings under.
        /// </summary>
        private const string KeyPath = @"Software\RallaNo\DorveDex";

        /// <summary>
        /// Sets the edition flags for the program's assembly. This build is the standard
        /// edition: none of the real-estate, LorleDex, ZALRAVIK, KS2018 or FDK editions is active.
        /// </summary>
        public static void Initialize(Assembly programAssembly)
        {
            IsStandardEdition = true;
            IsRealEstateEdition = false;
            IsLorleDexVersion = false;
            IsZALRAVIKVersion = false;
            IsKS2018Version = false;
            IsFDKVersion = false;
        }

        public static bool IsStandardEdition { get; private set; }
        public static bool IsRealEstateEdition { get; private set; }
        public static bool IsLorleDexVersion { get; private set; }
        public static bool IsZALRAVIKVersion { get; private set; }
        public static bool IsKS2018Version { get; private set; }
        public static bool IsFDKVersion { get; private set; }

        /// <summary>
        /// Whether results get the watermark: true unless this program's own licence is
        /// registered.
        /// </summary>
        public static bool UnregisteredVersion(EProductType productType)
        {
            return !RegistrationController.HasRegisteredEssentialsVersion;
        }

        /// <summary>
        /// Folder of the presets of another installed program of the same maker, or null when
        /// none is recorded or the folder is gone.
        /// </summary>
        public static string PhotomatixProPresetsLocation()
        {
            string path = GetValue("ProPresetsLocation", null) as string;
            return !String.IsNullOrEmpty(path) && Directory.Exists(path) ? path : null;
        }

        /// <summary>
        /// The input window's last position as "X,Y", or null.
        /// </summary>
        public static string WindowPosition
        {
            get { return GetValue("WindowPosition", null) as string; }
            set { SetValue("WindowPosition", value); }
        }

        /// <summary>
        /// Whether a photo loaded alone starts checked.
        /// </summary>
        public static bool SelectSingleThumbnail
        {
            get { return GetInt("SelectSingleThumbnail", 1) != 0; }
            set { SetValue("SelectSingleThumbnail", value ? 1 : 0); }
        }

        /// <summary>
        /// Whether the preview follows a slider while it is dragged.
        /// </summary>
        public static bool SlidersAreRealtime
        {
            get { return GetInt("SlidersAreRealtime", 0) != 0; }
            set { SetValue("SlidersAreRealtime", value ? 1 : 0); }
        }

        public static bool CropRatioIsFixed
        {
            get { return GetInt("CropRatioIsFixed", 0) != 0; }
            set { SetValue("CropRatioIsFixed", value ? 1 : 0); }
        }

        /// <summary>
        /// Index of the chosen resize option for saving (0 keeps the original size).
        /// </summary>
        public static int SaveSizeIndex
        {
            get { return GetInt("SaveSizeIndex", 0); }
            set { SetValue("SaveSizeIndex", value); }
        }

        /// <summary>
        /// How much wider than its minimum the preview window was left; -1 when none is stored.
        /// </summary>
        public static int WidthDiff
        {
            get { return GetInt("PreviewWidthDiff", -1); }
            set { SetValue("PreviewWidthDiff", value); }
        }

        /// <summary>
        /// How much taller than its minimum the preview window was left; -1 when none is stored.
        /// </summary>
        public static int HeightDiff
        {
            get { return GetInt("PreviewHeightDiff", -1); }
            set { SetValue("PreviewHeightDiff", value); }
        }

        public static bool PreviewWindowMaximized
        {
            get { return GetInt("PreviewWindowMaximized", 0) != 0; }
            set { SetValue("PreviewWindowMaximized", value ? 1 : 0); }
        }

        public static int PreviewZoom
        {
            get { return GetInt("PreviewZoom", 0); }
            set { SetValue("PreviewZoom", value); }
        }

        /// <summary>
        /// Stores a preference that RegistryAccess reads (it reads the same key).
        /// </summary>
        public static void SetPreference(string name, int value)
        {
            SetValue(name, value);
        }

        private static object GetValue(string name, object defaultValue)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(KeyPath))
            {
                return key == null ? defaultValue : key.GetValue(name, defaultValue);
            }
        }

        private static int GetInt(string name, int defaultValue)
        {
            object value = GetValue(name, defaultValue);
            return value is int ? (int)value : defaultValue;
        }

        private static void SetValue(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                if (value == null) key.DeleteValue(name, false);
                else key.SetValue(name, value);
            }
        }
    }
}
