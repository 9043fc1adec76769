/*
 * Tone-maps one image file from disk straight to a destination file by setting up a Converter with
 * one input path and one output path. The constructor switches off batch loading, image loading
 * and alignment. CheckIntegrity confirms the source exists, and ProcessPhoto configures the
 * converter and runs it through StartBatchProcess. Converter progress events are passed on to the
 * ProgressMeter. The localReached flag decides whether the coarser batch messages may still reset
 * the bar to zero.
 */
using System;
using System.IO;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Photomatix.Utils;

namespace AldeFen.Processing
{
	public class LargeFileToneMapper : ToneMapper
	{
		EImageFormatType destFormat;
		string largeFileName;
		string destFile;

		public string DestinationFile
		{
			get { return destFile; }
			set { destFile = value; }
		}

		/// <summary>
		/// Only the source path is kept, for the Converter in ProcessPhoto; image loading, batch
		/// loading and alignment are switched off here.
		/// </summary>
		public LargeFileToneMapper(EToneMappingMethod method, string fileName, string destFileName, EImageFormatType destFormat)
			: base(method)
		{
			Name = "LargeToneMapper";
			largeFileName = fileName;
			destFile = destFileName;
			this.destFormat = destFormat;
			Method = method;
			loadAsBatch = false;
			doLoadImages = false;
			AlignImages = false;			
		}

		protected override void ProcessPhoto()
		{
			try
			{
				Converter conv = new Converter();
				conv.InputImages = new string[] { largeFileName };
				conv.OutputImages = new string[] { destFile };
				conv.OutputImageFormat = destFormat;
				conv.ConversionType = EConvertType.ToneMapping;
				conv.OutputPath = FileUtils.GetFilePath(destFile);
				// At most one of these three flags is true, the one matching Method. The same
				// CurrentSettings object goes to all three settings slots whatever the method.
				conv.DetailsEnhance = Method == EToneMappingMethod.DetailsEnhancerTM;
				conv.ToneCompress = Method == EToneMappingMethod.ToneCompressorTM;
				conv.ContrastOptimize = Method == EToneMappingMethod.ContrastOptimizerTM;
				conv.RemoveWatermark = false;
				conv.GenerateHdr = false;
				conv.ScratchDisk = 1;
				conv.BatchProgressedLocally += new PhotomatixEvents.BatchProgressNumberHandler(BatchProgressedLocally);
				conv.BatchProgressing += new PhotomatixEvents.BatchProgressHandler(BatchProgressing);
				conv.DetailsEnhancerSettings = CurrentSettings;
				conv.ToneCompressorSettings = CurrentSettings;
				conv.ContrastOptimizerSettings = CurrentSettings;
				conv.IsLargeFileToneMapper = true;
				conv.ProgressMeter = ProgressMeter;
				conv.StartBatchProcess();
			}
			catch (System.Exception e)
			{
				// Handle specific cases' error codes
				if (e is PhotomatixException)
				{
					// Only a ProcessException whose ReturnCode is OutOfMemory is converted, and
					// the original is kept as the inner exception. Every other exception reaches
					// the bare throw below, which rethrows it with its stack trace intact.
					if(e is ProcessException)
					{
						ProcessException pe = e as ProcessException;

						// Out of memory => make it an OutOfMemoryException for no reason :)
						if (pe.ReturnCode == EReturnCode.OutOfMemory)
						{
							OutOfMemoryException oome = new OutOfMemoryException(LocalText.TextMsgOutOfMemCombine, pe);
							throw oome;
						}
					}
				}

				// Rethrow original message
				throw;
			}
		}

		protected override void PostProcess()
		{
		}

		public override void CheckIntegrity()
		{
			FileInfo fi = new FileInfo(largeFileName);
			// isIntegre records whether the source file exists at check time; a missing file both
			// clears it and throws.
			isIntegre = fi.Exists;

			if (!isIntegre)
				throw new System.Exception(string.Format("Unable to find file to process ({0}", largeFileName));
		}

		/// <summary>
		/// The first local progress callback sets this and nothing clears it, so from then on
		/// BatchProgressing no longer resets the bar to 0.
		/// </summary>
		bool localReached = false;

		void BatchProgressedLocally(int curVal, int maxVal)
		{
			localReached = true;
			// Just delegate it to our ProgressMeter (passed by the GUI)
			ProgressMeter.SetProgress(ToneMappingMessage, curVal, maxVal);
		}

		void BatchProgressing(string progressMessage, ELoggingType messageType)
		{
			// Set it at 0 if there were no local progress calls before
			if (!localReached)
				ProgressMeter.SetProgress(ToneMappingMessage, 0, 1);
		}
	}
}
