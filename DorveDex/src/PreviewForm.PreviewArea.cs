using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Photomatix.Controls;
using Photomatix.Controls.Win32;
using AldeFen;

namespace DorveDex
{
    /// <summary>
    /// The preview area (image panel, framed preview, thumbnails panel, progress label), the types
    /// and values the other pieces name, the handlers the designer code wires, and the image the
    /// window shows.
    /// </summary>
    public partial class PreviewForm : XtraForm
    {
        public delegate void ShowPreviewChangedHandler(object sender, EventArgs e);

        private delegate void AddPresetBoxHandler(PictureEdit pict, LabelControl lbl);

        private enum EPresets
        {
            Custom
        }

        /// <summary>
        /// Room beside a thumbnail column for the thumbnails' scroll bar.
        /// </summary>
        private const int ScrollMargin = 10;

        /// <summary>
        /// Left margin of the first of the two thumbnail columns in tablet mode.
        /// </summary>
        private const int TwoColumnThumbnailMargin = 8;

        /// <summary>
        /// Gap between the two thumbnail columns in tablet mode.
        /// </summary>
        private const int TwoColumnThumbnailSeparationGap = 10;

        private static readonly Color ForeColorStandard = Color.FromArgb(216, 216, 216);
        private static readonly Color ForeColorTitle = Color.FromArgb(240, 240, 240);

        /// <summary>
        /// A preset thumbnail's place among the boxes and its entry in thumbSettings.
        /// </summary>
        private class ThumbnailTag
        {
            public ThumbnailTag(int thumbnailIndex, int settingsIndex)
            {
                ThumbnailIndex = thumbnailIndex;
                SettingsIndex = settingsIndex;
            }

            public int ThumbnailIndex { get; private set; }
            public int SettingsIndex { get; private set; }
        }

        /// <summary>
        /// The box of a preset thumbnail.
        /// </summary>
        private class MyPictureEdit : PictureEdit
        {
        }

        /// <summary>
        /// Sends the mouse wheel to the thumbnails panel while the pointer is over it, whichever
        /// control has the focus.
        /// </summary>
        private class MouseMessageFilter : IMessageFilter
        {
            private const int WM_MOUSEWHEEL = 0x020A;

            private readonly PreviewForm form;
            private readonly KScrollablePanel panel;

            public MouseMessageFilter(PreviewForm form, KScrollablePanel panel)
            {
                this.form = form;
                this.panel = panel;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg != WM_MOUSEWHEEL || !panel.Visible)
                    return false;

                Point position = Control.MousePosition;
                if (!panel.RectangleToScreen(panel.ClientRectangle).Contains(position))
                    return false;

                // The wheel delta is the high word of wParam, signed.
                int delta = (short)((m.WParam.ToInt64() >> 16) & 0xFFFF);
                Point client = form.PointToClient(position);
                form.RaiseMouseWheelEvent(new MouseEventArgs(MouseButtons.None, 0, client.X, client.Y, delta));
                return true;
            }
        }

