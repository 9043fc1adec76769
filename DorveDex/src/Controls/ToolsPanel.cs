/*
 * Hosts the image tools area: crop, undo crop, a straighten panel in the real-estate edition, and
 * a resize-size picker. Most public events add and remove handlers directly on inner buttons or
 * child panels instead of raising events of their own. The host must call FormatTextForSize with
 * the image size before reading SizeToResizeTo or CropRatio, since both read the size arrays and
 * fields it fills. Crop and straighten modes disable each other's buttons on entry, and ResetCrop,
 * LeaveStraighteningMode and the straighten apply/cancel handlers turn them back on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.LookAndFeel;

using DorveDex.Misc;

namespace DorveDex.Controls
{
    public partial class ToolsPanel : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Created only in the real-estate branch of the constructor, so the straighten events and
        /// members that reach it rely on that edition.
        /// </summary>
        private StraightenPanel pnlStraighten;
        /// <summary>
        /// Created in the constructor but only added to pnlOptions on the first crop click.
        /// </summary>
        private CropOptionsPanel pnlCrop;
        /// <summary>
        /// Holds the note label's visibility from before crop hid it, so SetResizeVisibility can
        /// restore it.
        /// </summary>
        private bool prevNoteRatioVisibility;
        private string textOriginalSizeToFormat;
        private string textHalfSizeFormat;
        private Size[] resizeSizes;

        /// <summary>
        /// Format templates whose order must match resizeSizes: 0 keep original, 1 half, 2 to 4 the
        /// 1280, 1024 and 800 targets.
        /// </summary>
        private string[] unformattedSizeTexts = {
            DynamicText.TextResizeOptionKeepOriginal,
            DynamicText.TextResizeOptionHalfSize,
            DynamicText.TextResizeLowRes1280,
            DynamicText.TextResizeLowRes1024,
            DynamicText.TextResizeLowRes800
        };

        /// <summary>
        /// Stays empty until FormatTextForSize stores the real image size; ratio and size math
        /// divides by its sides.
        /// </summary>
        private Size curOriginalImageSize = Size.Empty;

        /// <summary>
        /// The straighten events below forward to pnlStraighten, which exists only in the
        /// real-estate edition.
        /// </summary>
        public event StraightenPanel.StraightenOptionsChangedHandler StraightenOptionsChanged
        {
            add { pnlStraighten.StraightenOptionsChanged += value; }
            remove { pnlStraighten.StraightenOptionsChanged -= value; }
        }

        public event StraightenPanel.ExpandedChangedHandler ExpandedChanged
        {
            add { pnlStraighten.ExpandedChanged += value; }
            remove { pnlStraighten.ExpandedChanged -= value; }
        }

        public event EventHandler StartStraighteningClick
        {
            add { btnShowStraighten.Click += value; }
            remove { btnShowStraighten.Click -= value; }
        }

        public event EventHandler CancelButtonClick
        {
            add { pnlStraighten.CancelButtonClick += value; }
            remove { pnlStraighten.CancelButtonClick -= value; }
        }

        public event EventHandler ApplyButtonClick
        {
            add { pnlStraighten.ApplyButtonClick += value; }
            remove { pnlStraighten.ApplyButtonClick -= value; }
        }

        public event EventHandler EventStartCrop
        {
            add { btnShowCrop.Click += value; }
            remove { btnShowCrop.Click -= value; }
        }

        public event EventHandler EventCancelCrop
        {
            add { pnlCrop.EventButtonCancelClick += value; }
            remove { pnlCrop.EventButtonCancelClick -= value; }
        }

        public event EventHandler EventUndoCrop
        {
            add { btnUndoCrop.Click += value; }
            remove { btnUndoCrop.Click -= value; }
        }

        public event EventHandler EventApplyCrop
        {
            add { pnlCrop.EventButtonApplyClick += value; }
            remove { pnlCrop.EventButtonApplyClick -= value; }
        }

        public event EventHandler EventCropRatioChanged
        {
            add { pnlCrop.EventRatioChanged += value; }
            remove { pnlCrop.EventRatioChanged -= value; }
        }

        /// <summary>
        /// Zero means no fixed ratio. Otherwise it is height over width: the original image's own
        /// ratio outside the real-estate edition, e.g. 1600x1200 gives 0.75, and a fixed 0.75
        /// inside it.
        /// </summary>
        public float CropRatio
        {
            get
            {
                if (!pnlCrop.CropFixedRatioChecked)
                {
                    return 0f;
                }
                if (!LightRegistry.IsRealEstateEdition)
                {
                    return (float)curOriginalImageSize.Height / curOriginalImageSize.Width;
                }
                return 0.75f;
            }
        }

        /// <summary>
        /// Hides the base property; the getter reports only the crop button, while the setter
        /// switches the four main inputs.
        /// </summary>
        public new bool Enabled
        {
            get
            {
                return btnShowCrop.Enabled;
            }
            set
            {
                btnShowStraighten.Enabled = value;
                btnShowCrop.Enabled = value;
                btnUndoCrop.Enabled = value;
                cbxResizeImage.Enabled = value;
            }
        }

        public ToolsPanel()
        {
            InitializeComponent();

            // Skin and appearance overrides are set after InitializeComponent so they replace the
            // designer values.
            cbxResizeImage.LookAndFeel.UseDefaultLookAndFeel = false;
            cbxResizeImage.LookAndFeel.SkinName = "EssentialsSecondarySkin";
            cbxResizeImage.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            cbxResizeImage.Properties.Appearance.Options.UseBorderColor = false;
            cbxResizeImage.Properties.Appearance.BackColor = Color.Transparent;
            cbxResizeImage.Properties.Appearance.BorderColor = Constants.BorderColorComboBoxes;
            cbxResizeImage.Properties.PopupBorderStyle = DevExpress.XtraEditors.Controls.PopupBorderStyles.Simple;
            cbxResizeImage.Properties.AppearanceDropDown.Options.UseBorderColor = true;
            cbxResizeImage.Properties.AppearanceDropDown.BorderColor = Constants.BorderColorComboBoxes;
            cbxResizeImage.Properties.Buttons[0].Appearance.ForeColor = Constants.ForeColorStep2LeftPanel;
            cbxResizeImage.Properties.Buttons[0].Appearance.Font = Constants.FontRE09;
            cbxResizeImage.Properties.Appearance.Font = Constants.FontRE09;
            cbxResizeImage.Properties.Buttons[0].Appearance.Options.UseTextOptions = true;
            cbxResizeImage.Properties.Buttons[0].Appearance.Options.UseFont = true;
            cbxResizeImage.Properties.Buttons[0].Appearance.TextOptions.Trimming = Trimming.Character;
            // Custom item painting; see ResizeComboDrawItem.
            this.cbxResizeImage.DrawItem += new ListBoxDrawItemEventHandler(ResizeComboDrawItem);
			

            // Hidden until OnCropButtonClicked shows it.
            pnlCrop = new CropOptionsPanel();
            pnlCrop.Visible = false;

            lblSize.Font = lblTools.Font = Constants.FontRE13;
            lblSize.ForeColor = lblTools.ForeColor = Constants.ForeColorStep3SectionLabels;

            lblNoteRatio.Font = Constants.FontRE09;
            lblNoteRatio.ForeColor = Constants.ForeColorStep2LeftPanel;

            lblResize.Font = Constants.FontRE12;
            lblResize.ForeColor = Constants.ForeColorStep2LeftPanel;

            btnShowCrop.LookAndFeel.UseDefaultLookAndFeel = false;
            btnShowCrop.LookAndFeel.SkinName = "CropButtonPMERE";
            btnShowCrop.Font = Constants.FontRE12;

            btnUndoCrop.LookAndFeel.UseDefaultLookAndFeel = false;
            btnUndoCrop.LookAndFeel.SkinName = "CancelButtonPMERE";
            btnUndoCrop.Font = Constants.FontRE12;

            // Runs after the per-control colors above, so these four controls end up with this
            // grey.
            lblSize.Appearance.ForeColor = lblTools.Appearance.ForeColor = lblResize.Appearance.ForeColor = btnShowCrop.Appearance.ForeColor = Color.FromArgb(216,216,216);

            // Outside the real-estate edition: no straighten panel, narrower controls, and the
            // undo button lines up under crop.
            if (LightRegistry.IsRealEstateEdition == false)
            {
                cbxResizeImage.Size = new Size(cbxResizeImage.Width - 50, cbxResizeImage.Height);
                lblTools.Size = new Size(lblTools.Width - 50, lblTools.Height);
                lblNoteRatio.Visible = false;
                lblTools.Appearance.Font = new Font("Microsoft Sans Serif", 14, FontStyle.Bold, GraphicsUnit.Pixel);

                // btnUndoCrop lives inside pnlOptions while btnShowCrop lives on this control, so
                // subtracting pnlOptions.Left turns crop's x into pnlOptions coordinates.
                btnUndoCrop.Location = new Point(btnShowCrop.Left - pnlOptions.Left, btnUndoCrop.Top - 3);
                lblTools.Location = new Point(lblTools.Left - 8, lblTools.Top);
                lblResize.Location = new Point(lblResize.Left, lblResize.Top + 20);
                cbxResizeImage.Location = new Point(cbxResizeImage.Left, cbxResizeImage.Top + 20);
            }
            else
            {
                lblTools.Left += 5;
                pnlOptions.Left -= 6;
                btnShowCrop.Left -= 5;
                cbxResizeImage.Width += 13; //Compensating for RE

                this.lblSize.Visible = true;
                this.pnlStraighten = new StraightenPanel();
                Controls.Add(pnlStraighten);

                pnlStraighten.Visible = true;
                // pnlCrop's position is relative to pnlOptions; adding pnlOptions.Top turns it
                // into this control's coordinates.
                pnlStraighten.Location = new Point(pnlCrop.Left, pnlCrop.Top + pnlOptions.Top);

                pnlStraighten.ExpandedChanged += StraightenPanelExpandedChanged;
                pnlStraighten.StraightenOptionsChanged += StraighteningOptionsChanged;
                pnlStraighten.CancelButtonClick += StraighteningCancelled;
                pnlStraighten.ApplyButtonClick += StraighteningApplied;
                pnlStraighten.BringToFront();

                btnShowStraighten.LookAndFeel.UseDefaultLookAndFeel = false;
                btnShowStraighten.LookAndFeel.SkinName = "CropButtonPMERE";
                btnShowStraighten.Font = Constants.FontRE12;
                btnShowStraighten.Appearance.ForeColor = Color.FromArgb(216, 216, 216);
                btnShowStraighten.Visible = true;
                btnShowStraighten.Click += ShowStraightenClicked;

                btnShowCrop.Text = DynamicText.TextCropLabelRE;
                lblTools.Text = DynamicText.TextCropStraightenLabel;

                btnUndoCrop.LookAndFeel.SkinName = "EssentialsMainSkin";
                btnUndoCrop.Font = Constants.FontRE10;

                btnUndoCrop.Height += 3;

                int gapBetweenButtons = 5;
                // Two buttons share the straighten button's width, minus a gap; e.g. a width of
                // 200 gives (200 / 2) - 5 = 95 each.
                int buttonWidth = btnShowStraighten.Width / 2 - gapBetweenButtons;

                SimpleButton[] actionButtons = { btnShowCrop, btnUndoCrop, btnShowStraighten };
                foreach (SimpleButton button in actionButtons)
                {
                    // Setting minimum, size and maximum to the same value pins each button to
                    // exactly that size.
                    button.MinimumSize = new Size(buttonWidth, button.Height);
                    button.Size = button.MinimumSize;
                    button.MaximumSize = button.MinimumSize;
                }

                btnShowStraighten.Left = btnShowCrop.Right + gapBetweenButtons;

                // Moves the resize controls down to make room for the straighten panel.
                lblResize.Top += 60;
                lblNoteRatio.Top += 60;
                cbxResizeImage.Top += 60;

                lblResize.Left += 2;

                // Puts the size heading 3 pixels above the resize label.
                lblSize.Top = lblResize.Top - lblSize.Height - 3;
            }

            // Items start as raw templates; FormatTextForSize later overwrites each with its
            // numbers.
            cbxResizeImage.Properties.Items.AddRange(unformattedSizeTexts);
        }

        void ShowStraightenClicked(object sender, EventArgs e)
        {
            // Disabled while straightening; LeaveStraighteningMode enables it again.
            this.btnShowStraighten.Enabled = false;
            pnlStraighten.Expand();
        }

        void StraighteningApplied(object sender, EventArgs e)
        {
            SetControlsEnability(true);
        }

        void StraighteningCancelled(object sender, EventArgs e)
        {
            // Cancel hides undo and resets the panel before giving the other controls back.
            pnlStraighten.SetUndoEnability(false);
            pnlStraighten.Reset();
            SetControlsEnability(true);
        }

        void StraighteningOptionsChanged(int vertical, int horizontal, float rotation)
        {

        }

        /// <summary>
        /// Shifts the resize controls by the height change, whose sign moves them down or up as the
        /// panel expands or collapses.
        /// </summary>
        void StraightenPanelExpandedChanged(int sizeDifference)
        {
            Control[] topStuff = { this.lblResize, this.lblNoteRatio, this.cbxResizeImage};
            foreach (Control control in topStuff)
            {
                control.Top += sizeDifference;
            }
        }

        public void LeaveStraighteningMode()
        {
            this.btnShowStraighten.Enabled = true;
            pnlStraighten.Collapse();
        }

        /// <summary>
        /// Covers the crop and resize controls but not the straighten button.
        /// </summary>
        private void SetControlsEnability(bool enabled)
        {
            Control[] allControls = { this.lblResize, this.lblNoteRatio, this.cbxResizeImage, this.btnUndoCrop, this.btnShowCrop};
            foreach (Control control in allControls)
            {
                control.Enabled = enabled;
            }
        }

        void ShowCropClicked(object sender, EventArgs e)
        {
            // Saves the note's visibility before hiding it so it can be restored later.
            prevNoteRatioVisibility = lblNoteRatio.Visible;
            lblResize.Visible = false;
            cbxResizeImage.Visible = false;
            if(LightRegistry.IsRealEstateEdition)
            {
                pnlStraighten.Visible = false;
            }
            lblNoteRatio.Visible = false;
        }

        /// <summary>
        /// Fills resizeSizes from curOriginalImageSize, indexed like unformattedSizeTexts.
        /// </summary>
        private void SetResizeSizes()
        {
            // Allocated once, sized to the item count; indices 0 to 4 are always written, so at
            // least five items are needed.
            if (resizeSizes == null)
            {
                resizeSizes = new Size[cbxResizeImage.Properties.Items.Count];
            }

            resizeSizes[0] = curOriginalImageSize;

            // Integer division drops odd pixels: 1001x667 becomes 500x333.
            resizeSizes[1] = new Size(
                curOriginalImageSize.Width / 2,
                curOriginalImageSize.Height / 2);

            int firstIndex = 2;

            // For 3000x2000 this is 1.5; the longer side takes each target and the other side is
            // floored: 1280x853, 1024x682, 800x533.
            double aspectRatio = (double)curOriginalImageSize.Width / curOriginalImageSize.Height;

            int[] desiredSizesAxList = { 1280, 1024, 800 };

            for (int i = 0; i < desiredSizesAxList.Length; i++)
            {
                int desiredDimensionAx = desiredSizesAxList[i];
                
                // Only portrait images take this branch; square ones go to the else branch and get
                // equal sides, e.g. 1280x1280.
                if(curOriginalImageSize.Height > curOriginalImageSize.Width)
                {
                    // For 2000x3000 the ratio is about 0.667, giving 853x1280 for the first
                    // target.
                    resizeSizes[firstIndex + i] = new Size((int)Math.Floor(desiredDimensionAx * aspectRatio), desiredDimensionAx);
                }
                else
                {
                    resizeSizes[firstIndex + i] = new Size(desiredDimensionAx, (int)Math.Floor(desiredDimensionAx/aspectRatio));
                }
            }
        }

        /// <summary>
        /// Stores the size, recomputes every option, and rewrites each item with its width and
        /// height as format arguments 0 and 1.
        /// </summary>
        public void FormatTextForSize(Size imgOriginalSize)
        {
            this.curOriginalImageSize = imgOriginalSize;

            SetResizeSizes();

            for (int i = 0; i < resizeSizes.Length; i++)
            {
                cbxResizeImage.Properties.Items[i] = string.Format(unformattedSizeTexts[i],
                    resizeSizes[i].Width, resizeSizes[i].Height);
            }

            // Restores the saved choice; changing it raises SelectedIndexChanged, which runs
            // HandleSizeForResizeChanged.
            if (cbxResizeImage.SelectedIndex != LightRegistry.SaveSizeIndex)
            {
                cbxResizeImage.SelectedIndex = LightRegistry.SaveSizeIndex;
            }
        }
        private void OnCropButtonClicked(object sender, EventArgs e)
        {
            // The Contains check adds the crop panel only once, however often crop is clicked.
            if (!this.pnlOptions.Contains(this.pnlCrop))
            {
                this.pnlOptions.Controls.Add(this.pnlCrop);

                if (LightRegistry.IsRealEstateEdition)
                {
                    pnlCrop.Location = new Point(3, pnlCrop.Location.Y);
                }
            }

            // Both tool buttons stay off until ResetCrop.
            btnShowCrop.Enabled = false;
            btnShowStraighten.Enabled = false;

            pnlCrop.Visible = true;
            pnlCrop.BringToFront();
        }

        public void SetStraighteningEnabled(bool straighteningEnabled)
        {
            btnShowStraighten.Enabled = straighteningEnabled;
        }

        /// <summary>
        /// Index 0 (keep original) and -1 (no selection) return Size.Empty; other indices return
        /// the sizes from the last FormatTextForSize call.
        /// </summary>
        public Size SizeToResizeTo
        {
            get
            {
                if (cbxResizeImage.SelectedIndex > 0)
                {
                    return resizeSizes[cbxResizeImage.SelectedIndex];
                }
                else
                {
                    return Size.Empty;
                }
            }
        }
        /// <summary>
        /// Shows or hides the undo button rather than enabling it.
        /// </summary>
        public void SetUndoEnability(bool undoEnabled)
        {
            btnUndoCrop.Visible = undoEnabled;
        }
        /// <summary>
        /// The note reappears only if it was visible when last saved and the resize controls are
        /// now shown.
        /// </summary>
        public void SetResizeVisibility(bool resizeVisible)
        {
            lblResize.Visible = resizeVisible;
            cbxResizeImage.Visible = resizeVisible;
            if (LightRegistry.IsRealEstateEdition)
            {
                pnlStraighten.Visible = resizeVisible;
            }
            lblNoteRatio.Visible = resizeVisible && prevNoteRatioVisibility;
        }

        public void ResetCrop()
        {
            pnlCrop.Visible = false;
            btnShowCrop.Enabled = true;
            btnShowStraighten.Enabled = true;
        }

        void OnResizeButtonClicked(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Skin background is turned off so the custom colors show; selected items keep their
        /// default colors.
        /// </summary>
        void ResizeComboDrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            e.AllowDrawSkinBackground = false;
            e.Appearance.Options.UseBackColor = e.Appearance.Options.UseForeColor = true;
            if (e.State != DrawItemState.Selected)
            {
                e.Appearance.ForeColor = Constants.ForeColorStep2LeftPanel;
            }

            if (e.State != DrawItemState.Selected)
            {
                e.Appearance.BackColor = Constants.BackColorStep2LeftPanel;
            }
        }

        /// <summary>
        /// Saves the choice, updates the ratio note, and copies the chosen text onto the button
        /// caption.
        /// </summary>
        void HandleSizeForResizeChanged(object sender, EventArgs e)
        {
            LightRegistry.SaveSizeIndex = cbxResizeImage.SelectedIndex;
            UpdateSaveRatio();
            cbxResizeImage.Properties.Buttons[0].Caption = cbxResizeImage.SelectedItem as string;
        }

        /// <summary>
        /// The note shows only in the real-estate edition, for the 1280 or 1024 entry, and when the
        /// image ratio differs from 4:3.
        /// </summary>
        public void UpdateSaveRatio()
        {
            float aspectRatio = ((float)curOriginalImageSize.Width / curOriginalImageSize.Height);
            float thresholdForNote = 4f / 3;  //Let's set 1.3333 as the aspect ratio for the note

            // Both ratios are rounded to hundredths before comparing: 1600x1200 gives 133 like
            // 4/3, so no note; 3000x2000 gives 150, so the note shows.
            int ar = (int)(((aspectRatio) * 100) + 0.5f);
            int rr = (int)(((thresholdForNote) * 100) + 0.5f);

            bool visibility = (cbxResizeImage.SelectedIndex == 2 || cbxResizeImage.SelectedIndex == 3) &&
                ar != rr && LightRegistry.IsRealEstateEdition ? true : false;

            lblNoteRatio.Visible = visibility;

            // Saved so a later SetResizeVisibility can restore this state.
            prevNoteRatioVisibility = lblNoteRatio.Visible;
        }
    }
}
