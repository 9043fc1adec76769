/*
 * Builds the preset thumbnails (a picture box plus a caption label each) inside a scrolling panel,
 * and handles showing or hiding that panel and the zoom buttons of the preview window.
 * CreateThumbnail sizes and places one thumbnail and hands it to AddPresetBox, which keeps
 * thumbBoxes and thumbLabels in step so that UpdateThumbnailsLayout can later re-place every pair
 * by index. Tablet mode uses a two-column grid of square clipped thumbnails; otherwise one
 * centered column of stretched, proportional thumbnails is used. WndProc limits window sizing in
 * low resolution mode and lifts MaximumSize before a maximize otherwise. Zoom clicks turn both
 * buttons off and step zoomLevel before FireZoomLevelChanged; SetZoomButtonsEnability(true) then
 * turns back on only the buttons that can still move within the bounds.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProviderExtensions;


using DorveDex.Misc;
using Photomatix.Utils;
using AldeFen;
using Photomatix.Controls;
using Photomatix.Controls.Win32;

namespace DorveDex
{
    public partial class PreviewForm : XtraForm
    {
        /// <summary>
        /// Message sent when a move or resize loop ends; in low resolution mode WndProc turns it
        /// into a call to OnWindowDragComplete.
        /// </summary>
        private const int WM_EXITSIZEMOVE = 0x0232;

        private const int WM_SYSCOMMAND = 0x0112;
        /// <summary>
        /// WndProc compares this after masking WParam with 0xFFF0, because the system uses the low
        /// four bits of a system command value.
        /// </summary>
        private const int SC_MAXIMIZE = 0xF030;

        /// <summary>
        /// Returns the height of one thumbnail slot; the incoming singleThumbHeight is overwritten
        /// and never read. Example: picture 100 high, spaceLblImg 6, label 14, spaceImgLbl 2 gives
        /// 122; counter 3 then puts yLoc at 16 + 3 * 122 = 382 in one-column mode, or at 16 + 1 *
        /// 122 = 138 in the right column in tablet mode.
        /// </summary>
        private int CreateThumbnail(bool isSingleFile, int spaceLblImg, int spaceImgLbl, int singleThumbHeight, int counter, int i, PhotoImage resImage)
        {
            Bitmap bmp = resImage.GetAsBitmap();

            var pictThumb = new MyPictureEdit();

            // Scales the image so its longer side fits a ThumbnailLongSide square and keeps the
            // aspect ratio.
            pictThumb.Size = PhotomatixLib.GetProportionalSize(resImage.Size, new Size(ThumbnailLongSide, ThumbnailLongSide));
            

            // Check if this is a Tablet for different thumb sizes
            if (TouchSupport.InTabletMode)
            {
                // Tablet thumbnails are square whatever the image shape; the zoom set further down
                // crops the image to fill the square.
                int sizForAll = ThumbnailLongSide;
                pictThumb.Size = new Size(sizForAll, sizForAll);
            }

            var lblThumb = new LabelControl();
            lblThumb.Font = LightRegistry.IsRealEstateEdition ? Constants.FontRE08 : new Font("Tahoma", (float)8.25);
            lblThumb.Text = thumbNames[i];
            lblThumb.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            lblThumb.Margin = Padding.Empty;
            lblThumb.ImageAlignToText = ImageAlignToText.LeftCenter;
            lblThumb.ForeColor = Color.FromArgb(209, 209, 209);

            // Align the text to horizontal center
            lblThumb.Appearance.TextOptions.HAlignment = HorzAlignment.Center;

            // Scales the label's default height by the vertical DPI ratio; when
            // IsRealEstateEdition is set, the height is measured from the text in the larger font
            // instead.
            int lblHeight = (int)(lblThumb.Height * GraphicsUtils.DpiRatioY);

            if (LightRegistry.IsRealEstateEdition)
            {
                lblHeight = TextRenderer.MeasureText(lblThumb.Text, lblThumb.Font).Height;
            }

            // Five pixels wider than the thumbnail so the centered caption has room; outside
            // tablet mode it starts at x = -1.
            lblThumb.Size = new Size(ThumbnailLongSide + 5, lblHeight);

            // Single thumb height is thumbnail controller size plus its label plus offset
            singleThumbHeight = pictThumb.Height + spaceLblImg + lblThumb.Height + spaceImgLbl;

            int marginToSides = 16;

            int yLoc = marginToSides + counter * singleThumbHeight;

            int digit;

            if (TouchSupport.InTabletMode)
            {
                yLoc = marginToSides + ((counter) / 2) * singleThumbHeight;
                // Even counters go in the left column, odd ones in the right, one thumbnail width
                // plus TwoColumnThumbnailSeparationGap further over.
                digit = counter % 2 == 0 ? TwoColumnThumbnailMargin : TwoColumnThumbnailMargin + ThumbnailLongSide + TwoColumnThumbnailSeparationGap;
                pictThumb.Location = new Point(digit, yLoc);
            }
            else
            {
                int xOffset = 1;
                // Centers the picture in the panel width that is left after the vertical scroll
                // bar; xOffset 1 minus 1 adds nothing.
                pictThumb.Location = new Point((pnlThumbs.Width - pnlThumbs.VerticalScrollThickness - pictThumb.Width) / 2 + xOffset - 1, yLoc);
            }
            // Label position.
            lblThumb.Location = new Point(TouchSupport.InTabletMode ? pictThumb.Location.X - 1 : -1,
                                          yLoc + pictThumb.Height + spaceImgLbl);

            pictThumb.Image = bmp;
            pictThumb.Click += new EventHandler(PresetThumbnailClicked);

            // Set pretty colors and borders
            if (!isSingleFile)
            {
                // The selected preset gets a white background and a simple border; every other
                // thumbnail is black with no border.
                pictThumb.BorderStyle = i == selectedPreset ? BorderStyles.Simple : BorderStyles.NoBorder;
                pictThumb.BackColor = i == selectedPreset ? Color.White : Color.Black;
            }
            else
            {
                if (selectedPreset < 2)
                {
                    pictThumb.BorderStyle = i == selectedPreset ? BorderStyles.Simple : BorderStyles.NoBorder;
                    pictThumb.BackColor = i == selectedPreset ? Color.White : Color.Black;
                }
                else // We use one past the selected value since a hidden radio button uses one preset
                {
                    // Example: selectedPreset 2 highlights the thumbnail with i = 3, while
                    // selectedPreset 0 or 1 highlights the same i.
                    pictThumb.BorderStyle = i == (selectedPreset + 1) ? BorderStyles.Simple : BorderStyles.NoBorder;
                    pictThumb.BackColor = i == (selectedPreset + 1) ? Color.White : Color.Black;
                }
            }

            pictThumb.Properties.SizeMode = PictureSizeMode.Stretch;

            if (TouchSupport.InTabletMode)
            {
                // Change thumb size to proportional.
                pictThumb.Properties.SizeMode = PictureSizeMode.Clip;
                // Check if the image width is larger than height
                bool widthLarger = bmp.Width > bmp.Height;
                // Fills the square along the image's shorter side and clips the longer one.
                // Example: a 400x300 bitmap in a 120 box is landscape, so zoom = 120 / 300 * 100 =
                // 40%, showing 160x120 with the sides cut off.
                pictThumb.Properties.ZoomPercent = (widthLarger ? (float)pictThumb.Height / (float)pictThumb.Image.Height : (float)pictThumb.Width / (float)pictThumb.Image.Width) * 100;

            }
            else
            {
                // Scales whatever zoom percent the control starts with by the vertical DPI ratio.
                pictThumb.Properties.ZoomPercent *= GraphicsUtils.DpiRatioY;
            }
            
            pictThumb.Properties.AllowFocused = false;
            pictThumb.Properties.ShowMenu = false;
            pictThumb.Properties.Appearance.Options.UseBorderColor = true;
            pictThumb.Properties.Appearance.BorderColor = Color.White;

            // Keeps both the slot position and the preset index on the control for the click
            // handler.
            pictThumb.Tag = new ThumbnailTag(counter, i);

            // Called only after every property is set; the call may be marshalled to the UI
            // thread.
            AddPresetBox(pictThumb, lblThumb);

            return singleThumbHeight;
        }


        /// <summary>
        /// Re-invokes itself on the form's thread when called from another one, since controls must
        /// be added on the thread that owns them. Both lists are appended in the same order, so
        /// thumbBoxes[i] and thumbLabels[i] always belong together.
        /// </summary>
        private void AddPresetBox(PictureEdit pict, LabelControl lbl)
        {

            if (this.InvokeRequired)
            {
                this.Invoke(new AddPresetBoxHandler(AddPresetBox), new object[] { pict, lbl });
                return;
            }

            thumbBoxes.Add(pict);
            thumbLabels.Add(lbl);

            pnlThumbs.Controls.Add(pict);
            pnlThumbs.Controls.Add(lbl);
        }

        /// <summary>
        /// Re-places every existing thumbnail with the same column rules as CreateThumbnail but
        /// with spacing set here: a gap of 9 in tablet mode, 2 otherwise, and a top margin of 26 in
        /// tablet mode or 10 for landscape and 6 for portrait images otherwise.
        /// </summary>
        private void UpdateThumbnailsLayout()
        {
            int hGap = TouchSupport.InTabletMode ? 9 : 2;
            int xOffset = 1;
            int actualTopMargin = 0;
            int singleThumbHeight = 0;

            bool widthLarger;
           
            // Check if we're in Tablet environment
            if (TouchSupport.InTabletMode)
            {
                for (int i = 0; i < thumbBoxes.Count; i++)
                {
                    #region Update x/y for Tablets
                    PictureEdit pct = thumbBoxes[i];
                    LabelControl lbl = thumbLabels[i];

                    int size = ThumbnailLongSide;
                    pct.Size = new Size(size, size);
                    // Change thumb size to proportional.
                    pct.Properties.SizeMode = PictureSizeMode.Clip;
                    // Check if the image width is larger than height
                    widthLarger = pct.Image.Width > pct.Image.Height;
                    // The same fill-and-clip zoom as in CreateThumbnail, based on the image
                    // already held by the control.
                    pct.Properties.ZoomPercent = (widthLarger ? (float)pct.Height / (float)pct.Image.Height : (float)pct.Width / (float)pct.Image.Width) * 100;


                    actualTopMargin = 26;

                    singleThumbHeight = pct.Height + actualTopMargin + lbl.Height + hGap;

                    // Calculate the y position according the preset index and height
                    var yPos = 16 + (i / 2) * singleThumbHeight;
                    // Calculate the x position according to row
                    var xPos = i % 2 == 0 ? TwoColumnThumbnailMargin : TwoColumnThumbnailMargin + ThumbnailLongSide + TwoColumnThumbnailSeparationGap;

                    // Update thumb location
                    pct.Location = new Point(xPos, yPos);

                    // Label position.
                    lbl.Location = new Point(pct.Location.X - 1, yPos + pct.Height + hGap);
                    lbl.Width = ThumbnailLongSide + 5;
                    #endregion
                }

            }
            else
            {
                // Not in Tablet Mode
                for (int i = 0; i < thumbBoxes.Count; i++)
                {
                    PictureEdit pct = thumbBoxes[i];
                    LabelControl lbl = thumbLabels[i];
                    pct.Properties.SizeMode = PictureSizeMode.Stretch;
                    // Switches back to Stretch with a proportional size, so a thumbnail last set
                    // up as a clipped tablet square returns to its one-column form.
                    pct.Size = PhotomatixLib.GetProportionalSize(pct.Image.Size, new Size(ThumbnailLongSide, ThumbnailLongSide));
                    bool hasLandscape = pct.Image.Width > pct.Image.Height;
                    actualTopMargin = hasLandscape ? 10 : 6;
                    singleThumbHeight = pct.Height + actualTopMargin + lbl.Height + hGap;
                    // Each y is i times the current item's own slot height.
                    var yPos = 16 + i * singleThumbHeight;

                    pct.Location = new Point((pnlThumbs.Width - pnlThumbs.VerticalScrollThickness - pct.Width) / 2 + xOffset - 1, yPos);
                    lbl.Location = new Point(-1, yPos + pct.Height + hGap);
                    lbl.Width = ThumbnailLongSide + 5;
                }
            }
        }

        /// <summary>
        /// Marshals to the UI thread like AddPresetBox, then centers the thumbnail panel vertically
        /// against the minimum form height. Example: MinimumSize.Height 700 and wholeThumbsSize 500
        /// give Top = 100 - 10 = 90; a negative result is clamped to 0.
        /// </summary>
        public void AddPresetThumbnailsElement()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(AddPresetThumbnailsElement));
                return;
            }
            pnlThumbnails.Controls.Add(pnlThumbs);

            pnlThumbs.Top = Math.Max((MinimumSize.Height - wholeThumbsSize) / 2 - 10, 0);
        }

        public event ShowPreviewChangedHandler ShowPreviewChanged;

        /// <summary>
        /// Repaints the whole form after a move or resize ends, but only in low resolution mode.
        /// </summary>
        protected void OnWindowDragComplete(EventArgs e)
        {
            if (lowResMode)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// In low resolution mode the message kind is found by searching the text of
        /// Message.ToString. GETMINMAXINFO caps the maximized and tracking widths at maxSize.Width,
        /// less the thumbnail panel width while chkShowPreset is unchecked, and pins both heights
        /// to the current Height. WINDOWPOSCHANGING sets any positive proposed width to 8000. Each
        /// changed structure is written back to LParam so the system reads the new values.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (lowResMode)
            {
                if (m.ToString().Contains("GETMINMAXINFO"))
                {
                    MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(m.LParam, typeof(MINMAXINFO));

                    if (mmi.ptMaxSize.X > 0)
                    {
                        mmi.ptMaxSize.X = chkShowPreset.Checked ? this.maxSize.Width : this.maxSize.Width - pnlThumbs.Width;
                        mmi.ptMaxSize.Y = Height;
                        mmi.ptMaxTrackSize.X = chkShowPreset.Checked ? this.maxSize.Width : this.maxSize.Width - pnlThumbs.Width;
                        mmi.ptMaxTrackSize.Y = Height;
                        Marshal.StructureToPtr(mmi, m.LParam, true);
                    }
                }
                if (m.ToString().Contains("WINDOWPOSCHANGING"))
                {
                    WINDOWPOS pos = (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));

                    if (pos.cx > 0)
                    {
                        pos.cx = 8000;
                        Marshal.StructureToPtr(pos, m.LParam, true);
                    }

                }
                if (m.Msg == WM_EXITSIZEMOVE)
                {
                    OnWindowDragComplete(new EventArgs());
                }
            }

            if (!lowResMode)
            {
                // Override the window maximize
                if (m.Msg == WM_SYSCOMMAND)
                {
                    IntPtr val = m.WParam;
                    // Before a maximize outside low resolution mode, saves MaximumSize in
                    // restoreMaximumSize and sets it to 0x0, which WinForms treats as no limit.
                    if ((val.ToInt32() & 0xFFF0) == SC_MAXIMIZE)
                    {
                        restoreMaximumSize = this.MaximumSize;
                        this.MaximumSize = new Size(0, 0);
                    }
                }


                base.WndProc( ref m );
            }

            else
            {
                base.WndProc( ref m );

            }
        }

        /// <summary>
        /// The branch follows pnlThumbs.Visible, not the checkbox. Hiding narrows the normal
        /// window, or widens the image inside a maximized one, by the panel width; showing reverses
        /// this. Example: a 1200-wide window with a 200-wide panel becomes 1000 wide when the panel
        /// is hidden.
        /// </summary>
        private void ShowPresetThumbnailsCheckedChanged(object sender, EventArgs e)
        {
            if (pnlThumbs.Visible)
            {

                if (!lowResMode)
                {
                    // Stores how far the window is past its minimum size, for example Width 1100
                    // with MinimumSize 900 stores 200.
                    LightRegistry.WidthDiff = Width - MinimumSize.Width;
                    LightRegistry.HeightDiff = Height - MinimumSize.Height;
                    LightRegistry.PreviewWindowMaximized = WindowState == FormWindowState.Maximized;
                }

                // Reinitialize the minimum value
                previousMinimumSize = this.MinimumSize;

                if (this.WindowState != FormWindowState.Maximized)
                {
                    // The minimum is lowered before Size, so that the smaller size is not pushed
                    // back up by the old minimum.
                    MinimumSize = new Size(MinimumSize.Width - pnlThumbs.Width, MinimumSize.Height);

                    this.Size = new Size(Width - pnlThumbs.Width, Height);
                    previousSize = this.Size;
                }
                else
                {
                    // The form keeps its full width while maximized, so the freed width is given
                    // to the preview image and its border.
                    presetDisabledInFullScreen = true;
                    // Only expand the preview when the preset part has collapsed
                    previewImage.Width += pnlThumbs.Width;
                    pnlBorder.Width += pnlThumbs.Width;
                }

                pnlThumbnails.Visible = pnlThumbs.Visible = false;

                if (!lowResMode)
                {
                    if (this.WindowState != FormWindowState.Maximized)
                    {
                        // Lowers the maximum by the panel width; the extra 12 pixels, also used
                        // below, are added to the working area.
                        this.MaximumSize = new Size(Screen.PrimaryScreen.WorkingArea.Width - pnlThumbs.Width + 12, Screen.PrimaryScreen.WorkingArea.Height + 12);
                    }
                }
                if (this.WindowState == FormWindowState.Maximized)
                {
                    previewImage.Refresh(true);
                }
            }
            else
            {
                presetDisabledInFullScreen = false;
                if (!lowResMode)
                {
                    // Raises the maximum before the form is widened, so the larger size is not
                    // held back by the lower limit set when hiding.
                    this.MaximumSize = new Size(Screen.PrimaryScreen.WorkingArea.Width + 12, Screen.PrimaryScreen.WorkingArea.Height + 12);
                }
                if (this.WindowState != FormWindowState.Maximized)
                {
                    // Expand the image display
                    Size = new Size(Width + pnlThumbs.Width, Height);
                    if (!lowResMode)
                    {
                        this.MinimumSize = previousMinimumSize;
                    }
                    else
                    {
                        // In low resolution mode the minimum becomes the expanded size, so the
                        // form cannot shrink below it.
                        MinimumSize = this.Size;
                    }
                }
                else
                {

                    previewImage.Width -= pnlThumbs.Width;
                    pnlBorder.Width -= pnlThumbs.Width;

                    // Places the thumbnails container against the right edge of pnlImage, inset by
                    // the panel's right margin.
                    pnlThumbnails.Location = new Point(pnlImage.Width - pnlThumbs.Width - pnlThumbs.Margin.Right,
                        pnlThumbs.Top);
                }
                if (!lowResMode)
                {
                    pnlThumbnails.Location = new Point(pnlImage.Width - pnlThumbs.Width - pnlThumbs.Margin.Right,
                  pnlThumbs.Top);
                }



                pnlThumbnails.Visible = pnlThumbs.Visible = true;


                if (lowResMode)
                {
                    // In low resolution mode the container is placed only after it has been made
                    // visible.
                    pnlThumbnails.Location = new Point(pnlImage.Width - pnlThumbs.Width - pnlThumbs.Margin.Right,
                       pnlThumbs.Top);
                }
            }
        }

        /// <summary>
        /// Adjust the zoom-in zoom-out buttons scale.
        /// </summary>
        /// <param name="value">True to enable the buttons that can still zoom</param>
        public void SetZoomButtonsEnability(bool value)
        {
            // Zoom stays in [-MinFactorLevel, MaxFactorLevel], with MinFactorLevel held as a
            // positive number. Example: Max 4, Min 3 and zoomLevel 4 turn on only zoom out; -3
            // turns on only zoom in.
            if (value)
            {
                if (zoomLevel < MaxFactorLevel)
                {
                    zoomInEnabled = true;
                    btnZoomIn.EditValue = imgZoomInOn;
                }
                if (zoomLevel > -MinFactorLevel)
                {
                    zoomOutEnabled = true;
                    btnZoomOut.EditValue = imgZoomOutOn;
                }
            }
            else
            {
                zoomInEnabled = false;
                zoomOutEnabled = false;
                btnZoomIn.EditValue = imgZoomInOff;
                btnZoomOut.EditValue = imgZoomOutOff;
            }

            // Repaints both buttons so the on or off image shows at once.
            btnZoomIn.Refresh();
            btnZoomOut.Refresh();
        }

        public bool ShowPreview
        {
            get
            {
                return chkShowPreview.Checked;
            }
            set
            {
                // Detaches the handler while setting Checked, so a change made in code does not
                // raise ShowPreviewChanged.
                chkShowPreview.CheckedChanged -= ShowPreviewCheckedChanged;
                chkShowPreview.Checked = value;
                chkShowPreview.CheckedChanged += ShowPreviewCheckedChanged;
            }
        }

        private void ShowPreviewCheckedChanged(object sender, EventArgs e)
        {
            if (ShowPreviewChanged != null)
            {
                ShowPreviewChanged(this, new EventArgs());
            }
        }

        public int MaxFactorLevel { get; set; }
        public int MinFactorLevel { get; set; }

        public int ZoomLevel
        {
            get
            {
                return zoomLevel;
            }
            // A value is accepted only when it moves toward a bound and stays within it; any other
            // value leaves zoomLevel unchanged. Example: Max 4 and zoomLevel 2: setting 5 changes
            // nothing, while setting 4 stores it and turns zoom in off. This setter can turn
            // buttons off but never on.
            set
            {
                // Zoom-In
                if (value > zoomLevel && value <= MaxFactorLevel)
                {
                    zoomLevel = value;
                    if (zoomLevel == MaxFactorLevel)
                    {
                        btnZoomIn.EditValue = imgZoomInOff;
                        zoomInEnabled = false;
                    }
                }
                // Zoom-Out
                else if (value < zoomLevel && value >= -MinFactorLevel)
                {
                    zoomLevel = value;
                    if (zoomLevel == -MinFactorLevel)
                    {
                        btnZoomOut.EditValue = imgZoomOutOff;
                        zoomOutEnabled = false;
                    }
                }
                // In the cases of exact zoom values
                else
                {
                    if (zoomLevel == MaxFactorLevel)
                    {
                        btnZoomIn.EditValue = imgZoomInOff;
                        zoomInEnabled = false;
                    }
                    if (zoomLevel == -MinFactorLevel)
                    {
                        btnZoomOut.EditValue = imgZoomOutOff;
                        zoomOutEnabled = false;
                    }
                }
            }
        }

        private void ZoomOutClick(object sender, EventArgs e)
        {
            // Both buttons are turned off before the event fires, so further clicks are ignored
            // until SetZoomButtonsEnability(true) runs.
            if (!zoomOutEnabled)
            {
                return;
            }
            SetZoomButtonsEnability(false);
            isManualChange = false;
            // Changes the field directly, without the ZoomLevel bound checks; only the
            // zoomOutEnabled guard stops a step past -MinFactorLevel.
            zoomLevel--;
            // The direction is set before FireZoomLevelChanged, so handlers see it.
            zoomDirection = -1;

            FireZoomLevelChanged();
            
            this.previewImage.Refresh();
            this.previewImage.UpdateScrollsWithBorder(false);
        }

        private void ZoomInClick(object sender, EventArgs e)
        {
            if (!zoomInEnabled)
            {
                return;
            }

            SetZoomButtonsEnability(false);
            isManualChange = false;

            // Same order as ZoomOutClick: the increment skips the setter, so zoomInEnabled guards
            // MaxFactorLevel.
            zoomLevel++;
            zoomDirection = 1;


            FireZoomLevelChanged();
            this.previewImage.Refresh();
            this.previewImage.UpdateScrollsWithBorder(false);
        }
    }
}
