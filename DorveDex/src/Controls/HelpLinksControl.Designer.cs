namespace DorveDex.Controls
{
    partial class HelpLinksControl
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

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HelpLinksControl));
            this.lnkEquipment = new System.Windows.Forms.LinkLabel();
            this.lnkExposures = new System.Windows.Forms.LinkLabel();
            this.picChecklist = new DevExpress.XtraEditors.PictureEdit();
            this.picHelpBracketed = new DevExpress.XtraEditors.PictureEdit();
            this.lblRequiresIE = new DevExpress.XtraEditors.LabelControl();
            this.lnkChecklist = new System.Windows.Forms.LinkLabel();
            this.lnkSinglePhoto = new System.Windows.Forms.LinkLabel();
            this.lnkHelpBracketed = new System.Windows.Forms.LinkLabel();
            this.picSinglePhoto = new DevExpress.XtraEditors.PictureEdit();
            this.picExposures = new DevExpress.XtraEditors.PictureEdit();
            this.picEquipment = new DevExpress.XtraEditors.PictureEdit();
            this.lnkVideos = new System.Windows.Forms.LinkLabel();
            this.picVideos = new DevExpress.XtraEditors.PictureEdit();
            this.picRawOrJpg = new DevExpress.XtraEditors.PictureEdit();
            this.lnkRawOrJpg = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.picChecklist.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpBracketed.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSinglePhoto.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picExposures.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picEquipment.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVideos.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRawOrJpg.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lnkEquipment
            // 
            this.lnkEquipment.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkEquipment.AutoSize = true;
            this.lnkEquipment.BackColor = System.Drawing.Color.Transparent;
            this.lnkEquipment.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.lnkEquipment.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkEquipment.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkEquipment.LinkColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lnkEquipment.Location = new System.Drawing.Point(30, 270);
            this.lnkEquipment.Name = "lnkEquipment";
            this.lnkEquipment.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lnkEquipment.Size = new System.Drawing.Size(234, 25);
            this.lnkEquipment.TabIndex = 21;
            this.lnkEquipment.TabStop = true;
            this.lnkEquipment.Text = "What equipment do I need?";
            this.lnkEquipment.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lnkExposures
            // 
            this.lnkExposures.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkExposures.AutoSize = true;
            this.lnkExposures.BackColor = System.Drawing.Color.Transparent;
            this.lnkExposures.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold);
            this.lnkExposures.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkExposures.LinkColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lnkExposures.Location = new System.Drawing.Point(30, 320);
            this.lnkExposures.Name = "lnkExposures";
            this.lnkExposures.Size = new System.Drawing.Size(236, 25);
            this.lnkExposures.TabIndex = 19;
            this.lnkExposures.TabStop = true;
            this.lnkExposures.Text = "How do I take the photos?";
            // 
            // picChecklist
            // 
            this.picChecklist.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picChecklist.EditValue = resources.GetObject("picChecklist.EditValue");
            this.picChecklist.Location = new System.Drawing.Point(2, 370);
            this.picChecklist.Margin = new System.Windows.Forms.Padding(0);
            this.picChecklist.Name = "picChecklist";
            this.picChecklist.Properties.AllowFocused = false;
            this.picChecklist.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.picChecklist.Properties.Appearance.Options.UseBackColor = true;
            this.picChecklist.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picChecklist.Properties.ShowMenu = false;
            this.picChecklist.Size = new System.Drawing.Size(25, 25);
            this.picChecklist.TabIndex = 18;
            // 
            // picHelpBracketed
            // 
            this.picHelpBracketed.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picHelpBracketed.EditValue = resources.GetObject("picHelpBracketed.EditValue");
            this.picHelpBracketed.Location = new System.Drawing.Point(0, 10);
            this.picHelpBracketed.Margin = new System.Windows.Forms.Padding(0);
            this.picHelpBracketed.Name = "picHelpBracketed";
            this.picHelpBracketed.Properties.AllowFocused = false;
            this.picHelpBracketed.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.picHelpBracketed.Properties.Appearance.Options.UseBackColor = true;
            this.picHelpBracketed.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picHelpBracketed.Properties.ShowMenu = false;
            this.picHelpBracketed.Size = new System.Drawing.Size(25, 25);
            this.picHelpBracketed.TabIndex = 16;
            // 
            // lblRequiresIE
            // 
            this.lblRequiresIE.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lblRequiresIE.Appearance.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.lblRequiresIE.Appearance.ForeColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lblRequiresIE.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.lblRequiresIE.Location = new System.Drawing.Point(0, 220);
            this.lblRequiresIE.Name = "lblRequiresIE";
            this.lblRequiresIE.Size = new System.Drawing.Size(325, 23);
            this.lblRequiresIE.TabIndex = 15;
            this.lblRequiresIE.Text = "Photographing a real estate interior";
            // 
            // lnkChecklist
            // 
            this.lnkChecklist.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkChecklist.AutoSize = true;
            this.lnkChecklist.BackColor = System.Drawing.Color.Transparent;
            this.lnkChecklist.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.lnkChecklist.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkChecklist.LinkColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lnkChecklist.Location = new System.Drawing.Point(30, 370);
            this.lnkChecklist.Name = "lnkChecklist";
            this.lnkChecklist.Size = new System.Drawing.Size(199, 25);
            this.lnkChecklist.TabIndex = 14;
            this.lnkChecklist.TabStop = true;
            this.lnkChecklist.Text = "Photo session checklist";
            // 
            // lnkSinglePhoto
            // 
            this.lnkSinglePhoto.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkSinglePhoto.AutoSize = true;
            this.lnkSinglePhoto.BackColor = System.Drawing.Color.Transparent;
            this.lnkSinglePhoto.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.lnkSinglePhoto.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkSinglePhoto.LinkColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lnkSinglePhoto.Location = new System.Drawing.Point(30, 60);
            this.lnkSinglePhoto.Name = "lnkSinglePhoto";
            this.lnkSinglePhoto.Size = new System.Drawing.Size(211, 25);
            this.lnkSinglePhoto.TabIndex = 13;
            this.lnkSinglePhoto.TabStop = true;
            this.lnkSinglePhoto.Text = "Can I use a single photo?";
            // 
            // lnkHelpBracketed
            // 
            this.lnkHelpBracketed.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkHelpBracketed.AutoSize = true;
            this.lnkHelpBracketed.BackColor = System.Drawing.Color.Transparent;
            this.lnkHelpBracketed.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.lnkHelpBracketed.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lnkHelpBracketed.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkHelpBracketed.LinkColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lnkHelpBracketed.Location = new System.Drawing.Point(30, 10);
            this.lnkHelpBracketed.Name = "lnkHelpBracketed";
            this.lnkHelpBracketed.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.lnkHelpBracketed.Size = new System.Drawing.Size(236, 25);
            this.lnkHelpBracketed.TabIndex = 24;
            this.lnkHelpBracketed.TabStop = true;
            this.lnkHelpBracketed.Text = "What are bracketed photos?";
            this.lnkHelpBracketed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // picSinglePhoto
            // 
            this.picSinglePhoto.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picSinglePhoto.EditValue = resources.GetObject("picSinglePhoto.EditValue");
            this.picSinglePhoto.Location = new System.Drawing.Point(0, 60);
            this.picSinglePhoto.Margin = new System.Windows.Forms.Padding(0);
            this.picSinglePhoto.Name = "picSinglePhoto";
            this.picSinglePhoto.Properties.AllowFocused = false;
            this.picSinglePhoto.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.picSinglePhoto.Properties.Appearance.Options.UseBackColor = true;
            this.picSinglePhoto.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picSinglePhoto.Properties.ShowMenu = false;
            this.picSinglePhoto.Size = new System.Drawing.Size(25, 25);
            this.picSinglePhoto.TabIndex = 25;
            // 
            // picExposures
            // 
            this.picExposures.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picExposures.EditValue = resources.GetObject("picExposures.EditValue");
            this.picExposures.Location = new System.Drawing.Point(0, 320);
            this.picExposures.Margin = new System.Windows.Forms.Padding(0);
            this.picExposures.Name = "picExposures";
            this.picExposures.Properties.AllowFocused = false;
            this.picExposures.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.picExposures.Properties.Appearance.Options.UseBackColor = true;
            this.picExposures.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picExposures.Properties.ShowMenu = false;
            this.picExposures.Size = new System.Drawing.Size(25, 25);
            this.picExposures.TabIndex = 26;
            // 
            // picEquipment
            // 
            this.picEquipment.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picEquipment.EditValue = resources.GetObject("picEquipment.EditValue");
            this.picEquipment.Location = new System.Drawing.Point(2, 270);
            this.picEquipment.Margin = new System.Windows.Forms.Padding(0);
            this.picEquipment.Name = "picEquipment";
            this.picEquipment.Properties.AllowFocused = false;
            this.picEquipment.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.picEquipment.Properties.Appearance.Options.UseBackColor = true;
            this.picEquipment.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picEquipment.Properties.ShowMenu = false;
            this.picEquipment.Size = new System.Drawing.Size(25, 25);
            this.picEquipment.TabIndex = 27;
            // 
            // lnkVideos
            // 
            this.lnkVideos.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkVideos.AutoSize = true;
            this.lnkVideos.BackColor = System.Drawing.Color.Transparent;
            this.lnkVideos.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.lnkVideos.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkVideos.LinkColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lnkVideos.Location = new System.Drawing.Point(30, 474);
            this.lnkVideos.Name = "lnkVideos";
            this.lnkVideos.Size = new System.Drawing.Size(130, 25);
            this.lnkVideos.TabIndex = 28;
            this.lnkVideos.TabStop = true;
            this.lnkVideos.Text = "Video Tutorials";
            // 
            // picVideos
            // 
            this.picVideos.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picVideos.EditValue = resources.GetObject("picVideos.EditValue");
            this.picVideos.Location = new System.Drawing.Point(0, 474);
            this.picVideos.Margin = new System.Windows.Forms.Padding(0);
            this.picVideos.Name = "picVideos";
            this.picVideos.Properties.AllowFocused = false;
            this.picVideos.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.picVideos.Properties.Appearance.Options.UseBackColor = true;
            this.picVideos.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picVideos.Properties.ShowMenu = false;
            this.picVideos.Size = new System.Drawing.Size(25, 25);
            this.picVideos.TabIndex = 29;
            // 
            // picRawOrJpg
            // 
            this.picRawOrJpg.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.picRawOrJpg.EditValue = resources.GetObject("picRawOrJpg.EditValue");
            this.picRawOrJpg.Location = new System.Drawing.Point(0, 110);
            this.picRawOrJpg.Margin = new System.Windows.Forms.Padding(0);
            this.picRawOrJpg.Name = "picRawOrJpg";
            this.picRawOrJpg.Properties.AllowFocused = false;
            this.picRawOrJpg.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.picRawOrJpg.Properties.Appearance.Options.UseBackColor = true;
            this.picRawOrJpg.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.picRawOrJpg.Properties.ShowMenu = false;
            this.picRawOrJpg.Size = new System.Drawing.Size(25, 25);
            this.picRawOrJpg.TabIndex = 31;
            // 
            // lnkRawOrJpg
            // 
            this.lnkRawOrJpg.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.lnkRawOrJpg.AutoSize = true;
            this.lnkRawOrJpg.BackColor = System.Drawing.Color.Transparent;
            this.lnkRawOrJpg.Font = new System.Drawing.Font("Segoe UI", 13F);
            this.lnkRawOrJpg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.lnkRawOrJpg.LinkColor = System.Drawing.Color.FromArgb(231, 231, 231);
            this.lnkRawOrJpg.Location = new System.Drawing.Point(30, 110);
            this.lnkRawOrJpg.Name = "lnkRawOrJpg";
            this.lnkRawOrJpg.Size = new System.Drawing.Size(262, 25);
            this.lnkRawOrJpg.TabIndex = 30;
            this.lnkRawOrJpg.TabStop = true;
            this.lnkRawOrJpg.Text = "Should I use RAW or JPEG files?";
            // 
            // HelpLinksControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(62, 62, 62);
            this.Controls.Add(this.picRawOrJpg);
            this.Controls.Add(this.lnkRawOrJpg);
            this.Controls.Add(this.picVideos);
            this.Controls.Add(this.lnkVideos);
            this.Controls.Add(this.picEquipment);
            this.Controls.Add(this.picExposures);
            this.Controls.Add(this.picSinglePhoto);
            this.Controls.Add(this.lnkHelpBracketed);
            this.Controls.Add(this.lnkEquipment);
            this.Controls.Add(this.lnkExposures);
            this.Controls.Add(this.picChecklist);
            this.Controls.Add(this.picHelpBracketed);
            this.Controls.Add(this.lblRequiresIE);
            this.Controls.Add(this.lnkChecklist);
            this.Controls.Add(this.lnkSinglePhoto);
            this.Name = "HelpLinksControl";
            this.Size = new System.Drawing.Size(350, 540);
            ((System.ComponentModel.ISupportInitialize)(this.picChecklist.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picHelpBracketed.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picSinglePhoto.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picExposures.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picEquipment.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picVideos.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.picRawOrJpg.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.LinkLabel lnkEquipment;
        private System.Windows.Forms.LinkLabel lnkExposures;
        private DevExpress.XtraEditors.PictureEdit picChecklist;
        private DevExpress.XtraEditors.PictureEdit picHelpBracketed;
        private DevExpress.XtraEditors.LabelControl lblRequiresIE;
        private System.Windows.Forms.LinkLabel lnkChecklist;
        private System.Windows.Forms.LinkLabel lnkSinglePhoto;
        private System.Windows.Forms.LinkLabel lnkHelpBracketed;
        private DevExpress.XtraEditors.PictureEdit picSinglePhoto;
        private DevExpress.XtraEditors.PictureEdit picExposures;
        private DevExpress.XtraEditors.PictureEdit picEquipment;
        private System.Windows.Forms.LinkLabel lnkVideos;
        private DevExpress.XtraEditors.PictureEdit picVideos;
        private DevExpress.XtraEditors.PictureEdit picRawOrJpg;
        private System.Windows.Forms.LinkLabel lnkRawOrJpg;
    }
}
