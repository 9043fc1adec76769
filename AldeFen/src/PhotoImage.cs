using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Photomatix.Utils;
using System.Diagnostics;


namespace AldeFen {

    /// <summary>
    /// This class is the main object manipulated through the DLL
    /// </summary>
    public class PhotoImage : IDisposable {

        //FIELDS
        private int w, h, spp, bps; //width, height, samplesPerPixel, bitsPerSample
        private int profileLen, iptcLen; //for profile and IPTC
        private int dpi;            //used for resolution
        private int orientation;    //used for exif orientation, for writing
        private int flip;
        private int bpsSave;        //bits per sample used for SAVING operation ONLY
        private int keywordAdded;
        private EPhotoImageType pType;  //The photo Type, Source or Destination
        private int colorTemperature;
        private EColorProfile outputColorSpace;
        //if change w or h, MUST change stride & bitsForRow. file format specifies what this photo is
        private EImageFormatType imageFormat, realType;
        private string photoFileName;       //source file name
        private string srcMetaFile;         //if a different src file must be used for metadata save op, then save it here
        private PBuffer bufImage;            //In memory image for this app is RGB or grayscale
        private PBuffer globalBuffer;        //for HDR Batch processing. Memory set by different method
        private bool isBufferFlat;
        private ImageInfo info;
        private bool load16As8;    // load any 16 bit image as 8 bit (used for alignment before reducing)
        private Boolean denoised;
        private Boolean caReduced;
        private ProgressNotifier progNotifier;
        private byte[] xmpData;
        private int xmpLen;
        private byte[] lensInfo;
        private int processingMethod;
        private Boolean lowQuality = false;

        /// <summary>
        /// for photos in an Image List, this is the global index of the photo (~ 0-based)
        /// </summary>
        private int globIndex = -1;

        

        //description of the pixel values in the photo bitmap
        private int[] pixelIntensityAtPerc;

        private float[] rgbwCoords;
        private int[] exifBuffer;
        private int[] gpsBuffer;
        private byte[] iccProfile;
        private byte[] iptcBuffer;
        //for HDR images alignment: let user select part of the picture to circumscribe
        private Size boundedSize = Size.Empty;
        //adv output parms, set only for HDR batch (will be zero otherwise)
        private float[] toneMappingSettings;

        private float pixelMin;
        private float pixelMax;
        private float pixelAverage;

        /// <summary>
        /// histogram data used for displaying histogram
        /// Histogram has 256 intervals. Buffer len is 256 because first eight values are used to store
        /// 8 values: 3 Maximum + 3 Average + ScaleFactorApplied + OverallMaximum
        /// </summary>
        private int[] histogram;

        /// <summary>
        /// just like histogram, but to be used for calculating a bounded dynamic range
        /// buffer len is 11 because 3 values for maximum end + 3 for min (0) + average + 1 + DR + 0.2% + 99.2%
        /// </summary>
        private float[] histoInfo32;

        /// <summary>
        /// how many photos use this photo. Used to DELETE this object when the EditViewer is used. Delete when reaches ZERO
        /// </summary>
        private object refLock = new object();
        private int refCount = 1;

        /// <summary>
        /// specify the index of the lens profile to use for lens correction
        /// -1 value signifies no lens correction
        /// </summary>
        private int lensCorrectionIndex = -1;

        /// <summary>
        /// A matrix that handles the conversion between the RGBE format and the output for the use internal to the app (without using ICC, which is slow)
        /// </summary>
        private float[] inToOutMatrix;

        /// <summary>
        /// When ConvertRaw fills a buffer managed by us, we fill it with image width, and not image row stride. Rows will have to be displaced by more though
        /// AVOID setting this to false
        /// </summary>
        private bool fillRawsRowStride = true;

        //SETTERS AND GETTERS
        /// <summary>
        /// PixelMin is set only for HDR images
        /// </summary>
        public float PixelMin { get { return pixelMin; } set { pixelMin = value; } }

        /// <summary>
        /// PixelMax is set only for HDR images
        /// </summary>
        public float PixelMax { get { return pixelMax; } set { pixelMax = value; } }

	    /// <summary>
	    /// PixelAverage is set only for HDR images
	    /// </summary>
	    public float PixelAverage { get { return pixelAverage; } set { pixelAverage = value; } }

        /// <summary>
        /// Number of bits for each pixel
        /// </summary>
        public int PixelDepth { get { return this.BitsPerSample * this.SamplesPerPixel; } }

        public EColorProfile OutputColorSpace { get { return this.outputColorSpace; } set { this.outputColorSpace = value; } }
        public int ColorTemperature { get { return this.colorTemperature; } set { this.colorTemperature = value; } }
    	

        /// <summary>
        /// When sharing the buffer with another object, call this method
        /// </summary>
        public PhotoImage GetNewRef()
        {
            // The count is shared with Dispose through refLock, so increments and decrements from
            // different threads do not race.
            lock (refLock)
            {
                refCount++;
            }
           return this;
        }

        /// <summary>
        /// STRIDE
        /// the distance in samples between corresponding samples 
        /// of consecutive lines k and k+1 in the array.
        /// STRIDE >= (image width)*(number of channels) 
        /// and is extended to a multiple of 4.
        /// This is NOT expressed in bytes, it is in sample numbers. To get the value in bytes, multiply by BytesPerSample
        /// </summary>
        public int RowStride
        {
            get
            {
                return PhotomatixLib.CalcRowStride(this.w, this.SamplesPerPixel);
            }
        }

        /// <summary>
        /// size, in bytes, of the whole image when replicated as many times as necessary
        /// </summary>
        public Int64 ImageStride
        {
            get
            {
                // This already multiplies by bytes per sample. For example, 100x50 RGB at 16 bits
                // gives 100*50*3*2 = 30000.
                return (Int64)this.Width * (Int64)this.Height * this.SamplesPerPixel * this.BytesPerPixel;
            }
        }
 
        /// <summary>
        /// Summing them over all three colours would give estimated highlight
        ///	clipping level for each colour in a -1 EV image. (Result 1.0 would
        ///	mean, that forcing +1 EV would allow only a little modification of
        ///	LAB luminance values)
        ///	Because of different sensitivity of RGB filters this scaling factor
        ///	shows, that about 3.02% of highlight (beginning from L=100) may be lost.
        ///	(This is true for IXUS800 camera, the other cameras may behave different.)
        /// </summary>
        public float RawColorScalingNoHL { get; set; }

        public int LensCorrectionIndex
        {
            get { return lensCorrectionIndex; }
            set { lensCorrectionIndex = value; }
        }

        /// <summary>
        /// Width of the image
        /// </summary>
        public int Width
        {
            get { return this.w; }
            set { this.w = value; }
        }

        /// <summary>
        /// Height of the image
        /// </summary>
        public int Height
        {
            get { return this.h; }
            set { this.h = value; }
        }

        /// <summary>
        /// Max of width and height
        /// </summary>
        public int LongestSide
        {
            get { return Math.Max(this.w, this.h); }
        }

        /// <summary>
        /// Width and Height combined into a Size
        /// </summary>
        public Size Size
        {
            get { return new Size(this.w, this.h); }
            set { this.w = value.Width; this.h = value.Height; }
        }

        /// <summary>
        /// number colors for each pixel: 3 for RGB, 1 for grayscale, 4 for RGBA
        /// </summary>
        public int SamplesPerPixel
        {
            get { return this.spp; }
            set { this.spp = value; }
        }

        /// <summary>
        /// Number of bits for each sample (each sample is omne color)
        /// For example RGB image has 3 samples per pixel,  BitsPerSample=8 means we have 8 bits for each RGB sample
        /// Potential values in app: 8, 16 or 32
        /// </summary>
        public int BitsPerSample
        {
            get { return this.bps; }
            set { this.bps = value; }
        }

        /// <summary>
        /// Bits per sample to use when we save the image
        /// we may save a 16 bit per sample image as an 8 bits
        /// </summary>
        public int BitsPerSampleForSave
        {
            get { return this.bpsSave; }
            set { this.bpsSave = value; }
        }

        /// <summary>
        /// length of the embedded color profile
        /// </summary>
        public int ProfileLen
        {
            get { return this.profileLen; }
            set { this.profileLen = value; }
        }

        /// <summary>
        /// bytes of IPTC info available
        /// </summary>
        public int IptcLen
        {
            get { return this.iptcLen; }
            set { this.iptcLen = value; }
        }

        /// <summary>
        /// -1 no added keyword, 0 not saved yet
        /// used to not save twice the same keyword to a file
        /// </summary>
        public int KeywordAdded
        {
            get { return this.keywordAdded; }
            set { this.keywordAdded = value; }
        }

        /// <summary>
        /// dot per inch, used for resolution
        /// </summary>
        public int DPI
        {
            get { return dpi; }
            set { dpi = value; }
        }

        /// <summary>
        /// Exif info for orientation
        /// </summary>
        public int Orientation
        {
            get { return this.orientation; }
            set { this.orientation = value; }
        }

        /// <summary>
        /// Exif info for FLIP
        /// </summary>
        public int Flip
        {
            get { return this.flip; }
            set { this.flip = value; }
        }

        

        /// <summary>
        /// Number of full bytes per pixel: 8 bits per pix--> 1 Byte Per Pix; 12 bits per pix--> 2 Bytes Per Pix
        /// This is for ONE sample of pixel, disregarding number of channels
        /// </summary>
        public int BytesPerPixel
        {
            // This gives whole bytes per sample, so 8 gives 1, 16 gives 2 and 32 gives 4.
            get { return bps / 8; }
        }

        /// <summary>
        /// Number of bytes per row in the bufImage buffer
        /// </summary>
        public int BytesPerRow
        {
            get { return RowStride * BytesPerPixel; }
        }

        /// <summary>
        /// Photo Type = Source, or Destination
        /// </summary>
        public EPhotoImageType PhotoType
        {
            get { return pType; }
            set { pType = value; }
        }

        /// <summary>
        /// see enum EFileFormat
        /// Used for OPENING images.
        /// </summary>
        public EImageFormatType ImageFormat
        {
            get { return imageFormat; }
            set { imageFormat = value; }
        }


        /// <summary>
        /// Format of data in buffer In Memory
        /// NOT the format of the file on disk
        /// </summary>
        public EImageFormatType RealFormat
        {
            // Without a buffer this reports the file format.
            get { return this.HasBuffer ? realType : ImageFormat; }
            set { realType = value; }
        }

        /// <summary>
        /// source full file name OR fill file name to use when saving
        /// </summary>
        public string FileName
        {
            get { return photoFileName; }
            set { photoFileName = value; }
        }

        /// <summary>
        /// set this to note that a custom metadata source file must be used when saving this image
        /// </summary>
        public string SourceImageFileForMetaData
        {
            get { return srcMetaFile; }
            set { srcMetaFile = value; }
        }

        /// <summary>
        /// PhotoFileName with only the short base name
        /// </summary>
        public string ShortFileName
        {
            get { return FileUtils.GetFileOnly(this.photoFileName); }
        }

        public string ShortFileNameNoExt
        {
            get
            {
                return FileUtils.GetFileWithoutImageExt(this.photoFileName, false);
            }
        }

        /// <summary>
        /// PhotoFileName with only the path part (except the file name)
        /// </summary>
        public string FilePath
        {
            get { return FileUtils.GetFilePath(this.photoFileName); }
        }

        //When Set, original buffer is deleted. Be careful not to Set/Reset too much, that will
        //result in much allocation/deallocation
        public PBuffer ImageBuffer {
            get { return this.bufImage; }
            set {
                // Setting a new buffer disposes the current one first. Assigning the same instance
                // again would dispose the buffer that is being assigned.
                if (HasBuffer) RemoveBuffer();
                this.bufImage = value;
            }
        }

        /// <summary>
        /// for HDR batch processing 
        /// </summary>
        public PBuffer GlobalImageBuffer
        {
            get { return this.globalBuffer; }
            set { this.globalBuffer = value; }
        }

        /// <summary>
        /// image index inside GlobalImageBuffer
        /// </summary>
        public int GlobalIndex
        {
            get { return this.globIndex; }
            set { this.globIndex = value; }
        }

        /// <summary>
        /// Get a copy of the buffer (cloning)
        /// </summary>
        public PBuffer GetImageBufferCopy() {
            return (bufImage != null) ? MemoryManager.ClonePBuffer(bufImage) : null;
        }

        /// <summary>
        /// is buffer flat?
        /// false for EDITOR images
        /// true if this image is from a HDR in batch mode)
        /// </summary>
        public bool IsBufferFlat
        {
            get { return this.isBufferFlat; }
            set { this.isBufferFlat = value; }
        }

        /// <summary>
        /// File information: EXIF data, resolution, etc.
        /// Available once the image is loaded
        /// </summary>
        public ImageInfo Info {
            get { return this.info; }
            set { this.info = value; }
        }

        /// <summary>
        /// raw Exif info in an integer array--for reproducing input parameters in output
        /// not just the Exif info we like
        /// </summary>
        public int[] ExifBuffer
        {
            get { return this.exifBuffer; }
            set { this.exifBuffer = value; }
        }

        /// <summary>
        /// raw gps info in an integer array--pass stright back to library
        /// </summary>
        public int[] GpsBuffer
        {
            get { return this.gpsBuffer; }
            set { this.gpsBuffer = value; }
        }

        /// <summary>
        /// byte array containing the ICC profile
        /// </summary>
        public byte[] IccProfile
        {
            get { return this.iccProfile; }
            set { this.iccProfile = value; }
        }

        /// <summary>
        /// Buffer containing IPTC image Info
        /// </summary>
        public byte[] IptcBuffer
        {
            get { return this.iptcBuffer; }
            set { this.iptcBuffer = value; }
        }

        /// <summary>
        /// An output of TMing a HDR image
        /// 61 float params. Only 20 are meaningful for us right now (cf. TMProcessor.SaveParamsToBuffer)
        /// array can be null
        /// </summary>
        public float[] ToneMappingSettings
        {
            get { return this.toneMappingSettings; }
            set { this.toneMappingSettings = value; }
        }

        /// <summary>
        /// Reads or sets the pixel dimension {Min, Max, Average} info
        /// </summary>
        public float[] PixelDimensions
        {
            get { return new float[] {this.pixelMin, this.pixelMax, this.pixelAverage}; }
            set { this.pixelMin = value[0]; this.pixelMax = value[1]; this.pixelAverage = value[2]; }
        }

        /// <summary>
        /// Do we have a buffer?
        /// </summary>
        public bool HasBuffer
        {
            get { return this.ImageBuffer != null; }
        }

        /// <summary>
        /// Format is NOT that HDR supports BPS besides 32, SAVE_AS might be less restrictive
        /// </summary>
        public bool IsHdr
        {
            get { return (this.ImageFormat == EImageFormatType.HDR) || (this.ImageFormat == EImageFormatType.EXR)
                                                              || (this.ImageFormat == EImageFormatType.TIFF32)
                                                              || (this.ImageFormat == EImageFormatType.PSD32)
                                                              || (this.ImageFormat == EImageFormatType.RAW_FLOAT); }
        }

        /// <summary>
        /// Returns if it is possible to tone map this image.
        /// </summary>
        public bool IsToneMappable
        {
            get { return this.BitsPerSample == 32 || this.BitsPerSample == 16 || this.BitsPerSample == 8; }
        }

