/*
 * Blends a stack of loaded exposures into one output PhotoImage. Unless only blending is
 * requested, ProcessPhoto first renders through a native routine chosen by BlendingType,
 * optionally limited to the rows a brush stroke covers. For previews it keeps the rendered work
 * map in CoreRenderedMap, so a later call with HasSameParams can copy it back and set entry 19 of
 * the parameters. It then calls pm_blend when any global or selective block asks for it, applies
 * rotation and optional reductions, and copies metadata onto the result. GetBlendingParams builds
 * the float array that every native call shares and that ProcessPhoto edits in place.
 */
using System.Collections.Generic;
using System.Drawing;
using Photomatix.Misc;
using Photomatix.Utils;
using AldeFen.Processing.Settings;
using AldeFen;

namespace AldeFen.Processing
{
	public class Blender : PhotoProcessor
	{
		#region Attributes
		
		/// <summary>
		/// Set only through ReduceNoise, which stores true for BlenderReduction and false for any
		/// other type. When true, ProcessPhoto runs ReduceNoise2 and counts one more progress step.
		/// </summary>
		private bool	reduceNoise;
		/// <summary>
		/// When true, ProcessPhoto runs ReduceCA on the result and the first progress call counts
		/// one extra step.
		/// </summary>
		private bool	reduceCA = false;
		
		/// <summary>
		/// Passed to HSAdjust, and when true limits pm_blend to a single processor.
		/// </summary>
		private bool    useScratchDisk = false;

		/// <summary>
		/// Passed as 1 or 0 to every native rendering call.
		/// </summary>
		private bool	processBGR = true;

		private bool	hasSourceHdrStats = false;
		
		/* -- Fields for brush stroke feature -- */
		private int		hRendered = 0;
		/// <summary>
		/// With hRendered (rows to render), these are start offsets into the local map, work buffer
		/// and result buffer. ProcessPhoto resets them to zero for a full render, and for a brush
		/// stroke sets them to the stroke's top row.
		/// </summary>
		private int		localMapOffset = 0;
		private int		workBufferOffset = 0;
		private int		sourceBufferOffset = 0;
		private int		resultBufferOffset = 0;
		/* -- End Fields for brush stroke feature -- */
		#endregion Attributes

		#region Properties

		public override bool ProcessBGR2RGB
		{
			get { return this.processBGR; }
			set { this.processBGR = value; }
		}

		public EBlendingType BlendingType
		{
			get { return (EBlendingType)this.GetPropertyInt("BlendingType"); }
			set { this["BlendingType"] = (int)value; }
		}
		
		/// <summary>
		/// The cast holds because both constructors store a BlendingSettings in settings.
		/// </summary>
		public BlendingSettings CurrentSettings { get { return (BlendingSettings)settings; } }
		
		public bool NeedsBlending
		{
			get
			{
				// The array is rebuilt on every read, and ProcessPhoto reads this property twice
				// per run.
				float[] blendingParams = GetBlendingParams();

				// Entry 51 of the global block decides first; for example 0.3 there makes the
				// result true without looking at any selection.
				bool needsBlending = blendingParams[51] > 0.0;
				if (!needsBlending && HasSelectiveAdjustment && SelectionParametersList != null)
				{
					// Selective blocks are read at a stride of 60 entries after the global block,
					// so with two selections entries 111 and 171 are checked.
					for (int i = 0; i < SelectionParametersList.Count; i++)
					{
						// A block of this index exists only when GetBlendingParams appended
						// selective settings, which it does with HasSelectiveAdjustment set.
						if (blendingParams[(i + 1) * 60 + 51] > 0.0)
						{
							needsBlending = true;
							break;
						}
					}
				}

				return needsBlending;
			}
		}

		/// <summary>
		/// Set by callers and read only by CheckIfAlreadyMapped to allow reuse of the stored map.
		/// </summary>
		public bool HasSameParams { get; set; }

		/// <summary>
		/// Recomputed by CheckIfAlreadyMapped at the start of every full render.
		/// </summary>
		private bool IsAlreadyMapped { get; set; }


		/// <summary>
		/// Passed with localMapOffset to every native call and to pm_blend; for a brush stroke the
		/// offset advances w*2 per row.
		/// </summary>
		public PBuffer LocalAdjustmentMap { get; set; }		

		/// <summary>
		/// Must be non-null whenever HasSelectiveAdjustment is set, because GetBlendingParams
		/// enumerates it without a check; each item adds one parameter block.
		/// </summary>
		public List<SharedProcessingSettings> SelectionParametersList { get; set; }

