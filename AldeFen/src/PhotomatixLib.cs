/*
 * Static helpers around native image I/O. They read a file's header, EXIF, GPS, IPTC and ICC data
 * into an ImageInfo, and they build binary EXIF and XMP blocks. Others pad pixel rows to four-byte
 * strides and compute preview and pyramid-level sizes by repeated halving with rounding up.
 * GetImageFileInfo is the loading entry point: it fills a slot array through the format's native
 * reader, wraps it in ImageInfo, then attaches the metadata in a fixed order. Native read failures
 * surface as CantOpenImageException, with a reason chosen from the returned code.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Photomatix.Utils;

namespace AldeFen
{
	/// <summary>
	/// Event arguments class
	/// </summary>
	public class ProgressEventArgs : EventArgs
	{
		public int val;
		public string txt;

		public ProgressEventArgs(int v, string s)
		{val = v; txt = s;}
	}


	/// <summary>
	/// Contains various imaging methods
	/// </summary>
	public class PhotomatixLib
	{
		/// <summary>
		/// EXIF orientation codes of the photos shot rotated: SW_SE is turned back by 270 degrees,
		/// E_S by 90.
		/// </summary>
		public static class orientations
		{
			public const int SW_SE = 5, E_S = 6;
		}

		/// <summary>
		/// Check if the source photos are similar enough to continue processing
		/// </summary>
		/// <param name="photos">An array of source photos</param>
		/// <returns>Whether photos are similar</returns>
		public static bool CheckPhotoSimilarity(PhotoImage[] photos)
		{
			return true;
		}


		/// <summary>
		/// Averages z frames stored back to back in imgs into resImage, byte by byte; each frame is
		/// h rows of rowStride bytes. Each output byte ends as the integer mean, so 10, 11 and 13
		/// with z = 3 give 34 / 3 = 11. imgs is pinned so its address stays fixed while it is read
		/// through a pointer.
		/// </summary>
		public static unsafe long Average(int z, int w, int h, int rowStride, int bps,
			int sppImage, byte[] imgs, IntPtr resImage)
		{
			GCHandle hImgs = GCHandle.Alloc(imgs, GCHandleType.Pinned);
			byte* paImgs = (byte*)hImgs.AddrOfPinnedObject().ToPointer();
			byte* paResImage = (byte*)resImage.ToPointer();

			int slice = rowStride * h;

			for (int i = 0; i < h; i++)
			{
				for (int j = 0; j < rowStride; j++)
				{
					int sum = 0;

					for (int f = 0; f < z; f++)
					{
						sum += paImgs[f*slice + i*rowStride + j];
						paResImage[i*rowStride+j] = (byte)(sum/z);
					}
				}
			}
			hImgs.Free();
			return 0;
		}

		/// <summary>
		/// Same averaging as Average, but imgs is read by ordinary indexing, so no pinning is
		/// needed; only the output goes through a pointer.
		/// </summary>
		public static unsafe long Average2(int z, int w, int h, int rowStride, int bps,
			int sppImage, byte[] imgs, IntPtr resImage)
		{
			byte* paResImage = (byte*)resImage.ToPointer();

			int slice = rowStride * h;

			for (int i = 0; i < h; i++)
			{
				for (int j = 0; j < rowStride; j++)
				{
					int sum = 0;

					for (int f = 0; f < z; f++)
					{
						sum += imgs[f * slice + i * rowStride + j];
						paResImage[i * rowStride + j] = (byte)(sum / z);
					}
				}
			}

			return 0;
		}


		public static int CalcRowStride(int w, int spp)
		{
			// Rounds the byte length of one row up to a multiple of four: w = 5 and spp = 3 give
			// 15 bytes and a stride of 16.
			int rowStride = (int)Math.Ceiling(w * spp / 4f) * 4;
			return rowStride;
		}

		public static void FillRowStride(int w, int h, int spp, int bps, int inRowStride,
			int outRowStride, PBuffer flatBuffIn, PBuffer stridedBuff)
		{
			InteropPM.fillRowStride(w, h, spp, bps, inRowStride, outRowStride,
								flatBuffIn, stridedBuff);
		}

		public static void FillRowStride(int w, int h, int spp, int bps, int inRowStride,
			int outRowStride, byte[] flatBuffIn, byte[] stridedBuff)
		{
			InteropPM.fillRowStride(w, h, spp, bps, inRowStride, outRowStride,
				flatBuffIn, stridedBuff);
		}

		public static void FillRowStride(int w, int h, int spp, int bps, int inRowStride,
			int outRowStride, PBuffer buffInOut)
		{
			FillRowStride(w, h, spp, bps, inRowStride, outRowStride,
				buffInOut, buffInOut);
		}

		/// <summary>
		/// Treats the buffer as packed rows of w * spp and converts it in place to
		/// four-byte-aligned rows, passing the same buffer as source and destination.
		/// </summary>
		public static void FillRowStride(int w, int h, int spp, int bps, PBuffer buffInOut)
		{
			FillRowStride(w, h, spp, bps, w * spp, CalcRowStride(w, spp), buffInOut);
		}

		/// <summary>
		/// Calculates buffer size needed for saving TIFF with no alpha channel
		/// </summary>
		public static long GetImageBufferSize(bool isBatch, int w, int h,
			int rowStride, int spp, int nBytes)
		{
			// Batch sizes use unpadded rows, others use padded rows. With w = 5, h = 2, spp = 3
			// and nBytes = 2, batch gives 60 bytes and non-batch gives 16 * 2 * 2 = 64. The long
			// cast before multiplying keeps large images from overflowing int.
			long ret = (isBatch) ? ((long)w * h * spp * nBytes) :
				((long)rowStride * h * nBytes);
			return ret;
		}

		public static long GetImageBufferSize(bool isBatch, int w, int h,
			int spp, int nBytes)
		{
			return GetImageBufferSize(isBatch, w, h, CalcRowStride(w, spp), spp, nBytes);
		}

		/// <summary>
		/// Calculate mean and median for luminance array
		/// </summary>
		/// <param name="hi">image histogram</param>
		/// <param name="w">image width</param>
		/// <param name="h">image height</param>
		/// <param name="bps">Bits per sample</param>
		/// <param name="mean">mean</param>
		/// <param name="median">median</param>
		public static void CalcMeanAndMedian(int[] hi, int w, int h, int bps,
			ref int mean, ref int median)
		{
			// The mean is the count-weighted sum of bin indices divided by w * h with integer
			// division, so w * h must be nonzero.
			mean = 0;
			int size = w * h;

			for (int x = 0; x < hi.Length; x++)
				mean += hi[x] * x;

			// Counting starts from the median value passed in, and the scan never goes past bin
			// 255. The index is incremented before the half-count test, so the result is one past
			// the bin that reaches half. For example, w * h = 4 with counts 1, 1, 2 stops after
			// bin 1 and gives median 2.
			int n = 0;
			while (median < 256)
			{
				n += hi[median];
				++median;
				if (n >= size / 2)
					break;
			}

			mean /= size;

			// For 16-bit images both values are scaled by 256, the mean only after its integer
			// division.
			int factor = (bps == 16) ? 256 : 1;
			mean *= factor;
			median *= factor;
		}
		/// <summary>
        /// Returns a Size (that keeps the original aspect ratio) so that it fits inside a square of size 'size'
		/// </summary>
		/// <param name="originalSize">original Size</param>
		/// <param name="size">Max size, to fit in square</param>
		/// <returns>Resulted fitting Size</returns>
		public static Size GetProportionalSize(Size originalSize, int size) 
		{
			int finalWidth = size;
			int finalLength = size;

			// A landscape original keeps size as its width and scales the height: 400x300 into 200
			// gives 200x150. Otherwise size is the height, and 300x400 gives 150x200.
			float originalAspect = (float)originalSize.Height/(float)originalSize.Width;
			if (originalSize.Width > originalSize.Height) 
			{
				finalLength = (int)(originalAspect * finalWidth);
			} 
			else 
			{        
				finalWidth = (int)((1/originalAspect) * finalLength);
			}

			return new Size(finalWidth, finalLength);
		}

		public static Size GetProportionalSize(Size originalSize, Size fitSize) 
		{
			// Landscape originals are fitted to fitSize.Width and all others to fitSize.Height, so
			// the result is bounded by a square of that one value.
			if (originalSize.Width > originalSize.Height)
				return GetProportionalSize(originalSize, fitSize.Width);
			else
				return GetProportionalSize(originalSize, fitSize.Height);
		}
        
        public static Size GetBasePreviewSizeForContrastOptimizer(Size basePreviewSize, Size origImageDim)
        {
            // Choose width or height
            int w = origImageDim.Width;
            int h = origImageDim.Height;
            int wPrev = basePreviewSize.Width;
            int hPrev = basePreviewSize.Height;
            
            // The long side supplies the level sizes; the short side decides how many levels there
            // are.
            int dimOrig = w;
            int dimPrev = wPrev;
            int dimOrigShort = h;
            int dimPrevShort = hPrev;
            
            
            if(h > w)
            {
                dimOrig = h;
                dimPrev = hPrev;
                dimOrigShort = w;
                dimPrevShort = wPrev;
            }

            // Level count is floor(log2 of the short side) + 1, so a short side of 600 gives 10
            // levels.
            int[] prolongedOrig = new int[(int)(Math.Log((double)dimOrigShort)/Math.Log(2.0)) + 1];
            int[] prolongedPrev = new int[(int)(Math.Log((double)dimPrevShort)/Math.Log(2.0)) + 1];
            
            
            // Each level halves the previous one with rounding up: 1000 gives 500, 250, 125, 63,
            // 32, 16 and so on.
            prolongedOrig[0] = dimOrig;
            for (int i = 1; i < prolongedOrig.Length; ++i)
                prolongedOrig[i] = prolongedOrig[i - 1] / 2 + prolongedOrig[i - 1] % 2;

            prolongedPrev[0] = dimPrev;
            for (int i = 1; i < prolongedPrev.Length; ++i)
                prolongedPrev[i] = prolongedPrev[i - 1] / 2 + prolongedPrev[i - 1] % 2;

            // Check if on lower levels are equal resolutions
            if (prolongedOrig[prolongedOrig.Length - 1] == prolongedPrev[prolongedPrev.Length - 1] && 
                prolongedOrig[prolongedOrig.Length - 2] == prolongedPrev[prolongedPrev.Length - 2])
                return basePreviewSize;
            
            // Otherwise select the size that rebuilds the original's lower levels, from bottom to top
            prolongedPrev[prolongedPrev.Length - 2] = prolongedOrig[prolongedOrig.Length - 2];

            for (int i = prolongedPrev.Length - 2; i > 0; --i)
            {
                prolongedPrev[i - 1] = prolongedPrev[i] * 2;
                if(prolongedPrev[i-1]%2 == 0)
                    prolongedPrev[i-1]--;
            }
            
            // One more doubling is applied when the top is still below the preview's long side, so
            // 193 becomes 385.
            if (prolongedPrev[0] < dimPrev)
            {
                prolongedPrev[0] *= 2;
                if (prolongedPrev[0] % 2 == 0)
                    prolongedPrev[0]--;
            }

            int maxDim = prolongedPrev[0];
            int W = maxDim;
            int H = maxDim;

            // The short side follows the original aspect ratio with truncation, so 385 with
            // 1000x600 gives 385x231.
            if (h > w)
                W = (int)(((float)H * (float)w) / (float)h);
            else
                H = (int)(((float)W * (float)h) / (float)w);

            return new Size(W, H);
        }

        /// <summary>
        /// Halves both sides once per whole power of two in ratioToOriginal: 8 gives three
        /// halvings, 6 gives two. Halving rounds up and stops once either side is 3 or less. For
        /// example, 1001x600 with ratio 4 gives 501x300, then 251x150; a ratio of 1 or less returns
        /// the original size.
        /// </summary>
        public static Size GetBasePreviewSize(Size originalSize, int ratioToOriginal)
        {
            int height = 0;
            int width = 0;
            
            int oWidth = originalSize.Width;
            int oHeight = originalSize.Height;
            int tShift = 0;
            
            int tRatio = 0;
            while (ratioToOriginal > 1)
            {
                ratioToOriginal >>= 1;
                ++tRatio;
            }

            for (tShift = 0; tShift < tRatio; ++tShift)
            {
                if (oWidth > 3 && oHeight > 3)
                {
                    oWidth = (oWidth >> 1) + oWidth % 2; oHeight = (oHeight >> 1) + oHeight % 2;
                }
                
            }
            width = oWidth;
            height = oHeight;

            return new Size(width, height);
        }

		/// <summary>
		/// Calc tile level
		/// </summary>
		/// <param name="targetDim">long dim of target tile</param>
		/// <param name="wImage">max image width</param>
		/// <param name="hImage">max image height</param>
		/// <returns>Tile level</returns>
		public static int LevelForTargetDim(int targetDim, int wImage, int hImage)
		{
			// At most floor(log2 of the mean dimension) halvings are tried, so 4000x3000 allows
			// 11.
			int nLevel = 0,
				nLevels = (int)(Math.Log((wImage + hImage) * 0.5f) / Math.Log(2.0));
			int maxDim = wImage, oldMaxDim = maxDim;
			for (nLevel = 0; nLevel < nLevels; nLevel++)
			{
				oldMaxDim = maxDim;
				if (wImage > 3 && hImage > 3)
					{ wImage = (wImage >> 1) + wImage % 2; hImage = (hImage >> 1) + hImage % 2; }
				maxDim = (wImage < hImage) ? hImage : wImage;
				// The loop stops at the first halving whose longer side is at or below targetDim.
				// nLevel is the loop index there, and each index has already halved once. For
				// 4000x3000 and target 600, it stops at index 2 with 500, after 2000 and 1000.
				if (maxDim <= targetDim)
					break;
			}
			// Which dimenstion(level) is closer to target dim: maxDim or oldMaxDim ?
			if ((oldMaxDim - targetDim) < (targetDim - maxDim))
				nLevel--;
			// The level steps back one only when the previous size was strictly closer, and it is
			// clamped at 0. In the 4000x3000 example, 1000 is 400 away and 500 only 100, so 2 is
			// returned.
			if (nLevel < 0)
				nLevel = 0;
			return nLevel;
		}

		/// <summary>
		/// Calc tile level
		/// </summary>
		/// <param name="targetDim">long dim of target tile</param>
		/// <param name="wOrig">orig image width</param>
		/// <param name="hOrig">orig image height</param>
		/// <param name="wTargetTimes2">must be power of 2 for mac photoshop</param>
		/// <param name="hTargetTimes2">must be power of 2 for mac photoshop</param>
		/// <returns>Tile level</returns>
		public static int LevelForTargetDim(
			int targetDim,
			int wOrig, int hOrig,
			ref int wTargetTimes2, ref int hTargetTimes2)
		{
			// wTargetTimes2 and hTargetTimes2 are only written, never read, so their incoming
			// values do not matter.
			int wImage = wOrig, hImage = hOrig;
			int i, level = 0,
				nLevels = (int)(Math.Log((wImage + hImage) * 0.5f) / Math.Log(2.0));
			int maxDim = wImage,
			    oldMaxDim = maxDim;
			int wOld = wImage, hOld = hImage;

			// Take the right dimension to compare with targetDim
			maxDim = (wOrig < hOrig) ? hOrig : wOrig;

			// Special case: orig image is smaller than target image
			if (maxDim <= targetDim)
			{
				// An original whose longer side already fits returns level 0 with its own
				// dimensions.
				wTargetTimes2 = wOrig;
				hTargetTimes2 = hOrig;
				return 0;
			}

			for (i = 0; i < nLevels; i++)
			{
				wOld = wImage; hOld = hImage;

				if (wImage > 3 && hImage > 3)
				{
					wImage = (wImage >> 1) + wImage % 2; hImage = (hImage >> 1) + hImage % 2;
				}

				// Take the right dimension to compare with targetDim
				maxDim = (wOrig < hOrig) ? hImage  : wImage;

				// Important: the loop ends when we have left or reached the targetDim,
				// we don't keep on returning the biggest dimension < targetDim
				if (maxDim <= targetDim)
					break;
			}
		 
			// Unlike the three-argument overload, the side compared is the one that is longer in
			// the original.
			level = i;
			// Which dimenstion(level) is closer to target dim: maxDim or wOldHold ?
			wImage    = (wOrig < hOrig) ? hImage : wImage;
			wOld      = (wOrig < hOrig) ? hOld : wOld;

			if ((wOld - targetDim) < (targetDim - wImage))
				level--;

			if (level < 0) {
				level = 0;
			}

			// The output size is recomputed from the original by halving level times with the same
			// rounding, so 4000x3000 with target 600 gives level 2 and 1000x750.
			wImage = wOrig; hImage = hOrig;
			for (i = 0; i < level; i++)
			{
				if (wImage > 3 && hImage > 3)
				{
					wImage = (wImage >> 1) + wImage % 2; hImage = (hImage >> 1) + hImage % 2;
				}
			}

			wTargetTimes2 = wImage; hTargetTimes2 = hImage;

			return level;
		}
		
		public static int LevelForTargetDim(int targetDim,
			int wOrig, int hOrig, ref Size targetTimes2)
		{
			// Passes the Size fields through the int overload and writes the computed dimensions
			// back into targetTimes2.
			int 
				wTargetTimes2 = targetTimes2.Width,
				hTargetTimes2 = targetTimes2.Height;
			int ret = LevelForTargetDim(targetDim,
				wOrig, hOrig,
				ref wTargetTimes2, ref hTargetTimes2);
			targetTimes2 = new Size(wTargetTimes2, hTargetTimes2);
			return ret;
		}

		public static void SetIptcData(ImageInfo info, string fileName, int iptcOffset, int iptcLen)
		{
			Byte[] iptcBuffer = null;
			int len= 0;
			// A positive iptcLen reads that many bytes from iptcOffset natively. Otherwise a
			// one-byte placeholder is stored, so IptcBuffer is never null after this call.
			if (iptcLen > 0)
			{
				iptcBuffer = new byte[iptcLen];
				unsafe
				{
					fixed (byte* paIptcBuffer = iptcBuffer)
					{
						len = InteropPM.GetIptcData(fileName,
							iptcLen, iptcOffset, paIptcBuffer);
					}
				}
			}
			else
				iptcBuffer = new byte[1];
			// IptcLen is the requested length when the native read returned a positive count, and
			// 0 otherwise; the buffer is stored in both cases.
			if (len > 0)
				info.IptcLen = iptcLen;
			else
				info.IptcLen = 0;
			info.IptcBuffer = iptcBuffer;
		}

		public static byte[] GetColorProfileBuffer(EColorProfile profile)
		{
			// Each profile has its own fixed buffer length, and unknown values use the sRGB
			// length. The buffer is returned only if extraction fills exactly that many bytes,
			// otherwise null.
			int dim;
			switch (profile)
			{
				case EColorProfile.ProPhoto:
					dim = 1076; break;
				case EColorProfile.AdobeRGB:
					dim = 560; break;
				case EColorProfile.sRGB:
					dim = 940; break;
				default:
					dim = 940; break;
			}
			byte[] ret = new byte[dim];
			int iActualDim = InteropWrapper.ExtractColorProfile(profile, ret);
			if (iActualDim == dim)
				return ret;
			return null;
		}

		public static void SetIccProfile(ImageInfo info, string fileName, EImageFormatType format, int outputColorSpace)
		{
			Byte[] iccBuffer = null;
			// 32-bit images other than Radiance get a one-byte placeholder instead of a profile.
			if (info.BitsPerSample == 32 && format != EImageFormatType.Radiance)
			{
				iccBuffer = new byte[1];
			}
			else
			{
				if (info.IccProfileLength > 0)
				{
					int iLen = 0;
					// The buffer is sized from IccProfileLength and filled by the reader for the
					// format. Formats with no reader here, such as BMP, EXR or DNG, keep a
					// zero-filled buffer.
					iccBuffer = new byte[info.IccProfileLength];
					unsafe
					{
						fixed (byte* paIccBuffer = iccBuffer)
						{
							if (format == EImageFormatType.JpegByIJL)
							{
								iLen = InteropPM.GetJpegIccProfile(fileName, paIccBuffer);
							}
							if (format == EImageFormatType.PsdByPsd)
							{
								iLen = InteropPM.GetPsdIccProfile(fileName, paIccBuffer);
							}
							if (format == EImageFormatType.TiffByLibTiff)
							{
								iLen = InteropPM.GetTiffIccProfile(fileName, 0, paIccBuffer);
							}
							if (format == EImageFormatType.Radiance)
							{
								// For Radiance, SetExif set IccProfileLength from the colour-space
								// code, and outputColorSpace is that same code passed in by
								// GetImageFileInfo. A failed extraction resets the length to 0 but
								// keeps the buffer.
								if (info.IccProfileLength > 0)
								{
									iLen = InteropWrapper.ExtractColorProfile(outputColorSpace, iccBuffer);
									if (iLen <= 0)
										info.IccProfileLength = 0;
								}
							}
						}
					}
				}
				else
					iccBuffer = new byte[1];
			}
			// IccProfile is always assigned a non-null buffer.
			info.IccProfile = iccBuffer;
		}

		public static string GetDefaultDisplayProfileName(Screen screen)
		{
			InteropPM.Cms.DISPLAY_DEVICE dd = new InteropPM.Cms.DISPLAY_DEVICE();
			dd.cb = Marshal.SizeOf(dd);
			String deviceName = new String(screen.DeviceName.ToCharArray());
			// A zero device-context handle for the screen's device name means null is returned.
			int hicDC = InteropPM.Cms.CreateDC(deviceName, String.Empty, 0, 0);

			if (hicDC != 0)
			{
				// ICM is switched on before the profile query, which fills a 512-byte name buffer
				// and reports a length in iBufferSize[0].
				int status = InteropPM.Cms.SetICMMode(hicDC, 2);
				if (status > 0)
				{
					int[] iBufferSize = {0, 0};
					byte[] pName = new byte[512];
					StringBuilder iccProfile = new StringBuilder(String.Empty);
					
					unsafe
					{
						fixed (int* pBufferSize = iBufferSize)
						{
							fixed (byte* pProfileName = pName)
							{
								int isUsingICM = InteropPM.Cms.GetProfileForDC(
									hicDC, pBufferSize, pProfileName);
								if (isUsingICM != 0)
								{
									// Copies iBufferSize[0] - 1 bytes, dropping the last one, and
									// widens each byte to a char. A reported length of 6 or less
									// gives null.
									for (int i=0; i<(iBufferSize[0]-1); i++)
									{
										iccProfile.Append((char)pName[i]);
									}
									if (iBufferSize[0] > 6)
									{
										return iccProfile.ToString();
									}
								}
							}
						}
					}
				}
			}
			return null;
		}

		public static void InsertXmpData(int curMethod, float[] tmParams,
			PhotoImage outPhoto)
		{
			int len = -1;
			// First same, use EmbedXmp
			if (outPhoto.XmpData == null)
			{
				// Without existing XMP, EmbedXmp runs twice: mode 0 with no buffer returns the
				// needed size, and mode 1 fills a buffer one byte larger. On success this branch
				// sets XmpLen to 0.
				int bufferSize = InteropPM.EmbedXmp(0, curMethod, tmParams,
					(outPhoto.LensInfo == null) ? 0:1, outPhoto.LensInfo, null);
				if(bufferSize > 0)
				{
					byte[] paXmpData = new byte [bufferSize+1];
					len = InteropPM.EmbedXmp(1, curMethod, tmParams,
						(outPhoto.LensInfo == null) ? 0:1, outPhoto.LensInfo, paXmpData);
					if (len > 0)
					{
						outPhoto.XmpData = paXmpData;
						outPhoto.XmpLen = 0;
						outPhoto.ProcessingMethod = curMethod;
					}
				}
			}
			else // use InsertXmp
			{
				// With existing XMP, InsertXmp first reports how many bytes to add, and the old
				// bytes are copied to the front of the larger buffer before the insert call.
				int bufferSize = InteropPM.InsertXmp(0, curMethod, tmParams,
					(outPhoto.XmpData.Length), 0, null);

				int newLength = outPhoto.XmpData.Length + bufferSize;
				byte[] paXmpData = new byte [newLength];
				int occur = InteropPM.pmsettings_occurences_in_xmp(outPhoto.XmpData.Length, outPhoto.XmpData);
				int occur_no = 1;
				// The occurrence number passed on is one more than the count from
				// pmsettings_occurences_in_xmp when that count is 1 to 19, and 1 otherwise. So 3
				// gives 4, and 25 gives 1.
				if (occur > 0 && occur < 20) occur_no = occur+1;
				for (int i=0; i < outPhoto.XmpData.Length; i++)
					paXmpData[i] = outPhoto.XmpData[i];

				len = InteropPM.InsertXmp(occur_no, curMethod, tmParams,
					(outPhoto.XmpData.Length), bufferSize, paXmpData);


				// Only a positive result replaces XmpData, and XmpLen then holds the full new
				// length.
				if (len > 0)
				{
					outPhoto.XmpData = paXmpData;
					outPhoto.XmpLen = paXmpData.Length;
					outPhoto.ProcessingMethod = curMethod;
				}
			}
		}

		public static byte[] GetBinaryMetadata(int[] exifBuffer, int[] gpsBuffer, int orientation)
		{
			int[] exifIFDCount = new int[1];
			int[] exifIFDLen = new int[1];
			int[] gpsIFDCount = new int[1];
			int[] gpsIFDLen = new int[1];
			int[] unknownPBLen = new int[1];
			int[] unknownExifLen = new int[1];
			int[] xresRatio = new int[1];
			int[] yresRatio = new int[1];
			int[] apvRatio = new int[1];
			byte[] uniqueId = new byte[64];
		
			// This native pass only reports entry counts and data sizes per section; they size the
			// array that write_exif_buf fills afterwards.
			int infoLen = InteropPM.get_exif_count(exifBuffer, exifIFDCount,
				exifIFDLen, gpsBuffer, gpsIFDCount, gpsIFDLen,
				unknownPBLen, unknownExifLen, xresRatio,
				yresRatio, apvRatio, uniqueId);
			// One directory entry always exists, plus one per non-empty section, so EXIF and GPS
			// present gives 3.
			int nDirs = 0;
			if (unknownPBLen[0] > 0) nDirs++;
			if (unknownExifLen[0] > 0) nDirs++;
			if (exifIFDCount[0] > 0) nDirs++;
			if (gpsIFDCount[0] > 0) nDirs++;
			nDirs++;
			// A TIFF directory is a 2-byte entry count, 12 bytes per entry and a 4-byte next
			// offset. So 10 EXIF entries with 100 data bytes need 126 + 100 = 226 bytes.
			int iExifIFDLen = 2+12*exifIFDCount[0]+4;
			int iGpsIFDLen = 2+12*gpsIFDCount[0]+4;
			int iExifDataLen = exifIFDCount[0] > 0 ? iExifIFDLen+exifIFDLen[0] : 0;
			int iGpsDataLen = gpsIFDCount[0] > 0 ? iGpsIFDLen+gpsIFDLen[0] : 0;
			int arrLen = 2+12*nDirs+4;
			// The 8-byte TIFF header precedes the main directory.
			const int headerLen = 8;
			int totalLen = headerLen+arrLen+
				unknownPBLen[0]+unknownExifLen[0]+iExifDataLen+iGpsDataLen;
			byte[] arr = new byte[totalLen];
			int offset = InteropPM.write_exif_buf(exifIFDCount[0], exifIFDLen[0],
				gpsIFDCount[0], gpsIFDLen[0], unknownPBLen[0], unknownExifLen[0],
				xresRatio[0], yresRatio[0], orientation, exifBuffer, gpsBuffer, uniqueId, arr);
			return arr;
		}

		public static void SetExif(ImageInfo info, string fileName, EImageFormatType format)
		{
			int[] exifBuffer = null;
			int len = 0;
			// Zeroed buffers are attached before anything is read, so ExifBuffer and GpsBuffer are
			// non-null afterwards even for formats that read nothing.
			exifBuffer = new int[60];
			info.ExifBuffer = exifBuffer;
			int[] gpsBuffer = new int[24];
			info.GpsBuffer = gpsBuffer;
			if (format == EImageFormatType.JpegByIJL
				|| format == EImageFormatType.TiffByLibTiff
				|| format == EImageFormatType.PsdByPsd
				|| format == EImageFormatType.DngByLibRaw
				|| format == EImageFormatType.Radiance)
			{
				// Raw DNGs below 32 bits take their metadata from the info slots GetRawInfo
				// already filled, without reading the file again. len stays 0 in this branch, so
				// the buffers are still reattached below.
				if(format == EImageFormatType.DngByLibRaw && info.BitsPerSample != 32 && !info.IsNonRawDNG)
				{
					int[] infoBuffer = info.InfoBuffer;
					exifBuffer[0] = infoBuffer[7];
					// Each nonzero value gets a denominator of 100000, forming a rational.
					if (exifBuffer[0] > 0)
						exifBuffer[1] = 100000;
					exifBuffer[2] = infoBuffer[8];

					if (exifBuffer[2] > 0)
						exifBuffer[3] = 100000;
					exifBuffer[5] = infoBuffer[9];
					exifBuffer[6] = 0; // offset, always 0 for DNG, TIF
					exifBuffer[4] = 0; // resUnit
					exifBuffer[10] = infoBuffer[11];
					if (exifBuffer[10] > 0)
						exifBuffer[11] = 100000;

					exifBuffer[12] = infoBuffer[12];
					exifBuffer[13] = infoBuffer[13];
					if (exifBuffer[13] > 0)
						exifBuffer[14] = 100000;
					exifBuffer[15] = infoBuffer[14];

					exifBuffer[16] = infoBuffer[16];
					exifBuffer[17] = infoBuffer[17];
					info.Flip = infoBuffer[18];

					// Info slots 35-50, 51-55 and 56-71 are copied to EXIF slots 23-38, 39-43 and
					// 44-59. This fills the 60-slot buffer exactly and reads up to the last of the
					// 72 info slots.
					System.Array.Copy(infoBuffer, 35, exifBuffer, 23, 16);
					System.Array.Copy(infoBuffer, 51, exifBuffer, 39, 5);
					System.Array.Copy(infoBuffer, 56, exifBuffer, 44, 16);

				}
				else if (format == EImageFormatType.JpegByIJL
					|| format == EImageFormatType.TiffByLibTiff
					|| format == EImageFormatType.PsdByPsd
					|| (format == EImageFormatType.DngByLibRaw && (info.BitsPerSample == 32 || info.IsNonRawDNG)))
				{
					// The native EXIF reader takes a container code: 0 for TIFF and DNG, 1 for
					// JPEG, 2 for PSD.
					int imageType = 0;
					if (format == EImageFormatType.DngByLibRaw || format == EImageFormatType.TiffByLibTiff)
						imageType = 0;
					if (format == EImageFormatType.JpegByIJL)
						imageType = 1;
					if (format == EImageFormatType.PsdByPsd)
						imageType = 2;
					len = InteropPM.GetExifData(fileName, imageType, exifBuffer, gpsBuffer);
					if (format == EImageFormatType.JpegByIJL)
						info.Orientation = exifBuffer[20];

					if (format == EImageFormatType.JpegByIJL)
					{
						// For a JPEG with orientation 6 or 8 whose stored width already exceeds
						// its height, the rotation moves into Flip (6 stays 6, 8 becomes 5) and
						// orientation resets to 1.
						if ((info.Orientation == 6 || info.Orientation == 8) && info.Width > info.Height)
						{
							info.Flip = (info.Orientation == 6) ? 6 : 5;
							info.Orientation = 1;
						}
					}
				}
				else if(format == EImageFormatType.Radiance)
				{
					len = InteropPM.GetRadianceMetadata(fileName, exifBuffer);
				}
				// A non-negative result reattaches both buffers, which rebuilds ExifInfo from the
				// filled data.
				if (len >= 0)
				{
					info.ExifBuffer = exifBuffer;
					info.GpsBuffer = gpsBuffer;
					if (format == EImageFormatType.Radiance)
					{
						// For Radiance, EXIF slot 7 selects the lengths GetColorProfileBuffer uses
						// for ProPhoto, AdobeRGB and sRGB. Any other code leaves IccProfileLength
						// unchanged.
						if (exifBuffer[7] >= 0)
						{
							switch (exifBuffer[7])
							{
								case 0:
									info.IccProfileLength = 1076;
									break;
								case 1:
									info.IccProfileLength = 560;
									break;
								case 2:
									info.IccProfileLength = 940;
									break;
							}
						}
					}
				}
			}
		}



		public static ImageInfo GetImageFileInfo(string fileName, EImageFormatType format)
		{
			ImageInfo ret = null;
			// 72 slots is the size that ImageInfo's slot indices and the copies in SetExif rely
			// on.
			int[] info = new int[72];
			float[] rgbwCoords = null;
			int len = -1;
			MiscUtils.TraceMsg("Getting imageFileInfo({0})", (int)format);
			if (format == EImageFormatType.JpegByIJL)
			{
				len = InteropPM.GetJpegInfo(fileName, info);
			}
			if (format == EImageFormatType.TiffByLibTiff)
			{
				len = InteropPM.GetTiffInfo(fileName, 0, info);
			}
			if (format == EImageFormatType.PsdByPsd ||
				format == EImageFormatType.JpegPsdByPsd)
			{
				// A successful PSD read replaces the result with 32 for a .psd extension and 64
				// otherwise, and ImageInfo receives that value as its status.
				len = InteropPM.GetPsdInfo(fileName, info);

				if (len > 0)
					len = FileUtils.GetFileExtension(fileName).ToLower() == "psd" ?
						32 : 64;
			}
			if (format == EImageFormatType.BmpByWin)
			{
				len = InteropPM.GetBmpInfo(fileName, info);
			}
			if (format == EImageFormatType.ExrByMne)
			{
				len = InteropPM.GetExrInfo(fileName, info);
			}
			// Allocated for every format, though only the Radiance and raw readers fill it.
			rgbwCoords = new float[13];
			if (format == EImageFormatType.Radiance)
			{
				len = InteropPM.GetRgbeInfo(fileName, rgbwCoords, info);
			}
			if (format == EImageFormatType.DngByLibRaw ||
				format == EImageFormatType.Raw16PpmByLibRaw)
			{
				len = InteropPM.GetRawInfo(fileName, rgbwCoords, info);
			}
			bool unsupported;
			// TIFFs whose slot 7 is 8 or 32946 are rejected even when the read succeeds.
			unsupported = (format == EImageFormatType.TiffByLibTiff) &&
				(len > 0) && (info[7] == 8 || info[7] == 32946);
			if (len > 0 && !unsupported)
			{
				MiscUtils.TraceMsg("Getting image info ({0})", MiscUtils.DumpArray(info));
				ret = new ImageInfo(info, len, format, rgbwCoords);
			}
			else
			{
				MiscUtils.TraceMsg("Couldn't open image ({0})", len);
				// Failures map to reasons: -3 from the PSD formats, -1300 from DNG, the rejected
				// TIFF case, and Other for everything else. Other includes formats with no reader
				// here, where len stays -1.
				CantOpenImageException.ELoadingImageError
					loadingImageError = CantOpenImageException.ELoadingImageError.Other;
				if (len == -3 && (format == EImageFormatType.PsdByPsd ||
					format == EImageFormatType.JpegPsdByPsd))
				{
					loadingImageError = CantOpenImageException.ELoadingImageError.NotPhotoshopFile;
				}
				else if (len == -1300 && format == EImageFormatType.DngByLibRaw)
				{
					loadingImageError = CantOpenImageException.ELoadingImageError.DNGFileWithoutPreview;

				}
				else if (unsupported)
				{
					loadingImageError = CantOpenImageException.ELoadingImageError.TIFFInFloatingPointFormat;
				}
				throw new
					CantOpenImageException(loadingImageError, fileName);
			}
			// EXR is forced to 3 samples of 32 bits after construction.
			if (format == EImageFormatType.ExrByMne)
			{
				ret.SamplesPerPixel = 3;
				ret.BitsPerSample = 32;
			}
			MiscUtils.TraceMsg("Getting Exif");
			// The order matters: SetIptcData takes its offset and length from EXIF slots 18 and
			// 19, and SetIccProfile its colour-space code from slot 7, all attached by SetExif.
			SetExif(ret, fileName, format);
			MiscUtils.TraceMsg("Getting Iptc");
			SetIptcData(ret, fileName, ret.ExifBuffer[18], ret.ExifBuffer[19]);
			MiscUtils.TraceMsg("Getting ICC");
			SetIccProfile(ret, fileName, format, ret.ExifBuffer[7]);
			return ret;
		}
	}
}