        /// <summary>
        /// Format is that we SUPPOSED TO be able to save this file with
        /// Get format + same bps
        /// </summary>
        public bool IsLdr
        {
            get { return !this.IsHdr; }
        }

        public bool IsPseudoHdr
        {
            get { return this.ImageFormat == EImageFormatType.RAW; }
        }

        public bool IsRaw
        {
            get { return this.ImageFormat == EImageFormatType.RAW; }
        }

        public bool IsPureHdr
        {
            get { return this.IsHdr && !this.IsPseudoHdr; }
        }

        /// <summary>
        /// Returns true if the image is vertical.
        /// </summary>
        public bool IsVertical
        {
            get { return this.Height > this.Width; }
        }

        /// <summary>
        /// Returns true if the image is horizontal.
        /// </summary>
        public bool IsHorizontal
        {
            get { return !this.IsVertical; }
        }

        /// <summary>
        /// Aspect ratio
        /// </summary>
        public float AspectRatio
        {
            get {
                // Only the width is checked, so a zero height with a positive width divides by
                // zero and gives infinity.
                return this.Width > 0 ? (float)this.Width / this.Height : 0;
            }
        }

        public float InvertAspectRatio
        {
            get
            {
                float ar = this.AspectRatio;
                return (ar > 0) ? 1 / ar : 0;
            }
        }

        /// <summary>
        /// Trigger a quick level raw conversion: half-size image
        /// </summary>
        public bool IsLowQualityRaw { get { return this.lowQuality; } set { this.lowQuality = value; } }

        /// <summary>
        /// Don't don any processing in LibRaw
        /// </summary>
        public bool LoadRAWWithoutGammaCorrection { get; set; }

        /// <summary>
        /// Highlight recovery is used for raw images that are not part of a global buffer
        /// </summary>
        public bool RAWHighlightRecovery { get { return this.GlobalIndex < 0 && this.IsRaw; } }

        /// <summary>
        /// return median pixel value of image
        ///
        ///	Call photo.SetWorkingCopy() before this method
        /// to obtain the correct pixel median of the actual photo data
        /// rather than the default image buffer.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int ImageMedian {
            get {
                //Median value is a 3 channel color representation
                return InteropWrapper.GetImageMedian(1, w, h, this.RowStride, this.spp, this.bps, this.ImageBuffer)[0];
            } 
        }

        /// <summary>
        /// number of megapixels
        /// </summary>
        public int MegaPixels
        {
            get
            {
                // The product is computed in 64 bits to avoid overflow. The result is truncated,
                // so 5999x4000 gives 23.
                return (int)((Int64)this.Width * this.Height / 1000000);
            }
        }

        public bool IsLargeFile
        {
            get { return false; }
        }

        /// <summary>
        /// HDR 32Bits?
        /// HDR 16 Bits?
        /// Normal LDR
        /// used to restrict some operation
        /// </summary>
        public EHdrDocumentType DocumentType
        {
            get
            {
                // Any depth other than 16 or 32 counts as LDR.
                return (this.BitsPerSample == 32)?
                    EHdrDocumentType.hdr32:(this.BitsPerSample == 16 ?
                       EHdrDocumentType.hdr16 : EHdrDocumentType.ldr);
            }
        }

        /// <summary>
        /// gets the histogram, defined for HDR photos only
        /// Hopefully saves time!
        /// </summary>
        public int[] Histogram
        {
            get { return this.histogram; }
        }

        /// <summary>
        /// in open image method load tiffs and psds which have 16 bits as 8 bits
        /// </summary>
        public bool Load16As8
        {
            get { return this.load16As8; }
            set { this.load16As8 = value; }
        }

        /// <summary>
        /// Boolean, set after noise was reduced. Note that EditViewer does a new load buffer
        /// and then resets this to false
        /// </summary>
        public bool NoiseHasBeenReduced { get { return this.denoised; } }

        /// <summary>
        /// Boolean, set after CA was reduced. Note that EditViewer does a new load buffer
        /// and then resets this to false
        /// </summary>
        public bool CAReductionHasBeenApplied { get { return this.caReduced; } }

        /// <summary>
        /// Used for images like raw, big Exrs, that require notification during load to keep the app
        /// Informed of their progress
        /// </summary>
        public ProgressNotifier NotifierForProgress { get { return this.progNotifier; } set { this.progNotifier = value; } }

        /// <summary>
        /// Size of the part of the picture to circumscribe for alignment
        /// Should be set before histogram is created. Shouldn't be set after align
        /// </summary>
        public Size BoundedSize { get { return this.boundedSize; } set { this.boundedSize = value; } }

        /// <summary>
        /// Tone mapping method, will be 12 if the image is an hdr float, or be one of the 6 methods
        /// </summary>
        public int ProcessingMethod { get { return this.processingMethod; } set { this.processingMethod = value; } }

        /// <summary>
        /// Buffer allocated by us containing this image's Extensible metadata platform XML data, if any
        /// </summary>
        public byte[] XmpData { get { return this.xmpData; } set { this.xmpData = value; } }

        /// <summary>
        /// size of the buffer allocated by us for XmpData
        /// </summary>
        public int XmpLen { get { return this.xmpLen; } set { this.xmpLen = value; } }

        /// <summary>
        /// Allocated buffer containing lens info for this image
        /// </summary>
        public byte[] LensInfo { get { return this.lensInfo; } set { this.lensInfo = value; } }

        public string LensInfoString
        {
            get { return MiscUtils.GetStringFromArrayOfChar8(lensInfo); }
        }

        public bool RawConvertFillsRowStride { get { return this.fillRawsRowStride; } set { this.fillRawsRowStride = value; } }

        //CONSTRUCTORS
        /// <summary>
        /// Constructor 1 - Create empty photos. Image buffer is NOT created
        /// </summary>
        public PhotoImage(int w, int h, int spp, int bps,
                            EImageFormatType format, EPhotoImageType type) {
            this.w = w;
            this.h = h;
            this.spp = spp;
            this.bps = bps;
            this.imageFormat = format;
            this.pType = type;
        }

        ///<sumary>
        /// Constructor 1 - Create empty photos. Image buffer is NOT created
        /// File format is the default for the bps
        ///</sumary>
        public PhotoImage(int w, int h, int spp, int bps)
            : this(w, h, spp, bps, bps == 8 ? EImageFormatType.JPEG : EImageFormatType.TIFF8, 
                   EPhotoImageType.Source) { }
        
        ///<sumary>
        ///Constructor 3 - copy parameters of an existing image
        ///</sumary>
        public PhotoImage(PhotoImage srcImage) 
            : this(srcImage.Width, srcImage.Height, srcImage.SamplesPerPixel, srcImage.BitsPerSample,
                   srcImage.ImageFormat, srcImage.PhotoType) { } 
        
        ///<sumary>
        /// Constructor 2
        /// Works for ALL images, create the buffer
        /// Get dots per inch, width, height, spp and bps
        ///<!--Open image file given:Set all details for this photo obj ie M, N, Samples and Set D and BPS -->
        ///<param name="photoFileName"> Full file name of the photo to open</param> 
        ///</sumary>
        public PhotoImage(string photoFileName, bool loadBuffer)
        {
            this.pType = EPhotoImageType.Source;
            this.photoFileName = photoFileName;
            // The file information is read before any buffer, because the loaders depend on the
            // size, sample count and format set by SetFileInfo.
            MiscUtils.TraceMsg("About to load image {0}", this.photoFileName);
            SetFileInfo();
            MiscUtils.TraceMsg("Info looaded for {0}", this.photoFileName);
            if (loadBuffer) LoadBuffer();
            MiscUtils.TraceMsg("PhotoImage {0} loaded", this.photoFileName);
        }//Constructor Photo

        public PhotoImage(string photoFileName) : this(photoFileName, true) { }

        /// <summary>
        /// Create an image from a shared memory mapping, with an optional ICC profile mapping
        /// </summary>
        public static PhotoImage CreateFromSharedMemory(int w, int h, int spp, int bps, int rowStride,
                        string mappingName, int iccProfileSize, string iccMappingName)
        {
            // The mapping size is the caller's row stride times the height times the bytes per
            // sample. For example, stride 3000 with 2000 rows at 16 bits is 12,000,000 bytes.
            Int64 bufSize = (Int64)rowStride * h * (bps >> 3);
            PhotoImage newPhoto = new PhotoImage(w, h, spp, bps, EImageFormatType.UNKNOWN, EPhotoImageType.Source);

            if (bps == 32)
            {
                // 32-bit data is used in place from the mapping, so the mapping must outlive this
                // image. Other depths are copied out, and the caller may close the mapping.
                newPhoto.ImageBuffer = PBuffer.MakeExternalBuffer(bufSize, mappingName);
                newPhoto.ImageFormat = EImageFormatType.HDR;
                newPhoto.SetHdrPixelDimensions();
                newPhoto.SetHdrHistogram();
            }
            else
            {//we must copy from shared memory, caller will dispose it
                PBuffer outBuf = MemoryManager.AllocMem(h * newPhoto.RowStride * (bps >> 3));
                using (PBuffer inBuf = PBuffer.MakeExternalBuffer(bufSize, mappingName))
                    // SM not available for Photoshop 32 bit plugin.  PM64 is running this code when running the 32 bit plugin.
                    InteropPM.copyAndConvertImageRows(w, h, rowStride, newPhoto.RowStride, spp, bps, 0, inBuf, outBuf);
                newPhoto.ImageBuffer = outBuf;
            }

            if (iccMappingName != null)
                using (PBuffer icc = PBuffer.MakeExternalBuffer(iccProfileSize, iccMappingName))
                {
                    // The ICC profile is copied into a managed array, so the mapping can be closed
                    // after this block.
                    newPhoto.iccProfile = icc.GetByteArray();
                    newPhoto.profileLen = newPhoto.iccProfile.Length;
                }

            return newPhoto;
        }

        /// <summary>
        /// Loads the image from disk.
        /// </summary>
        public void LoadBuffer(bool isBatch, int nbImages)
        {
            // Clear the previous photo from memory
            MemoryManager.ClearMemAddressSpace();

            //Store where buffer was allocated: we may want to or not use shared memory
            isBufferFlat = isBatch;
            // The in-memory format starts out as the file format. It is read through RealFormat
            // only while a buffer exists.
            realType = imageFormat;

            //Load the buffer
            MiscUtils.TraceMsg("About to load buff w={0}, h={1}, spp={2} bps={3}",
                    Width, Height, SamplesPerPixel, BitsPerSample);
            switch (imageFormat)
            {
                case EImageFormatType.BMP:
                    ImportFromBmp(isBatch);
                    break;
                case EImageFormatType.EXR:
                    ImportFromExr();
                    break;
                case EImageFormatType.HDR:
                    ImportFromHdr();
                    break;
                case EImageFormatType.JPEG:
                    ImportFromJpeg(isBatch);
                    break;
                case EImageFormatType.PSD16:
                case EImageFormatType.PSD32:
                    ImportFromPsd(isBatch);
                    break;
                case EImageFormatType.RAW:
                case EImageFormatType.RAW_FLOAT:
                    ImportFromRaw(isBatch);
                    break;
                case EImageFormatType.TIFF8:
                    ImportFromTiff(isBatch);
                    break;
                case EImageFormatType.TIFF32:
                    ImportFromTif32();
                    break;
            }//switch
        }

        public void LoadBuffer(bool isBatch)
        {
            LoadBuffer(isBatch, 1);
        }

        /// <summary>
        /// Load and Buffer with complete info
        /// </summary>

        public void LoadBuffer()
        {
            LoadBuffer(false);
        }

        /// <summary>
        /// GetImageBufferSize.
        /// returns the number of bytes of memory required to store the image being manipulated (this.ImageBuffer).  Width, height, bits per pixel, rowStride
        /// must all be accurate.
        /// </summary>
        /// <param name="isBatch">if isBatch is true, the image is a preview or don´t have a row
        /// padding in memory.
        /// If isBatch is false the image has its entire bitmap (including row padding) contained in memory.
        /// </param>
        /// <returns>The number of bytes</returns>
        public Int64 GetImageBufferSize(bool isBatch)
        {
            return PhotomatixLib.GetImageBufferSize(isBatch, this.Width, this.h, this.RowStride,
                                                    this.SamplesPerPixel, this.BytesPerPixel);
        }

        //Call HDR version if this is an HDR. Calling LDR lib fn will crash
        public Int64 GetImageBufferSize()
        {
            return GetImageBufferSize(true);
        }

        public Int64 GetBoundedImageBufferSize(bool isBatch)
        {
            // A non-empty BoundedSize replaces the full dimensions when slot sizes are computed.
            // The row stride still comes from the full width.
            return PhotomatixLib.GetImageBufferSize(isBatch,
                this.boundedSize != Size.Empty ? this.boundedSize.Width : this.Width,
                this.boundedSize != Size.Empty ? this.boundedSize.Height : this.Height, this.RowStride,
                                                    this.SamplesPerPixel, this.BytesPerPixel);
        }

        public Int64 GetBoundedImageBufferSize()
        {
            return GetBoundedImageBufferSize(true);
        }

        private void ImportFromJpeg(bool isBatch)
        {
            // In batch mode the decoded image is written into slot GlobalIndex of the shared
            // buffer, and this image allocates nothing itself.
            if (GlobalIndex >= 0)
            {
                Int64 offset = GlobalIndex * this.GetBoundedImageBufferSize(isBatch);
                InteropWrapper.ReadJpegFile(isBatch, this.photoFileName, this.w, this.h, this.RowStride, this.spp,
                                GlobalImageBuffer, offset);
            }
            else
            {
                if (this.HasBuffer) this.RemoveBuffer();
                this.bufImage = InteropWrapper.ReadJpegFile(isBatch, this.photoFileName, this.w, this.h, this.RowStride, this.spp);
                //rotate if need be: use gd
                Boolean needRotate = this.flip == 5 || this.flip == 6; //5->to left, 6->to right
                // EXIF flip 5 turns the image 270 degrees and flip 6 turns it 90 degrees. Width
                // and height are swapped to match.
                if (needRotate)
                {
                    this.ImageBuffer = InteropWrapper.GetRotatedLdr(this, this.flip == 5 ? 270 : 90);
                    this.Size = new Size(this.Height, this.Width);
                }
                // Grayscale JPEGs are expanded to 3-channel RGB. Rows are first packed to width,
                // then copied into RGB, then padded back to RowStride.
                if (this.bufImage != null && this.spp == 1)
                {//Need to transform into RGB (easier)
                    //step 1 re-arrange buffer: we need width*samples, and not row stride
                    int rowsStride = PhotomatixLib.CalcRowStride(this.Width, this.spp);
                    int w4 = this.Width * this.info.SamplesPerPixel;
                    // Repacking is needed only when the width is not already aligned. For example,
                    // width 1001 gives a packed row of 1001 against a stride of 1004.
                    if (w4 != rowsStride)
                    {//no alignment 
                        PBuffer newBuffer = MemoryManager.AllocMem((Int64)w4 * this.Height);
                        InteropPM.copyAndConvertImageRows(this.w, this.h, rowsStride, w4, this.spp, 8,
                                        0, this.bufImage, newBuffer);
                        this.ImageBuffer = newBuffer;
                    }
                    //step 2: transform into RGB
                    int rowStrideRGB = this.Width * 3;
                    PBuffer rgbBuf = MemoryManager.AllocOptimal((Int64)rowStrideRGB * this.Height, false);
                    InteropPM.CropAndMoveImage(this.bufImage, rgbBuf, this.w, this.h, this.Width, this.Height, 0, 0, //from to
                                this.BitsPerSample, this.BitsPerSample, this.SamplesPerPixel, 3); //-->RGB
                    this.SamplesPerPixel = 3;
                    this.ImageBuffer = rgbBuf;
                    //step 3: rearrange
                    rowsStride = this.Width * this.spp;
                    w4 = PhotomatixLib.CalcRowStride(this.Width, this.spp);
                    if (w4 != rowsStride)
                    {//no alignment 
                        PBuffer newBuffer = MemoryManager.AllocMem((Int64)w4 * this.Height);
                        InteropPM.copyAndConvertImageRows(this.w, this.h, rowsStride, w4, this.spp, 8,
                                        0, this.bufImage, newBuffer);
                        this.ImageBuffer = newBuffer;
                    }
                }
            }
        }