		public bool HasSelectiveAdjustment { get; set; }

		/// <summary>
		/// Copied into tempBuffer before a preview brush stroke render, so the buffer starts from
		/// the earlier preview before the stroke rows are rendered.
		/// </summary>
		public PBuffer RenderedPreviewImage { get; set; }

		public override ENoiseReductionType ReduceNoise
		{
			get { return this.reduceNoise ? ENoiseReductionType.BlenderReduction : ENoiseReductionType.None; }
			set { this.reduceNoise = (value == ENoiseReductionType.BlenderReduction); }
		}

		public override bool ReduceChromaticAberrations
		{
			get { return this.reduceCA; }
			set { this.reduceCA = value; }
		}

		public bool UseScratchDisk
		{
			get { return this.useScratchDisk; }
			set { this.useScratchDisk = value; }
		}

		public override string MethodName
		{
			get { return LocalText.GetMethodName(BlendingType); }
		}

		protected override string DefaultFileSuffix
		{
			get { return "_fused"; }
		}

		public override bool Downsize16To8
		{
			get
			{
				// With exactly three images this stays false even when the base allows downsizing.
				return base.Downsize16To8 && NbImages > 3;
			}
		}

		#endregion Property

		#region Constructor

		public Blender(EBlendingType blendingType)
		{
			this.Name = "Blender";
			
			this.settings = new BlendingSettings(blendingType);
			this.loadAsBatch = false;
		}

		/// <summary>
		/// Takes the blending type from RegistryAccess.
		/// </summary>
		public Blender() : this(RegistryAccess.BlendingType)
		{
		}

		#endregion Constructor
		
		#region Implementation

		/// <summary>
		/// Written into entry 14 of the parameters for MultiSpeed and HighSpeed renders.
		/// </summary>
		public long DynamicRange { get; set; }

		/// <summary>
		/// Reuse needs HasSameParams, a stored map and a map length that is positive and equal to
		/// the current stride*h. Types other than MultiSpeed, CompaqMode and HighSpeed pass 0, so
		/// they never reuse.
		/// </summary>
		private void CheckIfAlreadyMapped(long lenCoreRenderedMap)
		{
			bool alreadyMapped = false;
			if (HasSameParams && CoreRenderedMap != null && lenCoreRenderedMap > 0)
			{
				if (CoreRenderedMap.Length == lenCoreRenderedMap)
					alreadyMapped = true;
			}

			IsAlreadyMapped = alreadyMapped;
		}

