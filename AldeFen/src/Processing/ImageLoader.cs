/*
 * Loads the pixel data of every input photo into memory without merging them, so the loaded inputs
 * themselves are the result. Photos can share one buffer sized for all of them, and sideways
 * non-raw photos are rotated upright. Optional flags load the image set on exit or align it
 * afterwards.
 */
using System.Drawing;
using Photomatix.Misc;
using Photomatix.Utils;

using Photomatix.Misc.Exceptions;
using AldeFen.Processing.Settings;
using AldeFen.Processing;

namespace AldeFen.Processing
{
	/// <summary>
	/// Loads photos in memory 
	/// </summary>
	public class ImageLoader : PhotoProcessor
    {

        /// <summary>
        /// alignOnExit runs alignment after loading. loadImagesOnExit only applies without the
        /// shared buffer. isThumbnail skips raws and photos whose thumbnail already has pixels.
        /// </summary>
        public bool alignOnExit = false;
        public bool loadImagesOnExit = false;
        public bool isThumbnail;

        private string progressText = "Sample text";
        public string ProgressText
        {
            get { return progressText; }
            set { progressText = value; }
        }

        public override PhotoImage[] OutputPhotos
        {
            // Returns the inputs, so the photos loaded in place are what the caller receives.
            get { return InputPhotos; }
            set { base.OutputPhotos = value; }
        }

        public ImageLoader()
        {
            Name = "ImageLoader";
            settings = new LoadingSettings();
            AlignImages = false;
            LoadImagesRequired = false;
            loadAsBatch = false;
            useGlobalBuffer = true;
            loadThreaded = false;

        }

        protected override void LoadImageBuffer(int imageIndex)
        {
            InputPhotos[imageIndex].LoadBuffer(loadAsBatch);
        }

        protected override void ProcessPhoto()
        {
            MiscUtils.TraceMemory(string.Format("Image Loader starting load of {0} images", InputPhotos.Length));
            for (int i = 0; i < InputPhotos.Length; i++)
            {
                PhotoImage inPhoto = InputPhotos[i];
                ProgressMeter.SetProgress(progressText, i, InputPhotos.Length);
                if (!inPhoto.HasBuffer)
                {
                    if (isThumbnail)
                    {
                        PhotoImage thumb = inPhoto.GetThumbnailImage();
                        if (thumb != null && thumb.HasBuffer) continue;
                        if (inPhoto.IsRaw) continue;

                    }
                    // The shared buffer is allocated once, for NbImages times the buffer size of
                    // the first photo loaded. For example, 3 photos of 36,000,000 give
                    // 108,000,000.
                    if (useGlobalBuffer)
                    {
                        inPhoto.GlobalIndex = i;
                        if (imagesBuffer == null)
                        {
                            imagesBuffer = MemoryManager.AllocMem(NbImages * inPhoto.GetImageBufferSize(loadAsBatch));
                        }
                        inPhoto.GlobalIndex = i;
                        inPhoto.GlobalImageBuffer = imagesBuffer;
                    }

                    // The format is saved and written back after loading, whatever the load leaves
                    // it as.
                    EImageFormatType backupImageFormat = inPhoto.ImageFormat;

                    LoadImageBuffer(i);

                    MiscUtils.TraceMemory(string.Format("Image Loader Loaded image #{0}", i));

                    inPhoto.ImageFormat = backupImageFormat;

                    // Only non-raw photos are rotated here: SW_SE by 270 and E_S by 90, with width
                    // and height swapped.
                    if((inPhoto.Flip == PhotomatixLib.orientations.SW_SE || inPhoto.Flip == PhotomatixLib.orientations.E_S) && (! inPhoto.IsRaw))
                    {
                        inPhoto.ImageBuffer = InteropWrapper.GetRotatedLdr(inPhoto, inPhoto.Flip == PhotomatixLib.orientations.SW_SE ? 270 : 90);
                        inPhoto.Size = new Size(inPhoto.Height, inPhoto.Width);
                    }
                }
            }

            if(! useGlobalBuffer && loadImagesOnExit)
                LoadImages(false);

            MiscUtils.TraceMemory(string.Format("Image Loader Loaded big image buffer image ({0})",imagesBuffer != null ? imagesBuffer.FullLength.ToString() : "n/a"));

            if (alignOnExit)
                SetImagesAlignment();

            MiscUtils.TraceMemory("Images Loader finished aligning images");
       
        }

        private void LoadingProgressed(string text, int progress, int total)
        {
        }
    }
}
