/*
 * Holds what a native image reader reported about one file: an int array whose fixed slots carry
 * width, height, sample layout, resolution, orientation, flip and format-specific flags, plus
 * separate buffers for EXIF, GPS, IPTC and ICC data and colour coordinates. Many properties read
 * and write a slot of that one shared array, so changes through InfoBuffer and through the
 * properties see each other. PSD layouts keep samples per pixel and bits per sample in swapped
 * slots, which SppIndex and BpsIndex resolve.
 */
using System;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Photomatix.Utils;

namespace AldeFen
{
	public class ImageInfo : IDisposable
	{
		private int[] info;
		private float[] rgbwCoords; // for Radiance mainly
		private int[] exifBuffer;
		private ExifInfo exifInfo;
		private int[] gpsBuffer;
		private int infoStatus;
		private int iptcLen;
		private byte[] iccProfile;
		private byte[] iptcBuffer;
		private EImageFormatType imageFormat;
		private int dataOffset; //for psd
		public ImageInfo(int[] infoBuffer, int infoStatus, EImageFormatType format,
			float[] rgbwCoords)
		{
			info = infoBuffer;
			this.infoStatus = infoStatus;
			imageFormat = format;
			this.rgbwCoords = rgbwCoords;
			// For PSD the reader's status goes into slot 10, the Orientation slot, and the data
			// offset comes from slot 7. The parameter is replaced by the stored bit depth, so the
			// assignment below writes the same value back.
			if (format == EImageFormatType.PsdByPsd || format == EImageFormatType.JpegPsdByPsd)
			{
				dataOffset = info[7];
				info[10] = infoStatus;
				infoStatus = BitsPerSample;
			}
			// Radiance is always 3 samples of 32 bits; every other format takes its bit depth from
			// the status value, so a reader returning 16 yields BitsPerSample 16.
			if (format == EImageFormatType.Radiance)
			{
				SamplesPerPixel = 3;
				BitsPerSample = 32;
			}
			else
				BitsPerSample = infoStatus;
		}

		/// <summary>
		/// Stored in thousandths with truncation: setting 1.2345 stores 1234, which reads back as
		/// 1.234.
		/// </summary>
		public float RawColorScalingNoHL
		{
			set { info[19] = (int)(value * 1000.0f); }
			get { return (float)info[19] / 1000.0f; }
		}

		public int Width { set { info[0] = value; } get { return info[0]; } }
		public int Height { set {info[1] = value; } get {return info[1]; } }

		/// <summary>
		/// PSD layouts keep samples per pixel in slot 3 and bits per sample in slot 2; all other
		/// formats use the opposite slots.
		/// </summary>
		private int SppIndex { get { return (imageFormat==EImageFormatType.PsdByPsd || imageFormat==EImageFormatType.JpegPsdByPsd)?3:2; } }
		private int BpsIndex { get { return (imageFormat==EImageFormatType.PsdByPsd || imageFormat==EImageFormatType.JpegPsdByPsd)?2:3; } }

		public int SamplesPerPixel
		{
			get { return info[SppIndex]; }
			set { info[SppIndex] = value; }
		}
		public int BitsPerSample
		{
			get { return info[BpsIndex]; }
			set { info[BpsIndex] = value; }
		}
		public int DataOffset
		{// for psd
			get { return dataOffset; }
			set { dataOffset = value; }
		}
		public int XResolution { set { info[4] = value; } get { return info[4]; } }
		public int YResolution { set { info[5] = value; } get { return info[5]; } }
		public int Orientation { set { info[10] = value; } get { return info[10]; } }
		public int Flip { set { info[18] = value; } get { return info[18]; } }
		public int IccProfileLength { set { info[6] = value; } get { return info[6]; } }
		public int IptcLen { set { iptcLen = value; } get { return iptcLen; } }
		public bool IsCompressed { get{ return (imageFormat == EImageFormatType.TiffByLibTiff)
			&& (infoStatus > 0) && (info[7] == 8); } }
        
        public bool IsTiff16FloatingPointFormat { get { return (imageFormat == EImageFormatType.TiffByLibTiff) && (infoStatus > 0) && (info[12] == 3); } }
		public bool IsLossyCompressionDNG { get { return imageFormat == EImageFormatType.DngByLibRaw &&
			infoStatus == -1300; } }
		public bool IsNonRawDNG { get { return imageFormat == EImageFormatType.DngByLibRaw && 
			info[15] == 0; } }
		public float[] RgbwCoords { get { return rgbwCoords; } set { rgbwCoords = value; } }

		public int[] ExifBuffer
		{
			// Each assignment replaces ExifInfo with a new one built from the given array.
			set
			{
				exifBuffer = value;
				exifInfo = new ExifInfo(exifBuffer);
			}
			get { return exifBuffer; }
		}
		public ExifInfo ExifInfo { get { return exifInfo; } }
		public int[] GpsBuffer
		{
			set { gpsBuffer = value; }
			get { return gpsBuffer; }
		}
		public byte[] IccProfile
		{
			set { iccProfile = value; }
			get { return iccProfile; }
		}
		public byte[] IptcBuffer
		{
			set { iptcBuffer = value; }
			get { return iptcBuffer; }
		}
		public int[] InfoBuffer
		{
			set { info = value; }
			get { return info; }
		}
		
		/// <summary>
		/// Drops every buffer reference and forces a collection. It then waits for finalizers and
		/// collects again, so objects released by those finalizers are reclaimed too.
		/// </summary>
		public void Dispose()
		{
			info = null;
			exifBuffer = null;
			rgbwCoords = null;
			iptcBuffer = null;
			gpsBuffer = null;
			iccProfile = null;
			System.GC.Collect();
			GC.WaitForPendingFinalizers();
			System.GC.Collect();
		}
	}
}
