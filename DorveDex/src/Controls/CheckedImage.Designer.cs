namespace DorveDex.Controls
{
    partial class CheckedImage
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.picImage = new System.Windows.Forms.PictureBox();
            this.chkImageSelected = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkImageSelected.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // picImage
            // 
            this.picImage.Location = new System.Drawing.Point(22, 0);
            this.picImage.Name = "picImage";
            this.picImage.Size = new System.Drawing.Size(196, 109);
            this.picImage.TabIndex = 1;
            this.picImage.TabStop = false;
            // 
            // chkImageSelected
            // 
            this.chkImageSelected.Location = new System.Drawing.Point(3, 39);
            this.chkImageSelected.Name = "chkImageSelected";
            this.chkImageSelected.Properties.Appearance.Options.UseTextOptions = true;
            this.chkImageSelected.Properties.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.chkImageSelected.Properties.GlyphAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.chkImageSelected.Properties.LookAndFeel.SkinName = "EssentialsSecondarySkin";
            this.chkImageSelected.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkImageSelected.Size = new System.Drawing.Size(22, 19);
            this.chkImageSelected.TabIndex = 1;
            // 
            // CheckedImage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.chkImageSelected);
            this.Controls.Add(this.picImage);
            this.Name = "CheckedImage";
            this.Size = new System.Drawing.Size(218, 109);
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chkImageSelected.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.PictureBox picImage;
        private DevExpress.XtraEditors.CheckEdit chkImageSelected;
    }
}
