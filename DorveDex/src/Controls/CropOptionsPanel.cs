/*
 * A crop options panel holding Cancel and Apply buttons and a fixed-ratio checkbox. Its public
 * events hand subscribers straight to those inner controls. The checkbox state is persisted in
 * LightRegistry: it is read when the panel is built and written back on every change. The
 * constructor restyles the buttons and then resizes and moves them depending on whether the real
 * estate edition is active.
 */
using DorveDex.Misc;
using Photomatix.Utils;
using System;
using System.Windows.Forms;

namespace DorveDex.Controls
{
    public partial class CropOptionsPanel : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Handlers attach directly to the button's Click, so the sender they receive is the
        /// button, not this panel.
        /// </summary>
        public event EventHandler EventButtonCancelClick
        {
            add { this.btnCancel.Click += value; }
            remove { this.btnCancel.Click -= value; }
        }
        public event EventHandler EventButtonApplyClick
        {
            add { this.btnApply.Click += value; }
            remove { this.btnApply.Click -= value; }
        }
        public event EventHandler EventRatioChanged
        {
            add { this.chkFixedRatio.CheckedChanged += value; }
            remove { this.chkFixedRatio.CheckedChanged -= value; }
        }

        /// <summary>
        /// Read-only; callers cannot set the ratio option through the panel, only the user through
        /// the checkbox.
        /// </summary>
        public bool CropFixedRatioChecked
        {
            get { return this.chkFixedRatio.Checked; }
        }

        public CropOptionsPanel()
        {
            InitializeComponent();

            #region Apply button

            this.btnApply.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnApply.LookAndFeel.SkinName = "GreenButtonPMERE";
            this.btnCancel.Font = DorveDex.Constants.FontRE12;

            #endregion

            #region Cancel button

            this.btnApply.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnCancel.LookAndFeel.SkinName = "CancelButtonPMERE";
            this.btnCancel.Font = DorveDex.Constants.FontRE12;

            #endregion

            this.chkFixedRatio.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkFixedRatio.LookAndFeel.SkinName = "EssentialsSecondarySkin";

            // Loaded before the handler is attached, so restoring the stored value does not write
            // it back.
            this.chkFixedRatio.Checked = LightRegistry.CropRatioIsFixed;
            this.chkFixedRatio.CheckedChanged += HandleFixRatioCheckedChanged;

            if (!LightRegistry.IsRealEstateEdition)
            {
                // Outside the real estate edition, the label narrows by 30 pixels, both buttons by
                // 15, and Apply moves 15 pixels left.
                this.lblCropInfo.Size = new System.Drawing.Size(this.lblCropInfo.Width - 30, this.lblCropInfo.Height);
                this.btnCancel.Size = new System.Drawing.Size(this.btnCancel.Width - 15, this.btnCancel.Height);
                this.btnApply.Size = new System.Drawing.Size(this.btnApply.Width - 15, this.btnApply.Height);
                this.btnApply.Location = new System.Drawing.Point(this.btnApply.Left - 15, this.btnApply.Top);
                this.chkFixedRatio.Text = DynamicText.TextConstrainToOriginal;
            }
            else
            {
                this.chkFixedRatio.Text = this.chkFixedRatio.Text + " (MLS)";
                this.chkFixedRatio.ToolTip = DynamicText.TooltipCropFixedRatioMLS;

                this.btnCancel.LookAndFeel.SkinName = "EssentialsMainSkin";
                // Width scales with DPI, truncated to an integer: at a ratio of 1.5, 103 becomes
                // 154.
                this.btnCancel.Size = new System.Drawing.Size((int)(Photomatix.Utils.GraphicsUtils.DpiRatioX * 103), this.btnCancel.Height + 3);
                this.btnCancel.Font = DorveDex.Constants.FontRE10;
                this.btnApply.Size = new System.Drawing.Size((int)(Photomatix.Utils.GraphicsUtils.DpiRatioX * 103), this.btnApply.Height + 4);
                // Shifts Apply right by 9 DPI-scaled pixels and up by 2. At a ratio of 1.5 that is
                // 13 pixels.
                this.btnApply.Location = new System.Drawing.Point(this.btnApply.Left + (int)(GraphicsUtils.DpiRatioX * 9), this.btnApply.Top - 2);
                // Both labels are left-aligned to the Cancel button after it has been resized.
                this.lblCropInfo.Left = this.btnCancel.Left;
                this.lblApplyCropInfo.Left = this.lblCropInfo.Left;
            }
        }

        private void HandleFixRatioCheckedChanged(object sender, EventArgs e)
        {
            // Each toggle is saved at once, so the next panel opens with the same choice.
            LightRegistry.CropRatioIsFixed = this.chkFixedRatio.Checked;
        }
    }

}
