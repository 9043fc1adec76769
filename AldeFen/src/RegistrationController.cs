/*
 * Classifies license keys by normalising them into dash-separated groups of four and handing them
 * to native checks in InteropPM, returning the first license type whose check accepts the key. The
 * Is...License helpers turn that type into yes-or-no answers. The HasRegistered... properties feed
 * those helpers keys taken from RegistryAccess or read straight from the current user's registry.
 * Nothing is cached here: every property access asks for the keys again and reruns the native
 * checks, which can mean several calls for one answer.
 */
using System;
using System.Text;
using Microsoft.Win32;
using Photomatix.Misc;
using Photomatix.Utils;

namespace AldeFen
{
    public  class RegistrationController
    {
        /// <summary>
        /// Both paths are opened under HKEY_CURRENT_USER by the properties below, so a registration
        /// made under another Windows user is not seen.
        /// </summary>
        private const string PathPhotomatixLightRegistration = @"SOFTWARE\RallaNo\PhotomatixLight\Registration";
        private const string PathPluginRegistration = @"SOFTWARE\BravoMex\Photomatix\ToneMappingPlugin\Registration";

        private const char DashSign = '-';

        public const string LastVersion6 = "6.3";
        public const string LastVersion5 = "5.1.3";
        public const string LastOlderVersion = "4.2.7";


        /// <summary>
        /// Unknown is 0, the result for any key that no check accepts, and PME is never returned by
        /// GetPhotomatixProLicenseType.
        /// </summary>
        public enum ELicenseType
        {
            Unknown = 0,

            PMPV20 = 20,
            PMPV24 = 24,
            PMPV32 = 40,
            PMPV5 = 50,
            PMPV6 = 60,
            PMPV7 = 70,

            BundleV4 = 140,
            BundleV5 = 150,
            BundleV6 = 160,
            BundleV7 = 170,

            LinuxPM = 210,

            PMERE = 310,

            PME = -10,
            TMP = -20
        }

        //put a - every 4 characters, skipping any '-' that is already there
        public static string AddDashIfMissing(string key)
        {
            // Strings shorter than 16 come back unchanged, so a key that strips down below 16
            // characters can never reach the 19 or 24 lengths the caller expects.
            if (key.Length < 16) return key;
            int iStep = 4;
            int iSrc = 0;
            System.Text.StringBuilder outBuf = new System.Text.StringBuilder();
            // Each pass copies four characters and adds a dash unless the copy ended at the end of
            // the string, and a dash already sitting at a group boundary is skipped so it is not
            // doubled. ABCDEFGHIJKLMNOP becomes ABCD-EFGH-IJKL-MNOP, and ABCD-EFGH-IJKL-MNOP
            // passes through as it is.
            while (iSrc < (key.Length - iStep + 1))
            {
                string nuggie = key.Substring(iSrc, iStep);
                outBuf.Append(nuggie);
                iSrc += iStep;
                if (iSrc < key.Length)
                {
                    if (key[iSrc] == DashSign) iSrc++; // move past a '-', if its there
                    outBuf.Append(DashSign);
                }
            }
            return outBuf.ToString();
        }

        //strip out any characters other than digits and letters A-Z
        public static string StripNonAlphaNumeric(string s2Strip)
        {
            System.Text.StringBuilder outBuf = new System.Text.StringBuilder();
            // Upper-casing first lets lower-case letters pass the A to Z filter, so abcd-1234
            // becomes ABCD1234.
            string src = s2Strip.ToUpper();
            for (int iSrc = 0; iSrc < src.Length; iSrc++)
            {
                char ch = src[iSrc];
                if ((ch >= '0' && ch <= '9') || (ch >= 'A' && ch <= 'Z')) outBuf.Append(ch);
            }
            return outBuf.ToString();
        }

        //strip non alnum chars from the string and then add dashes
        public static string GetFormattedLicense(string license2Format)
        {
            // Stripping before dashing means spaces, dots or misplaced dashes do not matter: 16
            // letters and digits give a 19-character key, and 20 give a 24-character key.
            return RegistrationController.AddDashIfMissing(RegistrationController.StripNonAlphaNumeric(license2Format.Trim()));
        }