        private void ImportFromTiff(bool isBatch)
        {
            //TIFFReadEncodedStrip returns -1 (TIFF_ERROR) in case of error, or the number of bytes
            //read. So for Tiff profile the actual number of samples per pixel <= 4
            if (this.spp == 4 || this.spp == 2) spp--; //RGBA or grayA
            if (GlobalIndex >= 0)
            {
                Int64 offset = GlobalIndex * this.GetBoundedImageBufferSize(isBatch);
                // When 16-bit files are reduced to 8 bits, each slot holds half the bytes, so the
                // 16-bit offset is halved.
                if (Load16As8) offset = offset / 2;
                InteropWrapper.ReadTiffFile(isBatch, this.FileName, this.w, this.h, this.RowStride, this.spp, this.BytesPerPixel,
                                GlobalImageBuffer, offset);
            }
            else
            {
                if (this.HasBuffer) this.RemoveBuffer();
                this.bufImage = InteropWrapper.ReadTiffFile(isBatch, this.FileName, this.w, this.h, this.RowStride, this.spp, this.BytesPerPixel);
            }
            // The reduction runs in place, on the global buffer at this image's slot or on its own buffer.
            if (Load16As8) ReduceBitDepth(isBatch, 8, this.bufImage); //only done for Loaded images: able show them flawlessly
        }

        private void ImportFromPsd(bool isBatch)
        {
            if (this.spp == 4 || this.spp == 2) spp--; //RGBA or grayA
            if (GlobalIndex >= 0)
            {
                Int64 offset = GlobalIndex * this.GetBoundedImageBufferSize(isBatch);
                if (Load16As8) offset = offset / 2;
                InteropWrapper.ReadPsdFile(isBatch, !isBatch, this.photoFileName, this.Info, this.RowStride, GlobalImageBuffer, offset);
            }
            else
            {
                if (this.HasBuffer) this.RemoveBuffer();
                this.bufImage = InteropWrapper.ReadPsdFile(isBatch, !isBatch, this.photoFileName, this.Info, this.RowStride);
            }
            if (this.imageFormat == EImageFormatType.PSD16)
            {
                if (Load16As8) ReduceBitDepth(isBatch, 8, this.bufImage); //only done for Loaded images: able show them flawlessly
            }
            else
            {
                SetHdrPixelDimensions();
                SetHdrHistogram();
            }
        }

        private void ImportFromBmp(bool isBatch)
        {
            throw new NotImplementedException("Loading from BMP is no longer supported");
        }

        private void ImportFromHdr()
        {
            if (this.HasBuffer) this.RemoveBuffer();
            this.ImageBuffer = InteropWrapper.GetHdrImage(this.FileName, this.w, Height);
            //foreach val, copy to forms class. Also get hisogram
            SetHdrPixelDimensions();
            SetHdrHistogram();

            this.inToOutMatrix = new float[10];
            int ret;
            float[] rgbToTordm = new float[10];
            // A conversion matrix is computed only when the file gave colour coordinates with a
            // positive first value.
            if (this.rgbwCoords != null && this.rgbwCoords[0] > 0)
            {
                ret = InteropPM.GetRgbwToMatrix(this.rgbwCoords, rgbToTordm);
                if (ret > 0)
                    ret = InteropPM.GetInToOutMatrix(rgbToTordm, this.inToOutMatrix);
            }
            // Slot 0 is reset to 0 whatever the calls above returned.
            this.inToOutMatrix[0] = 0;
        }

        private void ImportFromExr()
        {
            if (this.HasBuffer) this.RemoveBuffer();
            this.bufImage = MemoryManager.AllocOptimal((Int64)this.Width * this.Height * 4, false);
            this.PixelDimensions = InteropWrapper.GetExrPixelDimensionsAndBuffer(this.FileName, this.ImageBuffer);
            this.SetHdrHistogram();
        }

        private void ImportFromTif32()
        {
            if (this.HasBuffer) this.RemoveBuffer();
            
            int ret;
            float[] min = new float[1];
            float[] max = new float[1];
            float[] ave = new float[1];
            PBuffer tempBuffer = null;
            int[] offsets = new int[20];
	        //File name is in unicode and not accepted in char*. TIFFOpen in FloatingPointTiff2Rgbe is not supported in Mac
            InteropPM.GetTiffInfoMac(this.FileName, offsets);
            try
            {
                // The RGBE result uses 4 bytes per pixel. The buffer is freed only if the read
                // fails.
                tempBuffer = MemoryManager.AllocOptimal(this.Width * this.Height * 4, false);
                ret = InteropPM.FloatingPointTiff2Rgbe(this.FileName, offsets, min, max, ave, tempBuffer);
                if (ret < 0)
                    throw new CantOpenHdrException(ret, CantOpenHdrException.ExceptionLocation.LOADING_FROM_DISK);
            }
            catch (Exception)
            { //just dispose of buffer, let upstream code know about problems
                if (tempBuffer != null) tempBuffer.Dispose();
                throw;
            }

            this.ImageBuffer = tempBuffer;
            this.PixelMin = min[0];
            this.PixelMax = max[0];
            this.PixelAverage = ave[0];
            SetHdrHistogram();
        }

        public PBuffer GetRawBuffer(bool isBatch, int conversionType, int outColorSpace, int colorTemperature)
        {

            System.DateTime staart = System.DateTime.Now;
            PBuffer outBuf = null;
            try
            {
                if (GlobalIndex >= 0)
                {
                    // Get image data from Global Image Buffer
                    Int64 offset = GlobalIndex * this.GetBoundedImageBufferSize(true);
                    if (Load16As8) offset = offset / 2;
                    MiscUtils.TraceMsg("<*<*<*<*<*Raw Start Offset is: {0} ({1})>*>*>*>*>*", offset, GlobalIndex);
                    InteropWrapper.RawConvert(this.FileName, conversionType,
                                            this.RAWHighlightRecovery,
                                            outColorSpace, colorTemperature, this.info.InfoBuffer, 0, !isBatch,
                        // Get original image colors (no gamma correction) if requested. Otherwise use standard correction.
                                                                    this.LoadRAWWithoutGammaCorrection ? false : true,
                                            this.GlobalImageBuffer, offset);
                }
                else
                {
                    // Get data from separate memory image 
                    Int64 bufSize = Math.Max((Int64)this.info.XResolution * this.info.YResolution * 4 * 2,
                                            (Int64)this.info.Width * this.info.Height * 4 * 2);
                    outBuf = MemoryManager.AllocOptimal(bufSize, false);
                    // Clone info buffer to avoid modifying the original
                    int[] newInfoBuffer = new int[this.info.InfoBuffer.Length];
                    Array.Copy(this.info.InfoBuffer, newInfoBuffer, newInfoBuffer.Length);
                    // The conversion writes back into its info array, so it works on a copy with
                    // slots 6 to 8 cleared. Only scaling, width and height are copied back.
                    newInfoBuffer[8] = newInfoBuffer[6] = newInfoBuffer[7] = 0; // Uncorrupt
                    InteropWrapper.RawConvert(this.FileName, conversionType,  
                                            this.RAWHighlightRecovery,
                                            outColorSpace, colorTemperature, newInfoBuffer, 0, 
                                            !isBatch, // Make sure pipeline stops if display only
                        // Get original image colors (no gamma correction) if requested. Otherwise use standard correction.
                                            this.LoadRAWWithoutGammaCorrection? false : true,
                                            outBuf, 0);
                    ImageInfo tmp = new ImageInfo(newInfoBuffer, 0, EImageFormatType.RAW, null);
                    this.info.RawColorScalingNoHL = tmp.RawColorScalingNoHL;
                    this.info.Width = tmp.Width;
                    this.info.Height = tmp.Height;
                }
                //this should be correct handling of info.width and height
                this.Width = this.info.Width;
                this.Height = this.info.Height;
                RawColorScalingNoHL = info.RawColorScalingNoHL;
                MiscUtils.TraceMsg("Raw conversion took: {0}", (DateTime.Now - staart).TotalMilliseconds);
                if (Load16As8) ReduceBitDepth(true, 8, outBuf);
                // Raw output rows are packed at width*spp. When the width is not a multiple of 4,
                // the rows are spread out to RowStride in place. This applies only to private
                // buffers.
                if (this.ImageFormat == EImageFormatType.RAW && GlobalIndex < 0 && 
                        RawConvertFillsRowStride && this.Width % 4 != 0)
                        PhotomatixLib.FillRowStride(this.Width, this.Height, this.SamplesPerPixel, this.bps,
                        this.Width * this.SamplesPerPixel, this.RowStride, outBuf);
            }
            catch (Exception) { 
                // On failure the private buffer is freed before rethrowing. Global-buffer writes
                // allocate nothing here.
                if (outBuf != null) outBuf.Dispose();
                throw;
            }
            return outBuf;
        }

        public PBuffer GetRawBuffer(bool isBatch, int conversionType)
        {
            return GetRawBuffer(isBatch, conversionType, (int)this.OutputColorSpace, this.ColorTemperature);
        }

        public PBuffer GetRawBuffer(bool isBatch)
        {
            EDemosaicingQuality demosaicingType = this.IsLowQualityRaw ? EDemosaicingQuality.DCBI :
                                                                        RegistryAccess.DemosaicingQuality;
            return GetRawBuffer(isBatch, (int)demosaicingType);
        }

        /// <summary>
        /// Set default color profile if necessary
        /// </summary>
        public void SetDefaultColorProfile()
        {
            MiscUtils.TraceMsg("*PFN* In SetDefaultColorProfile");
            byte[] iccBuffer = PhotomatixLib.GetColorProfileBuffer(RegistryAccess.DefaultColorProfile);
            if(iccBuffer != null && iccBuffer.Length > 0)   // Add profile the the image
            {
                IccProfile = iccBuffer;
                ProfileLen = iccBuffer.Length;
                MiscUtils.TraceMsg("*PFN* Loaded Profile:\n{0}", MiscUtils.DumpArray(IccProfile));
            }
            MiscUtils.TraceMsg("*PFN* Out of SetDefaultColorProfile");
        }

        /// <summary>
        /// if > 0 we should rotate the image after loading
        /// </summary>
        public int RotateByAngleAfterLoading { get; set; }

        /// <summary>
        /// Import from raw requires quite a number of params: bps, info buffer, colorScaling, gamma, flip, RgbwCoords, conversionLevel and maxThreads
        /// also exif info, icc profile
        /// </summary>
        private void ImportFromRaw(bool isBatch)
        {
            // Any system error during raw import is rethrown as a raw loading error, with the
            // original kept as its inner exception.
            try
            {
                //get the default color temperature
                this.ColorTemperature = RegistryAccess.DefaultWhiteBalance == -2 ?
                           RegistryAccess.DefaultWhiteBalanceCustomTemperature :
                           RegistryAccess.DefaultWhiteBalance;
                this.OutputColorSpace = RegistryAccess.DefaultColorProfile;

                EDemosaicingQuality demosaicingType = this.IsLowQualityRaw ? EDemosaicingQuality.DCBI :
                                                                             RegistryAccess.DemosaicingQuality;
                Int32 conversionType = (int)demosaicingType; MiscUtils.TraceMsg("Before gcpb");
                //test for default color space->fill the ICC array if so
                //If null assume that the new creation has all been setup for us
                if (this.info != null) SetDefaultColorProfile();
                
                int localFlip = this.Flip;
                Boolean needRotate = localFlip == 5 || localFlip == 6; //5->to left, 6->to right
                MiscUtils.TraceMsg("Before Get Raw Buff");

                // Initialize Info from the image file
                this.info = PhotomatixLib.GetImageFileInfo(this.FileName, this.ImageFormat);
                this.LensInfo = this.Info.ExifInfo.LensInfo;

                // Verify that we are not trying to load a non-raw DNG in non-Adobe format
                if(imageFormat == EImageFormatType.RAW && info.IsNonRawDNG && this.LoadRAWWithoutGammaCorrection &&
                                this.info.BitsPerSample == 8)
                    // BitsPerSample = 8 corrected after conversion to 16-bit output
                    this.BitsPerSample = this.info.BitsPerSample = 16;
                //load buffer as requested
                this.ImageBuffer = GetRawBuffer(isBatch);

                if (needRotate)
                {
                    this.ImageBuffer = InteropWrapper.GetRotatedLdr(this, localFlip == 5 ? 270 : 90);
                    this.Size = new Size(this.Height, this.Width);
                }
                //START APPLY POST PROCESSING TO DCRAW IMAGES
                if (this.ImageFormat == EImageFormatType.RAW)
                {
                    //apply gamma correction if need be: only for 16 bit stuff
                    // Apply gamma correction for standard converted files and do nothing for RAW_FLOAT files
                    // i.e. do not encode the RAW_FLOAT files (that's what RAW_FLOAT means)
                    // Also do not do if user specifies not to do so.
                    // Only if either corrections must happen
                    if (LoadRAWWithoutGammaCorrection &&
                        (RegistryAccess.RawCorrectCA || (int)RegistryAccess.RawReduceNoise != -1))
                        InteropPM.adjustImageLevels(RegistryAccess.NumberOfProcessorsToUse, this.Width, 
                            this.Height, SamplesPerPixel, 1, 1, RowStride, RowStride, BitsPerSample, BitsPerSample,
                            1.0f, 0, 100, 2.2f, 100, this.ImageBuffer, ImageBuffer);


                    //apply CA: after size if modified (only if requested:call the class's implementation,
                    //after all it is applied to the real file BUFFER--not necessarily the total buffer)
                    if (RegistryAccess.RawCorrectCA) {
                        if (this.progNotifier != null)
                            this.progNotifier.SetProgress(LocalText.TextTxtReduceCA, 0, 1);
                        // CA is reduced before noise reduction, as the later comment requires. The
                        // buffer is treated as 16-bit here.
                        this.ReduceCA(16);
                    }


                    //NR if requested (do this one after the CA)
                    if ((int)RegistryAccess.RawReduceNoise != -1) {
                        if (this.progNotifier != null)
                            this.progNotifier.SetProgress(LocalText.TextTxtReduceNoise, 0, 1);
                        this.ReduceNoise2(RegistryAccess.RawReduceNoiseStrenth / 100.0f);
                    }

                    // Revert to original space for sRGB
                    if (LoadRAWWithoutGammaCorrection &&
                        (RegistryAccess.RawCorrectCA || (int)RegistryAccess.RawReduceNoise != -1))
                        InteropPM.adjustImageLevels(RegistryAccess.NumberOfProcessorsToUse, this.Width, 
                            this.Height, SamplesPerPixel, 1, 1, RowStride, RowStride, BitsPerSample, BitsPerSample,
                            1.0f, 0, 100, .4545454f, 100, this.ImageBuffer, ImageBuffer);

                    //must do the scaling after everything which can manipulate the raw image
                    //need to use the full image buffer to extract colors and twiddle pixel values
                    //don't do this for DNGs that fake the raw with an ICC profile or other adjustments
                    if (!this.info.IsNonRawDNG) InteropWrapper.EnhanceRawConvertedImage(RegistryAccess.NumberOfProcessorsToUse, this.w,
                        this.h, this.RowStride, this.BitsPerSample, this.RawColorScalingNoHL,
                        2.2f, this.ImageBuffer, 0);

                    //handle LensCorrection AFTER all the rest of the processing
                    if (this.LensCorrectionIndex != -1)
                    {
                        if (this.progNotifier != null)
                            this.progNotifier.SetProgress(LocalText.TextTxtLensCorrection, 0, 1);
                        LensCorrection(
                                    isBatch, this.LensCorrectionIndex);
                    }
                }
                else if (imageFormat == EImageFormatType.RAW_FLOAT)
                {
                    SetHdrPixelDimensions();
                    SetHdrHistogram();
                }
                //END APPLY POST PROCESSING TO DCRAW IMAGES
            }
            catch (SystemException sx)
            {
                CantOpenImageException cx = new CantOpenImageException(CantOpenImageException.ELoadingImageError.RAW,
                                                sx);
                throw cx;
            }
          }

