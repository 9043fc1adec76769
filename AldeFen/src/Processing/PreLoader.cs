/*
 * Loads the image buffers of a batch of input photos and hands the same photos on as its output.
 * Once the base pre-loading step has run, raw input gets the output color profile. Each photo is
 * then loaded according to its format, and raw photos are decoded with that color space and the
 * default white balance. Photos with a flip value of 5 or 6 are rotated back after loading, for
 * raw and synthetic formats. ProcessPhoto does no work, so the result is the loaded input.
 */
using AldeFen.Processing.Settings;
using Photomatix.Misc;

namespace AldeFen.Processing
{
    public class PreLoader : PhotoProcessor
    {
        private string progressText = "Sample text";
        public string ProgressText { get { return progressText; } set { progressText = value; } }

        private ENoiseReductionType reductionType;
        public bool alignOnExit;
        public bool loadImagesOnExit;
        private bool secPass;

        /// <summary>
        /// Reads return the input photos, so the buffers loaded here become the output.
        /// </summary>
        public override PhotoImage[] OutputPhotos
        {
            get { return InputPhotos; }
            set
            {
                base.OutputPhotos = value;
            }
        }

        /// <summary>
        /// Unlike PhotoReducer, this keeps the assigned value in a field rather than reading the
        /// registry.
        /// </summary>
        public override ENoiseReductionType ReduceNoise
        {
            get { return reductionType; }
            set
            {
                reductionType = value;
            }
        }

        /// <summary>
        /// Sets batched, threaded loading into a global buffer, with the default color profile as
        /// the output color space.
        /// </summary>
        public PreLoader()
            : base()
        {
            Name = "PreLoader";
            settings = new LoadingSettings();
            AlignmentCrop = true;
            LoadImagesRequired = true;
            loadAsBatch = true;
            useGlobalBuffer = true;
            OutputColorSpace = RegistryAccess.DefaultColorProfile;
            loadThreaded = true;
        }

        /// <summary>
        /// The profile is stored only when there are raw inputs and the returned buffer is
        /// non-empty; otherwise the earlier profile buffer and length stay as they were.
        /// </summary>
        private void SetProfile()
        {
            if (HasRaws)
            {
                var inputColorProfile = OutputColorSpace;
                var buffer = PhotomatixLib.GetColorProfileBuffer(inputColorProfile);
                if (buffer != null && buffer.Length > 0)
                {
                    profileBuffer = buffer;
                    profileLen = buffer.Length;
                }
            }
        }

        protected override void PreLoading()
        {
            base.PreLoading();
            // Runs after the base step, so the profile is in place before any image buffer is
            // loaded.
            SetProfile();
        }

        protected override void LoadImageBuffer(int imageIndex)
        {
            var inputPhoto = InputPhotos[imageIndex];
            // Non-raw formats load directly, while raw images are decoded into the output color
            // space.
            if (inputPhoto.ImageFormat != EImageFormatType.FormatRaw64)
            {
                inputPhoto.LoadBuffer(loadAsBatch);
                // A flip of 5 is undone by rotating 270 and a flip of 6 by rotating 90, but only
                // for the synthetic format.
                if ((inputPhoto.Flip == 5 || inputPhoto.Flip == 6) && inputPhoto.ImageFormat == EImageFormatType.FromatSynthetic)
                    inputPhoto.UnFlip(inputPhoto.Flip == 5 ? 270 : 90);
            }
            else
            {
                inputPhoto.ImageBuffer = inputPhoto.GetRawBuffer(loadAsBatch, 11, (int)OutputColorSpace, RegistryAccess.DefaultWhiteBalance);
                // Raw images get the same rotation for flips 5 and 6, whatever their other
                // properties.
                if (inputPhoto.Flip == 5 || inputPhoto.Flip == 6) inputPhoto.UnFlip(inputPhoto.Flip == 5 ? 270 : 90);
            }
        }

        protected override void ProcessPhoto()
        {
        }

        private void LoadingProgressed(string text, int progress, int total)
        {
        }
    }
}
