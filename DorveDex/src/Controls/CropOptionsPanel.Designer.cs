namespace DorveDex.Controls
{
    partial class CropOptionsPanel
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CropOptionsPanel));
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btnApply = new DevExpress.XtraEditors.SimpleButton();
            this.lblCropInfo = new DevExpress.XtraEditors.LabelControl();
            this.chkFixedRatio = new DevExpress.XtraEditors.CheckEdit();
            this.lblApplyCropInfo = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.chkFixedRatio.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnCancel.Appearance.Font")));
            this.btnCancel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnCancel.Appearance.ForeColor")));
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.Appearance.Options.UseForeColor = true;
            this.btnCancel.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnCancel.Name = "btnCancel";
            // 
            // btnApply
            // 
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnApply.Appearance.Font")));
            this.btnApply.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnApply.Appearance.ForeColor")));
            this.btnApply.Appearance.Options.UseFont = true;
            this.btnApply.Appearance.Options.UseForeColor = true;
            this.btnApply.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnApply.Name = "btnApply";
            // 
            // lblCropInfo
            // 
            this.lblCropInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.lblCropInfo, "lblCropInfo");
            this.lblCropInfo.Name = "lblCropInfo";
            // 
            // chkFixedRatio
            // 
            resources.ApplyResources(this.chkFixedRatio, "chkFixedRatio");
            this.chkFixedRatio.Name = "chkFixedRatio";
            this.chkFixedRatio.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("chkFixedRatio.Properties.Appearance.Font")));
            this.chkFixedRatio.Properties.Appearance.Options.UseFont = true;
            this.chkFixedRatio.Properties.Caption = resources.GetString("chkFixedRatio.Properties.Caption");
            // 
            // lblApplyCropInfo
            // 
            this.lblApplyCropInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.lblApplyCropInfo, "lblApplyCropInfo");
            this.lblApplyCropInfo.Name = "lblApplyCropInfo";
            // 
            // CropOptionsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblApplyCropInfo);
            this.Controls.Add(this.chkFixedRatio);
            this.Controls.Add(this.lblCropInfo);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "CropOptionsPanel";
            ((System.ComponentModel.ISupportInitialize)(this.chkFixedRatio.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnCancel;
        private DevExpress.XtraEditors.SimpleButton btnApply;
        private DevExpress.XtraEditors.LabelControl lblCropInfo;
        private DevExpress.XtraEditors.CheckEdit chkFixedRatio;
        private DevExpress.XtraEditors.LabelControl lblApplyCropInfo;
    }
}