        /// <summary>
        /// Get a low quality version of a raw image, half the size, no demosaicing (1/4 r + 2/4 g + 1/4 b)
        /// The Scaling factors have also been removed, so it should correspond to no tone mapping at all
        /// 8 bits per channel.
        /// Used in the thumbnail and EditViewer.
        /// </summary>
        public static PhotoImage GetLowQualityRaw(string fileName)
        {
            PhotoImage rawPhoto = new PhotoImage(fileName, false); //don't load the buffer
            rawPhoto.IsLowQualityRaw = true;
            rawPhoto.LoadBuffer(); //now do it'
            return rawPhoto;
        }

        public void UnFlip(int flipAngle)
        {
            System.DateTime staart = System.DateTime.Now;
            // Rotation happens only for images in the global buffer. Other images are left
            // untouched.
            if (GlobalIndex >= 0)
            {
                Int64 offset = GlobalIndex * this.GetBoundedImageBufferSize(true);
                int origBps = this.BitsPerSample;
                // The scratch buffer holds one unpadded image slot at the current depth, so the
                // rotated result can be copied back over it.
                Int64 bufSize = (Int64)this.Width * this.Height * this.SamplesPerPixel * (origBps >> 3);
                PBuffer scratchBuf = MemoryManager.AllocMem(bufSize,false);
                try
                {
                    if (scratchBuf != null)
                    {
                        int ret = InteropPM.pm_rotate(flipAngle, this.Width, this.Height,
                                                SamplesPerPixel, origBps, GlobalImageBuffer, offset,
                                                scratchBuf, 0);
                        if (ret > 0)
                        {
                            InteropPM.CopyMem(scratchBuf, 0, bufSize, GlobalImageBuffer, offset);
                        }
                    }
                    // Width and height are swapped even when rotation failed or no scratch buffer
                    // was allocated.
                    this.Size = new Size(this.Height, this.Width);
                }
                finally
                {
                    MemoryManager.FreeMem(scratchBuf);
                }
    
                MiscUtils.TraceMsg("Unflip took: {0}", System.DateTime.Now - staart);
            }
        }

        /// <summary>
        /// Import from unknown, problematic files
        /// </summary>     
        private void ImportFromUnknown()
        {
            throw new UknownFileTypeException(LocalText.TextMsgErrBadFileType);
        }

        /// <summary>
        /// return an 72 int32 ar ray describing the info needed to save
        /// a photo. Caller is reponsible for putting more details into
        /// the array
        /// </summary>
        private int[] GetSaveInfoBuffer()
        {
            // Layout: [0..3] are w, h, spp and bps; [4,5] are the dpi; [6] is the profile length;
            // [7] is the force-8-bit flag; [10] is the orientation. Other slots stay 0 for the
            // caller to fill.
            int[] outInfo = new int[72];
            outInfo[0] = this.w;
            outInfo[1] = this.h;
            outInfo[2] = this.spp;
            outInfo[3] = this.bps;
            if (bpsSave == 8) outInfo[3] = bpsSave;
            // Resolutions below 72 are replaced with 300, and the field itself is updated.
            if (this.dpi < 72) this.dpi = 300;

            outInfo[4] = this.dpi;
            outInfo[5] = this.dpi;
            outInfo[6] = this.ProfileLen;
            outInfo[7] = 0;
            if (this.bpsSave == 8)
                outInfo[7] = 1; //force 8 bit output
            outInfo[10] = this.orientation;

            return outInfo;
        }

        private float[] GetToneMappingSettings()
        {
            if (this.ToneMappingSettings != null)
                return ToneMappingSettings;
            else {
                float[] tmp = new float[61];
                return tmp;
            }
        }

        /// <summary>
        /// change save BPS from 8 to 16. Useful for recycled images
        /// </summary>
        public void ResetSaveTo16()
        {
            this.bpsSave = 16;
        }

        /// <summary>
        /// change save BPS from 16 to 8. Useful for recycled images used to SAVE as 8
        /// </summary>
        public void From16To8()
        {
            this.bpsSave = 8;
        }

        /// <summary>
        /// Add an IPTC keyword to a file
        /// Operation will be done silently on the buffer which will be saved
        /// if you call save when this buffer is present.
        /// But actually altering the source file never happens
        /// </summary>
        private void AddIptcKeyword(String strKeyword)
        {
            // Each keyword needs its text plus 5 bytes of record overhead. The first keyword also
            // needs 7 bytes of block header. For example, the keyword "hdr" on an empty block
            // needs 3+5+7 = 15.
            int neededIptcLen = IptcLen + 5 + strKeyword.Length;
            if (IptcLen == 0)
                neededIptcLen += 7; //needed extra data--7 for TIFF, JPG will harmlessly have 9 in  buf
            byte[] iptc = InteropWrapper.AddIptcKeyword(this.iptcBuffer, this.iptcLen, neededIptcLen, strKeyword);

            if (iptc != null)
            {
                IptcBuffer = iptc; IptcLen = neededIptcLen;
                keywordAdded++;
            }
        }

       
        private byte[] WriteThumb()
        {
            Bitmap bmp = GetPreview(160, 160);
            
            //no error thrown if generation fails
            MemoryStream iMS = new MemoryStream(20000);
            bmp.Save(iMS, System.Drawing.Imaging.ImageFormat.Jpeg);
            long len = iMS.Position;
            byte[] outArr = new byte[len];
            iMS.Position = 0;
            iMS.Read(outArr, 0, (int)len);
            return outArr;
        }
        
        private void WriteThumbToDisk(string thumbFileName)
        {
            Bitmap bmp = GetPreview(160, 160);
            bmp.Save(thumbFileName, System.Drawing.Imaging.ImageFormat.Jpeg);
            MiscUtils.TraceMsg("Written thumb file as: {0}", thumbFileName);
        }

        /// <summary>
        /// May1 2007 added to get bad files (big tiffs) working
        /// </summary>
        /// <returns></returns>
        private PhotoImage GetThumbnailFromExiftool()
        {
            String cmd = Path.Combine(RegistryAccess.MainApplicationPath, "exiftool.exe");
            string thumbFile = Path.GetTempPath() + Guid.NewGuid().ToString() + ".jpg";
            int err;
            PhotoImage ret = null;
            err = InteropPM.readThumbnailIntoFile(this.FileName, thumbFile, cmd);
            if (err >= 0)
            {
                // The thumbnail is loaded fully into memory before its temporary file is deleted.
                ret = new PhotoImage(thumbFile);
                File.Delete(thumbFile);
            }

            return ret;
        }

        /// <summary>
        /// May6 2007 used to copy extraneous metadata to the hdr files generated from 16 bits TIFFs
        /// via -TagsFromFile : filename
        /// </summary>
        /// <returns></returns>
        private bool WrapMetaData(bool removeWB)
        {
            // Metadata is copied only when a source file is set and exists. Otherwise this returns
            // false and nothing is written.
            if (this.srcMetaFile != null && File.Exists(this.srcMetaFile))
            { //metadata source file is specified     
                String appAndVersion = String.Format("{0} ({1}-bit)", LocalText.GetApplicationNameWithFullVersion(false), RegistryAccess.RunningPlatformBits);
                
                //1 The file that will receive the tag data is photoFileName	
                //2 The file that will provide the tags (if it contains any) is metafile.FileName//	
                //3 ExifTool
                String exifCmd = Path.Combine(RegistryAccess.MainApplicationPath, "exiftool.exe");

                //4 Thumbnail file to embed
                string thumbFile = Path.Combine(RegistryAccess.TemporaryDirectory, 
                                string.Format("{0}-thumb.{1}", this.ShortFileNameNoExt, PhotomatixConstants.JpegDefaultExtension));
                //5 Backup file for original metadata
                string backupFile = RegistryAccess.GetTemporaryFileName();
                //6 Temp file for thumbnail and metadata
                string tempFile = RegistryAccess.GetTemporaryFileName();

                // These temporary files are registered for cleanup before the external call, so
                // they are removed even if it fails. A thumbnail is only added when it was created
                // here.
                List<string> tempFilesToDelete = new List<string> { backupFile, tempFile };

                //7 embed marker 1 for photomatix present in photo
                //8 embed marker 2. 0 means no thumb change, otherwise change thumb
                if (!File.Exists(thumbFile))
                {
                    this.WriteThumbToDisk(thumbFile);
                    tempFilesToDelete.Add(thumbFile);
                }

                RegistryAccess.AddTemporaryFiles(tempFilesToDelete.ToArray());
                int ret = InteropPM.wrapMetadata(this.srcMetaFile, this.photoFileName, exifCmd,
                                                    thumbFile, backupFile, appAndVersion, 1, removeWB? 1 : 0);
                MiscUtils.TraceMsg("Wrap metadata returned: {0}", ret);
                FileUtils.CleanTempFiles(tempFilesToDelete.ToArray(), true);
                return ret == 0;
            } else
                return false;
        }

        private bool WrapMetaData()
        {
            return WrapMetaData(false);
        }
        /// <summary>
        /// OBSOLETE, May6 2007 Used to copy extraneous metadata to the hdr files generated from 16 bits TIFFs
        /// </summary>
        /// <returns></returns>
        private bool EmbedMetaData()
        {
            if (this.srcMetaFile != null && File.Exists(this.srcMetaFile))
            { //metadata source file is specified
                byte[] thumbPreview = this.WriteThumb();
                int err = 0;
                MiscUtils.TraceMsg("Copy metadata returned: {0}", err);
                return err != 0;
            }
            else
                return false;
        }

