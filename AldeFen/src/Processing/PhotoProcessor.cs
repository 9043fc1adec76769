/*
 * Runs a multi-photo imaging operation for subclasses. It checks that the input photos agree in
 * bit depth, channel count and format, then packs their pixels into one contiguous multi-frame
 * buffer, imagesBuffer. It can then denoise, lens-correct and align those frames before handing
 * off to the subclass's ProcessPhoto and PostProcess. ExecuteProcess drives that sequence on the
 * calling thread, while StartProcess runs it on a new thread through InvokeExecuteProcess and
 * reports the outcome to a callback. The per-frame geometry fields (w, h, bpsIn, spp, stride,
 * size) are shared by every step, so any step that changes the frame shape must rewrite them
 * before a later step indexes frames. Settings are read and written through a string indexer over
 * an XmpSettings object, and static helpers build a combined output name from the input file
 * names.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Serialization;
using System.Threading;
using System.Security;
using System.Collections.Generic;
using System.Linq;

using Photomatix.Utils;
using AldeFen.Processing.Settings;
using System.Diagnostics;

using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using static Photomatix.Misc.PhotomatixCallbacks;
using static Photomatix.Misc.InteropPMStructs;
using PBuffer = Photomatix.Misc.PBuffer;

namespace AldeFen.Processing
{
  /// <summary>
  /// Subclasses implement ProcessPhoto and assign the settings field; most settings-backed
  /// properties, the indexer and Properties dereference settings directly, so it must be set before
  /// they are used.
  /// </summary>
  public abstract class PhotoProcessor : IDisposable, IProcess
  {
    /// <summary>
    /// Signature of LoadImageBuffer, so that LoadImageBufferBase can start one image load
    /// asynchronously with BeginInvoke.
    /// </summary>
    private delegate void LoadImageHandler(int imageIndex);

    private string name = "Unamed process";

    private PhotoImage[] input;
    private PhotoImage[] output;

    /// <summary>
    /// Upper bound on concurrent background loaders; LoadThreaded also reports true only when this
    /// exceeds 1.
    /// </summary>
    private int nbProc = 1;
    /// <summary>
    /// Raised by LoadImageBufferBase when a background load starts and lowered by
    /// OneImageBufferLoaded when it ends; LoadImages waits for it to return to zero.
    /// </summary>
    private int nbRunningLoader = 0;

    /// <summary>
    /// When false, ExecuteProcess skips LoadImages, so imagesBuffer must already hold the frames,
    /// for example through the InputPhotosBuffer setter.
    /// </summary>
    protected bool doLoadImages = true;
    protected bool loadThreaded = false;

    public virtual XmpSettings BaseSettings { get { return settings; } }
    protected XmpSettings settings;

    public bool UsesFakeExposures { get; set; }
    public bool LoadImagesRequired { get { return doLoadImages; } set { doLoadImages = value; } }

    public bool IsMaintainingAspectRatioAfterCrop { get { return isMaintainingAspectRatioAfterCrop; } set { isMaintainingAspectRatioAfterCrop = value; } }
    private bool isMaintainingAspectRatioAfterCrop = false;

    protected PBuffer savedBuffer = null;//don't dispose, will be disposed outside object
    protected bool needsBlendingOnly = false;

    /// <summary>
    /// Becomes true only at the end of a CheckIntegrity call that threw nothing; ExecuteProcess
    /// skips the check while it is true.
    /// </summary>
    protected bool isIntegre = false;

    protected bool allowSingleFileSelectiveProcessing = true;

    private Exception lastException;
    /// <summary>
    /// Largest photo dimension may exceed the smallest by at most this factor; with a minimum width
    /// of 4000, a maximum of 4200 passes and 4201 is rejected.
    /// </summary>
    private const double AllowedSizeVariation = 1.05;
    /// <summary>
    /// Reset to false by each CheckIntegrity; AlignSteps and ExecuteProcess align only while it is
    /// false.
    /// </summary>
    private bool imagesAligned;

    #region Input/Output 
    //input buffer attributes
    public int w;
    /// <summary>
    /// Together with w, these fields describe a single frame of the stacked buffer.
    /// SetImageProperties fills them from the first photo, using the largest width and height among
    /// all inputs. Alignment, lens correction and the AllowDifferentSize crop later rewrite them.
    /// </summary>
    public int h;
    public int bpsIn;
    public int bpsOut;
    public int spp;
    public int flip;
    /// <summary>
    /// Byte length of one frame as reported by GetBoundedImageBufferSize; in the flat layout, frame
    /// i starts at i * size in imagesBuffer.
    /// </summary>
    public long size;
    public int stride;
    public int profileLen;
    public int ipctLen;
    public int dpi;
    public int orientation;
    protected bool isPreview = false;
    protected bool isLoupe = false;
    /// <summary>
    /// Zero means unset; the PreviewToSourceRatio property then reports 1.
    /// </summary>
    protected float previewToSourceRatio = 0.0f;


    //output buffer attributes
    protected int[] exifBuffer;
    protected int[] gpsBuffer;
    protected byte[] profileBuffer;
    protected byte[] iptcBuffer;

    /// <summary>
    /// The setter disposes whatever mask it replaces, so the previous mask object must not be used
    /// after assigning a new one.
    /// </summary>
    public PBuffer GhostMask { get { return ghostMask; } set { if (ghostMask != null) ghostMask.Dispose(); ghostMask = value; } }
    /// <summary>
    /// Parallel to photoAssignedGhostedRects: entry cp is a per-pixel byte mask of h * w bytes, and
    /// the matching entry there is the selective input photo that fills it, or -1 to skip it.
    /// SelectiveProcessing rejects arrays of different lengths.
    /// </summary>
    protected byte[][] coordGhostedRects;
    protected int[] photoAssignedGhostedRects;
    protected PBuffer ghostMask = null;

    /// <summary>
    /// Created lazily with one -1 per image on first read; the array is sized by NbImages at that
    /// moment and is not resized if the inputs change later.
    /// </summary>
    public int[] IndexFixedExpo
    {
      get
      {
        if (indexFixedExpo == null)
        {
          indexFixedExpo = new int[NbImages];
          for (int n = 0; n < NbImages; n++) indexFixedExpo[n] = -1;
        }
        return indexFixedExpo;
      }
      set
      {
        indexFixedExpo = value;
      }
    }
    protected int[] indexFixedExpo = null;

    /// <summary>
    /// Created lazily with one 0.0 per image on first read; like IndexFixedExpo, it keeps its first
    /// length.
    /// </summary>
    public float[] RelativeEV
    {
      get
      {
        if (relativeEvArr == null)
        {
          relativeEvArr = new float[NbImages];
          for (int n = 0; n < NbImages; n++) relativeEvArr[n] = 0.0f;
        }
        return relativeEvArr;
      }
      set { relativeEvArr = value; }
    }



    protected float[] relativeEvArr = null;

    public bool IsBrushStrokeDrawing { get; set; }
    public Rectangle BrushStrokeRectCoords { get; set; }

    protected PhotoImage[] selectiveInput;

    protected byte[] xmpDataBuffer;

    protected byte[] lensInfo;

    protected string fileName;

    protected bool bytesUnAligned = false;

    public bool OnlyReplacement { get { return needsBlendingOnly; } set { needsBlendingOnly = value; } }

    public byte[][] CoordGhostedRects { get { return coordGhostedRects; } set { coordGhostedRects = value; } }

    public int[] PhotoAssignedGhostedRects { get { return photoAssignedGhostedRects; } set { photoAssignedGhostedRects = value; } }

    /// <summary>
    /// When DisposeInput is set, the setter disposes every non-null photo of the current array
    /// before storing the new one.
    /// </summary>
    public PhotoImage[] SelectiveInputPhotos
    {
      get
      {
        return selectiveInput;
      }
      set
      {
        if (DisposeInput && selectiveInput != null)
        {
          foreach (PhotoImage p in selectiveInput) if (p != null) p.Dispose();
        }
        selectiveInput = value;
      }
    }

    protected bool useGlobalBuffer = false;

    public int[] ExifBuffer { get { return exifBuffer; } set { exifBuffer = value; } }

    public byte[] IptcBuffer { get { return iptcBuffer; } }

    //don't dispose, will be disposed outside object
    protected PBuffer imagesBuffer;
    /// <summary>
    /// Holds the low-resolution frames; GetPreviewBigBuffer reads it as 8 bits per sample at
    /// lowResSize.
    /// </summary>
    protected PBuffer lowResImagesBuffer;
    protected Size lowResSize;

    private string storedImageBufferFileName;

    /// <summary>
    /// The setter disposes the buffer it replaces.
    /// </summary>
    public PBuffer SavedProcessedBuffer { get { return savedBuffer; } set { if (savedBuffer != null) savedBuffer.Dispose(); savedBuffer = value; } }

    public int LensCorrectionIndex { get { return lensCorrectionIndex; } set { lensCorrectionIndex = value; } }
    /// <summary>
    /// -1 means no lens correction; ExecuteProcess calls LensCorrectImages for any other value.
    /// </summary>
    protected int lensCorrectionIndex = -1;

    protected EImageFormatType imageFormat;

    public bool ClearImagesBufferOnLoad { get { return clearImagesBufferOnLoad; } set { clearImagesBufferOnLoad = value; } }
    /// <summary>
    /// When true, LoadImages drops any existing stacked buffer and allocates a new one. When false
    /// and a buffer exists, frames are written into it as is, without allocating or re-reading
    /// image properties.
    /// </summary>
    private bool clearImagesBufferOnLoad = true;

    public bool ResizeInputImagesAfterAlign { get { return resizeInputImagesAfterAlign; } set { resizeInputImagesAfterAlign = value; } }
    private bool resizeInputImagesAfterAlign = true;

    /// <summary>
    /// Set by SetImageProperties to the first photo's value only for a multi-photo raw set,
    /// otherwise to 0.
    /// </summary>
    protected float rawColorScalingNoHL = -1;

    public int FlipAngle { get { return 0; } }

    public bool FlipRawsOnLoad { get { return flipRawOnLoad; } set { flipRawOnLoad = value; } }
    private bool flipRawOnLoad = true;

    private DateTime startTime;
    private DateTime endTime;
    protected bool loadAsBatch = true;


    protected int numSteps;
    protected int progress;
    /// <summary>
    /// Written by StopProcessing from the caller's thread and read on the processing thread, hence
    /// volatile; ExecuteProcess clears it at the start of each run.
    /// </summary>
    private volatile bool cancelImagingOperation = false;
    protected bool loadImage = false;

    /// <summary>
    /// Thread created by StartProcess; SetImagesAlignment aborts it on cancellation only when it is
    /// the running thread.
    /// </summary>
    protected Thread processThread = null;
    private ProcessingDoneHandler callBack = null;
    private ProgressNotifier progressMeter = null;
    #endregion

    protected PBuffer coreRenderedMap = null;
    /// <summary>
    /// Serializes the CoreRenderedMap setter so that dispose-then-replace happens as one step.
    /// </summary>
    private object coreRenderedMapLock = new object();

    /// <summary>
    /// Watermarking defaults to on for every processor.
    /// </summary>
    public PhotoProcessor()
    {
      ApplyWatermark = true;
    }

    /// <summary>
    /// Runs after loading, optional denoise, lens correction and alignment, with imagesBuffer and
    /// the frame geometry fields already set for the final frame shape.
    /// </summary>
    protected abstract void ProcessPhoto();

    public virtual string MethodName { get { return string.Empty; } }

    protected bool ImagingOperationCancelled { get { return cancelImagingOperation; } }

    /// <summary>
    /// Created on first read, so callers can report progress without assigning a notifier.
    /// </summary>
    public ProgressNotifier ProgressMeter
    {
      get
      {
        if (progressMeter == null)
        {
          progressMeter = new ProgressNotifier();
        }
        return progressMeter;
      }
      set
      {
        progressMeter = value;
      }
    }

    #region Public Properties

    /// <summary>
    /// The getter returns the stored array itself. The setter disposes each old non-null photo when
    /// DisposeInput is set, even one that also appears in the new array.
    /// </summary>
    public PhotoImage[] InputPhotos { get { return input; } set { if (DisposeInput && input != null) { foreach (PhotoImage p in input) if (p != null) p.Dispose(); } input = value; } }
    /// <summary>
    /// The setter replaces only slot 0, creating a one-element array when none exists; other inputs
    /// are kept.
    /// </summary>
    public PhotoImage InputPhoto { get { return input != null && input.Length > 0 ? input[0] : null; } set { if (input == null) { input = new PhotoImage[1]; } input[0] = value; } }
    public bool Cancelled { get { return cancelled; } set { cancelled = value; } }
    private bool cancelled = false;

    /// <summary>
    /// On first read with no buffer, this validates the inputs and loads them, so reading it can
    /// throw the same exceptions as CheckIntegrity and LoadImages. The setter disposes the buffer
    /// it replaces.
    /// </summary>
    public PBuffer InputPhotosBuffer
    {
      get
      {
        if (imagesBuffer == null)
        {
          CheckIntegrity();
          LoadImages();
        }
        return imagesBuffer;
      }
      set
      {
        if (imagesBuffer != null) imagesBuffer.Dispose();
        imagesBuffer = value;
      }
    }

    public PBuffer LowResInputPhotosBuffer { get { return lowResImagesBuffer; } set { if (lowResImagesBuffer != null) lowResImagesBuffer.Dispose(); lowResImagesBuffer = value; } }
    public Size LowResInputPhotosImageSize { get { return lowResSize; } }

    public string StoredImageBufferFileName { get { return storedImageBufferFileName; } set { storedImageBufferFileName = value; } }

    /// <summary>
    /// The setter disposes the previous photos only when disposeOutput is set, which defaults to
    /// false.
    /// </summary>
    public virtual PhotoImage[] OutputPhotos
    {
      get
      {
        return output;
      }
      set
      {
        if (output != null && disposeOutput)
        {
          foreach (PhotoImage p in output) if (p != null) p.Dispose();
        }
        output = value;
      }
    }
    /// <summary>
    /// The setter replaces the whole output array with a one-element array through OutputPhotos, so
    /// any other outputs are dropped.
    /// </summary>
    public virtual PhotoImage OutputPhoto { get { return OutputPhotos != null && OutputPhotos.Length > 0 ? OutputPhotos[0] : null; } set { OutputPhotos = new PhotoImage[1]; OutputPhotos[0] = value; } }

    public string Name { get { return name; } set { name = value; } }

    public bool UseGlobalBuffer { get { return useGlobalBuffer; } set { useGlobalBuffer = value; } }
    /// <summary>
    /// True only when a stacked buffer exists and photos are set to point into it rather than keep
    /// their own buffers.
    /// </summary>
    public bool HasGlobalBuffer { get { return imagesBuffer != null && useGlobalBuffer; } }


    public bool UseScratchDisk { get { return scratchDisk; } set { scratchDisk = value; } }
    private bool scratchDisk = false;

    /// <summary>
    /// Both the flag and a loader limit above 1 are needed before LoadImageBufferBase loads in the
    /// background.
    /// </summary>
    public bool LoadThreaded { get { return loadThreaded && nbProc > 1; } set { loadThreaded = value; } }

    private int numOfProcessorsToUse = 0;
    /// <summary>
    /// Zero or a negative value falls back to the registry setting.
    /// </summary>
    public int NumberOfProcessorsToUse { get { return numOfProcessorsToUse > 0 ? numOfProcessorsToUse : RegistryAccess.NumberOfProcessorsToUse; } set { numOfProcessorsToUse = value; } }


    #endregion

    /// <summary>
    /// Reads InputPhotos.Length, so InputPhotos must be set before any property built on it, such
    /// as the step counts, is read.
    /// </summary>
    public int NbImages { get { return InputPhotos.Length; } }

    /// <summary>
    /// Total progress steps for load, denoise and alignment; see ImageLoadSteps and the lines after
    /// it for the terms.
    /// </summary>
    protected virtual int NumSteps
    {
      get
      {
        return ImageLoadSteps + DenoiseSteps + AlignSteps;
      }
    }

    public bool IsIntegre
    {
      get
      {
        return isIntegre;
      }
      set
      {
        isIntegre = value;
      }
    }

    public bool IsPreview
    {
      get { return isPreview; }
      set { isPreview = value; }
    }
    public bool IsLoupe
    {
      get { return isLoupe; }
      set { isLoupe = value; }
    }
    public Size NonLoupeImageSize { get; set; }
    public float PreviewToSourceRatio { get { return previewToSourceRatio > 0.0f ? previewToSourceRatio : 1.0f; } set { previewToSourceRatio = value; } }

    /// <summary>
    /// Goes through GetPropertyInt, so a missing or non-int setting maps to enum value 0.
    /// </summary>
    public EColorProfile OutputColorSpace { get { return (EColorProfile)GetPropertyInt("OutputColorSpace"); } set { this["OutputColorSpace"] = (int)value; } }
    /// <summary>
    /// Each entry is dereferenced, so the array must not contain null photos.
    /// </summary>
    public bool HasRaws
    {
      get
      {
        bool hasRaw = false;
        if (InputPhotos != null && InputPhotos.Length > 0)
        {
          foreach(PhotoImage p in InputPhotos)
          {
            if (p.IsRaw) hasRaw = true;
          }
        }
        return hasRaw;
      }
    }

    #region Public  Properties overriden by derivates

    /// <summary>
    /// Reads and writes go straight to the settings object; the typed GetProperty helpers wrap the
    /// getter with type checks.
    /// </summary>
    public object this[string key]
    {
      get
      {
        return settings[key];
      }
      set
      {
        settings[key] = value;
      }
    }

    public bool AllowDifferentSize
    {
      get
      {
        return settings.AllowDifferentSize;
      }
      set
      {
        settings.AllowDifferentSize = value;
      }
    }

    /// <summary>
    /// Reports true only for more than one image, since a single image has nothing to align to.
    /// </summary>
    public bool AlignImages
    {
      get
      {
        return settings != null && settings.AlignImages && NbImages > 1;
      }
      set
      {
        settings.AlignImages = value;
      }
    }


    public EAlignmentType AlignmentType
    {
      get
      {
        return settings.AlignmentType;
      }
      set
      {
        settings.AlignmentType = value;
      }
    }

    public float AligmentMaxShiftProportion
    {
      get { return settings.AlignmentMaxShiftProportion; }
      set { settings.AlignmentMaxShiftProportion = value; }
    }

    public bool AlignmentCrop
    {
      get { return settings.AlignmentCrop; }
      set { settings.AlignmentCrop = value; }
    }

    /// <summary>
    /// Decides whether 16-bit inputs are loaded as 8-bit. On 32-bit platforms it is enough that
    /// total pixels exceed 120000000; on 64-bit, the three-channel 16-bit byte total must also
    /// exceed 2147483648 with alignment on. Example: 6000x4000 with 6 images gives 144000000
    /// pixels, so it returns true on 32-bit. On 64-bit it returns false, since 864000000 bytes is
    /// below the limit; with 16 images it gives 2304000000 bytes and returns true when aligning.
    /// </summary>
    public virtual bool Downsize16To8
    {
      get
      {
        return bpsIn == 16 && (long)w * (long)h * NbImages > 120000000L
          && (!RegistryAccess.IsPlatform64Bits || ((long)w * (long)h * NbImages * 3L * 2L > 2147483648L && AlignImages));
      }
    }

    /// <summary>
    /// Base processors do no noise reduction; the setter ignores its value, and subclasses override
    /// both accessors.
    /// </summary>
    public virtual ENoiseReductionType ReduceNoise
    {
      get { return ENoiseReductionType.None; }
      set { }
    }

    public virtual int NoiseReductionStrength
    {
      get { return 100; }
      set { }
    }

    public virtual bool ReduceChromaticAberrations
    {
      get { return false; }
      set { }
    }

    public virtual bool ProcessBGR2RGB
    {
      get { return false; }
      set { }
    }

    public bool ApplyWatermark { get; set; }
    public bool CalledFromPSPlugin { get; set; }
    public WhiteBalanceInfos WhiteBalancesToUse { get; set; }
    #endregion

    protected int ImageLoadSteps { get { return NbImages * 20; } }
    /// <summary>
    /// Example: 5 images in Static mode denoise 2 images, giving 200 steps; the masked hand-held
    /// mode contributes no steps here because its denoise runs on the output after ProcessPhoto.
    /// </summary>
    protected int DenoiseSteps { get { return ReduceNoise == ENoiseReductionType.HandHeldShotWithOneExposureMasked ? 0 : GetNumberOfImagesToDenoise() * 100; } }
    /// <summary>
    /// Example: 4 images needing alignment give 100 * 4 / 2 = 200 steps.
    /// </summary>
    protected int AlignSteps { get { return AlignImages && !imagesAligned ? 100 * NbImages / 2 : 0; } }

    /// <summary>
    /// The suffix comes from registry naming settings, and is empty when no suffix is to be
    /// appended.
    /// </summary>
    public virtual string FileSuffix
    {
      get
      {
        if (RegistryAccess.PhotoNamingAppendSuffix)
        {
          if (RegistryAccess.PhotoNamingSuffixType == EDefaultNameSuffixType.Default)
            return DefaultFileSuffix;
          else
            return RegistryAccess.PhotoNamingCustomSuffix;
        }
        else
        {
          return string.Empty;
        }
      }
    }
    protected virtual string DefaultFileSuffix
    {
      get
      {
        return string.Empty;
      }
    }

    /// <summary>
    /// endTime is set only when ExecuteProcess reaches the end of its try block, so after a failure
    /// this reports the duration from an earlier run or a meaningless span.
    /// </summary>
    public TimeSpan ProcessDuration { get { return endTime - startTime; } }


    /// <summary>
    /// The getter copies every settings entry into a new Hashtable, so edits to the result do not
    /// reach the settings. The setter writes each entry through the indexer, which requires string
    /// keys; a null table is ignored.
    /// </summary>
    public Hashtable Properties
    {
      get
      {
        Hashtable hashtable = new Hashtable();
        foreach (DictionaryEntry de in settings)
        {
          hashtable.Add(de.Key, de.Value);
        }
        return hashtable;
      }
      set
      {
        if (value != null)
        {
          foreach (DictionaryEntry kvp in value)
          {
            this[(string)kvp.Key] = kvp.Value;
          }
        }
      }
    }

    #region Flags
    /// <summary>
    /// By default, input photos are owned and disposed here, output photos are left to the caller,
    /// and the temporary disk copy of the stacked buffer is deleted.
    /// </summary>
    public bool DisposeInput { get { return disposeInput; } set { disposeInput = value; } }
    private bool disposeInput = true;
    public bool DisposeOutput { get { return disposeOutput; } set { disposeOutput = value; } }
    private bool disposeOutput = false;
    public bool DisposeBufferOnDisk { get { return disposeBufferOnDisk; } set { disposeBufferOnDisk = value; } }
    private bool disposeBufferOnDisk = true;

    #endregion

    public Exception LastException
    {
      get
      {
        return lastException;
      }
      set
      {
        lastException = value;
      }
    }

    public byte[] ProfileBuffer { get { return profileBuffer; } set { profileBuffer = value; } }

    /// <summary>
    /// Estimates memory in millions of bytes as w * h * (19 + (bytes per pixel + 2) * NbImages).
    /// Example: 4000x3000, 3 channels at 8 bits, 3 images: 12000000 * (19 + 5 * 3) = 408000000,
    /// which returns 408.
    /// </summary>
    public virtual int MemoryNeeded
    {
      get
      {
        long pixSize = spp * (bpsIn >> 3);
        MiscUtils.TraceMsg("pixSize={0}, w={1}, h={2}, nbi={3}", pixSize, w, h, NbImages);
        long memNeeded = (long)w * (long)h * (19 + (pixSize + 2) * NbImages);
        MiscUtils.TraceMsg("memNeeded={0}", memNeeded);
        memNeeded /= 1000000;
        MiscUtils.TraceMsg("realMemNeeded={0}", memNeeded);
        return (int)memNeeded;
      }
    }

    /// <summary>
    /// Each entry is written through the indexer first, and then the whole dictionary is passed to
    /// the settings object's own ApplySettings.
    /// </summary>
    public void ApplySettings(XmpSettings dict)
    {
      foreach (DictionaryEntry entry in dict)
      {
        this[(string)entry.Key] = entry.Value;
      }
      settings.ApplySettings(dict);
    }

    /// <summary>
    /// Minimum and maximum are taken per dimension independently, so they need not match any single
    /// photo. Example: 4000x3000 and 3000x4000 give a minimum of 3000x3000 and a maximum of
    /// 4000x4000; with no photos, the minimum stays at int.MaxValue.
    /// </summary>
    private Size[] GetInputPhotoBounds()
    {
      Size maxSize = Size.Empty;
      Size minSize = new Size(int.MaxValue, int.MaxValue);
      foreach (PhotoImage p in InputPhotos)
      {
        if (p.Width > maxSize.Width) maxSize.Width = p.Width;
        if (p.Height > maxSize.Height) maxSize.Height = p.Height;
        if (p.Width < minSize.Width) minSize.Width = p.Width;
        if (p.Height < minSize.Height) minSize.Height = p.Height;
      }
      return new Size[] { minSize, maxSize };
    }

    public Size GetInputPhotoFirstSize()
    {
      return new Size(InputPhotos[0].Width, InputPhotos[0].Height);
    }

    private Size GetInputPhotoMaxSize()
    {
      return GetInputPhotoBounds()[1];
    }

    private Size GetInputPhotoMinSize()
    {
      return GetInputPhotoBounds()[0];
    }

    /// <summary>
    /// Width and height come from the largest input, while depth, channels, flip, stride, DPI and
    /// metadata come from the first photo. Setting that photo's BoundedSize to the maximum makes
    /// size cover the largest frame, so every frame fits in its slot.
    /// </summary>
    protected virtual void SetImageProperties(bool useMaxSize)
    {
      Size maxSize = GetInputPhotoMaxSize();
      this.w = maxSize.Width;
      this.h = maxSize.Height;
      this.bpsIn = InputPhoto.BitsPerSample;
      this.spp = InputPhoto.SamplesPerPixel;
      this.flip = InputPhoto.Flip;

      InputPhoto.BoundedSize = maxSize;
      this.size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);

      this.stride = InputPhoto.RowStride;
      // Rows carry padding when the stride exceeds the packed row width. Example: w = 1001 and spp
      // = 3 give 3003 bytes, so a stride of 3004 marks the rows unaligned, and LoadImages then
      // copies row by row instead of as one block.
      bytesUnAligned = stride > (w * spp);
      this.dpi = InputPhoto.DPI;
      this.orientation = InputPhoto.Orientation;
      this.imageFormat = InputPhoto.ImageFormat;

      this.rawColorScalingNoHL = (NbImages > 1 && InputPhoto.IsRaw) ? InputPhoto.RawColorScalingNoHL : 0;

      //BDR preview: for BDR we need exifs, which can be assured using median photo

      if (exifBuffer == null)
      {
        PhotoImage inp = InputPhotos[this.MedianPhotoIndex];
        if (inp != null && inp.ExifBuffer != null)
        {
          int[] expPrevExifBuffer = new int[60];
          Array.Copy(inp.ExifBuffer, expPrevExifBuffer, 60);
          exifBuffer = expPrevExifBuffer;
        }
      }
      this.gpsBuffer = InputPhoto.GpsBuffer;
      // The profile is taken from the first photo only when none is set yet or its recorded length
      // is zero, so a profile assigned earlier through ProfileBuffer survives.
      if (profileBuffer == null || profileLen == 0)
      {
        profileBuffer = InputPhoto.IccProfile;
        this.profileLen = InputPhoto.ProfileLen;

      }
      this.iptcBuffer = InputPhoto.IptcBuffer;
      this.ipctLen = InputPhoto.IptcLen;

      this.xmpDataBuffer = InputPhoto.XmpData;
      this.lensInfo = InputPhoto.LensInfo;
    }
    protected virtual void SetImageProperties()
    {
      SetImageProperties(true);
    }

    private float[] savedDeltaT = null;

    //Checking integrity of the input buffer. Eg: all input images have the same widht, height, stride etc...
    public virtual void CheckIntegrity()
    {
      List<string> errors = new List<string>();
      bool requiresReFlip = false;
      if (InputPhotos != null && InputPhotos.Length > 0)
      {
        bool differentSize = false;
        imagesAligned = false;

        SetImageProperties();
        fileName = InputPhoto.FileName;
        
        foreach (PhotoImage p in InputPhotos)
        {
          if (p.Info != null && p.Info.IsTiff16FloatingPointFormat) throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.Tiff16FPUnsupported, fileName);
          if (bpsIn != p.BitsPerSample) throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ClashedDepth, fileName, bpsIn, p.FileName, p.BitsPerSample);
          if (spp != p.SamplesPerPixel) throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ClashedColorSpace, fileName, p.FileName);
          if (imageFormat != p.ImageFormat) throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.ClashedFormat, fileName, p.FileName);
          if (flip != p.Flip) requiresReFlip = true;
        }

        // Floating-point 32-bit inputs are accepted only as a single image.
        if (bpsIn == 32 && InputPhotos.Length > 1)
          throw new CantOpenImageException(CantOpenImageException.ELoadingImageError.HdrBatchOfFPSupported);

        Size[] bounds = this.GetInputPhotoBounds();
        differentSize = bounds[0] != bounds[1];
        // Example with the 1.05 factor: 4000x3000 and 4150x3100 pass, while 4000x3000 and
        // 4300x3000 add the dimension error.
        if (differentSize && (bounds[1].Width > bounds[0].Width * AllowedSizeVariation || bounds[1].Height > bounds[0].Height * AllowedSizeVariation))
          errors.Add(LocalText.TextMsgErrDim);
        
        bytesUnAligned = stride > (w * spp);

      }
      else
        errors.Add(LocalText.TextMsgErrProcessNoImages);

      if (errors.Count > 0)
        throw new PhotomatixException(string.Join("\n", errors.ToArray()));

      // When the photos disagree on flip, every photo and the shared flip field are set to 1 so
      // that all frames load in the same orientation.
      if (requiresReFlip)
      {
        flip = 1;
        foreach (PhotoImage p in InputPhotos)
          p.Flip = 1;
      }

      isIntegre = true;
    }
    /// <summary>
    /// A non-null array set here is returned by GetDelta instead of values computed from EXIF data.
    /// </summary>
    public void SetDelta(float[] deltaT)
    {
      savedDeltaT = deltaT;
    }

    /// <summary>
    /// Packs the first 7 EXIF ints of every photo into one array, which GetEV rewrites in place;
    /// the first NbImages entries are then taken as the per-photo values. Each photo therefore
    /// needs an EXIF array of at least 7 entries unless SetDelta supplied the values.
    /// </summary>
    public float[] GetDelta()
    {
      if (savedDeltaT != null)
        return savedDeltaT;
      else
      {
        float[] exposureBuffer = new float[NbImages * 7];
        float[] deltaT;

        for (int i = 0; i < NbImages; i++)
        {
          for (int j = 0; j < 7; j++)
          {
            exposureBuffer[i * 7 + j] = InputPhotos[i].ExifBuffer[j];
          }
        }
        deltaT = new float[NbImages];
        InteropWrapper.GetEV(NbImages, exposureBuffer);
        for (int i = 0; i < deltaT.Length; i++)
        {
          deltaT[i] = exposureBuffer[i];
        }
        return deltaT;
      }
    }

    /// <summary>
    /// Picks the photo whose delta value sits at position NbImages / 2 after sorting. A Hashtable
    /// maps each value back to its photo, so equal values map to the last photo that had them.
    /// Example: deltas {4, 1, 2} sort to {1, 2, 4}, so position 1 holds 2 and the result is photo
    /// 2; with 4 photos, position 2 is the upper of the two middle values. A missing first EXIF or
    /// any exception yields 0.
    /// </summary>
    private int MedianPhotoIndex
    {
      get
      {
        int res;
        try
        {
          if (NbImages > 0 && InputPhotos[0].ExifBuffer == null)
            return 0;
          float[] tab = GetDelta(); ;
          float mean = 0.0f;
          Hashtable deltats = new Hashtable(tab.Length);

          for (int i = 0; i < tab.Length; i++)
          {
            deltats[tab[i]] = i;
            mean += tab[i];
          }
          float median = mean / tab.Length;
          Array.Sort(tab);
          res = (int)deltats[tab[NbImages / 2]];
        }
        catch (Exception) { res = 0; }
        return res;
      }
    }

    public PhotoImage MedianPhoto { get { return InputPhotos[MedianPhotoIndex]; } }


    /// <summary>
    /// After loading, a photo that records a rotation is turned back with UnFlip, so frames are
    /// stored in their unrotated orientation.
    /// </summary>
    protected virtual void LoadImageBuffer(int imageIndex)
    {
      InputPhotos[imageIndex].LoadBuffer(loadAsBatch);
      if (InputPhotos[imageIndex].RotateByAngleAfterLoading != 0)
      {
        InputPhotos[imageIndex].UnFlip(InputPhotos[imageIndex].RotateByAngleAfterLoading);
      }
    }

    /// <summary>
    /// For each photo, converts the delta value to log2 EV and rounds its fractional magnitude to
    /// the nearest of 0, 1/3, 1/2, 2/3 or 1, using midpoints between them, then restores the sign.
    /// Example: 0.25 gives -2 exactly, so -2. 3 gives 1.585, with fraction 0.585 in [1/2, 2/3) and
    /// above the midpoint 0.583, so 1.667. Entries are listed in the order fClassementCroissant
    /// writes to iBuffer1, each with its EV relative to the photo at the middle position of that
    /// order. With no inputs, a single entry of index 0 and EV 0 is returned.
    /// </summary>
    public List<Dictionary<string, object>> GetOrderedExpsoures()
    {
      List<Dictionary<string, object>> orderedExps = new List<Dictionary<string, object>>();
      if (InputPhotos != null)
      {
        int nbImages = InputPhotos.Length;
        float[] tab = new float[nbImages];
        tab = GetDelta();

        int i, j, k, l;
        int[] iBuffer1 = new int[nbImages];

        float fractpart, intpart, foo;
        float[] fBuffer1 = new float[nbImages];
        float[] table = new float[] { 0, 1.0f / 3.0f, 1.0f / 2.0f, 2.0f / 3.0f, 1 };

        for (i = 0; i < nbImages; i++)
        {
          foo = (float)(Math.Log(tab[i]) / Math.Log(2));
          intpart = foo;
          if (intpart < 0) intpart = -intpart;

          k = (int)intpart;
          fractpart = intpart - k;

          for (j = 0; j < 4; j++)
          {
            if (fractpart >= table[j] && fractpart < table[j + 1])
            {
              if (fractpart < ((table[j] + table[j + 1]) / 2)) intpart = k + table[j]; else intpart = k + table[j + 1];
              break;
            }
          }
          // j reaches 4 only when no bracket matched the fraction, and the magnitude is then
          // rounded up to k + 1.
          if (j == 4) intpart = k + table[4];

          if (foo < 0) foo = -intpart; else foo = intpart;
          MiscUtils.TraceMsg("photo{0}   deltaT: {1:1.2f}  fraction: {2:1.2f}   isub: {3}   ival: {4}   ev: {5:1.2f} -->  {6:1.2f}", i, tab[i], fractpart, j, k, Math.Log(tab[i]) / Math.Log(2), foo);
          fBuffer1[i] = foo;
        }

        InteropPM.fClassementCroissant(nbImages, fBuffer1, iBuffer1);
        for (l = 0; l < nbImages; l++)
        {
          Dictionary<string, object> map = new Dictionary<string, object>();
          map[KeyIndexOrderedEV] = iBuffer1[l];
          map[KeyDisplayedEV] = fBuffer1[iBuffer1[l]] - fBuffer1[iBuffer1[nbImages / 2]];
          orderedExps.Add(map);
        }
      }
      else
      {
        Dictionary<string, object> map = new Dictionary<string, object>();
        map[KeyIndexOrderedEV] = 0;
        map[KeyDisplayedEV] = 0.0f;
        orderedExps.Add(map);
      }
      return orderedExps;
    }

    /// <summary>
    /// Threaded mode waits until fewer than nbProc loaders run, counts the new one, and lets
    /// OneImageBufferLoaded uncount it when the delegate finishes; sequential mode loads inline.
    /// </summary>
    protected virtual void LoadImageBufferBase(int imageIndex)
    {
      if (LoadThreaded)//loaded threaded
      {
        while (!(nbRunningLoader < nbProc)) ;//wait for a loader to be free;
        nbRunningLoader++;
        MiscUtils.TraceMsg("<*<*<*<*<*Starting a new loader: {0}>*>*>*>*>*", nbRunningLoader);
        LoadImageHandler lgl = new LoadImageHandler(LoadImageBuffer);
        lgl.BeginInvoke(imageIndex, new AsyncCallback(OneImageBufferLoaded), null);
      }
      else//loaded sequentially
      {
        LoadImageBuffer(imageIndex);
      }
    }

    protected void OneImageBufferLoaded(IAsyncResult res)
    {
      nbRunningLoader--;
      MiscUtils.TraceMsg("<*<*<*<*<*Reducing running loader: {0}>*>*>*>*>*", nbRunningLoader);
    }



    /// <summary>
    /// Rebuilds the stacked buffer at the current w and h, which LoadImages has just set to the
    /// smallest input size. Each photo's region is copied out of the old shared buffer into frame
    /// GlobalIndex of the new one, and the photo is repointed there. The new buffer is at least as
    /// large as the unghosting pyramid for non-preview HDR, matching the allocation in LoadImages.
    /// The old buffer is disposed afterwards, so photos must be using the global buffer for this to
    /// work.
    /// </summary>
    private void CropPhotos()
    {
      //Perform crop on global buffer, not photoimage libraries
      long size = (long)NbImages * (long)w * (long)h * spp * (bpsIn >> 3);
      if (this is HdrGenerator && !isPreview && ((HdrGenerator)this).DoUnghost)
      {
        long sizePyr = InteropWrapper.GetPyramLen(w, h) * spp * sizeof(float);
        size = Math.Max(sizePyr, size);
      }
      PBuffer newImagesBuffer = MemoryManager.AllocMem(size);
      PBuffer oldImagesBuffer = InputPhotos[0].GlobalImageBuffer;
      imagesBuffer = newImagesBuffer;
      long startOffset = 0;

      for (int i = 0; i < NbImages; i++)
      {
        PhotoImage p = InputPhotos[i];
        if (i > 0)
          startOffset = (long)p.BoundedSize.Width * (long)p.BoundedSize.Height * spp * p.GlobalIndex;
        InteropPM.CropAndMoveImage(oldImagesBuffer, newImagesBuffer, w, h, p.Width, p.Height, startOffset, p.GlobalIndex, bpsIn, bpsIn, spp, spp);
        p.Width = w;
        p.Height = h;
        p.BoundedSize = new Size(w, h);
        p.GlobalImageBuffer = newImagesBuffer;
      }
      oldImagesBuffer.Dispose();
    }

    /// <summary>
    /// Repacks frames laid out oldSize apart to size apart: frame 0 stays in place and frame i
    /// moves from i * oldSize to i * size. Example: oldSize 100 and size 80 with 3 frames move
    /// frame 1 from 100 to 80 and frame 2 from 200 to 160. Moving in ascending order leaves every
    /// still-unread frame intact as long as size is not larger than oldSize.
    /// </summary>
    private void ReStackBigBuffer(long oldSize)
    {
      long newSize = size;
      long start = oldSize;
      long end = newSize;

      for (int i = 1; i < NbImages; i++)
      {
        InteropPM.MoveMem(imagesBuffer, start, newSize, imagesBuffer, end);
        start += oldSize;
        end += newSize;
      }
    }
    /// <summary>
    /// Downsamples each of the _kMax input frames of _iMax x _jMax into a previewSize frame, and
    /// packs them consecutively into a newly allocated buffer that the caller owns. Input and
    /// output frames are both taken as tightly packed rows.
    /// </summary>
    public static PBuffer GetPreviewBigBuffer(Size previewSize, int _iMax, int _jMax, int _kMax, int _spp, int _bps, PBuffer imagesBufData)
    {
      int _previewWidth = previewSize.Width;
      int _previewHeight = previewSize.Height;
      long inputFrameSize = (long)_iMax * _spp * _jMax * (_bps >> 3);
      long frameSize = (long)_previewWidth * _spp * _previewHeight * (_bps >> 3);

      int _expoIndex = 0;
      int r = 0;
      long pos1, pos2;

      PBuffer bigData = MemoryManager.AllocMem(frameSize * _kMax);

      for (_expoIndex = 0; _expoIndex < _kMax; _expoIndex++)
      {
        pos1 = (long)(_expoIndex * inputFrameSize);
        pos2 = (long)(_expoIndex * frameSize);
        bigData.SetByte(pos2, 168);

        r = InteropPM.pm_downsample(_iMax, _jMax, _iMax * _spp, _previewWidth, _previewHeight, _previewWidth * _spp, _spp, _bps, imagesBufData, pos1, bigData, pos2);
      }
      return bigData;
    }
    /// <summary>
    /// The low-resolution source is read at 8 bits per sample and lowResSize; otherwise the current
    /// stacked frames are read at the current geometry.
    /// </summary>
    public PBuffer GetPreviewBigBuffer(Size previewSize, bool fromLowRes)
    {
      PBuffer buffer = fromLowRes ? LowResInputPhotosBuffer : imagesBuffer;
      int w = fromLowRes ? lowResSize.Width : this.w;
      int h = fromLowRes ? lowResSize.Height : this.h;
      int k = NbImages;
      int spp = this.spp;
      int bps = fromLowRes ? 8 : this.bpsIn;

      return GetPreviewBigBuffer(previewSize, w, h, k, spp, bps, buffer);
    }
    /// <summary>
    /// Writes all NbImages frames to a temporary file and registers it, so DisposeImagesBuffer can
    /// delete it later.
    /// </summary>
    public void WriteBigBufferToDisk()
    {
      storedImageBufferFileName = InteropWrapper.WriteTemporaryBytes(imagesBuffer, size * NbImages);
      RegistryAccess.AddTemporaryFile(storedImageBufferFileName);
    }

    public void ReadBigBufferFromDisk()
    {
      imagesBuffer = InteropWrapper.ReadTemporaryBytes(storedImageBufferFileName);
    }

    public bool DontRemoveBigBufferFromDisk { get; set; }

    /// <summary>
    /// Frees the stacked buffer. The disk copy is deleted unless keepDiskCopy or
    /// DontRemoveBigBufferFromDisk is set. The low-resolution buffer is freed only when both input
    /// and output are owned here.
    /// </summary>
    public void DisposeImagesBuffer(bool keepDiskCopy)
    {
      if (imagesBuffer != null)
      {
        imagesBuffer.Dispose();
        imagesBuffer = null;
      }
      if (DontRemoveBigBufferFromDisk == false && keepDiskCopy == false && storedImageBufferFileName != null)
      {
        FileUtils.CleanTempFile(storedImageBufferFileName);
        RegistryAccess.RemoveTemporaryFile(storedImageBufferFileName);
      }
      if (lowResImagesBuffer != null && DisposeInput && DisposeOutput)
      {
        lowResImagesBuffer.Dispose();
        lowResImagesBuffer = null;
      }
    }

    public void DisposeImagesBuffer()
    {
      DisposeImagesBuffer(false);
    }

    /// <summary>
    /// Fills imagesBuffer with one frame per input. On the first image with no buffer, it reads the
    /// properties and allocates room for all frames, enlarged for raw decoding and HDR unghosting,
    /// or halved plus one extra frame when downsizing 16 to 8 bits. In global-buffer mode, photos
    /// point into their slot of the shared buffer; otherwise each photo's own buffer is copied into
    /// frame i. After the loop, it widens gray JPEG frames, waits for background loads, repacks or
    /// crops when the frame shape changed, and validates again.
    /// </summary>
    protected virtual int LoadImages(bool keepIndividualBuffers)
    {
      MiscUtils.TraceMemory(string.Format("({0})pp.image.loads.a", Name));
      if (clearImagesBufferOnLoad)
      {
        if (imagesBuffer != null) imagesBuffer.Dispose();
        imagesBuffer = null;
      }
      MiscUtils.TraceMemory(string.Format("({0})pp.image.loads.b", Name));
      // Frame size from before this load, used to repack if the photos turn out smaller than the
      // frames they were stacked with.
      long previousSize = size;
      for (int i = 0; i < NbImages; i++)
      {
        PhotoImage Input = InputPhotos[i];

        MiscUtils.TraceMemory(string.Format("({0})pp.image.loading.{1}", Name, i));
        MiscUtils.TraceMsg("({0})\n{1}", Name, Input.GetDebugDump());

        

        // True when this call has to decode the photo; false means its pixels are already in
        // memory and only need copying.
        loadImage = !Input.HasBuffer;
        string txt = Input.RealFormat == EImageFormatType.RawImage ? string.Format(LocalText.TextTxtLoad3, Input.ShortFileName) : LocalText.TextTxtLoad2;
        // Progress advances 20 steps per image out of NbImages * 20, so the last image reaches the
        // full load range.
        ProgressMeter.SetProgress(txt, (i + 1) * 20, ImageLoadSteps);


        MiscUtils.TraceMemory(string.Format("({0})pp.image.loading.a", Name));
        try
        {
          if (imagesBuffer == null)
          {
            MiscUtils.TraceMsg("({0})About to set bb", Name);
            SetImageProperties();
            MiscUtils.TraceMsg("({10})w={0}\r\nh={1}\r\nbps={2}\r\nspp={3}\r\nsize={4}\r\nstride={5}\r\ndpi={6}\r\nimf={7}\r\nipctl={8}\r\npl={9}", w, h, bpsIn, spp, size, stride, dpi, imageFormat, ipctLen, profileLen, Name);
            MiscUtils.TraceMsg("({3})exfl={0}\r\ngpsl={1}\r\nrpl={2}", exifBuffer != null ? exifBuffer.Length : -1, gpsBuffer != null ? gpsBuffer.Length : -1, profileBuffer != null ? profileBuffer.Length : -1, Name);
            long bbBufLen = size * NbImages;
            if (this.Downsize16To8)
            {
              // Frames load at 8 bits, so each frame needs half the bytes. Example: 4 frames of
              // 144000000 bytes need (72000000) * 5 = 360000000 bytes instead of 576000000.
              bbBufLen = (size / 2) * (NbImages + 1);
              foreach (PhotoImage pi in InputPhotos) pi.Load16As8 = true;
            }
            MiscUtils.TraceMsg("({0})bblen before raw={1}", Name, bbBufLen);
            if (InputPhoto.IsRaw)
            {
              // A rawInfo set by the caller takes precedence over the first photo's own info when
              // sizing raw decoding space.
              ImageInfo info = rawInfo != null ? rawInfo : InputPhoto.Info;
              bbBufLen += ((long)info.XResolution * (long)info.YResolution * sizeof(float) * 2) - ((long)info.Width * (long)info.Height * 3 * 2);//for RAW processing

            }

            if (this is HdrGenerator && !isPreview && ((HdrGenerator)this).DoUnghost)
            {
              long sizePyr = InteropWrapper.GetPyramLen(w, h) * spp * sizeof(float);
              bbBufLen = Math.Max(sizePyr, bbBufLen);
            }

            MiscUtils.TraceMsg("({0})bblen={1}", Name, bbBufLen);
            imagesBuffer = MemoryManager.AllocMem(bbBufLen);
            
            MiscUtils.TraceMemory(string.Format("({0})pp.bb.created", Name));

          }
          if (useGlobalBuffer)
          {
            // Each photo records its slot and the shared buffer, so later steps and CropPhotos can
            // find its frame by GlobalIndex.
            Input.GlobalIndex = i;
            Input.GlobalImageBuffer = imagesBuffer;
            Input.BoundedSize = new Size(w, h);
          }
          MiscUtils.TraceMemory(string.Format("({0})pp.image.loading.aa", Name));
          if (loadImage)
            LoadImageBufferBase(i);
          else if (useGlobalBuffer)
          {
            //Was already loaded
            long length = Input.GetBoundedImageBufferSize(loadAsBatch);
            long destPos = Input.GlobalIndex * length;
            InteropPM.CopyMem(Input.ImageBuffer, 0, length, imagesBuffer, destPos);
          }
          
        }
        catch (OutOfMemoryException oom)
        {
          string msg = LocalText.TextMsgOutOfMemory;
          if (NbImages > 3)
            msg += "\n\n" + string.Format(LocalText.TextMsgOutOfMemoryTooManyPhotos, NbImages);
          if (InputPhoto.BitsPerSample == 16 && (InputPhoto.ImageFormat == EImageFormatType.PhShopImage || InputPhoto.ImageFormat == EImageFormatType.TiffImage))
            msg += "\n\n" + string.Format(LocalText.TextMsgOutOfMemory16bitDepth, (InputPhoto.ImageFormat == EImageFormatType.PhShopImage ? "PSD" : "TIFF"));
          else if (InputPhoto.ImageFormat == EImageFormatType.RawImage)
            msg += "\n\n" + LocalText.TextMsgOutOfMemoryRawPhotos;
          throw new OutOfMemoryException(msg, oom);
        }
        MiscUtils.TraceMemory(string.Format("({0})pp.image.loading.b", Name));
        if (!useGlobalBuffer)
        {
          // Already-loaded photos with padded rows, and PreLoader processors with padded rows, are
          // copied row by row; everything else is copied as one block of size bytes into frame i.
          if ((bytesUnAligned && !loadImage) || (bytesUnAligned && this is PreLoader))
            InteropWrapper.LoadImagesBuffer(i, w, h, stride, spp, bpsIn, Input.ImageBuffer, imagesBuffer);
          else
            InteropWrapper.LoadImagesBufferFlat(i, size, Input.ImageBuffer, imagesBuffer);
        }
        MiscUtils.TraceMemory(string.Format("({0})pp.image.loading.c", Name));
        // Only buffers decoded by this call are dropped here, since their pixels now live in the
        // stacked frame.
        if (loadImage && !useGlobalBuffer)
          Input.RemoveBuffer();
        MiscUtils.TraceMemory(string.Format("({0})pp.image.loading.d.#{1}", Name, i));
      }
      // Gray JPEGs in global mode are expanded into a buffer three times as long, each one-channel
      // frame being converted to three channels, and the photos are repointed to it. The spp field
      // itself is refreshed when CheckIntegrity, run at the end, calls SetImageProperties.
      if (useGlobalBuffer && InputPhotos[0].ImageFormat == EImageFormatType.JPEGImage && spp == 1)
      {
        PBuffer big3CompBuffer = MemoryManager.AllocOptimal(imagesBuffer.Length * 3, false);
        long insertOffset = w * h;
        for (int i = 0; i < NbImages; i++)
        {
          PhotoImage p = InputPhotos[i];
          InteropPM.CropAndMoveImage(imagesBuffer, big3CompBuffer, w, h, w, h, i * insertOffset, i, 8, 8, 1, 3);
          p.SamplesPerPixel = 3;
          p.GlobalImageBuffer = big3CompBuffer;
        }
        imagesBuffer.Dispose();
        imagesBuffer = big3CompBuffer;
      }
      MiscUtils.TraceMsg("({0})Waiting for all Loading done", Name);
      if (LoadThreaded)
        while (nbRunningLoader > 0) ; //buffers are probably being loaded in the background

      // Photos now report 8-bit sizes, so the properties are re-read, and the frames are repacked
      // when the per-frame size differs from the size they were stacked with.
      if (Downsize16To8)
      {
        long oldSize = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
        SetImageProperties();
        if (InputPhoto.GetBoundedImageBufferSize(loadAsBatch) != oldSize) ReStackBigBuffer(oldSize);
      }
      Size maxSize = GetInputPhotoMaxSize();
      // Photos can end up smaller than the frame slots they were stacked with, for example after
      // raw decoding; the geometry is then re-read and the frames repacked from previousSize.
      if (maxSize.Width < w || maxSize.Height < h)
      {
        SetImageProperties();
        ReStackBigBuffer(previousSize);
      }
      // Crops every frame to the smallest input size, then re-reads the geometry and metadata as
      // SetImageProperties does, but at the minimum size instead of the maximum.
      if (AllowDifferentSize)
      {
        Size minSize = GetInputPhotoMinSize();
        this.w = minSize.Width;
        this.h = minSize.Height;
        CropPhotos();
        this.bpsIn = InputPhoto.BitsPerSample;
        this.spp = InputPhoto.SamplesPerPixel;
        InputPhoto.BoundedSize = minSize;
        this.size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
        this.stride = InputPhoto.RowStride;
        bytesUnAligned = stride > (w * spp);
        this.dpi = InputPhoto.DPI;
        this.orientation = InputPhoto.Orientation;

        this.imageFormat = InputPhoto.ImageFormat;
        if (exifBuffer == null)
        {
          PhotoImage inp = InputPhotos[this.MedianPhotoIndex];
          if (inp != null && inp.ExifBuffer != null)
          {
            int[] expPrevExifBuffer = new int[60];
            Array.Copy(inp.ExifBuffer, expPrevExifBuffer, 60);
            exifBuffer = expPrevExifBuffer;
          }
        }
        this.gpsBuffer = InputPhoto.GpsBuffer;
        if (profileBuffer == null || profileLen == 0)
        {
          profileBuffer = InputPhoto.IccProfile;
          this.profileLen = InputPhoto.ProfileLen;

        }
        this.iptcBuffer = InputPhoto.IptcBuffer;
        this.ipctLen = InputPhoto.IptcLen;
        this.xmpDataBuffer = InputPhoto.XmpData;
        this.lensInfo = InputPhoto.LensInfo;

      }
      MiscUtils.TraceMsg("({0})Loading done", Name);

      // LoadImages() passes true, so individual photo buffers are dropped here only when a
      // subclass asks for it.
      if (!keepIndividualBuffers)
      {
        foreach (PhotoImage p in InputPhotos)
          p.RemoveBuffer();
      }
      MiscUtils.TraceMemory(string.Format("({0})pp.image.loaded", Name));
      // Re-validates after loading, which also re-reads the geometry from the first photo at the
      // current maximum size.
      CheckIntegrity();
      return 1;
    }

    public int LoadImages()
    {
      return LoadImages(true);
    }


    /// <summary>
    /// Example with 5 images: Static denoises 2 and MostExposed 3; with 4 images both denoise 2.
    /// The masked hand-held mode counts 1, None counts 0, and any other mode counts all images.
    /// </summary>
    protected int GetNumberOfImagesToDenoise()
    {
      ENoiseReductionType mode = ReduceNoise;
      int nbImages = NbImages;
      int nb = nbImages;
      if (mode == ENoiseReductionType.None)
        nb = 0;
      else if (mode == ENoiseReductionType.HandHeldShotWithOneExposureMasked)
        nb = 1;
      else if (nbImages % 2 == 1)
      {
        if (mode == ENoiseReductionType.Static)
          nb = nbImages / 2;
        else if (mode == ENoiseReductionType.MostExposed)
          nb = nbImages / 2 + 1;
      }
      else if (mode == ENoiseReductionType.Static || mode == ENoiseReductionType.MostExposed) nb = nbImages / 2;
      return nb;
    }

    /// <summary>
    /// Denoises frames in place, in the order fClassementCroissant writes for the delta values,
    /// taking the first GetNumberOfImagesToDenoise entries. Each frame is denoised into buffer2 and
    /// copied back only when Denoise2 returns a non-negative result. Any exception is traced and
    /// swallowed, so processing continues with the frames as they are, and both work buffers are
    /// freed in every case.
    /// </summary>
    protected void DoNoiseReduction()
    {
      ENoiseReductionType mode = ReduceNoise;
      int w = this.w;
      int h = this.h;
      int k = this.NbImages;
      int spp = this.spp;
      int bps = this.bpsIn;
      int proc = RegistryAccess.NumberOfProcessorsToUse;
      float[] deltaT = GetDelta();
      PBuffer buf = this.imagesBuffer;

      int od = 0;


      long imageSizeInBytes = (long)w * (long)h * spp * (bps >> 3);

      float[] tabVal = new float[21];



      int[] iBuffer1 = new int[k];
      od = InteropPM.fClassementCroissant(k, deltaT, iBuffer1);

      int nbImages = GetNumberOfImagesToDenoise();
      InteropPM.NR_def(tabVal);
      tabVal[0] = NoiseReductionStrength / 100.0f;
      string txt = "";

      // The memory budget passed to mem4denoise and Denoise2 is 512 with several processors and
      // 2048 with one; the returned size sets the first work buffer.
      int maxmem = Photomatix.Misc.RegistryAccess.NumberOfProcessorsToUse > 1 ? 512 : 2048;
      int maxMemFree = InteropPM.mem4denoise(w, h, maxmem, Photomatix.Misc.RegistryAccess.NumberOfProcessorsToUse);
      PBuffer buffer1 = null;
      PBuffer buffer2 = null;

      try
      {


        buffer1 = MemoryManager.AllocMem(maxMemFree);
        buffer2 = MemoryManager.AllocMem(imageSizeInBytes);

        progress = 0;

        for (int m = 0; m < nbImages; m++)
        {
          if (iBuffer1[m] < NbImages)
            txt = InputPhotos[iBuffer1[m]].ShortFileName;
          ProgressMeter.SetProgress(string.Format(
LocalText.TextReducingNoiseOnImage, txt), 
            progress, DenoiseSteps);
          od = InteropPM.Denoise2(w, h, spp, w * spp, bps
            , maxmem, proc, tabVal, buffer1,
              buf, iBuffer1[m] * imageSizeInBytes, buffer2);
          progress += 100;
          ProgressMeter.SetProgress(string.Format(
LocalText.TextReducingNoiseOnImage, txt), 
            progress, DenoiseSteps);
          if (od >= 0)
            InteropPM.CopyMem(buffer2, 0, imageSizeInBytes, buf, iBuffer1[m] * imageSizeInBytes);
        }
      }
      catch (Exception e) { MiscUtils.TraceMsg("Got exception while denoising:\n{0}", e); }
      finally
      {
        if (buffer1 != null) MemoryManager.FreeMem(buffer1);
        if (buffer2 != null) MemoryManager.FreeMem(buffer2);
      }
    }

    /// <summary>
    /// Converts a 0-to-1 fraction from native alignment into a percentage capped at 100; the cancel
    /// flag is left unchanged.
    /// </summary>
    protected void HandleCallBack(float progress, ref int cancel)
    {

      int prog = (int)(progress * 100);
      if (prog > 100) prog = 100;
      this.progress = prog;
      ProgressMeter.SetProgress(this.progress, 100);
    }

    /// <summary>
    /// Aligns the stacked frames in place and then adopts the dimensions returned by the native
    /// call; a null result keeps the current w and h. When AlignmentCrop is off, subsampling 1 is
    /// passed. A maximum shift of 0 falls back to 0.12 of the frame. The aspect ratio may then be
    /// restored, and photo sizes are updated when ResizeInputImagesAfterAlign is set.
    /// </summary>
    public void SetImagesAlignment()
    {
      MiscUtils.TraceMsg("In SetImagesAlignment", new object[0]);
      int subsampling = 0;
      if (!AlignmentCrop)
        subsampling = 1;
      float maxShift = settings.AlignmentMaxShiftProportion;
      int oldW = this.w;
      int oldH = this.h;
      if (maxShift == 0) {
        maxShift = 0.12f;
      }

      if (AlignmentType == EAlignmentType.HandHeldShot)
      {

        MiscUtils.TraceMsg("({0}) Aligning images tr", Name);
        int[] dimRes = InteropWrapper.AlignImagesTranslation(maxShift, subsampling, NbImages, w, h, spp, bpsIn, imagesBuffer, HandleCallBack);
        if (dimRes != null)
        {
          MiscUtils.TraceMsg("dimRes={0}", MiscUtils.DumpArray(dimRes));
          w = dimRes[0];
          h = dimRes[1];
        }
        else
          MiscUtils.TraceMsg("Alignment by translation returned null, likely meaning it failed, but just ignoring this fact...");
      }
      else if (AlignmentType == EAlignmentType.TripodShot || AlignmentType == EAlignmentType.TripodShot_NoLightChange)
      {
        // Tripod alignment takes the shift limits in pixels; example: 6000x4000 at 0.12 gives 720
        // and 480.
        int maxDistX = (int)(w * maxShift);
        int maxDistY = (int)(h * maxShift);
        MiscUtils.TraceMsg("({0}) Aligning images rt", Name);
        int[] dimRes = null;

        dimRes = InteropWrapper.AlignImagesRotation(RegistryAccess.NumberOfProcessorsToUse, subsampling, maxDistX,
                   maxDistY, AlignmentType == EAlignmentType.TripodShot_NoLightChange, NbImages, w, h, spp, bpsIn, imagesBuffer, HandleCallBack);

        // Cancellation during rotation alignment ends the processing thread here;
        // InvokeExecuteProcess reports the resulting ThreadAbortException as Cancelled.
        if (cancelImagingOperation && processThread == Thread.CurrentThread) Thread.CurrentThread.Abort();


        if (dimRes != null)
        {
          MiscUtils.TraceMsg("dimRes={0}", MiscUtils.DumpArray(dimRes));
          w = dimRes[0];
          h = dimRes[1];

        }
        else
          MiscUtils.TraceMsg("Alignment by rotation returned null, likely meaning it failed, but just ignoring this fact...");


      }

      if ((w != oldW || h != oldH) && IsMaintainingAspectRatioAfterCrop)
      {
        MaintainAspectRatioAfterCrop(oldW, oldH);
      }

      if (ResizeInputImagesAfterAlign)
      {
        for (int i = 0; i < NbImages; i++)
        {
          InputPhotos[i].Width = this.w;
          InputPhotos[i].Height = this.h;
          InputPhotos[i].BoundedSize = new Size(w, h);
        }
      }

      // The size must be recomputed after alignment may have shrunk w and h, because later steps
      // index frames by it; so must the row stride that the result is written with.
      size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
      if (w != oldW)
        stride = PhotomatixLib.CalcRowStride(w, spp);
    }

    /// <summary>
    /// Lens-corrects each photo in place against the first photo, then takes the new geometry from
    /// photo 0. In non-global batch mode it copies photo 0 back into frame 0, and finally repacks
    /// the stacked frames from the previous frame size to the new one.
    /// </summary>
    private void LensCorrectImages()
    {
      MiscUtils.TraceMsg("In LensCorrectImages", new object[0]);
      for (int i = 0; i < NbImages; i++)
      {
        ProgressMeter.SetProgress(string.Format(LocalText.TextLensCorrectingImage, InputPhotos[i].ShortFileName), i, NbImages);
        InputPhotos[i].LensCorrection(loadAsBatch, InputPhoto, LensCorrectionIndex);
      }
      this.w = InputPhotos[0].Width;
      this.h = InputPhotos[0].Height;
      stride = InputPhotos[0].RowStride;
      long oldSize = this.size;
      this.size = InputPhoto.GetBoundedImageBufferSize(loadAsBatch);
      if (!UseGlobalBuffer && loadAsBatch)
        InteropPM.LoadImagesBuffer(0, w, h, stride, spp, bpsIn, InputPhotos[0].ImageBuffer, imagesBuffer);
      ProgressMeter.SetProgress(string.Format(LocalText.TextLensCorrectingImage, InputPhotos[NbImages - 1].ShortFileName), NbImages, NbImages);

      ReStackBigBuffer(oldSize);
    }
    #region fbtoof
    /// <summary>
    /// The setter disposes the previous map only when a different object is assigned, so assigning
    /// the same buffer again keeps it alive.
    /// </summary>
    public PBuffer CoreRenderedMap
    {
      get { return coreRenderedMap; }
      set
      {
        lock (coreRenderedMapLock)
        {
          if (coreRenderedMap != null && coreRenderedMap != value)
          {
            coreRenderedMap.Dispose();
            coreRenderedMap = null;
          }
          coreRenderedMap = value;
        }
      }
    }
    #endregion

    /// <summary>
    /// Compares aspect ratios rounded to hundredths and crops each frame, from its top-left corner,
    /// to the original ratio. Example: 6000x4000 gives 150; after alignment to 5900x3950 the ratio
    /// is 149, which is lower, so the height becomes 5900 / 1.5 = 3933. Frames are rewritten in
    /// ascending order at the new, smaller frame size, and w and h take the new size when the last
    /// extract_crop result is positive.
    /// </summary>
    private void MaintainAspectRatioAfterCrop(int originalW, int originalH)
    {
      float originalAspectRatioFloat = (float)originalW / (float)originalH;
      int originalAspectRatio = (int)((originalAspectRatioFloat * 100) + 0.5f);

      int oldW = this.w;
      int oldH = this.h;

      float newAspectRatioFloat = (float)oldW / (float)oldH;
      int newAspectRatio = (int)((newAspectRatioFloat * 100) + 0.5f);

      if (newAspectRatio != originalAspectRatio)
      {
        int newW = oldW;
        int newH = oldH;

        if (newAspectRatio > originalAspectRatio)
          newW = (int)(oldH * originalAspectRatioFloat);
        else
          newH = (int)(oldW / originalAspectRatioFloat);

        int r = 0;
        int i = 0;
        long bSizeOld = (long)oldW * oldH * spp * bpsIn / 8;
        long bSizeNew = (long)newW * newH * spp * bpsIn / 8;
        i = 0;
        while (i < NbImages)
        {
          PBuffer temp = MemoryManager.AllocMem(bSizeOld);
          MemoryManager.CopyPBuffer(imagesBuffer, i * bSizeOld, temp, 0, bSizeOld);
          PBuffer mem2 = MemoryManager.AllocMem(bSizeNew);
          if (mem2 == null)
          {
            temp.Dispose();
            break;
          }
          r = InteropPM.extract_crop(1, oldW, oldH, spp, oldW * spp, bpsIn, newW, newH, 0, 0, temp, mem2);
          temp.Dispose();
          if (r > 0) MemoryManager.CopyPBuffer(mem2, 0, imagesBuffer, i * bSizeNew, bSizeNew);
          mem2.Dispose();
          if (r <= 0) break;
          i++;
        }

        if (r > 0)
        {
          w = newW;
          h = newH;
        }
      }

    }

    /// <summary>
    /// Subclasses extend this to add their own steps; the base total covers loading, alignment and
    /// denoise.
    /// </summary>
    protected virtual void InitProcess()
    {
      numSteps = ImageLoadSteps + AlignSteps + DenoiseSteps;
    }

    protected virtual void PreLoading()
    { }

    private void TraceMemory()
    {
    }
    /// <summary>
    /// Runs the whole pipeline in a fixed order: integrity check, PreLoading, image loading, noise
    /// reduction, lens correction, alignment, ProcessPhoto, then the optional output denoise.
    /// Exceptions are traced and rethrown unchanged. PostProcess runs in the finally block whenever
    /// this is not a preview and an output buffer exists, including after a failure.
    /// </summary>
    public bool ExecuteProcess()
    {
      try
      {
        cancelImagingOperation = false;
        startTime = DateTime.Now;
        MiscUtils.TraceMsg("({0}) Initializing process", Name);
        InitProcess();
        MiscUtils.TraceMsg("({0}) Starting progress", Name);
        ProgressMeter.StartProgress();
        MiscUtils.TraceMsg("({0}) Checking integrity: {1}", Name, doLoadImages);
        if (!isIntegre)
          CheckIntegrity();
        TraceMemory();
        MiscUtils.TraceMsg("({0}) Preloading", Name);
        PreLoading();
        MiscUtils.TraceMsg("({0}) About to load images: {1}; Number of images: {2}", Name, doLoadImages, NbImages);
        if (doLoadImages)
        {
          for (int i = 0; i < NbImages; i++) MiscUtils.TraceMsg("({0}) image [{1}] path: {2}", Name, i, InputPhotos[i].FileName);
          int result = LoadImages();
          MiscUtils.TraceMsg("({0}) Images loaded: {1}", Name, result);
        }
        // Progress restarts from the end of the load range for the steps that follow.
        progress = ImageLoadSteps;

        //not for HDR
        if (ReduceNoise != ENoiseReductionType.None && ReduceNoise != ENoiseReductionType.HandHeldShotWithOneExposureMasked)
        {
          DoNoiseReduction();
        }

        if (LensCorrectionIndex != -1)
          LensCorrectImages();

        if (AlignImages && !imagesAligned)
        {
          
          MiscUtils.TraceMsg("({0}) Aligning images", Name);
          progress = 0;
          ProgressMeter.SetProgress(LocalText.TextTxtAlign, progress, NumSteps);
          SetImagesAlignment();
          ProgressMeter.SetProgress(LocalText.TextTxtAlign, 1, 1);
        }
        MiscUtils.TraceMemory(string.Format("<({1})Before pp {0}>", sizeEstimated, Name), sizeEstimated/1024);
        DumpProperties();
        ProcessPhoto();

        //Do no apply NR for HDRs
        if (ReduceNoise == ENoiseReductionType.HandHeldShotWithOneExposureMasked && !(this is HdrGenerator) && !(this is Blender) && !(this is PhotoReducer))
        {
          OutputPhoto.ReduceNoise();
        }

        endTime = DateTime.Now;
        MiscUtils.TraceMemory(string.Format("<({1})After pp {0}>", ProcessDuration, Name));
      }

      catch (Exception e)
      {
        MiscUtils.TraceMsg("Got Exception in Process '{0}':\n{1}", Name, e);
        throw;
      }


      finally
      {
        if (!IsPreview && OutputPhoto != null && OutputPhoto.ImageBuffer != null)
          PostProcess();
      }

      return true;
    }


    /// <summary>
    /// Thread entry for StartProcess: it turns the outcome into Success, Cancelled (when the flag
    /// is set or the thread was aborted) or Error, and stores the exception in LastException. The
    /// callback is invoked asynchronously, so it runs on another thread after this method returns.
    /// </summary>
    public void InvokeExecuteProcess()
    {
      EProcessDoneState pds = EProcessDoneState.Success;
      try
      {
        ExecuteProcess();
        if (cancelled) pds = EProcessDoneState.Cancelled;

      }
      catch (Exception e)
      {
        MiscUtils.TraceMsg("Got Exception in Process invokation of '{0}':\n{1}", Name, e);
        if (e is ThreadAbortException) pds = EProcessDoneState.Cancelled; else
        {

          pds = EProcessDoneState.Error;
          LastException = e;
        }
      }
      finally
      {
        if (callBack != null)
        {
          callBack.BeginInvoke(this, pds, null, null);

        }
      }
    }

    /// <summary>
    /// Outside preview, any buffer longer than w * h * spp * output bytes per sample, per
    /// GetImageBufferSize, is copied into an exact-size buffer and the original is disposed.
    /// Callers must use the returned reference and drop the argument.
    /// </summary>
    protected PBuffer CapOutputBufferSize(PBuffer outBuf2Cap)
    {
      if (!IsPreview)
      {
        long capSize = PhotomatixLib.GetImageBufferSize(false, w, h, spp, bpsOut >> 3);
        if (outBuf2Cap.FullLength > capSize)
        {
          PBuffer bufferToReturn;
          bufferToReturn = MemoryManager.AllocOptimal(capSize, outBuf2Cap.Shareable);
          InteropPM.CopyMem(outBuf2Cap, 0, capSize, bufferToReturn, 0);
          outBuf2Cap.Dispose();
          return bufferToReturn;
        }
        else return outBuf2Cap;
      }
      else return outBuf2Cap;
    }
    protected virtual void PostProcess()
    {
    }

    /// <summary>
    /// Returns at once; the result arrives through callBack from InvokeExecuteProcess.
    /// </summary>
    public void StartProcess(ProcessingDoneHandler callBack)
    {
      this.callBack = callBack;
      MiscUtils.TraceMsg(true, "About to start process with name {0}", Name);
      processThread = new Thread(InvokeExecuteProcess);
      processThread.Start();
    }

    /// <summary>
    /// Sets the cancel flag and aborts a live processing thread. When no thread was ever started,
    /// only the flag is set.
    /// </summary>
    public void StopProcessing()
    {
      if (processThread != null && processThread.IsAlive)
      {
        cancelImagingOperation = true;
        processThread.Abort();
      }
      else if (processThread == null)
      {
        cancelImagingOperation = true;
      }
    }
    private bool ghostMaskPreview = false;
    public bool GhostMaskPreview
    {
      get { return ghostMaskPreview; }
      set { ghostMaskPreview = value; }
    }
    /// <summary>
    /// Replaces masked regions of the processed image with pixels from the selective input photos.
    /// The distinct photo indexes named by the masks are gathered in order of first appearance, and
    /// all masks for the same photo are OR-merged into one w * h byte plane of coreMap. The chosen
    /// source frames plus the processed buffer are packed into maskbuff, and
    /// brush_selection_preview blends these cploc + 1 images into tempBuff, which becomes the
    /// returned buffer. With no assigned masks, inputBuff is returned unchanged.
    /// </summary>
    protected PBuffer SelectiveProcessing(PBuffer inputBuff)
    {
      PBuffer maskbuff = null;
      int nbselectInput = selectiveInput.Length;
      int bps = selectiveInput[0].BitsPerSample;
      // Source frames are read at 8 bits when the output is 8-bit and the inputs are deeper, or
      // when the inputs are 32-bit.
      if ((bpsOut == 8 && bps > 8) || bps == 32) bps = 8;
      int cploc = 0;
      int cp = 0;
      int m = 0, j;
      int[] maskList = new int[nbselectInput];
      for (int n = 0; n < nbselectInput; n++) maskList[n] = -1;
      long offsetBig, offsetMask;
      long sizeBig = (long)w * (long)spp * (long)h * ((long)bps >> 3);
      long sizeBuf = inputBuff.Length;
      // Bytes needed to round a row up to a multiple of 4; example: w * spp = 3003 rounds to 3004,
      // giving 1.
      int padding = ((int)System.Math.Ceiling((double)((float)(w * spp) / 4)) * 4) - (w * spp);
      float[] coef = new float[60];
      for (int i = 0; i < 60; i++) coef[i] = 0;
      coef[1] = 1;
      // A single 16-bit source with real exposures uses padded rows when copying, because its rows
      // then follow the padded layout.
      bool singleFileCase = SelectiveInputPhotos.Length == 1 && bpsOut > 8 && !UsesFakeExposures;

      if (SelectiveInputPhotos.Length == 1)
      {
        sizeBuf = (long)w * (long)spp * (long)h * ((long)bpsOut >> 3);
        sizeBig = (long)w * (long)spp * (long)h * ((long)bps >> 3);
      }
      int imageWidth = w;
      int imageHeight = h;

      long _pyrLen = (long)imageWidth * imageHeight;
      int maxLevelif = imageHeight;
      if (imageHeight > imageWidth)
        maxLevelif = imageWidth;
      float nlStep = (float)(Math.Log((float)maxLevelif) / Math.Log(2.0));
      maxLevelif = (int)nlStep;
      maxLevelif--;
      int depth = maxLevelif;
      int w2 = 0;
      int levelW = imageWidth, levelH = imageHeight;
      int isRectangular = imageWidth > 2 * imageHeight ? 1 : 0;

      for (w2 = 0; w2 < depth; w2++)
      {
        levelW = (levelW >> 1) + (levelW % 2);
        levelH = (levelH >> 1) + (levelH % 2);
        _pyrLen += (long)levelW * levelH;
      }

      if (coordGhostedRects.Length != photoAssignedGhostedRects.Length)
        throw new PhotomatixException("Ghosting coordinates and images arrays length does not match");
      // maskList collects each distinct photo index once; cploc counts them, and a mask's plane
      // index in coreMap is its photo's position in this list.
      for (cp = 0; cp < coordGhostedRects.Length; cp++)
      {
        if (photoAssignedGhostedRects[cp] == -1) continue;
        m = photoAssignedGhostedRects[cp];
        if (cploc == 0)
        {
          maskList[0] = m;
          cploc++;
        }
        else
        {
          for (j = 0; j < nbselectInput; j++)
            if (m == maskList[j]) break;

          if (j == nbselectInput)
          {
            maskList[cploc] = m;
            cploc++;
          }
        }
      }

      PBuffer coreMap = null, tempBuff = null;
      if (cploc > 0)
        try
        {
          int imWidth = this.w;
          long maskLength = (int)Math.Ceiling((double)((long)imWidth * (long)h)) * cploc;
          coreMap = maskLength > 0 ? MemoryManager.AllocMem(maskLength) : null;
          if (coreMap != null)
            coreMap.Clear();

          //fill coreMap matrix with curmap matrix
          for (cp = 0; cp < coordGhostedRects.Length; cp++)
          {
            if (photoAssignedGhostedRects[cp] == -1) continue;
            byte[] curMask = (byte[])coordGhostedRects[cp];
            m = photoAssignedGhostedRects[cp];

            //get the curMask index in the maskLIst array
            for (j = 0; j < cploc; j++)
              if (m == maskList[j])
                break;
            offsetBig = 0;
            offsetMask = (long)j * (long)imWidth * (long)h;
            MiscUtils.TraceMsg("About to fill curMask #{0}({1}) of length {2} and size: {3}x{4}", cp, j, curMask.Length, w, h);
            InteropPM.mergeBlocksWithOr(h * imWidth, curMask, offsetBig, coreMap, offsetMask);
          }

          tempBuff = MemoryManager.AllocOptimal((long)stride * (long)imageHeight * 4, false);
          maskbuff = MemoryManager.AllocMem(sizeBig * cploc + sizeBuf);

          int imStride = PhotomatixLib.CalcRowStride(w, spp);

          offsetBig = 0;
          // With several sources, or with unpadded rows, whole frames are block-copied one after
          // another and the processed buffer is appended after them; otherwise rows are copied
          // individually to strip the padding.
          if (nbselectInput > 1 || w * spp == imStride)
          {
            if (nbselectInput > 1)
              InteropPM.BgrToRgb(imWidth * nbselectInput, h, imWidth * spp * nbselectInput, spp, bps, imagesBuffer);
            for (j = 0; j < cploc; j++)
            {
              InteropPM.CopyMem(imagesBuffer, maskList[j] * sizeBig, sizeBig, maskbuff, offsetBig);
              offsetBig += sizeBig;
            }
            InteropPM.CopyMem(inputBuff, 0, sizeBuf, maskbuff, cploc * sizeBig);
          }

          else //separate the images in different files if rows are aligned
          {
            long totalSizeBig = cploc * sizeBig;
            InteropPM.copyAndConvertImageRows(w, h, imWidth * spp + (singleFileCase ? padding : 0), w * spp, spp, bps, 0, imagesBuffer, 0, maskbuff, 0);

            InteropPM.copyAndConvertImageRows(w, h, imWidth * spp + padding, w * spp, spp, bpsOut, 0, inputBuff, 0, maskbuff, totalSizeBig);
          }

          if (nbselectInput > 1 && !allowSingleFileSelectiveProcessing)
            InteropPM.BgrToRgb(imWidth * nbselectInput, h, imWidth * spp * nbselectInput, spp, bps, imagesBuffer);


          optim_param_struct p = new optim_param_struct();
          p.nbProc = RegistryAccess.NumberOfProcessorsToUse;
          if (p.nbProc > RegistryAccess.NumberOfProcessors) p.nbProc = RegistryAccess.NumberOfProcessors;
          p.readFromDisk = 0;
          p.methodType = 0;
          p.sourceFile = null;
          p.tempFile0 = null;
          p.tempFile1 = null;
          p.tempFile2 = null;
          p.tempFile3 = null;
          p.tempFile4 = null;
          p.tempFile5 = null;

          int ret = 0;

          if (selectiveInput.Length == 1 && w != imWidth)
          {
            ret = InteropPM.brush_selection_preview(0, cploc + 1, w, h, w * spp, w * spp, 3, maskbuff, coreMap, tempBuff);
          }
          else
          {
            ret = InteropPM.brush_selection_preview(0, cploc + 1, w, h, w * spp, imStride, 3, maskbuff, coreMap, tempBuff);
          }
          coreMap.Dispose();
          coreMap = null;
          MiscUtils.TraceMsg("pm_deghost returned: {0}", ret);
          // A negative native result aborts with ProcessException; the finally block still frees
          // every work buffer.
          if (ret < 0)
          {
            throw new ProcessException(ret);
          }
          MemoryManager.FreeMem(maskbuff);
          maskbuff = null;
          if (selectiveInput.Length == 1 && w != imWidth)
          {
            int fromStride = w * spp;
            int toStride = (imWidth * spp) + padding;
            PBuffer tempTempBuff = MemoryManager.AllocMem((long)toStride * (long)h * (bpsOut >> 3));
            InteropPM.copyAndConvertImageRows(imWidth, h, fromStride, toStride, spp, bpsOut, 0, tempBuff, 0, tempTempBuff, 0);
            w = imWidth;
            inputBuff = tempTempBuff;
          }
          else
            inputBuff = PBuffer.GetNewRef(tempBuff);
        }
        catch (Exception ee)
        {
          MiscUtils.TraceMsg("Caught exception while selective processing:\n{0}", ee.ToString());
          throw;
        }
        finally
        {
          if (maskbuff != null)
            maskbuff.Dispose();
          if (tempBuff != null)
            tempBuff.Dispose();
          if (coreMap != null)
            coreMap.Dispose();
        }


      // After multi-source selective processing, the stacked input frames are released because
      // they are no longer needed.
      if (InputPhotosBuffer != null && allowSingleFileSelectiveProcessing && nbselectInput > 1)
      {
        InputPhotosBuffer.Dispose();
        InputPhotosBuffer = null;
      }
      return inputBuff;
    }

    /// <summary>
    /// Builds a new PhotoImage for each path, assigning the field directly, so previously held
    /// input photos are not disposed here.
    /// </summary>
    public void LoadInputPhotos(string[] fileNames)
    {
      input = new PhotoImage[fileNames.Length];
      for (int i = 0; i < fileNames.Length; i++)
      {
        input[i] = new PhotoImage(fileNames[i], false);
      }
    }

    /// <summary>
    /// Returns the setting only when it is boxed as exactly int; a missing key or any other type,
    /// including long or string, yields 0. The float, string and bool helpers below follow the same
    /// rule with 0, empty and false.
    /// </summary>
    public int GetPropertyInt(string key)
    {
      object o = this[key];
      if (o != null && o is int)
      {
        return (int)this[key];
      }
      else
        return 0;
    }

    public float GetPropertyFloat(string key)
    {
      object o = this[key];
      if (o != null && o is float)
      {
        return (float)this[key];
      }
      else
        return 0;
    }

    public string GetPropertyString(string key)
    {
      object o = this[key];
      if (o != null && o is string)
      {
        return (string)this[key];
      }
      else
        return string.Empty;
    }

    public bool GetPropertyBool(string key)
    {
      object o = this[key];
      if (o != null && o is bool)
      {
        return (bool)this[key];
      }
      else
        return false;
    }

    #region File/Directory name handling routines
    /// <summary>
    /// Returns the longest common prefix of the two names when it is at least minSeuilLen
    /// characters long, otherwise null. Example: IMG_0012 and IMG_0015 first differ at length 8, so
    /// i = 8 and the result is IMG_001; two identical names return the whole name.
    /// </summary>
    private static string DebutCommun(string fic1, string fic2, int minSeuilLen)
    {
      string res = null;
      int i = 1;
      int lg_mini = fic1.Length;
      if (fic2.Length < lg_mini) lg_mini = fic2.Length;
      while (true)
      {
        if (i > lg_mini) break;
        if (fic1.Substring(0, i) != fic2.Substring(0, i))
        {
          break;
        }
        i++;
      }
      if (i > minSeuilLen) res = fic1.Substring(0, i - 1);
      return res;
    }
    /// <summary>
    /// Identical names return the first one. Otherwise the array is sorted in place (the caller's
    /// array changes) and the common prefix of all names is found. If the longest name exceeds that
    /// prefix by fewer than 8 characters, the first name is joined with each other name's tail.
    /// Example: IMG_0012, IMG_0013, IMG_0015 give IMG_0012_3_5. With more than 7 names, or no
    /// usable prefix, the result is the first name plus And, the count of the others and more, such
    /// as IMG_0012And8more.
    /// </summary>
    public static string GetCombinedFileName(string[] inputFileNames)
    {
      if (inputFileNames == null || inputFileNames.Length == 0) return null;

      bool allSame = true;
      for (int i = 1; i < inputFileNames.Length; i++)
        if (inputFileNames[i] == null || inputFileNames[i - 1] == null || inputFileNames[i] != inputFileNames[i - 1])
        {
          allSame = false;
          break;
        }

      if (allSame) return inputFileNames[0];

      Array.Sort(inputFileNames);

      //retrieve the longest and first file name
      string res = null;
      string f1 = null;
      string f2 = null;
      int maxLen = 0;
      int i2 = 0;

      foreach (string file in inputFileNames)
      {
        if (file == null)
        {
          continue;
        }

        if (file.Length > maxLen)
        {
          maxLen = file.Length;
        }

        if (i2 == 0) f1 = file;
        else
          if (i2 == 1) f2 = DebutCommun(f1, file, 2);
        else if (i2 > 1)
          if (f2 != null)
            f2 = DebutCommun(f2, file, 2);

        i2++;
      }
      i2 = 0;

      if (f2 != null)
      {
        if ((maxLen - f2.Length) < 8)
        {
          res = f1;

          foreach (string file in inputFileNames)
          {
            if (i2 > 0) res = res + "_" + file.Substring(f2.Length);
            i2++;
          }
        }
      }

      if (res == null || inputFileNames.Length > 7)
        if (f1 != null) res = f1 + "And" + (inputFileNames.Length - 1) + "more";

      return res;
    }

    /// <summary>
    /// Strips the extension of each path before combining, so the extension plays no part in the
    /// common prefix.
    /// </summary>
    public static string GetCombinedFileNameFromLong(string[] inputFileNames)
    {
      string[] newArr = new string[inputFileNames.Length];
      for (int i = 0; i < inputFileNames.Length; i++)
      {
        newArr[i] = FileUtils.GetFileWithoutExt(inputFileNames[i], false);
      }

      return GetCombinedFileName(newArr);
    }

    public string GetCombinedFileName()
    {
      string fileName = null;
      if (InputPhotos != null && InputPhotos.Length > 0)
      {
        string[] fileNames = new string[InputPhotos.Length];
        for (int i = 0; i < InputPhotos.Length; i++)
        {
          fileNames[i] = InputPhotos[i].ShortFileNameNoExt;
        }
        fileName = GetCombinedFileName(fileNames);
      }
      return fileName;
    }

    public string GetFirstFileName()
    {
      if (InputPhotos == null || InputPhotos.Length == 0) return null;
      return InputPhotos[0].ShortFileNameNoExt;
    }

    /// <summary>
    /// The registry naming preference chooses between a name combined from all inputs and the first
    /// input's name.
    /// </summary>
    public string GetSetOutputFileName()
    {
      if (RegistryAccess.BracketDefaultNameType == EBracketDefaultNamingType.FullBracket) return this.GetCombinedFileName();
      return GetFirstFileName();
    }
    #endregion

    /// <summary>
    /// Compares photos pairwise. Any missing EXIF array, or a later photo whose fields 0, 1, 2, 3
    /// and 5 are all zero, means no exposure information. Two photos equal in those same fields
    /// make the information unreliable. Field 4 is not compared.
    /// </summary>
    public EExposureInfo ExifMissing()
    {
      for (int i = 0; i < NbImages; i++)
      {
        int[] ei1 = InputPhotos[i].ExifBuffer;
        if (ei1 == null) return EExposureInfo.NoExposureInformation;
        for (int j = i + 1; j < NbImages; j++)
        {
          int[] ei2 = InputPhotos[j].ExifBuffer;
          if (ei2 == null) return EExposureInfo.NoExposureInformation;
          for (int k = 0; k <= 5; k++)
          {
            string a = ei2[k].ToString();
            string b = ei1[k].ToString();
          }
          if (ei2[0] == 0 && ei2[1] == 0 && ei2[2] == 0 && ei2[3] == 0 && ei2[5] == 0) return EExposureInfo.NoExposureInformation;
          if (ei1[0] == ei2[0] && ei1[1] == ei2[1] && ei1[2] == ei2[2] && ei1[3] == ei2[3] && ei1[5] == ei2[5]) return EExposureInfo.UnreliableExposureInformation;
        }
      }
      return EExposureInfo.ExpositionInformationFound;
    }
    /// <summary>
    /// Disposes owned input and output photos and then collects the garbage-collector generation
    /// each one was in. It also frees the ghost mask and the saved buffer, then the stacked buffer
    /// and its disk copy, which is kept only when DontRemoveBigBufferFromDisk is set.
    /// </summary>
    public virtual void Dispose()
    {
      if (input != null && DisposeInput)
      {
        for (int i = 0; i < input.Length; i++)
        {
          PhotoImage curInput = input[i];
          if (curInput != null)
          {
            int gen = GC.GetGeneration(curInput);
            curInput.Dispose();
            curInput = null;
            input[i] = null;
            System.GC.Collect(gen);
          }
        }
        input = null;
      }

      if (output != null && DisposeOutput)
      {
        for (int i = 0; i < output.Length; i++)
        {
          PhotoImage curOutput = output[i];
          if (curOutput != null)
          {
            int gen = GC.GetGeneration(curOutput);
            curOutput.Dispose();
            curOutput = null;
            output[i] = null;
            System.GC.Collect(gen);
          }
        }
        output = null;
      }

      if (ghostMask != null)
      {
        ghostMask.Dispose();
        ghostMask = null;
      }
      if (savedBuffer != null)
      {
        savedBuffer.Dispose();
        savedBuffer = null;
      }
      if (SavedProcessedBuffer != null)
      {
        SavedProcessedBuffer.Dispose();
        SavedProcessedBuffer = null;
      }
      DisposeImagesBuffer();
      if (MiscUtils.TracingEnabled)
        MiscUtils.TraceMemoryDump(false, string.Format("Dumping memory in dispose of PhotoProcessor object named '{0}', of type '{1}':", Name, GetType()));
    }
    #region Dump Strings

    /// <summary>
    /// Traces every setting as key=value; it does nothing unless tracing is enabled.
    /// </summary>
    private void DumpProperties()
    {

      if (MiscUtils.TracingEnabled)
      {
        if (settings != null)
        {
          Hashtable props = new Hashtable(settings);

          MiscUtils.TraceMsg("Starting dump of props for {0} process:", Name);
          foreach (string key in props.Keys)
          {
            MiscUtils.TraceMsg("{0}={1}", key, props[key]);
          }
          MiscUtils.TraceMsg("Finished dumping props");
        }
        else
          MiscUtils.TraceMsg("Props are null");
      }
    }
    private void DumpOutput()
    {
      if (MiscUtils.TracingEnabled)
      {
        try
        {
          if (output != null)
          {
            for (int i = 0; i < output.Length; i++)
            {
              if (output[i] != null)
              {
                MiscUtils.TraceMsg("o[{0}]={1}", i, output[i].GetDebugDump());

              }
              else
                MiscUtils.TraceMsg("o[{0}] is null", i);
            }
          }
          else
            MiscUtils.TraceMsg("Output is null");

        }
        catch (Exception e)
        {
          MiscUtils.TraceMsg("Caught exception while dumping output:\n{0}", e.ToString());
        }
      }
    }
    #endregion
    /// <summary>
    /// Dictionary keys used in each entry returned by GetOrderedExpsoures.
    /// </summary>
    public const string KeyIndexOrderedEV = "indexOrderedEV";
    public const string KeyDisplayedEV = "displayedEV";
    /// <summary>
    /// When set, LoadImages uses this instead of the first photo's own info to size the extra room
    /// for raw decoding.
    /// </summary>
    public ImageInfo rawInfo = null;
    private long sizeEstimated = 0;
  }
}
