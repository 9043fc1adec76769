namespace DorveDex.Controls
{
    partial class ToolsPanel
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ToolsPanel));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            this.btnShowCrop = new DevExpress.XtraEditors.SimpleButton();
            this.pnlOptions = new DevExpress.XtraEditors.PanelControl();
            this.lblNoteRatio = new DevExpress.XtraEditors.LabelControl();
            this.cbxResizeImage = new DevExpress.XtraEditors.ComboBoxEdit();
            this.lblResize = new DevExpress.XtraEditors.LabelControl();
            this.btnUndoCrop = new DevExpress.XtraEditors.SimpleButton();
            this.lblTools = new DevExpress.XtraEditors.LabelControl();
            this.btnShowStraighten = new DevExpress.XtraEditors.SimpleButton();
            this.lblSize = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).BeginInit();
            this.pnlOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxResizeImage.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnShowCrop
            // 
            this.btnShowCrop.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnShowCrop.Appearance.Font")));
            this.btnShowCrop.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnShowCrop.Appearance.ForeColor")));
            this.btnShowCrop.Appearance.Options.UseFont = true;
            this.btnShowCrop.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.btnShowCrop, "btnShowCrop");
            this.btnShowCrop.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnShowCrop.Name = "btnShowCrop";
            this.btnShowCrop.Click += new System.EventHandler(this.OnCropButtonClicked);
            // 
            // pnlOptions
            // 
            resources.ApplyResources(this.pnlOptions, "pnlOptions");
            this.pnlOptions.Controls.Add(this.lblSize);
            this.pnlOptions.Controls.Add(this.lblNoteRatio);
            this.pnlOptions.Controls.Add(this.cbxResizeImage);
            this.pnlOptions.Controls.Add(this.lblResize);
            this.pnlOptions.Controls.Add(this.btnUndoCrop);
            this.pnlOptions.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.pnlOptions.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlOptions.Name = "pnlOptions";
            // 
            // lblNoteRatio
            // 
            this.lblNoteRatio.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            resources.ApplyResources(this.lblNoteRatio, "lblNoteRatio");
            this.lblNoteRatio.Name = "lblNoteRatio";
            // 
            // cbxResizeImage
            // 
            resources.ApplyResources(this.cbxResizeImage, "cbxResizeImage");
            this.cbxResizeImage.Name = "cbxResizeImage";
            this.cbxResizeImage.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("cbxResizeImage.Properties.Appearance.Font")));
            this.cbxResizeImage.Properties.Appearance.Options.UseFont = true;
            resources.ApplyResources(serializableAppearanceObject2, "serializableAppearanceObject2");
            serializableAppearanceObject2.Options.UseFont = true;
            serializableAppearanceObject2.Options.UseForeColor = true;
            serializableAppearanceObject2.Options.UseTextOptions = true;
            serializableAppearanceObject2.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.cbxResizeImage.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("cbxResizeImage.Properties.Buttons"))), resources.GetString("cbxResizeImage.Properties.Buttons1"), ((int)(resources.GetObject("cbxResizeImage.Properties.Buttons2"))), ((bool)(resources.GetObject("cbxResizeImage.Properties.Buttons3"))), ((bool)(resources.GetObject("cbxResizeImage.Properties.Buttons4"))), ((bool)(resources.GetObject("cbxResizeImage.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("cbxResizeImage.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("cbxResizeImage.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, resources.GetString("cbxResizeImage.Properties.Buttons8"), resources.GetObject("cbxResizeImage.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("cbxResizeImage.Properties.Buttons10"))), ((bool)(resources.GetObject("cbxResizeImage.Properties.Buttons11"))))});
            this.cbxResizeImage.Properties.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Standard;
            this.cbxResizeImage.Properties.LookAndFeel.SkinName = "EssentialsMainSkin";
            this.cbxResizeImage.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.cbxResizeImage.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbxResizeImage.SelectedIndexChanged += new System.EventHandler(this.HandleSizeForResizeChanged);
            // 
            // lblResize
            // 
            this.lblResize.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblResize.Appearance.Font")));
            this.lblResize.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblResize.Appearance.ForeColor")));
            resources.ApplyResources(this.lblResize, "lblResize");
            this.lblResize.Name = "lblResize";
            // 
            // btnUndoCrop
            // 
            this.btnUndoCrop.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnUndoCrop.Appearance.Font")));
            this.btnUndoCrop.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnUndoCrop.Appearance.ForeColor")));
            this.btnUndoCrop.Appearance.Options.UseFont = true;
            this.btnUndoCrop.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.btnUndoCrop, "btnUndoCrop");
            this.btnUndoCrop.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnUndoCrop.Name = "btnUndoCrop";
            // 
            // lblTools
            // 
            this.lblTools.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblTools.Appearance.Font")));
            this.lblTools.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblTools.Appearance.ForeColor")));
            resources.ApplyResources(this.lblTools, "lblTools");
            this.lblTools.Name = "lblTools";
            // 
            // btnShowStraighten
            // 
            this.btnShowStraighten.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnShowStraighten.Appearance.Font")));
            this.btnShowStraighten.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnShowStraighten.Appearance.ForeColor")));
            this.btnShowStraighten.Appearance.Options.UseFont = true;
            this.btnShowStraighten.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.btnShowStraighten, "btnShowStraighten");
            this.btnShowStraighten.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnShowStraighten.Name = "btnShowStraighten";
            // 
            // lblSize
            // 
            this.lblSize.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("labelControl1.Appearance.Font")));
            this.lblSize.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("labelControl1.Appearance.ForeColor")));
            resources.ApplyResources(this.lblSize, "lblSize");
            this.lblSize.Name = "lblSize";
            // 
            // ToolsPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnShowStraighten);
            this.Controls.Add(this.lblTools);
            this.Controls.Add(this.pnlOptions);
            this.Controls.Add(this.btnShowCrop);
            this.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "ToolsPanel";
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).EndInit();
            this.pnlOptions.ResumeLayout(false);
            this.pnlOptions.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbxResizeImage.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.SimpleButton btnShowCrop;
        private DevExpress.XtraEditors.PanelControl pnlOptions;
        private DevExpress.XtraEditors.LabelControl lblTools;
        private DevExpress.XtraEditors.SimpleButton btnUndoCrop;
        private DevExpress.XtraEditors.LabelControl lblResize;
        private DevExpress.XtraEditors.ComboBoxEdit cbxResizeImage;
        private DevExpress.XtraEditors.LabelControl lblNoteRatio;
        private DevExpress.XtraEditors.SimpleButton btnShowStraighten;
        private DevExpress.XtraEditors.LabelControl lblSize;
    }
}