		protected override void ProcessPhoto()
		{
			// Defaults describe a full render; resetting them keeps the offsets of a previous
			// brush stroke from carrying over.
			this.hRendered = this.h;

			localMapOffset = 0;
			workBufferOffset = 0;
			sourceBufferOffset = 0;
			resultBufferOffset = 0;
			hasSourceHdrStats = false;

			// Previews render at 8 bits per sample and final renders at 16.
			this.bpsOut = 8;
			if (!isPreview)
				this.bpsOut = 16;

			PBuffer tempBuffer = null;
			PhotoImage tmpImage = null;
			int intensiveRadiusUsed = CurrentSettings.IntensiveRadius;
			int intensiveStrengthUsed = 5;
			// Only a non-loupe preview scales these, and only CompaqMode uses them (entries 2 and
			// 3).
			if (this.IsPreview && !this.isLoupe)
			{
				// The radius is scaled to preview size and rounded to the nearest whole value. For
				// example, with radius 10 and ratio 0.25, 2.5 gives 2.
				float f = intensiveRadiusUsed * this.PreviewToSourceRatio;
				intensiveRadiusUsed = (int)f;
				if (f - intensiveRadiusUsed > 0.5)
					intensiveRadiusUsed++;
				
				f = intensiveStrengthUsed * this.PreviewToSourceRatio;
				intensiveStrengthUsed = (int)f;
				if (f - intensiveStrengthUsed > 0.5)
					intensiveStrengthUsed++;

				// After rounding, strength gains one and is kept at 2 or more; for example 5 at
				// ratio 0.25 gives 1.25, which rounds to 1 and then becomes 2.
				intensiveStrengthUsed++;
				if (intensiveStrengthUsed < 2)
					intensiveStrengthUsed = 2;
				
				if (intensiveRadiusUsed <= 0)
					intensiveRadiusUsed = 1;
			}
			
			// HighSpeed reports percentages through ProcessProgress, so it starts at 0 of 100. The
			// others count steps: 2 plus one per enabled reduction, so with both enabled it shows
			// step 1 of 4.
			if (this.BlendingType == EBlendingType.HighSpeed)
					this.ProgressMeter.SetProgress(
						string.Format(LocalText.TextBlendingProcessingStatus, LocalText.GetMethodName(this.BlendingType))
						, 0, 100);
			else
				this.ProgressMeter.SetProgress(
						string.Format(LocalText.TextBlendingProcessingStatus, LocalText.GetMethodName(this.BlendingType))
						, 1, 2 + (this.reduceNoise ? 1 : 0) + (this.reduceCA ? 1 : 0));

			float[] tonemappingParams = this.GetBlendingParams();

			MiscUtils.TraceMemory("bbmem");
			
			try
			{
				// This callback is handed only to HSAdjust.
				PhotomatixCallbacks.ProgressCallback cb = new PhotomatixCallbacks.ProgressCallback(this.ProcessProgress);

				// With needsBlendingOnly, rendering is skipped and pm_blend works from
				// savedBuffer.
				if (!this.needsBlendingOnly)
				{
					long lenCoreRenderedMap = 0;
					// For example, stride 3000 and h 2000 give a map of 6,000,000; all other types
					// keep 0 and skip map reuse and storage.
					if (this.BlendingType == EBlendingType.MultiSpeed || this.BlendingType == EBlendingType.CompaqMode || this.BlendingType == EBlendingType.HighSpeed)
						lenCoreRenderedMap = (long)stride * (long)h;

					this.CheckIfAlreadyMapped(lenCoreRenderedMap);
					
					tonemappingParams[19] = 0f;
					if (IsAlreadyMapped)
						tonemappingParams[19] = 1f;

					PBuffer workBuffer = null;

					// Sizes differ by type. CompaqMode takes the larger of NbImages*w*h and the
					// map length, so 5 images at 1000x800 with stride 3000 give 4,000,000 over
					// 2,400,000. BrushAverage and DetailBooster leave workBuffer null.
					switch (this.BlendingType)
					{
						case EBlendingType.MultiSpeed:
							workBuffer = MemoryManager.AllocMem(lenCoreRenderedMap);
							break;
						case EBlendingType.CompaqMode:
							long lenCompaq = NbImages * (long)w * (long)h;
							if (lenCompaq < lenCoreRenderedMap) lenCompaq = (long)lenCoreRenderedMap;
							workBuffer = MemoryManager.AllocMem(lenCompaq);
							break;
						case EBlendingType.HighSpeedPreview:
							workBuffer = MemoryManager.AllocMem(w * h*2);
							break;
						case EBlendingType.HighSpeed:
							workBuffer = MemoryManager.AllocMem(lenCoreRenderedMap * 2);
							break;
					}
					// Reuse implies a positive map length, so one of the three map-using types has
					// already allocated workBuffer.
					if (IsAlreadyMapped)
					{
						MemoryManager.CopyPBuffer(this.CoreRenderedMap, 0, workBuffer, 0, lenCoreRenderedMap);
					}

					// Final MultiSpeed and HighSpeed renders leave tempBuffer null and take the
					// buffer that HSAdjust returns. Other types get an image buffer with bpsOut>>3
					// bytes per sample (1 for 8 bits, 2 for 16).
					if (this.BlendingType == EBlendingType.MultiSpeed || this.BlendingType == EBlendingType.HighSpeed)
					{
						if (this.IsPreview)
						{
							long lenRendered = InteropWrapper.GetPyramLen2(w, h);
							tempBuffer = MemoryManager.AllocOptimal(lenRendered * spp * 2, false);
						}
					}
					else
					{
						tempBuffer = InteropWrapper.AllocateImageBuffer(false, w, h, stride, spp, (this.bpsOut >> 3));
					}

					// The three excluded types always render the full height.
					if (this.IsBrushStrokeDrawing &&
						this.BlendingType != EBlendingType.HighSpeedPreview &&
						this.BlendingType != EBlendingType.BrushAverage &&
						this.BlendingType != EBlendingType.DetailBooster)
					{
						int rectLeft = this.BrushStrokeRectCoords.X;
						int rectRight = this.BrushStrokeRectCoords.X + this.BrushStrokeRectCoords.Width;
						int rectTop = this.BrushStrokeRectCoords.Y;
						int rectBottom = this.BrushStrokeRectCoords.Y + this.BrushStrokeRectCoords.Height;

						// The stroke rectangle is clamped to the image. For example, Y=900 and
						// Height=200 with h=1000 give top 900 and bottom 999, so 100 rows are
						// rendered.
						int leftMargin = (rectLeft > 0) ? rectLeft : 0;
						int topMargin = (rectTop > 0) ? rectTop : 0;
						int rightMargin = (rectRight < (w - 1)) ? rectRight : (w - 1);
						int bottomMargin = (rectBottom < (h - 1)) ? rectBottom : (h - 1);

						int top = topMargin;
						int bottom = bottomMargin;
						int intensiveProcessingHeight = bottom - top + 1;

						this.hRendered = intensiveProcessingHeight;

						localMapOffset = top * this.w * 2;
						workBufferOffset = top * PhotomatixLib.CalcRowStride(w, spp);

						// Preview bpsOut is 8, so the copy length is stride*h.
						if(this.IsPreview)
							MemoryManager.CopyPBuffer(this.RenderedPreviewImage, 0, tempBuffer, 0, (long)stride * (long)h * (bpsOut >> 3));
						// Entries 56 and 57 carry the clamped horizontal bounds; they are zeroed
						// again before pm_blend.
						tonemappingParams[56] = leftMargin;
						tonemappingParams[57] = rightMargin;

						resultBufferOffset = top * PhotomatixLib.CalcRowStride(w, spp);
					}

					switch (this.BlendingType)
					{
						case EBlendingType.BrushAverage:
							InteropWrapper.Average(
								this.NumberOfProcessorsToUse, tonemappingParams, this.LocalAdjustmentMap, localMapOffset,
								this.NbImages, w, h, hRendered, stride, (this.processBGR ? 1 : 0), spp, this.bpsIn, this.bpsOut,
								this.imagesBuffer, tempBuffer, resultBufferOffset);
							break;
						case EBlendingType.HighSpeedPreview:
							InteropWrapper.HSAuto(this.NbImages, w, h, hRendered, stride, (this.processBGR ? 1 : 0), this.spp,
								this.bpsIn, this.bpsOut, this.imagesBuffer, workBuffer, workBufferOffset, tempBuffer, resultBufferOffset);
							break;
						case EBlendingType.MultiSpeed:
						case EBlendingType.HighSpeed:
							{
								// A preview also forces entry 7 to zero.
								tonemappingParams[14] = this.DynamicRange;
								if (this.IsPreview)
									tonemappingParams[7] = 0;

								// The returned buffer replaces tempBuffer, which is how final
								// renders of these types get their result.
								tempBuffer = InteropWrapper.HSAdjust(
									this.NumberOfProcessorsToUse, cb, tonemappingParams, this.LocalAdjustmentMap, localMapOffset,
									this.NbImages, w, h, hRendered, stride, (this.processBGR ? 1 : 0), spp,
									this.bpsIn, this.bpsOut, this.imagesBuffer, this.IndexFixedExpo, this.ghostMask, 
									this.useScratchDisk, workBuffer, workBufferOffset, this.IsPreview, tempBuffer, resultBufferOffset);
								break;
							}
						case EBlendingType.DetailBooster:
							InteropWrapper.HS2images(
								this.NumberOfProcessorsToUse, this.NbImages, tonemappingParams, this.LocalAdjustmentMap, localMapOffset,
								w, h, hRendered, stride, (this.processBGR ? 1 : 0), this.bpsIn, this.bpsOut, spp,
								this.imagesBuffer, tempBuffer, resultBufferOffset);
							break;
						case EBlendingType.CompaqMode:
							tonemappingParams[2] = intensiveRadiusUsed;
							tonemappingParams[3] = intensiveStrengthUsed;
							InteropWrapper.HSIntensive(
								this.NumberOfProcessorsToUse, tonemappingParams, this.LocalAdjustmentMap, localMapOffset,
								this.NbImages, w, h, hRendered, stride, (this.processBGR ? 1 : 0), spp, this.bpsIn, this.bpsOut,
								this.imagesBuffer, workBuffer, workBufferOffset, tempBuffer, resultBufferOffset);
							break;
					}

					tempBuffer = this.CapOutputBufferSize(tempBuffer);

					// A non-loupe preview keeps a separate reference to the rendered buffer in
					// SavedProcessedBuffer.
					if (!IsLoupe && IsPreview)
						SavedProcessedBuffer = PBuffer.GetNewRef(tempBuffer);

					// Only a preview stores a new map, and only when it did not reuse one; later
					// previews with HasSameParams and the same size copy it back.
					if (!this.IsAlreadyMapped && lenCoreRenderedMap > 0)
					{
						if (this.IsPreview)
						{
							this.CoreRenderedMap = MemoryManager.AllocMem(lenCoreRenderedMap);
							MemoryManager.CopyPBuffer(workBuffer, 0, this.CoreRenderedMap, 0, lenCoreRenderedMap);
						}
					}

					if (workBuffer != null)
					{
						workBuffer.Dispose();
					}
				}

				if (this.NeedsBlending)
				{
					// Scratch disk forces one processor; otherwise the requested count is capped
					// at RegistryAccess.NumberOfProcessors.
					int nbOfProcessorsToUse = this.UseScratchDisk ? 1 : this.NumberOfProcessorsToUse;
					if (nbOfProcessorsToUse > RegistryAccess.NumberOfProcessors)
						nbOfProcessorsToUse = RegistryAccess.NumberOfProcessors;

					// Previews blend 8 bits in and out. Final renders read
					// InputPhoto.BitsPerSample and write bpsOut, which is 16. rowIn is w*spp in
					// both cases.
					int rowImgIn = w * this.spp;
					int formatIn = 8;
					int formatOut = this.bpsOut;
					int rowIn = rowImgIn;
					if (!IsPreview)
					{
						formatIn = InputPhoto.BitsPerSample;
						rowIn = w * this.spp;
					}
					else
					{
						formatIn = 8;
						formatOut = 8;
					}

					InteropPMStructs.dim_param_struct dimParam;

					// A preview blends into a fresh clone: from savedBuffer when only blending, or
					// from the render, whose original reference is then disposed. Final renders
					// blend into tempBuffer in place.
					if (this.IsPreview)
					{
						if (this.needsBlendingOnly)
							tempBuffer = MemoryManager.ClonePBuffer(this.savedBuffer);
						else
						{
							PBuffer tempRef = tempBuffer;
							tempBuffer = MemoryManager.ClonePBuffer(tempBuffer);
							tempRef.Dispose();
						}
					}

					dimParam.wImage = w;
					dimParam.hImage = h;
					dimParam.spp = spp;
					dimParam.bpsIn = formatIn;
					dimParam.bpsOut = formatOut;
					dimParam.rowIn = rowIn;

					dimParam.rowOut = PhotomatixLib.CalcRowStride(w, spp);
					dimParam.colorPlanes = 0;
					dimParam.pluginPS = 0;

					// Set to 1 when there is more than one relative EV value.
					dimParam.isBGR = (RelativeEV.Length > 1 ? 1 : 0);

					// Clears the brush stroke bounds before pm_blend runs.
					tonemappingParams[56] = 0.0F;
					tonemappingParams[57] = 0.0F;

					int result = InteropPM.pm_blend(
						nbOfProcessorsToUse, dimParam, RelativeEV.Length, tonemappingParams, RelativeEV,
						this.LocalAdjustmentMap, this.imagesBuffer, tempBuffer);
				}

				// No blend was needed, so the output is a new reference to savedBuffer.
				if (!this.NeedsBlending && this.needsBlendingOnly)
					tempBuffer = savedBuffer.GetNewRef();

				// Ownership moves to tmpImage and tempBuffer is nulled so that finally does not
				// dispose it; tmpImage is nulled after it becomes OutputPhoto for the same reason.
				if (tempBuffer != null)
				{
					tmpImage = new PhotoImage(w, h, spp, bpsOut);
					tmpImage.ImageBuffer = tempBuffer;

					tempBuffer = null;

					// Flip 5 rotates by 270 and Flip 6 by 90, then width and height are swapped;
					// this happens only when raws were not flipped on load.
					if (!this.FlipRawsOnLoad && this.rawInfo != null && (this.rawInfo.Flip == 5 || this.rawInfo.Flip == 6))
					{
						tmpImage.ImageBuffer = InteropWrapper.GetRotatedLdr(tmpImage, this.rawInfo.Flip == 5 ? 270 : 90);
						tmpImage.Size = new Size(tmpImage.Height, tmpImage.Width);
					}

					if (this.reduceCA)
					{
						// Progress continues the earlier count: CA is step 2 of 3, or 2 of 4 with
						// noise reduction, and noise reduction is step 4 of 4.
						this.ProgressMeter.SetProgress(LocalText.TextTxtReduceCA, 2, 3 + (this.reduceNoise ? 1 : 0));
						tmpImage.ReduceCA();
					}
					if (this.reduceNoise)
					{
						this.ProgressMeter.SetProgress(LocalText.TextTxtReduceNoise, 4, 4);
						tmpImage.ReduceNoise2(RegistryAccess.CombinationSettings.GetNoiseReductionStrength("GenerateHDR"));
					}

					tmpImage.BitsPerSample = this.bpsOut;
					tmpImage.DPI = this.dpi;
					tmpImage.Orientation = this.orientation;
					tmpImage.ExifBuffer = this.exifBuffer;
					tmpImage.GpsBuffer = this.gpsBuffer;
					tmpImage.IccProfile = this.profileBuffer;
					tmpImage.ProfileLen = this.profileLen;
					tmpImage.ToneMappingSettings = CurrentSettings.GetParams();

					tmpImage.XmpData = this.xmpDataBuffer;
					tmpImage.LensInfo = this.lensInfo;

					tmpImage.IptcBuffer = this.iptcBuffer;
					tmpImage.IptcLen = this.ipctLen;
					tmpImage.KeywordAdded = 0;

					// With BeforeExt the suffix goes into the name, and a null result leaves
					// FileName unchanged; otherwise the plain output name is used.
					if (RegistryAccess.PhotoNamingSuffixType == EDefaultNameSuffixType.BeforeExt)
					{
						string fileName = FileUtils.AddSuffixToImage(this.GetSetOutputFileName(), FileSuffix);
						if (fileName != null)
							tmpImage.FileName = tmpImage.FilePath + fileName;
					}
					else
					{
						tmpImage.FileName = tmpImage.FilePath + this.GetSetOutputFileName();
					}
					
					this.OutputPhoto = tmpImage;

					tmpImage = null;
				}
				this.OutputPhoto.CreatedFromPSPlugin = this.CalledFromPSPlugin;
			}
			finally
			{
				// Releases any buffer or image not handed to OutputPhoto, including on exceptions.
				if (tempBuffer != null)
					tempBuffer.Dispose();

				if (tmpImage != null)
					tmpImage.Dispose();
			}
		}
		#endregion Implementation

