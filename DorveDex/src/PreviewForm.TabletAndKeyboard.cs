/*
 * Switches the preview window between a touch-oriented tablet layout and a keyboard-and-mouse
 * layout, selects a processing method when a preset button is checked, and saves window state when
 * the form closes. SetUpForTablet records some control positions and sizes in dictionaries, makes
 * slider rows taller in proportion to DPI, hides the presets group and uses free-floating buttons
 * anchored to the bottom. SetUpForKeyboard restores compact slider rows, the layout-managed
 * process item, the preview checkbox and the presets group. In tablet mode, ShowSettingsClicked
 * hides or shows the settings layout and moves the image panel and zoom buttons by
 * laySettings.Right. The two setup methods change Height by the same DPI-scaled amount in opposite
 * directions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraLayout.Helpers;

using Photomatix.Controls;
using Photomatix.Controls.Win32;
using DorveDex.Controls;
using DorveDex.Misc;
using AldeFen;
using AldeFen.Processing.Settings;
using Photomatix.Utils;

using MiscStrings = DorveDex.Misc.Strings;
using Padding = DevExpress.XtraLayout.Utils.Padding;

namespace DorveDex
{
    public partial class PreviewForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Parameterless constructor that passes false to the other constructor.
        /// </summary>
        public PreviewForm()
            : this(false)
        {
        }

        /// <summary>
        /// Toggles the settings layout. Hiding with laySettings.Right = 300 and pnlImage at Left
        /// 300, Width 700 gives Left 0, Width 1000 and moves both zoom buttons 300 px right.
        /// Showing reverses this: Left becomes 300 and Width becomes 700.
        /// </summary>
        private void ShowSettingsClicked(object sender, EventArgs e)
        {
            if (this.laySettings.Visible)
            {
                this.btnShowSettingsTablet.Text = DynamicText.TextShowSettings;

                this.laySettings.Visible = false;

                this.pnlImage.Width += this.pnlImage.Left;
                this.pnlImage.Left = 0;

                this.btnZoomIn.Left += this.laySettings.Right;
                this.btnZoomOut.Left += this.laySettings.Right;
            }
            else
            {
                this.btnShowSettingsTablet.Text = DynamicText.TextHideSettings;

                this.laySettings.Visible = true;

                this.pnlImage.Left = this.laySettings.Right;

                this.pnlImage.Width -= this.pnlImage.Left;

                this.btnZoomIn.Left -= this.laySettings.Right;
                this.btnZoomOut.Left -= this.laySettings.Right;
            }

            // Stores the new state so that SetUpForTablet picks the matching button label and
            // panel layout the next time it runs.
            this.showSettingsTablet = this.laySettings.Visible;

            // Keeps the thumbnail column flush with the right edge of the image panel, inside its
            // right margin.
            this.pnlThumbnails.Left = this.pnlImage.Width - pnlThumbs.Width - pnlThumbs.Margin.Right;

            // Border width is the image width, minus the thumbnail column when preset thumbnails
            // are shown, minus 25. For example, 1000 - (150 + 5) - 25 = 820. The preview image is
            // 2 px narrower so the border shows 1 px on each side.
            this.pnlBorder.Width = this.pnlImage.Width - (this.chkShowPreset.Checked ? this.pnlThumbs.Width + pnlThumbs.Margin.Right : 0) - 25;
            this.previewImage.Width = this.pnlBorder.Width - 2;
        }

        private void SetUpForTablet()
        {
            // New dictionaries replace any earlier records each time tablet setup runs. Entries
            // are keyed by control name.
            originalControlLocations = new Dictionary<string, Point>();
            originalControlSizes = new Dictionary<string, Size>();

            foreach (Control c in new Control[] { btnProcess, pnlThumbnails, pnlHelp })
            {
                originalControlLocations[c.Name] = c.Location;
            }

            foreach (LayoutControlGroup group in SettingsSliderGroups)
            {
                foreach (LayoutControlItem item in group.Items)
                {
                    SliderItem slider = item as SliderItem;
                    if (slider != null)
                    {
                        originalControlLocations[slider.Name] = slider.Location;
                    }

                    

                    if (slider != null)
                    {
                        // Four sliders get a taller row, 79 instead of 67, plus 12 px of top
                        // spacing. Heights scale by DpiRatioY and are truncated, so at a ratio of
                        // 1.5 the rows are 118 and 100.
                        bool doubleHeight = slider == itemStrengthDE || slider == itemStrengthCO || slider == itemAccentEF || slider == itemHighlightsFI;

                        Size currentSize = slider.Size;
                        // Custom constraints with MinSize equal to MaxSize pin the row height and
                        // keep the current width.
                        slider.SizeConstraintsType = SizeConstraintsType.Custom;
                        slider.MaxSize = new Size(currentSize.Width, (int)((doubleHeight ? 79 : 67) * GraphicsUtils.DpiRatioY));
                        slider.MinSize = slider.MaxSize;

                        // The Padding arguments are left, right, top and bottom, as the spacing
                        // rebuild of itemLightSmoothingDE below also shows.
                        slider.Spacing = new Padding(0, 0, doubleHeight ? 12 : 0, 5);
                    }
                }
            }

            // The light-smoothing row gets 12 px of top spacing and a fixed height of 161 scaled
            // by DPI. Both the layout item and its control are pinned to that size before
            // SetSmoothingMode is called.
            itemLightSmoothingDE.Spacing = new Padding(itemLightSmoothingDE.Spacing.Left, itemLightSmoothingDE.Spacing.Right, 12, itemLightSmoothingDE.Spacing.Bottom);
            Size lightSmoothingSize = new Size(itemLightSmoothingDE.Width, (int)(161 * GraphicsUtils.DpiRatioY));
            itemLightSmoothingDE.MaxSize = lightSmoothingSize;
            itemLightSmoothingDE.MinSize = lightSmoothingSize;
            itemLightSmoothingDE.Size = lightSmoothingSize;
            ctrlLightSmoothingDE.MaximumSize = lightSmoothingSize;
            ctrlLightSmoothingDE.Size = lightSmoothingSize;
            ctrlLightSmoothingDE.SetSmoothingMode();

            // These sizes are captured after the slider rows have been pinned.
            foreach (Control c in new Control[] { laySettings, pnlSettingsInner, pnlThumbnails, pnlSettings, pnlHelp })
            {
                originalControlSizes[c.Name] = c.Size;
            }

            // The label names the action the button will perform next, which is the opposite of
            // the current state.
            this.btnShowSettingsTablet.Text = this.showSettingsTablet ? DynamicText.TextHideSettings : DynamicText.TextShowSettings;

            // With settings hidden, the image panel takes over the space from x = 0 and is brought
            // to the front of the layout area.
            if (!this.showSettingsTablet)
            {
                this.laySettings.Visible = false;

                this.pnlImage.BringToFront();

                this.pnlImage.Width += this.pnlImage.Left;
                this.pnlImage.Left = 0;
            }

            if (pnlThumbs != null)
            {
                // Sizes the thumbnail column. Its height then fills the client area minus room for
                // the tablet process button: button height + 42 in tablet mode, otherwise 9. With
                // a client height of 800 and a 60 px button, the height is 698 and pnlThumbs is
                // 696.
                this.pnlThumbs.Size = this.ThumbnailPanelSize;
                this.pnlThumbnails.Size = new Size(pnlThumbs.Width, pnlThumbs.Height + 2);
                this.pnlThumbnails.Left = this.pnlImage.Width - pnlThumbs.Width - pnlThumbs.Margin.Right;

                UpdateThumbnailsLayout();

                this.pnlThumbnails.Height = this.ClientSize.Height - (TouchSupport.InTabletMode ? this.btnProcessTablet.Height + 42 : 9);
                this.pnlThumbs.Height = this.pnlThumbnails.Height - 2;
            }

            // The presets group is hidden and the help item is moved above it so that help stays
            // reachable.
            this.grpPresets.Visibility = LayoutVisibility.Never;
            this.itemHelp.Move(this.grpPresets, InsertType.Top);
            this.itemHelp.Spacing = new Padding(0, 0, 6, 14);

            if (pnlBorder != null)
            {
                pnlBorder.Top = 8;
            }

            if (btnZoomIn != null)
            {
                // Picks the image suffix from DpiRatioX: no suffix up to 1, "_1_25x" above 1 and
                // up to 2, and "_2x" above 2. A ratio of exactly 2.0 therefore still loads the
                // "_1_25x" images.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewForm));
                System.Resources.ResourceManager manager = new System.Resources.ResourceManager("DorveDex.Resources.EssentialsControlImages", typeof(PreviewForm).Assembly);
                float dpiRatio = GraphicsUtils.DpiRatioX;
                imgZoomInOn = (Image)manager.GetObject(String.Format("zoom_in{0}", dpiRatio > 1 ? dpiRatio > 2 ? "_2x" : "_1_25x" : ""));
                imgZoomInOff = (Image)manager.GetObject(String.Format("zoom_in_disabled{0}", dpiRatio > 1 ? dpiRatio > 2 ? "_2x" : "_1_25x" : ""));
                imgZoomOutOn = (Image)manager.GetObject(String.Format("zoom_out{0}", dpiRatio > 1 ? dpiRatio > 2 ? "_2x" : "_1_25x" : ""));
                imgZoomOutOff = (Image)manager.GetObject(String.Format("zoom_out_disabled{0}", dpiRatio > 1 ? dpiRatio > 2 ? "_2x" : "_1_25x" : ""));
                // Each zoom button is 2 px larger than its image in both directions.
                btnZoomIn.Size = new Size(imgZoomInOn.Width + 2, imgZoomInOn.Height + 2);
                btnZoomOut.Size = new Size(imgZoomOutOn.Width + 2, imgZoomOutOn.Height + 2);

                SetZoomButtonsEnability(true);
            }

            if (chkShowPreview != null)
            {
                chkShowPreview.Top = this.pnlImage.Height - chkShowPreview.Height;
                // The zoom-in button sits at 667 × DpiRatioX, shifted by laySettings.Right when
                // settings are hidden, which matches the shift in ShowSettingsClicked. It is
                // clamped to stay at least 16 px left of the tablet process button. For example,
                // 967 with the process button at 900 and a width of 40 becomes 844. Zoom-out sits
                // 13 px further left.
                this.btnZoomIn.Left = (int)(667 * GraphicsUtils.DpiRatioX) + (!showSettingsTablet ? this.laySettings.Right : 0);
                if (this.btnZoomIn.Left > this.btnProcessTablet.Left - this.btnZoomIn.Width - 16)
                {
                    this.btnZoomIn.Left = this.btnProcessTablet.Left - this.btnZoomIn.Width - 16;
                }
                this.btnZoomOut.Left = btnZoomIn.Left - btnZoomOut.Width - 13;
                // Bottom anchoring keeps the preview controls on the bottom edge when the form
                // resizes.
                chkShowPreview.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                btnZoomIn.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                btnZoomOut.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                // The checkbox is replaced by a button whose text offers the opposite of the
                // current preview state.
                this.btnShowPreview.Visible = true;
                this.chkShowPreview.Visible = false; ;
                this.btnShowPreview.Text = chkShowPreview.Checked ? DynamicText.TextShowOriginal : DynamicText.TextShowPreview;
            }

            // The tablet layout never uses low-resolution mode. Closing checks this flag before
            // saving size data.
            lowResMode = false;

            // The layout-managed process item is hidden, and the free-floating tablet process
            // button is used instead.
            itemButtonProcess.Visibility = LayoutVisibility.Never;
            this.btnProcessTablet.Visible = true;
            this.btnShowSettingsTablet.Visible = true;

            this.btnProcessTablet.BringToFront();
            this.btnShowSettingsTablet.BringToFront();
            this.btnShowPreview.BringToFront();

            // The process button goes in the bottom-right corner. Both offsets are scaled by
            // DpiRatioX, including the vertical one.
            this.btnProcessTablet.Location = new Point(this.ClientSize.Width - btnProcessTablet.Width - (int)(GraphicsUtils.DpiRatioX * 27), this.ClientSize.Height - btnProcessTablet.Height - (int)(GraphicsUtils.DpiRatioX * 12));
            this.btnShowSettingsTablet.Top = this.ClientSize.Height - this.btnShowSettingsTablet.Height - (int)(GraphicsUtils.DpiRatioX * 12);
            this.btnShowPreview.Location = new Point(laySettings.Right + 300, this.ClientSize.Height - this.btnShowPreview.Height - (int)(GraphicsUtils.DpiRatioX * 12));
            if (chkShowPreview != null)
            {
                this.btnZoomIn.Top = this.ClientSize.Height - btnZoomIn.Height - (int)(GraphicsUtils.DpiRatioX * 14);
                this.btnZoomOut.Top = btnZoomIn.Top;
            }

            // Grows the form by 6 × DpiRatioX. SetUpForKeyboard subtracts the same amount.
            this.Height += (int)(GraphicsUtils.DpiRatioX * 6);

            if (pnlImage != null && previewImage != null && pnlBorder != null)
            {
                // ChangeFormSize is called with zero deltas, and only when all three panels exist.
                ChangeFormSize(0, 0);
            }

            this.LookAndFeel.SkinName = "EssentialsFifthSkin";
        }

        private void SetUpForKeyboard()
        {
            // Keyboard layout turns on low-resolution mode whenever IsLowResScreen reports a small
            // screen.
            lowResMode = IsLowResScreen;
            itemButtonProcess.Visibility = LayoutVisibility.Always;
            this.btnProcessTablet.Visible = false;
            this.btnShowSettingsTablet.Visible = false;

            foreach (LayoutControlGroup group in SettingsSliderGroups)
            {
                foreach (LayoutControlItem item in group.Items)
                {
                    SliderItem slider = item as SliderItem;
                    if (slider != null)
                    {
                        originalControlLocations[slider.Name] = slider.Location;
                    }

                    if (slider != null)
                    {
                        Size size = slider.Size;
                        slider.SizeConstraintsType = SizeConstraintsType.Custom;
                        // Slider rows are pinned to the height held in
                        // additionalXforZoomButtonsInRE, with no spacing and no DPI scaling.
                        slider.MinSize = new Size(size.Width, additionalXforZoomButtonsInRE);
                        slider.MaxSize = slider.MinSize;

                        slider.Spacing = new Padding(0, 0, 0, 0);
                    }
                }
            }

            // Negative top spacing pulls the light-smoothing row up by 12 px, and its height is
            // fixed at an unscaled 74.
            this.itemLightSmoothingDE.Spacing = new Padding(this.itemLightSmoothingDE.Spacing.Left, this.itemLightSmoothingDE.Spacing.Right, -12, this.itemLightSmoothingDE.Spacing.Bottom);
            Size lightSmoothingSize = new Size(itemLightSmoothingDE.Width, 74);
            this.itemLightSmoothingDE.MinSize = lightSmoothingSize;
            this.itemLightSmoothingDE.MaxSize = lightSmoothingSize;
            this.itemLightSmoothingDE.Size = lightSmoothingSize;
            this.ctrlLightSmoothingDE.MaximumSize = lightSmoothingSize;
            this.ctrlLightSmoothingDE.Size = lightSmoothingSize;
            this.ctrlLightSmoothingDE.SetSmoothingMode();

            // The image panel starts at the right edge of the settings area again. Width shrinks
            // only if settings were hidden, when the panel had been widened: Left 0, Width 1000
            // becomes Left 300, Width 700.
            this.pnlImage.Left = this.laySettings.Right;
            if (!laySettings.Visible)
            {
                this.pnlImage.Width -= this.pnlImage.Left;
            }

            if (pnlBorder != null)
            {
                // The border starts lower than the tablet value of 8, leaving room above the
                // image.
                pnlBorder.Top = 51;
            }

            if (btnZoomIn != null)
            {
                ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewForm));
                System.Resources.ResourceManager manager = new System.Resources.ResourceManager("DorveDex.Resources.EssentialsControlImages", typeof(PreviewForm).Assembly);
                // Keyboard layout always loads the unsuffixed zoom images, whatever the DPI.
                imgZoomInOn = (Image)manager.GetObject("zoom_in");
                imgZoomInOff = (Image)manager.GetObject("zoom_in_disabled");
                imgZoomOutOn = (Image)manager.GetObject("zoom_out");
                imgZoomOutOff = (Image)manager.GetObject("zoom_out_disabled");
                btnZoomIn.Size = new Size(imgZoomInOn.Width + 2, imgZoomInOn.Height + 2);
                btnZoomOut.Size = new Size(imgZoomOutOn.Width + 2, imgZoomOutOn.Height + 2);
            }

            if (chkShowPreview != null)
            {
                // ChangeZoomButtonsLocation places the buttons horizontally. The vertical position
                // comes from ZoomButtonsY below.
                this.ChangeZoomButtonsLocation();

                // The checkbox top is restored only when a location was recorded under its name.
                if (originalControlLocations != null && originalControlLocations.ContainsKey(chkShowPreview.Name))
                {
                    chkShowPreview.Top = originalControlLocations[chkShowPreview.Name].Y;
                }
                this.btnZoomIn.Top = ZoomButtonsY;
                this.btnZoomOut.Top = ZoomButtonsY;

                // Top anchoring replaces the tablet bottom anchoring, so these controls stay put
                // vertically when the form resizes.
                chkShowPreview.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                btnZoomIn.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                btnZoomOut.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                this.btnShowPreview.Visible = false;
                this.chkShowPreview.Visible = true;
            }

            // Settings are always visible in the keyboard layout. This is set after the
            // panel-width check above has read the old visibility.
            laySettings.Visible = true;

            if (pnlThumbs != null)
            {
                this.pnlThumbs.Size = this.ThumbnailPanelSize;
                this.pnlThumbnails.Size = new Size(pnlThumbs.Width, pnlThumbs.Height + 2);
                this.pnlThumbnails.Left = this.pnlImage.Width - pnlThumbs.Width - pnlThumbs.Margin.Right;

                UpdateThumbnailsLayout();

                // Uses the same thumbnail height formula as tablet setup, so it still depends on
                // TouchSupport.InTabletMode.
                this.pnlThumbnails.Height = this.ClientSize.Height - (TouchSupport.InTabletMode ? this.btnProcessTablet.Height + 42 : 9);
                this.pnlThumbs.Height = this.pnlThumbnails.Height - 2;
            }

            // Same border formula as in ShowSettingsClicked.
            this.pnlBorder.Width = this.pnlImage.Width - (this.chkShowPreset.Checked ? this.pnlThumbs.Width + pnlThumbs.Margin.Right : 0) - 25;
            this.previewImage.Width = this.pnlBorder.Width - 2;

            // Shows the presets group and moves help back below the spacer, with only 8 px of
            // bottom spacing.
            this.grpPresets.Visibility = LayoutVisibility.Always;
            this.itemHelp.Move(this.emptySpaceBeforeHelp, InsertType.Bottom);
            this.itemHelp.Spacing = new Padding(0, 0, 0, 8);
                
            SetZoomButtonsEnability(true);

            this.LookAndFeel.SkinName = "EssentialsMainSkin"; 
            
            // Reverses the 6 × DpiRatioX growth applied by tablet setup.
            this.Height -= (int)(GraphicsUtils.DpiRatioX * 6);
        }

        #region Preset buttons
        /// <summary>
        /// The preset combo's button opens its dropdown list.
        /// </summary>
        private void PresetButtonClicked(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            cbxPresets.ShowPopup();
        }

        /// <summary>
        /// Runs on both check and uncheck. It does nothing unless at least one preset button is now
        /// checked.
        /// </summary>
        private void PresetButtonCheckedChanged(object sender, EventArgs e)
        {
            bool anyButtonEnabled = false;
            foreach (CheckButton button in presetButtons)
            {
                if (button.Checked)
                {
                    anyButtonEnabled = true;
                    break;
                }
            }

            if (!anyButtonEnabled)
            {
                return; // Unchecking, don't need to do anything
            }

            // Choosing a preset clears custom-preset state and resets the previous preset index.
            customPreset = false;
            previousPresetIndex = 0;
            
            // If the sender matches no button below, these defaults of -1, -1 and 1 reach
            // SetMethod.
            int index = -1, editListIndex = -1, methodNumber = 1;

            // Fixed mapping for the standard edition. index is the position in the thumbnail list,
            // and editListIndex is the position in the edit list, which differs in single-image
            // mode. For example, Natural gives 18, 15, method 1 in single mode, and otherwise 4,
            // 4, method 10.
            if (!LightRegistry.IsRealEstateEdition)
            {
                if (sender == btnDefault)
                {
                    editListIndex = index = 0;
                    methodNumber = 1;
                }
                else if (sender == btnBalanced)
                {
                    editListIndex = index = 1;
                    methodNumber = 3;
                }
                else if (sender == btnRealistic)
                {
                    editListIndex = index = 2;
                    methodNumber = 4;
                }
                else if (sender == btnNatural)
                {
                    index = isSingle ? 18 : 4;
                    editListIndex = isSingle ? 15 : 4;
                    methodNumber = isSingle ? 1 : 10;
                }
                else if (sender == btnPainterly)
                {
                    index = 5;
                    editListIndex = isSingle ? 4 : 5;
                    methodNumber = 1;
                }
                else if (sender == btnVibrant)
                {
                    index = 10;
                    editListIndex = isSingle ? 8 : 10;
                    methodNumber = 3;
                }
                else if (sender == btnSurreal)
                {
                    index = 11;
                    editListIndex = isSingle ? 9 : 11;
                    methodNumber = 1;
                }
                else if (sender == btnGrunge)
                {
                    index = 13;
                    editListIndex = isSingle ? 10 : 13;
                    methodNumber = 1;
                }
            }
            else
            {
                // In the other edition, the sender's position in presetButtons selects a setting
                // from the short list. That setting is then located in the full thumbSettings list
                // by Equals. Either lookup throws if it finds nothing.
                int buttonIndex = -1;
                for (int i = 0; i < presetButtons.Length; i++)
                {
                    if (sender == presetButtons[i])
                    {
                        buttonIndex = i;
                        break;
                    }
                }
                if (buttonIndex < 0)
                {
                    throw new System.Exception("Error finding preset button setting");
                }

                XmpSettings settings = thumbSettingsShortList[buttonIndex];

                int shortIndex = -1;
                for (int i = 0; i < thumbSettings.Length; i++)
                {
                    if (thumbSettings[i].Equals(settings))
                    {
                        shortIndex = i;
                        break;
                    }
                }
                if (shortIndex < 0)
                {
                    throw new System.Exception("Error finding preset in long list");
                }
                
                // In single mode, the edit-list index drops by one for each earlier preset with
                // MethodNumber of 10 or more. For example, shortIndex 6 with two such earlier
                // entries gives editListIndex 4.
                index = editListIndex = shortIndex;
                if (isSingle)
                {
                    for (int i = 0; i < index; i++)
                    {
                        if (thumbSettings[i].MethodNumber >= 10)
                        {
                            editListIndex--;
                        }
                    }
                }
                methodNumber = settings.MethodNumber;
            }

            // SetMethod applies the chosen preset, and slider changes stop being silent
            // afterwards.
            SetMethod(index, editListIndex, methodNumber);

            silentSliderChange = false;
        }
        #endregion

        #region Form Closing
        private void PreviewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Detaches this form's handlers from the shared default tooltip controller.
            ToolTipController.DefaultController.BeforeShow -= BeforeShowTooltip;
            ToolTipController.DefaultController.GetActiveObjectInfo -= TooltipChangedGetActiveObjectInfo;

            // The position is saved as "X,Y", for example "120,80", only when the top-left corner
            // lies inside the primary screen.
            if (Screen.PrimaryScreen.Bounds.Contains(this.Location))
            {
                StringBuilder position = new StringBuilder();
                position.Append(this.Location.X);
                position.Append(",");
                position.Append(this.Location.Y);
                LightRegistry.WindowPosition = position.ToString();
            }

            // Size is stored as the difference from MinimumSize, for example Width 1200 with a
            // minimum of 1000 stores 200. This happens only outside low-resolution mode, when not
            // minimized, and when preset thumbnails are shown. The maximized state is saved under
            // the first two conditions.
            if (!lowResMode && this.WindowState != FormWindowState.Minimized)
            {
                if (this.chkShowPreset.Checked)
                {
                    LightRegistry.WidthDiff = this.Width - this.MinimumSize.Width;
                    LightRegistry.HeightDiff = this.Height - this.MinimumSize.Height;
                }

                LightRegistry.PreviewWindowMaximized = this.WindowState == FormWindowState.Maximized;
            }

            // The zoom level is saved on every close.
            LightRegistry.PreviewZoom = this.zoomLevel;
        }
        #endregion
    }
}
