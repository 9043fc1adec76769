/*
 * Provides a collapsible strip of straighten options: vertical, horizontal and rotation sliders,
 * plus Apply, Cancel and Undo buttons. The control starts at zero height. Expand shows the sliders
 * and grows the control to the Cancel button's bottom edge. Collapse, Apply and Cancel hide the
 * sliders and shrink it back, each reporting the signed height change through ExpandedChanged so
 * the parent can reflow. Every slider change and every Reset sends all three current values at
 * once through StraightenOptionsChanged, and outside Apply and Cancel subscribers run after the
 * panel has collapsed itself.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.XtraEditors;
using DorveDex;
using Photomatix.Utils;

namespace DorveDex.Controls
{
    public class StraightenPanel : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Handler for the size change of the control when expanded or collapsed
        /// </summary>
        public delegate void ExpandedChangedHandler(int sizeDifference);

        /// <summary>
        /// Handler for the change of the straighten option values
        /// </summary>
        public delegate void StraightenOptionsChangedHandler(int vertical, int horizontal, float rotation);

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl pnlOptions;
        private DevExpress.XtraEditors.SimpleButton btnUndoStraighten;
        private DevExpress.XtraEditors.PanelControl pnlSliders;
        private DevExpress.XtraLayout.LayoutControl laySettings;
        /// <summary>
        /// The vertical and horizontal sliders span -100 to 100 in the designer, and their values
        /// go straight into StraightenOptionsChanged.
        /// </summary>
        private DevExpress.XtraEditors.TrackBarControl sldVertical;
        /// <summary>
        /// The rotation slider spans -50 to 50, and its raw value becomes the float rotation
        /// argument, so a slider at 25 is sent as 25f.
        /// </summary>
        private DevExpress.XtraEditors.TrackBarControl sldRotation;
        private DevExpress.XtraEditors.TrackBarControl sldHorizontal;
        private DevExpress.XtraLayout.LayoutControlGroup grpSettings;
        /// <summary>
        /// These are layout wrappers around the three sliders; their SliderValueHasChanged event,
        /// not the sliders' own, drives SliderValueChanged.
        /// </summary>
        private SliderItem itemVertical;
        private SliderItem itemHorizontal;
        private SliderItem itemRotation;
        private DevExpress.XtraEditors.SimpleButton btnApply;
        private DevExpress.XtraEditors.SimpleButton btnCancel;

        /// <summary>
        /// Event called when any value of the Straighten panel is changed (through user interaction or programmatic change)
        /// </summary>
        public event StraightenOptionsChangedHandler StraightenOptionsChanged;

        /// <summary>
        /// Event called when the varying part of the control is expanded or collapsed
        /// Used to notify the parent that the size of the control has changed
        /// </summary>
        public event ExpandedChangedHandler ExpandedChanged;

        /// <summary>
        /// Event raised when the Cancel Straighten button is clicked
        /// </summary>
        public event System.EventHandler CancelButtonClick
        {
            // Subscriptions go straight to the button's Click, so handlers get the button as
            // sender and run after CancelButtonClicked, which the constructor attached first.
            add { btnCancel.Click += value; }
            remove { btnCancel.Click -= value; }
        }

        /// <summary>
        /// Event raised when the Apply Straighten button is clicked
        /// </summary>
        public event System.EventHandler ApplyButtonClick
        {
            // Apply is forwarded the same way; ApplyButonClicked, attached in the constructor,
            // collapses the panel before any outside handler runs.
            add { btnApply.Click += value; }
            remove { btnApply.Click -= value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public StraightenPanel()
        {
            InitializeComponent();
            // Scales the fixed 103-pixel width by the horizontal DPI ratio with truncation, so a
            // ratio of 1.5 gives 154.5, stored as 154.
            btnCancel.Size = new Size((int)(GraphicsUtils.DpiRatioX * 103), btnCancel.Height);
            btnApply.Size = new Size((int)(GraphicsUtils.DpiRatioX * 103), btnApply.Height);
            // Adds a DPI-scaled 9-pixel gap to Apply's left edge, which is 13 pixels at a ratio of
            // 1.5.
            btnApply.Location = new Point(btnApply.Left + (int)(GraphicsUtils.DpiRatioX * 9), btnApply.Top);


            itemVertical.LabelFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            itemHorizontal.LabelFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);
            itemRotation.LabelFont = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Regular);

            // Centres the sliders; nothing can have subscribed to StraightenOptionsChanged yet, so
            // no values are reported here.
            Reset();

            // Starts collapsed; Expand later sizes the control to the Cancel button's bottom edge.
            this.Height = 0;

            btnUndoStraighten.LookAndFeel.UseDefaultLookAndFeel = false;
            btnUndoStraighten.LookAndFeel.SkinName = "EssentialsMainSkin";
            btnUndoStraighten.Font = Constants.FontRE10;
            btnUndoStraighten.Height += 3;
            btnUndoStraighten.Click += new EventHandler(UndoStraightenClicked);

            RegisterSliderEvents();

            btnApply.LookAndFeel.UseDefaultLookAndFeel = false;
            btnApply.LookAndFeel.SkinName = "GreenButtonPMERE";
            btnCancel.Font = Constants.FontRE12;

            btnApply.LookAndFeel.UseDefaultLookAndFeel = false;
            btnCancel.LookAndFeel.SkinName = "CancelButtonPMERE";
            btnCancel.Font = Constants.FontRE12;

            // These later assignments replace the Cancel skin and font set just above, and they
            // are what the button shows.
            btnCancel.LookAndFeel.SkinName = "EssentialsMainSkin";
            btnCancel.Font = Constants.FontRE10;

            // Both internal handlers are attached here, before any outside subscriber can be added
            // through CancelButtonClick or ApplyButtonClick.
            btnCancel.Click += new EventHandler(CancelButtonClicked);

            btnApply.Click += new EventHandler(ApplyButonClicked);
        }

        /// <summary>
        /// Expands the varying part of the control (sliders)
        /// Used when the Straighten tool is selected but the user hasn't launched the
        /// straighten
        /// </summary>
        public void Expand()
        {
            pnlSliders.Visible = true;
            // Height is read before the change so the event can carry the signed difference; going
            // from 0 to a Cancel bottom of 250 reports +250.
            int previousHeight = Height;
            // The bottom edge of Cancel sets the expanded height, so moving the buttons changes
            // how tall the panel opens.
            this.Height = btnCancel.Bottom;
            if (ExpandedChanged != null)
            {
                ExpandedChanged(this.Height - previousHeight);
            }
        }

        /// <summary>
        /// Invoked when the user clicks the Straighten Apply button
        /// </summary>
        private void ApplyButonClicked(object sender, EventArgs e)
        {
            pnlSliders.Visible = false;
            // This reports a negative difference, so 250 to 0 gives -250; if the panel is already
            // collapsed, the event still fires with 0.
            int previousHeight = Height;
            this.Height = 0;
            if (ExpandedChanged != null)
            {
                ExpandedChanged(this.Height - previousHeight);
            }
        }

        /// <summary>
        /// Collapses the varying part of the control (sliders)
        /// </summary>
        public void Collapse()
        {
            pnlSliders.Visible = false;
            // Performs the same shrink as the Apply and Cancel handlers: hide the sliders, set the
            // height to 0, then report the signed change.
            int previousHeight = Height;
            this.Height = 0;
            if (ExpandedChanged != null)
            {
                ExpandedChanged(this.Height - previousHeight);
            }
        }

        /// <summary>
        /// Registers the slider' ValueChanged events
        /// </summary>
        private void RegisterSliderEvents()
        {
            itemHorizontal.SliderValueHasChanged += new EventHandler(SliderValueChanged);
            itemVertical.SliderValueHasChanged += new EventHandler(SliderValueChanged);
            itemRotation.SliderValueHasChanged += new EventHandler(SliderValueChanged);
        }

        /// <summary>
        /// Unregisters the slider' ValueChanged events
        /// </summary>
        private void UnregisterSliderEvents()
        {
            // Removing a newly created delegate works because delegates compare equal by target
            // and method.
            itemHorizontal.SliderValueHasChanged -= new EventHandler(SliderValueChanged);
            itemVertical.SliderValueHasChanged -= new EventHandler(SliderValueChanged);
            itemRotation.SliderValueHasChanged -= new EventHandler(SliderValueChanged);
        }

        /// <summary>
        /// Invoked when the user clicks the Cancel button (when in expanded mode)
        /// </summary>
        private void CancelButtonClicked(object sender, EventArgs e)
        {
            pnlSliders.Visible = false;
            int previousHeight = Height;
            this.Height = 0;
            if (ExpandedChanged != null)
            {
                ExpandedChanged(this.Height - previousHeight);
            }
        }

        /// <summary>
        /// Invoked when one of the straighten option' values is changed
        /// </summary>
        private void SliderValueChanged(object sender, EventArgs e)
        {
            if (StraightenOptionsChanged != null)
            {
                // Reads all three sliders rather than the sender, so whichever one moved, the
                // listener always receives the full current set.
                StraightenOptionsChanged((int)sldVertical.Value, (int)sldHorizontal.Value, sldRotation.Value);
            }
        }

        /// <summary>
        /// Invoked when the user clicks the button to undo the straigtening
        /// </summary>
        private void UndoStraightenClicked(object sender, EventArgs e)
        {
            UndoStraighten();
        }

        /// <summary>
        /// Invoked when the straighten button is clicked
        /// </summary>
        private void OnStraightenButtonClicked(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Invoked to set the visibility of the Undo Straighten button
        /// </summary>
        public void SetUndoEnability(bool undoEnabled)
        {
            // Only toggles visibility; the height and the sliders are untouched.
            btnUndoStraighten.Visible = undoEnabled;
        }

        /// <summary>
        /// Undo the straigtening and hide the sliders and the Undo button
        /// </summary>
        public void UndoStraighten()
        {
            // Unlike Collapse, this leaves Height unchanged, raises neither ExpandedChanged nor
            // StraightenOptionsChanged, and keeps the slider values.
            pnlSliders.Visible = false;
            btnUndoStraighten.Visible = false;
        }

        /// <summary>
        /// Resets the the control sliders to their initial value
        /// </summary>
        internal void Reset()
        {
            // ValueChanged events for those sliders are actually only fired when the user
            // releases the slider. So unregistering them is not really necessary, but doing it anyway
            // to ensure no event_storm occurs
            UnregisterSliderEvents();

            // the values need to be set to 0 first because they won't be recognised otherwise
            sldHorizontal.Value = 0;
            // The designer leaves the sliders at their minimums (-100, -100 and -50), so after
            // Reset all three sit at the centre value 0.
            sldVertical.Value = 0;
            sldRotation.Value = 0;
            // The wrappers hold their own Value, which the designer sets to -100, -100 and -5; it
            // is cleared here so they agree with the sliders.
            itemHorizontal.Value = 0f;
            itemVertical.Value = 0f;
            itemRotation.Value = 0f;

            // Listeners are reattached only after all six zeros are in place, so none of these
            // assignments reaches SliderValueChanged.
            RegisterSliderEvents();

            if (StraightenOptionsChanged != null)
            {
                // Sends (0, 0, 0f) once, so a listener sees the whole reset as a single change
                // rather than one per slider.
                StraightenOptionsChanged((int)sldVertical.Value, (int)sldHorizontal.Value, sldRotation.Value);
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on an explicit Dispose call, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StraightenPanel));
            this.pnlOptions = new DevExpress.XtraEditors.PanelControl();
            this.pnlSliders = new DevExpress.XtraEditors.PanelControl();
            this.laySettings = new DevExpress.XtraLayout.LayoutControl();
            this.sldVertical = new DevExpress.XtraEditors.TrackBarControl();
            this.sldHorizontal = new DevExpress.XtraEditors.TrackBarControl();
            this.sldRotation = new DevExpress.XtraEditors.TrackBarControl();
            this.grpSettings = new DevExpress.XtraLayout.LayoutControlGroup();
            this.itemVertical = new SliderItem();
            this.itemHorizontal = new SliderItem();
            this.itemRotation = new SliderItem();
            this.btnUndoStraighten = new DevExpress.XtraEditors.SimpleButton();
            this.btnApply = new DevExpress.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).BeginInit();
            this.pnlOptions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSliders)).BeginInit();
            this.pnlSliders.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.laySettings)).BeginInit();
            this.laySettings.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.sldVertical)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldVertical.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldHorizontal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldHorizontal.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldRotation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldRotation.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSettings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemVertical)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemHorizontal)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemRotation)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlOptions
            // 
            this.pnlOptions.Controls.Add(this.pnlSliders);
            this.pnlOptions.Controls.Add(this.btnUndoStraighten);
            resources.ApplyResources(this.pnlOptions, "pnlOptions");
            this.pnlOptions.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.pnlOptions.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlOptions.Name = "pnlOptions";
            // 
            // pnlSliders
            // 
            this.pnlSliders.Controls.Add(this.laySettings);
            resources.ApplyResources(this.pnlSliders, "pnlSliders");
            this.pnlSliders.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.pnlSliders.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlSliders.Name = "pnlSliders";
            // 
            // laySettings
            // 
            this.laySettings.AllowCustomization = false;
            resources.ApplyResources(this.laySettings, "laySettings");
            this.laySettings.Controls.Add(this.sldVertical);
            this.laySettings.Controls.Add(this.sldHorizontal);
            this.laySettings.Controls.Add(this.sldRotation);
            this.laySettings.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.laySettings.LookAndFeel.UseDefaultLookAndFeel = false;
            this.laySettings.Name = "laySettings";
            this.laySettings.Root = this.grpSettings;
            // 
            // sldVertical
            // 
            resources.ApplyResources(this.sldVertical, "sldVertical");
            this.sldVertical.Name = "sldVertical";
            this.sldVertical.Properties.AllowFocused = false;
            this.sldVertical.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.sldVertical.Properties.LabelAppearance.Options.UseTextOptions = true;
            this.sldVertical.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.sldVertical.Properties.Maximum = 100;
            this.sldVertical.Properties.Minimum = -100;
            this.sldVertical.Properties.TickFrequency = 10;
            this.sldVertical.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
            this.sldVertical.StyleController = this.laySettings;
            this.sldVertical.Value = -100;
            // 
            // sldHorizontal
            // 
            resources.ApplyResources(this.sldHorizontal, "sldHorizontal");
            this.sldHorizontal.Name = "sldHorizontal";
            this.sldHorizontal.Properties.AllowFocused = false;
            this.sldHorizontal.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.sldHorizontal.Properties.LabelAppearance.Options.UseTextOptions = true;
            this.sldHorizontal.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.sldHorizontal.Properties.Maximum = 100;
            this.sldHorizontal.Properties.Minimum = -100;
            this.sldHorizontal.Properties.TickFrequency = 10;
            this.sldHorizontal.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
            this.sldHorizontal.StyleController = this.laySettings;
            this.sldHorizontal.Value = -100;
            // 
            // sldRotation
            // 
            resources.ApplyResources(this.sldRotation, "sldRotation");
            this.sldRotation.Name = "sldRotation";
            this.sldRotation.Properties.AllowFocused = false;
            this.sldRotation.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
            this.sldRotation.Properties.LabelAppearance.Options.UseTextOptions = true;
            this.sldRotation.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.sldRotation.Properties.Maximum = 50;
            this.sldRotation.Properties.Minimum = -50;
            this.sldRotation.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
            this.sldRotation.StyleController = this.laySettings;
            this.sldRotation.Value = -50;
            // 
            // grpSettings
            // 
            this.grpSettings.AppearanceGroup.BackColor = ((System.Drawing.Color)(resources.GetObject("grpSettings.AppearanceGroup.BackColor")));
            this.grpSettings.AppearanceGroup.BackColor2 = ((System.Drawing.Color)(resources.GetObject("grpSettings.AppearanceGroup.BackColor2")));
            this.grpSettings.AppearanceGroup.Font = ((System.Drawing.Font)(resources.GetObject("grpSettings.AppearanceGroup.Font")));
            this.grpSettings.AppearanceGroup.Options.UseBackColor = true;
            this.grpSettings.AppearanceGroup.Options.UseBorderColor = true;
            this.grpSettings.AppearanceGroup.Options.UseFont = true;
            this.grpSettings.AppearanceGroup.Options.UseTextOptions = true;
            this.grpSettings.AppearanceGroup.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.grpSettings.AppearanceGroup.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Bottom;
            this.grpSettings.AppearanceItemCaption.BorderColor = ((System.Drawing.Color)(resources.GetObject("grpSettings.AppearanceItemCaption.BorderColor")));
            this.grpSettings.AppearanceItemCaption.Options.UseBorderColor = true;
            this.grpSettings.AppearanceTabPage.PageClient.BackColor = ((System.Drawing.Color)(resources.GetObject("grpSettings.AppearanceTabPage.PageClient.BackColor")));
            this.grpSettings.AppearanceTabPage.PageClient.Options.UseBackColor = true;
            resources.ApplyResources(this.grpSettings, "grpSettings");
            this.grpSettings.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemVertical,
            this.itemHorizontal,
            this.itemRotation});
            this.grpSettings.Location = new System.Drawing.Point(0, 0);
            this.grpSettings.Name = "grpSettings";
            this.grpSettings.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 6, 0, 0);
            this.grpSettings.Size = new System.Drawing.Size(240, 176);
            this.grpSettings.TextVisible = false;
            // 
            // itemVertical
            // 
            this.itemVertical.AppearanceItemCaption.Font = ((System.Drawing.Font)(resources.GetObject("itemVertical.AppearanceItemCaption.Font")));
            this.itemVertical.AppearanceItemCaption.ForeColor = ((System.Drawing.Color)(resources.GetObject("itemVertical.AppearanceItemCaption.ForeColor")));
            this.itemVertical.AppearanceItemCaption.Options.UseFont = true;
            this.itemVertical.AppearanceItemCaption.Options.UseForeColor = true;
            this.itemVertical.CanWait = false;
            this.itemVertical.Control = this.sldVertical;
            resources.ApplyResources(this.itemVertical, "itemVertical");
            this.itemVertical.DefaultValue = 0F;
            this.itemVertical.DividingFactor = 1F;
            this.itemVertical.IsRealTime = true;
            this.itemVertical.LabelFont = new System.Drawing.Font("Tahoma", 9F);
            this.itemVertical.Location = new System.Drawing.Point(0, 0);
            this.itemVertical.MaxSize = new System.Drawing.Size(0, 98);
            this.itemVertical.MinSize = new System.Drawing.Size(93, 56);
            this.itemVertical.Name = "itemVertical";
            this.itemVertical.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.itemVertical.Size = new System.Drawing.Size(226, 56);
            this.itemVertical.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.itemVertical.TextLocation = DevExpress.Utils.Locations.Right;
            this.itemVertical.TextSize = new System.Drawing.Size(53, 14);
            this.itemVertical.Value = -100F;
            // 
            // itemHorizontal
            // 
            this.itemHorizontal.AppearanceItemCaption.Font = ((System.Drawing.Font)(resources.GetObject("itemHorizontal.AppearanceItemCaption.Font")));
            this.itemHorizontal.AppearanceItemCaption.ForeColor = ((System.Drawing.Color)(resources.GetObject("itemHorizontal.AppearanceItemCaption.ForeColor")));
            this.itemHorizontal.AppearanceItemCaption.Options.UseFont = true;
            this.itemHorizontal.AppearanceItemCaption.Options.UseForeColor = true;
            this.itemHorizontal.CanWait = false;
            this.itemHorizontal.Control = this.sldHorizontal;
            resources.ApplyResources(this.itemHorizontal, "itemHorizontal");
            this.itemHorizontal.DefaultValue = 0F;
            this.itemHorizontal.DividingFactor = 1F;
            this.itemHorizontal.IsRealTime = true;
            this.itemHorizontal.LabelFont = new System.Drawing.Font("Tahoma", 9F);
            this.itemHorizontal.Location = new System.Drawing.Point(0, 56);
            this.itemHorizontal.MaxSize = new System.Drawing.Size(0, 98);
            this.itemHorizontal.MinSize = new System.Drawing.Size(93, 56);
            this.itemHorizontal.Name = "itemHorizontal";
            this.itemHorizontal.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.itemHorizontal.Size = new System.Drawing.Size(226, 56);
            this.itemHorizontal.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
            this.itemHorizontal.TextLocation = DevExpress.Utils.Locations.Right;
            this.itemHorizontal.TextSize = new System.Drawing.Size(53, 14);
            this.itemHorizontal.Value = -100F;
            // 
            // itemRotation
            // 
            this.itemRotation.AppearanceItemCaption.Font = ((System.Drawing.Font)(resources.GetObject("itemRotation.AppearanceItemCaption.Font")));
            this.itemRotation.AppearanceItemCaption.ForeColor = ((System.Drawing.Color)(resources.GetObject("itemRotation.AppearanceItemCaption.ForeColor")));
            this.itemRotation.AppearanceItemCaption.Options.UseFont = true;
            this.itemRotation.AppearanceItemCaption.Options.UseForeColor = true;
            this.itemRotation.CanWait = false;
            this.itemRotation.Control = this.sldRotation;
            resources.ApplyResources(this.itemRotation, "itemRotation");
            this.itemRotation.DefaultValue = 0F;
            this.itemRotation.DividingFactor = 10F;
            this.itemRotation.IsRealTime = true;
            this.itemRotation.LabelFont = new System.Drawing.Font("Tahoma", 9F);
            this.itemRotation.Location = new System.Drawing.Point(0, 112);
            this.itemRotation.Name = "itemRotation";
            this.itemRotation.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.itemRotation.Size = new System.Drawing.Size(226, 62);
            this.itemRotation.TextLocation = DevExpress.Utils.Locations.Right;
            this.itemRotation.TextSize = new System.Drawing.Size(53, 14);
            this.itemRotation.Value = -5F;
            // 
            // btnUndoStraighten
            // 
            this.btnUndoStraighten.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnUndoStraighten.Appearance.Font")));
            this.btnUndoStraighten.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnUndoStraighten.Appearance.ForeColor")));
            this.btnUndoStraighten.Appearance.Options.UseFont = true;
            this.btnUndoStraighten.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.btnUndoStraighten, "btnUndoStraighten");
            this.btnUndoStraighten.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnUndoStraighten.Name = "btnUndoStraighten";
            // 
            // btnApply
            // 
            this.btnApply.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnApply.Appearance.Font")));
            this.btnApply.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnApply.Appearance.ForeColor")));
            this.btnApply.Appearance.Options.UseFont = true;
            this.btnApply.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.btnApply, "btnApply");
            this.btnApply.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnApply.Name = "btnApply";
            // 
            // btnCancel
            // 
            this.btnCancel.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnCancel.Appearance.Font")));
            this.btnCancel.Appearance.ForeColor = ((System.Drawing.Color)(resources.GetObject("btnCancel.Appearance.ForeColor")));
            this.btnCancel.Appearance.Options.UseFont = true;
            this.btnCancel.Appearance.Options.UseForeColor = true;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnCancel.Name = "btnCancel";
            // 
            // StraightenPanel
            // 
            this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("StraightenPanel.Appearance.BackColor")));
            this.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.pnlOptions);
            this.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.Name = "StraightenPanel";
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptions)).EndInit();
            this.pnlOptions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlSliders)).EndInit();
            this.pnlSliders.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.laySettings)).EndInit();
            this.laySettings.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.sldVertical.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldVertical)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldHorizontal.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldHorizontal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldRotation.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sldRotation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpSettings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemVertical)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemHorizontal)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.itemRotation)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