		/// <summary>
		/// Collect parameters for blending.
		/// </summary>
		private float[] GetBlendingParams()
		{
			// The global block comes first, then one block per selection. Each selective block is
			// built for the current blending type and then has the selection's values applied.
			List<float> blendingParamsList = new List<float>();
			blendingParamsList.AddRange(this.CurrentSettings.GetParams());

			if (this.HasSelectiveAdjustment)
			{
				foreach (SharedProcessingSettings parameters in this.SelectionParametersList)
				{
					BlendingSettings selectiveSettings = new BlendingSettings(this.CurrentSettings.BlendingType);
					selectiveSettings.ApplySettings(parameters);

					// only apply global saturation if the blend opacity is not zero
					if (selectiveSettings.BlendOpacity != 0)
						selectiveSettings.GlobalSaturation = this.CurrentSettings.GlobalSaturation;

					blendingParamsList.AddRange(selectiveSettings.GetParams());
				}
			}

			float[] blendingParams = blendingParamsList.ToArray();

			// Entry 55 of the global block holds the selection count; for example two selections
			// give 2.0 and an array of three blocks.
			if (this.HasSelectiveAdjustment)
				blendingParams[55] = this.SelectionParametersList.Count;

			return blendingParams;
		}

		protected override void PostProcess()
		{
			base.PostProcess();

			// For these four types with ApplyWatermark set, Qwertyuiop is called on the output
			// after the base post-processing.
			if (this.ApplyWatermark &&
				(this.BlendingType == EBlendingType.HighSpeedPreview
					|| this.BlendingType == EBlendingType.MultiSpeed
					|| this.BlendingType == EBlendingType.CompaqMode
					|| this.BlendingType == EBlendingType.HighSpeed))
			{
				this.OutputPhoto.Qwertyuiop();
			}
		}

		public override void Dispose()
		{
			//Dispose of the core map buffer.
			if (this.CoreRenderedMap != null)
			{
				// The stored map lives outside the per-run buffers, so it is released here before
				// the base disposal.
				this.coreRenderedMap.Dispose();
				this.coreRenderedMap = null;
			}

			base.Dispose();
		}


		private void ProcessProgress(float amount, ref int cancel)
		{
			// Converts a fraction to a percentage; for example 0.37 reports 37 of 100. The cancel
			// value is never changed here.
			this.ProgressMeter.SetProgress((int)(amount * 100), 100);
		}

	}//-	Blender

}
