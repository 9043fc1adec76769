/*
 * Turns an HDR input image into an 8-bit preview or 16-bit final image through one of four native
 * tone mapping routines, then optionally blends the result with the source exposures and
 * downsamples it for display. ProcessPhoto resets the per-run offsets (narrowing them to one
 * horizontal band for brush strokes), builds one flat parameter array from the main and selection
 * settings, dispatches on Method and wraps the result in a PhotoImage with the input's metadata.
 * Each routine first calls CheckIfAlreadyMapped, which decides whether the cached intermediate map
 * in CoreRenderedMap and the stored luminance statistics can be reused instead of recomputed.
 * Native calls receive a dimension struct and an optimisation struct; negative return codes become
 * exceptions, the memory error code becoming OutOfMemoryException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

using Photomatix.Misc;
using Photomatix.Utils;
using Photomatix.Misc.Exceptions;
using AldeFen.Processing.Settings;


namespace AldeFen.Processing {
    /// <summary>
    /// Class for Tone Mapping
    /// </summary>
    public class ToneMapper : PhotoProcessor 
	{
        #region Backing fields
        /// <summary>
        /// Static, so one value is shared by every ToneMapper: the dynamic range read back from a
        /// Contrast Optimizer run is fed into the next full or already-mapped run of any instance.
        /// </summary>
        private static float contrastOptimizerDynamicRange;
		private float[] lumParam;
		private float exponentDef;
		private long[] dimensions;
		private int[] histo;
	    private bool percentileWhitePointCalculated = false;
	    private PBuffer basePreviewInputBuffer; 
		private int basePreviewWidth;
		private int basePreviewHeight;
	    private float percentileWhitePoint;
		/// <summary>
		/// Luminance statistics (7 floats) kept from the last non-loupe run so a later run with the
		/// same parameters can skip recomputing them; slot 6 carries the percentile white point.
		/// </summary>
		private float[] oldLumParam;
		private bool firstTime = true;
		private bool processBGR = true;
	    private DateTime stt;
		private TimeSpan elapsedTMS;
	    private TimeSpan elapsedTM1;
		private TimeSpan elapsedTM2;
		private TimeSpan elapsedTM3;
		/// <summary>
		/// Number of rows actually rendered: the full height normally, or only the band covered by
		/// a brush stroke.
		/// </summary>
		private int hRendered = 0;
		private bool threadOptimize;
		private bool hasSourceHdrStats = false;
		/// <summary>
		/// Set by CheckIfAlreadyMapped; true for Details Enhancer previews that have no reusable
		/// cached map, so the mapped image is copied out after the native call for caching.
		/// </summary>
		private bool NeedsEnhancerMappedImage;
		private String[] tempFileNames;
		/// <summary>
		/// Byte offsets into the local adjustment map, work, source and result buffers; all zero
		/// except during brush stroke processing, where they point at the band's top row.
		/// </summary>
		private int localMapOffset;
		private int workBufferOffset;
		private int sourceBufferOffset;
		private int resultBufferOffset;
		#endregion 

        /// <summary>
        /// Used through DefaultFileSuffix when the output file name gets a suffix.
        /// </summary>
        private const string defaultFileSuffix = "_tonemapped";

        #region Public Properties
        /// <summary>
        /// ToneMappingSettings object
        /// </summary>
        public ToneMappingSettings CurrentSettings { get { return (ToneMappingSettings)settings; } }
        /// <summary>
        /// Timing of the last Tone Compressor native call; the other three hold Details Enhancer
        /// timing where set.
        /// </summary>
        public TimeSpan ElapsedTMS { get { return elapsedTMS; } }
		public TimeSpan ElapsedTM1 { get { return elapsedTM1; } }
		public TimeSpan ElapsedTM2 { get { return elapsedTM2; } }
		public TimeSpan ElapsedTM3 { get { return elapsedTM3; } }
		public bool ThreadOptimize { get { return threadOptimize; } set { threadOptimize = value; } }
		/// <summary>
		/// Returns true if tone mappoing going to be applied to same parameters as previous
		/// </summary>
		public bool HasSameParams { get; set; }
		/// <summary>
		/// Returns true if CoreRenderedBuffer already processed.
		/// </summary>
		bool IsAlreadyMapped { get; set; }
		/// <summary>
		/// Target preview size; when both are positive and differ from the processed size, the
		/// preview is downsampled and brush stroke rectangles are scaled back up from this size.
		/// </summary>
		public int DownsampleWidth { get; set; }
		public int DownsampleHeight { get; set; }
		/// <summary>
		/// Localized name of the tone mapping method
		/// </summary>
		public override String MethodName
		{
			// Resolved from the current Method each time, so it follows later changes of Method.
			get { return LocalText.GetMethodName(Method); }
		}
		/// <summary>
		/// File suffix based on the method
		/// </summary>
		protected override String DefaultFileSuffix 
		{ 
			get { return defaultFileSuffix; } 
		}
		/// <summary>
		/// Returns histogram calculated after tone mapping in case of Tone Compressor.
		/// </summary>
		public int[] Histogram {
            get { return histo; }
        }
		/// <summary>
		/// Returns true if the main parameters or a parameters selection have opacity.
		/// </summary>
		public bool NeedsBlending
		{
		    get
		    {
		        // Rebuilds the whole parameter array on every access, since opacity may change
		        // with the settings.
		        float[] tmParams = GetTmParams();
		        // Index 51 of the main block is checked first; the loop then checks the same index
		        // in each selection block, which assumes every block is 60 floats long (first
		        // selection: 60 + 51 = 111).
		        bool needsBlending = tmParams[51] > 0;
			    if (!needsBlending && SelectionParametersList != null)
			    {
				    for (int i = 0; i < SelectionParametersList.Count; i++)
					    if (tmParams[(i + 1) * 60 + 51] > 0)
						{
						    needsBlending = true;
						    break;
						}
			    }
			    return needsBlending;
		    }
		}

		/// <summary>
		/// Represents bits per sample original source. This returns 32 for Open EXR and PFM, 8 for JPEG.
		/// </summary>
		public int BpsSourcePhotos { get; set; }
		/// <summary>
		/// Buffer containing source images for selected parameters
		/// </summary>
		public PBuffer BlendingSourceImages { get; set; }
		/// <summary>
		/// Also decides the isBGR flag given to the native routines, and is inverted for blending
		/// sources.
		/// </summary>
		public override bool ProcessBGR2RGB { get { return processBGR; } set { processBGR = value;} }
		public PBuffer BasePreviewInputBuffer
		{
			get { return basePreviewInputBuffer; }
			set {
				// The mapper owns this buffer: assigning a new one disposes the previous one, and
				// Dispose releases the last one.
				if(basePreviewInputBuffer!=null) basePreviewInputBuffer.Dispose();
				basePreviewInputBuffer = value;
			}
		}
		public int BasePreviewWidth { get { return basePreviewWidth; } set { basePreviewWidth = value; } }
		public int BasePreviewHeight { get { return basePreviewHeight; } set { basePreviewHeight = value; } }
		/// <summary>
		/// Tone Mapping method
		/// </summary>
		public EToneMappingMethod Method {
            get
            {
               // Stored in the settings' generic property bag as an int, so Method and the
               // settings stay in one place.
               return (EToneMappingMethod)GetPropertyInt("Method");
            }
            set { this["Method"] = (int) value; }
        }

	    public float PercentileWhitePoint
	    {
	        get
	        {
	            // On first access runs a full Details Enhancer pass with the current parameters
	            // only for its side effect of setting percentileWhitePoint; later reads return the
	            // stored value.
	            if (!percentileWhitePointCalculated)
	                DetailsEnhancer(GetTmParams()); 
	            return percentileWhitePoint;
	        }
	    }

	    protected String ToneMappingMessage
		{
			get 
			{
				// Status text for the progress meter, built from the localized name of the current
				// method.
				return String.Format(LocalText.TextToneMappingProcessingStatus, LocalText.GetMethodName(Method));
			}
		}
		private EHdrDocumentType DocumentType
		{
			// Read from the input photo, so InputPhoto must be set before any routine that
			// branches on it.
			get { return InputPhoto.DocumentType; }
		}
		/// <summary>
		/// Parameters of the selective adjustments
		/// </summary>
		public List<SharedProcessingSettings> SelectionParametersList { get; set; }
		/// <summary>
		/// Returns true if selective adjustments are applied
		/// </summary>
		public bool HasSelectiveAdjustment { get; set; }
        #endregion // Public Properties

        #region Optimizing Local Adjustment
        /// <summary>
        /// Local adjustment map passed to the tone mapping and blending routines.
        /// </summary>
        public PBuffer LocalAdjustmentMap { get; set; }
        #endregion // Optimizing Local Adjustment

        #region Constructor

        /// <summary>
        /// Settings start as a fresh ToneMappingSettings tagged with the given document type; the
        /// cached map starts as not reusable.
        /// </summary>
        public ToneMapper(EHdrDocumentType docType) {
            IsAlreadyMapped = false;

            Name = "ToneMapper";
			threadOptimize = false;
			settings = new ToneMappingSettings();
            ((ToneMappingSettings)settings).DocumentType = docType;
            
		}

        /// <summary>
        /// Defaults to Radiance RGBE input.
        /// </summary>
        public ToneMapper() : this(EHdrDocumentType.ERadianceRgbeDocument) { }

        /// <summary>
        /// Used when tone mapping an already merged image, so loading, batch loading and alignment
        /// of source photos are switched off.
        /// </summary>
        public ToneMapper(EToneMappingMethod method, EHdrDocumentType docType)
            : this(docType)
		{
			Method = method;
			loadAsBatch = false;
			doLoadImages = false;
			AlignImages = false;
		}

        public ToneMapper(EToneMappingMethod method)
            : this(method, EHdrDocumentType.ERadianceRgbeDocument) { }

		#endregion

		public PBuffer RenderedPreviewImage { get; set; }

		/// <summary>
		/// Builds the native optimisation struct: one processor when a scratch disk is used,
		/// otherwise the configured count capped at the machine's processor count (8 requested on a
		/// 4-core machine gives 4).
		/// </summary>
		private InteropPMStructs.optim_param_struct GetOptimParams()
		{
			InteropPMStructs.optim_param_struct optimParams = new InteropPMStructs.optim_param_struct();
			optimParams.nbProc = UseScratchDisk ? 1 : NumberOfProcessorsToUse;
			if (optimParams.nbProc > RegistryAccess.NumberOfProcessors) 
				optimParams.nbProc = RegistryAccess.NumberOfProcessors;
		    optimParams.readFromDisk = UseScratchDisk ? 1 : 0;
            optimParams.sourceFile = UseScratchDisk ? InputPhoto.FileName : null;
			// 0 for previews and 1 for final renders; ToneBalancer overrides this after the call.
			optimParams.methodType = IsPreview ? 0 : 1;

			// Always six entries; they stay null unless the scratch disk is used, in which case
			// they are registered as temporary files and removed by ProcessPhoto after the routine
			// finishes.
			tempFileNames = new String[6];
			if (UseScratchDisk)
			{
				for (int i = 0; i < tempFileNames.Length; i++)
				{
					tempFileNames[i] = RegistryAccess.GetTemporaryFileName();
				}
				RegistryAccess.AddTemporaryFiles(tempFileNames);
			}
			optimParams.tempFile0 = tempFileNames[0];
			optimParams.tempFile1 = tempFileNames[1];
			optimParams.tempFile2 = tempFileNames[2];
			optimParams.tempFile3 = tempFileNames[3];
			optimParams.tempFile4 = tempFileNames[4];
			optimParams.tempFile5 = tempFileNames[5];
			return optimParams;
		}
		/// <summary>
		/// Concatenates the main parameter block with one block per selection, so selection i's
		/// block starts at (i + 1) times the block length; HasSelectiveAdjustment expects
		/// SelectionParametersList to be set.
		/// </summary>
		private float[] GetTmParams()
		{
			List<float> tmParamsList = new List<float>();
			tmParamsList.AddRange(GetParams());
			if (HasSelectiveAdjustment)
			{
				foreach (var expSettings in SelectionParametersList)
				{
					// Each selection block starts from fresh settings for the current method, so
					// values the selection does not carry fall back to method defaults rather than
					// to the main settings.
					var settings = new ToneMappingSettings(CurrentSettings.Method);
					settings.ApplySettings(expSettings);
                    // A selection with non-zero blend opacity takes its global saturation from the
                    // main settings.
                    if (settings.BlendOpacity != 0)
                        settings.GlobalSaturation = CurrentSettings.GlobalSaturation;
					tmParamsList.AddRange(settings.GetParams());
				}
			}
			var tmParams = tmParamsList.ToArray();
			// Index 55 of the main block tells the native side how many selection blocks follow;
			// with two selections it holds 2.
			if (HasSelectiveAdjustment) tmParams[55] = SelectionParametersList.Count;
			return tmParams;
		}

        /// <summary>
        /// Runs Details Enhancer's optimizer method
        /// </summary>
		/// <param name="tmParams"></param>
        /// <returns></returns>
        public PBuffer ContrastOptimizer(float[] tmParams)
        {
            // Progress is reported on a 100-step scale; the native callback advances it.
            numSteps = 100;
            ProgressMeter.SetProgress(ToneMappingMessage, 1, numSteps);
            tmParams[19] = 0;
            // The cached map for this method is a pyramid of w by h, four bytes per entry, so a
            // cache of another method or size never matches.
            long len_CoreRenderedMap = InteropWrapper.GetPyramLen2(w, h) * 4;
			CheckIfAlreadyMapped(len_CoreRenderedMap);
			PBuffer workBuffer = null;

            try
            {
				// Holds the gamma-mapped pyramid; when the cache is reusable it is seeded from
				// CoreRenderedMap so the native call can skip that stage.
				PBuffer buffer_gamma_mapped = MemoryManager.AllocMem(InteropWrapper.GetPyramLen2(w, h) * 4);
				if (IsAlreadyMapped)
				{
					MemoryManager.CopyPBuffer(CoreRenderedMap, 0, buffer_gamma_mapped, 0, len_CoreRenderedMap);
				}
                InteropPMStructs.dim_param_struct dimensionParams = new InteropPMStructs.dim_param_struct();
                dimensionParams.bpsIn = bpsIn;
                dimensionParams.bpsOut = bpsOut;
                dimensionParams.hImage = hRendered;
                dimensionParams.wImage = w;
				dimensionParams.isBGR = ProcessBGR2RGB ? 1 : 0;
                dimensionParams.rowIn = stride;
                dimensionParams.rowOut = stride;
                dimensionParams.spp = spp;
                dimensionParams.colorPlanes = 0;
                dimensionParams.pluginPS = 0;

                InteropPMStructs.optim_param_struct optimParams = GetOptimParams();

				int err = 0;
				long len_gamma_mapped_result = 0;
				if (IsPreview)
				{
					// Previews only need a 4-byte-per-pixel output.
					workBuffer = MemoryManager.AllocOptimal((long)(w * h * 4), false);
				}
				else
				{
					// Final renders ask the native side how much extra room the pyramid needs; a
					// non-positive return leaves that extra at zero.
					IntPtr[] lenStructPtr = new IntPtr[1];
					err = InteropPM.mem4contrast_optimizer(
						NumberOfProcessorsToUse, dimensionParams, lenStructPtr);
					if (err > 0)
						len_gamma_mapped_result = (long)lenStructPtr[0];

					// The output buffer takes the larger of the image at output depth and the
					// 4-byte image. Example: w = 1000, h = 800, stride = 3000, bpsOut = 16 gives
					// 4,800,000 against 3,200,000, so 4,800,000 plus the pyramid length.
					long outBufLen = (long)stride * (long)h * (bpsOut >> 3);
					long len_img = (long)w * (long)h * 4;
					if (outBufLen < len_img) outBufLen = len_img;
					workBuffer = MemoryManager.AllocOptimal(outBufLen + len_gamma_mapped_result /* add size of pyramid map */, false);
				}
                PhotomatixCallbacks.ProgressCallback progressCallback = null;
                // Brush strokes run without a progress callback.
                if (!IsBrushStrokeDrawing) progressCallback = HandleCallBack;
                // A fresh preview leaves the parameter as built so the native side computes the
                // range; other runs reuse the range kept in the static field.
                if (!IsPreview || IsAlreadyMapped) tmParams[(int)InteropPMStructs.TM.TM_CONTRAST_OPTIMIZER_DYNAMIC_RANGE] = contrastOptimizerDynamicRange;
				
                // With a 32 bit address space, check whether the pyramid and the buffers
                // still fit in the largest free block
                if (MemoryUtils.ProcessHas32BitAddressSpace)
                {
                    // Estimate of the native working set: a pyramid at the rendered size times 2
                    // times 8, plus both managed buffers.
                    long additionalMemLen = InteropPM.pyram_len2(dimensionParams.wImage, dimensionParams.hImage) * 2 * 8;
					additionalMemLen += workBuffer.Length;
					if (buffer_gamma_mapped != null)
						additionalMemLen += buffer_gamma_mapped.Length;
					long maxFree32 = ProcessingServerHandler.Instance.GetLargestFreeVirtualBlock();

					// Example: with a 1,000 MB largest free block the threshold is 950 MB; a
					// larger estimate sets parameter index 10 to -1 before the native call.
					if (maxFree32 * .95f < additionalMemLen) // More than 95% of the largest free block would be used
						tmParams[10] = -1;
                }

				// For a brush stroke the previous preview is copied in first so the rows outside
				// the band keep their rendered pixels.
				if (IsBrushStrokeDrawing)
					MemoryManager.CopyPBuffer(RenderedPreviewImage, 0, workBuffer, 0, (long)(stride * h));

				err = InteropPM.pm_tm_optimizer(dimensionParams, optimParams, progressCallback, tmParams, LocalAdjustmentMap, localMapOffset, IsAlreadyMapped ? 1 : 0, buffer_gamma_mapped, workBufferOffset, InputPhoto.ImageBuffer, sourceBufferOffset, len_gamma_mapped_result, workBuffer, resultBufferOffset);
                // Read back after the call so the next run can reuse the range the native routine
                // computed.
                contrastOptimizerDynamicRange = tmParams[(int)InteropPMStructs.TM.TM_CONTRAST_OPTIMIZER_DYNAMIC_RANGE];
                if (err < 0) 
                {
                    if(err == (int)TMAPPER.TMAPPER_MEMORY_ERROR)
                        throw new OutOfMemoryException();
					throw new Exception(String.Format("Error in Details Enhancer: {0}", err));
                }


                // A freshly computed map replaces the cache, reusing the cache buffer when its
                // length already matches.
                if (!IsAlreadyMapped && len_CoreRenderedMap > 0)
                {
                    if (CoreRenderedMap == null || CoreRenderedMap.Length != len_CoreRenderedMap)
                        CoreRenderedMap = MemoryManager.AllocMem(len_CoreRenderedMap);
                    MemoryManager.CopyPBuffer(buffer_gamma_mapped, 0, CoreRenderedMap, 0, len_CoreRenderedMap);
                }

                buffer_gamma_mapped.Dispose();
            }
            catch (Exception)
            {
                // The work buffer is returned to the caller on success, so it is disposed here
                // only when the run fails.
                if (workBuffer != null) workBuffer.Dispose();
                throw;
            }
            finally
            {
            }
            return workBuffer;
        }

        /// <summary>
        /// Runs Tone Balancer
        /// </summary>
        /// <param name="tmParams"></param>
        /// <returns></returns>
        public PBuffer ToneBalancer(float[] tmParams)
        {
            numSteps = 100;
            ProgressMeter.SetProgress(ToneMappingMessage, 1, numSteps);
            // The balancer's cached map is one row stride per image row, unlike the pyramid used
            // by the other methods.
            long len_CoreRenderedMap = (long)stride * (long)h;
			CheckIfAlreadyMapped(len_CoreRenderedMap);
            PBuffer workBuffer = null;
            try
            {
                InteropPMStructs.dim_param_struct dimensionParams = new InteropPMStructs.dim_param_struct();
                dimensionParams.bpsIn = bpsIn;
                dimensionParams.bpsOut = bpsOut;
                dimensionParams.hImage = h;
                dimensionParams.wImage = w;
				dimensionParams.isBGR = ProcessBGR2RGB ? 1 : 0;
                dimensionParams.rowIn = stride;
                dimensionParams.rowOut = stride;
                dimensionParams.spp = spp;
                dimensionParams.colorPlanes = 0;
                dimensionParams.pluginPS = 0;

                InteropPMStructs.optim_param_struct optimParams = GetOptimParams();
                // Method type 1 is chosen when the expose result parameter is positive and larger
                // than the bias value (5 against 3 gives 1, 2 against 3 gives 0); previews
                // additionally require unchanged parameters.
                if (isPreview)
					optimParams.methodType = (HasSameParams && tmParams[(int)InteropPMStructs.TM.TM_BALANCER_EXPOSE_RESULT] > 0 && 
						tmParams[(int)InteropPMStructs.TM.TM_BALANCER_EXPOSE_RESULT] > tmParams[(int)InteropPMStructs.TM.TM_BALANCER_BIAS_VALUE]) 
							? 1 : 0;
                else
                    optimParams.methodType = (tmParams[(int)InteropPMStructs.TM.TM_BALANCER_EXPOSE_RESULT] > 0 && 
						tmParams[(int)InteropPMStructs.TM.TM_BALANCER_EXPOSE_RESULT] > tmParams[(int)InteropPMStructs.TM.TM_BALANCER_BIAS_VALUE]) 
							? 1 : 0;
                int err = 0;
                workBuffer = MemoryManager.AllocOptimal(((long)stride * (long)h * (bpsOut >> 3)), false);
				// Previews ask for step 1 when the cache is reused and step 2 when it is not;
				// final renders pass 0.
				if (isPreview)
                    tmParams[(int)InteropPMStructs.TM.TM_BALANCER_NEED_DEFINITION_STEP] = IsAlreadyMapped ? 1 : 2;
				else 
					tmParams[(int)InteropPMStructs.TM.TM_BALANCER_NEED_DEFINITION_STEP] = 0;

				if (IsAlreadyMapped)
				{
					// With a reusable cache the source image is not passed at all; the native call
					// works from CoreRenderedMap.
					err = InteropPM.pm_tm_balancer(dimensionParams, optimParams, 0, 
						tmParams, LocalAdjustmentMap, CoreRenderedMap, null, workBuffer);
				}
				else
				{
					// The map buffer is reused when its size still fits. What a successful native
					// call fills in becomes the new cached map.
					PBuffer tmpBuffer = CoreRenderedMap;
					if (CoreRenderedMap == null || CoreRenderedMap.Length != len_CoreRenderedMap)
						tmpBuffer = MemoryManager.AllocOptimal(len_CoreRenderedMap, false);
					err = InteropPM.pm_tm_balancer(dimensionParams, optimParams, 0, 
													tmParams, LocalAdjustmentMap, tmpBuffer, InputPhoto.ImageBuffer, workBuffer);
					CoreRenderedMap = tmpBuffer;
					// A failed call leaves the cache empty so the next run does not reuse a partly
					// filled map.
					if (err < 0) CoreRenderedMap = null;
				}
				if (err < 0)
				{
					if (err == (int)TMAPPER.TMAPPER_MEMORY_ERROR)
						throw new OutOfMemoryException();
					throw new Exception(String.Format("Error in Tone Balancer: {0}", err));
				}
            }
            catch (Exception)
            {
                if (workBuffer != null) workBuffer.Dispose();
                throw;
            }
            finally
            {
            }
            return workBuffer;
        }

        /// <summary>
        /// Runs Tone Compressor
        /// </summary>
         /// <param name="tmParams"></param>
        /// <returns></returns>
        public PBuffer ToneCompressor(float[] tmParams)
        {
			// Same parameters plus stored statistics mean the luminance pass (TM2init) can be
			// skipped.
			if (HasSameParams && oldLumParam != null)
				hasSourceHdrStats = true;

			numSteps = 2;
            ProgressMeter.SetProgress(ToneMappingMessage, 1, numSteps);
            // A new statistics array is allocated each run; it becomes oldLumParam only after a
            // successful non-loupe run.
            lumParam = new float[7];
            if (oldLumParam == null) oldLumParam = new float[7];
            float[] lumParm_local = oldLumParam;

            // 257 histogram bins, exposed through Histogram, with bin 0 preset to 1.
            histo = new int[257];
            histo[0] = 1;
            // Output at bpsOut for every row; for a brush stroke the previous preview is copied in
            // so rows outside the band stay rendered.
            PBuffer workBuffer = MemoryManager.AllocOptimal(((long)stride * (long)h * (bpsOut >> 3)), false);
            if (IsBrushStrokeDrawing)
                MemoryManager.CopyPBuffer(RenderedPreviewImage, 0, workBuffer, 0, (long)stride * (long)h * (bpsOut >> 3));
            try
            {
				if (hasSourceHdrStats)
					for (int i = 0; i < 7; i++) lumParam[i] = lumParm_local[i];

				float rloc, gaussIn, compr, contrst, epsilonIn;
				rloc = (float)tmParams[(int)InteropPMStructs.TM.TM_COMPRESSOR_RANGE_SHIFT] * 0.01f;
				gaussIn = (float)tmParams[(int)InteropPMStructs.TM.TM_GAUSS_BLUR_RADIUS] * 0.01f;
				contrst = CurrentSettings.Contrast;
				compr = CurrentSettings.Compression;
				epsilonIn = (float)(contrst + 10) * .05f;
				float brightness = (float)tmParams[(int)InteropPMStructs.TM.TM_COMPRESSOR_BRIGHTNESS];
				int docTypeNum = (int)DocumentType;

				tmParams[19] = 0;
				// Index 19 signals reuse of earlier results to the native side: 1 here when the
				// cache matches, otherwise 0.
				if (IsAlreadyMapped) tmParams[19] = 1;
				float[] expLUT = new float[256];
				
				InteropPMStructs.dim_param_struct dimensionParams = new InteropPMStructs.dim_param_struct();
                dimensionParams.bpsIn = bpsIn;
                dimensionParams.bpsOut = bpsOut;
                dimensionParams.hImage = hRendered;
                dimensionParams.wImage = w;
				dimensionParams.isBGR = ProcessBGR2RGB ? 1 : 0;
                dimensionParams.rowIn = stride;
                dimensionParams.rowOut = stride;
                dimensionParams.spp = spp;
                dimensionParams.colorPlanes = 0;
                dimensionParams.pluginPS = 0;

                InteropPMStructs.optim_param_struct optimParams = GetOptimParams();
                // The exponent lookup table is filled here and used both by TM2init and
                // ToneMapSimple.
                InteropWrapper.GetExpLut(expLUT);

                // Allocate working buffer
                
                PBuffer buf_HdrContainer = null;
                try
                {
					long bufSize = 1;
                    // Document types other than 0 need a 4-byte-per-pixel RGBE copy of the
                    // rendered rows; type 0 uses the input buffer directly and the 1-byte
                    // allocation only keeps the variable non-null.
                    if (docTypeNum > 0) bufSize = (long)w * (long)hRendered * 4;
					buf_HdrContainer = MemoryManager.AllocOptimal(bufSize, false);

					PBuffer intrnlBuf;
					if (docTypeNum > 0)
					{
						// Used  to convert FLOAT_EXR and FLOAT_PFM to OLD_RGBE
						if (buf_HdrContainer != null)
						{
							float[] camCurve = InteropWrapper.GetCamCurve(false, DocumentType);
							int rc = InteropPM.convert_to_rgbe(bpsIn, w, hRendered, spp,
									dimensionParams.rowIn, 1, camCurve, InputPhoto.ImageBuffer, sourceBufferOffset, buf_HdrContainer);
							if (rc < 0)
								throw new PhotomatixException("convert_to_rgbe failed: {0}", rc);
						}
						// The converted copy starts at the band's first row, so the source offset
						// must be zero from here on; the field keeps this value until ProcessPhoto
						// resets it.
						sourceBufferOffset = 0;
					}
					intrnlBuf = docTypeNum == 0 ? InputPhoto.ImageBuffer : buf_HdrContainer;
					if (!hasSourceHdrStats)
						InteropPM.TM2init(w, hRendered, expLUT, intrnlBuf, lumParam);
					stt = DateTime.Now;
                    InteropPM.ToneMapSimple(dimensionParams, tmParams, LocalAdjustmentMap, localMapOffset,
									lumParam, expLUT, optimParams, intrnlBuf, sourceBufferOffset, workBuffer, resultBufferOffset);
                    elapsedTMS = DateTime.Now - stt;
                    MiscUtils.TraceMsg("**Elapsed for tm_simple({1}) call: {0}", ElapsedTMS.TotalMilliseconds, 
							threadOptimize ? "Optimized" : "Normal");
                    
					// Statistics computed in this run are stored for reuse unless this is a loupe
					// view, so a loupe never replaces the statistics of the full preview.
					if (!hasSourceHdrStats)
					{
						if (!isLoupe)
						{
							oldLumParam = lumParam;
						}
					}
                }
                finally
                {
                    // The RGBE copy is only needed during the native call and is released whether
                    // or not it succeeded.
                    if (buf_HdrContainer != null) buf_HdrContainer.Dispose();
                }
                if (!ImagingOperationCancelled)
		            ProgressMeter.SetProgress(ToneMappingMessage, 1, numSteps);
		        firstTime = false;
                return workBuffer;
            }
            catch (Exception)
            {
                workBuffer.Dispose();
                throw;
            }
        }



        #region /--Original DetailsEnhancer and overloading
		/// <summary>
		/// Runs the Details Enhancer: the native side reports the layout of a combined result
		/// buffer that holds both the output image and, at offset hdrStructPtr[0], the gamma-mapped
		/// image, which is what gets cached in CoreRenderedMap for later runs.
		/// </summary>
		public PBuffer DetailsEnhancer(float[] tmParams)
		{
			numSteps = 100;
            ProgressMeter.SetProgress(ToneMappingMessage, 0, numSteps);
			int docTypeNum = (int)DocumentType;
			int w_loc = w;
            int h_loc = h;
			long expectedImgBuffLen = (long)w_loc * (long)h_loc * 4;
			if (docTypeNum == 1)	expectedImgBuffLen = (long)stride * (long)h_loc * 2;
			if (docTypeNum == 2)	expectedImgBuffLen = (long)stride * (long)h_loc * 2;
			// 32-bit input is stored as 4 bytes per pixel without row padding; other depths use
			// the row stride times bytes per sample.
			long len_input = bpsIn == 32 ? (long)w_loc * (long)h_loc * 4 : (long)stride * (long)h_loc * (bpsIn >> 3);
			long len_gamma_mapped = (long)w_loc * (long)h_loc * 4;
			CheckIfAlreadyMapped(len_gamma_mapped);
			// True only when the cache is reused and the area of interest has an inner edge: left
			// strictly between 0 and w - 1, or right strictly between 0 and w; then the previous
			// preview is reused as the starting output.
			bool needUseOfOldCalc = IsAlreadyMapped && ((tmParams[(int)InteropPMStructs.TM.TM_AOI_LEFT] > 0 &&
				tmParams[(int)InteropPMStructs.TM.TM_AOI_LEFT] < w_loc - 1) || (tmParams[(int)InteropPMStructs.TM.TM_AOI_RIGHT] > 0 &&
				tmParams[(int)InteropPMStructs.TM.TM_AOI_RIGHT] < w_loc)); // This handles problem of unwanted injection at left and right when selection is used
			// Index 19: 2 when the mapped image must be captured for caching, 1 when the cache is
			// reused, otherwise 0.
			tmParams[19] = 0;
	        if (NeedsEnhancerMappedImage)
				tmParams[19] = 2;
			else if (IsAlreadyMapped)
				tmParams[19] = 1;

			// The 360 panorama flag is written into the parameter array from the settings on every
			// run.
			tmParams[(int)InteropPMStructs.TM.TM_ENH_ENABLE_360_PANO] = CurrentSettings.IsPano360 ? 1 : 0;
	        int display_360_pano = (int)tmParams[(int)InteropPMStructs.TM.TM_ENH_ENABLE_360_PANO];

            float[] lumParm = new float[7];
			if (oldLumParam == null) oldLumParam = new float[7];
            float[] lumParm_local = oldLumParam;

            histo = new int[65535];
			try
			{
                float[] camCurve = InteropWrapper.GetCamCurve(false, DocumentType);
                float[] expLUT = AldeFen.Utils.PreCalculated.Instance.GetExpLut();
				// Slot 6 carries the percentile white point into the native call; the other six
				// slots are only copied in when the cache is reused.
				lumParm_local[6] = percentileWhitePoint;
				if (IsAlreadyMapped)
				{
					for (int i = 0; i < 7; i++)
						lumParm[i] = lumParm_local[i];
				}

				int err = 0;
				MiscUtils.TraceMemory("TM0");
				InteropPMStructs.dim_param_struct dimensionParams = new InteropPMStructs.dim_param_struct();
				dimensionParams.wImage = w_loc;
				dimensionParams.hImage = hRendered;
				dimensionParams.spp = spp;
                dimensionParams.rowIn = stride;
                dimensionParams.rowOut = stride;
                dimensionParams.colorPlanes = 0;
                dimensionParams.pluginPS = 0;
                dimensionParams.bpsIn = bpsIn;
                dimensionParams.bpsOut = bpsOut;
				dimensionParams.isBGR = ProcessBGR2RGB ? 1 : 0;

                InteropPMStructs.optim_param_struct optimParams = GetOptimParams();
                stt = DateTime.Now;
				IntPtr[] lenStructPtr = new IntPtr[1];
				IntPtr[] hdrStructPtr = new IntPtr[3];
				// The native side returns in lenStructPtr[0] the length of the combined result
				// buffer and in hdrStructPtr[0] the byte offset of the gamma-mapped image within
				// it.
				err = InteropPM.mem4enhancer(docTypeNum, dimensionParams, tmParams, hdrStructPtr, lenStructPtr);

				long len_hdrInfo = (long)lenStructPtr[0];


				PBuffer buffer_gamma_mapped, workBuffer1result;
				workBuffer1result = MemoryManager.AllocOptimal(len_hdrInfo, false);

                // working buffers and container for hdr input
                long help_size = docTypeNum > 0 ? (long)w_loc * (long)h_loc * (long)spp * (bpsIn / 8) : (long)w_loc * (long)h_loc * 4;

                // The working buffer takes the largest of w times h times 6, the input size and
                // the 4-byte image, and is allocated twice over. Example: w = 1000, h = 800, 3
                // samples of 16 bits gives 4,800,000, so 9,600,000 bytes.
                long len_bufferA = (long)w_loc * (long)h_loc * 3 / 2 * 4; // For TM buffers
                if (len_bufferA < help_size) len_bufferA = help_size;
                if (docTypeNum > 0)
                    if (len_bufferA < (long)w_loc * (long)h_loc * (long)spp * (bpsIn / 8))
                        len_bufferA = (long)w_loc * (long)h_loc * (long)spp * (bpsIn / 8);
                if (len_bufferA < len_gamma_mapped) len_bufferA = len_gamma_mapped;

                buffer_gamma_mapped = MemoryManager.AllocMem(len_bufferA * 2L);
				// The cached map must be moved into the result buffer before the source image is
				// copied over the same working buffer below, or it would be overwritten.
				if (IsAlreadyMapped)
				{
					MemoryManager.CopyPBuffer(CoreRenderedMap, 0, buffer_gamma_mapped, 0, len_gamma_mapped);
				}
                if (IsAlreadyMapped)
                {
                    // Copies only the rendered rows, starting at the band's offset, into the
                    // gamma-mapped region of the result buffer.
                    MemoryManager.CopyPBuffer(buffer_gamma_mapped, workBufferOffset, workBuffer1result, (long)hdrStructPtr[0], (long)w_loc * (long)hRendered * 4L);
                }
                if (needUseOfOldCalc)
                    MemoryManager.CopyPBuffer(RenderedPreviewImage, resultBufferOffset, workBuffer1result, 0, (long)(stride * hRendered));
				// Need to copy original buffer since we are going to manipulate the buffer
				PBuffer source_buffer = buffer_gamma_mapped;
				// The source image goes to the start of the working buffer because the native
				// routine modifies its input; the input photo itself stays unchanged.
				MemoryManager.CopyPBuffer(InputPhoto.ImageBuffer, 0, source_buffer, 0, len_input);
				try
				{
                    PhotomatixCallbacks.ProgressCallback progressCallback1 = null;
                    if (!IsBrushStrokeDrawing) progressCallback1 = HandleCallBack;
                    err = InteropPM.pm_tm_enhancer(docTypeNum, dimensionParams, optimParams, tmParams, LocalAdjustmentMap, localMapOffset,
														lumParm, expLUT, camCurve, progressCallback1, source_buffer, sourceBufferOffset,
													 	workBuffer1result, (long)0);
					elapsedTM1 = DateTime.Now - stt;
					MiscUtils.TraceMsg("**Elapsed for tm1({1}) call: {0}", ElapsedTM1.TotalMilliseconds, threadOptimize ? "Optimized" : "Normal");
	                MiscUtils.TraceMsg("Retcode for Details Enhancer is: {0}", err);
	                if (err < 0)
	                {
	                    if (err == (int)TMAPPER.TMAPPER_MEMORY_ERROR)
	                        throw new OutOfMemoryException();
	                    throw new Exception(String.Format("Error in Details Enhancer: {0}", err));
	                }

					// Captures the gamma-mapped region back out of the result so the cache can be
					// filled below.
					if (NeedsEnhancerMappedImage)
					{
						MemoryManager.CopyPBuffer(workBuffer1result, (long)hdrStructPtr[0], buffer_gamma_mapped, 0, len_gamma_mapped);
					}
	                if (!IsAlreadyMapped && len_gamma_mapped > 0)
	                {
	                    if (CoreRenderedMap == null || CoreRenderedMap.Length != len_gamma_mapped)
						{
	                        CoreRenderedMap = MemoryManager.AllocMem(len_gamma_mapped);
	                    }
	                    MemoryManager.CopyPBuffer(buffer_gamma_mapped, 0, CoreRenderedMap, 0, len_gamma_mapped);
	                }
	                buffer_gamma_mapped.Dispose();

					// Loupe runs do not replace the stored statistics, and the white point is
					// refreshed on every successful run.
					if (!isLoupe)
					{
						oldLumParam = lumParm;
					}
					percentileWhitePoint = lumParm[6];
					percentileWhitePointCalculated = true;
					// For a brush stroke the band is written into RenderedPreviewImage and the
					// caller receives a new reference to that whole preview instead of the
					// band-sized result.
					if (IsBrushStrokeDrawing)
					{
						PBuffer tmpBuf = RenderedPreviewImage;
						MemoryManager.CopyPBuffer(workBuffer1result, 0, tmpBuf, resultBufferOffset, (long)stride * (long)hRendered);
	                    workBuffer1result.Dispose();
	                    workBuffer1result = tmpBuf.GetNewRef();
					}
					return workBuffer1result;
                }
                catch (Exception)
                {
                    workBuffer1result.Dispose();
                    throw;
                }
			}
			catch (Exception)
			{
				throw;
			}
		}
		#endregion

		/// <summary>
		/// The cache counts as reusable only when parameters are unchanged, a cache exists and its
		/// length equals the positive expected length; e.g. a 3,200,000-byte cache against an
		/// expected 3,200,000 matches, while a resized image forces recomputation.
		/// </summary>
		private void CheckIfAlreadyMapped(long lenCoreRenderedMap)
		{
			bool isMapped = false;
			bool needsEnhancerMappedImage = false;
			if (HasSameParams && CoreRenderedMap != null)
				if (lenCoreRenderedMap > 0 && CoreRenderedMap.Length == lenCoreRenderedMap)
					isMapped = true;

			// A Details Enhancer preview without a reusable cache is flagged so the enhancer
			// captures its mapped image for the next run.
			if (!isMapped && Method == EToneMappingMethod.TONEMAPPING_DETAIL_ENHANCE && IsPreview)
				needsEnhancerMappedImage = true;

			NeedsEnhancerMappedImage = needsEnhancerMappedImage;
			IsAlreadyMapped = isMapped;
		}

        /// <summary>
        /// Processes the photo image data
        /// </summary>
        protected override void ProcessPhoto() {
			// Per-run state is reset first so offsets and the height from an earlier brush stroke
			// do not carry over.
			hRendered = h;
			localMapOffset = 0;
			workBufferOffset = 0;
			sourceBufferOffset = 0;
			resultBufferOffset = 0;
			hasSourceHdrStats = false;
			float[] tmParams = GetTmParams();

			if (IsBrushStrokeDrawing) // This is a ProcessingArea/BrushStroke processing. So change input and output buffer offset
			{
				int rectLeft = BrushStrokeRectCoords.X;
				int rectRight = BrushStrokeRectCoords.X + BrushStrokeRectCoords.Width;
				int rectTop = BrushStrokeRectCoords.Y;
				int rectBottom = BrushStrokeRectCoords.Y + BrushStrokeRectCoords.Height;
				// Stroke coordinates given in downsampled preview space are scaled up by w over
				// DownsampleWidth; e.g. w = 4000 and DownsampleWidth = 1000 give 4, so X = 100 and
				// width 50 become left 400 and right 600.
				if(DownsampleWidth > 0 && w != DownsampleWidth){
					//downsizing rect coords to match new size
					float downsampleRatio = (float)w/(float)DownsampleWidth; //also assumes a linear scaling ratio - Downsampling in viewport has to respect aspect ratio.
						rectLeft = (int)(rectLeft * downsampleRatio);
						rectRight = (int)(rectRight * downsampleRatio);
						rectTop = (int)(rectTop * downsampleRatio);
						rectBottom = (int)(rectBottom * downsampleRatio);
				}

				// Edges are clamped to the image, and the band height counts both edge rows: top
				// 10 and bottom 19 give 10 rows.
				int left = rectLeft > 0 ? rectLeft : 0;
				int top = rectTop > 0 ? rectTop : 0;
				int right = rectRight < w - 1 ? rectRight : w - 1;
				int bottom = rectBottom < h - 1 ? rectBottom : h - 1;
				int newH = bottom - top + 1;
				hRendered = newH;

				// Example with top = 10 and w = 1000: the local map offset is 20,000 bytes, and
				// the work buffer offset is 40,000 for the two methods using 4 bytes per pixel.
				localMapOffset = top * w * 2; // always in pixels assuming 16 bit per pixel
				workBufferOffset = top * w * ((Method == EToneMappingMethod.TONEMAPPING_DETAIL_ENHANCE || Method == EToneMappingMethod.TONEMAPPING_CONTRAST_OPTIMIZER) ? 4 : spp);
				if (DocumentType == EHdrDocumentType.ERadianceRgbeDocument)
					sourceBufferOffset = top * w * 4; // always in pixels assuming 4 spp
				else
					sourceBufferOffset = top * PhotomatixLib.CalcRowStride(w, spp) * bpsIn / 8; // always in byted
				// The native routines receive the band's horizontal extent as the area of
				// interest.
				tmParams[(int)InteropPMStructs.TM.TM_AOI_LEFT] = left;
				tmParams[(int)InteropPMStructs.TM.TM_AOI_RIGHT] = right;
				resultBufferOffset = top * PhotomatixLib.CalcRowStride(w, spp); // always in  bytes
			}

			PBuffer toneMappedBuffer = null;
			try
			{
				// When only blending is required, tone mapping is skipped and the saved buffer
				// from an earlier preview is used below.
				if (!needsBlendingOnly)   //* added to skip if no tone mapping (blending only)
				{
					// Previews render at 8 bits per sample, final images at 16.
					bpsOut = 8;
					if (!isPreview) bpsOut = 16;


					MiscUtils.TraceMsg("*****About to tone map using tonemapper named {0} for method {1}. InputFile={2}, size={3}x{4}, bpsIn={5}, bpsOut={6}, IsPreview={7}",
										Name, MethodName, InputPhoto.FileName, w, h, bpsIn, bpsOut, isPreview);

					// A method outside these four leaves the buffer null, which produces no output
					// photo.
					switch (Method)
					{
						case EToneMappingMethod.TONEMAPPING_TONE_COMPRESS:
							toneMappedBuffer = ToneCompressor(tmParams);
							break;
						case EToneMappingMethod.TONEMAPPING_DETAIL_ENHANCE:
							toneMappedBuffer = DetailsEnhancer(tmParams);
							break;
						case EToneMappingMethod.TONEMAPPING_CONTRAST_OPTIMIZER:
							toneMappedBuffer = ContrastOptimizer(tmParams);
							break;
						case EToneMappingMethod.TONEMAPPING_TONE_BALANCER:
							toneMappedBuffer = ToneBalancer(tmParams);
							// Scaling floor and ceiling computed by the native balancer are saved
							// in the settings only on a full run, so previews with unchanged
							// parameters keep the saved values.
							if(!HasSameParams){ //only save opt params on a full process
								CurrentSettings.ScalingFloor = tmParams[(int)(InteropPMStructs.TM.TM_BALANCER_SCALING_FLOOR)];
								CurrentSettings.ScalingCeil = tmParams[(int)(InteropPMStructs.TM.TM_BALANCER_SCALING_CEIL)];
							}
							break;
					}
					if (UseScratchDisk) FileUtils.CleanTempFiles(tempFileNames);
					// Non-loupe previews keep a reference to the unblended result, which is later
					// reused as savedBuffer when only blending changes.
					if (!IsLoupe && IsPreview) SavedProcessedBuffer = PBuffer.GetNewRef(toneMappedBuffer);
				}
				int newWidth = w;
				int newHeight = h;
				if (NeedsBlending && BlendingSourceImages != null)
				{
					// Same processor count rule as GetOptimParams.
					var processors = UseScratchDisk ? 1 : NumberOfProcessorsToUse;
					if (processors > RegistryAccess.NumberOfProcessors)
						processors = RegistryAccess.NumberOfProcessors;
					int widthTimesSpp = newWidth * spp;
					int currBps = 8, newBps = bpsOut;
					int prevRowStride = widthTimesSpp;
					// By default sources have unpadded rows; a single-exposure, non-32-bit source
					// in a Contrast Optimizer preview uses the padded row stride instead.
					if (RelativeEV.Length == 1 && BpsSourcePhotos != 32 && Method == EToneMappingMethod.TONEMAPPING_CONTRAST_OPTIMIZER)
						prevRowStride = PhotomatixLib.CalcRowStride(newWidth, spp);

					if (!IsPreview)
					{
						currBps = BpsSourcePhotos;
						prevRowStride = newWidth * spp;
						// A single-exposure final render takes padded rows and a depth set by the
						// document type: 8 for RGBE and TIFF, 16 for OpenEXR; other types keep
						// BpsSourcePhotos.
						if (RelativeEV.Length == 1)
						{
							prevRowStride = PhotomatixLib.CalcRowStride(newWidth, spp);
							if (DocumentType == EHdrDocumentType.ERadianceRgbeDocument)
								currBps = 8;
							else if (DocumentType == EHdrDocumentType.EOpenExrDocument)
								currBps = 16;
							else if (DocumentType == EHdrDocumentType.ETiffDocument)
								currBps = 8;
						}
					}
					else
					{
						currBps = 8;
						newBps = 8;
					}

					// Previews blend into a private copy so the buffer referenced by the saved
					// preview is not altered.
					if (IsPreview)
					{
						if (needsBlendingOnly)
						{
							toneMappedBuffer = MemoryManager.ClonePBuffer(savedBuffer);
						}
						else
						{
							PBuffer origBuffer = toneMappedBuffer;
							toneMappedBuffer = MemoryManager.ClonePBuffer(toneMappedBuffer);
                            origBuffer.Dispose();
                        }
					}

					InteropPMStructs.dim_param_struct dimensionParams = new InteropPMStructs.dim_param_struct();
					dimensionParams.wImage = newWidth;
					dimensionParams.hImage = newHeight;
					dimensionParams.spp = spp;
					dimensionParams.bpsIn = currBps;
					dimensionParams.bpsOut = newBps;
					dimensionParams.rowIn = prevRowStride;
					dimensionParams.rowOut = PhotomatixLib.CalcRowStride(newWidth, spp);
					dimensionParams.colorPlanes = 0;
					dimensionParams.pluginPS = 0;

					// The sources keep the channel order of the merged image: RGB where the
					// result is turned to BGR (ProcessBGR2RGB), as for photos loaded from files.
					dimensionParams.isBGR = ProcessBGR2RGB ? 0 : 1;
					int err = InteropPM.pm_blend(processors, dimensionParams, RelativeEV.Length, tmParams, RelativeEV, LocalAdjustmentMap, BlendingSourceImages, toneMappedBuffer);
				}
				// Blending-only with no opacity left returns the saved preview unchanged.
				if (!NeedsBlending && needsBlendingOnly)
				{
					toneMappedBuffer = savedBuffer.GetNewRef();
				}

				// Downsampling runs only for previews where both target sizes are set and both
				// differ from the processed size.
				if (IsPreview && DownsampleWidth > 0 && DownsampleHeight > 0 && w != DownsampleWidth && h != DownsampleHeight)
				{
					if (toneMappedBuffer != null) //wasn't getting correctly downsampled here unless tone mapping took place.
					{
						int inRowStride = stride;
						int outRowStride = PhotomatixLib.CalcRowStride(DownsampleWidth, spp);
						PBuffer tmpBuf = MemoryManager.AllocOptimal((long)PhotomatixLib.CalcRowStride(DownsampleWidth, spp) * DownsampleHeight, false);
						int err = InteropPM.pm_downsample(w, h, inRowStride, DownsampleWidth, DownsampleHeight,
														outRowStride, spp, bpsOut, toneMappedBuffer, 0, tmpBuf, 0);
                        toneMappedBuffer.Dispose();
                        toneMappedBuffer = tmpBuf;

					}

					// Output dimensions follow the target size even when there was no buffer to
					// downsample.
					newWidth = DownsampleWidth;
					newHeight = DownsampleHeight;
				}

				if (toneMappedBuffer != null)
				{
					// Output size capping runs before the buffer is attached to the output photo.
					toneMappedBuffer = CapOutputBufferSize(toneMappedBuffer);
					PhotoImage outputImage = new PhotoImage(newWidth, newHeight, spp, bpsOut);
					outputImage.FileName = fileName;
					// The method suffix is added to the file name only under the PrefixFilename
					// naming setting.
					if (RegistryAccess.PhotoNamingSuffixType == EDefaultNameSuffixType.PrefixFilename)
						outputImage.FileName = FileUtils.AddSuffixToImage(fileName, FileSuffix);
					outputImage.ProfileLen = profileLen;
					outputImage.XmpData = xmpDataBuffer;
					outputImage.LensInfo = lensInfo;
					outputImage.IptcLen = ipctLen;
					outputImage.KeywordAdded = 0;
					outputImage.DPI = dpi;
					outputImage.Orientation = orientation;
					outputImage.IccProfile = profileBuffer;
					outputImage.IptcBuffer = iptcBuffer;
					outputImage.ExifBuffer = exifBuffer;
					outputImage.GpsBuffer = gpsBuffer;
					outputImage.ToneMappingSettings = CurrentSettings.GetParams();
					// A new reference is handed to the photo because the finally block below
					// disposes the local reference.
					outputImage.ImageBuffer = PBuffer.GetNewRef(toneMappedBuffer);
					outputImage.CreatedFromPSPlugin = CalledFromPSPlugin;
					OutputPhoto = outputImage;
				}
			}
			finally
			{
                if (toneMappedBuffer != null) toneMappedBuffer.Dispose();
            }
		}

		#region XMP Settings

		/// <summary>
		/// Loads Tone Mapping settings from XMP file
		/// </summary>
		/// <param name="xmpFileName">Full path of XMP file</param>
		public new void LoadXmpParams(String xmpFileName)
		{
			CurrentSettings.LoadXmpParams(xmpFileName);
		}

		/// <summary>
		/// Boxes each int into an object array, the form the XMP settings take.
		/// </summary>
		private void SetParams(int[] tmParams)
        {
			object[] tmpArray = new object[tmParams.Length];
			Array.Copy(tmParams, tmpArray, tmParams.Length);
			((XmpSettings)CurrentSettings).SetParams(tmpArray);
        }

		private float[] GetParams()
		{
			return CurrentSettings.GetParams();
		}

		#endregion

	    /// <summary>
	    /// Runs the base post-processing first, then applies the watermark step to the output photo
	    /// when ApplyWatermark is set.
	    /// </summary>
	    protected override void PostProcess()
	    {
            // Should execute at the end of all other overrides
	        base.PostProcess();
	        if (ApplyWatermark) OutputPhoto.Qwertyuiop();
	    }
		
		/// <summary>
		/// Releases the cached map and the base preview input buffer before the base class
		/// disposal.
		/// </summary>
		public override void Dispose() {

			if (CoreRenderedMap != null)
			{
				coreRenderedMap.Dispose();
				coreRenderedMap = null;
			}
			if (basePreviewInputBuffer != null) basePreviewInputBuffer.Dispose();
			histo = null;

			base.Dispose();
		}

	}
}
