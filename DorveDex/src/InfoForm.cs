/*
 * Builds a small fixed-size dialog in code: a wrapping label sized to its text, an OK button below
 * it, and the window fitted around both.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DorveDex
{
    /// <summary>
    /// A small modal window that shows a text and an OK button. Its opener sets its icon and its
    /// place.
    /// </summary>
    class InfoForm : XtraForm
    {
        protected InfoForm(string title, string text)
        {
            LabelControl lblText = new LabelControl();
            lblText.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            // Width is fixed before Text is set, so the label grows only in height to fit the
            // wrapped text.
            lblText.AutoSizeMode = LabelAutoSizeMode.Vertical;
            lblText.Location = new Point(15, 15);
            lblText.Width = 380;
            lblText.Text = text;

            SimpleButton btnOK = new SimpleButton();
            btnOK.Text = "OK";
            btnOK.DialogResult = DialogResult.OK;
            btnOK.Size = new Size(90, 26);
            // Uses the label's final bottom, so the button sits 20 px below the text and
            // right-aligned with it, ending at x 395.
            btnOK.Location = new Point(lblText.Right - btnOK.Width, lblText.Bottom + 20);

            Controls.Add(lblText);
            Controls.Add(btnOK);
            AcceptButton = btnOK;
            // Enter and Escape both close the dialog with OK.
            CancelButton = btnOK;
            ClientSize = new Size(lblText.Right + 15, btnOK.Bottom + 12);
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
        }
    }
}
