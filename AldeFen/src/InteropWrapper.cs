/*
 * Wraps the native InteropPM entry points so the rest of the program can work with PBuffer
 * objects, managed arrays and exceptions instead of raw return codes. Most methods that produce an
 * image follow the same pattern: allocate a PBuffer through MemoryManager, let the native routine
 * fill it, return it, and dispose it if anything throws, so the caller owns the buffer only when
 * the call succeeds. Some wrappers turn negative native codes into specific exceptions, while
 * others return the code or null for the caller to check. The blending methods describe input and
 * output geometry in a dim_param_struct before calling native fusion code. Two larger routines
 * rasterise ghost-mask contours into 1-bit masks with System.Drawing and decode the hex-encoded
 * lens list that the native lens matcher writes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

using Excep=Photomatix.Misc.Exceptions;
using imMisc = Photomatix.Misc;
using Photomatix.Utils;

namespace AldeFen
{
    /// <summary>
    /// Wrapper for the interop methods that return int as error code and need allocated buffer for the
    /// result. Also included: create empty buffer for image output, and sort out methods that need to be
    /// called multiple times.
    /// </summary>
    public class InteropWrapper
    {
        public static int[] GetHdrHistogram(int w,int h,imMisc.PBuffer pBuffer,long offset, float[] pixDim)
        {
            // The histogram gets 65536 int bins, freshly allocated on each call, and the native
            // routine fills them in place.
            int[] histoHDR = new int[65536];
            int retCode = InteropPM.GetHdrHistogram(w,h,pBuffer,pixDim,histoHDR);
            // Only negative codes count as failure here; zero and positive codes pass through, and
            // the filled histogram is returned.
            if(retCode < 0)
                throw new Excep.CantOpenHdrException(retCode,
                                                     Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibTone);
            return histoHDR;
        }

        /// <summary>
        /// Takes the three-float array from GetHdrPixelDimensions and a histogram in the shape
        /// GetHdrHistogram returns, and reduces them to a fixed set of eleven floats.
        /// </summary>
        public static float[] GetInfoHdrHisto(float[] pixDim,int bps,int[] histoHDR)
        {
            // Eleven floats are allocated for the native call to fill; a caller that indexes past
            // slot 10 fails in managed code.
            float[] param10 = new float[11];
            int retCode = InteropPM.GetInfoHdrHisto(pixDim,bps,histoHDR,param10);
            if(retCode < 0)
                throw new Excep.CantOpenHdrException(retCode,
                                                     Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibTone);
            return param10;
        }

        /// <summary>
        /// Reads an HDR file into a newly allocated buffer. The caller must pass the image size in
        /// advance, because the buffer is sized from w and h before the file is opened.
        /// </summary>
        public static imMisc.PBuffer GetHdrImage(string fileName,int w,int h)
        {
            imMisc.PBuffer pBuffer = null;
            try {
                // Four bytes per pixel are reserved. The operands are widened to long so that
                // large images don't overflow int; for example, 1000 x 800 pixels gives 3,200,000
                // bytes.
                pBuffer = imMisc.MemoryManager.AllocOptimal((long)w*(long)h*sizeof(int), false);
                int[] dim = new int[] { w,h };
                // The dimensions go to the native reader as a two-element int array in the order
                // width, height.
                int retCode = InteropPM.ReadRadianceFileWithLoadingInMem(fileName,dim,pBuffer);
                if(retCode < 0)
                    throw new Excep.CantOpenHdrException(retCode,
                                                         Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibRaw);
                return pBuffer;
            }
            catch(Exception) {
                // The buffer is released before the exception is rethrown, so a failed read leaves
                // no allocation behind; the bare throw keeps the original stack trace.
                if(pBuffer!=null)
                    pBuffer.Dispose();
                throw;
            }
        }
        // GetHDRPixelDim
        public static float[] GetHdrPixelDimensions(int w,int h,imMisc.PBuffer pBuffer,long offset)
        {
            // GetHdrMinMax writes exactly three floats, and this array is what GetHdrHistogram and
            // GetInfoHdrHisto later take as pixDim.
            float[] pixelDim = new float[3];
            int retCode = InteropPM.GetHdrMinMax(w,h,pBuffer,offset,pixelDim);
            // A negative code raises CantOpenHdrException tagged with the HDR location rather than
            // the tone or raw location used by the other readers.
            if(retCode < 0)
                throw new Excep.CantOpenHdrException(retCode,
                                                     Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibHdr);
            return pixelDim;
        }

        public static float[] GetHdrPixelDimensions(int w,int h,imMisc.PBuffer pBuffer)
        {
            // This overload reads from the start of the buffer by passing an offset of zero.
            return GetHdrPixelDimensions(w,h,pBuffer,0);
        }

        // ReadExrFile
        public static float[] GetExrPixelDimensionsAndBuffer(string fileName, imMisc.PBuffer bufImage)
        {
            // Unlike GetHdrImage, this method allocates no image memory: bufImage must already be
            // large enough for the EXR data, and only the three-float array is created here.
            float[] pixelDim = new float[3];
            int retCode = InteropPM.ReadExrFile(fileName,pixelDim,bufImage);
            if(retCode < 0)
                throw new Excep.CantOpenHdrException(retCode,
                                                     Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibHdr);
            return pixelDim;
        }

        public static int RawConvert(string fileName, int conversionType, bool highlightRecovery,
                                     int outColorSpace, int whiteBalance, int[] infos,int rowOut,bool isBgr,
                                     bool applySRGB, imMisc.PBuffer pImage, long offset)
        {
            // retCode starts at Int32.MinValue so that, if raw_convert throws before it returns,
            // the trace in the finally block shows this sentinel instead of a real code.
            int retCode = Int32.MinValue;
            try {
                // The order of the options array is fixed by the native side: conversion type,
                // output colour space, white balance, then highlight recovery as 1 or 0.
                int[] options = new int[] { conversionType, outColorSpace, whiteBalance,
                                            highlightRecovery ? 1 : 0 };

                // The processor count comes from RegistryAccess rather than from a parameter, so
                // every raw conversion uses the configured thread count.
                retCode = InteropPM.raw_convert(imMisc.RegistryAccess.NumberOfProcessorsToUse,fileName, options, infos,
                                                rowOut, isBgr ? 1 : 0, applySRGB ? 1 : 0, pImage, offset);
                // Code -4 is checked before the general negative test so that it becomes
                // OutOfMemoryException instead of CantOpenHdrException.
                if(retCode == -4)
                    throw new OutOfMemoryException();
                if(retCode<0)
                    throw new Excep.CantOpenHdrException(retCode,
                                                         Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibRaw);
            }
            finally {
                // This runs on every exit path, including thrown exceptions, so the trace always
                // records how the conversion ended.
                MiscUtils.TraceMsg("Out of RawConvert retCode={0}", retCode);
            }
            // Only non-negative codes get this far and are returned unchanged.
            return retCode;
        }

        // load_buffer
        public static imMisc.PBuffer ReadTemporaryBytes(string fileName)
        {
            // The start time is taken before the file size is read, so the logged duration covers
            // the file lookup, the allocation and the native read.
            DateTime start = DateTime.Now;
            System.IO.FileInfo fi = new System.IO.FileInfo(fileName);
            // The buffer length comes from the file length on disk, so the whole file is loaded in
            // one piece.
            long bufLen = fi.Length;
            imMisc.PBuffer buf = null;
            try {
                buf = imMisc.MemoryManager.AllocMem(bufLen, false);


                // The native routine reports the number of bytes it read through a one-element
                // IntPtr array.
                IntPtr[] count = new IntPtr[1];
                InteropPM.load_buffer(fileName, buf, bufLen, count);

                // A short read throws, so a returned buffer always holds exactly bufLen bytes; the
                // count is widened to long before the comparison.
                if ((long)count[0] != bufLen)
                    throw new Excep.PhotomatixException("Can't load temporary buffer");

                TimeSpan diff = DateTime.Now - start;
                MiscUtils.TracePerf("Time to read {0} bytes from disk: {1}", bufLen, diff);
                return buf;
            }
            catch (Exception) {
                // The buffer is released on any failure, including a short read, before the
                // exception is rethrown.
                if (buf != null) buf.Dispose();
                throw;
            }
        }

        // This call is used very often but could be used for very small
        // amounts of data, so no optimization for big amounts of buffers
        public static string WriteTemporaryBytes(imMisc.PBuffer buf, long len, string tempRootFolder)
        {
            DateTime start = DateTime.Now;

            string fileName = null;

            // The file name is chosen before any data is written and is the only result, so the
            // caller needs it to locate the saved bytes later.
            fileName = imMisc.RegistryAccess.GetTemporaryFileName(tempRootFolder);

            // Writes len bytes from the start of buf; len, not buf.Length, decides how much goes
            // to disk.
            InteropPM.save_buffer(fileName,buf,len);

            TimeSpan diff = DateTime.Now - start;
            // Write time is traced the same way as in ReadTemporaryBytes.
            MiscUtils.TracePerf("Time to write {0} bytes to disk: {1}", len, diff);
            return fileName;
        }
        public static string WriteTemporaryBytes(imMisc.PBuffer buf, long len)
        {
            // Passes a null root folder, which leaves the choice of folder to
            // GetTemporaryFileName.
            return WriteTemporaryBytes(buf, len, null);
        }
        // GetEV
        public static void GetEV(int nbImages, float[] exifArray)
        {
            // The native routine works directly on exifArray; nothing is returned and no code is
            // checked.
            InteropPM.GetEV(nbImages,exifArray);
        }
        // GuessEV
        public static void GuessEV(bool isThumbnail, int nbImages, float evSpacing,
                                   int[] averageBuffer, float[] exifArray)
        {
            // The boolean thumbnail flag is converted to 1 or 0 for the native side; averageBuffer
            // and exifArray go through as they are.
            InteropPM.GuessEV(isThumbnail?1:0,
                              nbImages, evSpacing,averageBuffer,
                              exifArray);
        }
        /// <summary>
        /// Passes the native code through unchanged, so any failure check is up to the caller.
        /// </summary>
        public static int LoadImagesBufferFlat(int imageIndex,long imagesSize,imMisc.PBuffer sourceImage,imMisc.PBuffer imagesBuffer)
        {
            return InteropPM.LoadImagesBufferFlat(imageIndex,imagesSize,sourceImage,imagesBuffer);
        }

        /// <summary>
        /// Like LoadImagesBufferFlat, this returns the raw native code without raising an
        /// exception; the extra geometry arguments describe the layout of sourceImage.
        /// </summary>
        public static int LoadImagesBuffer(int imageIndex,int width,int height, int rowStride,
                                           int spp,int bps, imMisc.PBuffer sourceImage,
                                           imMisc.PBuffer imagesBuffer)
        {
            return InteropPM.LoadImagesBuffer(imageIndex,
                                                          width,
                                                          height, rowStride,
                                                          spp, bps,
                                                          sourceImage,
                                                          imagesBuffer);
        }

        /// <summary>
        /// The curve array is supplied by the caller and filled in place, with one deltaT entry
        /// used for each of the nbImages images; the native code comes back unchanged.
        /// </summary>
        public static int CalculateCurve(int nbImages, int width, int height, int bps, int spp,
                                           float[] deltaT, imMisc.PBuffer imagesBuffer,
                                           float[] curve)
        {
            return InteropPM.CalculateCurve(nbImages,width,height, bps, spp,
                                                         deltaT, imagesBuffer,
                                                         curve);
        }
        /// <summary>
        /// Get the exposure LUT for HDR
        /// </summary>
        /// <param name="expLut">Output parameter, array must be already allocated.</param>
        /// <returns>See PhotomatixLib'S GetExpLut method</returns>
        public static int GetExpLut(float[] expLut)
        {
            // The second argument is fixed here, so callers can only supply the output table.
            return InteropPM.exp_lut(expLut,-8/*0.00390625*/);
        }

        //trc_from_profile
        public static int TrcFromProfile(byte[] profileBuffer,int lenProfile,float[] fgamma)
        {
            // lenProfile tells the native side how many bytes of profileBuffer to read; fgamma is
            // an output array filled in place.
            return InteropPM.trc_from_profile(profileBuffer,lenProfile,fgamma);
        }

        // ExtractColorProfile
        public static int ExtractColorProfile(imMisc.EColorProfile outColorSpace, byte[] profileBuf)
        {
            string profileName;
            // Only sRGB and AdobeRGB have their own entries; every other enum value, including
            // out-of-range values cast from int, selects the third profile file.
            switch (outColorSpace)
            {
                case imMisc.EColorProfile.sRGB:
                    profileName = "sRGB Profile.icc";
                    break;
                case imMisc.EColorProfile.AdobeRGB:
                    profileName = "AdobeRGB1998.icc";
                    break;
                default:
                    profileName = "ProPhoto.icm";
                    break;
            }
            // The folder and the file name are joined with no separator, so IccProfilesPath must
            // already end with one; for example, "/profiles/" plus "AdobeRGB1998.icc" gives
            // "/profiles/AdobeRGB1998.icc".
            string profileFile = String.Format("{0}{1}", imMisc.RegistryAccess.IccProfilesPath, profileName);

            // profileBuf must be allocated by the caller and big enough for the profile; the
            // native code is returned unchanged.
            return InteropPM.ExtractColorProfile(profileFile, profileBuf);
        }

        /// <summary>
        /// Overloaded, for backward compatibility
        /// </summary>
        public static int ExtractColorProfile(int iOutColorSpace, byte[] profileBuf)
        {
            // The int is cast without validation, so an undefined value falls to the default
            // profile in the enum overload.
            imMisc.EColorProfile outColorSpace = (imMisc.EColorProfile)iOutColorSpace;

            return ExtractColorProfile(outColorSpace,profileBuf);
        }

        public static int[] AlignImagesTranslation(float maxShift,int noCrop,
            int nbImages,int width,int height,int spp,int bps,imMisc.PBuffer imagesBuffer,
            imMisc.PhotomatixCallbacks.ProgressCallback callback)
        {
            // dims works in both directions: slot 0 carries the noCrop flag in, and the same array
            // is what comes back after the native call has filled it.
            int[] dims = new int[2];
            dims[0] = noCrop;

            // The progress callback is passed to native code and called from there while alignment
            // runs.
            int retCode = InteropPM.tr_align(maxShift,nbImages,width,height,spp,bps,dims,imagesBuffer,callback);
            MiscUtils.TraceMsg("tr_align returned: {0}", retCode);
            // Failure is reported as null rather than as an exception, so callers must check for
            // null before using the dimensions.
            if(retCode < 0)
                return null;
            else
                return dims;
        }

        public static int[] AlignImagesRotation(int nbProc,int noCrop,int shiftMaxX,int shiftMaxY,
                               bool perspectiveCorrection,
                               int nbImages,int width,int height,int spp,int bps,imMisc.PBuffer imagesBuffer,
                                imMisc.PhotomatixCallbacks.ProgressCallback callback)
        {
            // As in the translation variant, noCrop goes in through dims[0] instead of as a
            // separate argument.
            int[] dims = new int[2];
            dims[0] = noCrop;

            // The perspective flag becomes 1 or 0; nbProc is passed straight through, unlike
            // HSAdjust, which clamps its processor count.
            int retCode = InteropPM.rt_align(nbProc,shiftMaxX,shiftMaxY,perspectiveCorrection?1:0,
                                        nbImages,width,height,spp,bps,dims,imagesBuffer,callback);
            MiscUtils.TraceMsg("rt_align returned: {0}", retCode);
            // A negative code yields null, and the code itself is only written to the trace.
            if(retCode < 0)
                return null;
            else
                return dims;
        }

        public static int[] GetImageMedian(int nbImages,int width,int height,int rowStride,int spp,int bps,
                                           imMisc.PBuffer imageBuf)
        {
            // One int is allocated for each image, so nbImages must match the number of images
            // stored in imageBuf.
            int[] exifs = new int[nbImages];
            // The array is returned as the native call leaves it; no return code is examined.
            InteropPM.ImageMedian(nbImages,width,height,rowStride,spp,bps,imageBuf,exifs);
            return exifs;
        }

        /// <summary>
        /// Get the loaded image as a downsized image
        /// </summary>
        /// <param name="inWidth">In Width, in pixels</param>
        /// <param name="inHeight">In Height, in pixels</param>
        /// <param name="inRowStride">Stride, in bytes</param>
        /// <param name="outWidth">Out Width, in pixels</param>
        /// <param name="outHeight">Out Height, in pixels</param>
        /// <param name="outRowStride">Stride if out image, in bytes</param>
        /// <param name="spp">In/Out Samples per pixel</param>
        /// <param name="bps">In/Out Bits per sample</param>
        /// <param name="inImage">In Image Buffer</param>
        /// <returns>New PBuffer of (outHeight * outRowStride) bytes length</returns>
        public static imMisc.PBuffer GetZoomedImage(float factor,
            int inWidth,int inHeight,int inRowStride,
            int outWidth,int outHeight,int outRowStride,
            int spp,int bps,imMisc.PBuffer inImage)
        {
            // Output size is outHeight times outRowStride bytes, widened to long; for example, 400
            // rows with a 1200-byte stride need 480,000 bytes.
            imMisc.PBuffer image = imMisc.MemoryManager.AllocOptimal((long)outHeight * (long)outRowStride,
                                                                     false);


            // Both buffers are read from offset zero; the input and output geometry must describe
            // the actual layouts, because the native routine relies on those values.
            InteropPM.pm_downsample(inWidth, inHeight, inRowStride,
                                                 outWidth, outHeight, outRowStride,
                                                 spp, bps, inImage,0, image, 0);

            return image;
        }

        public static imMisc.PBuffer AllocateImageBuffer(bool isBatch, int w, int h, int rowStride,
                                                           int spp, int nBytes)
        {
            // The common case asks for a buffer that is not shareable.
            return AllocateImageBuffer(isBatch, w, h, rowStride, spp, nBytes, false);
        }

        public static imMisc.PBuffer AllocateImageBuffer(bool isBatch, int w, int h, int rowStride,
                                                           int spp, int nBytes,bool shareable)
        {
            imMisc.PBuffer pImage = null;
            try {
                MiscUtils.TraceMsg("In alloc buff: ib={0}, w={1}, h={2}, rs={3}, spp={4}, nb={5}",
                                     isBatch, w, h, rowStride, spp, nBytes);
                // The byte count is computed by GetImageBufferSize from all six inputs, so batch
                // and non-batch layouts can get different sizes for the same image.
                long bufLen = PhotomatixLib.GetImageBufferSize(isBatch, w, h, rowStride, spp, nBytes);
                MiscUtils.TraceMsg("BufLen is: {0}", bufLen);

                // The shareable flag goes straight to AllocOptimal, the only place in this method
                // where it matters.
                pImage = imMisc.MemoryManager.AllocOptimal(bufLen, shareable);

                MiscUtils.TraceMsg("Allocated image buffer of {0} length", pImage.Length);
                return pImage;
            }
            catch (Exception) {
                // The catch releases the buffer if a trace call fails after allocation, so no
                // half-returned buffer leaks.
                if (pImage != null) pImage.Dispose();
                throw;
            }
        }

        public static void ReadJpegFile(bool isBatch, string fileName, int w, int h, int rowStride,
                                         int spp, imMisc.PBuffer pImage, long offset)
        {
            // Batch targets are read without a row stride, in a packed layout; other targets go
            // through the DIB reader, which honours rowStride.
            if (isBatch)
            {
                InteropPM.ReadJpegFile(fileName, pImage, offset);
            }
            else
            {
                InteropPM.ReadJpegFileAsDib(fileName, rowStride, pImage, offset);
            }
        }

        /// <summary>
        /// Loads a JPEG image to memory, in RGB way if it is input of HDR, in BGR if it is hdr output
        /// </summary>
        /// <param name="isBatch">True if target is batch image for HDR, false otherwise</param>
        /// <param name="fileName">Name of the file to load</param>
        /// <param name="w">Width of image in pixels</param>
        /// <param name="h">Height of image in pixels</param>
        /// <param name="rowStride">Row offset, in bytes</param>
        /// <param name="spp">Samples per pixel</param>
        /// <returns>A new PBuffer holding the bytes for this image</returns>
        public static imMisc.PBuffer ReadJpegFile(bool isBatch, string fileName, int w, int h, int rowStride, int spp)
        {
            imMisc.PBuffer pImage = null;
            try {
                // The last argument, 1, is the bytes-per-sample count, so this buffer is sized for
                // 8-bit samples.
                pImage = AllocateImageBuffer(isBatch,
                                                           w, h, rowStride,
                                                           spp, 1);

                if (isBatch)
                {
                    InteropPM.ReadJpegFile(fileName, pImage, 0);
                }
                else
                {
                    InteropPM.ReadJpegFileAsDib(fileName, rowStride, pImage, 0);
                }
                return pImage;
            }
            catch (Exception) {
                // The freshly allocated buffer is disposed if the native read throws, so the
                // caller receives either a filled buffer or an exception.
                if (pImage != null) pImage.Dispose();
                throw;
            }
        }

         /// <summary>
        ///  Wrapper for ReadTiff with proper case for 8 and 16 bps
        /// </summary>
        public static void ReadTiffFile(bool isBatch, string fileName, int w, int h, int rowStride, int spp,
                                         int nBytes, imMisc.PBuffer pImage, long offset)
        {
            // Batch reads ignore rowStride, just as in ReadJpegFile; only the DIB path passes it
            // on.
            if (isBatch)
            {
                MiscUtils.TraceMsg("Reading tiff file RGB: fn={0}, w={1}, h={2}, spp={3}, nb={4}", fileName,
                                   w, h, spp, nBytes * 8);
                // nBytes is converted to bits for the native reader, so 2 bytes per sample becomes
                // 16; the second argument is always 0.
                int retCode = InteropPM.ReadTiffFile(fileName, 0, w, h, spp, nBytes * 8, pImage, offset);
                if (retCode < 0)
                    throw new Excep.CantOpenHdrException(retCode,
                                                         Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibHdr);
            }
            else
            {
                MiscUtils.TraceMsg("Reading tiff file BGR: fn={0}, w={1}, h={2}, spp={3}, nb={4}", fileName,
                                   w, h, spp, nBytes * 8);
                // The DIB variant takes the row stride, so padded rows in pImage are laid out
                // correctly.
                int retCode = InteropPM.ReadTiffFileAsDib(fileName, 0, w, h, rowStride, spp, nBytes * 8,
                                                          pImage, offset);
                if (retCode < 0)
                    throw new Excep.CantOpenHdrException(retCode,
                                                         Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibHdr);
            }
        }

        /// <param name="h">Height of image in pixels</param>
        public static imMisc.PBuffer ReadTiffFile(bool isBatch, string fileName, int w,int h, int rowStride, int spp,
                                                    int nBytes)
        {
            imMisc.PBuffer pImage= null;
            try {
                MiscUtils.TraceMsg("In read tiff file: ib={0}, w={1}, h={2}, rs={3}, nb={4}", isBatch,
                                   w, h, rowStride, spp, nBytes);

                // Size and layout depend on isBatch in the same way as the read that follows, so
                // both calls must get the same flag.
                pImage = AllocateImageBuffer(isBatch,w, h, rowStride, spp, nBytes);
                MiscUtils.TraceMsg("read tiff before pinning");

                MiscUtils.TraceMsg("read tiff after pinning");

                // Delegates to the overload above with offset zero, which raises
                // CantOpenHdrException on a negative code.
                ReadTiffFile(isBatch, fileName, w, h, rowStride, spp, nBytes, pImage, 0);
                MiscUtils.TraceMsg("read tiff after read");
                return pImage;
            }
            catch (Exception) {
                if (pImage != null) pImage.Dispose();
                throw;
            }
        }
        // ReadPsdFile
        public static void ReadPsdFile(bool isBatch, bool isBgr, string fileName,
            ImageInfo psdInfo, int rowStride, imMisc.PBuffer pImage, long offset)
        {
            // The native flag is inverted: 0 requests BGR and 1 requests RGB. Batch reads use
            // Width times SamplesPerPixel as the row stride and ignore rowStride; for example,
            // 3000 pixels with 3 samples give 9000.
            int retCode = InteropPM.ReadPsdFile(isBgr?0:1,fileName,psdInfo.InfoBuffer,
                        isBatch?psdInfo.Width*psdInfo.SamplesPerPixel:rowStride,
                        pImage,offset);
            // PSD read failures are reported with the same exception and location as the TIFF
            // reader.
            if(retCode < 0)
                throw new Excep.CantOpenHdrException(retCode,
                                                     Excep.CantOpenHdrException.ExceptionLocation.PhotomatixLibHdr);
        }

        public static imMisc.PBuffer ReadPsdFile(bool isBatch, bool isBgr, string fileName,
            ImageInfo psdInfo, int rowStride)
        {
            imMisc.PBuffer pImage= null;
            try {
                // Below 32 bits per sample the regular image-buffer sizing is used, with
                // BitsPerSample/8 bytes per sample (8 gives 1, 16 gives 2); at 32 bits the buffer
                // is four bytes per pixel, as in GetHdrImage.
                pImage = ((psdInfo.BitsPerSample<32) ?
                                                            AllocateImageBuffer(isBatch, psdInfo.Width,
                                                                                psdInfo.Height,
                                                                                rowStride,
                                                                                psdInfo.SamplesPerPixel,
                                                                                psdInfo.BitsPerSample/8)
                     :
                                                            imMisc.MemoryManager.AllocOptimal((long)psdInfo.Width*
                                                                                              (long)psdInfo.Height*
                                                                                              sizeof(int),false));

                // Reads into the start of the new buffer; on failure the catch below disposes that
                // buffer.
                ReadPsdFile(isBatch, isBgr, fileName, psdInfo, rowStride, pImage, 0);
                return pImage;
            }
            catch (Exception) {
                if (pImage != null) pImage.Dispose();
                throw;
            }
        }

        // Photomatix.BgrToRgb
        public static int BgrToRgb(int w, int h, int rowStride, int spp, int bps,imMisc.PBuffer pImage)
        {
            // Converts the buffer in place, with no new allocation; the native code is returned as
            // it is.
            return InteropPM.BgrToRgb(w,h,rowStride,spp,bps,pImage);
        }

        /// <summary>
        /// This will copy from offset in input image to offset (destination, the image with doc index) in output image,
        /// cropping if width in/out and height in/out are not the same
        /// </summary>
        /// <param name="w">Output width in pixels</param>
        /// <param name="h">Output height in pixels</param>
        /// <param name="wIn">Input width in pixels</param>
        /// <param name="hIn">Input height in pixels</param>
        /// <param name="offset">Pixel offset in pixels to start copy in pImageIn</param>
        /// <param name="bps">Bits per sample, 8, 16 or 32</param>
        /// <param name="bpsOut">Out Bits per sample, 8, 16 or 32</param>
        /// <param name="spp">Samples per pixel of the input image</param>
        /// <param name="sppOut">Samples per pixel of the output image</param>
        /// <param name="pImage">Image buffer to copy from</param>
        /// <param name="pDestination">Image buffer to copy to</param>
        /// <returns>See PhotomatixLib.Photomatix'S CropAndMoveImage method</returns>
        public static int CropAndMoveImage(int w, int h, int wIn, int hIn,
                                            int offset,int imageIndex,
                                            int bps, int bpsOut, int spp, int sppOut,
                                            imMisc.PBuffer pImage,imMisc.PBuffer pDestination)
        {
            // The native routine takes the two buffers first and the geometry after them, so the
            // argument order differs from this wrapper's parameters.
            return InteropPM.CropAndMoveImage(pImage, pDestination,
                                              w, h, wIn, hIn, offset, imageIndex, bps, bpsOut, spp, sppOut);
        }

        // WriteJpeg
        public static int WriteJpeg(string fileName,int quality, int[] infos, int rowStride,
                                    byte[] profileBuf,int[] exifBuffer, int[] gpsBuffer,
                                    int iptcLen, byte[] iptcBuf, int method,
                                    float[] tmParam, imMisc.PBuffer imageBuffer)
        {
            // All arguments go through unchanged, and the native code is returned for the caller
            // to check.
            return InteropPM.WriteJpeg(fileName,quality,infos,rowStride,profileBuf,exifBuffer, gpsBuffer,
                                       iptcLen, iptcBuf, method,tmParam, imageBuffer);
        }

        // But2Tif
        /// <summary>
        /// Buf2Tif
        /// </summary>
        /// <param name="imageBuffer">Image buffer to save</param>
        /// <param name="dimInfos">Buffer of dimension, wdth in [0], height in [1], rowStride in [2], spp in [3], bps in [4]</param>
        /// <param name="rowStride">Stride of image buffer in bytes</param>
        /// <param name="tmMethod">Below are TM values from PhotomatixLib.Photomatix'S But2Tif
        ///
        /// EToneMappingMethod.REINHARD
        /// EToneMappingMethod.FUSION
        /// EToneMappingMethod.DETAIL_ENHANCER</param>
        public static int Buf2Tif(imMisc.PBuffer imageBuffer, int[] dimInfos,
            int rowStride, byte[] profileBuf, int[] exifBuf, int[] gpsBuf,
            int iptcLen, byte[] iptcBuf, int tmMethod, float[] tmParam, int xmpLen, byte[] xmpData,
            string fileName)
        {
            // The -1 initial value is overwritten by the native call on every path that gets that
            // far.
            int retCode = -1;
            MiscUtils.TraceMsg("In But2Tif");

            // Every metadata array is dumped before the write, so a failed save can be matched
            // against exactly what was sent.
            MiscUtils.TraceMsg("dim={0}", MiscUtils.DumpArray(dimInfos));
            MiscUtils.TraceMsg("profile={0}",  MiscUtils.DumpArray(profileBuf));
            MiscUtils.TraceMsg("exif={0}",  MiscUtils.DumpArray(exifBuf));
            MiscUtils.TraceMsg("gps={0}",  MiscUtils.DumpArray(gpsBuf));
            MiscUtils.TraceMsg("iptc={0}",  MiscUtils.DumpArray(iptcBuf));
            MiscUtils.TraceMsg("tmparam={0}", MiscUtils.DumpArray(tmParam));

            // imageBuffer.Length is read here, so a null image buffer fails with an exception
            // before any native code runs.
            MiscUtils.TraceMsg("blen={0}, stride={1}, ilen={2}, method={3}, filename={4}",
                         imageBuffer.Length, rowStride, iptcLen, tmMethod, fileName );

            MiscUtils.TraceMsg("ints pinned");

            MiscUtils.TraceMsg("bytes pinned: fileName={0}", fileName);

            // XMP data is passed only when xmpLen is positive; otherwise null is sent, so xmpData
            // may itself be null in that case.
            retCode = InteropPM.Buf2Tif(imageBuffer,dimInfos,rowStride, profileBuf, exifBuf,gpsBuf,iptcLen,iptcBuf,tmMethod,
                              tmParam,xmpLen, (xmpLen > 0)?xmpData:null, fileName);

            MiscUtils.TraceMsg("ret={0}", retCode);
            MiscUtils.TraceMsg("OutBut2Tif");

            return retCode;
        }
        // And WriteDng
        public static int WriteDng(string fileName,int w,int h,int spp,int bpsSave,
                                   int rowStride,imMisc.PBuffer imageBuffer)
        {
            // Only 8 and 16 bits per sample have a writer; any other value returns -1 without
            // touching the file. The fixed 0 argument is the same for both depths.
            if(bpsSave == 8)
               return InteropPM.pm_write_int8_dng(fileName,w,h,spp,rowStride,0,imageBuffer);
            else if(bpsSave == 16)
               return InteropPM.pm_write_int16_dng(fileName,w,h,spp,rowStride,0,imageBuffer);
            return -1;
        }
        //WriteBmp
        public static int WriteBmp(string fileName,int w,int h, int rowStride, int spp,int bps,
                                 imMisc.PBuffer imageBuffer)
        {
            // BMP writing is a straight pass-through that returns the native code.
            return InteropPM.WriteBmp(fileName,
                                            w,h,rowStride,spp,bps,imageBuffer);
        }
        //GetProfileName
        public static int GetProfileName(int profileLen, byte[] profileBuf,
                                                byte[] profileName32)
        {
            // The caller allocates profileName32 and the native side fills it; WriteRgbe takes an
            // argument of the same name and type.
            return InteropPM.GetProfileName(profileLen,profileBuf, profileName32);
        }
        //WriteRgbe
        public static int WriteRgbe(string fileName,int w,int h,int[] exifBuffer,
                                               float[] rgbwCoords,byte[] profileName32,
                                               imMisc.PBuffer imageBuffer)
        {
            // Writes the image together with the EXIF data, the rgbwCoords floats and the profile
            // name buffer; the native code is returned.
            return InteropPM.WriteRgbe(fileName,w,h,exifBuffer,
                                             rgbwCoords,profileName32,imageBuffer);
        }
        // WriteExr
        public static int WriteExr(string fileName, int w, int h, int compressionType, imMisc.PBuffer imageBuffer)
        {
            // compressionType is passed to the EXR writer as it is.
            return InteropPM.WriteExr(fileName, w, h, compressionType, imageBuffer);
        }
        // WriteNormalizedFloatDNG
        public static int WriteNormalizedFloatDNG(string fileName, int w, int h, int spp, int bps,
                                                   int rowStride, imMisc.PBuffer imageBuffer)
        {
            // A temporary buffer of rowStride times h times 4 bytes holds the converted data; for
            // example, a 3000-byte stride and 2000 rows need 24,000,000 bytes. The using block
            // frees it on every exit, including exceptions.
            using (var normalizedBuffer = imMisc.MemoryManager.AllocOptimal((long)rowStride*(long)h*4,false))
            {
                // The conversion runs first with a scale of 1.0f, so the DNG writer reads the
                // normalised copy and never the original imageBuffer.
                InteropPM.rgbe2fp(w,h,rowStride,0,1.0f,0,
                    imageBuffer, normalizedBuffer);
                // The code from the DNG writer is the method's result; the conversion call's code
                // isn't examined.
                return InteropPM.pm_write_float_dng(fileName,w,h,spp,bps,rowStride,0,normalizedBuffer);
            }

        }

        public static int WriteFloatingPointTiff(string fileName,int w,int h,
                                                 int needNormalise,imMisc.PBuffer imageBuffer)
        {
            // needNormalise is an int flag handed straight to the native writer.
            return InteropPM.WriteFloatingPointTiff(
            fileName,w,h,needNormalise,imageBuffer);
        }

        /// <summary>
        /// Enhances an Image which has been converted from Raw,
        /// We apply a Saturation filter and a Demosaicing interpolation (for Fast image)
        /// </summary>
        public static int EnhanceRawConvertedImage(int nbProc,
                     int wImage, int hImage, int rowStride, int bps,
                    float rawColorScalingNoHL, float gamma, imMisc.PBuffer convertedImage,long offset)
        {
            // Works on convertedImage in place, starting at offset, and returns the native code.
            return InteropPM.enhanceRawConvertedImage(nbProc,
                                                wImage, hImage, rowStride, bps,
                                                rawColorScalingNoHL, gamma, convertedImage,offset);
        }

        public static void Average(int nbProc,
            float[] fusionParam,imMisc.PBuffer localAdjustmentMap, long localMapOffset,
            int nbImages,  int w,int h, int hRendered,
            int outRowStride, int rgb2bgr, int spp, int bps, int bpsOut,
            imMisc.PBuffer imagesBuffer, imMisc.PBuffer resImage, long resImageOffset
            )
        {
            try {
                // The struct is declared without new, so C# requires every field to be assigned
                // before it is passed on; a field added to the struct must also be set here.
                imMisc.InteropPMStructs.dim_param_struct sizes;
                sizes.bpsIn = bps;
                sizes.bpsOut = bpsOut;
                // The height given to native code is hRendered, so only that many rows are
                // processed.
                sizes.hImage = hRendered;
                sizes.wImage = w;
                sizes.isBGR = rgb2bgr;
                // Input rows are treated as tightly packed, with w times spp samples per row; for
                // example, 4000 pixels with 3 samples give 12000. Only the output row uses a
                // separate stride.
                sizes.rowIn = w*spp;
                sizes.rowOut = outRowStride;
                sizes.spp = spp;
                sizes.colorPlanes = 0;
                sizes.pluginPS = 0;

                // The result is written into resImage at resImageOffset; the caller owns and sizes
                // that buffer.
                int retCode = InteropPM.Average(nbProc,fusionParam,
                            localAdjustmentMap,localMapOffset,
                            nbImages,sizes,imagesBuffer, resImage, resImageOffset);

                // A negative code becomes a ProcessException carrying the code, so the caller can
                // tell which native failure happened.
                if(retCode < 0){
                      throw new Excep.ProcessException(retCode);
                }
            }
            catch(Exception) {
                throw;
            }
        }

        public static void HSAuto(int nbImages,
            int w,int h, int hRendered,
            int outRowStride, int rgb2bgr, int spp, int bpsIn, int bpsOut,
            imMisc.PBuffer imagesBuffer, imMisc.PBuffer memProcessingWork, long workBufOffset,
            imMisc.PBuffer resImage, long resImageOffset)
        {
            try {
                // No dimension struct is used here; the arguments are flattened, and the native
                // order puts bpsIn and bpsOut before spp, unlike this method's parameter list.
                int retCode = InteropPM.HSAuto(nbImages,
                        w, hRendered, outRowStride, rgb2bgr, bpsIn, bpsOut, spp,
                        memProcessingWork,workBufOffset,imagesBuffer, resImage, resImageOffset);
                // Negative codes are reported as ProcessException, as in Average.
                if(retCode < 0)
                    throw new Excep.ProcessException(retCode);
            }
            catch(Exception) {
                throw;
            }
        }

        public static void HS2images(int nbProc,
            int nbImages, float[] fusionParam,imMisc.PBuffer localAdjustmentMap, long localMapOffset,
            int w,int h, int hRendered,
            int rowOut, int rgb2bgr, int bpsIn, int bpsOut, int spp,
            imMisc.PBuffer imagesBuffer,
                imMisc.PBuffer resImage,long resImageOffset)
        {
            try {
                // The same geometry rules as in Average apply: height comes from hRendered and
                // input rows are w times spp samples.
                imMisc.InteropPMStructs.dim_param_struct sizes;
                sizes.bpsIn = bpsIn;
                sizes.bpsOut = bpsOut;
                sizes.hImage = hRendered;
                sizes.wImage = w;
                sizes.isBGR = rgb2bgr;
                sizes.rowIn = w*spp;
                sizes.rowOut = rowOut;
                sizes.spp = spp;
                sizes.colorPlanes = 0;
                sizes.pluginPS = 0;

                // The local adjustment map and its offset are passed next to the fusion
                // parameters, so both must describe the same image.
                int retCode = InteropPM.HS2images(nbProc,fusionParam,
                    localAdjustmentMap,localMapOffset,nbImages,sizes,imagesBuffer, resImage, resImageOffset);

                // Negative codes are reported as ProcessException.
                if(retCode < 0)
                    throw new Excep.ProcessException(retCode);
            }
            catch(Exception) {
                throw;
            }
        }

        public static imMisc.PBuffer HSAdjust(int nbProc,
            imMisc.PhotomatixCallbacks.ProgressCallback callback,
            float[] adjustParam,
            imMisc.PBuffer localAdjustmentMap, long localMapOffset,
            int nbImages, int w,int h, int hRendered,
            int outRowStride, int rgb2bgr, int spp, int bpsIn, int bpsOut,
            imMisc.PBuffer imagesBuffer, int[] indexFixedExpo,
            imMisc.PBuffer ghostMask,
            bool useScratchDisk,imMisc.PBuffer memProcessingWork,long workBufOffset,
            /*Preview=true, Save=false*/
            bool isPreview,
            imMisc.PBuffer resImage, long resImageOffset)
        {
            // Created with new, so every field starts at its default and only the fields set below
            // carry values.
            imMisc.InteropPMStructs.optim_param_struct optimization = new imMisc.InteropPMStructs.optim_param_struct();
            try {
                optimization.nbProc = nbProc;
                // The requested thread count is capped at the machine's processor count from
                // RegistryAccess.
                if(optimization.nbProc > imMisc.RegistryAccess.NumberOfProcessors)
                    optimization.nbProc = imMisc.RegistryAccess.NumberOfProcessors;

                optimization.readFromDisk = useScratchDisk?1:0;
                optimization.methodType = 0;
                string[] fileNames = new string[6];
                // Scratch-disk mode reserves three temporary files, used as the source file and
                // temp files 1 and 2; tempFile0 and temp files 3 to 5 stay null.
                if(useScratchDisk) {
                    for(int i=0;i<3;i++)
                        fileNames[i] = imMisc.RegistryAccess.GetTemporaryFileName();
                }

                optimization.sourceFile = fileNames[0];
                optimization.tempFile0 = null;
                optimization.tempFile1 = fileNames[1];
                optimization.tempFile2 = fileNames[2];
                optimization.tempFile3 = fileNames[3];
                optimization.tempFile4 = fileNames[4];
                optimization.tempFile5 = fileNames[5];

                imMisc.InteropPMStructs.dim_param_struct sizes;
                sizes.bpsIn = bpsIn;
                sizes.bpsOut = bpsOut;
                sizes.hImage = hRendered;
                sizes.wImage = w;
                sizes.isBGR = rgb2bgr;
                sizes.rowIn = w*spp;
                sizes.rowOut = outRowStride;
                sizes.spp = spp;
                sizes.colorPlanes = 0;
                sizes.pluginPS = 0; /* is plugin photoshop */

                int overheadMemory = 0;
                long extraMemory = 0;
                bool ownsResult = false;
                // When the caller passes no result buffer, one is allocated here and marked as
                // owned, so it can be swapped for a compact copy later.
                if(resImage == null) {
                    long sizeImage = GetPyramLen2(w,h);
                    IntPtr[] out_param = new IntPtr[1];
                    // The first argument selects mode 1 when adjustParam[9] is zero and mode 2
                    // otherwise; when the returned overhead is positive, the extra byte count is
                    // read from out_param.
                    overheadMemory = InteropPM.mem4fusion(
                        (adjustParam[9] == 0f)?1:2,nbImages,sizes,
                        16,16,out_param);

                    if(overheadMemory>0)
                        extraMemory = (long)out_param[0];
                    // The size is the pyramid length times spp times 2, plus the extra memory; for
                    // example, a pyramid length of 1,000,000 with 3 samples and 500 extra bytes
                    // gives 6,000,500 bytes.
                    resImage = imMisc.MemoryManager.AllocOptimal(sizeImage*spp*2 + extraMemory,false);
                    ownsResult = true;
                }

                // Dithering is on whenever adjustParam[7] is non-zero.
                int modeDith = (adjustParam[7] == 0f)?0:1;


                // The native result plays two roles: a negative value is an error code, zero means
                // the output still has to be compacted, and a positive value means resImage is
                // ready as it is.
                overheadMemory = InteropPM.pm_fusion5(optimization,callback,adjustParam,
                    localAdjustmentMap, localMapOffset,
                    nbImages,sizes,
                    16,16,modeDith,0f,
                    null,/*memInput*/memProcessingWork,workBufOffset,
                    imagesBuffer, indexFixedExpo, ghostMask,
                    extraMemory,resImage,resImageOffset);

                // The scratch files are deleted before the result is examined, so a negative code
                // still cleans them up.
                if(useScratchDisk)
                {
                    for(int i=0; i<3;i++)
                        Photomatix.Utils.FileUtils.DeleteFile(fileNames[i]);
                }

                if(overheadMemory < 0)
                    throw new Excep.ProcessException(overheadMemory);
                else if(overheadMemory==0)
                {// make resulting image smaller
                        // The compact copy takes outRowStride times h times bytes per sample; for
                        // example, a stride of 12000, 2000 rows and 16 bits give 48,000,000 bytes.
                        imMisc.PBuffer tmp =imMisc.MemoryManager.AllocMem((long)outRowStride*(long)h*(bpsOut>>3));
                        // Rows are copied from a packed w times spp layout into the caller's
                        // outRowStride layout.
                        InteropPM.copyAndConvertImageRows(w,h,w*spp,outRowStride,spp,bpsOut,0,resImage,tmp);
                    // The larger buffer is disposed here when it was allocated above, once resImage
                    // points at the compact copy.
                    if(ownsResult)
                        resImage.Dispose();
                    resImage= tmp;
                }

                // The caller receives either its own buffer, the buffer allocated above, or the
                // compact copy, and must dispose whichever comes back.
                return resImage;
            }
            catch(Exception) {
                if (resImage != null) resImage.Dispose();
                throw;
            }
        }

        public static void HSIntensive(int nbProc,
            float[] fusionParam,imMisc.PBuffer localAdjustmentMap, long localMapOffset,
            int nbImages, int w, int h, int hRendered,
            int outRowStride, int rgb2bgr, int spp, int bpsIn, int bpsOut,
            imMisc.PBuffer imagesBuffer,
            imMisc.PBuffer memProcessingWork,long workBufOffset,
                imMisc.PBuffer resImage,long resImageOffset)
        {
            try {
                // The geometry struct is filled field by field in the same way as in Average and
                // HS2images.
                imMisc.InteropPMStructs.dim_param_struct sizes;
                sizes.bpsIn = bpsIn;
                sizes.bpsOut = bpsOut;
                sizes.hImage = hRendered;
                sizes.wImage = w;
                sizes.isBGR = rgb2bgr;
                sizes.rowIn = w*spp;
                sizes.rowOut = outRowStride;
                sizes.spp = spp;
                sizes.colorPlanes = 0;
                sizes.pluginPS = 0;

                // The work buffer and its offset are passed before the image buffers, and the
                // native code is not examined.
                InteropPM.HSIntensive(nbProc,fusionParam,
                    localAdjustmentMap,localMapOffset,nbImages,sizes,memProcessingWork,workBufOffset,
                    imagesBuffer, resImage, resImageOffset);
            }
            catch(Exception) {
                throw;
            }
        }

        // ParseXmp
        public static float[] GetXmpParams(string xmpFileName, imMisc.EToneMappingMethod method)
        {
            // Sixty floats receive the parsed settings; the tone-mapping method is passed as its
            // int value.
            float[] toneParam = new float[60];
            int retCode = InteropPM.ParseXmp(xmpFileName, (int)method, toneParam);
            // The exception carries the code, the file name and the method, so the failing XMP
            // file can be identified.
            if(retCode < 0)
                throw new Excep.XmpSettingsException(retCode, xmpFileName, (int)method);

            return toneParam;
        }

        // ParseXmp
        public static float[] GetXmpParams(string xmpFileName, imMisc.EBlendingType method)
        {
            float[] toneParam = new float[60];
            // Only the five exposure-fusion blending types read the file; any other type returns
            // 60 zeros, because a new float array starts zeroed.
            switch(method)
            {
                case imMisc.EBlendingType.EXPOSURE_FUSION:
                case imMisc.EBlendingType.EXPOSURE_FUSION_AUTO_WB:
                case imMisc.EBlendingType.EXPOSURE_FUSION_FAST:
                case imMisc.EBlendingType.EXPOSURE_FUSION_WRAP:
                case imMisc.EBlendingType.EXPOSURE_FUSION_INTENSIVE:
                    break;
                default:
                    return toneParam;
            }

            // Parsing and error handling are the same as in the tone-mapping overload.
            int retCode = InteropPM.ParseXmp(xmpFileName, (int)method, toneParam);
            if(retCode < 0)
                throw new Excep.XmpSettingsException(retCode, xmpFileName, (int)method);

            return toneParam;
        }

        // GetDefaultParams
        public static float[] GetDefaultXmpParams(int method, int docType)
        {
            float[] toneParam = new float[60];
            // The defaults for the given method are written into the 60-slot array and returned.
            InteropPM.SetDefaultXmp(method,toneParam);
            return toneParam;
        }

        public static float[] GetDefaultXmpParams(int method)
        {
            // Uses zero as the document type.
            return GetDefaultXmpParams(method,0);
        }

        // Photomatix.AddIptcKeyword
        public static byte[] AddIptcKeyword(byte[] iptcBufIn, int bufLenIn,
            int bufLenOut, string strKeyword)
        {
            // A keyword that StringIsSet rejects yields null, and no output buffer is allocated.
            if(!MiscUtils.StringIsSet(strKeyword))
                return null;

            // The output is exactly bufLenOut bytes and is returned at that length, including any
            // unused tail.
            byte[] iptcBufOut = new byte[bufLenOut];

            // The character count of the string is passed as the keyword length.
            int retInt = InteropPM.AddIptcKeyword(bufLenIn,iptcBufIn,strKeyword.Length,strKeyword, iptcBufOut);
            // A null result can mean either an unset keyword or a native failure, because both
            // return null.
            if(retInt <= 0)
                return null;

            return iptcBufOut;
        }

        public static bool GetGhostMaskBitmaps(string ghostMaskInFile, out int ghostNumImages,
                                out int ghostMaskWidth, out int ghostMaskHeight,
                                out int[] usedIndexes, out byte[][] ghostMasks)
        {
            // Passing -1 for both scaled sizes disables upscaling, so the masks keep the size
            // stored in the file.
            return GetGhostMaskBitmaps(ghostMaskInFile, -1, -1, out ghostNumImages, out ghostMaskWidth, out ghostMaskHeight,
                                    out usedIndexes, out ghostMasks);
        }

        public static bool GetGhostMaskBitmaps(string ghostMaskInFile, int scaledWidth, int scaledHeight, out int ghostNumImages,
                                out int[] usedIndexes, out byte[][] ghostMasks)
        {
            int dummyWidth, dummyHeight;
            // The mask width and height are discarded; when scaling is used, the caller already
            // knows them.
            return GetGhostMaskBitmaps(ghostMaskInFile, scaledWidth, scaledHeight, out ghostNumImages, out dummyWidth, out dummyHeight,
                                    out usedIndexes, out ghostMasks);
        }

        public static unsafe bool GetGhostMaskBitmaps(string ghostMaskInFile, int scaledWidth, int scaledHeight,
                                out int ghostNumImages, out int ghostMaskWidth, out int ghostMaskHeight,
                                out int[] usedIndexes, out byte[][] ghostMasks)
        {
            // One-element arrays act as output parameters for the native query.
            int[] width = new int[1];
            int[] height = new int[1];
            int[] numContours = new int[1];

            // A positive result is also the total number of contour points, which is used below to
            // size the coordinate array.
            int retCode = InteropPM.get_mask_info(ghostMaskInFile, width, height, numContours);

            // Width and height are assigned before the failure check, so they hold whatever the
            // native query wrote even when the method returns false.
            ghostMaskWidth = width[0];
            ghostMaskHeight = height[0];

            ghostNumImages = 0;
            usedIndexes = null;
            ghostMasks = null;
            if(retCode <= 0)
                return false;

            int imageWidth = width[0];
            int imageHeight = height[0];

            int numC = numContours[0];

            int[] cIndexes = new int[numC];
            int[] cSizes = new int[numC];
            // Two ints, x and y, are reserved for each point. The drawing loop consumes 2 times
            // size ints per contour, so the sum of cSizes must not exceed retCode.
            int[] coords = new int[(retCode)*2];
            InteropPM.get_mask_data(ghostMaskInFile,cIndexes,cSizes,coords);

            // maxIndex is one more than the largest image index among the contours. For example,
            // indexes {0, 2, 2} give 3: image 1 is visited, but it gets no mask and is left out of
            // usedIndexes.
            int maxIndex = 0;
            for(int i=0; i<cIndexes.Length; i++)
                if(cIndexes[i]+1 > maxIndex) maxIndex = cIndexes[i]+1;

            // 32 bits a pixel: GDI+ on Mono (libgdiplus) can't draw into a 16-bit bitmap.
            using(Bitmap bitmap = new Bitmap(imageWidth, imageHeight, System.Drawing.Imaging.PixelFormat.Format32bppRgb))
            {
                using(Graphics graphics = Graphics.FromImage(bitmap))
                {
                    using(Brush editBrush = new SolidBrush(Color.Black))
                    {
                        using(Brush ghostbrush = new SolidBrush(Color.White))
                        {
                            // loop through each image
                            List<int> indexes = new List<int>();
                            List<byte[]> maskList = new List<byte[]>();

                            // One bit per pixel, rounded up to whole bytes; for example, 10 x 3 =
                            // 30 pixels need 4 bytes. This buffer is reused for every index, so
                            // each stored mask is a separate copy.
                            byte[] mask = new byte[(int)Math.Ceiling((imageWidth*imageHeight)/8.0)];

                            // For each image index the bitmap is painted black, every contour with
                            // that index is filled white, and the result is packed into the mask.
                            for(int ind=0; ind<maxIndex; ind++)
                            {
                                bool found = false;
                                Rectangle r = new Rectangle(0,0,imageWidth,imageHeight);
                                graphics.FillRectangle(editBrush, r);
                                Array.Clear(mask, 0, mask.Length);
                                // offset advances for every contour, matching or not, so it always
                                // points to the start of the current contour's coordinate pairs.
                                int offset = 0;
                                for(int i=0; i<cIndexes.Length; i++)
                                {
                                    int index = cIndexes[i];
                                    int size = cSizes[i];

                                    if(index==ind)
                                    {
                                        found = true;

                                        Point[] points = new Point[size];
                                        int k=offset;
                                        // Point (0,0) is at the bottom left corner of the picture so the y-value of the points
                                        // is image height - point_y_value
                                        for(int j=0; j<size; j++)
                                        {
                                            // Coordinates are truncated to integer pixels after
                                            // the y flip; for example, y = 10 in a 100-pixel-high
                                            // mask becomes 90.
                                            Point p = Point.Truncate(new PointF(coords[k], imageHeight - coords[k + 1]));
                                            points[j] = p;
                                            k+=2;
                                        }

                                        // AddLines records the contour as one open figure;
                                        // FillPath fills open figures as if they were closed.
                                        GraphicsPath path = new GraphicsPath();
                                        path.AddLines(points);

                                        graphics.FillPath(ghostbrush, path);
                                    }
                                    offset += 2*size;
                                }
                                // Indexes without any contour are skipped, so usedIndexes lists
                                // only the images that actually have a mask.
                                if(found)
                                {
                                    // create mask
                                    System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(r, System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                    bitmap.PixelFormat);
                                    try
                                    {
                                        IntPtr sourceStart = bitmapData.Scan0;
                                        // The bit order is most significant first, so pixel n of a
                                        // byte sets bit 7 minus n; for example, pixel 10 sets 0x20
                                        // in mask byte 1.
                                        byte[] bitmasks = new byte[8];
                                        bitmasks[7] = (byte)0x01;
                                        bitmasks[6] = (byte)0x02;
                                        bitmasks[5] = (byte)0x04;
                                        bitmasks[4] = (byte)0x08;
                                        bitmasks[3] = (byte)0x10;
                                        bitmasks[2] = (byte)0x20;
                                        bitmasks[1] = (byte)0x40;
                                        bitmasks[0] = (byte)0x80;
                                        // groups of 4 bytes are B, G, R and an unused byte

                                        void * pscan = sourceStart.ToPointer();

                                        // currentMask counts pixels row by row, top to bottom, so
                                        // the mask has no padding between rows, unlike the bitmap.
                                        int currentMask = 0;

                                        byte* pscanline = (byte *)pscan;
                                        for(int y=0; y<imageHeight; y++) // y top to bottom
                                        {
                                            byte* p = pscanline;
                                            for (int x = 0; x < imageWidth; x++) // x left to right
                                            {
                                                // Only the low byte of each 32bpp pixel is tested;
                                                // it is non-zero for the white fill and zero for
                                                // black.
                                                if (*p != 0)
                                                    mask[currentMask >> 3] |= bitmasks[currentMask & 7];

                                                p += 4; // 32bpp
                                                currentMask++;
                                            }
                                            // Rows are advanced by the bitmap stride, which can be
                                            // wider than imageWidth*4 because of padding.
                                            pscanline += bitmapData.Stride;
                                        }
                                    }
                                    finally
                                    {
                                        bitmap.UnlockBits(bitmapData);
                                    }

                                    indexes.Add(ind);
                                    // When both scaled sizes are given, the packed mask is
                                    // upscaled with a path that covers the whole image, and the
                                    // reported size becomes the scaled size.
                                    if(scaledWidth!=-1 && scaledHeight!=-1)
                                    {
                                        GraphicsPath path = new GraphicsPath();
                                        path.AddRectangle(new Rectangle(0,0,imageWidth, imageHeight));
                                        maskList.Add(GraphicsUtils.UpscalePreviewMaskFromBezierPath(path,mask,new Size(imageWidth,imageHeight),new Size(scaledWidth,scaledHeight)));
                                        ghostMaskWidth = scaledWidth;
                                        ghostMaskHeight = scaledHeight;
                                    }
                                    else
                                        maskList.Add((byte[])mask.Clone());
                                }
                            }
                            // usedIndexes and ghostMasks are parallel arrays: entry i of each
                            // belongs to the same image.
                            usedIndexes = indexes.ToArray();
                            ghostMasks = maskList.ToArray();
                        }
                    }
                }
                return true;
            }
        }

        public static imMisc.PBuffer GetResizedImage(PhotoImage srcImage, int newWidth, int newHeight)
        {
            // The output stride is computed for the new width with the source's samples per pixel,
            // and the source's own stride is used for input.
            return GetResizedImage(srcImage,srcImage.RowStride,newWidth,newHeight,
                                   PhotomatixLib.CalcRowStride(newWidth,srcImage.SamplesPerPixel));
        }

        /// <summary>
        /// GetResizedImage
        /// </summary>
        public static imMisc.PBuffer GetResizedImage(PhotoImage srcImage, int inRowStride,
                                                        int newWidth, int newHeight, int newRowStride)
        {
            int retCode = -1;
            int newRowStride4 = newRowStride;
            imMisc.PBuffer pDownsizedImage = null;
            try {
                // Allocated as a non-batch buffer, with the source's BytesPerPixel passed as the
                // byte count and the computed stride.
                pDownsizedImage = InteropWrapper.AllocateImageBuffer
                        (false, newWidth, newHeight, newRowStride4, srcImage.SamplesPerPixel,
                        srcImage.BytesPerPixel);

                // Both buffers are read from offset zero; the new buffer is returned after the
                // native call, whatever its code.
                retCode = InteropPM.pm_downsample(srcImage.Width,srcImage.Height,inRowStride,
                                       newWidth,newHeight,newRowStride4,
                                       srcImage.SamplesPerPixel, srcImage.BitsPerSample,
                                       srcImage.ImageBuffer,0,
                                       pDownsizedImage,0);
                return pDownsizedImage;
            }
            catch ( Exception ) {
                if (pDownsizedImage != null) pDownsizedImage.Dispose();
                throw;
            }
        }

        // rotateLDR
        public static imMisc.PBuffer GetRotatedLdr(PhotoImage srcImage, int angle)
        {
            int retCode = -1;
            int newHeight = srcImage.Height;
            int newWidth = srcImage.Width;
            // The stride is computed from the source height, and the buffer below holds
            // source-width rows, which is the layout of the image with width and height swapped.
            int newRowStride = PhotomatixLib.CalcRowStride(newHeight,srcImage.SamplesPerPixel);

            imMisc.PBuffer image= null;
            try {
                image= imMisc.MemoryManager.AllocOptimal((long)newRowStride*(long)newWidth*
                                                         srcImage.BytesPerPixel,false);

                // The source stride and the new stride both go to the native routine, so padded
                // rows on either side are handled there.
                retCode = InteropPM.RotateLdr(angle,srcImage.BitsPerSample,srcImage.Width,
                    srcImage.Height,srcImage.RowStride,srcImage.SamplesPerPixel,
                    newRowStride, srcImage.ImageBuffer, image);
                return image;
            }
            catch (Exception) {
                if (image != null) image.Dispose();
                throw;
            }
        }

        // rotateHDR
        public static imMisc.PBuffer GetRotatedHdr(PhotoImage srcImage, int angle)
        {
            int retCode = -1;
            int newHeight = srcImage.Height;
            int newWidth = srcImage.Width;
            int newRowStride = PhotomatixLib.CalcRowStride(newHeight,srcImage.SamplesPerPixel);

            imMisc.PBuffer image = null;
            try {
                // HDR data takes four bytes per pixel, so the size is width times height times 4
                // whatever the rotation.
                image= imMisc.MemoryManager.AllocOptimal((long)newHeight*(long)newWidth*sizeof(int),false);

                // Only the angle and the source dimensions are given; the HDR layout is assumed to
                // be tightly packed.
                retCode = InteropPM.RotateHdr(angle,srcImage.Width,
                    srcImage.Height,srcImage.ImageBuffer, image);
                return image;
            }
            catch (Exception) {
                if (image != null) image.Dispose();
                throw;
            }
        }

        /// <summary>
        /// GetRotatedBuffer
        /// </summary>
        public static imMisc.PBuffer GetRotatedBuffer(PhotoImage srcImage, int angle)
        {
            int retCode = -1;
            int newHeight = srcImage.Height;
            int newWidth = srcImage.Width;

            int newRowStride = PhotomatixLib.CalcRowStride(newHeight,srcImage.SamplesPerPixel);

            imMisc.PBuffer image = null;
            try {

                // Width and height are passed swapped, so the new buffer has the rotated image's
                // shape, with one row for each source column.
                image = InteropWrapper.AllocateImageBuffer(false, newHeight, newWidth, newRowStride,
                                                               srcImage.SamplesPerPixel, srcImage.BytesPerPixel);

                // Both buffers are addressed from offset zero, and the result is returned without
                // checking the native code.
                retCode = InteropPM.pm_rotate(angle,srcImage.Width,srcImage.Height,
                                                srcImage.SamplesPerPixel, srcImage.BitsPerSample,
                                                srcImage.ImageBuffer,0, image,0);

                return image;
            }
            catch (Exception) {
                if (image != null) image.Dispose();
                throw;
            }
        }

        public static imMisc.PBuffer GetCroppedImage(PhotoImage srcImage, Rectangle cropRect)
        {
            // The cropped image gets its own stride, computed from the crop width rather than the
            // source width.
            int newRowStride = PhotomatixLib.CalcRowStride(cropRect.Width,
                                                           srcImage.SamplesPerPixel);
            imMisc.PBuffer pCroppedImage= null;
            try {
                pCroppedImage= InteropWrapper.AllocateImageBuffer(false,
                                                          cropRect.Width,
                                                          cropRect.Height,
                                                          newRowStride,
                                                          srcImage.SamplesPerPixel,
                                                          srcImage.BytesPerPixel);

                // The crop origin is given by cropRect.X and cropRect.Y, while the source stride
                // lets the native code step through full source rows.
                InteropPM.CropLdr(srcImage.BitsPerSample,srcImage.RowStride,cropRect.Width,
                            cropRect.Height,newRowStride,srcImage.SamplesPerPixel,
                            cropRect.X,cropRect.Y, srcImage.ImageBuffer,pCroppedImage);

                return pCroppedImage;
            }
            catch (Exception) {
                if (pCroppedImage!=null) pCroppedImage.Dispose();
                throw;
            }
        }

        public static imMisc.PBuffer getUnwrappedImage(int interpMethod, int bps, int width, int height,
                                           int spp, int rowStrideIn,int rowStrideOut, imMisc.PBuffer sourceImage)
        {
            // Only 8, 16 and 32 bits per sample are accepted; anything else returns null before
            // any allocation.
            int retCode = 0;
            // check everything is good
            if(bps != 8 && bps != 16 && bps != 32)
                return null;

            long bufLen;
            // LDR output is rowStrideOut*height*(bps/8); this product is computed in long.
            // 32-bit output gets twice the source length.
            if(bps < 32)
                bufLen = (long)rowStrideOut * height * (bps>>3);
            else
                bufLen = sourceImage.Length*2;

            imMisc.PBuffer resultImage = null;
            try {
                resultImage = imMisc.MemoryManager.AllocOptimal(bufLen, false);

                // The 32-bit path uses remap_hdr, which takes only width and height, so strides
                // and spp apply only to the LDR remap.
                if(bps == 32)
                    retCode = InteropPM.remap_hdr(interpMethod,width,height,sourceImage,resultImage);
                else
                    retCode = InteropPM.remap_ldr(interpMethod,bps,width,height, rowStrideIn,
                                                  rowStrideOut,spp,sourceImage,resultImage);
                return resultImage;
            }
            catch (Exception) {
                // The result buffer is released if either remap throws; otherwise ownership passes
                // to the caller.
                if (resultImage != null) resultImage.Dispose();
                throw;
            }
        }

        public static float[] GetCamCurve(bool isLinear,imMisc.EHdrDocumentType docType)
        {
            int elems;
            // A document type of zero gets a 10-element array that is never filled, so it stays
            // all zeros; 16-bit LDR gets 65536 entries and every other type gets 256.
            if(docType == 0)
                elems = 10;
            else if(docType == imMisc.EHdrDocumentType.LDR_16BITS)
                elems = 0x10000;
            else
                elems = 0x100;

            float[] camCurve = new float[elems];
            if(docType!=0)
            {
                // The native routine fills exactly camCurve.Length entries, so the array length
                // decides the table size.
                InteropPM.CamCurve((isLinear)?1:0,camCurve.Length,camCurve);
            }
            return camCurve;
        }

        public static long GetPyramLen(int width,int height)
        {
            // Returns the native pyramid length for the given size.
            return InteropPM.pyram_len(width,height);
        }
        public static long GetPyramLen2(int width,int height)
        {
            // HSAdjust uses this second variant to size a result buffer it has to allocate itself.
            return InteropPM.pyram_len2(width,height);
        }

        public static int CorrectCA(int w,int h,int bpr,int bps,
            imMisc.PBuffer workBuff, imMisc.PBuffer imageBuff,int debugMode)
        {
            int retVal=0;

            // The result buffer is bpr times h bytes, but when bps is not 16 it is raised to four
            // bytes per pixel if that is larger. For example, 1000 x 500 with bpr 3000 and bps 8
            // gives 2,000,000 instead of 1,500,000.
            long sourceImageLen = (long)w*(long)h*sizeof(int);
            long bufLen=(long)bpr*(long)h;
            if(bps != 16 && bufLen < sourceImageLen)
                bufLen = sourceImageLen;
            imMisc.PBuffer resBuf = null;
            try {
                resBuf = imMisc.MemoryManager.AllocMem(bufLen, false);

                // The corrected image goes to resBuf, not imageBuff, so the original stays intact
                // until the copy below.
                retVal = InteropPM.ca_correct(w,h,bpr,bps,workBuff,imageBuff,debugMode,resBuf);
                if(retVal >= 0)
                {
                    // Copy bytes from resBuf to imageBuff
                    retVal = InteropPM.CopyMem(resBuf,0,(long)bpr*(long)h,imageBuff,0);
                }
                else
                {
                    // Code -4 raises the out-of-memory exception for CA reduction; other negatives
                    // become ProcessException.
                    if(retVal == -4)
                        throw new Excep.OutOfMemoryHdrGenerationReduceCA();
                    else
                        throw new Excep.ProcessException(retVal);
                }
            }
            finally {
                // The temporary buffer is released with FreeMem on every path, including
                // exceptions.
                if(resBuf != null)
                    imMisc.MemoryManager.FreeMem(resBuf);
            }
            return retVal;
        }

        public static int CorrectCA(int w, int h, int bpr, int bps, imMisc.PBuffer workBuff, imMisc.PBuffer imageBuff)
        {
            // The default debug mode is zero.
            return CorrectCA(w,h,bpr,bps,workBuff, imageBuff,0);
        }

        public static int CorrectCA(int w,int h,int bpr,int bps, imMisc.PBuffer imageBuff)
        {
            // compute size of worksapce for Correct CA
            long sizeWorkspace = (long)w*(long)h*17;
            imMisc.PBuffer workBuff=null;
            try {

                // The workspace is w times h times 17 bytes; for example, 1000 x 500 needs
                // 8,500,000 bytes. It is released in the finally block after the correction.
                workBuff= imMisc.MemoryManager.AllocMem(sizeWorkspace, false);

                int retVal = CorrectCA(w,h,bpr,bps,workBuff,imageBuff,0);
                return retVal;
            }
            finally {
                imMisc.MemoryManager.FreeMem(workBuff);
            }
        }

        public static int Denoise1(int denoisingType,int w, int h, int rowStride, int spp, int bps,
                                   imMisc.PBuffer imageBuff)
        {
            // Only 32-bit images are denoised; any other depth returns -1 without allocating
            // memory.
            if(bps != 32)
                return -1;

            int retVal=0;

            long sourceImageLen = (long)w*(long)h*sizeof(int);
            long bufLen=sourceImageLen;

            imMisc.PBuffer resBuf = null;
            try {
                // The scratch buffer holds one 4-byte value per pixel, as many bytes as w times h
                // times sizeof(int).
                resBuf = imMisc.MemoryManager.AllocMem(bufLen ,false);

                retVal = InteropPM.Denoise1(denoisingType,w,h,rowStride,spp,bps,imageBuff,resBuf);
                // Success here needs a strictly positive code, so zero goes to the
                // ProcessException branch; the copy length is cast to int.
                if(retVal > 0)
                    retVal = InteropPM.CopyMem(resBuf,0,(int)bufLen,imageBuff,0);
                else
                {
                    // Code -4 raises the out-of-memory exception for noise reduction, the
                    // counterpart of the one used by CorrectCA.
                    if(retVal == -4)
                        throw new Excep.OutOfMemoryHdrGenerationReduceNoise();
                    else
                        throw new Excep.ProcessException(retVal);
                }
            }
            finally {
                if(resBuf != null)
                    imMisc.MemoryManager.FreeMem(resBuf);
            }
            return retVal;
        }

        /// <summary>
        /// Holds one lens entry decoded by GetMatchingLenses: its name, the field position used as
        /// its correction index, and whether it came before the no-match marker. ToString returns
        /// the name, so formatting the object shows the lens name.
        /// </summary>
        public class LensInfo
        {
            public string LensName;
            public int CorrectionIndex;
            public bool IsMatching;
            public override string ToString()
            {
                return LensName;
            }
        }

        /// <summary>
        /// Holds the outcome of a lens query: a status code (0 for OK, negative for errors), an
        /// optional message, and the decoded lenses in the order they were listed.
        /// </summary>
        public class LensMatchResult
        {
            public string StatusMessage;
            public int StatusCode;
            public LensInfo[] Lenses;
        }

        public static unsafe LensMatchResult GetMatchingLenses(string fileName,
            string model, string lensInfo, float aperture, float focalLength)
        {
            LensMatchResult result = new LensMatchResult();
            // A null or empty camera model returns -1 with a localised message and an empty lens
            // array, without calling native code.
            if(model == null || model == "")
            {
                result.StatusCode = -1;
                result.StatusMessage = imMisc.LocalText.TextMsgErrLensCorrectionNoCamera;
                result.Lenses = new LensInfo[0];
                return result;
            }

            // A fixed 2 MiB shareable buffer receives the lens list; len carries that capacity in
            // and the used length out.
            imMisc.PBuffer lensListBuf = imMisc.MemoryManager.AllocMem(2*1024*1024,true);
            int[] len = new int[] { 2*1024*1024 };
            int retCode = InteropPM.getMatchingLenses(fileName, model, lensInfo,
                aperture, focalLength, lensListBuf, len);

            int bufLen = len[0];

            // trim and convert
            List<LensInfo> lenses = new List<LensInfo>();

            // defaults
            bool lensMatch = true;

            // The buffer holds zero-terminated fields, each written as pairs of hex digits; the
            // pointer walks through them field by field.
            byte* buf = (byte*)lensListBuf.Address;
            int pos=0;
            int curIndex = -1;

            while(true)
            {
                List<byte> bytes = new List<byte>();
                // Each field is read until a zero byte or until pos reaches bufLen - 1, so
                // decoding stays within the reported length.
                while(*buf != 0 && pos<bufLen-1)
                {
                    // convert hex chars to int
                    int val = (*buf - (*buf<58 ? '0' : 'W'));
                    val<<=4;
                    buf++;
                    val += (*buf - (*buf<58 ? '0' : 'W'));
                    buf++;

                    pos+=2;

                    bytes.Add((byte)val);
                }
                // Steps past the zero terminator so that the next pass starts at the next field.
                buf++;
                pos++;

                // The decoded bytes are turned into text with the system's default encoding.
                string bufStr = System.Text.Encoding.Default.GetString(bytes.ToArray());

                // can be - (no match for lens)
                if(curIndex == -1)
                {
                    // first field
                    if(bufStr.StartsWith("OK:"))
                    {
                        result.StatusCode = 0;
                        // A message is taken only when text follows "OK: "; a bare "OK:" leaves
                        // StatusMessage null.
                        if(bufStr.Length > "OK: ".Length)
                            result.StatusMessage = bufStr.Substring("OK: ".Length);
                    }
                    else
                    {
                        // "ERR: code message" fills both parts; codes -104 and -103 then get
                        // localised messages, with the camera model inserted for -104.
                        System.Text.RegularExpressions.Match m = System.Text.RegularExpressions.Regex.Match(bufStr, @"ERR: (-?\d+) (.*)");
                        if(m.Success)
                        {
                            result.StatusCode = System.Convert.ToInt32(m.Groups[1].Value);
                            result.StatusMessage = m.Groups[2].Value;

                            switch(result.StatusCode)
                            {
                                case -104:
                                    result.StatusMessage = string.Format(imMisc.LocalText.TextMsgErrLensCorrectionCantFindCamera, model);
                                    break;
                                case -103:
                                    result.StatusMessage = imMisc.LocalText.TextMsgErrLensCorrectionNoDatabase;
                                    break;
                            }
                        }
                        else
                        {
                            // If no message follows the code, only the code is kept; text that
                            // doesn't match at all gives -1.
                            m = System.Text.RegularExpressions.Regex.Match(bufStr, @"ERR: (-?\d+)");
                            if(m.Success)
                                result.StatusCode = System.Convert.ToInt32(m.Groups[1].Value);
                            else
                                result.StatusCode = -1;
                        }
                    }
                }
                else // lens names
                {
                    // A "-" field marks the lenses that follow as non-matching, and an empty field
                    // ends parsing.
                    if(bufStr == "-")
                        lensMatch = false; // all the ones after this one do not match
                    else if(bufStr == "")
                        break; // end of results
                    else
                    {
                        lenses.Add(new LensInfo() { CorrectionIndex = curIndex,
                            IsMatching = lensMatch, LensName = bufStr });
                    }
                }

                // Every field after the status advances the index, including the "-" marker. For
                // example, the fields status, A, B, "-", C give A index 0, B index 1 and C index
                // 3.
                curIndex++;
            }
            // The native buffer is released once all fields have been copied into managed strings.
            imMisc.MemoryManager.FreeMem(lensListBuf);
            result.Lenses = lenses.ToArray();
            return result;
        }


        // Photomatix.LensCorrection
        public static int LensCorrection(string fileName,
            string model, string lensInfo, float aperture, float focalLength, int correctionIndex,
            ref int wImage, ref int hImage, ref int rowStride,
            bool alignRowStride, int spp, int bps, imMisc.PBuffer image, long offset)
        {
            imMisc.PBuffer pResBuf=null;
            try {
                // allocate a buffer of the same size as image for the result
                pResBuf = imMisc.MemoryManager.AllocMem(image.Length,false);

                // Width, height and stride go in through dim, and the corrected geometry comes
                // back in the same slots.
                int[] dim = new int[] { wImage, hImage, rowStride };
                int retCode = InteropPM.lensCorrectionWithLens(fileName,
                                                               model, lensInfo,
                                                               aperture, focalLength,
                                                               correctionIndex,
                                                               dim,
                                                               (alignRowStride) ? 1 : 0,
                                                               spp, bps, image,offset, pResBuf);


                if(retCode >= 0)
                {
                    // The ref parameters are updated only on success, so after an exception the
                    // caller's geometry is unchanged.
                    wImage = dim[0];
                    hImage = dim[1];
                    rowStride = dim[2];
                    // Copy resulting image back
                    retCode = InteropPM.CopyMem(pResBuf,0,(long)rowStride*(long)(bps>>3)*hImage,image,offset);
                }
                else
                {
                    // Code -4 raises the same CA-reduction out-of-memory exception as CorrectCA;
                    // any other negative code becomes ProcessException.
                    if(retCode == -4) // OUT_OF_MEMORY
                        throw new Excep.OutOfMemoryHdrGenerationReduceCA();
                    else
                        throw new Excep.ProcessException(retCode);
                }
            }
            finally {
                // The result buffer is released on every path, including exceptions.
                if(pResBuf != null)
                    imMisc.MemoryManager.FreeMem(pResBuf);
            }
            // When no exception is thrown the method returns 1.
            return 1;
        }

    }
}
