/*
 * Builds and holds the thumbnails of one source image: a display bitmap and display PhotoImage
 * fitted to the requested size, plus a calculation image bounded by 160x120. LoadThumbnail starts
 * from one of three inputs: an embedded thumbnail, the full buffer, or, for 32-bit sources, a
 * preview extracted at calculation size and then gamma-mapped. It then shrinks the thumbnail,
 * rotates RAW thumbnails and copies the metadata, and makes a separately resized copy for display.
 * Finally it swaps the results into the fields, disposing the old ones, and raises
 * ThumbnailWasLoaded. LoadThumbnailAsync runs the same work on a background thread.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Photomatix.Misc;
using AldeFen;

namespace AldeFen
{
    public class ImageBrowserElement
    {
        private PhotoImage srcImage; // original image which is source for thumbnail
        private PhotoImage dispThumb; // thumbnail for display in panel
        private PhotoImage calcThumb; // thumbnail for calculation purposes
        private PhotoImage previewImage; //For one click merge
        private readonly System.Drawing.Size thumbCalcSize = new System.Drawing.Size(160, 120);
        private System.Drawing.Bitmap dispThumbImage;
        private Size thumbSize;
        /// <summary>
        /// Set only at the end of a successful LoadThumbnail, so it stays false if loading throws.
        /// </summary>
        private bool thumbLoaded = false;

        public bool ThumbnailLoaded
        {
            get { return thumbLoaded; }
        }

        public event EventHandler ThumbnailWasLoaded;

        /// <summary>
        /// Runs on whichever thread ran LoadThumbnail, which is a thread-pool thread when started
        /// through LoadThumbnailAsync; handlers that touch controls must marshal to the UI thread.
        /// </summary>
        private void FireThumbnailLoaded()
        {
            if (ThumbnailWasLoaded != null)
                ThumbnailWasLoaded(this, null);
        }

        public Size ThumbnailSize
        {
            get { return thumbSize; }
            set { thumbSize = value; }
        }

        public Bitmap ThumbnailBitmap
        {
            get { return dispThumbImage; }
        }

        public PhotoImage InputImage
        {
            get { return srcImage; }
        }

        public PhotoImage PreviewImage
        {
            get { return previewImage; }
            set { previewImage = value; }
        }

        public PhotoImage CalculationImage
        {
            get { return calcThumb; }
        }

        public PhotoImage DisplayThumbnail
        {
            get { return dispThumb; }
        }

        public ImageBrowserElement(PhotoImage srcImage, Size thumbSize)
        {
            if (srcImage == null)
                throw new NullReferenceException("Cannot contruct ImageBrowserElement with null PhotoImage");
            this.srcImage = srcImage;
            // The stored size keeps the source's aspect ratio.
            this.thumbSize = GetProportionalSize(this.srcImage.Size, thumbSize);
        }

        /// <summary>
        /// Landscape images are fitted by the target width, and portrait or square images by the
        /// target height.
        /// </summary>
        public static Size GetProportionalSize(Size originalSize, Size fitSize)
        {
            if (originalSize.Width > originalSize.Height)
                return PhotomatixLib.GetProportionalSize(originalSize, fitSize.Width);
            else
                return PhotomatixLib.GetProportionalSize(originalSize, fitSize.Height);
        }

        public static PhotoImage ApplyGammaToHdr(PhotoImage hdrImage)
        {
            // The output buffer matches the source size (RowStride times Height); it is disposed
            // if anything below throws, and otherwise the returned preview owns it.
            PBuffer newBuffer = MemoryManager.AllocOptimal(hdrImage.RowStride * hdrImage.Height, false);
            try
            {
                PhotoImage preview = new PhotoImage(hdrImage.Width, hdrImage.Height, 3, 8, EImageFormatType.JPG, EPhotoImageType.HDR);
                // This is the row padding. Example: width 100 with 3 samples per pixel and a
                // RowStride of 304 leaves 4.
                int extraPixels = hdrImage.RowStride - (hdrImage.Width * hdrImage.SamplesPerPixel);
                float[] expLut = new float[256];
                InteropWrapper.GetExpLut(expLut);
                InteropPM.applyGammaToHDR(hdrImage.Width, hdrImage.Height, expLut, extraPixels, hdrImage.ImageBuffer, newBuffer);
                preview.ImageBuffer = newBuffer;
                return preview;
            }
            catch (Exception)
            {
                newBuffer.Dispose();
                throw;
            }
        }

        public void LoadThumbnail()
        {
            PhotoImage tmpThumb = null;
            PhotoImage preview = null;
            PhotoImage ldrThumb = null;
            try
            {
                Size calcSize = GetProportionalSize(srcImage.Size, thumbCalcSize);
                if (srcImage.BitsPerSample == 32)
                {
                    tmpThumb = new PhotoImage(srcImage);
                    if (!srcImage.HasBuffer)
                        srcImage.LoadBuffer();
                    // Freed here if extraction throws; otherwise tmpThumb owns it.
                    PBuffer previewBuffer = MemoryManager.AllocOptimal(calcSize.Width * calcSize.Height * 4, false);
                    try
                    {
                        int result = Int32.MaxValue;
                        result = InteropPM.Extract_Preview((int)srcImage.DocumentType, srcImage.Width, srcImage.Height, srcImage.SamplesPerPixel, srcImage.RowStride, PhotomatixLib.CalcRowStride(calcSize.Width, srcImage.SamplesPerPixel), calcSize.Width, calcSize.Height, srcImage.ImageBuffer, previewBuffer);
                        tmpThumb.Size = calcSize;
                        tmpThumb.ImageBuffer = previewBuffer;
                    }
                    catch (Exception)
                    {
                        previewBuffer.Dispose();
                        throw;
                    }
                    // The full-size buffer is released once the small preview exists. preview
                    // keeps the unmapped extract for calculation, and tmpThumb becomes the
                    // gamma-mapped copy.
                    srcImage.RemoveBuffer();
                    preview = tmpThumb;
                    PhotoImage thumb = ApplyGammaToHdr(tmpThumb);
                    tmpThumb = thumb;
                }
                else
                {
                    tmpThumb = srcImage.GetThumbnailImage();
                    if (tmpThumb == null)
                    {
                        tmpThumb = new PhotoImage(srcImage);
                        // load image buffer into thumbnail (transfer ownership)
                        if (!srcImage.HasBuffer)
                            srcImage.LoadBuffer(); //In the case of TIFFs, a thumbnail wasn't extracted, so load the full-size file
                        // Ownership of the full buffer moves to tmpThumb, and the source drops its
                        // reference, so only tmpThumb holds it afterwards.
                        tmpThumb.ImageBuffer = PBuffer.GetNewRef(srcImage.ImageBuffer);
                        srcImage.ImageBuffer = null;
                        if (tmpThumb.BitsPerSample == 16)
                            tmpThumb.ReduceBitDepth();
                    }
                }
                // This step only shrinks: a 640x480 embedded thumbnail becomes 160x120, while a
                // 100x80 one is left as it is.
                if (tmpThumb.Size != thumbCalcSize && (tmpThumb.Width > thumbCalcSize.Width || tmpThumb.Height > thumbCalcSize.Height))
                    tmpThumb.Resize(GetProportionalSize(tmpThumb.Size, thumbCalcSize));

                // Flip 5 maps to a 270-degree rotation and 6 to 90 degrees; width and height are
                // swapped only when the rotation returned a buffer.
                if (srcImage.IsRaw && (srcImage.Flip == 5 || srcImage.Flip == 6))
                {
                    int degree = 90;
                    if (srcImage.Flip == 5)
                        degree = 270;
                    PBuffer rotated = InteropWrapper.GetRotatedLdr(tmpThumb, degree);
                    if (rotated != null)
                    {
                        int width = tmpThumb.Width;
                        tmpThumb.Width = tmpThumb.Height;
                        tmpThumb.Height = width;
                        tmpThumb.ImageBuffer = rotated;
                    }
                }

                tmpThumb.ExifBuffer = srcImage.ExifBuffer;
                tmpThumb.IccProfile = srcImage.IccProfile;
                tmpThumb.ProfileLen = srcImage.ProfileLen;

                // ldrThumb gets its own buffer copy, so the display resize leaves the calculation
                // image untouched.
                ldrThumb = new PhotoImage(tmpThumb);
                ldrThumb.ImageBuffer = tmpThumb.GetImageBufferCopy();
                ldrThumb.ExifBuffer = tmpThumb.ExifBuffer;
                ldrThumb.IccProfile = tmpThumb.IccProfile;
                ldrThumb.ProfileLen = tmpThumb.ProfileLen;
                ldrThumb.ResizeQuickly(thumbSize);
                if (dispThumbImage != null)
                    dispThumbImage.Dispose();
                dispThumbImage = ldrThumb.GetAsBitmap();
                if (calcThumb != null)
                    calcThumb.Dispose();
                calcThumb = (preview != null) ? preview : tmpThumb;
                // Nulling the locals after handing them to fields stops the finally block from
                // disposing objects this element now owns; anything not handed over is disposed
                // there on success and on failure.
                tmpThumb = null;
                preview = null;
                if (dispThumb != null) dispThumb.Dispose();
                dispThumb = ldrThumb;
                ldrThumb = null;
                thumbLoaded = true;

                FireThumbnailLoaded();
            }
            finally
            {
                if (tmpThumb != null)
                    tmpThumb.Dispose();
                if (ldrThumb != null)
                    ldrThumb.Dispose();
            }
        }

        public void LoadThumbnailAsync()
        {
            MethodInvoker createThumb = new MethodInvoker(LoadThumbnail);
            // Returns at once without calling EndInvoke, so completion is visible only through
            // ThumbnailWasLoaded or ThumbnailLoaded.
            createThumb.BeginInvoke(null, null);
        }
    }
}
