/*
 * Runs a batch of image conversions on a thread-pool thread. StartBatchProcess walks InputImages
 * and sets indexImage for each image. StartProcess then dispatches on ConversionType: HDR
 * generation goes to ProcessLdrToHdr, tone mapping with up to four methods goes to the
 * parameterless ProcessHdrToLdr, and watermark removal goes to ProcessWatermark. Output paths are
 * built from OutputPath, the input's base name, a type or method suffix, Suffix and the extension
 * of OutputImageFormat, then made unique by PreventFileOverwriting. Text messages go out through
 * BatchProgressing and numeric progress through the global and local events. InputFileName and the
 * name builders read the shared indexImage, so they give meaningful results only while the loop
 * runs. Properties and settings objects must be set before StartBatch, and BatchFinished reports
 * the cancelled flag at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Drawing;
using Photomatix.Misc.Exceptions;
using Photomatix.Misc;
using Photomatix.Utils;
using AldeFen.Processing.Settings;
using System.Windows.Forms;

namespace AldeFen.Processing.Batch
{
	/// <summary>
	/// Batch converter: HDR generation, tone mapping and watermark removal
	/// </summary>
	public class Converter
	{
		#region Thread Types
		/// <summary>
		/// Process reading output delegate
		/// </summary>
		private delegate void ReadOutputDelegate(StreamReader reader);
	
		/// <summary>
		/// Process callback delegate
		/// </summary>
		private delegate void SpawnDelegate();
		#endregion Thread Types
		
		/// <summary>
		/// Process object
		/// </summary>
		private Process pmp;
		
		/// <summary>
		/// indicate that the user has cancel the batch process
		/// </summary>
		private bool cancelled = false;
		
		/// <summary>
		/// Paths processed in array order; indexImage selects the current one through
		/// InputFileName.
		/// </summary>
		private string[] inputImages;
		
		private string outputPath;
		
		/// <summary>
		/// When non-null, both GetOutputFileName overloads return the entry at indexImage
		/// unchanged, skipping name building and the overwrite check. An array shorter than
		/// InputImages throws IndexOutOfRangeException once indexImage passes its end.
		/// </summary>
		private string[] outputImages;
		
		private EConvertType conversionType;
		
		/// <summary>
		/// Written only by the for loop in StartBatchProcess. It is read by InputFileName, the
		/// output-name helpers and the closing log line of ProcessHdrToLdr.
		/// </summary>
		private int indexImage;
		
		private EImageFormatType imageFormat;
		
		private bool removeWatermark;
		
		private bool generateHdr;
		
		/// <summary>
		/// Together with toneCompress, toneBalance and contrastOptimizer, this flag chooses which
		/// tone mapping passes run for each image and adds to ProgressWeightingForFile.
		/// </summary>
		private bool detailsEnhance;
			
		private bool toneCompress;
		
		private bool toneBalance;
		
		private bool contrastOptimizer;
			
		/// <summary>
		/// specify whether the method suffix is included in the output file name
		/// </summary>
		private bool includeSuffix = true;
		
		private int valLum = 7;
		
		private int valSmoothing = 0;
		
		private int valMC = 0;
		
		private float valSmooth2 = 0.0f;
		
		private int valCS = 48;
		
		private float valWP = 50.0f;
		
		private float valBP = 0.0f;
		
		private float valGamma = 1.0f;
		
		private int valStrength = 70;
		
		private bool isPano = false;
		
		private int jpegQuality = 100;
		
		/// <summary>
		/// A nonzero value only asks for a scratch disk. ProcessHdrToLdr enables it for a pass only
		/// when the input is also large, in Rgbe format and processed with the Details Enhancer.
		/// </summary>
		private int scratchDisk = 0;
		
		/// <summary>
		/// path for the watermark 
		/// </summary>
		private string watPath = string.Empty;
		
		private int valHL = 0;
		
		private int valShS = 0;
		
		private int valShC = 0;
		
		private int valSatHL = 0;
		
		private int valSatSH = 0;
		
		private int valColorTemp = 0;
		
		private int valBrightness = 0;
		
		private int valCompression = 0;
		
		private int valContrast = 0;
		
		/// <summary>
		/// specify whether the conversion suffix is added to the output file name
		/// </summary>
		private bool addSuffix = true;
		
		/// <summary>
		/// Passed to ToneMapper.ApplySettings for the Tone Compressor pass; it stays null until
		/// ToneCompressorSettings is assigned.
		/// </summary>
		private ToneMappingSettings settingsTC;
		
		/// <summary>
		/// Passed to ApplySettings for the Details Enhancer pass and also read by the IsPano
		/// getter, which dereferences it.
		/// </summary>
		private ToneMappingSettings settingsDE;
		
		/// <summary>
		/// contain the settings for the contrast optimizer tone mapping method
		/// </summary>
		private ToneMappingSettings settingsContrastOptimizer;
		
		/// <summary>
		/// contain the settings for the tone balancer tone mapping method
		/// </summary>
		private ToneMappingSettings settingsToneBalancer;
		
		#region QuarevelConvertorProperties
		
		/// <summary>
		/// get or set the conversion type
		/// </summary>
		public EConvertType ConversionType
		{
			set
			{
				conversionType = value;
			}
			get
			{
				return conversionType;
			}
		}
		
		/// <summary>
		/// get or set whether the method suffix is included in the output file name
		/// </summary>
		public bool IncludeSuffix
		{
			set
			{
				includeSuffix = value;
			}
			get
			{
				return includeSuffix;
			}
		}
		
		/// <summary>
		/// Use to add a string to the output file name
		/// </summary>
		public string Suffix { get; set; }
		
		/// <summary>
		/// use to specify the sharpening level and if 0 then no sharpening will be used
		/// </summary>
		public int SharpnessPreset { get; set; }
		
		/// <summary>
		/// Use to specify the contrast level to use, if 0 then will skip applying contrast to the output
		/// </summary>
		public int ContrastPreset { get; set; }
		
		/// <summary>
		/// Use this property to specify if output should be resized
		/// </summary>
		public bool Resize { get; set; }
		
		/// <summary>
		/// Use this property to specify the output size if the Resize property is set to true
		/// </summary>
		public Size ResizeTo { get; set; }
		
		/// <summary>
		/// Handed to every ToneMapper created in ProcessHdrToLdr.
		/// </summary>
		public ProgressNotifier ProgressMeter { get; set; }
	
		/// <summary>
		/// Set once per batch to the image count times ProgressWeightingForFile. With 3 images and
		/// only Details Enhancer and Tone Compressor selected, and no CA or noise options, the
		/// value is 3 × (100 + 50) = 450.
		/// </summary>
		private int maxGlobalProgress;
		private int maxLocalProgress;
		private int progressGlobal;
		private int progressLocal;
		
		/// <summary>
		/// Each assignment raises BatchProgressedGlobally, so the += in the batch loop fires one
		/// event per finished image.
		/// </summary>
		private int ProgressGlobal
		{
			set
			{
				progressGlobal = value;
				NotifyProgress(false, progressGlobal, maxGlobalProgress);
			}
			get
			{
				return progressGlobal;
			}
		}
		
		private int ProgressLocal
		{
			set
			{
				progressLocal = value;
				NotifyProgress(true, progressLocal, maxLocalProgress);
			}
			get
			{
				return progressLocal;
			}
		}
		
		/// <summary>
		/// get or set the settings for the Detail Enhancer tone mapping method
		/// </summary>
		public ToneMappingSettings DetailsEnhancerSettings
		{
			get
			{
				return settingsDE;
			}
			set
			{
				settingsDE = value;
			}
		}
		
		/// <summary>
		/// get or set the settings for the Contast Optimizer tone mapping method
		/// </summary>
		public ToneMappingSettings ContrastOptimizerSettings
		{
			get
			{
				return settingsContrastOptimizer;
			}
			set
			{
				settingsContrastOptimizer = value;
			}
		}
		
		/// <summary>
		/// get or set the settings for the Tone Compressor tone mapping method
		/// </summary>
		public ToneMappingSettings ToneCompressorSettings
		{
			get
			{
				return settingsTC;
			}
			set
			{
				settingsTC = value;
			}
		}
		
		/// <summary>
		/// get or set the settings for the Tone Balancer tone mapping method
		/// </summary>
		public ToneMappingSettings ToneBalancerSettings
		{
			get
			{
				return settingsToneBalancer;
			}
			set
			{
				settingsToneBalancer = value;
			}
		}
		
		/// <summary>
		/// get or set the scratch disk, 0 means no scratch disk
		/// </summary>
		public int ScratchDisk
		{
			set
			{
				scratchDisk = value;
			}
			get
			{
				return scratchDisk;
			}
		}
		
		/// <summary>
		/// get or set whether if the image is a pano or not to be tonemapped
		/// </summary>
		public bool IsPano
		{
			set
			{
				isPano = value;
			}
			get
			{
				return settingsDE.IsPano360;
			}
		}
		
		/// <summary>
		/// get or set the compression value if the tone mapped image will be saved to a jpeg file format
		/// </summary>
		public int JpegQuality 
		{
			// Used by SaveAsJpeg in both the tone mapping and watermark paths.
			set
			{
				jpegQuality = value;
			}	
			get
			{
				return jpegQuality;
			}
		}
		
		public string[] InputImages
		{
			set
			{
				inputImages = value;
			}
			get
			{
				return inputImages;
			}
		}
		
		public string[] OutputImages
		{
			set
			{
				outputImages = value;
			}
			get
			{
				return outputImages;
			}
		}
		
		public string OutputPath
		{
			set
			{
				// Guarantees a trailing directory separator: "C:\out" becomes "C:\out\" on Windows,
				// "/out" becomes "/out/" under Mono. A null value throws.
				outputPath = value + (value.LastIndexOf(Path.DirectorySeparatorChar) != value.Length - 1 ? Path.DirectorySeparatorChar.ToString() : "");
			}
			get
			{
				return outputPath;
			}
		}
		
		public bool GenerateHdr 
		{
			set
			{
				generateHdr = value;
			}	
			get
			{
				return generateHdr;
			}
		}
		
		public bool DetailsEnhance 
		{
			set
			{
				detailsEnhance = value;
			}	
			get
			{
				return detailsEnhance;
			}
		}
		
		public bool ContrastOptimize 
		{
			set
			{
				contrastOptimizer = value;
			}	
			get
			{
				return contrastOptimizer;
			}
		}
		
		public bool ToneCompress 
		{
			set
			{
				toneCompress = value;
			}	
			get
			{
				return toneCompress;
			}
		}
		
		public bool ToneBalance 
		{
			set
			{
				toneBalance = value;
			}	
			get
			{
				return toneBalance;
			}
		}
		
		public bool RemoveWatermark 
		{
			set
			{
				removeWatermark = value;
			}	
			get
			{
				return removeWatermark;
			}
		}
		
		/// <summary>
		/// Use this property to avoid end of convertion message
		/// </summary>
		public bool OmitDoneMessage { get; set; }

		#endregion QuarevelConvertorProperties

		#region QuarevelConverterEvents
		
		/// <summary>
		/// BatchProgressing event
		/// </summary>
		public event Photomatix.Misc.PhotomatixEvents.BatchProgressHandler BatchProgressing;
		
		/// <summary>
		/// notify the form or class that concerned when this event fires
		/// </summary>
		protected void NotifyProgress(string progressText, ELoggingType messageType)
		{
			// Every text message is traced with this fixed prefix before subscribers see it,
			// whatever the message is about.
			MiscUtils.TraceMsg("About to call external process: {0}", progressText);
			
			if (BatchProgressing != null)
				BatchProgressing(progressText,messageType);
		}
		
		public event Photomatix.Misc.PhotomatixEvents.BatchProgressNumberHandler BatchProgressedGlobally;
		
		public event Photomatix.Misc.PhotomatixEvents.BatchProgressNumberHandler BatchProgressedLocally;
		
		/// <summary>
		/// The flag chooses between the two numeric events; with no subscriber nothing happens.
		/// </summary>
		protected void NotifyProgress (bool local, int curVal, int maxVal)
		{
			if (local)
			{
				if (BatchProgressedLocally != null)
					BatchProgressedLocally(curVal, maxVal);
			}
			else
			{
				if (BatchProgressedGlobally != null)
					BatchProgressedGlobally(curVal, maxVal);
			}
		}
		
		public event Photomatix.Misc.PhotomatixEvents.BatchFinishedHandler BatchFinished;
		
		private void FirstBactchFinished()
		{
			if (BatchFinished != null)
				BatchFinished(cancelled);
		}
		#endregion QuarevelConverterEvents
		
		#region HelperProperties
		
		/// <summary>
		/// Not fixed for the batch. ProcessWatermark overwrites it with each input's format, and
		/// the parameterless ProcessHdrToLdr swaps it briefly, so a mid-batch read can differ from
		/// the caller's value.
		/// </summary>
		public EImageFormatType OutputImageFormat
		{
			get
			{
				return imageFormat;
			}
			set
			{
				imageFormat = value;
			}
		}
		
		/// <summary>
		/// Output image bit depth should be 8 or 16
		/// </summary>
		public int OutputImageBitDepth { get; set;	}
		
		/// <summary>
		/// Output file extension
		/// </summary>
		public string OutputFileExt
		{
			get
			{
				// Tiff8 and any format not listed map to the TIFF extension, and both DNG variants
				// share one extension. The names built elsewhere add the dot themselves.
				switch (this.OutputImageFormat) {
				case EImageFormatType.Jpeg:
					return Photomatix.Misc.PhotomatixConstants.JpegDefaultExtension;
				case EImageFormatType.Tiff8:
					return Photomatix.Misc.PhotomatixConstants.TiffDefaultExtension;
				case EImageFormatType.Rgbe:
					return Photomatix.Misc.PhotomatixConstants.HdrDefaultExtension;
				case EImageFormatType.Openexr:
					return Photomatix.Misc.PhotomatixConstants.ExrDefaultExtension;
				case EImageFormatType.Dng32:
				case EImageFormatType.Dng16:
					return Photomatix.Misc.PhotomatixConstants.DngDefaultExtension;
				default:
					return Photomatix.Misc.PhotomatixConstants.TiffDefaultExtension;
				}
			}
		}
		
		/// <summary>
		/// helper property to get the current input file name
		/// </summary>
		private string InputFileName
		{
			// Throws if InputImages is null or indexImage is outside the array.
			get
			{
				return InputImages[indexImage];
			}
		}
		
		/// <summary>
		/// When true, PreProcessHdrToLdr skips CA and noise reduction, and InputFileIsLarge reports
		/// true for images of any size.
		/// </summary>
		public bool IsLargeFileToneMapper { get; set; }
		
		private bool InputFileIsLarge
		{
			get
			{
				// Reads only the header size. For example, 8000 × 7000 pixels gives 56 megapixels,
				// which is over 50 and returns true. Unknown formats, missing info and images up
				// to 50 megapixels fall back to IsLargeFileToneMapper. Each evaluation also logs
				// the megapixel count at Error level.
				var format = PhotoImage.GetProbableFileFormat(InputFileName);
				if (format != EImageFormatType.None)
				{
					var info = PhotomatixLib.GetImageFileInfo(InputFileName, format);
					if (info != null)
					{
						Double megaPxl = (((Double)info.Width * (Double)info.Height) / (1000.0 * 1000.0));
						this.NotifyProgress("## Image megapixels: " + megaPxl.ToString(), ELoggingType.Error);
						if (megaPxl > 50.0)
							return true;
					}
				}
				return IsLargeFileToneMapper;
			}
		}
		
		private string OutputFileSuffix
		{
			get
			{
				// Watermark outputs get "_unwatermarked", Ldr2Hdr and unlisted types get nothing,
				// and the Hdr2Ldr text is inserted literally because argument values are not
				// reparsed by string.Format.
				switch (ConversionType) {
				case EConvertType.Hdr2Ldr:
					return "_{0}";
				case EConvertType.Watermark:
					return "_unwatermarked";
				default:
					return string.Empty;
				}
			}
		}
		
		private string OutputFileName
		{
			// Each read builds the name anew and checks the disk. For input a.tif, type Watermark
			// and Suffix "_v2", the result is OutputPath + "a_unwatermarked_v2." + OutputFileExt.
			// A null Suffix formats as empty.
			get
			{
				var file = FileUtils.GetFileWithoutExt(InputFileName);
				string filePath;
				// The OutputPath setter already ends the path with the separator, so the first
				// format is the one normally taken.
				if (outputPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
					filePath = string.Format("{0}{1}{3}{4}.{2}", OutputPath, file,
					                         OutputFileExt,
					                         addSuffix ? OutputFileSuffix : string.Empty, Suffix);
				else
					filePath = string.Format("{0}\\{1}{3}{4}.{2}", OutputPath, file,
					                         OutputFileExt,
					                         addSuffix ? OutputFileSuffix : string.Empty, Suffix);
				filePath = PreventFileOverwriting(filePath);
				return filePath;
			}
		}
		
		/// <summary>
		/// This private method return a string of the file name of the result based on the method passed on the argument
		/// </summary>
		/// <param name="method"> method should be an enum of type EToneMappingMethod</param>
		/// <returns>string - containing the file name of the output</returns>
		private string GetOutputFileName(EToneMappingMethod method)
		{
			// Used by GetXmpFileName. Unlike the two-argument overload, every method other than
			// DetailsEnhancer gets "_Compressor" here, and the trailing-separator test looks for a
			// backslash specifically.
			if (null == OutputImages) {
				var file = FileUtils.GetFileWithoutExt(InputFileName);
				string filePath;
				if (outputPath.EndsWith("\\"))
					filePath = string.Format("{0}{1}{3}{4}.{2}", OutputPath, file,
					                         OutputFileExt,
					                         method == EToneMappingMethod.DetailsEnhancer ? "_Enhancer" : "_Compressor",
					                         Suffix);
				else
					filePath = string.Format("{0}\\{1}{3}{4}.{2}", OutputPath, file,
					                         OutputFileExt,
					                         method == EToneMappingMethod.DetailsEnhancer ? "_Enhancer" : "_Compressor",
					                         Suffix);
				filePath = PreventFileOverwriting(filePath);
				return filePath;
			} else {
				return OutputImages[indexImage];
			}
		}
		
		/// <summary>
		/// Returns the name unchanged if no file exists. Otherwise it strips the dot and extension
		/// and tries numbered names: if "x_Enhancer.ext" exists it tries "x_Enhancer_1.ext", then
		/// "_2", and so on. Each candidate is built from the original name, not the previous one.
		/// The check happens before saving, so two names computed before either file is written can
		/// coincide.
		/// </summary>
		private string PreventFileOverwriting(string fileName)
		{
			bool doesFileExists = File.Exists(fileName);
			string newFileName = fileName;
			int fileIndex = 1;
			
			while (doesFileExists) {
				var lastIndexExt = fileName.LastIndexOf(OutputFileExt);
				newFileName = string.Format("{0}_{1}.{2}", fileName.Substring(0, lastIndexExt - 1), fileIndex, OutputFileExt);
				doesFileExists = File.Exists(newFileName);
				fileIndex++;
			}
			
			return newFileName;
		}
		
		/// <summary>
		/// The includeSuffix parameter shadows the field of the same name. DetailsEnhancer gets
		/// "_Enhancer" and every other method goes through GetMethodSuffix, so NoToneMapping, used
		/// for plain CA and noise output, ends in "_Compressor" when suffixes are on.
		/// </summary>
		private string GetOutputFileName(EToneMappingMethod method, bool includeSuffix)
		{
			
			if (null == this.OutputImages) {
				var file = FileUtils.GetFileWithoutExt(InputFileName);
				
				string filePath;
				if (outputPath.EndsWith(Path.DirectorySeparatorChar.ToString())) {
					if (method == EToneMappingMethod.DetailsEnhancer)
						filePath = string.Format("{0}{1}{3}{4}.{2}", OutputPath, file,
						                         OutputFileExt,
						                         includeSuffix ? "_Enhancer" : "", Suffix);
					else
						filePath = string.Format("{0}{1}{3}{4}.{2}", OutputPath, file,
						                         OutputFileExt,
						                         includeSuffix ? GetMethodSuffix(method) : "", Suffix);
				} else {
					if (method == EToneMappingMethod.DetailsEnhancer)
						filePath = string.Format("{0}\\{1}{3}{4}.{2}", OutputPath, file,
						                         OutputFileExt,
						                         includeSuffix ? "_Enhancer" : "", Suffix);
					else
						filePath = string.Format("{0}\\{1}{3}{4}.{2}", OutputPath, file,
						                         OutputFileExt,
						                         includeSuffix ? GetMethodSuffix(method) : "", Suffix);
				}
				filePath = PreventFileOverwriting(filePath);
				return filePath;
			} else {
				return OutputImages[indexImage];
			}
		}
		
		private static string GetMethodSuffix(EToneMappingMethod method)
		{
			// The default branch covers ToneCompressor and every other value, including
			// NoToneMapping.
			switch (method) {
			case EToneMappingMethod.ContrastOptimizer:
				return "_Optimizer";
			case EToneMappingMethod.ToneBalancer:
				return "_Balancer";
			default:
				return "_Compressor";
			}
		}
		
		private string GetXmpFileName(EToneMappingMethod method)
		{
			// The directory comes from a full output-name computation, which also runs the
			// overwrite check. The XMP file is named after the method's short name rather than the
			// image.
			string dir = FileUtils.GetFilePath(GetOutputFileName(method));
			string methodxmpoutput = string.Format("{0}\\{1}.{2}", dir,
			                      LocalText.GetMethodNameShort(method),
			                      PhotomatixConstants.XmpDefaultExtension);
			return methodxmpoutput;
		}
		
		protected int ProgressWeightingForFile
		{
			get
			{
				// Relative cost of one image. For Hdr2Ldr with Details Enhancer and Contrast
				// Optimizer, CA correction on and noise reduction off, the weight is 100 + 60 +
				// 100 = 260. An Hdr2Ldr run with nothing selected and no registry options weighs
				// 0, which makes the global maximum 0. The registry is read on every access, once
				// for the maximum and once per image.
				int weighting = 0;
				
				switch (conversionType)
				{
					case EConvertType.Hdr2Ldr:
						if (DetailsEnhance)
							weighting +=100;
						if (ContrastOptimize)
							weighting +=60;
						if (ToneCompress)
							weighting +=50;
						if (ToneBalance)
							weighting +=50;
						if (RegistryAccess.RawCorrectCA)
							weighting += 100;
						if (RegistryAccess.RawReduceNoise >= RegistryAccess.ERawNoiseLevel.Low)
							weighting += 100;
						break;
					case EConvertType.Ldr2Hdr:
						weighting +=100;
						break;
					case EConvertType.Watermark:
						weighting +=10;
						break;
					default:
						weighting = 1;
						break;
				}
				
				return weighting;
			}
		}
		#endregion HelperProperties
		
		/// <summary>
		/// Attached only to raw inputs in ProcessLdrToHdr; its messages are forwarded as Debug text
		/// through notifyRawFilesProgress.
		/// </summary>
		private ProgressNotifier rawFilesProgressNotifier = new ProgressNotifier();
		
		public Converter()
		{
			// The subscription lives as long as the converter, so one notifier serves every batch
			// run on this instance.
			rawFilesProgressNotifier.NotifyProgress += notifyRawFilesProgress;
		}

		#region Helper Methods And Functions
		/// <summary>
		/// Thread callback to read the output of an external process.
		/// This function parses the progress generated by the external process
		/// and notifies the local progress.
		/// </summary>
		/// <param name="reader"></param>
		protected void ReadOutput(System.IO.StreamReader reader)
		{
			try {
				string line;

				while (((line = reader.ReadLine()) != null) && reader != null) {
					if (line == "TMDE01" || line == "TMDE02" || line == "TMDE03") {
						// Only three marker lines are recognised, mapping to 35, 65 and 98 out of
						// 100 on the local progress event; every other line is ignored until the
						// stream ends. Any exception, such as the stream closing under the reader,
						// ends the loop silently.
						int progress = line == "TMDE01" ? 35 : line == "TMDE02" ? 65 : 98;
						NotifyProgress(true, progress, 100);
					}
				}
			} catch (Exception) {
				// Silence, the exit process closed for example the displayer
			}
		}
		
		/// <summary>
		/// The loop checks cancelled only before starting the next image, so the image in progress
		/// runs to completion. The process is killed only if one was started and is still running.
		/// </summary>
		public void StopBatch()
		{
			cancelled = true;
			if (pmp != null && !pmp.HasExited)
				pmp.Kill();
		}
		
		private string SkipToneCompressorMessage(PhotoImage tmImage)
		{
			return string.Format("Skipping Tone Compressor for {0}-bit image {1}", tmImage.BitsPerSample, tmImage.ShortFileName);
		}
		
		/// <summary>
		/// Runs one tone mapping pass on an already loaded image, which is shared across passes and
		/// kept alive by DisposeInput = false. A false result from the mapper, or any exception
		/// while mapping or saving, ends in ConverterException(-1). That exception propagates
		/// through the parameterless ProcessHdrToLdr, so later methods for the same image do not
		/// run.
		/// </summary>
		protected void ProcessHdrToLdr(PhotoImage inputPhoto, EToneMappingMethod method)
		{
			string origFile = inputPhoto.ShortFileName;
			bool result = false;
			
			NotifyProgress(string.Format(LocalText.TextMsgBatchProcessingWith,
			                              LocalText.GetMethodName(method)), ELoggingType.Progress);
			
			using (var tm = new ToneMapper(method)) {
				switch (method)
				{
					case EToneMappingMethod.DetailsEnhancer:
						tm.ApplySettings(this.settingsDE);
						break;
					case EToneMappingMethod.ContrastOptimizer:
						tm.ApplySettings(this.settingsContrastOptimizer);
						break;
					case EToneMappingMethod.ToneBalancer:
						tm.ApplySettings(this.settingsToneBalancer);
						break;
					case EToneMappingMethod.ToneCompressor:
						tm.ApplySettings(this.settingsTC);
						break;
					default:
						// NoToneMapping and any other value are rejected before any work is done.
						throw new PhotomatixException("Unknown method " + method + " passed to Converter.ProcessHdrToLdr");
				}
				
				tm.InputPhoto = inputPhoto;
				if (tm.NeedsBlending) {
					// OpenEXR input is first remapped by native code into a new buffer for
					// blending, using an exponential LUT, gamma 0.45 and the white point. Other
					// inputs share the input buffer through a new reference.
					if (inputPhoto.DocumentType == EHdrDocumentType.Openexr) {
						var photoOpenexr = inputPhoto;
						var remappedImg = MemoryManager.AllocOptimal((long)photoOpenexr.RowStride * photoOpenexr.Height, false);
						var lut = new float[256];
						var padding = photoOpenexr.RowStride - photoOpenexr.Width * photoOpenexr.SamplesPerPixel;
						var elemsPerRow = photoOpenexr.Width * photoOpenexr.SamplesPerPixel;
						// This equals RowStride in elements. For width 1000, 3 samples and
						// RowStride 3008: elemsPerRow is 3000, padding is 8 and the stride is
						// 3008.
						var strideInPixels = elemsPerRow + padding;
						InteropWrapper.GetExpLut(lut);
						var factor = 1.0f;
						var gamma = 0.45f;
						// With a WhitePoint setting of 2, whitePoint is (100 - 2) / 100 = 0.98.
						// Since exp(0) is 1, factor is also 0.98.
						var whitePoint = (100f - tm.CurrentSettings.WhitePoint) / 100.0f;
						factor = whitePoint / (float)Math.Exp(0);
						InteropPM.generateOriginalFromHDR(photoOpenexr.Width, photoOpenexr.Height,
						                                  strideInPixels, photoOpenexr.SamplesPerPixel, lut,
						                                  gamma, whitePoint, factor,
						                                  photoOpenexr.ImageBuffer, remappedImg);
						tm.BlendingSourceImages = remappedImg;
					}
					else
						tm.BlendingSourceImages = inputPhoto.ImageBuffer.GetNewRef();
					tm.BpsSourcePhotos = inputPhoto.BitsPerSample;
				}
				// Lens correction is set only when the lookup succeeds with status 0 and exactly
				// one lens matches. No match or several matches leave the mapper's default.
				if (inputPhoto.IsRaw && RegistryAccess.CombinationSettings.GetDoLensCorrection("General"))
				{
					var lMatches = inputPhoto.GetMatchingLenses();
					int countMatches = 0;
					InteropWrapper.LensInfo onlyMatch = null;
					if (lMatches.StatusCode == 0)
					{
						foreach (var match in lMatches.Lenses) {
							if (match.IsMatching) {
								countMatches++;
								if (null == onlyMatch)
									onlyMatch = match;
							}
						}
						if (countMatches == 1)
							tm.LensCorrectionIndex = onlyMatch.CorrectionIndex;
					}
				}
				tm.IsIntegre = false;
				tm.IsPreview = false;
				tm.ProgressMeter = ProgressMeter;
				// All four conditions must hold. Because of short-circuiting, the file size check
				// runs here only when a scratch disk was requested.
				tm.UseScratchDisk = (scratchDisk != 0) && InputFileIsLarge &&
					(PhotoImage.GetProbableFileFormat(InputFileName) == EImageFormatType.Rgbe) && (tm.Method == EToneMappingMethod.DetailsEnhancer);
				this.NotifyProgress(string.Format("EffectivelyUseScratchDisk={0}, askedScratch={1}, isLarge={2}, fileType={3}, method={4}", tm.UseScratchDisk, scratchDisk, 
				                                  InputFileIsLarge, 
				                                  PhotoImage.GetProbableFileFormat(InputFileName), tm.Method), ELoggingType.Error);
				try {
					result = tm.ExecuteProcess();
					
					if (result) {
						// Reset so that an exception during post-processing or saving leaves the
						// pass marked as failed.
						result = false;
						var outputPhoto = tm.OutputPhoto;
						// Keeps the first file in a chain as the metadata source, so tone-mapped
						// output of an already processed image still points at the original file.
						outputPhoto.SourceImageFileForMetaData = (null != inputPhoto.SourceImageFileForMetaData) ? inputPhoto.SourceImageFileForMetaData : inputPhoto.FileName;
						outputPhoto.ProcessingMethod = (int)tm.Method;
						outputPhoto.FileName = GetOutputFileName(method, includeSuffix);
						outputPhoto.ImageFormat = OutputImageFormat;
						
						// Only shrinks, and does not keep the aspect ratio. For 4000 × 3000
						// output: ResizeTo 2000 × 2000 gives 2000 × 2000; 5000 × 2000 clamps the
						// width and gives 4000 × 2000; 5000 × 4000 leaves the image unchanged. A
						// zero or negative dimension skips resizing.
						if (Resize) {
							int newWidth = ResizeTo.Width;
							int newHeight = ResizeTo.Height;
							
							if (newWidth > 0 && newHeight > 0) {
								if (newWidth < outputPhoto.Width || newHeight < outputPhoto.Height) {
									if (newWidth > outputPhoto.Width)
										newWidth = outputPhoto.Width;
									if (newHeight > outputPhoto.Height)
										newHeight = outputPhoto.Height;
									int newRowStride = PhotomatixLib.CalcRowStride(newWidth, outputPhoto.SamplesPerPixel);
									// BitsPerSample >> 3 is bytes per sample: 2 for 16-bit data
									// and 1 for 8-bit data.
									int sizeInBytes = newRowStride * newHeight * (outputPhoto.BitsPerSample >> 3);
									var pBufferOut = MemoryManager.AllocOptimal(sizeInBytes, false);
									var exe = InteropPM.pm_downsample(outputPhoto.Width, outputPhoto.Height, outputPhoto.RowStride,
									                                  newWidth, newHeight, newRowStride, outputPhoto.SamplesPerPixel,
									                                  outputPhoto.BitsPerSample, outputPhoto.ImageBuffer, 0,
									                                  pBufferOut, 0);
									
									// The image is replaced only when the native downsample
									// reports a positive result; otherwise it keeps its full size.
									if (exe > 0) {
										outputPhoto.ImageBuffer = pBufferOut;
										outputPhoto.Width = newWidth;
										outputPhoto.Height = newHeight;
									}
								}
							}
						}
						
						// ContrastPreset 1 to 4 picks four curve parameters, and any other value,
						// including 0 when only sharpening is requested, leaves them all zero.
						// SharpnessPreset 1 to 3 sets amount, radius and threshold, and other
						// values leave them at zero.
						if (SharpnessPreset != 0 || ContrastPreset != 0) {
							var lp = new float[4];
							switch (this.ContrastPreset)
							{
								case 1: //Low
									lp[0] = 0.15f;
									lp[1] = 0.0f;
									lp[2] = 0.0f;
									lp[3] = 0.25f;
									break;
								case 2:  //Medium
									lp[0] = 0.25f;
									lp[1] = 0.0f;
									lp[2] = 0.0f;
									lp[3] = 0.5f;
									break;
								case 3:  //High
									lp[0] = 0.5f;
									lp[1] = 0.25f;
									lp[2] = 0.25f;
									lp[3] = 0.75f;
									break;
								case 4:  // Hard
									lp[0] = 0.75f;
									lp[1] = 0.5f;
									lp[2] = 0.5f;
									lp[3] = 1.0f;
									break;
							}
							
							int postLUTAmount = 0;
							int postLUTThreshold = 0;
							float postLUTRadius = 0.0f;
							
							switch (this.SharpnessPreset)
							{
								case 1: //Low
									postLUTAmount = 50;
									postLUTRadius = 1.0f;
									postLUTThreshold = 5;
									break;
								case 2:  //Medium
									postLUTAmount = 100;
									postLUTRadius = 2.0f;
									postLUTThreshold = 5;
									break;
								case 3:  //High
									postLUTAmount = 150;
									postLUTRadius = 3.0f;
									postLUTThreshold = 2;
									break;
							}
							
							// The native code fills a 65536-entry table, one entry per 16-bit
							// level, which is then cast element by element to ushort for the post
							// processor.
							int[] lut = new int[(1 << 16)];
							InteropPM.get_contrast_lut(lp, lut);
							ushort[] post_ushort_lut = new ushort[(1 << 16)];
							for(int i = 0; i < 0x10000; i++)
								post_ushort_lut[i] = (ushort)lut[i];

							using (var post = new PostProcessor())
							{
								post.CurrentSettings.SetDefault();
								
								post.CurrentSettings.SharpenAmount = postLUTAmount;
								post.CurrentSettings.SharpenRadius = postLUTRadius;
								post.CurrentSettings.SharpenThreshold = postLUTThreshold;
								
								post.CurrentSettings.Lut16 = post_ushort_lut;
								
								post.RedoWatermark = RegistrationController.UnregisteredVersion();
								
								post.InputPhoto = outputPhoto;
								post.IsPreview = false;
								// The post processor works in place on outputPhoto, which is still
								// needed for saving and is released by the mapper.
								post.DisposeInput = false;
								post.DisposeOutput = false;
								
								post.ExecuteProcess();
							}
						}
						
						// Bit depth is reduced after resizing and post-processing, so those steps
						// run on the 16-bit data.
						if (OutputImageBitDepth == 8)
							outputPhoto.From16To8();
						
						if (EImageFormatType.Jpeg == outputPhoto.ImageFormat)
							outputPhoto.SaveAsJpeg(JpegQuality);
						else
							outputPhoto.Save();
		
						// Set only on success: the shared input survives for the next method, and
						// the mapper frees the saved output when the using block ends.
						tm.DisposeInput = false;
						tm.DisposeOutput = true;
						result = true;
					}
				} catch (Exception e) {
					NotifyProgress("## Tone Mapping failed: " + e.Message, ELoggingType.Error);
				}
			}
			// Logged for every pass, whether it succeeded or not, before the failure check.
			this.NotifyProgress(string.Format("---Quitting process #{0} exit code success is: {1}. Process really terminated: {2}", this.indexImage, result, "N/A"), ELoggingType.Error);
			
			if (!result)
				throw new ConverterException(-1);
		}
		
		protected PhotoImage PreProcessHdrToLdr()
		{
			// Loads the current input for tone mapping. JPEG, 8-bit TIFF and raw files become
			// their own metadata source. Non-raw inputs get the registry's CA and noise reduction
			// unless the large-file mode is on. Any exception is logged, the partial image is
			// disposed and null is returned, so the caller skips this image and the batch
			// continues.
			PhotoImage inputPhoto = null;
			try {
				inputPhoto = new PhotoImage(InputFileName, false);
				
				string txtLoad = inputPhoto.RealFormat == EImageFormatType.Raw ?
					string.Format(LocalText.TextTxtLoad3, inputPhoto.ShortFileName) : LocalText.TextTxtLoad2;
				
				if (inputPhoto.RealFormat == EImageFormatType.Jpeg ||
				    inputPhoto.RealFormat == EImageFormatType.Tiff8 ||
				    inputPhoto.RealFormat == EImageFormatType.Raw)
					inputPhoto.SourceImageFileForMetaData = inputPhoto.FileName;
				
				NotifyProgress(string.Format("> {0}", txtLoad), ELoggingType.Progress);
				
				inputPhoto.LoadBuffer();
				
				if (!(inputPhoto.IsRaw) && !IsLargeFileToneMapper) {
					if (RegistryAccess.RawCorrectCA) {
						NotifyProgress(string.Format(LocalText.TextReducingCAOnImage, inputPhoto.ShortFileName), ELoggingType.Progress);
						inputPhoto.ReduceCA();
					}
					if (RegistryAccess.RawReduceNoise >= RegistryAccess.ERawNoiseLevel.Low) {
						NotifyProgress(string.Format(LocalText.TextReducingNoiseOnImage, inputPhoto.ShortFileName), ELoggingType.Progress);
						inputPhoto.ReduceNoise(RegistryAccess.RawReduceNoiseStrenth);
					}
				}
			} catch (Exception e) {
				NotifyProgress(string.Format("## Tone Mapping failed: {0}", e), ELoggingType.Error);
				if (null != inputPhoto)
					inputPhoto.Dispose();
				inputPhoto = null;
			}
			return inputPhoto;
		}

		/// <summary>
		/// parse the source due to the fact that it can list all of the conversion type are on source side
		/// </summary>
		private void ProcessHdrToLdr()
		{
			// Passes run in a fixed order: Details Enhancer, Contrast Optimizer, Tone Balancer,
			// then Tone Compressor. When none is selected but CA or noise reduction is enabled,
			// the preprocessed image itself is saved. A null from PreProcessHdrToLdr makes this a
			// no-op for the image.
			var inputPhoto = PreProcessHdrToLdr();
			if (null != inputPhoto) {
				if (DetailsEnhance)
					ProcessHdrToLdr(inputPhoto, EToneMappingMethod.DetailsEnhancer);
				if (ContrastOptimize)
					ProcessHdrToLdr(inputPhoto, EToneMappingMethod.ContrastOptimizer);
				if (ToneBalance)
					ProcessHdrToLdr(inputPhoto, EToneMappingMethod.ToneBalancer);
				if (ToneCompress)
					ProcessHdrToLdr(inputPhoto, EToneMappingMethod.ToneCompressor);
				if ((!DetailsEnhance) && (!ContrastOptimize) && (!ToneCompress) && (!ToneBalance) && 
				    (RegistryAccess.RawCorrectCA || RegistryAccess.RawReduceNoise >= RegistryAccess.ERawNoiseLevel.Low)) {
					var op = inputPhoto;
					op.ProcessingMethod = 0;
					// A 16-bit raw image is reduced to 8 bits only when the requested output is
					// 8-bit TIFF or JPEG.
					if (op.ImageFormat == EImageFormatType.Raw && op.BitsPerSample == 16 && 
					    (OutputImageFormat == EImageFormatType.Tiff8 || OutputImageFormat == EImageFormatType.Jpeg))
						op.From16To8();
					// Raw input takes the requested output format; any other input keeps its own
					// format.
					op.ImageFormat = inputPhoto.ImageFormat == EImageFormatType.Raw ? OutputImageFormat : inputPhoto.ImageFormat;
					var tmpOutput = OutputImageFormat;
					// The swap makes OutputFileExt, and so the built name, match the format
					// actually saved. The caller's format is restored after Save returns.
					OutputImageFormat = op.ImageFormat;
					op.FileName = GetOutputFileName(EToneMappingMethod.NoToneMapping, includeSuffix);
					op.Save();
					OutputImageFormat = tmpOutput;
				}

				inputPhoto.Dispose();
				// The generation is read before the reference is dropped. That generation is
				// collected, finalizers are allowed to run, and then everything is collected again
				// before the next image loads.
				int previousGeneration = GC.GetGeneration(inputPhoto);
				inputPhoto = null;
				GC.Collect(previousGeneration);
				GC.WaitForPendingFinalizers();
				GC.Collect();
			}
		}
		
		protected void StartProcess()
		{
			try {
				// Conversion types not listed fall through and do nothing for the image.
				switch (conversionType) {
					case EConvertType.Hdr2Ldr:
						ProcessHdrToLdr();
						break;
					case EConvertType.Ldr2Hdr:
						ProcessLdrToHdr();
						break;
					case EConvertType.Watermark:
						ProcessWatermark();
						break;
				}
			} catch (Exception ex) {
				// Logs message and stack trace, then rethrows, so one failing image ends the whole
				// loop.
				NotifyProgress(string.Format("## Conversion failed : {0}\n{1}", ex.Message, ex.StackTrace), ELoggingType.Error);
				throw;
			}
		}

		/// <summary>
		/// Main worker for the multi image process loop
		/// </summary>
		public void StartBatchProcess()
		{
			// Clears cancelled, sets the global maximum, then processes images until the end or
			// until StopBatch sets cancelled. The closing message is omitted only when the run
			// finished uncancelled and OmitDoneMessage is true; otherwise it reports the output
			// path or the stop. A SystemException posts the error message and is rethrown.
			string msgResult = string.Empty;
			cancelled = false;
			
			try
			{
				int max = this.InputImages.Length;
				ProgressGlobal = 0;
				this.maxGlobalProgress = max * ProgressWeightingForFile;

				for (indexImage = 0; indexImage < max && !cancelled; indexImage++) {
					int i = indexImage;
					
					// Tone mapping announces itself per method instead. Reading OutputFileName
					// here also runs its overwrite check.
					if (this.ConversionType != EConvertType.Hdr2Ldr)
						NotifyProgress(string.Format(LocalText.TextMsgConvConv,
						                             FileUtils.GetFileOnly(InputFileName),
						                             FileUtils.GetFileOnly(OutputFileName)), ELoggingType.Progress);
	
					StartProcess();
					ProgressGlobal += this.ProgressWeightingForFile;
					
				}
				
				if (!cancelled && OmitDoneMessage) {
					msgResult = string.Empty;
				} else {
					string strOutputPath = MiscUtils.UrlToFormattedUrl(MiscUtils.PathToUrl(outputPath));
					msgResult = (!cancelled) ?
						string.Format(LocalText.TextMsgBatchEnd, strOutputPath) : LocalText.TextMsgBatchStop;
				}
				
			} catch (SystemException) {
				msgResult = LocalText.TextMsgBatchEnderror;
				NotifyProgress(msgResult, ELoggingType.Progress);
				throw;
			}
			
			if (msgResult != string.Empty)
				NotifyProgress(msgResult, ELoggingType.Progress);
		}
		
		public void StartBatch()
		{
			// BeginInvoke on a delegate runs StartBatchProcess on a thread-pool thread and returns
			// at once. BatchDone runs when it completes, including after an exception. All events
			// are therefore raised off the UI thread, and Windows Forms handlers must marshal to
			// their controls.
			Converter.SpawnDelegate dl = new Converter.SpawnDelegate(StartBatchProcess);
			dl.BeginInvoke(BatchDone, null);
		}
		
		protected void BatchDone(IAsyncResult res)
		{
			// EndInvoke is not called here, so an exception rethrown by StartBatchProcess is not
			// observed by this callback. Subscribers only learn whether the batch was cancelled.
			if (BatchFinished != null)
				BatchFinished(cancelled);
		}
		
		private void ProcessWatermark()
		{
			// Works in place on the input's buffer using pm.dat from the application folder.
			// OutputImageFormat is overwritten with the input's format and stays that way for
			// later images. Only JPEG and 8-bit TIFF are written; for any other format the buffer
			// is processed and disposed without saving.
			var pImage = new PhotoImage(InputFileName);
			OutputImageFormat = pImage.ImageFormat;
			pImage.FileName = OutputFileName;
			
			var width = pImage.Width;
			var height = pImage.Height;
			var spp = pImage.SamplesPerPixel;
			
			var dir = RegistryAccess.MainApplicationPath;
			// Joins the data file name to the folder with or without a backslash depending on how
			// the folder path ends.
			if (dir.EndsWith("\\"))
				InteropPM.RemoveWatermark(width, height, pImage.RowStride, spp, pImage.BitsPerSample, string.Format("{0}pm.dat", dir), pImage.ImageBuffer);
			else
				InteropPM.RemoveWatermark(width, height, pImage.RowStride, spp, pImage.BitsPerSample, string.Format("{0}\\pm.dat", dir), pImage.ImageBuffer);
			
			// Computes the name again, so the overwrite check is repeated; it matches the earlier
			// name unless such a file appeared in between.
			pImage.FileName = OutputFileName;
			
			switch (OutputImageFormat) {
			case EImageFormatType.Jpeg:
				pImage.SaveAsJpeg(JpegQuality);
				break;
			case EImageFormatType.Tiff8:
				pImage.SaveAsTiff();
				break;
			}
			pImage.Dispose();
		}
		
		private void ProcessLdrToHdr()
		{
			// Raw and 16-bit TIFF files are loaded explicitly, and raw files report progress only
			// when no tone mapping flag is set. The buffer is switched from BGR to RGB in place
			// before generation. Alignment, CA and noise options are off, and lens correction
			// follows the same single-match rule as tone mapping. Unlike tone mapping, a failure
			// here is logged and does not stop the batch.
			var photo = new PhotoImage(InputFileName, false);
			
			if (photo.ImageFormat == EImageFormatType.Raw ||
			    (photo.ImageFormat == EImageFormatType.Tiff8 && photo.BitsPerSample == 16)) {
				if (photo.ImageFormat == EImageFormatType.Raw && this.ToneCompress == false && this.ContrastOptimize == false && this.DetailsEnhance == false && this.ToneBalance == false)
					photo.NotifierForProgress = this.rawFilesProgressNotifier;
				photo.LoadBuffer();
			}
			
			PBuffer pOriginal = photo.ImageBuffer;
			InteropWrapper.BgrToRgb(photo.Width, photo.Height, photo.RowStride, photo.SamplesPerPixel, photo.BitsPerSample, photo.ImageBuffer);

			using (var hdrgen = new HdrGenerator()) {
				hdrgen.InputPhoto = photo;
				hdrgen.IsLoupe = false;
				hdrgen.LoadThreaded = false;
				hdrgen.LoadImagesRequired = true;
				hdrgen.IsIntegre = false;
				hdrgen.IsPreview = false;
				hdrgen.AlignImages = false;
				hdrgen.UseGlobalBuffer = false;
				hdrgen.ReduceChromaticAberrations = false;
				hdrgen.ReduceNoise = ENoiseReductionType.None;
				if (photo.IsRaw && RegistryAccess.CombinationSettings.GetDoLensCorrection("General"))
				{
					var lMatches = photo.GetMatchingLenses();
					int countMatches = 0;
					InteropWrapper.LensInfo onlyMatch = null;
					if (lMatches.StatusCode == 0)
					{
						foreach (var match in lMatches.Lenses) {
							if (match.IsMatching) {
								countMatches++;
								if (null == onlyMatch)
									onlyMatch = match;
							}
						}
						if (countMatches == 1)
							hdrgen.LensCorrectionIndex = onlyMatch.CorrectionIndex;
					}
				}
				
				try {
					if (hdrgen.ExecuteProcess()) {
						var outputPhoto = hdrgen.OutputPhoto;
						outputPhoto.FileName = OutputFileName;
						outputPhoto.SourceImageFileForMetaData = InputFileName;
						// Only OpenEXR, Radiance RGBE and DNG32 are written; DNG32 uses half
						// floats when OutputImageBitDepth is 16. Any other format throws, which
						// the catch below logs.
						if (OutputImageFormat == EImageFormatType.Openexr)
							outputPhoto.SaveAsExr(false);
						else if (OutputImageFormat == EImageFormatType.Rgbe)
							outputPhoto.SaveAsRgbe();
						else if (OutputImageFormat == EImageFormatType.Dng32) {
							if (OutputImageBitDepth == 16)
								outputPhoto.SaveAsHalfFloatingPointDNG();
							else
								outputPhoto.SaveAsFloatingPointDNG();
						} else
							throw new PhotomatixException("Unknown 32-bit output format {0} requested", OutputImageFormat);
						hdrgen.DisposeInput = false;
						hdrgen.DisposeOutput = true;
					}
				} catch (Exception e) {
					NotifyProgress("## Tone Mapping failed: " + e.Message, ELoggingType.Error);
				} finally {
					// The original buffer reference is released whether generation succeeded,
					// failed or threw.
					pOriginal.Dispose();
				}
			}
		}
		
		private void notifyRawFilesProgress(string text, int progress, int total)
		{
			// Only the text is forwarded; the progress numbers are dropped.
			NotifyProgress(text, ELoggingType.Debug);
		}
		#endregion Class Methods And Functions

		public float[] GetDelta (PhotoImage img)
		{
		    // The outer loop runs once, so allEV holds ExifBuffer entries 0 to 6. The native GetEV
		    // call receives a count of 1 and rewrites the array, and only its first value is
		    // returned, in a one-element array.
		    float[] allEV = new float[7 * 1];
		    for (int i = 0; i < 1; ++i)
		    {
		        for (int j = 0; j < 7; ++j)
		        {
		            allEV[i * 7 + j] = img.ExifBuffer[j];
		        }
		    }
		    float[] deltaEV = new float[1];
		    InteropWrapper.GetEV(1, allEV);
		    for(int j = 0; j < deltaEV.Length; ++j)
		    {
		        deltaEV[j] = (float)allEV[j]; 
		    }
		    return deltaEV;
		}
	}
}