        /// <summary>
        /// Returns Unknown for null or wrongly sized keys and for keys that no check accepts.
        /// </summary>
        public static ELicenseType GetPhotomatixProLicenseType(string userId, string licKey)
        {
            int iRetCode = 0;

            try
            {
                // This length test runs on the raw key with its separators, so it only rejects
                // plainly short input, and the formatted-length test below catches the rest.
                if (licKey == null || licKey.Length < 16) return ELicenseType.Unknown;
                string licenseKey19 = RegistrationController.GetFormattedLicense(licKey);

                // short key = 19 characters - formatted as 0000-0000-0000-0000
                bool isShortKey = licenseKey19.Length == 19;

                // long key = 24 characters - formatted as 0000-0000-0000-0000-0000
                bool isLongKey = licenseKey19.Length == 24;
                if (!isShortKey && !isLongKey) return ELicenseType.Unknown;

                #region -------- Photomatix Pro licenses

                // Checks run from newest to oldest and the first one returning 1 wins, so a key
                // that passed several checks would be reported only as the earliest in this order.
                if (isLongKey)
                {
                    // The first argument to clef20 equals the numeric value of the type returned
                    // when it gives 1, for example 170 for BundleV7.
                    iRetCode = InteropPM.clef20(70, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.PMPV7;
                    
                    iRetCode = InteropPM.clef20(170, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.BundleV7;
                    
                    iRetCode = InteropPM.clef20(60, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.PMPV6;
                    
                    iRetCode = InteropPM.clef20(160, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.BundleV6;

                    iRetCode = InteropPM.clef20(50, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.PMPV5;

                    iRetCode = InteropPM.clef20(150, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.BundleV5;

                    iRetCode = InteropPM.clef20(140, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.BundleV4;

                    iRetCode = InteropPM.clef20(210, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.LinuxPM;

                    iRetCode = InteropPM.clef20(310, licenseKey19);
                    if (iRetCode == 1) return ELicenseType.PMERE;

                    // This check and the short-key checks below get the raw key as typed, not the
                    // formatted one, and a null user ID is passed here as an empty string of
                    // length 0.
                    iRetCode = InteropPM.gjcheck_psplugin(licKey, userId ?? "", (userId ?? "").Length);
                    if (iRetCode == 1) return ELicenseType.TMP;
                }

                else if (isShortKey)
                {
                    iRetCode = InteropPM.ser_pmp32(licenseKey19);
                    if (iRetCode == 1) return ELicenseType.PMPV32;
                    
                    // pm_check_v4 and pm_check_old signal a match with 3 rather than 1.
                    iRetCode = InteropPM.pm_check_v4(licKey);
                    if (iRetCode == 3) return ELicenseType.PMPV24;

                    // Without a user ID, short keys can only be recognised as PMPV32 or PMPV24.
                    if (!String.IsNullOrEmpty(userId))
                    {
                        iRetCode = InteropPM.pm_check_old(userId, licKey);
                        if (iRetCode == 3) return ELicenseType.PMPV20;

                        iRetCode = InteropPM.gjcheck_psplugin(licKey, userId, userId.Length);
                        if (iRetCode == 1) return ELicenseType.TMP;
                    }
                }

                #endregion
            }
            catch (SystemException e)
            {
                // Only SystemException is caught and traced, after which the key counts as
                // Unknown; other exception types reach the caller.
                MiscUtils.TraceMsg("16.5");
                MiscUtils.TraceMsg("Recovered terug from {0}", e);
            }
            return ELicenseType.Unknown;
        }

        /// <summary>
        /// With a null user ID, short keys that need one (PMPV20 and short TMP keys) always come
        /// back Unknown, and long keys are tried as TMP with an empty ID.
        /// </summary>
        public static ELicenseType GetPhotomatixProLicenseType(string licKey)
        {
            return GetPhotomatixProLicenseType(null, licKey);
        }

        public static bool IsPhotomatixPro7License(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.BundleV7 || license == ELicenseType.PMPV7);
        }

        public static bool IsPhotomatixPro6License(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.BundleV6 || license == ELicenseType.PMPV6);
        }

        public static bool IsPhotomatixPro5License(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.BundleV5 || license == ELicenseType.PMPV5);
        }

        /// <summary>
        /// PMPV32 short keys count as version 4 here, alongside BundleV4.
        /// </summary>
        public static bool IsPhotomatixPro4License(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.BundleV4 || license == ELicenseType.PMPV32);
        }

        public static bool IsPhotomatixBundle6License(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.BundleV6);
        }

        public static bool IsPhotomatixBundle5License(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.BundleV5);
        }

        /// <summary>
        /// PMPV20 is accepted together with every bundle type.
        /// </summary>
        public static bool isValidForPhotomatixBundleLicenseInfo(string userId, string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(userId, licKey);

            return (license == ELicenseType.BundleV7 || license == ELicenseType.BundleV6 ||
                    license == ELicenseType.BundleV5 || license == ELicenseType.BundleV4 || license == ELicenseType.PMPV20);
        }

        /// <summary>
        /// Uses its own native check instead of GetPhotomatixProLicenseType, and a result of 3 or
        /// more counts as valid.
        /// </summary>
        public static bool IsDorveDexLicense(string licKey)
        {
            if (String.IsNullOrEmpty(licKey)) return false;
            try
            {
                string licenseKey19 = RegistrationController.GetFormattedLicense(licKey);
                return (InteropPM.ser_pml(licenseKey19) >= 3);
            }
            catch (Exception)
            {
                //we quietly ignore errors and treat the key as not valid
            }
            return false;
        }

        public static bool IsDorveDexRealEstateLicense(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.PMERE);

        }

        /// <summary>
        /// Only TMP or PMPV20 count here, and bundles are not accepted, unlike
        /// IsValidForToneMappingPluginLicenseInfo.
        /// </summary>
        public static bool IsToneMappingPluginLicense(string userId, string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(userId, licKey);

            return (license == ELicenseType.TMP || license == ELicenseType.PMPV20);
        }

        public static bool IsPhotomatixLinuxLicense(string licKey)
        {
            ELicenseType license = GetPhotomatixProLicenseType(licKey);

            return (license == ELicenseType.LinuxPM);
        }

        public static bool IsValidForToneMappingPluginLicenseInfo(string userId, string licKey)
        {
            if (IsToneMappingPluginLicense(userId, licKey)) return true;

            ELicenseType license = GetPhotomatixProLicenseType(userId, licKey);

            // Check if a user who registered a bundle can also use
            // the Tone Mapping Plugin
            return (license == ELicenseType.TMP || license == ELicenseType.PMPV20
                 || license == ELicenseType.BundleV4 || license == ELicenseType.BundleV5
                 || license == ELicenseType.BundleV6 || license == ELicenseType.BundleV7);
        }

        ///////////////////////////////////////////////////////////////////////////

        public static bool HasRegisteredPhotomatixPro8
        {
            // Always false, so HasRegisteredNextVersion is also always false.
            get { return false; }
        }

        /// <summary>
        /// RegistrationKey is checked without a user ID, so short keys that need one are not
        /// recognised.
        /// </summary>
        public static bool HasRegisteredPhotomatixPro7
        {
            get { return IsPhotomatixPro7License(RegistryAccess.RegistrationKey); }
        }

        public static bool HasRegisteredPhotomatixPro6
        {
            get { return IsPhotomatixPro6License(RegistryAccess.RegistrationKey); }
        }

        public static bool HasRegisteredPhotomatixPro5
        {
            get { return IsPhotomatixPro5License(RegistryAccess.RegistrationKey); }
        }

        public static bool HasRegisteredCurrentVersion
        {
            // Only versions 6 and 7 count as current, so a version 5 or older key makes
            // UnregisteredVersion() return true.
            get { return (HasRegisteredPhotomatixPro6 || HasRegisteredPhotomatixPro7); }
        }

        public static bool HasRegisteredBundleAnyVersion
        {
            get
            {
                // Reads the PMP-specific user ID and key from RegistryAccess, while the other
                // properties use RegistrationUserID and RegistrationKey.
                string uid = RegistryAccess.RegistrationUserIDPMP;
                string key = RegistryAccess.RegistrationKeyPMP;

                ELicenseType licenseType = GetPhotomatixProLicenseType(uid, key);
                return (licenseType == ELicenseType.PMPV20 ||
                            licenseType == ELicenseType.BundleV4 || licenseType == ELicenseType.BundleV5 ||
                            licenseType == ELicenseType.BundleV6 || licenseType == ELicenseType.BundleV7);
            }
        }

        public static bool IsRegisteredForToneMappingPlugin
        {
            get { return HasRegisteredBundleAnyVersion || HasRegisteredToneMappingPlugin; }
        }

        public static bool HasRegisteredNextVersion
        {
            get { return HasRegisteredPhotomatixPro8; }
        }

        public static bool HasRegisteredPhotomatixPro4
        {
            get { return IsPhotomatixPro4License(RegistryAccess.RegistrationKey); }
        }

        public static bool HasRegisteredEssentialsVersion
        {
            get
            {
                // A missing subkey means not registered, and an empty or non-string Key value also
                // gives false, since as string yields null for other value types.
                RegistryKey rKey = Registry.CurrentUser.OpenSubKey(PathPhotomatixLightRegistration);
                if (rKey == null) return false;

                try
                {
                    string key = rKey.GetValue("Key") as string;
                    if (!String.IsNullOrEmpty(key)) return IsDorveDexLicense(key);
                }
                catch (Exception) { }

                return false;
            }
        }

        public static bool HasRegisteredToneMappingPlugin
        {
            get
            {
                bool res = false;

                // The plugin's own registry entry is checked first; when it is missing, empty or
                // rejected, the main registration pair from RegistryAccess is tried instead.
                RegistryKey rKey = Registry.CurrentUser.OpenSubKey(PathPluginRegistration);
                if (rKey != null)
                {
                    try
                    {
                        string key = rKey.GetValue("Key") as string;
                        string userID = rKey.GetValue("UserID", string.Empty) as string;

                        if (!String.IsNullOrEmpty(key))
                            res = IsToneMappingPluginLicense(userID, key);
                    }
                    catch (Exception) { }
                }

                if (!res)
                {
                    res = IsToneMappingPluginLicense(RegistryAccess.RegistrationUserID, RegistryAccess.RegistrationKey);
                }

                return res;
            }
        }

        public static bool HasValidLicensePMP
        {
            get
            {
                // Any recognised type counts, including old versions and TMP.
                ELicenseType licenseType = GetPhotomatixProLicenseType(RegistryAccess.RegistrationUserID, RegistryAccess.RegistrationKey);
                return (licenseType != ELicenseType.Unknown);
            }
        }

        public static bool HasToUpgrade
        {
            get
            {
                ELicenseType licenseType = GetPhotomatixProLicenseType(RegistryAccess.RegistrationUserID, RegistryAccess.RegistrationKey);
                // Only these older types count, so PMPV6, PMPV7, LinuxPM, PMERE and TMP keys give
                // false.
                return (licenseType == ELicenseType.PMPV24 ||
                        licenseType == ELicenseType.PMPV20 ||
                        licenseType == ELicenseType.PMPV32 ||
                        licenseType == ELicenseType.BundleV4 ||
                        licenseType == ELicenseType.PMPV5 ||
                        licenseType == ELicenseType.BundleV5);
            }
        }

        public static bool CanRemoveWatermarks
        {
            get
            {
                // Evaluated left to right, so the registry reads for the Essentials and plugin
                // checks happen only when the main key is not recognised.
                return HasValidLicensePMP || HasRegisteredEssentialsVersion || HasRegisteredToneMappingPlugin;
            }
        }

        public static bool HasPreviousVersionLicense
        {
            get
            {
                ELicenseType licenseType = GetPhotomatixProLicenseType(RegistryAccess.RegistrationUserID, RegistryAccess.RegistrationKey);
                // Same set of types as HasToUpgrade.
                return (licenseType == ELicenseType.PMPV5 ||
                        licenseType == ELicenseType.BundleV5 ||
                        licenseType == ELicenseType.BundleV4 ||
                        licenseType == ELicenseType.PMPV32 ||
                        licenseType == ELicenseType.PMPV24 ||
                        licenseType == ELicenseType.PMPV20);
            }
        }

        public static bool UnregisteredVersion()
        {
            return !HasRegisteredCurrentVersion;
        }

        public static bool UnregisteredVersion(EProductType productType)
        {
            // The plugin product is judged by plugin or bundle registration, and every other
            // product type falls back to the current-version test.
            if (productType == EProductType.ToneMappingPlugin) return !IsRegisteredForToneMappingPlugin;

            return UnregisteredVersion();
        }

        public static bool IsRegistrationSuspect
        {
            get
            {
                // Compares the formatted stored key with fixed repeated-letter keys, two long and
                // two short; because formatting upper-cases and strips, cccc cccc cccc cccc also
                // matches.
                string licKey19 = GetFormattedLicense(RegistryAccess.RegistrationKey);

                return (licKey19 == "AAAA-AAAA-AAAA-AAAA-AAAA" ||
                        licKey19 == "BBBB-BBBB-BBBB-BBBB-BBBB" ||
                        licKey19 == "CCCC-CCCC-CCCC-CCCC" ||
                        licKey19 == "DDDD-DDDD-DDDD-DDDD");
            }
        }

    }
}
