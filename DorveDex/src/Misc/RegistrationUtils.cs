using AldeFen;
using Photomatix.Misc;

namespace DorveDex.Misc
{
    /// <summary>
    /// The program's licence, as the input window asks for it at start.
    /// </summary>
    static class RegistrationUtils
    {
        /// <summary>
        /// True when the licence of the running edition is registered: the real-estate licence in
        /// that edition, the program's own licence otherwise.
        /// </summary>
        public static bool HasValidLicense
        {
            get
            {
                if (LightRegistry.IsRealEstateEdition)
                    return RegistrationController.IsDorveDexRealEstateLicense(RegistryAccess.RegistrationKey);
                return RegistrationController.HasRegisteredEssentialsVersion;
            }
        }
    }
}
