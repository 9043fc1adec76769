/*
 * Finishes the preview form's layout when it loads and keeps that layout in step as the window is
 * resized. OnLoad adjusts labels, slider item sizes and the process button for tablet mode, UI
 * language, edition and DPI, and stores previousSize as the first baseline. OnResizeBegin,
 * OnResize and OnResizeEnd share previousSize, previousWindowState and isResizing: OnResize turns
 * the change since the last stored size into width and height deltas for ChangeFormSize, which
 * resizes the preview panels and then calls ChangeZoomButtonsLocation to re-place the zoom
 * buttons. BeginUpdate and EndUpdate disable and re-enable the settings groups and the process
 * button around work.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Photomatix.Controls.Win32;
using Photomatix.Utils;
using Photomatix.Controls;
using AldeFen;
using Photomatix.Misc;
using DorveDex.Misc;
using DorveDex.Controls;

namespace DorveDex
{
    public partial class PreviewForm : XtraForm
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Adds 4 px to the preset label's top padding and keeps the other three sides as they
            // are.
            lblPreset.Padding = new Padding(lblPreset.Padding.Left, lblPreset.Padding.Top + 4, lblPreset.Padding.Right, lblPreset.Padding.Bottom);

            #region tablet-related
            // must be here
            if (TouchSupport.InTabletMode)
                laySettings.Visible = true;

            // The settings layout is shown before these two lines and hidden again after them in
            // tablet mode, so the tablet button is measured against the slider control while its
            // layout is visible. The button starts at the slider's left edge plus its tablet left
            // margin and is narrower by both tablet margins.
            btnShowSettingsTablet.Left = ctrlLightSmoothingDE.Left + ctrlLightSmoothingDE.LeftMarginInTabletMode;
            btnShowSettingsTablet.Width = ctrlLightSmoothingDE.Width - (ctrlLightSmoothingDE.RightMarginInTabletMode
                + ctrlLightSmoothingDE.LeftMarginInTabletMode);
             
            // must be here
            if (TouchSupport.InTabletMode)
                laySettings.Visible = false;

            #endregion

            #region culture-related: change the label and layout

            string[] strList = new string[] { "Eigene:", "Personnalisé:", "Personalizzati:", "カスタム:" };

            // Maps the UI language code to an index into strList: de gives 0, fr 1, it 2, ja 3.
            // Any other language gives -1, and then the label text and layout stay unchanged.
            int index = System.Windows.Forms.Application.CurrentCulture.TwoLetterISOLanguageName == "de" ? 0 : 
                        Application.CurrentCulture.TwoLetterISOLanguageName == "fr" ? 1 : 
                        Application.CurrentCulture.TwoLetterISOLanguageName == "it" ? 2 : 
                        Application.CurrentCulture.TwoLetterISOLanguageName == "ja" ? 3 : -1;

            if (index >= 0)
            {
                lblPreset.Text = strList[index];

                // German only: the process button font is scaled to 90% of its size, keeping its
                // name, style and unit.
                if (index == 0)
                    btnProcess.Font = new Font(btnProcess.Font.Name, btnProcess.Font.Size * 0.9f,
                        btnProcess.Font.Style, btnProcess.Font.Unit);

                if (index == 1 || index == 2) // FR and IT
                {
                    // Narrows the preset combo by 18 px and moves it right by 18 px, so its right
                    // edge stays put while the label gains room on the left.
                    cbxPresets.Size = new Size(cbxPresets.Width - 18, cbxPresets.Height);
                    cbxPresets.Location = new Point(cbxPresets.Left + 18, cbxPresets.Top);
                    lblPreset.Location = new Point(-2, lblPreset.Top);
                }
            }
            #endregion

            #region slider layout item settings
            foreach (var grp in SettingsSliderGroups)
            {
                foreach (DevExpress.XtraLayout.LayoutControlItem item in grp.Items)
                {
                    DorveDex.Controls.SliderItem sliderItem
                        = item as DorveDex.Controls.SliderItem;

                    if (sliderItem != null)
                    {
                        // Four slider items count as enhanced; in tablet mode they get a taller
                        // minimum height than the rest.
                        bool isOfEnhancedSlider = sliderItem == itemStrengthDE || sliderItem == itemStrengthCO
                            || sliderItem == itemAccentEF || sliderItem == itemHighlightsFI;

                        Size size = sliderItem.Size;
                        
                        sliderItem.SliderControl.Properties.AutoSize = false;

                        sliderItem.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
                        // Minimum height depends on mode, scaled by the vertical DPI ratio. In
                        // tablet mode it is 79 for enhanced sliders and 67 otherwise; outside
                        // tablet mode it is additionalXforZoomButtonsInRE. Example: at a ratio of
                        // 1.25 an enhanced slider gets (int)(79 * 1.25) = 98.
                        sliderItem.MinSize = new Size(1, (int)((TouchSupport.InTabletMode ? (isOfEnhancedSlider 
                            ? 79 : 67) : additionalXforZoomButtonsInRE) * GraphicsUtils.DpiRatioY));
                        // The max height equals the min height just set (item is the same object
                        // as sliderItem), so the item's height is pinned.
                        sliderItem.MaxSize = new System.Drawing.Size(0, item.MinSize.Height);

                        // The DevExpress Padding constructor takes left, right, top, bottom in
                        // that order. Only the bottom grows, by 13 px scaled by DPI.
                        sliderItem.Padding = new DevExpress.XtraLayout.Utils.Padding(
                            sliderItem.Padding.Left,
                            sliderItem.Padding.Right,
                            sliderItem.Padding.Top,
                            sliderItem.Padding.Bottom + (int)(GraphicsUtils.DpiRatioX * 13f));
                            // 13: for displayed min max values
                    }
                }
            }
            #endregion

            // The real estate edition gets its own setup; the other edition only restyles the
            // process button with a skin and font.
            if (LightRegistry.IsRealEstateEdition)
                SetUpForRE();
            else // PME
            {
                btnProcess.LookAndFeel.UseDefaultLookAndFeel = false;
                btnProcess.LookAndFeel.SkinName = "GreenButtonPMERE";
                btnProcess.Font = Constants.FontRE14;
            }

            #region maintain the process button height, no matter what scale
            {
                // The target button height is 41 px scaled by DPI. Example: at a ratio of 1.5 it
                // is (int)61.5 = 61.
                int bpHeight = (int)(41 * GraphicsUtils.DpiRatioX);

                {
                    // If the button is currently 41 px high, heightDiff is 20. The button moves up
                    // by 20 and its layout item's top padding shrinks by 20, so the bottom edge
                    // stays where it was while the button grows taller.
                    int heightDiff = bpHeight - btnProcess.Height;

                    btnProcess.Top -= heightDiff;

                    #region adjust heights
                    // Both the maximum and minimum height are set to bpHeight before Height, so
                    // the size constraints cannot clamp the new height.
                    btnProcess.MaximumSize = new System.Drawing.Size(btnProcess.MaximumSize.Width, bpHeight);
                    btnProcess.MinimumSize = new System.Drawing.Size(btnProcess.MinimumSize.Width, bpHeight);
                    btnProcess.Height = bpHeight;

                    itemButtonProcess.Padding = new DevExpress.XtraLayout.Utils.Padding(
                        itemButtonProcess.Padding.Left,
                        itemButtonProcess.Padding.Right,
                        itemButtonProcess.Padding.Top - heightDiff,
                        itemButtonProcess.Padding.Bottom);
                    #endregion

                    #region update btnProcess text, customItemEnabled
                    // In WinForms button text "&&" is shown as a single ampersand instead of
                    // marking a mnemonic.
                    btnProcess.Text = "Next: Finish && Save";

                    customItemEnabled = false;
                    #endregion

                    #region update laySettings and fields of max sizes

                    // The settings layout takes the main group's height and its width plus the
                    // group's left padding.
                    laySettings.Size = new Size(
                        grpMain.Width + grpMain.Padding.Left, grpMain.Height);

                    #region misc

                    // Gives OnResize a baseline size for the first maximize or restore that
                    // happens before any drag resize.
                    previousSize = this.Size;

                    #endregion

                    #endregion
                }
            }
            #endregion
        }

        /// <summary>
        /// Changes nothing when the change is manual and sliders are realtime. In that case
        /// BeginUpdate and EndUpdate leave the groups and the process button in their current
        /// enabled state and only change the cursor.
        /// </summary>
        private void setEnability(bool isEnabled)
        {
            if (isManualChange && LightRegistry.SlidersAreRealtime)
                return;

            #region RE
            grpPresets.Enabled = isEnabled;
            grpSettingsDE.Enabled = isEnabled;
            grpSettingsTC.Enabled = isEnabled;
            grpSettingsCO.Enabled = isEnabled;
            grpSettingsTB.Enabled = isEnabled;
            grpSettingsEF.Enabled = isEnabled;

            btnProcess.Enabled = isEnabled;
            #endregion
        }

        /// <summary>
        /// Call in a pair with EndUpdate. This one disables the settings groups and the process
        /// button and shows the wait cursor.
        /// </summary>
        public void BeginUpdate()
        {
            this.setEnability(false);
            this.Cursor = Cursors.WaitCursor;
        }

        /// <summary>
        /// Reverses BeginUpdate. It also hides the progress form if one exists and gives focus back
        /// to the control of the slider recorded in sldPreviousSlider.
        /// </summary>
        public void EndUpdate()
        {
            this.Cursor = Cursors.Default;
            this.setEnability(true);

            if (this.frmProgress != null)
                this.frmProgress.Visible = false;

            if (this.sldPreviousSlider != null)
                this.ActiveControl = sldPreviousSlider.Control;
        }
        
        private int ZoomButtonsY
        {
            get
            {
                return LightRegistry.IsRealEstateEdition ? 13 : 10;
            }
        }

        /// <summary>
        /// Records the size at the start of a drag resize and sets isResizing. OnResize measures
        /// deltas from this size until OnResizeEnd clears the flag.
        /// </summary>
        protected override void OnResizeBegin(EventArgs e)
        {
            base.OnResizeBegin(e);
            this.previousSize = this.Size;
            this.isResizing = true;
        }
        public bool IsInLowResolutionMode
        {
            get { return this.lowResMode; }
        }
        /// <summary>
        /// The new image height is the client height, or in tablet mode the top of the tablet
        /// process button, minus the summed top offsets of pnlImage, pnlBorder and previewImage and
        /// an 8 px margin.
        /// </summary>
        public void ChangeFormSize(int diffWidth, int diffHeight)
        {
            int newHeight = ClientSize.Height - (this.pnlImage.Top + this.pnlBorder.Top + this.previewImage.Top + 8);

            if (TouchSupport.InTabletMode)
                newHeight = this.btnProcessTablet.Top - (this.pnlImage.Top + this.pnlBorder.Top + this.previewImage.Top + 8);

            // Low resolution mode shifts widths by the delta. The other branch recomputes widths
            // from pnlImage. OnResize calls this method only when not in low resolution mode.
            if (this.lowResMode)
            {
                this.previewImage.Width += diffWidth;
                this.previewImage.Height = newHeight;

                this.pnlBorder.Width += diffWidth;
                this.pnlBorder.Height = newHeight;

                this.pnlThumbnails.Left += diffWidth;
            }
            else
            {
                // Widths are recomputed unless the window is maximized and not widening. The
                // border fills pnlImage minus the thumbnail strip (when chkShowPreset is checked)
                // minus 22 px, and the image is 2 px narrower than the border.
                if (WindowState != FormWindowState.Maximized || diffWidth > 0)
                {
                    this.pnlBorder.Width = this.pnlImage.Width
                        - (this.chkShowPreset.Checked ? (pnlThumbs.Width + pnlThumbs.Margin.Right) : 0) - 22;

                    this.previewImage.Width = this.pnlBorder.Width - 2;

                    this.pnlThumbnails.Left = this.pnlImage.Width - this.pnlThumbs.Width - this.pnlThumbs.Margin.Right;
                }

                this.previewImage.Height = newHeight;
                        
                this.pnlBorder.Height = newHeight;
            }

            // The thumbnail panel fills the client height minus 9 px, or in tablet mode minus the
            // tablet process button height plus 42. The inner thumbnail panel is 2 px shorter.
            this.pnlThumbnails.Height = this.ClientSize.Height - (TouchSupport.InTabletMode ? this.btnProcessTablet.Height + 42 : 9);
            this.pnlThumbs.Height = pnlThumbnails.Height - 2;

            #region default
            // only in "low res mode" and if "WindowState == FormWindowState.Maximized"
            if (this.lowResMode && diffWidth < 0)
            {
                this.maxSize.Width += diffWidth;
            }
            #endregion

            #region centering
            // For a vertical photo that shows a horizontal scrollbar, the image and border are
            // widened by the hidden scroll range, plus the vertical scrollbar width if present.
            // The widening is capped by maxWidthBorderCoveringVerticalImage. Example: diff 100
            // widens both by 100 and moves the border left by 50 to keep it centred.
            if (this.previewImage.Photo.IsVertical && this.previewImage.HasHorizontalScrollbar)
            {
                int pnlBorderWidth = this.pnlImage.Width - (this.pnlThumbs.Visible ? (this.pnlThumbs.Width + this.pnlThumbs.Margin.Right) : 0) - this.pnlBorder.Right - this.pnlBorder.Margin.Right;

                int maxWidthBorderCoveringVerticalImage = this.pnlBorder.Left + pnlBorderWidth - this.pnlBorder.Margin.Left;
                
                int diff = this.previewImage.HorizontalScrollbar.Maximum - this.previewImage.Width + (this.previewImage.HasVerticalScrollbar ? this.previewImage.VerticalScrollbar.Width : 0);
                
                // fix the width, check whether we are over max size
                diff = Math.Min(diff, maxWidthBorderCoveringVerticalImage);

                this.previewImage.Width += diff;
                this.pnlBorder.Width += diff ;

                this.pnlBorder.Left -= diff / 2;


                // recheck whether we have gone over the screen limit and what's on the left is still covered
                int diff2 = this.pnlImage.Width - (this.pnlThumbs.Visible ? (this.pnlThumbs.Width + this.pnlThumbs.Margin.Right) : 0) - this.pnlBorder.Right - this.pnlBorder.Margin.Right;
                // diff2 is the free space right of the border. If it is negative the border is
                // pulled left by the overflow. If there is room and the border's left edge is
                // off-screen, it moves right by the smaller of the two amounts.
                if (diff2 < 0)
                    this.pnlBorder.Left += diff2;
                else if (diff2 > 0 && this.pnlBorder.Left < 0)
                    this.pnlBorder.Left += Math.Min(-this.pnlBorder.Left, diff2);
            }
            #endregion
            
            // Redraws the image, then re-places the zoom buttons against the new panel sizes.
            this.previewImage.Refresh(true);

            this.ChangeZoomButtonsLocation();
        }
        private void ChangeZoomButtonsLocation()
        {
            Point buttonLocation = Point.Empty;
            buttonLocation.Y = 10;

            int tabPreferredWidth = 800;

            #region variables tested at starting point

            int canvasWidth = this.pnlImage.Width;

            int thumbnailPanelWidth = this.pnlThumbs.Width;

            int photoWidth = this.previewImage.Photo.Width;

            float zoomFactor = this.previewImage.ZoomFactor;

            #endregion

            if (this.pnlBorder != null)
            {
                // The progress label is centred on a nominal 800 px width: X = 400 minus half the
                // label width. Y sits halfway between the form top and the border's top, less the
                // label height.
                buttonLocation.X = tabPreferredWidth / 2 - this.lblProgressReport.Width / 2;
                buttonLocation.Y = (this.pnlBorder.Location.Y - this.lblProgressReport.Height) / 2;
            }
            else
            {
                buttonLocation.X = this.grpImagePreview.Location.X
                    + this.grpImagePreview.Width / 2 - this.lblProgressReport.Width / 2;
            }                
            this.lblProgressReport.Left = buttonLocation.X;

            int _halfTabWith = tabPreferredWidth / 2;
            int _refStackingPosition = (int)(_halfTabWith / 3); // 33.33333333% from 50% = 16.666666666666% of (canvas width / 2)

            // when in tablet mode, make Xs closer (fixed packing to the right)
            int x_lb = laySettings.Visible ? (int)(GraphicsUtils.DpiRatioX * 667) :
                (int)(GraphicsUtils.DpiRatioX * 667) + laySettings.Right;

            // when equipped with the settings line, make Xs farther (adaptive)
            int x_s = _halfTabWith + _refStackingPosition + (LightRegistry.IsRealEstateEdition
                ? additionalXforZoomButtonsInRE : 0);

            Point zoomInButtonLocation = new Point(
                TouchSupport.InTabletMode ? x_lb : x_s,
                this.btnZoomIn.Top);

            // Keeps zoom-in at least 16 px left of the tablet process button.
            if (zoomInButtonLocation.X
                > this.btnProcessTablet.Left - this.btnZoomIn.Width - 16)
                zoomInButtonLocation.X
                    = this.btnProcessTablet.Left - this.btnZoomIn.Width - 16;

            // Zoom-out sits left of zoom-in, with a 13 px gap in tablet mode and 10 px otherwise.
            Point zoomOutButtonLocation 
                = new Point(zoomInButtonLocation.X - this.btnZoomOut.Width 
                    - (TouchSupport.InTabletMode ? 13 : 10), this.btnZoomOut.Top);

            // Outside low resolution mode, if zoom-out would overlap the progress label, both
            // buttons are pushed right so zoom-out starts 5 px after the label.
            if (!this.lowResMode
                && zoomOutButtonLocation.X < this.lblProgressReport.Right + 5)
            {
                zoomOutButtonLocation.X = this.lblProgressReport.Right + 5;

                zoomInButtonLocation.X
                    = zoomOutButtonLocation.X + this.btnZoomOut.Width + 10;
            }

            // In low resolution mode, if zoom-in reaches the preset checkbox, both buttons move by
            // the same offset so their gap is kept. The label is then moved to end at zoom-out's
            // left edge if the two overlap.
            if (this.lowResMode
                && zoomInButtonLocation.X + this.btnZoomIn.Width
                >= this.chkShowPreset.Left)
            {
                int offset = zoomInButtonLocation.X + this.btnZoomIn.Width
                    - 2 * this.chkShowPreset.Left;
                zoomInButtonLocation.X -= offset;
                zoomOutButtonLocation.X -= offset;

                if (this.lblProgressReport.Right >= zoomOutButtonLocation.X)
                    this.lblProgressReport.Left
                        = zoomOutButtonLocation.X - this.lblProgressReport.Width;
            }

            this.btnZoomIn.Location = zoomInButtonLocation;
            this.btnZoomOut.Location = zoomOutButtonLocation;

            // The preview checkbox is placed left of zoom-out by its own width plus zoom-in's
            // width, plus the edition's extra offset.
            this.chkShowPreview.Location
                = new Point(this.btnZoomOut.Left - this.chkShowPreview.Width
                    - this.btnZoomIn.Width
                    - (LightRegistry.IsRealEstateEdition
                        ? additionalXforZoomButtonsInRE : 0),
                        this.chkShowPreview.Location.Y);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // True only when leaving the maximized state; returning to normal (not minimized)
            // restores the saved maximum size.
            bool unmaximized = this.WindowState != FormWindowState.Maximized
                && this.previousWindowState == FormWindowState.Maximized;

            if (unmaximized &&
                this.WindowState != FormWindowState.Minimized)
            {
                this.MaximumSize = this.restoreMaximumSize;
            }

            if (this.pnlImage != null)
            {
                // Works only during a drag resize, on becoming maximized, or on leaving maximized.
                // previousWindowState is updated only inside this branch.
                if (isResizing ||
                    (this.WindowState == FormWindowState.Maximized
                        && previousWindowState != FormWindowState.Maximized
                     || unmaximized))
                {
                    // Deltas are measured from the size recorded by OnResizeBegin, OnLoad or the
                    // last handled resize, and previousSize is then moved forward so the next
                    // event sees only its own change.
                    int diffWidth = this.Size.Width - this.previousSize.Width;
                    int diffHeight = this.Size.Height - this.previousSize.Height;

                    if (!this.lowResMode)
                        this.ChangeFormSize(diffWidth, diffHeight);

                    ResizePreview(true);

                    this.previousSize = this.Size;

                    previousWindowState = this.WindowState;
                }
            }
        }

        /// <summary>
        /// Ends the drag resize started in OnResizeBegin. After this, OnResize only reacts to
        /// maximize and restore changes.
        /// </summary>
        protected override void OnResizeEnd(EventArgs e)
        {
            base.OnResizeEnd(e);

            this.isResizing = false;
        }
    }
}