        /// <summary>
        /// Creates the preview area right of the settings, after the model of the input window's
        /// preview: the image panel holds the framed preview (hidden until it has an image), the
        /// progress label above it and the thumbnails panel on its right.
        /// </summary>
        private void InitPreviewLayout()
        {
            pnlImage = new XtraPanel();
            pnlImage.BackColor = Constants.BackColorStep2MiddlePanel;
            pnlImage.Bounds = new Rectangle(laySettings.Right, 0, ClientSize.Width - laySettings.Right, ClientSize.Height);
            pnlImage.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

            // The border's colour shows as a one-pixel frame round the preview. It starts below the
            // zoom buttons, which sit at the bottom in tablet mode.
            pnlBorder = new XtraPanel();
            pnlBorder.BackColor = Constants.BorderColorComboBoxes;
            pnlBorder.Location = new Point(12, TouchSupport.InTabletMode ? 8 : 51);

            previewImage = new ScrollableDisplayableImageControl();
            previewImage.BackColor = Constants.BackColorStep2MiddlePanel;
            previewImage.Location = new Point(1, 1);
            previewImage.Visible = false;

            // The same sizes as ChangeFormSize gives them.
            int height = ClientSize.Height - (pnlImage.Top + pnlBorder.Top + previewImage.Top + 8);
            pnlBorder.Size = new Size(pnlImage.Width - 22, height);
            previewImage.Size = new Size(pnlBorder.Width - 2, height);

            lblProgressReport = new LabelControl();
            lblProgressReport.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lblProgressReport.Appearance.Options.UseTextOptions = true;
            lblProgressReport.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            lblProgressReport.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            lblProgressReport.ForeColor = ForeColorStandard;
            lblProgressReport.Font = new Font("Tahoma", 9.0F, FontStyle.Regular);
            lblProgressReport.Location = new Point(400 - lblProgressReport.Width / 2, (pnlBorder.Top - lblProgressReport.Height) / 2);

            // InitLayoutPresetThumbnails sizes and places it and puts the scrolling panel in it.
            pnlThumbnails = new PanelControl();
            pnlThumbnails.BorderStyle = BorderStyles.NoBorder;
            pnlThumbnails.BackColor = Constants.BackColorStep2MiddlePanel;

            frmProgress = new ProgressForm();

            pnlBorder.Controls.Add(previewImage);
            pnlImage.Controls.Add(pnlBorder);
            pnlImage.Controls.Add(lblProgressReport);
            pnlImage.Controls.Add(pnlThumbnails);
            // Above the designer's preview layout, which now only measures; the settings stay on
            // top, so their scroll bar shows over the image panel's left edge.
            Controls.Add(pnlImage);
            pnlImage.BringToFront();
            pnlSettings.BringToFront();
        }

        /// <summary>
        /// Shows the given image in the preview (the view keeps its own copy). The first image also
        /// shows what acts on it (the zoom buttons, the preview and thumbnails check boxes, and the
        /// thumbnails when their check box is checked) and fits the preview beside the thumbnails.
        /// </summary>
        public void SetPreviewImage(PhotoImage image)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<PhotoImage>(SetPreviewImage), image);
                return;
            }

            previewImage.SetPhotoImageCopy(image);
            previewImage.Refresh(true);

            if (!previewImage.Visible)
            {
                previewImage.Visible = true;
                if (btnZoomIn != null)
                {
                    btnZoomIn.Visible = btnZoomOut.Visible = true;
                    chkShowPreview.Visible = !TouchSupport.InTabletMode;
                    chkShowPreset.Visible = true;
                    pnlThumbnails.Visible = pnlThumbs.Visible = chkShowPreset.Checked;
                    ChangeFormSize(0, 0);
                }
            }
        }

        /// <summary>
        /// Refits the preview to its new size after the window is resized; updateScrolls also fits
        /// its scroll bars to the image.
        /// </summary>
        private void ResizePreview(bool updateScrolls)
        {
            if (previewImage.Photo != null)
                previewImage.Refresh(updateScrolls);
        }

        private void ProcessButtonClick(object sender, EventArgs e)
        {
            FireProcessingNeeded();
        }

        /// <summary>
        /// Draws the presets list in the settings panel's colours; the "-" entry is a line between
        /// the actions and the preset files.
        /// </summary>
        private void PresetComboDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            e.AllowDrawSkinBackground = false;
            e.Appearance.Options.UseBackColor = e.Appearance.Options.UseForeColor = true;
            // Selected items keep the skin colors; every other item gets the panel colors.
            if ((e.State & DrawItemState.Selected) == 0)
            {
                e.Appearance.ForeColor = Constants.ForeColorStep2LeftPanel;
                e.Appearance.BackColor = Constants.BackColorStep2LeftPanel;
            }

            if (e.Item != null && e.Item.ToString() == "-")
            {
                int y = e.Bounds.Top + e.Bounds.Height / 2;
                using (Brush back = new SolidBrush(Constants.BackColorStep2LeftPanel))
                    e.Graphics.FillRectangle(back, e.Bounds);
                using (Pen line = new Pen(Constants.BorderColorComboBoxes))
                    e.Graphics.DrawLine(line, e.Bounds.Left + 2, y, e.Bounds.Right - 3, y);
                e.Handled = true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();
                if (frmProgress != null)
                    frmProgress.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
