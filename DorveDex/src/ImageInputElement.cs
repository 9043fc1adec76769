using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using AldeFen;
using Photomatix.Misc;
using DorveDex.Controls;

namespace DorveDex
{
    /// <summary>
    /// One photo of the input window: the photo itself, a reduced copy for the calculations (the
    /// quick preview, the exposure check), and its thumbnail with the check box that chooses it.
    /// After the model of <see cref="ImageBrowserElement"/>.
    /// </summary>
    public class ImageInputElement
    {
        private readonly ImageInputController controller;
        private readonly PhotoImage inputImage;
        private PhotoImage calcImage;
        private Bitmap displayThumbnail;
        private CheckedImage checkedThumbnail;

        /// <summary>
        /// Reads the photo into its reduced copy and makes the thumbnail control, unchecked, at the
        /// controller's size. It creates a control, so it runs on the window's thread.
        /// </summary>
        internal ImageInputElement(ImageInputController controller, PhotoImage inputImage)
        {
            this.controller = controller;
            this.inputImage = inputImage;

            LoadCalculationImage();
            displayThumbnail = MakeDisplayThumbnail();
            checkedThumbnail = new CheckedImage(displayThumbnail, false);
        }

        public PhotoImage InputImage
        {
            get { return inputImage; }
        }

        /// <summary>
        /// The photo reduced to fit <see cref="Constants.PreviewResizedSize"/>, 8 bits per sample,
        /// with its buffer loaded.
        /// </summary>
        public PhotoImage CalculationImage
        {
            get { return calcImage; }
        }

        /// <summary>
        /// The picture the thumbnail shows: the photo fitted and centred in the controller's
        /// thumbnail size.
        /// </summary>
        public Bitmap DisplayThumbnail
        {
            get { return displayThumbnail; }
        }

        public CheckedImage CheckedThumbnail
        {
            get { return checkedThumbnail; }
        }

        /// <summary>
        /// Checks or unchecks the thumbnail and brings it to the controller's size.
        /// </summary>
        /// <param name="existing">The elements already shown.</param>
        /// <returns>True when the thumbnails already shown have another size than the controller's,
        /// so that all of them need rescaling.</returns>
        internal bool LoadThumbnail(bool check, ImageInputElement[] existing)
        {
            checkedThumbnail.Checked = check;
            if (displayThumbnail.Size != controller.DisplayThumbnailSize)
                ResetDisplayImage();

            foreach (ImageInputElement elem in existing)
            {
                if (elem != null && elem != this && elem.DisplayThumbnail.Size != controller.DisplayThumbnailSize)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Draws the thumbnail again at the controller's current size.
        /// </summary>
        internal void ResetDisplayImage()
        {
            displayThumbnail = MakeDisplayThumbnail();
            // The thumbnail control takes the new picture and disposes the old one.
            checkedThumbnail.RescaleImage(displayThumbnail);
        }

        private void LoadCalculationImage()
        {
            PhotoImage tmp = new PhotoImage(inputImage);
            tmp.FileName = inputImage.FileName;
            try
            {
                // The full-size buffer is handed to the copy, so the input photo keeps none.
                if (!inputImage.HasBuffer)
                    inputImage.LoadBuffer();
                tmp.ImageBuffer = PBuffer.GetNewRef(inputImage.ImageBuffer);
                inputImage.ImageBuffer = null;
                if (tmp.BitsPerSample == 16)
                    tmp.ReduceBitDepth();

                // Only shrinks; a smaller photo keeps its size, its samples copied to a managed
                // buffer as a shrunk one holds them, since the calculations read that array.
                Size calcSize = ImageBrowserElement.GetProportionalSize(tmp.Size, Constants.PreviewResizedSize);
                if (tmp.Width > calcSize.Width || tmp.Height > calcSize.Height)
                    tmp.Resize(calcSize, false);
                else
                {
                    PBuffer managed = MemoryManager.AllocManaged(typeof(byte), tmp.ImageBuffer.Length);
                    MemoryManager.CopyPBuffer(tmp.ImageBuffer, 0, managed, 0, managed.Length);
                    tmp.ImageBuffer = managed;
                }

                tmp.ExifBuffer = inputImage.ExifBuffer;
                tmp.IccProfile = inputImage.IccProfile;
                tmp.ProfileLen = inputImage.ProfileLen;
                calcImage = tmp;
                tmp = null;
            }
            finally
            {
                if (tmp != null)
                    tmp.Dispose();
            }
        }

        private Bitmap MakeDisplayThumbnail()
        {
            Size box = controller.DisplayThumbnailSize;
            float scale = Math.Min((float)box.Width / calcImage.Width, (float)box.Height / calcImage.Height);
            Size fit = new Size(Math.Max(1, (int)(calcImage.Width * scale)), Math.Max(1, (int)(calcImage.Height * scale)));

            Bitmap thumb = new Bitmap(box.Width, box.Height);
            using (Bitmap photo = calcImage.GetAsBitmap())
            using (Graphics g = Graphics.FromImage(thumb))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(photo, new Rectangle((box.Width - fit.Width) / 2, (box.Height - fit.Height) / 2, fit.Width, fit.Height));
            }
            return thumb;
        }
    }
}
