/*
 * Shows the progress of a long-running image job as a progress bar, a headline label and a job
 * description label. DisplayProgress may be called from any thread; it moves itself onto the UI
 * thread, then sets the bar's range and position and puts the raw message in the headline.
 * SetJobDescriptionText then matches that message against known localized status texts and may
 * replace the headline and description with friendlier wording. IsDeghostingUsed is shared state
 * that the caller must set before the merge step's message arrives.
 */
using DevExpress.XtraEditors;
using System.Windows.Forms;
using Photomatix.Misc;
using System;
using AldeFen;
using DorveDex.Misc;
namespace DorveDex.Controls
{
    public class ProcessProgressControl : XtraUserControl
    {
        /// <summary>
        /// Indicates if deghosting is used or not.
        /// </summary>
        public bool IsDeghostingUsed { get; set; }

        /// <summary>
        /// Created in InitializeComponent and released in Dispose, as are the three child controls
        /// below.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private ProgressBarControl prgProcess;
        private LabelControl lblProgress;
        private LabelControl lblJobDescription;

        public ProcessProgressControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the child controls already exist when it is
            // applied to this control.
            ImageInputForm.LoadLocalText(this);
        }

        /// <summary>
        /// Display progress to the user.
        /// </summary>
        /// <param name="message">Message to be displayed to the user.</param>
        /// <param name="progress">Current progress, up to total.</param>
        /// <param name="total">Maximum progress value.</param>
        public void DisplayProgress(string message, int progress, int total)
        {
            // Caller is not in the main thread!
            if (InvokeRequired)
            {
                // Invoke is synchronous, so the worker thread waits until the UI thread has
                // redrawn the progress; the early return keeps the body from running off the UI
                // thread.
                Invoke(new ProgressNotifier.SetProgressHandler(DisplayProgress),
                       new object[] {message, progress, total});
                return;
            }

            // The maximum is set before the position so each call's progress is measured against
            // that call's total.
            prgProcess.Properties.Maximum = total;

            // main title
            this.lblProgress.Text = message;

            // Runs after the raw message is placed in lblProgress, so a recognized phase can
            // overwrite that headline.
            SetJobDescriptionText(message);

            this.prgProcess.EditValue = progress;
            this.prgProcess.Position = progress;
        }

        private void SetJobDescriptionText(string message)
        {
            // Format strings with a "{0}" placeholder are matched by their text before the
            // placeholder, so a message built from any argument still matches. Each such LocalText
            // string must contain "{0}", or Substring gets a length of -1 and throws. The checks
            // are independent ifs, so a later match overwrites an earlier one, and an unmatched
            // message leaves the description unchanged.
            if (message.Contains(
                LocalText.TextTxtLoad3.Substring(0,
                                                 LocalText.TextTxtLoad3.IndexOf("{0}"))))
            {
                this.lblJobDescription.Text = DynamicText.TextFinalProcessingRawConvert;
            }

            // align
            if (message == LocalText.TextTxtAlign)
            {
                this.lblProgress.Text = DynamicText.TextAlign;
                this.lblJobDescription.Text = DynamicText.TextFinalProcessingAlignment;
            }

            // reduce noise
            if (message.Contains(
                LocalText.TextReducingNoiseOnImage.Substring(0,
                                                             LocalText.TextReducingNoiseOnImage.IndexOf("{0}"))))
            {
                this.lblProgress.Text = DynamicText.TextReducingNoise;
                this.lblJobDescription.Text = DynamicText.TextFinalProcessingReduceNoise;
            }


            // The same merge message is labelled as deghosting or as plain HDR merging, depending
            // on IsDeghostingUsed at the moment it arrives.
            if (message == LocalText.TextTxtCombiHdr)
            {
                this.lblJobDescription.Text = IsDeghostingUsed
                                                  ? DynamicText.TextFinalProcessingDeghosting
                                                  : DynamicText.TextFinalProcessingMergeToHdr;
            }

            if (message == LocalText.TextHdrProcessingDetectGhosts)
            {
                this.lblJobDescription.Text = DynamicText.TextFinalProcessingDeghosting;
            }

            // Change texts in tonemapping
            if (message.Contains(LocalText.TextToneMappingProcessingStatus.Substring(0,
                                                                                     LocalText.
                                                                                         TextToneMappingProcessingStatus.
                                                                                         IndexOf("{0}"))))
            {
                this.lblProgress.Text = DynamicText.TextToneMapping;
                this.lblJobDescription.Text = DynamicText.TextFinalProcessingTonemapping;
            }

            // Change text in exposure fusion
            if (message.Contains(LocalText.TextBlendingProcessingStatus.Substring(0,
                                                                                  LocalText.
                                                                                      TextBlendingProcessingStatus.IndexOf
                                                                                      ("{0}"))))
            {
                this.lblProgress.Text = DynamicText.TextFusingImages;
                this.lblJobDescription.Text = DynamicText.TextFinalProcessingFusing;
            }
        }

        protected override void OnSizeChanged(System.EventArgs e)
        {
            base.OnSizeChanged(e);
            // Both labels and the bar keep equal margins on the left and right. For example, with
            // Width 400 and lblProgress.Left 20, both labels become 360 wide. The two labels share
            // lblProgress's margin.
            lblJobDescription.Width = lblProgress.Width = Width - 2 * lblProgress.Left;
            prgProcess.Width = Width - 2 * prgProcess.Left;
        }

        protected override void Dispose(bool disposing)
        {
            // Follows the designer dispose pattern: the container is released only on an explicit
            // dispose, not during finalization.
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProcessProgressControl));
            this.prgProcess = new DevExpress.XtraEditors.ProgressBarControl();
            this.lblProgress = new DevExpress.XtraEditors.LabelControl();
            this.lblJobDescription = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.prgProcess.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // prgProcess
            // 
            resources.ApplyResources(this.prgProcess, "prgProcess");
            this.prgProcess.Name = "prgProcess";
            // 
            // lblProgress
            // 
            this.lblProgress.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblProgress.Appearance.Font")));
            this.lblProgress.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblProgress.Appearance.ForeColor")));
            this.lblProgress.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            resources.ApplyResources(this.lblProgress, "lblProgress");
            this.lblProgress.Name = "lblProgress";
            // 
            // lblJobDescription
            // 
            this.lblJobDescription.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblJobDescription.Appearance.Font")));
            this.lblJobDescription.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("lblJobDescription.Appearance.ForeColor")));
            this.lblJobDescription.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            resources.ApplyResources(this.lblJobDescription, "lblJobDescription");
            this.lblJobDescription.Name = "lblJobDescription";
            // 
            // ProcessProgressControl
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("ProcessProgressControl.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblJobDescription);
            this.Controls.Add(this.lblProgress);
            this.Controls.Add(this.prgProcess);
            this.Name = "ProcessProgressControl";
            ((System.ComponentModel.ISupportInitialize)(this.prgProcess.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
