/*
 * A user control that shows a picture with a checkbox to its left, sizes itself around the
 * picture, and re-raises the checkbox's changes as ImageCheckChanged. The image constructors set
 * the picture, call SetPositions to lay out both children, then subscribe to the checkbox, and
 * RescaleImage repeats that layout for a replacement image.
 */
using DorveDex.Misc;
using Photomatix.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DorveDex.Controls
{
    public partial class CheckedImage : UserControl
    {
        public event EventHandler ImageCheckChanged;

        public bool Checked
        {
            // Guarded against a null checkbox, so reads return false instead of throwing if the
            // field is unset.
            get { return chkImageSelected == null ? false : chkImageSelected.Checked; }
            set { this.chkImageSelected.Checked = value; }
        }

        public bool CheckboxVisible
        {
            get { return chkImageSelected.Visible; }
            set { chkImageSelected.Visible = value; }
        }

        public CheckedImage()
        {
            this.InitializeComponent();

            #region RealEstateEdition: CheckedImage

            if (LightRegistry.IsRealEstateEdition)
            {
                this.chkImageSelected.Properties.LookAndFeel.SkinName = "EssentialsMainSkin";
            }

            #endregion
        }

        private void SetPositions()
        {
            int spaceBetweenCheckboxAndImage = 14;

            // Width is image width plus checkbox width plus the gap on both sides; height follows
            // the image. A 200x100 image with the designer's 22x19 checkbox gives 250x100.
            this.Size = new Size(this.picImage.Image.Width + this.chkImageSelected.Width + (spaceBetweenCheckboxAndImage * 2),
                this.picImage.Image.Height);

            // Centres the checkbox vertically: (100 - 19) / 2 = 40 with integer division.
            this.chkImageSelected.Location = new Point(0, (this.Height - this.chkImageSelected.Height) / 2);
            this.picImage.Location = new Point(this.chkImageSelected.Right + spaceBetweenCheckboxAndImage, 0);
        }

        public CheckedImage(Image img, bool check)
            : this()
        {
            // The picture box gets a scaled size, but the layout below uses the image's own
            // dimensions.
            this.picImage.Size = GraphicsUtils.GetScaledSize(img.Size);
            this.picImage.Image = img;

            SetPositions();

            chkImageSelected.Checked = check;
            // Subscribed after the initial value is set, so construction never raises
            // ImageCheckChanged.
            chkImageSelected.CheckedChanged += new EventHandler(ImageCheckedChanged);
        }

        public void RescaleImage(Image newImg)
        {
            // Expects an image already set; the old one is disposed only after the new one is
            // shown and laid out.
            Image oldImg = this.picImage.Image;
            this.picImage.Image = newImg;

            SetPositions();

            oldImg.Dispose();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Shows the image checked by default.
        /// </summary>
        public CheckedImage(Image img)
            : this(img, true)
        {

        }

        private void ImageCheckedChanged(object sender, EventArgs e)
        {
            // Raised with this control as sender and null event args.
            if (ImageCheckChanged != null)
                ImageCheckChanged(this, null);
        }
    }
}
