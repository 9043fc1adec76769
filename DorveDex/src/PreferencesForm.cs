/*
 * Builds the preferences dialog in code: the constructor reads the current stored values into two
 * check boxes, a white-balance list and a core count, then lays them out top-down with a running y
 * offset. OkClick, hooked to the OK button, which Enter also triggers, writes them back through
 * LightRegistry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DorveDex.Misc;
using Photomatix.Misc;

namespace DorveDex
{
    /// <summary>
    /// The preferences: the stored choices that the program reads through LightRegistry and
    /// RegistryAccess. OK stores the changed ones; Cancel stores nothing.
    /// </summary>
    class PreferencesForm : XtraForm
    {
        private readonly CheckBox chkSelectSingle = new CheckBox();
        private readonly CheckBox chkRealtime = new CheckBox();
        private readonly ComboBox cbxWhiteBalance = new ComboBox();
        private readonly NumericUpDown numProcessors = new NumericUpDown();

        /// <summary>White balance values offered for raw photos, in the order of the list.</summary>
        private static readonly int[] WhiteBalances = { (int)EWhiteBalance.AsShot, (int)EWhiteBalance.Auto };

        public PreferencesForm(Icon icon)
        {
            Icon = icon;
            Text = "Preferences";

            chkSelectSingle.Text = "Select a photo that is loaded alone";
            chkSelectSingle.Checked = LightRegistry.SelectSingleThumbnail;
            chkRealtime.Text = "Update the preview while a slider moves";
            chkRealtime.Checked = LightRegistry.SlidersAreRealtime;

            cbxWhiteBalance.DropDownStyle = ComboBoxStyle.DropDownList;
            cbxWhiteBalance.Items.AddRange(new object[] { "As shot", "Auto" });
            // IndexOf gives the list position of the stored value, e.g. Auto gives 1; a value not
            // in WhiteBalances gives -1, which leaves the list with no selection.
            cbxWhiteBalance.SelectedIndex = Array.IndexOf(WhiteBalances, RegistryAccess.DefaultWhiteBalance);

            numProcessors.Minimum = 1;
            numProcessors.Maximum = RegistryAccess.NumberOfProcessors;
            // Maximum is set first, and the stored count is clamped into 1 to the number of cores,
            // because NumericUpDown throws on a value outside its range; e.g. 16 stored on 8 cores
            // shows 8, and 0 shows 1.
            numProcessors.Value = Math.Max(1, Math.Min(RegistryAccess.NumberOfProcessors, RegistryAccess.NumberOfProcessorsToUse));

            int top = 15;
            foreach (CheckBox chk in new[] { chkSelectSingle, chkRealtime })
            {
                chk.Location = new Point(15, top);
                chk.Size = new Size(340, 22);
                Controls.Add(chk);
                // Check boxes sit at y 15 and 43, leaving top at 71 for the rows; the two rows
                // then bring it to 131.
                top += 28;
            }
            AddRow("White balance of raw photos:", cbxWhiteBalance, ref top);
            AddRow("Processor cores to use:", numProcessors, ref top);

            SimpleButton btnOK = new SimpleButton();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Click += OkClick;
            SimpleButton btnCancel = new SimpleButton();
            btnCancel.Text = "Cancel";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Size = btnOK.Size = new Size(90, 26);
            // Both buttons end at x 355 like the editors: Cancel starts at 265 and OK at 167, 8 px
            // to its left, both at y 141, 10 px below the last row.
            btnCancel.Location = new Point(355 - btnCancel.Width, top + 10);
            btnOK.Location = new Point(btnCancel.Left - btnOK.Width - 8, top + 10);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            // Width 370 leaves 15 px right of x 355, matching the left margin; height is 141 + 26
            // + 12 = 179.
            ClientSize = new Size(370, btnOK.Bottom + 12);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void AddRow(string caption, Control editor, ref int top)
        {
            LabelControl lbl = new LabelControl();
            lbl.Text = caption;
            // The caption sits 4 px below the editor's top; every editor spans x 215 to 355, the
            // edge the buttons align to.
            lbl.Location = new Point(15, top + 4);
            editor.Location = new Point(215, top);
            editor.Width = 140;
            Controls.Add(lbl);
            Controls.Add(editor);
            top += 30;
        }

        private void OkClick(object sender, EventArgs e)
        {
            LightRegistry.SelectSingleThumbnail = chkSelectSingle.Checked;
            LightRegistry.SlidersAreRealtime = chkRealtime.Checked;
            // A white balance the list doesn't offer (a custom one) stays as it is.
            if (cbxWhiteBalance.SelectedIndex >= 0)
                LightRegistry.SetPreference("DefaultWhiteBalance", WhiteBalances[cbxWhiteBalance.SelectedIndex]);
            // The comparison is with the unclamped stored count, so a value clamped on opening,
            // e.g. 16 shown as 8, is written back as 8 even if untouched.
            if ((int)numProcessors.Value != RegistryAccess.NumberOfProcessorsToUse)
                LightRegistry.SetPreference("NumberOfProcessorsToUse", (int)numProcessors.Value);
        }
    }
}
