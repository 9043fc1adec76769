using System;
using System.Drawing;

using Photomatix.Misc;
using Photomatix.Misc.Exceptions;

namespace AldeFen.Processing
{
	/// <summary>
	/// Turns one raw photo into NumExposures 8-bit pseudo-exposures; the raw photo is the output
	/// slot and the generated exposures become the inputs.
	/// </summary>
	public class RawExposureGenerator:PhotoProcessor
	{
		private const int NumExposures = 4;

		public RawExposureGenerator(PhotoImage rawSource)
		{
			// The source is held as the output so ProcessPhoto can read its buffer; that is why
			// neither inputs nor outputs are disposed here.
			OutputPhotos = new PhotoImage[] {rawSource};
			useGlobalBuffer = true;
			DisposeInput = false;
			DisposeOutput = false;  //because this.OutputPhoto are the same as source.
			LoadImagesRequired = false;
			bpsOut = rawSource.BitsPerSample;
			// Generated exposures are always 8 bits per sample, whatever depth the raw source has.
			bpsIn = 8;

			//Initialize the generated exposures
			InputPhotos = new PhotoImage[NumExposures];
			for (int x = 0; x < InputPhotos.Length; x++)
			{
				// Each exposure shares its metadata buffers with the source rather than owning
				// copies, and points at its own slot (GlobalIndex x) in the shared images buffer.
				InputPhotos[x] = new PhotoImage(rawSource);
				InputPhotos[x].BitsPerSample = 8;	//Fixed 8-bit depth for the generated exposures
				//Copy exif & iptc info
				InputPhotos[x].Info = rawSource.Info;
				InputPhotos[x].LensInfo = rawSource.LensInfo;
				InputPhotos[x].Flip = rawSource.Flip;
				InputPhotos[x].ExifBuffer = rawSource.ExifBuffer;
				InputPhotos[x].IptcBuffer = rawSource.IptcBuffer;
				InputPhotos[x].IptcLen = rawSource.IptcLen;
				InputPhotos[x].GpsBuffer = rawSource.GpsBuffer;
				InputPhotos[x].GlobalImageBuffer = imagesBuffer;
				InputPhotos[x].GlobalIndex = x;
				InputPhotos[x].FileName = rawSource.FileName;
			}
			UseGlobalBuffer = true;

			SetImageProperties();
		}
		protected override int LoadImages(bool keepIndividualBuffers)
		{
			// Nothing to load from disk: the exposures are produced in ProcessPhoto, so report one
			// loaded image.
			return 1;
		}
		protected override void ProcessPhoto()
		{
            ProgressMeter.SetProgress(LocalText.TextTxtGenerateExposures, 0, 100);

            PhotoImage outputPhoto = OutputPhotos[0];
			// One output slot per exposure at the source's byte size, e.g. a 24 MB 16-bit image
			// gives 96 MB, halved to 48 MB because the exposures are 8-bit.
			long lngBufferLength = (long)outputPhoto.ImageBuffer.Length * (long)NumExposures;
			int inputBps = outputPhoto.BitsPerSample;
			int outputBps = inputBps;
			if (outputPhoto.BitsPerSample == 16)
			{
				outputBps = 8;
				lngBufferLength = lngBufferLength/2;
			}

            imagesBuffer = MemoryManager.AllocMem(lngBufferLength, false);
			// Each exposure keeps its own reference to the shared buffer, so its slot keeps its
			// pixels after the generator lets go of the buffer below.
			foreach (PhotoImage exposure in InputPhotos)
				exposure.GlobalImageBuffer = imagesBuffer.GetNewRef();
		
            // Clamp the configured thread count to the processors actually present.
            int nbThr = RegistryAccess.NumberOfProcessorsToUse;
			if (nbThr > RegistryAccess.NumberOfProcessors)
				nbThr = RegistryAccess.NumberOfProcessors;

			int rc = InteropPM.createFakeExposures(nbThr,
												   outputPhoto.Width, outputPhoto.Height,
												   outputPhoto.SamplesPerPixel, 1,
												   outputPhoto.RowStride,
												   inputBps,outputBps,
												   outputPhoto.ImageBuffer,
												   imagesBuffer,
												   new PhotomatixCallbacks.ProgressCallback(updateProgress));

			// The native call reports -4 for an allocation failure; any other negative code
			// becomes a ProcessException.
			if (rc == -4)
				throw new OutOfMemoryException();
			if (rc < 0)
				throw new ProcessException(rc);
			// Preview width is capped at 3000 keeping aspect ratio, e.g. 6000x4000 gives
			// 3000x2000.
			if (w <= 3000)
				lowResSize = new Size(w, h);
			else
				lowResSize = new Size(3000, (int)(3000f*(float)h/(float)w));
			lowResImagesBuffer = GetPreviewBigBuffer(lowResSize,false);

			// The full-size exposures go to disk before the generator releases its reference to
			// the big buffer; it keeps only the low-resolution preview, the exposures the full size.
			WriteBigBufferToDisk();
			DisposeImagesBuffer(true);
			lowResImagesBuffer.Reallocate();
		}
		private void updateProgress(float amount, ref int cancel)
		{
			// Native progress arrives as a fraction; it is scaled to percent and clamped at 100.
			ProgressMeter.SetProgress(LocalText.TextTxtGenerateExposures, (int)(amount * 100.0 > 100.0 ? 100.0 : amount * 100.0), 100);
		}
	}
}
