/*
 * Applies optional chromatic aberration and noise reduction to the input photo, then passes that
 * photo on as the output. The three overridden properties read their values from registry
 * settings, so ProcessPhoto decides which steps to run from the stored configuration. ProcessPhoto
 * counts the enabled steps first, so the progress meter has the right total before any step
 * reports.
 */
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Utils;

namespace AldeFen.Processing
{
    public class PhotoReducer : PhotoProcessor
    {
        /// <summary>
        /// Reads come from the registry flag; a value that is set goes to the base property
        /// instead.
        /// </summary>
        public override bool ReduceChromaticAberrations
        {
            get
            {
                return RegistryAccess.RawCorrectCA;
            }
            set
            {
                base.ReduceChromaticAberrations = value;
            }
        }

        /// <summary>
        /// Reads the "General" noise setting for the input photo's image format.
        /// </summary>
        public override ENoiseReductionType ReduceNoise
        {
            get
            {
                return RegistryAccess.CombinationSettings.GetReduceNoise("General", InputPhoto.ImageFormat);
            }
            set
            {
                base.ReduceNoise = value;
            }
        }

        public override int NoiseReductionStrength
        {
            get
            {
                return RegistryAccess.RawReduceNoiseStrenth;
            }
            set
            {
                base.NoiseReductionStrength = value;
            }
        }

        public PhotoReducer()
        {
            Name = "Reducer";
            settings = new LoadingSettings();
        }
        
        protected override void ProcessPhoto()
        {
            progress = 0;
            // The total is one per enabled step: with both steps on it is 2, and the steps report
            // 0/2 and then 1/2.
            int maxProgress = progress + (ReduceChromaticAberrations ? 1 : 0) + (ReduceNoise == ENoiseReductionType.NoiseReductionFast ? 1 : 0);
            if (ReduceChromaticAberrations)
            {
                MiscUtils.TraceMsg("({0}) Reducing CA", new object[] { Name });
                ProgressMeter.SetProgress(LocalText.TextTxtReduceCA, progress++, maxProgress);
                InputPhoto.ReduceCA();
            }
            // Only the fast noise reduction type runs here; any other value skips the noise step.
            if (ReduceNoise == ENoiseReductionType.NoiseReductionFast)
            {
                MiscUtils.TraceMsg("({0}) Reducing noise", new object[] { Name });
                ProgressMeter.SetProgress(LocalText.TextTxtReduceNoise, progress++, maxProgress);
                // The strength comes from NoiseReductionStrength, which reads the registry value.
                InputPhoto.ReduceNoise2(NoiseReductionStrength);
            }
            OutputPhoto = InputPhoto;

        }
    }
}
