/*
 * Builds the preset thumbnail column beside the preview and the overlay controls on the image
 * panel (preview and thumbnail check boxes, zoom buttons), and sizes the form from the screen work
 * area, the DPI ratios and the edition. InitPresetThumbnails then renders one image per entry of
 * thumbSettings with the tone mapper or blender, or reuses the images already held in
 * thumbsImages, and creates each thumbnail box on the UI thread. Command keys are routed to
 * TreatKeyDown, where the arrow keys step the selection through thumbBoxes, scroll the panel and
 * apply that thumbnail's settings. Wheel events forwarded by the message filter arrive through
 * RaiseMouseWheelEvent.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using Photomatix.Controls;
using Photomatix.Controls.Win32;
using DorveDex.Controls;
using DorveDex.Misc;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Utils;

namespace DorveDex
{
    public partial class PreviewForm : XtraForm
    {
        #region Layout
        public void InitLayoutPresetThumbnails()
        {
            // Must run before InitPresetThumbnails and AddPresetThumbnailsElement, which fill and
            // place pnlThumbs.
            pnlThumbs = new KScrollablePanel();
            pnlThumbs.VerticalScrollbar.ColorScheme = ECustomControlColorScheme.Standard;
            pnlThumbs.VerticalScrollbar.PmeSlider = LightRegistry.IsStandardEdition;
            pnlThumbs.VerticalScrollbar.CustomControlSize = ECustomControlSize.Small;
            if (LightRegistry.IsRealEstateEdition)
            {
                pnlThumbs.VerticalScrollbar.UseFlatSkin = true;
            }

            // The filter is created with the form and panel; its messages come back through
            // RaiseMouseWheelEvent to scroll the thumbnails.
            mouseMessageFilter = new MouseMessageFilter(this, pnlThumbs);
            Application.AddMessageFilter(mouseMessageFilter);

            pnlThumbs.Visible = false;
            pnlThumbs.BorderStyle = BorderStyle.None;
            pnlThumbs.Size = ThumbnailPanelSize;
            pnlThumbnails.Size = new Size(pnlThumbs.Width, pnlThumbs.Height + 2);
            // The form widens by the panel width less ScrollMargin, so the preview area keeps most
            // of its width when the column appears.
            Size = new Size(Width + pnlThumbs.Width - ScrollMargin, Height);

            if (grpImagePreview.Width > Constants.DefaultPreviewSize.Width || GraphicsUtils.DpiRatioX > 1.001f)
            {
                // For example, at DpiRatioX 1.5 the cap is the default preview width plus 25 (17 ×
                // 1.5 = 25.5, truncated).
                this.maxPreviewWidth = Constants.DefaultPreviewSize.Width + (int)(17 * GraphicsUtils.DpiRatioX);
            }
            maxSize = new Size(maxSize.Width + (int)(pnlThumbs.Width * GraphicsUtils.DpiRatioX),
                maxSize.Height);

            // Width is clamped to the work area of the screen that currently holds the form, not
            // the primary screen.
            Size currentScreenWorkArea = Screen.FromControl(this).WorkingArea.Size;
            if (maxSize.Width > currentScreenWorkArea.Width)
            {
                maxSize.Width = currentScreenWorkArea.Width;
            }
            if (maxSize.Height > currentScreenWorkArea.Height)
            {
                maxSize.Height = Height;
            }

            // In low-resolution mode the thumbnails start hidden and the form is sized so it fits
            // without the thumbnail column.
            if (IsLowResScreen)
            {
                this.lowResMode = true;
                MaximizeBox = false;
                Size = new Size(maxSize.Width - pnlThumbs.Width - pnlThumbs.VerticalScrollThickness * 2 - ScrollMargin, maxSize.Height);
            }
            // Trims pnlImage so its right edge stays inside the form. For example, Left 10, Width
            // 800 and form Width 780 give an overflow of 30, so the width becomes 770; with no
            // overflow it subtracts 0.
            pnlImage.Width -= Math.Max(0, pnlImage.Left + pnlImage.Width - Width);
            if (!lowResMode && GraphicsUtils.DpiRatioX > 1.001f)
            {
                // The free width left beside the preview group is capped by the growth of the
                // default preview under DpiFontRatio. The form then narrows by that amount, or
                // widens if the value is negative.
                int increase = Width - pnlThumbs.Width - pnlThumbs.VerticalScrollThickness - pnlImage.Left - grpPreview.Width;
                increase = Math.Min(increase, (int)(Constants.DefaultPreviewSize.Width * GraphicsUtils.DpiFontRatio - Constants.DefaultPreviewSize.Width));
                Size = new Size(Width - increase, Height);
            }

            // Anchors the thumbnail column to the right edge, using the form width just computed.
            // This is why it follows the resizing steps above.
            pnlThumbnails.Location = new Point(Width - pnlThumbs.Width - pnlThumbs.VerticalScrollThickness - pnlImage.Left, 0);
            pnlThumbnails.Margin = new Padding(0, 0, 10, 0);
            pnlThumbs.Location = new Point(0, 1);

            if (lowResMode)
            {
                pnlThumbnails.Visible = pnlThumbs.Visible = false;
            }

            // Created hidden; it is shown later. It starts checked only when the thumbnails are
            // visible, i.e. outside low-resolution mode.
            chkShowPreset = new CheckEdit();
            chkShowPreset.LookAndFeel.UseDefaultLookAndFeel = false;
            chkShowPreset.LookAndFeel.SkinName = "EssentialsSecondarySkin";
            chkShowPreset.Checked = !lowResMode;
            chkShowPreset.Properties.AutoWidth = true;
            chkShowPreset.ForeColor = ForeColorStandard;
            chkShowPreset.Font = new Font("Segoe UI", 9.75f);
            chkShowPreset.Text = DynamicText.TextThumbnails;
            chkShowPreset.Visible = false;
            chkShowPreset.ForeColor = Color.FromArgb(191, 191, 191);
            chkShowPreset.Location = new Point((int)(137 * GraphicsUtils.DpiRatioX), (int)(15 * GraphicsUtils.DpiRatioY));
            chkShowPreset.Properties.AutoHeight = true;
            chkShowPreset.Properties.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            chkShowPreset.Properties.Appearance.Options.UseTextOptions = true;
            chkShowPreset.CheckedChanged += new EventHandler(this.ShowPresetThumbnailsCheckedChanged);
            // Caps the size at the auto-sized value so a later layout pass cannot stretch the
            // check box.
            chkShowPreset.MaximumSize = chkShowPreset.Size;

            chkShowPreview = new CheckEdit();
            chkShowPreview.LookAndFeel.UseDefaultLookAndFeel = false;
            chkShowPreview.LookAndFeel.SkinName = "EssentialsSecondarySkin";
            chkShowPreview.Checked = true;
            chkShowPreview.Properties.AutoWidth = true;
            chkShowPreview.ForeColor = ForeColorStandard;
            chkShowPreview.Font = new Font("Segoe UI", 9.75f);
            chkShowPreview.Text = DynamicText.TextPreview;
            chkShowPreview.Visible = false;
            // In tablet mode it sits at the bottom of the image panel. Its Top is recalculated
            // once the zoom buttons exist.
            chkShowPreview.Location = new Point(200, TouchSupport.InTabletMode ? pnlImage.Height - chkShowPreview.Height : 10);
            chkShowPreview.Properties.AutoHeight = true;
            chkShowPreview.Properties.AutoHeight = true;
            chkShowPreview.Properties.Appearance.Options.UseFont = true;
            chkShowPreview.Properties.Appearance.Options.UseTextOptions = true;
            chkShowPreview.Properties.Appearance.TextOptions.VAlignment = VertAlignment.Center;
            chkShowPreview.CheckedChanged += new EventHandler(ShowPreviewCheckedChanged);
            chkShowPreview.MaximumSize = chkShowPreview.Size;

            this.btnZoomIn = new PictureEdit();
            this.btnZoomIn.EditValue = this.imgZoomInOn;
            this.btnZoomIn.Size = new Size(this.imgZoomInOn.Width + 2, this.imgZoomInOn.Height + 2);
            // In tablet mode the button sits 14 DPI-scaled pixels above the client bottom;
            // otherwise it uses ZoomButtonsY. The Real Estate edition shifts it right by
            // additionalXforZoomButtonsInRE.
            this.btnZoomIn.Location = new Point((pnlImage.Width - 70 - pnlThumbs.Width) / 2 - pnlThumbs.Width + (LightRegistry.IsRealEstateEdition ? PreviewForm.additionalXforZoomButtonsInRE : 0), TouchSupport.InTabletMode ? this.ClientSize.Height - this.btnZoomIn.Height - (int)(GraphicsUtils.DpiRatioX * 14) : this.ZoomButtonsY);
            this.btnZoomIn.Name = "btnZoomIn";
            this.btnZoomIn.Properties.AllowFocused = false;
            this.btnZoomIn.Properties.Appearance.BackColor = Color.Transparent;
            this.btnZoomIn.Properties.Appearance.Options.UseBackColor = true;
            this.btnZoomIn.Properties.SizeMode = PictureSizeMode.Clip;
            this.btnZoomIn.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btnZoomIn.TabIndex = 6;
            this.btnZoomIn.Properties.ShowMenu = false;
            this.btnZoomIn.Visible = false;
            this.btnZoomIn.Click += new EventHandler(this.ZoomInClick);

            this.btnZoomOut = new PictureEdit();
            this.btnZoomOut.EditValue = this.imgZoomOutOn;
            this.btnZoomOut.Size = new Size(this.imgZoomOutOn.Width + 2, this.imgZoomOutOn.Height + 2);
            if (TouchSupport.InTabletMode)
            {
                // Zoom-out is placed to the left of zoom-in, with a 13-pixel gap in tablet mode
                // and 10 otherwise.
                this.btnZoomOut.Location = new Point(this.btnZoomIn.Left - this.btnZoomOut.Width - 13, this.btnZoomIn.Top);
            }
            else
            {
                this.btnZoomOut.Location = new Point(this.btnZoomIn.Left - this.btnZoomOut.Width - 10, this.ZoomButtonsY);
            }
            this.btnZoomOut.Name = "btnZoomOut";
            this.btnZoomOut.Properties.AllowFocused = false;
            this.btnZoomOut.Properties.Appearance.BackColor = Color.Transparent;
            this.btnZoomOut.Properties.Appearance.Options.UseBackColor = true;
            this.btnZoomOut.Properties.SizeMode = PictureSizeMode.Clip;
            this.btnZoomOut.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btnZoomOut.TabIndex = 6;
            this.btnZoomOut.Properties.ShowMenu = false;
            this.btnZoomOut.Visible = false;
            this.btnZoomOut.Click += new EventHandler(this.ZoomOutClick);

            // Centres the check box vertically on the zoom-in button. For example, top 20, button
            // height 30 and check height 20 give 20 + 15 − 10 = 25; the Real Estate edition lifts
            // it 8 more pixels.
            chkShowPreview.Top = btnZoomIn.Top + btnZoomIn.Height / 2 - chkShowPreview.Height / 2 - (LightRegistry.IsRealEstateEdition ? 8 : 0);
            // Records the location only when the dictionary exists and holds no entry yet, so a
            // first recorded value is never overwritten.
            if (this.originalControlLocations != null && !this.originalControlLocations.ContainsKey(chkShowPreview.Name))
            {
                this.originalControlLocations[chkShowPreview.Name] = chkShowPreview.Location;
            }

            // Tablet mode anchors these controls to the bottom so they follow the panel's lower
            // edge on resize.
            if (TouchSupport.InTabletMode)
            {
                chkShowPreview.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                btnZoomIn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                btnZoomOut.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            }
            else
            {
                chkShowPreview.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                btnZoomIn.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                btnZoomOut.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            }

            pnlImage.Controls.Add(this.btnZoomIn);
            pnlImage.Controls.Add(this.btnZoomOut);
            pnlImage.Controls.Add(chkShowPreview);
            // In front of the progress label, which lies over the box (empty in this step).
            chkShowPreview.BringToFront();

            this.laySettings.Controls.Add(chkShowPreset);

            if (!lowResMode)
            {
                //the maximum size of the frame cannot exceed the size of the screen to use the thumbnails on the right
                this.MaximumSize = new Size(Screen.PrimaryScreen.WorkingArea.Width + 12,
                    Screen.PrimaryScreen.WorkingArea.Height + 12);
            }
        }

        private void ShowPreviewButtonClicked(object sender, EventArgs e)
        {
            // Flips the check box, whose CheckedChanged handler runs synchronously. The button
            // text is then chosen from the updated ShowPreview.
            chkShowPreview.Checked = !this.ShowPreview;
            btnShowPreview.Text = ShowPreview ? DynamicText.TextShowOriginal : DynamicText.TextShowPreview;
        }

        /// <summary>
        /// The flag marks the call as forwarded, so only these wheel events scroll the thumbnail
        /// panel.
        /// </summary>
        public void RaiseMouseWheelEvent(MouseEventArgs e)
        {
            this.mouseWheelEventRaisedManually = true;
            OnMouseWheel(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // Ordinary wheel events leave the thumbnails alone. The flag is reset after one use so
            // the next event is not mistaken for a forwarded one.
            if (this.mouseWheelEventRaisedManually)
            {
                pnlThumbs.ScrollToStep(e.Delta);
                this.mouseWheelEventRaisedManually = false;
            }
        }

        #endregion

        /// <summary>
        /// Keys go to TreatKeyDown only when no LayoutControl has focus and sldPreviousSlider is
        /// null. A handled key returns true, which stops further processing.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            KeyEventArgs e = new KeyEventArgs(keyData) { Handled = false };

            if(!(ActiveControl is LayoutControl) && sldPreviousSlider == null)
            {
                this.TreatKeyDown(e);
                return e.Handled ? true : base.ProcessCmdKey(ref msg, keyData);
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        private void TreatKeyDown(KeyEventArgs e)
        {
            // Raises the form's KeyDown handlers before the arrow-key navigation below.
            base.OnKeyDown(e);

            // Nothing happens when no thumbnail is selected (-1) or the key is not an arrow; the
            // key is then left unhandled.
            if (this.selectedPreset == -1
            || e.KeyCode != Keys.Right
               && e.KeyCode != Keys.Down
               && e.KeyCode != Keys.Left
               && e.KeyCode != Keys.Up)
            {
                return;
            }

            e.Handled = true;

            bool updatePreview = false;
            int newIndex = this.selectedPreset;

            // Right/Down move forward and Left/Up move back, clamped to the list. At either end
            // the index stays the same and updatePreview stays false.
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Down)
            {
                if (newIndex < this.thumbBoxes.Count - 1)
                {
                    newIndex++;
                    updatePreview = true;
                }
            }

            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Up)
            {
                if (newIndex > 0)
                {
                    newIndex--;
                    updatePreview = true;
                }
            }

            // Called even when the index did not change, so the current box is selected again.
            SelectGivenBox(newIndex);

            if (updatePreview)
            {
                PictureEdit box = this.thumbBoxes[newIndex];
                // Scrolls just enough to bring the box into view. For example, top 100 and panel
                // height 300 give bottom 400; a box at Y 380 with thumbnailHeight 60 ends at 440,
                // so the value rises by 40.
                if (pnlThumbs.VerticalScrollbar.Visible)
                {
                    int top = pnlThumbs.VerticalScrollbar.Value;
                    int bottom = top + pnlThumbs.Height;
                    Point location = box.Location;
                    if (location.Y + this.thumbnailHeight > bottom)
                    {
                        pnlThumbs.VerticalScrollbar.Value += box.Location.Y + this.thumbnailHeight - bottom;
                    }

                    location = box.Location;
                    // Reads the location again after the first adjustment. A box above the visible
                    // top scrolls up by the difference.
                    if (location.Y < top)
                    {
                        pnlThumbs.VerticalScrollbar.Value -= top - box.Location.Y;
                    }
                }

                // Both flags are cleared before the combo selection changes, so any handler raised
                // by that change sees them off.
                this.CanWaitForUpdate = false;
                this.isManualChange = false;
                cbxPresets.SelectedIndex = 0;

                ThumbnailTag tag = (ThumbnailTag)box.Tag;
                XmpSettings settings = thumbSettings[tag.SettingsIndex];

                // Settings are applied only when they differ from the current ones. The method is
                // switched first, then the settings of the matching type.
                if (!settings.Equals(this.CurrentSettings))
                {
                    this.SetZoomButtonsEnability(false);
                    if (settings.MethodNumber != this.CurrentMethod)
                    {
                        this.SetMethod(settings.MethodNumber);
                    }

                    if (settings is ToneMappingSettings)
                    {
                        this.SetToneMappingSettings(settings as ToneMappingSettings);
                    }
                    else
                    {
                        this.SetBlendingSettings(settings as BlendingSettings, false);
                    }
                }

                // Finds the preset button whose text equals the thumbnail's name. If none matches,
                // j ends at Length and every button is unchecked.
                string FullName = thumbNames[tag.SettingsIndex];
                int j = 0;
                foreach (CheckButton tmp in this.presetButtons)
                {
                    if (tmp.Text.Equals(FullName))
                        break;
                    ++j;
                }

                if (j < this.presetButtons.Length)
                {
                    this.presetButtons[j].Checked = true;
                }
                else
                {
                    this.UncheckAllPresetButtons();
                }
            }
        }

        #region Preset thumbnails

        public List<PhotoImage> ThumbnailImages { set { thumbsImages = value; } get { return thumbsImages; } }

        public void InitPresetThumbnails(ToneMapper mapper, Blender blender, bool isSingleFile)
        {
            int n = this.thumbSettings.Length;
            int spaceLblImg = 0, spaceImgLbl = 0;
            int counter = 0;
            // When the list is empty, images are rendered and appended, one per settings entry.
            // Otherwise the stored list is read by the same index i.
            bool useCachedThumbnails = this.thumbsImages.Count == 0;

            for (int i = 0; i < n; ++i)
            {
                MethodInvoker action = null;
                ToneMappingSettings settings = this.thumbSettings[i] as ToneMappingSettings;
                PhotoImage resImage = null;

                if (useCachedThumbnails)
                {
                    if (settings != null)
                    {
                        mapper.ApplySettings(settings);
                        mapper.Method = settings.Method;

                        mapper.ExecuteProcess();
                        resImage = mapper.OutputPhoto;
                    }
                    else if (!isSingleFile)
                    {
                        blender.AlignImages = false;
                        blender.IsPreview = true;

                        var blenderSettings = this.thumbSettings[i] as BlendingSettings;

                        blender.ApplySettings(blenderSettings);
                        blender.ExecuteProcess();
                        resImage = blender.OutputPhoto;
                    }

                    if (resImage != null)
                    {
                        // A new reference is stored rather than the mapper's output object. A null
                        // keeps the list aligned with thumbSettings indices.
                        this.thumbsImages.Add(resImage.GetNewRef());
                    }
                    else
                    {
                        this.thumbsImages.Add(null);
                    }
                }

                else
                {
                    resImage = this.thumbsImages[i];
                }

                // Entries without an image get no thumbnail. counter only advances for created
                // thumbnails, so their positions stay consecutive.
                if (resImage != null)
                {
                    // The multiplication binds only to the non-tablet branch, so the tablet value
                    // 26 is not DPI-scaled. For example, a horizontal image at DpiRatioY 1.5 gives
                    // 15.
                    spaceLblImg = (int)(TouchSupport.InTabletMode ? 26 : (resImage.IsHorizontal ? 10 : 6) * GraphicsUtils.DpiRatioY);
                    spaceImgLbl = (int)((TouchSupport.InTabletMode ? 9 : 2) * GraphicsUtils.DpiRatioY);

                    if (InvokeRequired)
                    {
                        if (action == null)
                        {
                            action = delegate
                            {
                                thumbnailHeight = CreateThumbnail(isSingleFile, spaceLblImg, spaceImgLbl, thumbnailHeight, counter, i, resImage);
                            };
                        }

                        // Invoke blocks until the UI thread has run the delegate, so the captured
                        // i, counter and resImage are the current iteration's values.
                        Invoke(action);
                    }
                    else
                    {
                        thumbnailHeight = CreateThumbnail(isSingleFile, spaceLblImg, spaceImgLbl, thumbnailHeight, counter, i, resImage);
                    }

                    ++counter;
                }
            }
            // Total column height is the thumbnail height times the entry count (n − 2 for single
            // files), minus the trailing spacing. For example, height 120, n 10 and a single file
            // with spacing 6 give 120 × 8 − 6 = 954.
            wholeThumbsSize = thumbnailHeight * (isSingleFile ? n - 2 : n) - spaceLblImg;
            // Runs only after every thumbnail has been created and wholeThumbsSize is known.
            AddPresetThumbnailsElement();
        }

        #endregion
    }
}
