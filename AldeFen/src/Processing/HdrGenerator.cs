/*
 * Merges a set of bracketed exposures, already loaded into one shared images buffer, into a single
 * 32-bit, three-sample HDR PhotoImage by calling native merge and deghost routines. PreLoading
 * stores a colour profile for raw inputs, and LoadImageBuffer decodes raws with a per-photo white
 * balance and undoes sideways orientations. ProcessPhoto then fills the per-image exposure values
 * in deltaT and allocates the result buffer tmp. It then deghosts, either from automatically
 * detected ghosts (Strong) or from a mask file (Moderate), or it merges directly. Last, it builds
 * the result image, optionally reduces chromatic aberration and noise, copies the input metadata
 * and publishes the result as OutputPhoto.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using Photomatix.Misc;
using Photomatix.Utils;

using Photomatix.Misc.Exceptions;
using AldeFen.Processing.Settings;
using AldeFen.Processing;


namespace AldeFen.Processing
{
    public class HdrGenerator : PhotoProcessor
    {
        /// <summary>
        /// True for any ghosting type except None. The Moderate branch can reset GhostingType to
        /// None during ProcessPhoto, which flips this value so that the plain-merge block runs
        /// instead.
        /// </summary>
        public bool DoUnghost
        {
            get { return (GhostingType != EGhostingType.None); }
        }

        /// <summary>
        /// Set only by SetCurve, when the native curve calculation returns 0; UsedToneCurve reports
        /// the inverse.
        /// </summary>
        private bool noToneCurve;
        
        public bool GuessMultipleEV
        {
            get { return this.guessMultiEV; }
            set { this.guessMultiEV = value; }
        }

        /// <summary>
        /// Per-image exposure values from GetDelta. GuessEV may overwrite them, and every native
        /// merge, ghost and deghost call reads them.
        /// </summary>
        private float[] deltaT;
        /// <summary>
        /// Sized to 1 &lt;&lt; bpsIn entries by SetCurve, which only ever writes curve[0].
        /// </summary>
        private float[] curve;

        /// <summary>
        /// When doSynchronize is true, the deghosting branch enters this monitor, pulses it and
        /// then blocks in Wait until another thread pulses it back.
        /// </summary>
        public object monitorSync = new object();
        public bool doSynchronize = false;
        private bool guessMultiEV = false;

        /// <summary>
        /// Lazily built single-bit table in which index i holds 0x80 &gt;&gt; i.
        /// </summary>
        private byte[] masque;
        /// <summary>
        /// Index array produced by InteropPM.fClassementCroissant from a copy of deltaT. It picks
        /// the middle image for Strong deghosting and the raw images that get enhanced.
        /// </summary>
        private int[] ordre;

        private byte[] Masque
        {
            get
            {
                // Built on first access only. For example, masque[3] = 0x80 >> 3 = 0x10.
                if (masque == null)
                {
                    masque = new byte[8];
                    masque[7] = 0x01;
                    masque[6] = 0x02;
                    masque[5] = 0x04;
                    masque[4] = 0x08;
                    masque[3] = 0x10;
                    masque[2] = 0x20;
                    masque[1] = 0x40;
                    masque[0] = 0x80;
                }
                return masque;
            }
        }

        public bool Is16Bits
        {
            get
            {
                bool res = false;
                // A null or empty InputPhotos gives false. With mixed inputs, one 16-bit photo is
                // enough to give true.
                if (InputPhotos != null && InputPhotos.Length > 0)
                {
                    foreach (PhotoImage ii in InputPhotos)
                    {
                        if (ii.BitsPerSample == 16)
                            res = true;
                    }
                }
                return res;
            }
        }

        public int[] OrderedImageIndexes
        {
            // Null until ProcessPhoto assigns a fresh array of NbImages entries. The array itself
            // is returned, so callers share it with this instance.
            get { return ordre; }
        }

        public HdrSettings CurrentSettings
        {
            // Null when settings is not an HdrSettings. The noise and chromatic-aberration
            // overrides below then fall back to the base values.
            get { return settings as HdrSettings; }
        }

        public bool UsedToneCurve
        {
            get { return !noToneCurve; }
        }

        public ECurveType CurveType
        {
            // CurveType and CurveTypeInt read and write the same "CurveType" property, stored as
            // an int.
            get { return (ECurveType)GetPropertyInt("CurveType"); }
            set { this["CurveType"] = (int)value; }
        }

        public int CurveTypeInt
        {
            get { return GetPropertyInt("CurveType"); }
            set { this["CurveType"] = value; }
        }

        public EGhostingType GhostingType
        {
            get { return (EGhostingType)GetPropertyInt("Ghosting"); }
            set { this["Ghosting"] = (int)value; }
        }

        public float GhostingStrength
        {
            get { return GetPropertyFloat("GhostingStrength"); }
            set { this["GhostingStrength"] = value; }
        }

        public int GhostingBasePhotoIndex
        {
            get { return GetPropertyInt("GhostingBasePhotoIndex"); }
            set { this["GhostingBasePhotoIndex"] = value; }
        }

        public string GhostingMaskFile
        {
            get { return GetPropertyString("GhostingMaskFile"); }
            set { this["GhostingMaskFile"] = value; }
        }

        public int ColorTemperature
        {
            get { return GetPropertyInt("ColorTemperature"); }
            set { this["ColorTemperature"] = value; }
        }

        public override ENoiseReductionType ReduceNoise
        {
            get { return CurrentSettings != null ? CurrentSettings.ReduceNoise : base.ReduceNoise; }
            // With no HdrSettings, the assigned value is dropped and the getter keeps returning
            // the base value.
            set { if (CurrentSettings != null) CurrentSettings.ReduceNoise = value; }
        }

        public override int NoiseReductionStrength
        {
            get { return CurrentSettings != null ? CurrentSettings.NoiseReductionStrength : base.NoiseReductionStrength; }
            set { if (CurrentSettings != null) CurrentSettings.NoiseReductionStrength = value; }
        }

        public override bool ReduceChromaticAberrations
        {
            get { return CurrentSettings != null ? CurrentSettings.ReduceChromaticAberrations : base.ReduceChromaticAberrations; }
            set { if (CurrentSettings != null) CurrentSettings.ReduceChromaticAberrations = value; }
        }

        #region Constructors: HdrGenerator
        public HdrGenerator()
        {
            Name = "HdrGenerator";
            settings = new HdrSettings();
            // -1 means no photo was chosen, so Strong deghosting uses the middle entry of ordre as
            // its fixed image.
            GhostingBasePhotoIndex = -1;
            AlignImages = true;
            CurveType = ECurveType.Profile;
            useGlobalBuffer = true;
            LoadThreaded = true;
        }
        #endregion
        private void SetDelta()
        {
            // ProcessPhoto calls this before any native call, because each of them takes deltaT.
            deltaT = GetDelta();
        }

        private void SetCurve()
        {
            // One entry per possible input level, for example 256 floats for 8-bit input or 65536
            // for 16-bit input. It needs deltaT and imagesBuffer to be loaded first.
            curve = new float[1 << bpsIn];
            if(CurveType == ECurveType.ToneCurve)
            {
                int ret = InteropWrapper.CalculateCurve(NbImages, w, h, bpsIn,
                                                        spp, deltaT, imagesBuffer, curve);
                // A native result of 0 marks the tone curve as unused and falls back to 2200, so
                // curve[0] becomes 2200 / 1000 = 2.2.
                if (ret == 0)
                {
                    noToneCurve = true;
                    ret = 2200;
                }

                curve[0] = ret / 1000f;
            }
            else if (CurveType == ECurveType.Profile)
            {
                // Uses the profile stored by SetProfile. It only applies when a non-empty profile
                // buffer exists.
                if (profileLen > 0 && profileBuffer != null)
                {
                    float[] profileCurves = new float[1];
                    int ret = InteropWrapper.TrcFromProfile(profileBuffer, profileLen, profileCurves);
                    if (ret > 0)
                    {
                        // A value read from the profile is kept only when it lies strictly between
                        // 0.99 and 2.9. In that case the stored curve type is switched to the int
                        // value 1; otherwise curve[0] stays 0.
                        if (profileCurves[0] > 0.99 && profileCurves[0] < 2.9)
                        {
                            curve[0] = profileCurves[0];
                            CurveTypeInt = 1;
                        }
                    }
                }
            }
        }

        protected override void LoadImageBuffer(int imageIndex)
        {
            PhotoImage inputPhoto = InputPhotos[imageIndex];

            // Raw inputs are decoded here rather than by the base loader, so entries 6 to 8 of the
            // info buffer are cleared and the colour space is set before decoding.
            if (inputPhoto.IsRaw)
            {
                inputPhoto.Info.InfoBuffer[8] = inputPhoto.Info.InfoBuffer[7] = inputPhoto.Info.InfoBuffer[6] = 0;
                inputPhoto.OutputColorSpace = this.OutputColorSpace;
                
                // Without a white-balance list, every raw uses the single ColorTemperature
                // property. With one, each photo gets the temperature stored for its own index.
                if (WhiteBalancesToUse == null)
                    inputPhoto.ColorTemperature = ColorTemperature;
                else
                {
                    inputPhoto.ColorTemperature = WhiteBalancesToUse.GetWhiteBalanceForPhoto(imageIndex).WhiteBalance.Temperature;
                }
                inputPhoto.ImageBuffer = inputPhoto.GetRawBuffer(loadAsBatch);

                // SW_SE orientations are unflipped by 270 and E_S orientations by 90; other
                // orientations are left as decoded.
                if (inputPhoto.Flip == PhotomatixLib.orientations.SW_SE || inputPhoto.Flip == PhotomatixLib.orientations.E_S)
                    inputPhoto.UnFlip(inputPhoto.Flip == PhotomatixLib.orientations.SW_SE ? 270 : 90);

                bytesUnAligned = false;
            }
            else
            {
                base.LoadImageBuffer(imageIndex);

                // For non-raw inputs only JPEGs are unflipped here; other formats keep the
                // orientation the base loader produced.
                if (inputPhoto.ImageFormat == EImageFormatType.Jpeg
                    && (inputPhoto.Flip == PhotomatixLib.orientations.SW_SE || inputPhoto.Flip == PhotomatixLib.orientations.E_S))
                    inputPhoto.UnFlip(inputPhoto.Flip == PhotomatixLib.orientations.SW_SE ? 270 : 90);
            }
        }

        protected override void PreLoading()
        {
            base.PreLoading();

            // Runs after the base preloading, so profileBuffer is ready for SetCurve and for the
            // result image's ICC profile.
            SetProfile();
        }

        private void SetProfile()
        {
            // Only raw inputs get a profile for the output colour space. A null or empty profile
            // leaves any earlier profileBuffer and profileLen unchanged.
            if (HasRaws)
            {
                byte[] prof = PhotomatixLib.GetColorProfileBuffer(OutputColorSpace);
                if (prof != null && prof.Length > 0)
                {
                    profileBuffer = prof;
                    profileLen = prof.Length;
                }
            }
        }


        protected override void InitProcess()
        {
            base.InitProcess();
        }

        #region Steps
        protected int ReduceCASteps
        {
            // Each optional stage adds 100 progress steps when enabled. With both
            // chromatic-aberration and noise reduction on, NumSteps is the base count plus 300.
            get { return CurrentSettings.ReduceChromaticAberrations ? 100 : 0; }
        }

        protected int GenerateHDRSteps
        {
            get { return 100; }
        }

        protected int DenoiseMergedImageSteps
        {
            get { return ReduceNoise == ENoiseReductionType.GenerateHDR ? 100 : 0; }
        }

        protected override int NumSteps
        {
            get { return base.NumSteps + ReduceCASteps + GenerateHDRSteps + DenoiseMergedImageSteps; }
        }
        #endregion

        private void RemoveImagesBuffer(PBuffer resImage)
        {
            // Does nothing unless DisposeBufferOnDisk is set.
            if(DisposeBufferOnDisk)
            {
                // The full length is read before the buffer goes to disk, so it can later be
                // compared with the result buffer.
                long l = imagesBuffer.FullLength;
                WriteBigBufferToDisk();
                // The preview is capped at 3000 pixels wide while keeping the aspect ratio. For
                // example, 6000x4000 gives 3000x2000, and 2400x1600 is kept as is.
                if (3000 >= w)
                    lowResSize = new Size(w, h);
                else
                    lowResSize = new Size(3000, (int)(3000f * h / w));
                lowResImagesBuffer = GetPreviewBigBuffer(lowResSize, false);

                // The deghost path passes null and so keeps imagesBuffer. The plain merge passes
                // tmp, so the images buffer is disposed and tmp is reallocated only if the images
                // buffer was larger than tmp.
                if (resImage != null)
                {
                    DisposeImagesBuffer(true);
                    if(l > resImage.FullLength)
                    {
                        resImage.Reallocate();
                    }
                    lowResImagesBuffer.Reallocate();
                }
            }
        }

        /// <summary>
        /// Merges the loaded images into tmp, optionally deghosting first. Out-of-memory errors are
        /// rethrown with user-facing hints; any other exception is traced and rethrown, and
        /// OutputPhoto is then not set.
        /// </summary>
        protected override void ProcessPhoto()
        {
            progress = base.NumSteps;
            SetDelta();
            MiscUtils.TraceMsg("({0}) Setting delta", Name);
            MiscUtils.TraceMsg("({0}) Setting curve", Name);
            // Three values filled by the native merge, later stored as PixelMin, PixelMax and
            // PixelAverage of the result.
            float[] mmm = new float[3];
            
            // Progress restarts at zero against the full NumSteps total for the merge stage.
            progress = 0;
            ProgressMeter.SetProgress(LocalText.TextTxtCombiHdr, progress, NumSteps);
                
            // Parameter block for the native ghost routines. Slot 0 holds GhostingStrength only
            // while ghosts are detected.
            float[] params_f = new float[60];
            params_f[2] = 0;
            // Stays true unless the ghost mask file can't be read or the ghosting type is neither
            // Strong nor Moderate.
            bool     vGhost = true;

            float[] curveBlend;
            int resultCode = 0;

            EExposureInfo expoDefault = ExifMissing();

            // Exposure values are estimated from image medians only when this option is on and the
            // EXIF exposure info is missing or can't tell the shots apart.
            if (GuessMultipleEV && expoDefault != EExposureInfo.Ok)
            {
                int[]  num = new int[NbImages];
                // One median per image goes into num, and GuessEV turns those values into new
                // exposure values in deltaT.
                resultCode = InteropPM.ImageMedian(NbImages, w, h, w * spp, spp, bpsIn, imagesBuffer, num);
                resultCode = InteropPM.GuessEV(0, NbImages, 0, num, deltaT);
            }
            GhostMask = null;
            ordre = new int[NbImages];
            int width = w;
            int height = h;
            // lenPyr counts the pixels of an image pyramid: the full image plus lenMax halved
            // levels, where lenMax = floor(log2(min(w, h))) - 1.
            long lenPyr = (long)width * height;
            int lenMax = height;
            if (height > width) lenMax = width;
            float logFloat = (float)(Math.Log(lenMax) / Math.Log(2));
            lenMax = (int)logFloat;
            lenMax--;
            int len = lenMax;
            int j = 0;
            int lenI = width, lenJ = height;
            j = 0;
            // Each level halves both sides and rounds up, so a side of 5 becomes 3. For a
            // 1024x1024 image there are 9 levels, from 512x512 down to 2x2, all added to
            // 1024*1024.
            for (; j < len; j++)
            {
                lenI = (lenI >> 1) + lenI % 2; lenJ = (lenJ >> 1) + lenJ % 2;
                lenPyr += (long)lenI * lenJ;
            }
            // Full-size result length of w*h*4, for example 48,000,000 for 4000x3000. A deghosted
            // preview instead gets the native pyramid length times spp times 4.
            long tmpLen = (long)w * (long)h * 4;
            if (DoUnghost && IsPreview)
                tmpLen = InteropWrapper.GetPyramLen(w, h) * spp * 4;

            // Receives the merged result. The finally block disposes it in every case, after the
            // result image has taken its own reference through PBuffer.GetNewRef.
            PBuffer tmp = null;
            int np = RegistryAccess.NumberOfProcessorsToUse;
            // The configured thread count is capped at the machine's processor count. It is passed
            // to raw enhancement and to pm_deghost.
            if (np > RegistryAccess.NumberOfProcessors) np = RegistryAccess.NumberOfProcessors;
            try
            {
                try
                {
                    tmp = MemoryManager.AllocMem(tmpLen, false);
                    tmp.ForceAllocation();

                }
                catch(OutOfMemoryException outOfMemEx)
                {
                    // The message gains hints: the image count when more than 3 images are used,
                    // the format name for 16-bit PSD or TIFF input, or a raw hint for raw input.
                    string message = LocalText.TextMsgOutOfMemory;

                    if (NbImages > 3)
                        message += "\n\n" + string.Format(LocalText.TextMsgOutOfMemoryTooManyPhotos, NbImages);

                    if (InputPhoto.BitsPerSample == 16 && (InputPhoto.ImageFormat == EImageFormatType.Psd || InputPhoto.ImageFormat == EImageFormatType.Tiff))
                        message += "\n\n" + string.Format(LocalText.TextMsgOutOfMemory16bitDepth, InputPhoto.ImageFormat == EImageFormatType.Psd ? "PSD" : "TIFF");
                    else if (InputPhoto.ImageFormat == EImageFormatType.Raw)
                        message += "\n\n" + LocalText.TextMsgOutOfMemoryRawPhotos;

                    throw new OutOfMemoryException(message, outOfMemEx);
                }

                #region DeGhosting
                if (DoUnghost)
                {
                    MiscUtils.TraceMsg("Ghosting of type {0} has been requested", GhostingType);
                    int k = 0; 
                    int curan = 0;
                    // Indexes of the images that ghosted areas are fixed to. All NbImages entries
                    // start at -1, and dg counts how many are filled.
                    indexFixedExpo = new int[NbImages];

                    for (int i = 0; i < NbImages; i++) indexFixedExpo[i] = -1;
                    int dg = 0;
                    long cntMGB = 0;
                    long ileft2 = 0;
                    // Per-image stride, used both to locate an image in imagesBuffer and as the
                    // block length in groupImageBuffer. bpsIn >> 3 is 1 for 8-bit and 2 for 16-bit
                    // input.
                    long bigLenI = size / (bpsIn >> 3);
                    if (doSynchronize)
                    {
                        MiscUtils.TraceMsg("HdrGenerator: About to enter monitor");
                        // Pulse wakes a thread already waiting on monitorSync. Wait then releases
                        // the lock, and this thread stays blocked until another thread pulses
                        // back.
                        Monitor.Enter(monitorSync);
                        MiscUtils.TraceMsg("HdrGenerator: About to pulse monitor");
                        Monitor.Pulse(monitorSync);
                        MiscUtils.TraceMsg("HdrGenerator: About to wait on monitor");
                        Monitor.Wait(monitorSync);
                        Monitor.Exit(monitorSync);
                        MiscUtils.TraceMsg("HdrGenerator: Finished waiting on monitor");
                    }

                    // A cancelled run disposes this processor and returns without setting
                    // OutputPhoto; the finally block still disposes tmp.
                    if (Cancelled)
                    {
                        Dispose();
                        return;
                    }

                    if (GhostingType == EGhostingType.Strong)
                    {
                        ProgressMeter.SetProgress(LocalText.TextHdrProcessingDetectGhosts, progress, NumSteps);
                        try
                        {
                            // One bit per pixel, rounded up. For example, 4000x3000 needs
                            // 1,500,000 bytes.
                            GhostMask = MemoryManager.AllocMem((long)Math.Ceiling((long)w * h / 8d), false);
                            GhostMask.ForceAllocation();
                            params_f[0] = GhostingStrength;
                            resultCode = InteropPM.pm_ghost_detect(params_f, NbImages, w, h, spp, bpsIn,
                                        0  //useMask
                                            , -1,    // maskVal
                                            deltaT,
                                            imagesBuffer,
                                            ghostMask);
                        }
                        catch (OutOfMemoryException e)
                        {
                            throw new OutOfMemoryException(LocalText.TextMsgOutOfMemoryDeghosting, e);
                        }
                        // Cleared so that pm_deghost later receives 0 in slot 0. Strong mode
                        // always fixes exactly one image.
                        params_f[0] = 0;
                        dg = 1;
                        // A user-chosen base photo wins. Otherwise the middle entry of ordre is
                        // used, for example ordre[2] with 5 images.
                        if (GhostingBasePhotoIndex >= 0)
                            indexFixedExpo[0] = GhostingBasePhotoIndex;
                        else
                        {
                            // fClassementCroissant is given a copy of deltaT, not deltaT itself.
                            float[] deltaTTemp = new float[deltaT.Length];
                            for (int kk = 0; kk < deltaT.Length; kk++)
                                deltaTTemp[kk] = deltaT[kk];
                            InteropPM.fClassementCroissant(NbImages, deltaTTemp, ordre);
                            indexFixedExpo[0] = ordre[NbImages / 2];
                        }

                        ProgressMeter.SetProgress(LocalText.TextTxtCombiHdr, progress, NumSteps);
                    }
                    else if (GhostingType == EGhostingType.Moderate)
                    {
                        MiscUtils.TraceMsg("HdrGenerator: Starting manual deghosting");

                        // With no mask file named, the rectangles already held in
                        // CoordGhostedRects and PhotoAssignedGhostedRects are used.
                        if (!string.IsNullOrEmpty(GhostingMaskFile))
                        {
                            int[] assignedPhotoIndexes = null;
                            byte[][] coordRects = null;
                            int numPhotosInMaskFile;

                            bool res = InteropWrapper.GetGhostMaskBitmaps(GhostingMaskFile, width, height, out numPhotosInMaskFile, out assignedPhotoIndexes, out coordRects);
                            if (res)
                            {
                                MiscUtils.TraceMsg("HdrGenerator: Ghost mask file {0} read", GhostingMaskFile);
                                CoordGhostedRects = coordRects;
                                PhotoAssignedGhostedRects = assignedPhotoIndexes;
                            }
                            else
                            {
                                MiscUtils.TraceMsg("HdrGenerator: Ghost mask file {0} couldn't be read, not doing deghosting", GhostingMaskFile);
                                vGhost = false;
                                // Resetting the type makes DoUnghost false, so the plain-merge
                                // block below produces the result instead.
                                GhostingType = EGhostingType.None;
                            }
                        }
                       
                        if(vGhost)
                        { 
                            if (coordGhostedRects.Length != photoAssignedGhostedRects.Length)
                                throw new PhotomatixException("Ghosting coordinates and images arrays length does not match");

                            // Gathers the distinct assigned photo indexes in first-seen order. For
                            // example, rectangles assigned to photos 2, 0, 2, 1 give
                            // indexFixedExpo = 2, 0, 1 and dg = 3.
                            for (int i = 0; i < coordGhostedRects.Length; i++)
                            {
                                curan = photoAssignedGhostedRects[i];
                                if (dg == 0)
                                {
                                    indexFixedExpo[0] = curan;
                                    dg++;
                                }
                                else
                                {
                                    for (k = 0; k < NbImages; k++)
                                        if (curan == indexFixedExpo[k]) break;
                                    if (k == NbImages)
                                    {
                                        indexFixedExpo[dg] = curan;
                                        dg++;
                                    }

                                }
                            }

                            // The mask holds dg zeroed bit planes of ceil(w*h/8) bytes each, one
                            // plane per fixed image. With dg = 0 there is no mask.
                            long lenGh = (int)Math.Ceiling((long)w * h / 8d) * dg;
                            GhostMask = lenGh > 0 ? MemoryManager.AllocMem((long)Math.Ceiling((long)w * h / 8d) * dg, false) : null;
                            if (GhostMask != null) GhostMask.Clear();
                            // Each rectangle bitmap is ORed into the plane of its photo. The
                            // plane's byte offset is k*w*h/8, for example 1,500,000 for k = 1 at
                            // 4000x3000.
                            for (int i = 0; i < coordGhostedRects.Length; i++)
                            {
                                byte[] curMask = coordGhostedRects[i];
                                curan = photoAssignedGhostedRects[i];
                                for (k = 0; k < dg; k++)
                                    if (curan == indexFixedExpo[k]) break;
                                ileft2 = 0;
                                cntMGB = (long)k * w * h;

                                MiscUtils.TraceMsg("About to fill curMask #{0}({1}) of length {2} and size: {3}x{4}", i, k, curMask.Length, w, h);
                                InteropPM.mergeBlocksWithOr(h * w >> 3, curMask, ileft2, ghostMask, cntMGB >> 3);
                            }
                        }
                    }
                    else vGhost = false;

                    if (vGhost)
                    {
                        MiscUtils.TraceMsg("Blending an HDR image...");
                        // deltaT is read again from GetDelta, which replaces any values GuessEV
                        // wrote earlier.
                        deltaT = GetDelta();
                        // Holds dg image blocks of bigLenI samples, with the merged result written
                        // after them at offset dg*bigLenI. The using block disposes it after
                        // deghosting.
                        using (PBuffer groupImageBuffer = MemoryManager.AllocMem(dg * bigLenI * (bpsIn >> 3) + (long)w * h * 4))
                        {
                            try
                            {
                                groupImageBuffer.ForceAllocation();
                            }
                            catch (OutOfMemoryException outOfMemoryException)
                            {
                                throw new OutOfMemoryException(LocalText.TextMsgOutOfMemoryDeghosting, outOfMemoryException);
                            }

                            curveBlend = new float[1 << bpsIn];
                            MiscUtils.TraceMsg("About to call pm_hdr_merge for blending: k={0}, w={1}, h={2}, spp={3}, bps={4}", NbImages, w, h, spp, bpsIn);
                            resultCode = InteropPM.pm_hdr_merge(new PhotomatixCallbacks.ProgressCallback(HandleCallBack), 0,
                                        NbImages,
                                        w, h, spp, bpsIn, 0,
                                        curveBlend, -1, deltaT, imagesBuffer,
                                        mmm,
                                        groupImageBuffer, dg * bigLenI);
                            MiscUtils.TraceMsg("pm_hdr_merge returned: {0}", resultCode);
                            curveBlend = null;
                            // Drops the blend curve and forces a collection before the large
                            // copies and the deghost call.
                            GC.Collect();

                            float[] deltaTTemp = new float[deltaT.Length];
                            for (int kk = 0; kk < deltaT.Length; kk++)
                                deltaTTemp[kk] = deltaT[kk];
                            InteropPM.fClassementCroissant(NbImages, deltaTTemp, ordre);
                            float[] deltaTG = new float[NbImages];
                            ileft2 = 0;
                            curan = 0;
                            // Copies each fixed image into consecutive blocks and collects its
                            // exposure value in deltaTG in the same order. 16-bit sources are read
                            // at twice the offset with a row stride of w*spp*2 and converted to 8
                            // bits.
                            for (; curan < dg; curan++)
                            {
                                switch (bpsIn)
                                {
                                    case 8:
                                        InteropPM.CopyMem(imagesBuffer, (long)indexFixedExpo[curan] * bigLenI, bigLenI, groupImageBuffer, ileft2);
                                        break;
                                    case 16:
                                        long rr = (long)indexFixedExpo[curan] * bigLenI * 2;
                                        int buf_w_spp = w * spp * 2;
                                        InteropPM.from16to8copy(w, h, spp, buf_w_spp, imagesBuffer, rr, groupImageBuffer, ileft2);
                                        break;
                                }
                                ileft2 += bigLenI;
                                deltaTG[curan] = deltaT[indexFixedExpo[curan]];
                                MiscUtils.TraceMsg("{3}x{4} cntExpo: {5}    nbImages: {6}    spp: {7}    bpsIn: {8} indexFixedExpo: {0}     exposureTimes:  {1:F2}     normalized:  {2:F2}",
                                      indexFixedExpo[curan], deltaTTemp[indexFixedExpo[curan]], deltaTG[curan], w, h, dg, NbImages, spp, bpsIn);
                            }

                            // True raws, excluding non-raw DNGs, get enhanced from index NbImages
                            // / 2 upward in ordre. For example, 5 images enhance ordre[2] to
                            // ordre[4]. A single image gives a start of 1, so no image is
                            // enhanced.
                            if(InputPhoto.IsRaw && ! InputPhoto.Info.IsNonRawDNG)
                            {
                                long offsetInputImageBuffer = size;
                                k = NbImages / 2 > 0 ? NbImages / 2 : 1;
                                for (; k < NbImages; k++)
                                    resultCode = InteropWrapper.EnhanceRawConvertedImage(np, w, h,
                                      (int)w * spp, 
                                      bpsIn, 
                                      this.rawColorScalingNoHL,
                                      k == 0 ? 1.4F : 2.0F, imagesBuffer, offsetInputImageBuffer * ordre[k]); 
                            }
                            // Passing null writes the images to disk and builds the preview when
                            // DisposeBufferOnDisk is set, but keeps imagesBuffer for pm_deghost.
                            RemoveImagesBuffer(null);
                            MiscUtils.TraceMsg("About to call pm_deghost: cntExpo={0}(+1) w={1}, h={2}, lenPyram={3}\nindexFixedExpo={4}\nnormExpos={5}\nmmm={6}",
                                                dg, w, h, lenPyr, MiscUtils.DumpArray(indexFixedExpo), MiscUtils.DumpArray(deltaTG), MiscUtils.DumpArray(mmm));
                            InteropPMStructs.optim_param_struct prepareMemParams = new InteropPMStructs.optim_param_struct();
                            prepareMemParams.nbProc = np;
                            prepareMemParams.readFromDisk = 0;

                            prepareMemParams.methodType = 0;
                            prepareMemParams.sourceFile = null;
                            prepareMemParams.tempFile0 = null;
                            prepareMemParams.tempFile1 = null;
                            prepareMemParams.tempFile2 = null;
                            prepareMemParams.tempFile3 = null;
                            prepareMemParams.tempFile4 = null;
                            prepareMemParams.tempFile5 = null;

                            // Takes dg + 1 as the image count. A preview writes straight into tmp;
                            // a full run writes into imagesBuffer, copies tmpLen into tmp and then
                            // frees imagesBuffer.
                            resultCode = InteropPM.pm_deghost(prepareMemParams,
                                                new PhotomatixCallbacks.ProgressCallback(HandleCallBack),
                                                params_f, dg + 1, w, h, 0,
                                                0,
                                                3,
                                                32, 32, 16, 32,
                                                lenPyr,
                                               0, 0,
                                                deltaTG,
                                                groupImageBuffer,
                                                indexFixedExpo,
                                                ghostMask,
                                                mmm,
                                                IsPreview ? tmp : imagesBuffer);
                            if (!IsPreview)
                            {
                                InteropPM.CopyMem(imagesBuffer, 0, tmpLen, tmp, 0);
                                imagesBuffer.Dispose();
                                imagesBuffer = null;
                            }
                            MiscUtils.TraceMsg("pm_deghost returned: {0}", resultCode);
                            // -4 becomes the deghost out-of-memory exception, and any other
                            // negative code becomes a ProcessException.
                            if (resultCode == -4)
                                throw new OutOfMemoryHdrGenerationDeghost();
                            else if (resultCode < 0)
                                throw new ProcessException(resultCode);
                        }
                        // On 32-bit platforms both large buffers are reallocated after deghosting.
                        if(!RegistryAccess.IsPlatform64Bits)
                        {
                            if (tmp != null) tmp.Reallocate();
                            if (lowResImagesBuffer != null) lowResImagesBuffer.Reallocate();
                        }
                    }
                    MiscUtils.TraceMsg("Finished deghosting part 1");
                }
                #endregion

                #region No Deghosting
                // Also runs when Moderate deghosting gave up because its mask file couldn't be
                // read.
                if (!DoUnghost)
                {
                    MiscUtils.TraceMsg("({0}) About to merge to HDR", Name);
                    curveBlend = new float[1 << bpsIn];
                    try
                    {
                        // Merges every input straight into tmp at offset 0, with no ghost
                        // handling.
                        resultCode = InteropPM.pm_hdr_merge(new PhotomatixCallbacks.ProgressCallback(HandleCallBack),
                            0,
                            NbImages,
                            w, h, spp, bpsIn, 0,
                            curveBlend, -1, deltaT, imagesBuffer,
                            mmm,
                            tmp, 0);
                    }
                    catch (OutOfMemoryException outOfMemoryException)
                    {
                        string message = LocalText.TextMsgOutOfMemory;

                        if (NbImages > 3)
                            message += "\n\n" + string.Format(LocalText.TextMsgOutOfMemoryTooManyPhotos, NbImages);

                        if (InputPhoto.BitsPerSample == 16 && (InputPhoto.ImageFormat == EImageFormatType.Psd || InputPhoto.ImageFormat == EImageFormatType.Tiff))
                            message += "\n\n" + string.Format(LocalText.TextMsgOutOfMemory16bitDepth, InputPhoto.ImageFormat == EImageFormatType.Psd ? "PSD" : "TIFF");
                        else if (InputPhoto.ImageFormat == EImageFormatType.Raw)
                            message += "\n\n" + LocalText.TextMsgOutOfMemoryRawPhotos;

                        throw new OutOfMemoryException(message, outOfMemoryException);
                    }

                    ProgressMeter.SetProgress(1, 1);
                    
                    curveBlend = null;
                    GC.Collect();
                    // Only negative results count as failures; zero or positive results continue.
                    if (resultCode < 0)
                        throw new PhotomatixException(string.Format("Error while merging to HDR: {0}", resultCode));

                    // Same raw enhancement as in the deghost path, after ordre is rebuilt from a
                    // copy of deltaT.
                    if (InputPhoto.IsRaw && !InputPhoto.Info.IsNonRawDNG)
                    {
                        long offsetInputImageBuffer = size;

                        float[] deltaTemp = new float[deltaT.Length];
                        for (int kk = 0; kk < deltaT.Length; kk++)
                            deltaTemp[kk] = deltaT[kk];
                        InteropPM.fClassementCroissant(NbImages, deltaTemp, ordre);
                        for (int k = NbImages / 2 > 0 ? NbImages / 2 : 1; k < NbImages; k++)
                            resultCode = InteropWrapper.EnhanceRawConvertedImage(np, w, h,
                              (int)w * spp, 
                              bpsIn, 
                              this.rawColorScalingNoHL,
                              k == 0 ? 1.4F : 2.0F, imagesBuffer, offsetInputImageBuffer * ordre[k]);
                    }
                    // Passing tmp lets the images buffer be disposed once the merge no longer
                    // needs it.
                    RemoveImagesBuffer(tmp);
                }
                #endregion

                MiscUtils.TraceMsg("({0}) Creating results HDR image", Name);
                // Uses the width and height captured before any rotation, with 3 samples at 32
                // bits each.
                PhotoImage resImage = new PhotoImage(width, height, 3, 32, EImageFormatType.HdrSource, EPhotoImageType.Image);
                resImage.PixelDimensions = mmm;
                
                resImage.ImageBuffer = PBuffer.GetNewRef(tmp);

                // Raws that were not flipped on load are rotated here instead, and their size is
                // swapped, for example 6000x4000 to 4000x6000.
                if (!FlipRawsOnLoad && (InputPhoto.IsRaw && (InputPhoto.Flip == PhotomatixLib.orientations.SW_SE || InputPhoto.Flip == PhotomatixLib.orientations.E_S)))
                {
                    resImage.ImageBuffer = InteropWrapper.GetRotatedHdr(resImage, InputPhoto.Flip == PhotomatixLib.orientations.SW_SE ? 270 : 90);
                    resImage.Size = new Size(resImage.Height, resImage.Width);
                }

                // Each optional stage reports progress from zero against its own step count, not
                // against NumSteps.
                if (ReduceChromaticAberrations)
                {
                    MiscUtils.TraceMsg("({0}) Removing CA", Name);
                    progress = 0;
                    ProgressMeter.SetProgress(LocalText.TextTxtReduceCA, progress, ReduceCASteps);
                    resImage.ReduceCA(32);
                    progress += ReduceCASteps;
                    ProgressMeter.SetProgress(LocalText.TextTxtReduceCA, progress, ReduceCASteps);
                }
 
                if (ReduceNoise == ENoiseReductionType.GenerateHDR)
                {
                    MiscUtils.TraceMsg("({0}) Reducing noise", Name);
                    progress = 0;
                    ProgressMeter.SetProgress(LocalText.TextTxtReduceNoise, progress, DenoiseMergedImageSteps);
                    // The strength comes from the combination settings entry "GenerateHDR", not
                    // from NoiseReductionStrength.
                    resImage.ReduceNoise1(RegistryAccess.CombinationSettings.GetNoiseReductionStrength("GenerateHDR"));
                    progress += DenoiseMergedImageSteps;
                    ProgressMeter.SetProgress(LocalText.TextTxtReduceNoise, progress, DenoiseMergedImageSteps);
                }

                MiscUtils.TraceMsg("({0}) Finalizing HDR image", Name);
                
                // The statistics filled by the native merge set the range and average used for the
                // HDR histogram.
                resImage.PixelMin = mmm[0];
                resImage.PixelMax = mmm[1];
                resImage.PixelAverage = mmm[2];
                resImage.SetHdrPixelDimensions();
                resImage.SetHdrHistogram();
                resImage.BitsPerSample = 32;

                // The result carries the metadata collected from the loaded inputs.
                resImage.DPI = dpi;
                resImage.Orientation = orientation;
                resImage.ExifBuffer = exifBuffer;
                resImage.GpsBuffer = gpsBuffer;
                resImage.IccProfile = profileBuffer;
                resImage.ProfileLen = profileLen;
                resImage.IptcBuffer = iptcBuffer;
                resImage.XmpData = xmpDataBuffer;
                resImage.LensInfo = lensInfo;
                resImage.IptcLen = ipctLen;
                resImage.KeywordAdded = 0;

                string newFileName = GetSetOutputFileName();

                // The file name is only replaced when one was produced, and it is then prefixed
                // with the image's file path.
                if (newFileName != null)
                    resImage.FileName = resImage.FilePath + newFileName;

                MiscUtils.TraceMsg("({0}) Photo '{1}' created", Name, resImage.FileName);

                // OutputPhoto is set only when every stage above succeeds.
                OutputPhoto = resImage;
                MiscUtils.TraceMsg("({0}) Done processing photo", Name);
            }
            catch (OutOfMemoryException oec)
            {
                MiscUtils.TraceMsg("({0}) Out of memory processing photo", Name);
                throw oec;
            }
            catch (Exception e)
            {
                MiscUtils.TraceMsg("({0}) Exception processing photo: {1}", Name, e);
                throw;
            }
            finally
            {
                // Runs on success, failure and cancellation alike.
                if (tmp != null) tmp.Dispose();
            }
        }
    }
}
