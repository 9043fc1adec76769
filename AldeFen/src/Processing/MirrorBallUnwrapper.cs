/*
 * Unwraps a mirror-ball photo in place by replacing the input's pixel buffer with a natively
 * computed buffer twice as wide. OutputPhotos returns the same input array, not new images.
 */
using Photomatix.Misc;
using AldeFen.Processing.Settings;

namespace AldeFen.Processing
{
	public class MirrorBallUnwrapper: PhotoProcessor
	{
		EInterpolationMethod method = EInterpolationMethod.Average;

		public override PhotoImage[] OutputPhotos
		{
			get { return InputPhotos; }
			set { base.OutputPhotos = value; }
		}

		public MirrorBallUnwrapper(EInterpolationMethod method)
		{
			settings = new LoadingSettings();
			this.method = method;
			AlignImages = false;
			LoadImagesRequired = false;
			loadAsBatch = false;
		}

		protected override void ProcessPhoto()
		{
			PhotoImage inputPhoto = InputPhoto;

			if (inputPhoto != null && inputPhoto.HasBuffer)
			{
				ProgressMeter.SetProgress(string.Format("Unwrapping - {0}", inputPhoto.ShortFileName),
																 0, 1);

				// Average, and any value other than the two checked below, maps to 0;
				// InverseFunction maps to 1 and DirectFunction to 2.
				int intMethod = 0;

				if (method == EInterpolationMethod.InverseFunction)
					intMethod = 1;
				else if (method == EInterpolationMethod.DirectFunction)
					intMethod = 2;

				// The destination stride is computed for twice the source width, matching the Size
				// set afterwards; for example, a 1000x1000 input becomes 2000x1000.
				int dstRowStride = PhotomatixLib.CalcRowStride(2 * inputPhoto.Width, inputPhoto.SamplesPerPixel);

				PBuffer dstData = InteropWrapper.getUnwrappedImage(intMethod, inputPhoto.BitsPerSample, inputPhoto.Width,
				                                                   inputPhoto.Height, inputPhoto.SamplesPerPixel,
				                                                   inputPhoto.RowStride, dstRowStride,
				                                                   inputPhoto.ImageBuffer);

				inputPhoto.Size = new System.Drawing.Size(inputPhoto.Width * 2, inputPhoto.Height);
				inputPhoto.ImageBuffer = dstData;
			}
		}
	}
}
