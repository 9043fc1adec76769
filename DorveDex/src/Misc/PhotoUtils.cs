/*
 * Static helpers with no shared state and no required call order. They widen an 8-bit image to 16
 * bits, hand a file to an external program or to the default viewer, decode a raw file into a
 * small 8-bit RGB preview, and use an image's size to decide whether light mode is needed.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

using Photomatix.Misc;
using Photomatix.Utils;
using AldeFen;


namespace DorveDex.Misc
{
	class PhotoUtils
	{
		// Upsample photo to 16 bits by multiplying by 2^8
		public static PhotoImage UpsampleFrom8To16Bits(PhotoImage photo8Bits)
		{
			PhotoImage photo16Bits = new PhotoImage(photo8Bits);

			if (photo16Bits.BitsPerSample > 8)
			{
				// Image is 16 bit. Just copy buffer
				photo16Bits.ImageBuffer = photo8Bits.GetImageBufferCopy();
			}
			else
			{
				photo16Bits.BitsPerSample = 16;
				photo16Bits.ImageBuffer = MemoryManager.AllocManaged(typeof(byte), photo16Bits.GetImageBufferSize());

				// Each source byte becomes a zero byte followed by the source byte, so j advances
				// twice per step and the new buffer must be twice the source length; read
				// little-endian, 200 becomes 51200.
				for (int i = 0, j = 0; i < photo8Bits.ImageBuffer.Length; i++)
				{
					photo16Bits.ImageBuffer[j++] = 0;
					photo16Bits.ImageBuffer[j++] = photo8Bits.ImageBuffer[i];
				}
			}

			return photo16Bits;
		}

		/// <summary>
		/// Returns null when the program starts or when exportToProgram is null; otherwise returns
		/// a localized message built from the folder, file name and base name of whatever was being
		/// started.
		/// </summary>
		public static string ExportToExternalProgram(string exportToProgram, string fileName)
		{
			string errorMesg = null;

			if (exportToProgram != null)
			{
				Process process = new Process();
				string quotedFileName = string.Format("\"{0}\"", fileName);
				
				if (exportToProgram == "DefaultViewer")
				{
					process.StartInfo.FileName = quotedFileName;
				}
				else
				{
					process.StartInfo.FileName = exportToProgram;

					bool lightroomRunning = false;
					// If the program path contains lightroom in any case, the file is passed after
					// -f when any running process name also contains it; an error while listing
					// processes counts as not running.
					if (exportToProgram.ToLower().IndexOf("lightroom") >= 0)
					{
						try
						{
							Process[] processes = Process.GetProcesses();
							foreach (Process p in processes)
							{
								if (p.ProcessName.ToLower().IndexOf("lightroom") >= 0)
								{
									lightroomRunning = true;
									break;
								}
							}
						}
						catch (Exception)
						{}
					}

					process.StartInfo.Arguments = lightroomRunning ? string.Format("-f{0}", quotedFileName) : quotedFileName;
				}

				try
				{
					process.Start();
				}
				catch
				{
					errorMesg = string.Format(LocalText.TextExportProgramNotFound,
											  FileUtils.GetFilePath(process.StartInfo.FileName),
											  FileUtils.GetFileOnly(process.StartInfo.FileName),
											  FileUtils.GetFileOnly(FileUtils.GetFileWithoutExt(process.StartInfo.FileName)));
				}
			}

			return errorMesg;
		}

		public static PhotoImage GetHalfSizedRawImage(PhotoImage srcPhoto, Size previewSize, int temperature)
		{
			PhotoImage imagePreview = new PhotoImage(previewSize.Width, previewSize.Height, 3, 8);
			PBuffer previewiBuffer = InteropWrapper.AllocateImageBuffer(false, previewSize.Width, previewSize.Height,
				PhotomatixLib.CalcRowStride(previewSize.Width, 3), 3, 1);

			// Only the first four slots are set: the source and preview dimensions that RawConvert
			// reads.
			int[] whiteBalance = new int[72];
			whiteBalance[0] = srcPhoto.Width;
			whiteBalance[1] = srcPhoto.Height;
			whiteBalance[2] = previewSize.Width;
			whiteBalance[3] = previewSize.Height;
			whiteBalance[4] = whiteBalance[5] = whiteBalance[6] = whiteBalance[7] = whiteBalance[8] = 0;

			InteropWrapper.RawConvert(srcPhoto.FileName, 2, false, 0, RegistryAccess.DefaultWhiteBalance,
									  whiteBalance,
									  0, false, true,
									  previewiBuffer, 0);

			imagePreview.ImageBuffer = previewiBuffer;
			return imagePreview;
		}


		/// <summary>
		/// Rounds log2(dimension/32) for each side, rounding up only above .5, then averages the
		/// two with a shift. For 1024x768 the sides give 5 and 4.58, which rounds to 5, so the
		/// result is false; 128x64 gives 2 and 1, average 1, so the result is true.
		/// </summary>
		public static bool IsLightModeNeededForDim(int wImage, int hImage)
		{
			double p = (double)wImage / 32.0;
			double nd = Math.Log(p) / Math.Log(2.0);
			int n = (int)nd;

			if (nd > (double)n + 0.5)
			{
				n++;
			}

			p = (double)hImage / 32.0;
			nd = Math.Log(p) / Math.Log(2.0);
			int m = (int)nd;

			if (nd > (double)m + 0.5)
			{
				m++;
			}

			int nm2 = (n + m) >> 1;
			return nm2 <= 1;
		}
	}
}