        /// <summary>
        /// Save in .jpg format
        /// </summary>
        public bool SaveAsJpeg(int quality)
        {
            MiscUtils.TraceMsg("*PFN* In SaveAsJpeg");
            // The keyword is added only once per image. keywordAdded starts at 0 and
            // AddIptcKeyword increments it.
            if (MiscUtils.StringIsSet(RegistryAccess.TagKeyword) && this.keywordAdded == 0)
                this.AddIptcKeyword(RegistryAccess.TagKeyword);
            //nooooo, horrible artefacts with red....WHY ASK AGAIN AND AGAIN
            if (this.spp>1)
                InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);
            float[] toneMapSettings = GetToneMappingSettings();
            MiscUtils.TraceMsg("tmparams={0}", MiscUtils.DumpArray(toneMapSettings));
            MiscUtils.TraceMsg("*PFN* About to write Jpeg Profile is:\n{0}",MiscUtils.DumpArray(this.IccProfile));
            bool ret = InteropWrapper.WriteJpeg(this.photoFileName, quality, GetSaveInfoBuffer(), this.RowStride,
                            this.IccProfile, this.ExifBuffer, this.GpsBuffer, this.IptcLen, this.IptcBuffer,
                            this.processingMethod, toneMapSettings, this.ImageBuffer) > 0;
            //Restore after support jpeg in HDR: However, we don't yet have an ICC profile transform from ITU709 (sRGB) to
            //what the CRT is
            if (this.spp > 1)
                InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);
            WrapMetaData();
            return ret;
        }

        public bool SaveAsJpeg()
        {
            return SaveAsJpeg(RegistryAccess.JpegQuality);
        }

        /// <summary>
        /// Save as a .tif. Note EXIF data can be saved in the same file, IPTC as well
        /// </summary>
        public bool SaveAsTiff()
        {
            MiscUtils.TraceMsg("In SaveAsTiff, spp={0} fileName={1}", this.spp, this.FileName);

            if (MiscUtils.StringIsSet(RegistryAccess.TagKeyword) && this.keywordAdded == 0)
                this.AddIptcKeyword(RegistryAccess.TagKeyword);
            //nooooo, horrible artefacts with red....WHY ASK AGAIN AND AGAIN
            if (this.spp > 1)
                InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);
            int[] saveBuf = GetSaveInfoBuffer();
            MiscUtils.TraceMsg("save info buf={0}", MiscUtils.DumpArray(saveBuf));
            float[] toneMapSettings = GetToneMappingSettings();
            MiscUtils.TraceMsg("tmparams={0}", MiscUtils.DumpArray(toneMapSettings));
            
            MiscUtils.TraceMsg("tmparams={0}", MiscUtils.DumpArray(toneMapSettings));
            
            // The row length in bytes uses the save depth from slot 3, which is 8 when an 8-bit
            // save is forced.
            bool ret = InteropWrapper.Buf2Tif(this.bufImage, saveBuf, this.RowStride * (saveBuf[3] >> 3),
                        this.IccProfile, this.ExifBuffer, this.GpsBuffer, this.IptcLen,
                        this.IptcBuffer, this.processingMethod, toneMapSettings, this.XmpLen,
                        this.xmpData, this.photoFileName) > 0;
            
            MiscUtils.TraceMsg("After Buf2Tif");
            //Restore after support jpeg in HDR: However, we don't yet have an ICC profile transform from ITU709 (sRGB) to
            //what the CRT is
            if (this.spp > 1)
                InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);
            //platform mess: the reading of metadata fails from CDD and USB disks. Exiftool may then refuse to load all
            //the image file into ram or may report problems on the disk itself
            Boolean isUnusualDrive = false;
            DriveInfo[] theDrives = DriveInfo.GetDrives();
            // The first three characters of the path are taken as the drive root to match against
            // DriveInfo.Name. This assumes a path like "C:\...".
            String requestedDrive = FileName.Substring(0, 3);
            foreach (DriveInfo di in theDrives)
            {
                if (di.Name == requestedDrive)
                {
                    if (di.DriveType == DriveType.Network || di.DriveType == DriveType.Removable)
                        isUnusualDrive = true;
                    break;
                }
            }


            // Metadata wrapping is skipped for non-8-bit saves to network or removable drives on
            // systems older than Vista.
            if (BitsPerSampleForSave == 8 || RegistryAccess.IsVistaOrGreater || !isUnusualDrive)
                WrapMetaData(); //write all available metadata

            MiscUtils.TraceMsg("Exiting SaveAsTiff");
            return ret;
        }


        /// <summary>
        /// Save a file in DNG
        /// make for LDR or 16 bits RAW_FLOAT images. Later make for dodgy half-floats
        /// SaveAsTiff->save as a TIFF with particular properties specified by DNG
        /// Make sure that the actual imageformat for a DrDng CAMERA is a a raw dng
        /// which would then need to be saved.
        /// </summary>
        public bool SaveAsDng()
        {
            MiscUtils.TraceMsg("In SaveAsDng, bps2SaveTo={0} fileName={1}", this.bpsSave, this.FileName);

            EColorProfile outputProf = EColorProfile.Raw;
            if (this.ProfileLen > 0 && this.IccProfile != null)
            {
                byte[] nameBuf = new byte[32];
                int desc = InteropWrapper.GetProfileName(this.ProfileLen, this.IccProfile, nameBuf);

                // name is left null terminated:NOT .net friendly
                if (desc == 9) outputProf = EColorProfile.sRGB;
                else if (desc == 12) outputProf = EColorProfile.AdobeRGB;
            }
            //nooooo, horrible artefacts with red....WHY ASK AGAIN AND AGAIN
            if (this.spp > 1)
                InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);

            MiscUtils.TraceMsg("Before WriteDng, profile={0}", outputProf);
            PBuffer saveBuf = this.ImageBuffer; //no reduce, ok to 16 bits
            // An 8-bit save from 16-bit data converts into a temporary copy. That copy is disposed
            // after the write, while the image buffer keeps its 16 bits.
            if (this.BitsPerSample == 16 && this.BitsPerSampleForSave == 8)
            {//requested to reduce to 8
                saveBuf = MemoryManager.AllocOptimal(this.RowStride * this.Height, false);
                InteropPM.from16to8copy(this.Width, this.Height, this.SamplesPerPixel, this.RowStride * 2,
                                this.ImageBuffer,0, saveBuf,0);
            }
            // Any save depth other than 8 or 16 falls back to the image's own depth.
            if (this.BitsPerSampleForSave != 16 && this.BitsPerSampleForSave != 8)
                this.BitsPerSampleForSave = this.BitsPerSample; //just used as a flag, just in case
            //up to caller to specify DNG's color profile

            int ret = InteropWrapper.WriteDng(this.photoFileName, this.w, this.h, this.spp,
                                        this.BitsPerSampleForSave, this.RowStride, saveBuf);
            bool bret = ret > 0;
            MiscUtils.TraceMsg("After WriteDng");
            if (this.BitsPerSample == 16 && this.BitsPerSampleForSave == 8) saveBuf.Dispose();
            //Restore after save dng
            if (this.spp > 1) InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);
            MiscUtils.TraceMsg("Calling ExifTool");
            WrapMetaData(true);
            MiscUtils.TraceMsg("Exiting SaveAsDng");
            return bret;
        }
        
        /// <summary>
        /// Save as a .bmp, window's style: backwards->Remove all this if we are no longer going to
        /// support save as a bmp
        /// </summary>
        public bool SaveAsBmp()
        {
            //nooooo, horrible artefacts with red....WHY ASK AGAIN AND AGAIN
            if (this.spp>1)
                InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);
            bool ret = InteropWrapper.WriteBmp(this.photoFileName, this.w, this.h, this.RowStride, this.spp,
                this.bps, this.ImageBuffer) > 0;
            //Restore after writing BMP
            if (this.spp > 1)
                InteropWrapper.BgrToRgb(this.w, this.h, this.RowStride, this.spp, this.bps, this.ImageBuffer);

            return ret;
        }

        /// <summary>
        /// Save as a .hdr
        /// </summary>
        public bool SaveAsRgbe()
        {
            // Missing EXIF or colour coordinates are replaced with zero-filled arrays, so the
            // writer always gets arrays of the expected size.
            int[] exifBuf = this.ExifBuffer != null ? this.ExifBuffer : new int[60];  //56
            float[] rgbwBuffer = this.rgbwCoords != null ? this.rgbwCoords : new float[7];
            byte[] profName = new byte[32];
            bool ret = false;
            if (this.ProfileLen > 0 && this.IccProfile != null)
                ret = InteropWrapper.GetProfileName(this.ProfileLen, this.IccProfile,
                                                profName) > 0;

            // ret is overwritten here, so the earlier profile-name result only fills profName.
            ret = InteropWrapper.WriteRgbe(this.photoFileName, this.w, this.h, exifBuf, rgbwBuffer,
                                            profName, this.ImageBuffer) > 0;

            return ret;
        }

        /// <summary>
        /// Save as a .exr
        /// </summary>
        public bool SaveAsExr(bool compress)
        {
            return InteropWrapper.WriteExr(this.photoFileName, this.w, this.h, compress? 4 : 3, ImageBuffer) > 0;
        }

        /// <summary>
        /// Save as a .tif
        /// </summary>
        public bool SaveAsFloatingPointTiff()
        {
            return InteropWrapper.WriteFloatingPointTiff(FileName, Width, Height, 1, ImageBuffer) > 0;
        }

        /// <summary>
        /// Save as a .dng
        /// </summary>
        public bool SaveAsFloatingPointDNG()
        {
            return SaveAsFloatingPointDNG(false);
        }

        /// <summary>
        /// Save as a .dng
        /// </summary>
        public bool SaveAsHalfFloatingPointDNG()
        {
            return SaveAsFloatingPointDNG(true);
        }

        /// <summary>
        /// Save as a .dng
        /// </summary>
        public bool SaveAsFloatingPointDNG(bool halfFloat)
        {
            // Rows are passed as flat width*spp samples. halfFloat selects 16-bit output instead
            // of 32-bit.
            bool saved = InteropWrapper.WriteNormalizedFloatDNG(photoFileName, w, h, spp, halfFloat ? 16 : 32, w*spp, ImageBuffer) > 0;
            if (saved)
                WrapMetaData();
            return saved;
        }

        /// <summary>
        /// Save in any format: used when the EditViewer saves an image. Note that we don't use
        /// default saving file's format, because the focus is on where to save to. Files format is
        /// In 99 percent of the cases the same, but there are exceptions for each case that would
        /// make this code difficult to follow
        /// </summary>
        public bool Save(EImageFormatType format)
        {
            switch (format)
            {
                case EImageFormatType.JPEG:
                    return this.SaveAsJpeg();
                case EImageFormatType.TIFF8:
                    return this.SaveAsTiff();
                case EImageFormatType.DRDNG:
                    return this.SaveAsDng();
                case EImageFormatType.BMP:
                    return this.SaveAsBmp();
                //on viewer?
                case EImageFormatType.HDR:
                    return this.SaveAsRgbe();
                //not on viewer
                case EImageFormatType.EXR:
                    return this.SaveAsExr(true);
                case EImageFormatType.TIFF32:
                    return SaveAsFloatingPointTiff();
                case EImageFormatType.RAW_FLOAT:
                    return SaveAsFloatingPointDNG();
                default:
                    throw new UknownFileTypeException(LocalText.TextMsgErrBadFileType);
            }
        }

        /// <summary>
        /// save image to shared memory
        /// </summary>
        public bool SaveToSharedMemory(String mappingName, int outRowStride)
        {
            int origBps = this.BitsPerSample;
            PBuffer origBuf = this.ImageBuffer;
            try
            {
                if (this.BitsPerSample == 16 && this.BitsPerSampleForSave == 8)
                {//requested to reduce to 8
                    origBuf = MemoryManager.AllocOptimal(this.RowStride * this.Height,false);
                    origBps = 8;
                    InteropPM.from16to8copy(this.Width, this.Height, this.SamplesPerPixel, this.RowStride * 2,
                                    this.ImageBuffer, 0, origBuf,0);
                }
                // The destination size uses the caller's row stride and the possibly reduced bit
                // depth. For example, 8-bit at stride 3000 for 2000 rows is 6,000,000 bytes.
                using (PBuffer outBuf = PBuffer.MakeExternalBuffer((Int64)outRowStride * (origBps >> 3) * this.Height, mappingName))
                    InteropPM.copyAndConvertImageRows(this.Width, this.Height, this.RowStride, outRowStride,
                                                     this.SamplesPerPixel, origBps, 0, origBuf, outBuf);
                return true;
            }
            finally
            {
                // The temporary 8-bit copy is disposed. The image's own buffer is never disposed
                // here.
                if (origBuf != this.ImageBuffer)
                    origBuf.Dispose();
            }
        }

        /// <summary>
        /// save according to the internal format we have
        /// Backwards if we don't use the BMP sdk to save BMPs
        /// </summary>
        public bool Save()
        {
            return this.Save(this.ImageFormat);
        }

        /// <summary>
        /// Compute the histogram of an HDR image and the bounded dynamic range info
        /// </summary>
        public void SetHdrHistogram()
        {
            if (GlobalIndex >= 0)
            {
                // For a global buffer, each image occupies one slot of GetImageBufferSize(true)
                // bytes, so image n starts at n times that size.
                Int64 offset = GlobalIndex * this.GetImageBufferSize(true);
                this.histogram = InteropWrapper.GetHdrHistogram(this.Width, this.Height, this.GlobalImageBuffer, offset,
                                                this.PixelDimensions);
            }
            else
                this.histogram = InteropWrapper.GetHdrHistogram(this.Width, this.Height, this.ImageBuffer, 0,
                                                this.PixelDimensions);
            // histoInfo32 is filled only when a histogram exists. DynamicRange and the percentile
            // properties then read from it.
            if (this.histogram != null)
            {
                this.histoInfo32 = new float[11];
                InteropPM.GetInfoHdrHisto(this.PixelDimensions, this.BitsPerSample, this.histogram, this.histoInfo32);
            }
        }

        /// <summary>
        /// Get the dynamic range info of the HDR histogram, null if there is no histogram
        /// </summary>
        public float[] GetInfoHdrHisto()
        {
            if (this.histogram == null)
                return null;
            return InteropWrapper.GetInfoHdrHisto(this.PixelDimensions, this.BitsPerSample, this.histogram);
        }

        /// <summary>
        /// Compute the {Min, Max, Average} pixel values of an HDR image
        /// </summary>
        public void SetHdrPixelDimensions()
        {
            float[] dims = null;
            if (GlobalIndex >= 0)
            {
                Int64 offset = GlobalIndex * this.GetImageBufferSize(true);
                dims = InteropWrapper.GetHdrPixelDimensions(this.w, this.Height, this.GlobalImageBuffer, offset);
            }
            else
                dims = InteropWrapper.GetHdrPixelDimensions(this.w, this.Height, this.ImageBuffer);
            // If the pixel range cannot be computed, it is treated as a failure to open the HDR.
            if (dims == null)
                throw new CantOpenHdrException(0, CantOpenHdrException.ExceptionLocation.LOADING_FROM_MEMORY);
            this.PixelDimensions = dims;
        }

        private static bool ListHasElement(string elem, string[] list)
        {
            foreach (string item in list)
                if (item == elem) return true;
            return false;
        }

        /// <summary>
        /// Guess the image format from the file extension
        /// </summary>
        public static EImageFormatType GetProbableFileFormat(string fileName)
        {
            EImageFormatType format = EImageFormatType.UNKNOWN;
            // A name without a dot, or with nothing after the last dot, stays UNKNOWN. Matching
            // ignores case.
            string[] parts = fileName.Split(".".ToCharArray());
            if (parts != null && parts.Length > 1)
            {
                string ext = parts[parts.Length - 1].ToLower();
                if (ListHasElement(ext, PhotomatixConstants.JpegExtensions))
                    format = EImageFormatType.JPEG;
                else if (ListHasElement(ext, PhotomatixConstants.TiffExtensions))
                    format = EImageFormatType.TIFF8;
                else if (ListHasElement(ext, PhotomatixConstants.PsdExtensions))
                    format = EImageFormatType.PSD16;
                else if (ListHasElement(ext, PhotomatixConstants.HdrExtensions))
                    format = EImageFormatType.HDR;
                else if (ListHasElement(ext, PhotomatixConstants.ExrExtensions))
                    format = EImageFormatType.EXR;
                else if (ListHasElement(ext, PhotomatixConstants.RawExtensions))
                    format = EImageFormatType.RAW;
            }
            return format;
        }

        /// <summary>
        /// Is this tiff file actually a raw file?
        /// </summary>
        private bool TifIsRaw(string fileName)
        {
            int[] rawInfo = new int[72];
            float[] rawFloats = null;
            rawFloats = new float[13];
            InteropPM.GetRawInfo(fileName, rawFloats, rawInfo);
            // This reads slot 10 of the raw info array to decide whether the file is raw.
            return rawInfo[10] == 45;
        }

        //FILE INFO METHODS: used for properties, they make a call to the call
        /// <summary>
        /// Set the information about the image file on disk
        /// </summary>
        public void SetFileInfo()
        {
            MiscUtils.TraceMsg("About to guess format");
            // The format is first guessed from the extension only. It is refined below from the
            // file's bit depth.
            this.imageFormat = GetProbableFileFormat(this.photoFileName);
            MiscUtils.TraceMsg("Format is {0}", (int)this.imageFormat);
            //if tiff use libraw use by tiff if needd more inspection than a simple Guess Format
            if (imageFormat == EImageFormatType.TIFF8 && RegistryAccess.ConsiderTiffAsRaw)
            {
                // A TIFF that the raw library identifies as raw, through info slot 10 reporting
                // 45, is loaded through the raw path instead.
                if (TifIsRaw(photoFileName))
                    imageFormat = EImageFormatType.RAW;
            }

            MiscUtils.TraceMsg("Before info");

            if (imageFormat != EImageFormatType.UNKNOWN) {
                this.info = PhotomatixLib.GetImageFileInfo(photoFileName, imageFormat);

                //Set format to hdr if required
                if (info != null)
                {
                    //Store characteristics
                    this.Width = info.Width;
                    this.Height = info.Height;

                    //adjust spp if HDR. LDR have 3 samples per pixel. HDR 1, 16bits ldr 3, 32 bits ldr 1
                    //32 bits ldr don't sport metadata yet...added support soon
                    // We want our sampling for LDR photos to be rgb - 3 samples!
                    SamplesPerPixel = 
                        ((info.SamplesPerPixel == 1 && imageFormat != EImageFormatType.JPEG) ? 
                        3 : info.SamplesPerPixel);
                    this.BitsPerSample = info.BitsPerSample;
                    // Raw files always get 300 dpi. Other formats use the horizontal resolution
                    // from the file.
                    this.DPI = this.IsRaw ? 300 : info.XResolution;
                    this.Orientation = info.Orientation;
                    this.Flip = info.Flip;
                    this.rgbwCoords = info.RgbwCoords;
                    //an array of ints and buffers with exif data, poter to col profile, protr to IPTC data
                    this.exifBuffer = info.ExifBuffer;
                    this.gpsBuffer = info.GpsBuffer;
                    this.iccProfile = info.IccProfile;
                    this.iptcBuffer = info.IptcBuffer;
                    this.ProfileLen = info.IccProfileLength;
                    this.IptcLen = info.IptcLen;
                    this.xmpData = null;  //only reset it here.
                    if (info.ExifInfo.EmbeddedXmpLength > 0)
                    {
                        // One extra byte is reserved so the XMP text can be terminated.
                        byte[] xmpMem = new byte[info.ExifInfo.EmbeddedXmpLength + 1]; //the last one is a terminator
                        int err = -1;
                        err = InteropPM.ExtractXmp(this.FileName,
                                                info.ExifInfo.EmbeddedXmpLength,
                                                info.ExifInfo.EmbeddedXmpOffset,
                                                xmpMem);

                        // Only these return codes are recorded as the processing method. Any
                        // non-negative code still means the XMP was read.
                        if (err == 1 || err == 2 || err == 3 || err == 4 ||
                                            err == 10 || err == 11 ||
                                            err == 12 || err == 15)
                            processingMethod = err;
                        if (err >= 0)
                        { //pack into the photo image
                            xmpData = xmpMem;
                            byte[] settings = new byte[64];
                            err = InteropPM.GetSettingsFromXmp(100,
                                                        xmpData.Length,
                                                        xmpMem,
                                                        settings, null);
                            if (err > 0)
                                lensInfo = settings;
                                
                        }//XMP not embedded via pm,continue....

                    }
                        
                    if (LensInfo == null) LensInfo = Info.ExifInfo.LensInfo; //take the libraw one
                    this.KeywordAdded = 0; //no keywords added yet
                    //convert to PseudoHDR if it is a psd32
                    if (this.imageFormat == EImageFormatType.PSD16)
                    {//only 32 bits psds are acceptable for hdr
                        // A bit depth of 32 promotes PSD, TIFF and RAW to their floating-point
                        // formats. This controls which import path LoadBuffer takes.
                        if (this.info.BitsPerSample == 32)
                            this.imageFormat = EImageFormatType.PSD32;
                    }
                    if (this.imageFormat == EImageFormatType.TIFF8)
                    {
                        if (this.info.BitsPerSample == 32)
                            this.imageFormat = EImageFormatType.TIFF32;
                    }
                    if (this.imageFormat == EImageFormatType.RAW)
                    {
                        if (this.info.BitsPerSample == 32)
                            this.imageFormat = EImageFormatType.RAW_FLOAT;
                    }
                }
                else
                {
                    this.imageFormat = EImageFormatType.UNKNOWN;
                }
            }
        }

        public byte[] GetBinaryMetadata()
        {
            return PhotomatixLib.GetBinaryMetadata(this.ExifBuffer, this.GpsBuffer, this.Orientation);
        }

        /// <summary>
        /// get the photo illustrated by the image: this will be a fullsize version. for the preview
        /// make a call to get preview.
        /// </summary>
        public Bitmap GetAsBitmap()
        {
            return GetAsBitmap(false);
        }

        /// <summary>
        /// Get as bitmap: isFlat=the buffer rows are not padded to the row stride
        /// </summary>
        public Bitmap GetAsBitmap(bool isFlat)
        {
            // 16-bit grayscale is only used when spp is 1. All other data is written as 24bpp RGB.
            PixelFormat pFormat = PixelFormat.Format24bppRgb;
            if (this.SamplesPerPixel == 1)
                pFormat = PixelFormat.Format16bppGrayScale;
            Bitmap theImage = new Bitmap(this.Width, this.Height, pFormat);            
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            BitmapData imageData = theImage.LockBits(rect, ImageLockMode.WriteOnly, pFormat);

            GCHandle? imageHandle = null;
            PBuffer buffer = null;

            try
            {
            	// Pin the image array in memory so the Bitmap object uses it as
            	// its internal representation (no need to copy the whole image once again).
            	IntPtr start;
            	// Managed arrays are pinned so their address stays fixed during the copy.
            	// Shareable buffers already have a fixed address. Anything else is copied to fixed
            	// memory first.
            	if (this.ImageBuffer.IsManaged)
            	{
            		imageHandle = GCHandle.Alloc(this.ImageBuffer.GetByteArray(), GCHandleType.Pinned);
            		start = imageHandle.Value.AddrOfPinnedObject();
            	}
            	else if (this.ImageBuffer.Shareable)
            	{
            		start = this.ImageBuffer.Address;
            	}
            	else
            	{
            		// Non-managed memory fragment (other than memory-mapped files):
            		// we need to copy it to managed memory
            		buffer = MemoryManager.AllocMem(this.ImageBuffer.FullLength, true);
            		MemoryManager.CopyPBuffer(this.ImageBuffer, 0, buffer, 0, this.ImageBuffer.FullLength);
					start = buffer.Address;
            	}
            	
                if (this.BitsPerSample == 8)
                {
                	if (isFlat)
                	{
                		Int64 iOffs = 0;
                		int len = this.Width * this.spp;
                		// A flat buffer has rows of exactly width*spp bytes, while Bitmap rows are
                		// padded to Stride. Each row is therefore copied on its own and the
                		// destination is advanced by Stride.
                		int dstDelta = imageData.Stride - len;
						Int64 oData = 0;
                		for (Int32 y = 0; y < this.Height; y++)
                		{
                			MiscUtils.memcpy(
                				new IntPtr(imageData.Scan0.ToInt64() + oData), 
								new IntPtr(start.ToInt64() + iOffs),
								new UIntPtr((uint)len));
							iOffs += len;
							oData += imageData.Stride;
                		}
                	} else
                    	MiscUtils.memcpy(imageData.Scan0, start,
                        	new UIntPtr((uint)Math.Min(this.ImageBuffer.Length, (Int64)(imageData.Stride * theImage.Height))));
                }
                else if (this.BitsPerSample == 16)
                {
                    unsafe
                    {
                        byte* scan0 = (byte*)imageData.Scan0.ToPointer();
                        Int64 count = Math.Min(this.bufImage.Length/2, (Int64)(imageData.Stride * theImage.Height));
                        for (int i = 0; i < count; i++)
                        {
        	                // Only the high byte of each little-endian 16-bit sample is kept,
        	                // which truncates to 8 bits.
        	                scan0[i] = this.bufImage[i*2+1];
                        }
                    }
                }
            }
            finally
            {
                // The bitmap is unlocked and the pin is released even if the copy fails, so the GC
                // and GDI+ are not left locked.
                if (imageHandle != null) imageHandle.Value.Free();
                if (buffer != null) buffer.Dispose();
                theImage.UnlockBits(imageData);
            }
            return theImage;
        }

        /// <summary>
        /// obtain the the right size of the preview according to the maxSize constraints
        /// </summary>
        public Size GetPreviewSize(int maxWidth, int maxHeight)
        {
            //thumbnails have maximum of 200x200
            int newWidth = maxWidth;
            int newHeight = maxHeight;

            // Calculate ratio for new preview
            float ratio = (float)this.Height / (float)this.Width;

            // The longer side keeps the maximum and the other side follows the aspect ratio. For
            // example, 4000x3000 into 200x200 gives 200x150.
            if (this.Width > this.Height)
                newHeight = (int)(ratio * newWidth);
            else
            {
                ratio = 1 / ratio;
                newWidth = (int)(ratio * newHeight);
            }

            return new Size(newWidth, newHeight);        
        }

        public PBuffer GetRawPreviewBuffer(int qvWidth, int qvHeight, int temperature, bool doFlip)
        {
            if (this.RealFormat != EImageFormatType.RAW) return null;


            Size size = new Size(qvWidth, qvHeight);
            int rStride = PhotomatixLib.CalcRowStride(size.Width, this.SamplesPerPixel);
            // Note quick view is 8 bits.
            PBuffer im = InteropWrapper.AllocateImageBuffer(false, size.Width - 0, size.Height - 0, rStride,
                                    this.SamplesPerPixel, 1, true);

            try
            {
                int[] i9info = new int[72];
                i9info[0] = this.Width;
                i9info[1] = this.Height;
                // When the image is to be rotated later, the requested width and height are
                // swapped, so they come out right after the 90-degree turn.
                i9info[2] = doFlip ? qvHeight : qvWidth;
                i9info[3] = doFlip ? qvWidth : qvHeight;
                if(info.InfoBuffer == null)
                {
                    i9info[4] = i9info[0];
                    i9info[5] = i9info[1];
                }
                else
                {
                    i9info[4] = info.InfoBuffer[4];
                    i9info[5] = info.InfoBuffer[5];
                }
                 // Slots 6 to 8 are cleared before conversion, the same reset that GetRawBuffer
                 // applies to its cloned info buffer.
                 i9info[8] = i9info[6] = i9info[7] = 0;

                InteropWrapper.RawConvert(FileName, 2, 
                        this.RAWHighlightRecovery,
                        (int)EColorProfile.Raw, temperature, i9info, rStride, true, true, im, 0);
                return im;
            }
            catch (Exception) {
                im.Dispose();
                throw;
            }
        }

        public PhotoImage GetRawpreviewImage(int maxWidth, int maxHeight, int temperature)
        {
            int localFlip = this.Flip;
            Boolean needRotate = localFlip == 5 || localFlip == 6; //5->to left, 6->to right

            Size size = GetPreviewSize(maxWidth, maxHeight);
            // The preview is created with pre-rotation dimensions when rotating, and its Size is
            // swapped back after GetRotatedLdr.
            PhotoImage thePhoto = new PhotoImage(needRotate? size.Height:size.Width, 
                                                needRotate ? size.Width : size.Height,
                                                    this.SamplesPerPixel, 8);
            thePhoto.ImageBuffer = GetRawPreviewBuffer(size.Width, size.Height, temperature, needRotate);
            if (needRotate)
            {
                thePhoto.ImageBuffer = InteropWrapper.GetRotatedLdr(thePhoto, localFlip == 5 ? 270 : 90);
                thePhoto.Size = new Size(thePhoto.Height, thePhoto.Width);
            }
            thePhoto.Info = this.Info;
            thePhoto.IccProfile = this.IccProfile;
            thePhoto.ProfileLen = this.ProfileLen;

            return thePhoto;
        }

        /// <summary>
        /// obtain a preview for this photo: a half size thumbnail, obtained by
        /// using no resampling distortion reduction during the zoom process.
        /// </summary>
        public Bitmap GetPreview(int maxWidth, int maxHeight, int temperature)
        {
            Bitmap bm = null;

            Size size = GetPreviewSize(maxWidth, maxHeight);
            //scale is how much this photo image will be scaled of respective to the destination
            float scale = ((float)this.Width) / size.Width;

            bm = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);

            BitmapData bmData = bm.LockBits(new Rectangle(new Point(0, 0), bm.Size),
                                            ImageLockMode.WriteOnly, bm.PixelFormat);

            PBuffer buffer = null;

            try
            {
                buffer = MemoryManager.AllocMem(
                              typeof(byte), bmData.Stride * bmData.Height, true);

                if(this.IsLdr)
                {
                    // A buffer loaded only for the preview is released afterwards. GlobalIndex is
                    // cleared during the load so LoadBuffer allocates a private buffer instead of
                    // writing into the global one.
                    bool temporaryLoad = (!this.HasBuffer);
                    int indexB = -1;
                    if (temporaryLoad)
                    {
                        indexB = GlobalIndex; GlobalIndex = -1;
                        this.LoadBuffer();
                    }
                    
                    InteropPM.ZoomImage(scale, Width, Height, RowStride, size.Width, size.Height,
                                bmData.Stride, spp, bps, ImageBuffer, buffer);
                    if (temporaryLoad)
                    {
                        this.RemoveBuffer();
                        GlobalIndex = indexB;
                    }
                }
                else if (this.IsRaw)
                {
                    int[] i9info = new int[72];
                    i9info[0] = this.Width;
                    i9info[1] = this.Height;
                    i9info[2] = size.Width;
                    i9info[3] = size.Height;
                    if (info.InfoBuffer == null)
                    {
                        i9info[4] = i9info[0];
                        i9info[5] = i9info[1];
                    }
                    else
                    {
                        i9info[4] = info.InfoBuffer[4];
                        i9info[5] = info.InfoBuffer[5];
                    }
                    i9info[8] = i9info[6] = i9info[7] = 0;
                    int type = 2,
                        btwPoints = 0,
                        colorTemp = temperature,
                        highlightRecov = this.RAWHighlightRecovery ? 1 : 0;

                    int[] rawOptions = new int[] { type, btwPoints, colorTemp, highlightRecov };
                        // LibRaw params
                    InteropPM.raw_convert(RegistryAccess.NumberOfProcessorsToUse, FileName, rawOptions, i9info,
                            0, GlobalIndex != 0 ? 0 : 1, 1, buffer, 0);
                    ImageInfo temp = new ImageInfo(i9info, 0, EImageFormatType.RAW, null);
                    if (temp.RawColorScalingNoHL > 0 && temp.RawColorScalingNoHL != 1.00 && !temp.IsNonRawDNG)
                        InteropWrapper.EnhanceRawConvertedImage(RegistryAccess.NumberOfProcessorsToUse, this.w, this.h,
                                this.w * this.spp, this.BitsPerSample, 
                                temp.RawColorScalingNoHL,
                                2f, buffer, 0);

                } else if (this.IsHdr)
                {//convert to ldr
                    //note at least .hdr files have the file name...if not big problem
                    bool tmp = !this.HasBuffer;
                    if (tmp) this.LoadBuffer();
                    // This temporary buffer receives the 8-bit rendering of the HDR data before
                    // zooming. It is freed in finally even if the zoom fails.
                    PBuffer ldrbuf = MemoryManager.AllocMem((Int64)Height * RowStride * spp, false);
                    try
                    {
                        InteropPM.ReproduceRgbe(Width, Height, RowStride, this.PixelAverage, this.ImageBuffer, ldrbuf);
                        InteropPM.ZoomImage(scale, Width, Height, RowStride, size.Width, size.Height,
                                bmData.Stride, spp, 8, ldrbuf, buffer);
                    }
                    finally
                    {
                        ldrbuf.Dispose();
                    }
                    if (tmp) this.RemoveBuffer();
                }

                // The full buffer is copied into the bitmap. This works because the buffer was
                // allocated as Stride*Height, which matches the locked bitmap exactly.
                MiscUtils.memcpy(bmData.Scan0, buffer.Address, new UIntPtr((ulong)buffer.FullLength));
            }
            finally
            {
                bm.UnlockBits(bmData);
                if (buffer != null) buffer.Dispose();
            }           
            return bm;       
        }

        /// <summary>
        /// obtain a preview for this photo
        /// </summary>
        public Bitmap GetPreview(int maxWidth, int maxHeight)
        {
            return GetPreview(maxWidth, maxHeight, RegistryAccess.DefaultWhiteBalance);
        }


        /// <summary>
        /// Get a PhotoImage containing the thumbnail image embedded in the 
        /// EXIF header of jpegs, or at least shooting 80 percent of the time for pegs
        /// </summary>
        public PhotoImage GetThumbnailImage()
        {
            //First step: decide if we have any jpg data in the embedded file
            PhotoImage tp = null;       
            PBuffer thumb = null;
            // The embedded thumbnail offset and length come from ExifBuffer slots 16 and 17, so
            // the buffer must be at least 18 entries long.
            if (info != null && info.ExifBuffer != null && info.ExifBuffer.Length > 16 &&
                    info.ExifBuffer.Length > 17)
            {
                int start = info.ExifBuffer[16];
                int count = info.ExifBuffer[17];
                String count2 = count.ToString();
                // Thumbnails of 32 bytes or fewer are skipped as too small to be a JPEG.
                if (start > 0 && count > 32)
                {
                    PBuffer buf = MemoryManager.AllocManaged(
                                  typeof(byte), count);

                    FileStream inStream = null;
                    try
                    {
                        inStream = new FileStream(this.FileName, FileMode.Open, FileAccess.Read);
                        inStream.Seek(start, SeekOrigin.Begin);
                        Int32[] theWidth = new int[1];
                        Int32[] theHeight = new int[1];
                        Int32[] theWidth2 = new int[1];
                        Int32[] theBps = new int[1];
                        if (inStream.Read(buf.GetByteArray(), 0, count) == count)
                        {
                            // A JPEG must start with FF D8. If it does not end with FF D9, the
                            // code searches from byte 100 onward for an end marker before giving
                            // up.
                            bool probBadThumb = buf[0] != 0xff || buf[1] != 0xd8;
                            if (!probBadThumb && (buf[count - 2] != 0xff || buf[count - 1] != 0xd9))
                            {//test the next 100-200 bytes
                                int i = 0;
                                bool found = false;
                                for (i = 100; i < count; i++)
                                {
                                    if (buf[i] == 0xd9 && buf[i - 1] == 0xff)
                                    {
                                        found = true;
                                        break;
                                    }
                                }
                                MiscUtils.TraceMsg("-- Found EOI at: {0}  instead of  {1}", 
                                        i, count-2);
                                if (!found)
                                    probBadThumb = true;
                            }
                            if (!probBadThumb)
                            {
                                // The first call, in mode 1, only reports dimensions, so the
                                // target buffer can be sized. The second call, in mode 2, decodes
                                // into it using the row stride passed in theWidth2.
                                int chkRet = InteropPM.ReadJpgThumbnail(buf,
                                                count, 1, theWidth, theHeight, theBps,
                                                theWidth2, null);

                                if (chkRet > 0)
                                {
                                    //just copy the memory via the interop guc
                                    int w4 = PhotomatixLib.CalcRowStride(theWidth[0], 3);
                                    thumb = InteropWrapper.AllocateImageBuffer(false, theWidth[0],
                                        theHeight[0], w4, 3, 1, true);
                                    Int32 tw = theWidth[0];
                                    Int32 th = theHeight[0];
                                    theWidth2[0] = w4;
                                    chkRet = InteropPM.ReadJpgThumbnail(buf,
                                                        count, 2, theWidth, theHeight, theBps,
                                                        theWidth2, thumb);
                                    if (theHeight[0] > 0) th = theHeight[0];
                                    if (chkRet > 0)
                                    {
                                        tp = new PhotoImage(tw, th, 3, 8, EImageFormatType.JPEG,
                                                        EPhotoImageType.Source);
                                        tp.ImageBuffer = thumb;
                                    }
                                    else
                                    {
                                        thumb.Dispose();
                                    }
                                }//workaround code for broken thumbnails
                            }//quasi valid: try lib vers of thumbs
                        }//size of read could be found
                    }
                    catch (Exception)
                    {
                        if (thumb != null) thumb.Dispose();
                        throw;
                    }
                    finally
                    {
                        if (inStream != null) inStream.Close();
                    }
                }
            }
            //Advanced step: use just the libraw lib for RAW images, or tiffs
            if (tp == null && this.FileName!=null && this.ImageFormat == EImageFormatType.RAW)
            {
                tp = GetThumbnailFromExiftool(); //use exif libs to read thumb from file
            }
            return tp;
        }

        /// <summary>
        /// Used by the SRGB processor to makeup for ICC transforms
        /// </summary>
        public PBuffer GetProfileTransformedBuffer(String profileName)
        {
            PBuffer ret = this.ImageBuffer;
            InteropPM.transformThruColorProfile(this.Width, this.Height, this.SamplesPerPixel, this.RowStride, ret,
                                this.ImageBuffer, this.IccProfile, this.ProfileLen, profileName);
            return ret;
        }

        /// <summary>
        /// remove the buffer holding the image from memory
        /// </summary>
        public void RemoveBuffer()
        {
            if (bufImage != null)
            {
                int startGen = System.GC.GetGeneration(bufImage);
                this.bufImage.Dispose();
                bufImage = null;
            }
        }

        #region IDisposable Members
        public void Dispose()
        {
            bool delete = false;
            // Only the last holder releases the shared buffers. Each earlier Dispose just lowers
            // the count that GetNewRef raised.
            lock (refLock)
            {
                refCount--;
                if (refCount == 0)
                    delete = true;
            }
            if (!delete) return;
            if (HasBuffer) RemoveBuffer();
            if (info != null) info.Dispose();
            //an array of ints and buffers with exif data, poter to col profile, protr to IPTC data
            exifBuffer = null;
            rgbwCoords = null;
            iptcBuffer = null; gpsBuffer = null;
            iccProfile = null;
            histogram = null;
        }
        #endregion
        /// <summary>
        /// get the pixel at a give position and samplesPerPixel
        /// </summary>
        public System.Drawing.Color GetPixel(int x, int y)
        {
            // Coordinates outside the image return black instead of throwing.
            if (x >= 0 && x < this.Width && y >= 0 && y < this.Height)
            {
                // RowStride counts samples, so this byte offset holds only for 8-bit data. Bytes
                // are read in B,G,R order into the colour.
                Int64 offset = ((Int64)y) * this.RowStride + x * this.SamplesPerPixel;
                return System.Drawing.Color.FromArgb(
                    this.ImageBuffer.GetByte(offset + 2), this.ImageBuffer.GetByte(offset + 1), this.ImageBuffer.GetByte(offset));
            }
            else
            {
                return System.Drawing.Color.Black;
            }
        }

       /// <summary>
       /// return the short file name of this photo image
       /// </summary>
       public override string ToString()
       {
           return this.ShortFileName;
       }

        /// <summary>
        ///  Photoshop plugin or unit test. Zoom to a smaller size with no resampling. 
        ///  TOTALLY BREAKS THE BUFFER USED. See how it is used with pImage.ImageBuffer = ...
        /// Use for the PS plugin (and real time viewer?)
        /// </summary>
        public void ResizeQuickly(Size newSize)
        {
            if (newSize.Width < 1) return;
            PBuffer buffer = InteropWrapper.GetZoomedImage((float)Width / newSize.Width,
                Width, Height, RowStride, newSize.Width, newSize.Height,
                PhotomatixLib.CalcRowStride(newSize.Width,SamplesPerPixel),
                SamplesPerPixel, BitsPerSample, ImageBuffer);

            // The old buffer is released only after the zoomed copy exists, because GetZoomedImage
            // reads from it.
            this.RemoveBuffer();
            this.ImageBuffer = buffer;
            this.Size = newSize;
        }

        /// <summary>
        /// Photoshop plugin. Resize a ldr or LDR photo by copying the buffer over etc.
        /// Use quality resampling.(PS PLugin only!)
        /// Use if the image is present in the directory.
        /// </summary>
        public void Resize(Size newSize, bool directlyFromFile) {
            PBuffer oldBuf = this.ImageBuffer;
            PBuffer newBuf = null;

            MiscUtils.TraceMsg("rr.1 {0} {1}", newSize, directlyFromFile);
            //in the case of Exr, we always want to use a high quality resample, which should be possible for exrs on disk
            //since Exrs SHARE the Buffer with their photo object, it is not possible to perform
            //a high quality resample when no color profile is available. If we are sure that we can load the image on disk
            //to steal the bits we do so
            Boolean useHdrRHQ = directlyFromFile && this.photoFileName != null &&
                                    File.Exists(this.photoFileName) && this.IsHdr; //hassle: RAW files are owkward:don't support them yet
            MiscUtils.TraceMsg("rr.2 {0} {1}", this.HasBuffer, useHdrRHQ);
            
            if (!HasBuffer && !useHdrRHQ)
                this.LoadBuffer();
            MiscUtils.TraceMsg("rr.3");
            try
            {
                if (this.IsLdr)
                {//create the PBuffer
                    MiscUtils.TraceMsg("rr.31");
                    int tmpBps = this.BitsPerSample;
                    if (this.BitsPerSample == 16)
                    {//no 16 bitmaps in the.net world
                        this.ReduceBitDepth();
                    }
                    Bitmap origImage = this.GetAsBitmap();
                    //.Net fn which does high quality jpg resize
                    //easy but not optimized for the plugin because we should use a Pbuffer and not Bmp

                    Bitmap newImage = new Bitmap(newSize.Width, newSize.Height, PixelFormat.Format24bppRgb);
                    using (Graphics g = Graphics.FromImage(newImage))
                    {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        // The drawing is flipped vertically because BMP rows are stored bottom-up.
                        // The raw bytes copied below then come out top-down.
                        g.TranslateTransform(0, newSize.Height);
                        g.ScaleTransform(1, -1);
                        g.DrawImage(origImage, new Rectangle(0, 0, newSize.Width, newSize.Height));
                    }
                    //save the image as a file and read into the ImgBuffer
                    byte[] bmpArr;
                    using (MemoryStream ms = new MemoryStream())
                    {
                        newImage.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                        ms.Close();
                        bmpArr = ms.ToArray();
                    }
                    this.Size = newSize;
                    if (tmpBps == 16)
                    {//no 16 bitmaps in the.net world(very bad!)
                        this.BitsPerSample = (16);
                        PBuffer outBuf = MemoryManager.AllocManaged(
                                       typeof(byte), this.GetImageBufferSize(false));
                        int v2 = 0;
                        // BMP data is read from offset 54 onward, skipping the standard file and
                        // info headers of a 24-bit bitmap.
                        for (int i = 54; i < bmpArr.Length; i++)
                        {//double up bytes
                            outBuf[v2++] = 0x0;
                            outBuf[v2++] = bmpArr[i];
                        }
                        // Each 8-bit sample is placed in the high byte of a 16-bit pair with a
                        // zero low byte, so 0xAB becomes 0xAB00.
                        newBuf = outBuf;
                    }
                    else
                    {
                        //create the managed array 
                        newBuf = MemoryManager.AllocManaged(
                                typeof(byte), (bmpArr.Length - 54));
                        Array.Copy(bmpArr, 54, newBuf.GetByteArray(), 0, bmpArr.Length - 54);
                    }
                }
                else if (this.IsHdr)
                {
                    MiscUtils.TraceMsg("rr.4");
                    //newBuffer is Rgba
                    newBuf = MemoryManager.AllocOptimal((Int64)newSize.Width * newSize.Height * 4, false);
                    MiscUtils.TraceMsg("rr.5");
                    MiscUtils.TraceMsg("rr.6 {0}", this.photoFileName);
                    MiscUtils.TraceMsg(this.GetDebugDump());

                    if (this.photoFileName != null && File.Exists(this.photoFileName) &&
                        imageFormat == EImageFormatType.HDR) 
                        InteropPM.Read_Preview_RGBE(this.w, h, newSize.Width, newSize.Height, this.photoFileName, newBuf);
                    else
                    {
                        MiscUtils.TraceMsg("rr.7");
                        InteropPM.Extract_Preview(0, this.w, h, SamplesPerPixel, RowStride,
                                                PhotomatixLib.CalcRowStride(newSize.Width, SamplesPerPixel), 
                                                newSize.Width, newSize.Height, this.bufImage,
                                                newBuf);
                    }
                    MiscUtils.TraceMsg(this.GetDebugDump());
                }
                MiscUtils.TraceMsg("rr.8");
                this.Size = newSize;
                MiscUtils.TraceMsg("rr.9");
                // Assigning through ImageBuffer disposes the old buffer only after the new one was
                // built successfully. On failure only the new buffer is freed.
                this.ImageBuffer = newBuf;
            }
            catch (Exception) {
                if (newBuf != null) newBuf.Dispose();
                throw;
            }
            MiscUtils.TraceMsg("rr.10");
        }

        /// <summary>
        /// Photoshop plugin. Use useHdrRHQ flag: use the one from HdrLibrary: SLOW but high quality
        /// </summary>
        public void Resize(Size newSize)
        {
            Resize(newSize, true);
        }

        public PhotoImage GetResizedImage(Size newSize)
        {
            PhotoImage newPhoto = new PhotoImage(this);
            //add a new reference to the ImageBuffer, and assign it to newPhoto.ImageBuffer
            newPhoto.ImageBuffer = ImageBuffer.GetNewRef();
            newPhoto.Resize(newSize);
            return newPhoto;
        }

        /// <summary>
        /// Photoshop plugin. Reduce image to specified bit depth. We change then format if 16 bit to 8 bit
        /// The PS original buffer handler is notified that the buffer is flat and that RGB values have been introduced
        /// </summary>
        public void ReduceBitDepth(bool isBatch, int newBps, PBuffer ownBuffer)
        {
            // Only a 16-to-8 reduction is supported. Any other pair throws instead of converting
            // silently.
            if (this.bps != 16 || newBps != 8)
                throw new Exception("Invalid usage for ReduceBitDepth");

            int rowWidth = isBatch ? (this.w * this.spp) : this.RowStride;
            // The offset is halved because GetBoundedImageBufferSize still counts 2 bytes per
            // sample here, before bps is lowered, while the 8-bit slots are half that size. The
            // reduction works in place on GlobalImageBuffer at this image's slot, or on ownBuffer
            // from its start for an image outside a global batch.
            Int64 offset = GlobalIndex >= 0 ? GlobalIndex * this.GetBoundedImageBufferSize(isBatch) / 2 : 0;
            InteropPM.from16to8(this.w, h, this.spp, rowWidth * 2, GlobalIndex >= 0 ? this.GlobalImageBuffer : ownBuffer, offset);
            // bps must be updated only after conversion, because the size calculation above
            // depends on the old 16-bit value.
            this.bps = newBps;
        }

        public void ReduceBitDepth()
        {
            int newBps = 8; //no more questions..no more questions
            if (this.bps != 16 || newBps != 8)
                throw new Exception("Invalid usage for ReduceBitDepth");

            int rowStride = this.w * this.spp;
            PBuffer newBuf = MemoryManager.AllocOptimal(this.ImageBuffer.Length / 2, false);
            // The rows are padded to the row stride, at 2 bytes a sample in and 1 out.
            InteropPM.from16to8copy(this.w, h, this.spp, this.RowStride * 2, this.ImageBuffer,0,newBuf,0);
            // Assigning through ImageBuffer disposes the old 16-bit buffer before the new one is
            // attached.
            this.ImageBuffer = newBuf;
            this.bps = newBps;
        }
        /// <summary>
        /// Photoshop plugin. Rescaling an image is giving it a new size keeping its aspect ratio,
        /// besides its original width or height to fit the maxSize
        /// Aspect Ratio = Width/Height ->
        /// NewHeight = MaxWidth/AspectRatio ->
        /// NewWidth = AspectRatio * MaxHeight ->
        /// </summary>
        public void Rescale(Size maxSize)
        {
            int newWidth, newHeight;

            //if ar>1, width is > height
            //VALID
            float aspectRatio = ((float)this.Width) / this.Height;

            //newWidth stay maxWidth
            //NewHeight = MaxWidth/AspectRatio

            if (aspectRatio >= 1)
            {
                newWidth = maxSize.Width;
                // The longer side is pinned to the maximum. For example, a 3000x2000 image with
                // max 600 gives 600x400.
                newHeight = (int)(newWidth / aspectRatio);
            }
            else
            {
                newHeight = maxSize.Height; //Width = AspectRatio *Height
                newWidth = (int)(newHeight * aspectRatio);
            }
            Resize(new Size(newWidth, newHeight));
        }

        public void GammaCorrectRAW()
        {
            EDemosaicingQuality demosaicingType = this.IsLowQualityRaw ? EDemosaicingQuality.DCBI :
                                                                     RegistryAccess.DemosaicingQuality;


            int threads = RegistryAccess.NumberOfProcessorsToUse;
            if(threads > RegistryAccess.NumberOfProcessors)
                threads = RegistryAccess.NumberOfProcessors;
            if (GlobalIndex >= 0)
            {
                Int64 offset = GlobalIndex * this.GetBoundedImageBufferSize(true);
                if (Load16As8) offset = offset / 2;
                InteropPM.apply_srgb_curve(threads, (int)demosaicingType, w, h, spp, bps, RowStride,
                                            GlobalImageBuffer, offset);
            }
            else
            {
                InteropPM.apply_srgb_curve(threads, (int)demosaicingType, w, h, spp, bps, RowStride, ImageBuffer);
            }
        }

        public delegate bool BoolInvoker(EProductType productType);

        /// <summary>
        /// This is a static delegate, so it can be replaced to change the registration check for
        /// every instance at once.
        /// </summary>
        public static BoolInvoker UnregisteredVersion = new BoolInvoker(RegistrationController.UnregisteredVersion);
	
        /// <summary>
        /// The buffer is changed in place only when the delegate reports an unregistered version
        /// for the product. The product is the plugin or the application, chosen by
        /// CreatedFromPSPlugin.
        /// </summary>
        public void Qwertyuiop()
        {
            if (UnregisteredVersion(CreatedFromPSPlugin ? EProductType.PhotoshopPlugin : EProductType.Application))
            {
                int ret = InteropPM.pmgj(this.Width, h, RowStride, SamplesPerPixel,
                            BitsPerSample, RegistryAccess.MainApplicationPath + "\\pm.dat", ImageBuffer);
            }
        }

        public bool CreatedFromPSPlugin { get; set; }

        /// <summary>
        /// Photoshop plugin and unit test. Useful to monitor image characteristics between different methods
        /// </summary>
        public String GetDebugDump()
        {
            StringBuilder sb = new StringBuilder("");
            if (MiscUtils.TracingEnabled)
            {
                sb.AppendFormat("***Begin Dump of image {0}\r\n", this.ToString());
                sb.AppendFormat("Width={0}({1})\r\n", this.Width, this.w);
                sb.AppendFormat("Height={0}({1})\r\n", this.Height, this.h);
                sb.AppendFormat("BPS={0}({1})\r\n", this.BitsPerSample, this.bps);
                sb.AppendFormat("SPP={0}({1})\r\n", this.SamplesPerPixel, this.spp);
                sb.AppendFormat("Stride={0}\r\n", this.RowStride, this.w);
                if (this.HasBuffer && this.ImageBuffer.Shareable)
                {
                    sb.AppendFormat("Buff({0})={1}\r\n", this.ImageBuffer.Length,
                                MiscUtils.DumpArrayRange(this.ImageBuffer, 0, 10));
                }
                else
                    sb.Append("---No buffer\r\n");
                if (this.ExifBuffer != null)
                {
                    sb.AppendFormat("Exif({0})={1}\r\n", this.ExifBuffer.Length,
                                MiscUtils.DumpArrayRange(this.ExifBuffer, 0, 10));
                }
                else
                    sb.Append("---No Exif buffer\r\n");
                if (this.IccProfile != null)
                {
                    sb.AppendFormat("IccProfile({0}({2}))={1}\r\n", this.IccProfile.Length,
                                MiscUtils.DumpArrayRange(this.IccProfile, 0, 10), this.profileLen);
                }
                else
                    sb.Append("---No IccProfile\r\n");
                if (this.Histogram != null)
                {
                    sb.AppendFormat("Histogram({0})={1}\r\n", this.Histogram.Length,
                            MiscUtils.DumpArrayRange(this.Histogram, 0, 10));
                }
                else
                    sb.Append("---No Histogram\r\n");
                if (this.info != null)
                {
                }
                else
                    sb.Append("!!!Info is null\r\n");
                sb.AppendFormat("***End Dump of image {0}\r\n", this.ToString());
            }
            return sb.ToString();
        }

        public int[] PixelIntensityAtPerc
        {
            get { return pixelIntensityAtPerc; }
        }

        /// <summary>
        /// Photoshop plugin and unit test. Reduce chromatic aberration in-place.
        /// realBps is the number of bits per sample of the data in the buffer
        /// </summary> 
        public void ReduceCA(int realBps)
        {
            int rowStride = this.RowStride * this.BytesPerPixel;
            // 32-bit data is treated as 4-byte packed RGBE rows. Other depths use the padded row
            // stride in bytes.
            if (realBps == 32) rowStride = w * 4;
            int err = InteropWrapper.CorrectCA(w, h, rowStride, realBps, bufImage);
            this.caReduced = true;
        }

        public void ReduceCA()
        {
            ReduceCA(this.bps);
        }
        
        /// <summary>
        /// Photoshop plugin and unit test. Call this is when you know this photo is HDR
        /// </summary>
        public void ReduceNoise1(int denoisingStrength)
        {
            int err = InteropWrapper.Denoise1(denoisingStrength, this.Width, this.Height, 
                        0, 3, 32, this.bufImage);
            this.denoised = true;
        }

        public void ReduceNoise1()
        {
            ReduceNoise1(100);
        }

        /// <summary>
        /// Reduce noise...Call whenever we save or preview an image
        /// </summary>
        public void ReduceNoise()
        {
            if (this.BitsPerSample > 16)
                this.ReduceNoise1();
            else
                this.ReduceNoise2();
        }

        public void ReduceNoise(int denoisingStrength)
        {
            if (this.BitsPerSample > 16)
                this.ReduceNoise1(denoisingStrength);
            else
                this.ReduceNoise2(denoisingStrength);
        }

        /// <summary>
        /// Photoshop plugin and unit test. Used for LDR photo noise reduction. 
        /// The argument is a factor that represents the strength 
        /// of the noise reduction algorithm to apply.
        /// </summary>
        public void ReduceNoise2(float strengthFactor)
        {
            if (this.bps > 16)
                throw new NotImplementedException("This noise reduction is only available for 8 and 16 bits images.");

            int ret = Int32.MinValue; //for unhandled interop errors
            
            // The result goes to a separate buffer and replaces the image only on success. On
            // error the original stays in place.
            PBuffer outBuf = MemoryManager.AllocOptimal(this.ImageBuffer.Length, false);
            float[] paramsIn = new float[21]; //sizeof(float)*21
            InteropPM.NR_def(paramsIn);
            paramsIn[0] = strengthFactor;
            //must have exact number of memory on my end
            int cacheSize = RegistryAccess.NumberOfProcessorsToUse > 1? 512 : 2048;

            int memoryNeed = InteropPM.mem4denoise(this.Width, this.Height, cacheSize,
                                    RegistryAccess.NumberOfProcessorsToUse);
            PBuffer workBuffer = MemoryManager.AllocMem((Int64)memoryNeed, false);
            try
            {
                ret = InteropPM.Denoise2(this.Width, this.Height, SamplesPerPixel, this.RowStride,
                                this.BitsPerSample, cacheSize, RegistryAccess.NumberOfProcessorsToUse,
                                paramsIn, workBuffer, ImageBuffer, outBuf);
            }
            finally
            {
                MemoryManager.FreeMem(workBuffer);
            }
            if (ret < 0)
                throw new PhotomatixException("An error occurred during noise reduction(2): {0}", ret);

            // replace current original file buffer to with the denoised one.
            RemoveBuffer();
            bufImage = outBuf;
            this.denoised = true;
        }

        /// <summary>
        /// Photoshop plugin and unit test. Used for LDR photo noise reduction. 
        /// This overload of ReduceNoise2 takes a strength percentage and internally converts it
        /// to a factor (percentage / 100)
        /// </summary>
        public void ReduceNoise2(int strengthPercentage)
        {
            // The percentage becomes a factor, so 50 becomes 0.5.
            ReduceNoise2(strengthPercentage / 100.0f);
        }

        public void ReduceNoise2()
        {
            ReduceNoise2(1.0f);
        }

        public void DeNoise2(int strength) { ReduceNoise2(strength); }

        public InteropWrapper.LensMatchResult GetMatchingLenses()
        {
            return InteropWrapper.GetMatchingLenses(this.FileName, 
                this.Info.ExifInfo.Model, "",
                (float)Info.ExifInfo.Aperture,
                (float)info.ExifInfo.FocalLength);
        }

        /// <summary>
        /// Photoshop plugin and unit test. Does lens correction of an image according to the matching profile 
        /// found by the calling code
        /// </summary>
        public void LensCorrection(bool isBatch, int lensCorrectionIndex) {
            LensCorrection(isBatch, this, lensCorrectionIndex);
        }

        /// <summary>
        /// Photoshop plugin and unit test. Does lens correction of an image according to the matching 
        /// </summary>
        public void LensCorrection(bool isBatch, PhotoImage templatePhoto, int lensCorrectionIndex)
        {
            int newWidth = this.Width;
            int newHeight = this.Height;
            int newRowStride = GlobalIndex >= 0 ? this.Width * SamplesPerPixel : this.RowStride;
            //Lens corrections of -1 means no lens correction is necessary, otherwise
            //the correction Manager was pulled into the app so do something
            if (lensCorrectionIndex != -1)
            {
                Int64 offset;
                PBuffer buffer;
                if (GlobalIndex < 0)
                {
                    offset = 0;
                    buffer = this.ImageBuffer;
                }
                else
                {
                    // Global images correct their own slot in place. The library may change the
                    // width, height and stride through the ref arguments.
                    offset = GlobalIndex * this.GetImageBufferSize(isBatch);
                    buffer = this.GlobalImageBuffer;
                }

                InteropWrapper.LensCorrection(templatePhoto.FileName, 
                        templatePhoto.Info.ExifInfo.Model, "",
                        (float)templatePhoto.Info.ExifInfo.Aperture,
                        (float)templatePhoto.info.ExifInfo.FocalLength, 
                        lensCorrectionIndex, ref newWidth, ref newHeight, 
                        ref newRowStride, (GlobalIndex < 0),
                        this.SamplesPerPixel, this.BitsPerSample, buffer, offset);
                
            }
            // The possibly cropped size is applied. A bounded region, if one is set, is reset to
            // the new full size.
            this.Width = newWidth; this.Height = newHeight;
            if (this.BoundedSize != Size.Empty)
                this.BoundedSize = new Size(this.Width, this.Height);
        }

        public bool CompareImages(PhotoImage img)
        {
            // Images count as equal only when their shape and buffer length match and every byte
            // is identical.
            if (img != null && img.HasBuffer && this.HasBuffer &&
                this.ImageBuffer.Length == img.ImageBuffer.Length &&
                this.bps == img.bps && this.spp == img.spp &&
                this.Width == img.Width && this.Height == img.Height)
            {
                return InteropPM.memBlocksEqual(ImageBuffer, img.ImageBuffer, 
                        ImageBuffer.Length) == 1;
            }
            return false;
        }

        /// <summary>
        /// Get histogram percentiles from the 0.1% to the 99.9% range, assuming the histogram has 256 entries
        /// </summary>
        public void CalculateHistogramPercentile()
        {
            // Dont want to copy big strucs to fns
            PhotoImage pi = this;
            int spp = pi.SamplesPerPixel;
            Int64 curImgSize = (Int64)pi.Width * pi.Height;
            Int64 loopMax = pi.SamplesPerPixel;
            // With spp=3 the offsets are 1 and 2. With spp=1 both offsets are 0, so every weight
            // reads the same gray byte.
            Int64 redOffset = (spp - 1) / 2;
            Int64 blueOffset = (spp - 1);
            Int64 currBin = 0;
            Int64 i;
            Int64 pixelIndex = 0;
            int j = 0;
            int[] histData = new int[256];
            // This cast assumes a managed byte buffer with 8-bit samples. It walks pixels with a
            // step of spp and ignores row padding.
            byte[] pixelData = (byte[])pi.ImageBuffer.ManagedArray;
            for (i = 0; i < curImgSize; i++)
            {//no gamma applied
                // This is a weighted sum whose weights add up to 256 (54+183+19). Shifting right
                // by 8 keeps the bin within 0..255 for byte input. The clamp on the next line is
                // only a guard.
                currBin = (54 * pixelData[pixelIndex] + 183 * pixelData[pixelIndex + redOffset]
                                        + 19 * pixelData[pixelIndex + blueOffset]) >> 8;
                // CLAMP BIN to 0-255
                currBin = (currBin > 255) ? 255 : ((currBin < 0) ? 0 : currBin);
                histData[currBin]++;
                pixelIndex += loopMax;
            } 

            int sum = 0;
            int imageArea = pi.Width * pi.Height;
            float[] ranges = { .1f, 1.00f, 50.00f, 99.00f, 99.70f, 99.90f };
            this.pixelIntensityAtPerc = new int[6];

            for (i = 0; i < 6; i++)
            {
                // This is the pixel count needed at each percentile. For example, in a 1000x1000
                // image 50% gives 500000, and the first bin whose running total reaches it is
                // stored.
                sum = (int)((imageArea * ranges[i]) / 100d);
                currBin = 0;
                for (j = 0; j < 256; j++)
                {
                    currBin += histData[j];
                    if (currBin >= sum)
                    {
                        break;
                    }
                }
                // If no bin reaches the sum, j ends at 256 after the loop. That value is stored as
                // is.
                pixelIntensityAtPerc[i] = j;
                Debug.WriteLine(String.Format("Pix near {0}% = {1} bin value = {0}% =0{2}",
                                (Single)ranges[i], j, sum));
            }
        }

        public float DynamicRange
        {
            get
            {
                // Index 9 of the 11-slot histoInfo32 holds the dynamic range that GetInfoHdrHisto
                // filled in SetHdrHistogram.
                if (this.histoInfo32 != null)
                    return this.histoInfo32[9];
                else
                {
                    MiscUtils.TraceMsg("***ALERT couldn't retrieve DynamicRange because histInfo32 is null for {0} ", this);
                    return 0;
                }
            }
        }

        public int DynamicRangeInEV
        {
            get
            {
                // The dynamic range is a ratio, so log2 gives whole stops. For example, a ratio of
                // 1000 gives (int)9.97 = 9 EV. Values of zero or below return 0 rather than
                // negative infinity.
                if (this.DynamicRange > 0)
                    return (int)Math.Log(this.DynamicRange, 2);
                else
                    return 0;
            }
        }

        public float Percentile02th
        {
            get
            {
                if (this.histoInfo32 != null)
                    return this.histoInfo32[6];
                else
                {
                    MiscUtils.TraceMsg("***ALERT couldn't retrieve Percentile 0.02th because histInfo32 is null for {0} ", this);
                    return 0;
                }
            }
        }

        public float Percentile995th
        {
            get
            {
                // This derives the upper percentile as the low percentile times the dynamic range
                // ratio. Both values read 0 when no HDR histogram exists.
                return this.DynamicRange * this.Percentile02th;
            }
        }
    }//PhotoImage
}//end photo   
