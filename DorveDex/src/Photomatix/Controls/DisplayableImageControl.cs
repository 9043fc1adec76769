using System;
using System.Drawing;
using System.Windows.Forms;
using AldeFen;

namespace Photomatix.Controls
{
    /// <summary>
    /// Shows its own copy of a PhotoImage, drawn from the top left corner at ZoomFactor.
    /// </summary>
    public class DisplayableImageControl : Control
    {
        private PhotoImage photo;
        private Bitmap bitmap;
        private float zoomFactor = 1f;

        public DisplayableImageControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                     ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        /// <summary>
        /// The shown copy, or null before the first SetPhotoImageCopy.
        /// </summary>
        public PhotoImage Photo
        {
            get { return photo; }
        }

        public float ZoomFactor
        {
            get { return zoomFactor; }
            set
            {
                zoomFactor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Size of the shown image at the current zoom.
        /// </summary>
        protected Size ZoomedImageSize
        {
            get
            {
                return bitmap == null ? Size.Empty
                    : new Size((int)(bitmap.Width * zoomFactor), (int)(bitmap.Height * zoomFactor));
            }
        }

        /// <summary>
        /// Copies the image and its buffer, so the caller may dispose its own image afterwards.
        /// </summary>
        public void SetPhotoImageCopy(PhotoImage img)
        {
            PhotoImage copy = new PhotoImage(img);
            copy.ImageBuffer = img.GetImageBufferCopy();
            Bitmap bmp;
            // Kept at 32 bits: Mono draws nothing of a 24-bit bitmap through a double buffer.
            using (Bitmap flat = copy.GetAsBitmap())
                bmp = new Bitmap(flat);

            ReleaseImage();
            photo = copy;
            bitmap = bmp;
            OnImageChanged();
            Invalidate();
        }

        /// <summary>
        /// Called after a new image is set.
        /// </summary>
        protected virtual void OnImageChanged()
        {
        }

        /// <summary>
        /// Where the image's top left corner is drawn, in client coordinates.
        /// </summary>
        protected virtual Point ImageOrigin
        {
            get { return Point.Empty; }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.Clear(BackColor);
            if (bitmap != null)
                e.Graphics.DrawImage(bitmap, new Rectangle(ImageOrigin, ZoomedImageSize));
            base.OnPaint(e);
        }

        private void ReleaseImage()
        {
            if (bitmap != null) bitmap.Dispose();
            if (photo != null) photo.Dispose();
            bitmap = null;
            photo = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) ReleaseImage();
            base.Dispose(disposing);
        }
    }
}
