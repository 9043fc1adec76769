/*
 * Adjusts a loaded photo in place and can straighten it. PreLoading optionally calls
 * RemoveWatermark on the input pixels and drops the cached HSL map. ProcessPhoto rebuilds that map
 * only when none is cached, applies post_adj using the settings and the map, then straightens into
 * a new buffer if any perspective or rotation value is non-zero. The map persists between runs
 * until SetHslMap, a RedoWatermark pass or Dispose replaces it. OutputPhoto is the same object as
 * InputPhoto, and PostProcess calls Qwertyuiop on it when RedoWatermark is set.
 */
using System;
using System.Drawing;
using System.Collections.Specialized;	//for StringCollection
using System.IO;

using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;

namespace AldeFen.Processing
{
	public class PostProcessor : PhotoProcessor
	{
		/// <summary>
		/// Owned by this instance, three bytes per pixel; null means ProcessPhoto must compute it
		/// again, and post_adj receives null if that computation failed.
		/// </summary>
		private PBuffer hslMap;

		public PostProcessSettings CurrentSettings
		{
			// The as-cast yields null if settings holds any other type.
			get{ return settings as PostProcessSettings; }
			set{ settings = value; }
		}
		// +3.1.0 Destroy any watermark and recompute it
		
		public bool RedoWatermark
        { get; set; }

		
		// Constructors

		public PostProcessor()
		{
			settings = new PostProcessSettings();
		}

		/// <summary>
		/// Takes ownership of newMap and frees the previous map so only one buffer is held at a
		/// time.
		/// </summary>
		public void SetHslMap(PBuffer newMap)
		{
			if (hslMap != null)
				hslMap.Dispose();
			hslMap = newMap;
		}

		protected override void PreLoading()
		{
			base.PreLoading ();
			// +3.1.0 Destroy the watermark here
			if (RedoWatermark)
			{
				// Rewrites the input pixels in place, so a map built from the old pixels no longer
				// matches and is discarded below.
				InteropPM.RemoveWatermark(InputPhoto.Width,
										  InputPhoto.Height,
										  InputPhoto.RowStride,
										  InputPhoto.SamplesPerPixel,
										  InputPhoto.BitsPerSample,
										  Path.Combine(RegistryAccess.MainApplicationPath, "pm.dat"),
										  InputPhoto.ImageBuffer);
				// Re-do the map computation
				if (hslMap != null)
					hslMap.Dispose();
				hslMap = null;
			}
		}

		protected override void ProcessPhoto()
		{
			// Compute the HSL map if needed
			if (hslMap == null)
			{
				int hslMapRowStride;
				// Multiplied as long so large frames don't overflow int: 40000 x 30000 x 3 is
				// 3,600,000,000, past int's maximum of 2,147,483,647.
				long hslMapBufferLength = (long)InputPhoto.Width *
					(long)InputPhoto.Height * 
					(long)3;

				PBuffer hslMapBuffer = MemoryManager.AllocMem(hslMapBufferLength);
				try
				{
					hslMapRowStride = InputPhoto.RowStride;
					// get_hsl reads from a copy of the pixels; the copy is freed as soon as the
					// call returns.
					using (PBuffer clone = MemoryManager.ClonePBuffer(InputPhoto.ImageBuffer))
					{
						int rc = InteropPM.get_hsl(NumberOfProcessorsToUse,
												   InputPhoto.Width,
												   InputPhoto.Height,
												   InputPhoto.SamplesPerPixel,
												   1,
												   hslMapRowStride,
												   InputPhoto.BitsPerSample,
												   clone,
												   hslMapBuffer);
						// Only a positive return code adopts the buffer; otherwise hslMap stays
						// null and the next run tries again.
						if (rc > 0)
							SetHslMap(hslMapBuffer);
					}
				}
				finally
				{
					// If SetHslMap adopted the buffer, hslMap now refers to it and it must not be
					// freed; after a failed code or an exception the fresh allocation is released
					// here.
					if (hslMap != hslMapBuffer)
						hslMapBuffer.Dispose();
				}
			}
			
			#region Post Adjustments

			int w = InputPhoto.Width;
			int h = InputPhoto.Height;
			int samp = InputPhoto.SamplesPerPixel;
			int rStride = InputPhoto.RowStride;
			int bps = InputPhoto.BitsPerSample;
			PBuffer buf = InputPhoto.ImageBuffer;

			// Apply the saturation/brightness/contrast adjustments with a (byte->short->byte) LUT
			InteropPM.post_adj(NumberOfProcessorsToUse,
							   w,
							   h,
							   samp,
							   1,
							   rStride,
							   bps, 
							   CurrentSettings.Lut16,
							   CurrentSettings.GetSaturationAdjustments(),
							   CurrentSettings.GetSharpenParams(),
							   hslMap,
							   buf);

			#endregion

    		#region Straighten (Crop H, Crop V, Rotation)       

            // Perspective values are stored scaled by 1000, so 250 becomes 0.25f; rotation is
            // passed negated.
            if ((CurrentSettings.VerticalPerspective != 0) ||
				(CurrentSettings.HorizontalPerspective != 0) ||
				(CurrentSettings.Rotation != 0))        
    		{
				int[] newSize = new int[2];
				// The output is allocated with the same byte length as the input, and newSize
				// receives the straightened width and height.
				PBuffer outputBuffer = MemoryManager.AllocMem(buf.Length);
				InteropPM.straightenImage(NumberOfProcessorsToUse,
						                  (float)(CurrentSettings.VerticalPerspective) / 1000.0f,
						                  (float)(CurrentSettings.HorizontalPerspective) / 1000.0f,
						                  -CurrentSettings.Rotation,
						                  InputPhoto.Width,
						                  InputPhoto.Height,
						                  InputPhoto.RowStride,
						                  InputPhoto.SamplesPerPixel,
						                  InputPhoto.BitsPerSample,
						                  newSize,
						                  buf,
						                  outputBuffer);
				// Width and Height change only after the log line, so it prints old and new sizes,
				// and FillRowStride then uses the new dimensions.
				InputPhoto.ImageBuffer = outputBuffer;
				Console.WriteLine("Image dimension {0}x{1} -> {2}x{3}",
					              InputPhoto.Width, InputPhoto.Height, newSize[0], newSize[1]);
				InputPhoto.Width = newSize[0];
				InputPhoto.Height = newSize[1];
				PhotomatixLib.FillRowStride(newSize[0],newSize[1],InputPhoto.SamplesPerPixel,InputPhoto.BitsPerSample,outputBuffer);
			}
        	#endregion
			OutputPhoto = InputPhoto;
		}
		#region Watermarking Code
		protected override void PostProcess()
		{
			// Runs after the base step, on InputPhoto, which ProcessPhoto made the same object as
			// OutputPhoto.
			base.PostProcess ();
			// +3.1.0 Watermark time
			if (RedoWatermark)
				InputPhoto.Qwertyuiop();
		}
		#endregion        

		#region IDisposable Member

		public override void Dispose()
		{
			base.Dispose();

			
			// +3.1.0 Dispose the map:
			if (hslMap != null)
			{
				// Nulling the field keeps a second Dispose or SetHslMap call from freeing the map
				// twice.
				hslMap.Dispose();
				hslMap = null;
			}
		}

		#endregion
	}
}
