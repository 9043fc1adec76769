/*
 * Implements the XmpSettings contract without doing any work: nothing is read or written,
 * DetermineFileMethod returns 0, and GetCopy and LoadXmpParams return null, so callers have to
 * handle a null copy or a null parameter array.
 */
using Photomatix.Misc;

namespace AldeFen.Processing.Settings
{
    #region LoadingSettings
    public class LoadingSettings : XmpSettings
    {
    	#region getters_setters

        public LoadingSettings()
        {}

        public override int DetermineFileMethod(string xmpFileName)
        {
            return 0;
        }

        public override XmpSettings GetCopy()
        {
            return null;
        }

        public override float[] LoadXmpParams(string xmpFileName)
        {
            return null;
        }

        public override void SaveXmpParams(string xmpFileName)
        {
            // Nop for loadingsettings
        }

        public override void SetDefault()
        {
            // Nop for loadingsettings
        }

        public override void SetParams(object[] tmParams)
        {
        }

        public override void SetSticky()
        {
            // Nop for loadingsettings
        }
        #endregion
    }
    #endregion
}
