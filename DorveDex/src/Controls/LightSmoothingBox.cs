/*
 * Presents a smoothing setting in one of two modes and reports user changes through
 * SettingsChanged. When chkLight is off, the setting is a slider value. When it is on, the setting
 * is one of five preset indexes, shown in a desktop panel or a tablet panel. The constructor
 * localises and styles the controls and hooks the handlers last. OnLoad then scales and pins the
 * layout items for DPI and centres the tablet buttons. Code that writes Checked or Value sits
 * between UnRegisterControlsEvents and RegisterControlsEvents, and the preset setter writes the
 * desktop and tablet buttons together.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraLayout.Customization.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Helpers;
using DevExpress.XtraLayout.Resizing;
using DevExpress.XtraLayout.Utils;
using System.Windows.Forms.Layout;
using System.Windows.Forms.VisualStyles;
using System.Xml.Serialization;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.ColorPickEditControl;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.EditorPickerControl;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.ViewInfo;

using DevExpress.Utils;
using DevExpress.Utils.Provider;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Frames;
using DevExpress.Utils.Animation;
using DevExpress.Utils.Win;
using DevExpress.Utils.Win32;
using DevExpress.Utils.WXPaint;
using DevExpress.Utils.Registrator;
using DevExpress.Utils.Drawing.Helpers;
using DevExpress.Data;
using DevExpress.LookAndFeel;

using DevExpress.Data.Utils;

namespace DorveDex.Controls
{
	/// <summary>
	/// Panel for choosing light smoothing: either a slider or, in light mode, one of five preset
	/// buttons, with a separate button set for tablet mode.
	/// </summary>
	public class LightSmoothingBox : DevExpress.XtraEditors.XtraUserControl
	{
		/// <summary>
		/// Raised for every user change from the slider, the light-mode check boxes or a preset
		/// button. It is not raised when CurrentValue is set from code.
		/// </summary>
		public event System.EventHandler SettingsChanged;
		/// <summary>
		/// Listeners receive null instead of EventArgs.Empty, so handlers must not read the args.
		/// </summary>
		private void FireSettingsChanged()
		{
			// With no subscriber the event field is null, so the check stops a
			// NullReferenceException.
			if (SettingsChanged != null)
				SettingsChanged(this, null);
		}

		public LightSmoothingBox()
		{
			// InitializeComponent has to run first, because every control that the lines below
			// touch is created there.
			InitializeComponent();

            ImageInputForm.LoadLocalText(this);

            // This German caption replaces whatever LoadLocalText set, so it has to come after
            // that call.
            if (ImageInputForm.ApplyLocalizationKludge && System.Windows.Forms.Application.CurrentCulture.TwoLetterISOLanguageName == "de")
                itemSmoothing.Text = "Lichtwirkung";

            if (Photomatix.Misc.LocalText.IsLanguageItalian)
            {
                // Narrows the check box by 16 px to make room for the Italian caption.
                chkLightEffects.Size = new Size(chkLightEffects.Width - 16, chkLightEffects.Height);
                chkLightEffects.Text = "Effetti Luce";
                chkLight.Text = Photomatix.Misc.LocalText.TextUnCheckedLightingLabel;
            }

			this.layMainControl.AutoScroll = false;


            // UseDefaultLookAndFeel must be false for the SkinName on the next line to take
            // effect. Every skinned button and check box below uses the same pair of lines.
            layMainControl.LookAndFeel.UseDefaultLookAndFeel = false;
			layMainControl.LookAndFeel.SkinName = "EssentialsSecondarySkin";
			layMainControl.AllowCustomizationMenu = false;

			// Keep the slider range and the DividingFactor in step; changing one alone changes
			// what itemSmoothing.Value reports for the same thumb position.
			itemSmoothing.DividingFactor = 10;
			itemSmoothing.SliderControl.Properties.Minimum = -100;
            itemSmoothing.SliderControl.Properties.Maximum = 100;
			itemSmoothing.SliderControl.Properties.TickFrequency = 10;

            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemSmoothing.Control,
                                                                            DorveDex.Misc.DynamicText.TooltipEnhancerSmoothing);
            // The light-mode tooltip goes on the layout item, on its hosted control and on
            // chkLightEffects, so the same text appears whether the slider or the preset panel is
            // shown.
            itemLightMode.OptionsToolTip.ToolTip = DorveDex.Misc.DynamicText.TooltipChkEnhancerLightMode;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemLightMode.Control,
                                                                            DorveDex.Misc.DynamicText.TooltipChkEnhancerLightMode);
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(chkLightEffects, DorveDex.Misc.DynamicText.TooltipChkEnhancerLightMode);
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemSmoothing.Control,
                                                                            DorveDex.Misc.DynamicText.TooltipEnhancerSmoothingSlider);
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(lblLightSmoothing,
                                                                            DorveDex.Misc.DynamicText.TooltipEnhancerSmoothingLabel); 
            

			sldSmoothingTM.Properties.TickStyle = TickStyle.None;

            // Zeroes Spacing here; the Padding set on this line is replaced by the next one.
            itemSmoothing.Padding = itemSmoothing.Spacing = DevExpress.XtraLayout.Utils.Padding.Empty;
			itemSmoothing.Padding = new DevExpress.XtraLayout.Utils.Padding(1,1,4,0);


            // Replaces the designer's padding on the root group with zero on every side.
            grpMain.Spacing = grpMain.Padding = DevExpress.XtraLayout.Utils.Padding.Empty;

			// Replaces the designer's grpSmoothing Spacing of 37, 37, 17, 6 with zero on every
			// side, so the preset panel sits flush in its group.
			grpSmoothing.Spacing = grpSmoothing.Padding = DevExpress.XtraLayout.Utils.Padding.Empty;

			this.chkLight.LookAndFeel.UseDefaultLookAndFeel = false;
			this.chkLight.LookAndFeel.SkinName = "EssentialsMainSkin";


            // Real Estate display

            if (DorveDex.Misc.LightRegistry.IsRealEstateEdition)
            {
                // UseFont has to be true or the Font assigned on the next line is ignored.
                itemSmoothing.AppearanceItemCaption.Options.UseFont = true;
                itemSmoothing.AppearanceItemCaption.Font = Constants.FontRE10;
            }
			


			// Handlers are hooked last, so the setup above does not raise SettingsChanged.
			RegisterControlsEvents();
            
        }

        protected override void OnLoad(EventArgs e)
        {
            // Scaling happens on load, not in the constructor, so it works on the sizes left by
            // the designer and by the constructor's padding.
            base.OnLoad(e);

            // Handle scaling to different resolutions

            AutoScaleMode = AutoScaleMode.Dpi;
            // Scales the whole control by the DPI ratios. The items below are then given fixed
            // sizes so the layout control cannot stretch them.
            Scale(new SizeF(Photomatix.Utils.GraphicsUtils.DpiRatioX, Photomatix.Utils.GraphicsUtils.DpiRatioY));

            SizeF szf;
            Size sz = Size.Empty;
            
            // Only the height is scaled again here and the width is kept. For example, a height of
            // 46 at a 1.5 ratio becomes 69. Setting MinSize, MaxSize and Size to the same value
            // pins the item.
            szf = new SizeF(itemSmoothing.Width, itemSmoothing.Height * Photomatix.Utils.GraphicsUtils.DpiRatioY);
            // SizeF.ToSize truncates. For example, a height of 46 at a 1.25 ratio is 57.5 and
            // becomes 57.
            sz = szf.ToSize();

            itemSmoothing.MaxSize = sz;
            itemSmoothing.MinSize = sz;
            itemSmoothing.Size = sz;
            
            // The preset panel item gets the same height-only scaling. Its designer height of 69
            // at a 1.5 ratio is 103.5, which truncates to 103.
            szf = new SizeF(itemSmoothingButtons.Width, itemSmoothingButtons.Height * Photomatix.Utils.GraphicsUtils.DpiRatioY);
            sz = szf.ToSize();

            itemSmoothingButtons.MaxSize = sz;
            itemSmoothingButtons.MinSize = sz;
            itemSmoothingButtons.Size = sz;

            // The light-mode check box item, 21 high in the designer, becomes 26 at a 1.25 ratio.
            szf = new SizeF(itemLightMode.Width, itemLightMode.Height * Photomatix.Utils.GraphicsUtils.DpiRatioY);
            sz = szf.ToSize();

            itemLightMode.MaxSize = sz;
            itemLightMode.MinSize = sz;
            itemLightMode.Size = sz;

            // The tablet item is pinned at its current size with no extra scaling.
            sz = itemSmoothingButtonsTablet.Size;
            itemSmoothingButtonsTablet.MaxSize = sz;
            itemSmoothingButtonsTablet.MinSize = sz;
            itemSmoothingButtonsTablet.Size = sz;





            // The 1.001 threshold keeps float rounding from counting 100% scaling as high DPI.
            if (Photomatix.Utils.GraphicsUtils.DpiRatioX > 1.001f)
            {
                // Both light-effects check boxes move 5 px left on any display scaled above 100%.
                // At exactly 100% they stay where the designer put them.
                chkLight.Left -= 5;
                chkLightEffects.Left -= 5;
            }



            // These skins are applied on load, while chkLight's skin is set in the constructor.
            // Each button needs its UseDefaultLookAndFeel turned off before its SkinName counts.
            this.btnMin.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnLow.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnMid.LookAndFeel.UseDefaultLookAndFeel = false;

            this.btnMin.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.btnLow.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.btnMid.LookAndFeel.SkinName = "EssentialsFourthSkin";
          

            this.btnNatural.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnNatural.LookAndFeel.SkinName = "EssentialsFourthSkin";
            
            this.btnNaturalPlus.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnNaturalPlus.LookAndFeel.SkinName = "EssentialsFourthSkin";

            this.chkLightEffects.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkLightEffects.LookAndFeel.SkinName = "EssentialsMainSkin";


            // The tablet buttons get the same skins as the desktop buttons, so both sets look
            // alike when SetSmoothingMode swaps them.
            this.btnMinTablet.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnLowTablet.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnMidTablet.LookAndFeel.UseDefaultLookAndFeel = false;

            this.btnMinTablet.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.btnLowTablet.LookAndFeel.SkinName = "EssentialsFourthSkin";
            this.btnMidTablet.LookAndFeel.SkinName = "EssentialsFourthSkin";

            this.btnNaturalTablet.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnNaturalTablet.LookAndFeel.SkinName = "EssentialsFourthSkin";

            this.btnNaturalPlusTablet.LookAndFeel.UseDefaultLookAndFeel = false;
            this.btnNaturalPlusTablet.LookAndFeel.SkinName = "EssentialsFourthSkin";

            this.chkLightEffectsTablet.LookAndFeel.UseDefaultLookAndFeel = false;
            this.chkLightEffectsTablet.LookAndFeel.SkinName = "EssentialsMainSkin";



            // When light mode is already on at load, the hidden slider is reset to 0.
            if (chkLight.Checked)
                itemSmoothing.Value = 0;
            
            // Adjust left part of panel

            int lLeft = btnNaturalPlusTablet.Left + pnlSmoothingButtonsTablet.Left;
            // Centres the tablet buttons by shifting them by half the margin difference. For
            // example, with a left margin of 10 and a right margin of 30, everything moves by 10,
            // leaving 20 on each side. Labels keep their position.
            int lRight = pnlSmoothingButtonsTablet.Right - btnMidTablet.Right;
            // Integer division truncates toward zero. A difference of 21 moves the buttons by 10,
            // and a difference of -21 moves them 10 to the left.
            int lDiff = (lRight - lLeft) / 2;

            // Every non-label child moves, chkLightEffectsTablet included. Only
            // lblLightSmoothingTablet stays put.
            foreach (Control c in pnlSmoothingButtonsTablet.Controls)
                if (!(c is DevExpress.XtraEditors.LabelControl))
                    c.Left += lDiff;
        }

		/// <summary>
		/// Recursively applies the colour to the control and all of its descendants; a null control
		/// does nothing.
		/// </summary>
		private static void SetForeColorHierarchy(Control cBase, Color fc)
		{
			if (cBase != null)
			{
				cBase.ForeColor = fc;

				// HasChildren is checked before Controls is read, so leaf controls skip the loop.
				if (cBase.HasChildren)
				{
					foreach (Control c in cBase.Controls)
					{
						SetForeColorHierarchy(c, fc);
					}
				}
			}
		}


		/// <summary>
		/// Uses the same formula as the centring in OnLoad. Read after load, it reflects the
		/// shifted positions.
		/// </summary>
		public int LeftMarginInTabletMode 
        {
            get
            {
                return  btnNaturalPlusTablet.Left + pnlSmoothingButtonsTablet.Left; 

            }
        }
		/// <summary>
		/// Pairs with LeftMarginInTabletMode. If the margins are 10 and 30 before OnLoad's shift of
		/// 10, the two properties read 20 and 20 afterwards, give or take 1 px from truncation.
		/// </summary>
		public int RightMarginInTabletMode
		{
			get
			{
                return pnlSmoothingButtonsTablet.Right - btnMidTablet.Right; 
			}
		}

		/// <summary>
		/// The slider caption is drawn by the layout item rather than by a child control, so the
		/// recursive pass does not reach it and it is coloured separately.
		/// </summary>
		public void SetForeColorHierarchy(Color fc)
		{
			// Colours every child control first. The two lines after it then colour the caption
			// that the layout item draws itself.
			SetForeColorHierarchy(this, fc);
			itemSmoothing.AppearanceItemCaption.Options.UseForeColor = true;
			itemSmoothing.AppearanceItemCaption.ForeColor = fc;
		}

		/// <summary>
		/// Must stay the exact mirror of UnRegisterControlsEvents. If a handler is added here and
		/// not removed there, it is hooked again on every register/unregister cycle and fires
		/// several times.
		/// </summary>
		private void RegisterControlsEvents()
		{
            itemSmoothing.SliderValueHasChanged += new System.EventHandler(SliderValueHasChanged);
			// chkLight is wired to LightModeChanged, which only refreshes the layout and notifies.
			// Copying state between the check boxes is left to LightModeChangedFromButtons.
			chkLight.CheckedChanged += new System.EventHandler(LightModeChanged);
			chkLightEffects.CheckedChanged += new System.EventHandler(LightModeChangedFromButtons);

            this.btnMin.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnLow.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnMid.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnNatural.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnNaturalPlus.Click += new System.EventHandler(LightSmoothingChanged);

			
			// The preset selection is tracked through CheckedChanged, so a change reaches the
			// handlers however the button gets toggled.
			this.btnMin.CheckedChanged += new EventHandler(LightSmoothingCheckedChanged);
			this.btnLow.CheckedChanged += new EventHandler(LightSmoothingCheckedChanged);
			this.btnMid.CheckedChanged += new EventHandler(LightSmoothingCheckedChanged);
			this.btnNatural.CheckedChanged += new EventHandler(LightSmoothingCheckedChanged);
			this.btnNaturalPlus.CheckedChanged += new EventHandler(LightSmoothingCheckedChanged);

			
			// The tablet check box shares the desktop check box's handler, which tells the two
			// apart by sender.
			chkLightEffectsTablet.CheckedChanged += new System.EventHandler(LightModeChangedFromButtons);

            this.btnMinTablet.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnLowTablet.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnMidTablet.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnNaturalTablet.Click += new System.EventHandler(LightSmoothingChanged);
            this.btnNaturalPlusTablet.Click += new System.EventHandler(LightSmoothingChanged);

			
			// Tablet buttons have their own handler, which compares the sender against the tablet
			// button fields.
			this.btnMinTablet.CheckedChanged += new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnLowTablet.CheckedChanged += new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnMidTablet.CheckedChanged += new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnNaturalTablet.CheckedChanged += new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnNaturalPlusTablet.CheckedChanged += new EventHandler(LightSmoothingCheckedChangedTablet);
		}

		/// <summary>
		/// Copies the state of whichever light-effects check box was clicked to the main check box
		/// and to the other check box, so all three agree.
		/// </summary>
		private void LightModeChangedFromButtons(object sender, System.EventArgs e)
		{
			// A chained assignment runs right to left. The other light-effects check box is set
			// first, and chkLight last.
			if (sender == chkLightEffects)
				chkLight.Checked = chkLightEffectsTablet.Checked = chkLightEffects.Checked;
			else
				chkLight.Checked = chkLightEffects.Checked = chkLightEffectsTablet.Checked;


			// Refreshes which of the slider, the desktop group and the tablet item is visible for
			// the new chkLight state.
			SetSmoothingMode();
			
			FireSettingsChanged();


		}

		/// <summary>
		/// Used around code that sets Checked or Value from code, so those writes do not re-enter
		/// the handlers or raise SettingsChanged.
		/// </summary>
		private void UnRegisterControlsEvents()
		{
			// Removing with a new delegate still detaches the hooked one, because delegates
			// compare equal by target and method.
			itemSmoothing.SliderValueHasChanged -= new System.EventHandler(SliderValueHasChanged);
			chkLight.CheckedChanged -= new System.EventHandler(LightModeChanged);
			chkLightEffects.CheckedChanged -= new System.EventHandler(LightModeChangedFromButtons);

			this.btnMin.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnLow.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnMid.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnNatural.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnNaturalPlus.Click -= new System.EventHandler(LightSmoothingChanged);

			
			this.btnMin.CheckedChanged -= new EventHandler(LightSmoothingCheckedChanged);
			this.btnLow.CheckedChanged -= new EventHandler(LightSmoothingCheckedChanged);
			this.btnMid.CheckedChanged -= new EventHandler(LightSmoothingCheckedChanged);
			this.btnNatural.CheckedChanged -= new EventHandler(LightSmoothingCheckedChanged);
			this.btnNaturalPlus.CheckedChanged -= new EventHandler(LightSmoothingCheckedChanged);

			
			chkLightEffectsTablet.CheckedChanged -= new System.EventHandler(LightModeChangedFromButtons);

			this.btnMinTablet.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnLowTablet.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnMidTablet.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnNaturalTablet.Click -= new System.EventHandler(LightSmoothingChanged);
			this.btnNaturalPlusTablet.Click -= new System.EventHandler(LightSmoothingChanged);

			
			this.btnMinTablet.CheckedChanged -= new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnLowTablet.CheckedChanged -= new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnMidTablet.CheckedChanged -= new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnNaturalTablet.CheckedChanged -= new EventHandler(LightSmoothingCheckedChangedTablet);
			this.btnNaturalPlusTablet.CheckedChanged -= new EventHandler(LightSmoothingCheckedChangedTablet);
		}

		/// <summary>
		/// Slider changes are only forwarded. Light mode and the preset buttons are left alone.
		/// </summary>
		private void SliderValueHasChanged(object sender, System.EventArgs e)
		{
			FireSettingsChanged();
		}

		/// <summary>
		/// Returns the slider item itself. Callers who change it through this property go around
		/// CurrentValue and its unhooking of handlers.
		/// </summary>
		public SliderItem Slider
		{
			get
			{
				return itemSmoothing;
			}
		}
		/// <summary>
		/// Light mode hides the slider and the light-mode check box. It then shows the desktop or
		/// the tablet button group, depending on TouchSupport.InTabletMode at the time of the call.
		/// </summary>
		public void SetSmoothingMode()
		{
			// Keeps the desktop check box in step with chkLight before the visibility changes.
			// Calling this method again after TouchSupport.InTabletMode changes swaps the two
			// button groups.
			chkLightEffects.Checked = chkLight.Checked;

			// BeginUpdate and EndUpdate batch the visibility changes into a single relayout.
			layMainControl.BeginUpdate();

            bool lb = chkLight.Checked;

			// Exactly one smoothing area is shown. With light mode off, the slider and the check
			// box show. With light mode on outside tablet mode, grpSmoothing shows. With light
			// mode on in tablet mode, the tablet item shows.
			itemSmoothing.Visibility = lb ? LayoutVisibility.Never : LayoutVisibility.Always;
			grpSmoothing.Visibility =		lb && !Photomatix.Controls.Win32.TouchSupport.InTabletMode ? 
											LayoutVisibility.Always : LayoutVisibility.Never;

			itemSmoothingButtonsTablet.Visibility = lb && Photomatix.Controls.Win32.TouchSupport.InTabletMode ?
											LayoutVisibility.Always : LayoutVisibility.Never;


			
			itemLightMode.Visibility = lb ? LayoutVisibility.Never : LayoutVisibility.Always;

			// Must pair with BeginUpdate above, or the layout control stays locked and ignores the
			// visibility changes.
			layMainControl.EndUpdate();


		}
		/// <summary>
		/// Handles only chkLight. The other check boxes route through LightModeChangedFromButtons,
		/// which then calls this same pair of steps.
		/// </summary>
		private void LightModeChanged(object sender, System.EventArgs e)
		{
			SetSmoothingMode();
			FireSettingsChanged();
		}

		/// <summary>
		/// Preset index: btnMin=4, btnLow=3, btnMid=2, btnNatural=1, btnNaturalPlus=0. The getter
		/// also returns 0 when no button is checked.
		/// </summary>
		private int LightModeSmoothingValue
		{
			get
			{
				// Tests from btnMin down. If more than one button were checked, the highest index
				// would win. btnNaturalPlus is never tested, because it shares 0 with the
				// none-checked case.
				if (btnMin.Checked)
					return 4;
				else if (btnLow.Checked)
					return 3;
				else if (btnMid.Checked)
					return 2;
				else if (btnNatural.Checked)
					return 1;

				else return 0;
			}
			// Values outside 0..4 leave every button unchecked.
			set
			{
				bool lbMin, lbLow, lbMid, lbNatural, lbNaturalPlus;

				// For example, a value of 2 gives true only for lbMid, so btnMid and btnMidTablet
				// end up checked and the other eight buttons unchecked.
				lbMin			= (value == 4);
				lbLow			= (value == 3);
				lbMid			= (value == 2);
				lbNatural		= (value == 1);
				lbNaturalPlus	= (value == 0);


				// Writes the desktop and tablet buttons together so both sets always show the same
				// preset. Each write can raise CheckedChanged, so callers unhook the handlers
				// first.
				btnMinTablet.Checked		= btnMin.Checked		= lbMin;
				btnLowTablet.Checked		= btnLow.Checked		= lbLow;
				btnMidTablet.Checked		= btnMid.Checked		= lbMid;
				btnNaturalTablet.Checked	= btnNatural.Checked	= lbNatural;
				btnNaturalPlusTablet.Checked = btnNaturalPlus.Checked = lbNaturalPlus;

			}
		}


        /// <summary>
        /// In light mode the value is the preset index (0..4); otherwise it is the slider value.
        /// IsSmoothingLight tells which one applies.
        /// </summary>
        public SmoothingValue CurrentValue
        {
            get
            {
                // For example, in light mode with btnLow checked this returns (true, 3). With
                // light mode off it returns (false, itemSmoothing.Value).
                return new SmoothingValue(chkLight.Checked, chkLight.Checked ? LightModeSmoothingValue : itemSmoothing.Value);
            }
            set
            {
                // Don't process the events when changing the slider values


                UnRegisterControlsEvents();

                // Setting chkLight while the handlers are unhooked means this assignment does not
                // refresh the layout visibility or raise SettingsChanged.
                chkLight.Checked = value.IsSmoothingLight;
                // The cast truncates toward zero, so a stored 2.9 selects preset 2. A value
                // outside 0 to 4 leaves no button checked.
                if (value.IsSmoothingLight)
                    LightModeSmoothingValue = (int)value.LightSmoothing;
                else
                    itemSmoothing.Value = value.LightSmoothing;


                // Handlers are hooked again only after every field has its new value, so listeners
                // see no intermediate state.
                RegisterControlsEvents();
            }
        }

		#region Light Mode
		private void LightSmoothingChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Handlers are unhooked because the setter toggles the other buttons, and each toggle
		/// would call this method again.
		/// </summary>
		private void LightSmoothingCheckedChanged(object sender, System.EventArgs e)
		{
			UnRegisterControlsEvents();
			
			// The sender's branch always writes its own index. So if a CheckedChanged just
			// unchecked the sender, this re-checks it, and one preset stays selected.
			if (sender == btnMin)
				LightModeSmoothingValue = 4;
			else if (sender == btnLow)
				LightModeSmoothingValue = 3;
			else if (sender == btnMid)
				LightModeSmoothingValue = 2;
			else if (sender == btnNatural)
				LightModeSmoothingValue = 1;
			else if (sender == btnNaturalPlus)
				LightModeSmoothingValue = 0;

			// Handlers are restored before notifying, so a listener that writes CurrentValue sees
			// the normal hooked state.
			RegisterControlsEvents();

			// Fires once per handled CheckedChanged on the sender, after all buttons are in sync.
			FireSettingsChanged();

		}

		#endregion

		#region Tablet Mode

		/// <summary>
		/// Same as the desktop handler; the setter updates both sets, so either set can be the
		/// source.
		/// </summary>
		private void LightSmoothingCheckedChangedTablet(object sender, System.EventArgs e)
		{
			UnRegisterControlsEvents();

			// Compared against the tablet fields only. A desktop button reaching this handler
			// would match no branch and leave the selection unchanged.
			if (sender == btnMinTablet)
				LightModeSmoothingValue = 4;
			else if (sender == btnLowTablet)
				LightModeSmoothingValue = 3;
			else if (sender == btnMidTablet)
				LightModeSmoothingValue = 2;
			else if (sender == btnNaturalTablet)
				LightModeSmoothingValue = 1;
			else if (sender == btnNaturalPlusTablet)
				LightModeSmoothingValue = 0;

			RegisterControlsEvents();

			// Raised after both button sets agree, as in the desktop handler.
			FireSettingsChanged();

		}

		#endregion


		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components holds the non-control components the designer creates. Child controls are
			// disposed separately, by base.Dispose through the Controls collection.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Hosts all four top-level layout items. Its Root is grpMain.
		/// </summary>
		private DevExpress.XtraLayout.LayoutControl layMainControl;
		private DevExpress.XtraLayout.LayoutControlGroup grpMain;
		/// <summary>
		/// Borderless group that wraps the desktop preset panel. Its visibility is set by
		/// SetSmoothingMode.
		/// </summary>
		private DevExpress.XtraLayout.LayoutControlGroup grpSmoothing;
		/// <summary>
		/// The track bar hosted by itemSmoothing. The designer gives it a minimum of -10 and a
		/// value of 10.
		/// </summary>
		private DevExpress.XtraEditors.TrackBarControl sldSmoothingTM;
		/// <summary>
		/// Outside light mode, its Value is what CurrentValue reports and what the setter writes.
		/// </summary>
		private SliderItem itemSmoothing;
		private DevExpress.XtraEditors.CheckButton btnMin;
		private DevExpress.XtraEditors.CheckButton btnLow;
		/// <summary>
		/// btnMid and btnMidTablet start checked in the designer, so preset index 2 is the initial
		/// selection.
		/// </summary>
		private DevExpress.XtraEditors.CheckButton btnMid;
		private DevExpress.XtraLayout.LayoutControlItem itemLightMode;
		/// <summary>
		/// The single source of the mode: checked means preset buttons, unchecked means slider. The
		/// two light-effects check boxes mirror it.
		/// </summary>
		private DevExpress.XtraEditors.CheckEdit chkLight;
		private DevExpress.XtraEditors.LabelControl lblLightSmoothing;
		private DevExpress.XtraEditors.PanelControl pnlSmoothingButtons;
		private DevExpress.XtraLayout.LayoutControlItem itemSmoothingButtons;
		private DevExpress.XtraEditors.CheckButton btnNaturalPlus;
		private DevExpress.XtraEditors.CheckButton btnNatural;
		private DevExpress.XtraEditors.CheckEdit chkLightEffects;
		/// <summary>
		/// Tablet preset panel. OnLoad shifts every non-label child inside it horizontally to
		/// balance the margins.
		/// </summary>
		private DevExpress.XtraEditors.PanelControl pnlSmoothingButtonsTablet;
		private DevExpress.XtraEditors.CheckButton btnNaturalPlusTablet;
		/// <summary>
		/// Mirrors chkLight inside the tablet panel and is kept in step by
		/// LightModeChangedFromButtons.
		/// </summary>
		private DevExpress.XtraEditors.CheckEdit chkLightEffectsTablet;
		private DevExpress.XtraEditors.CheckButton btnNaturalTablet;
		private DevExpress.XtraEditors.CheckButton btnLowTablet;
		private DevExpress.XtraEditors.CheckButton btnMidTablet;
		private DevExpress.XtraEditors.CheckButton btnMinTablet;
		private DevExpress.XtraEditors.LabelControl lblLightSmoothingTablet;
		/// <summary>
		/// Holds the tablet panel. OnLoad pins it at its designer size of 206 by 147 without DPI
		/// scaling.
		/// </summary>
		private DevExpress.XtraLayout.LayoutControlItem itemSmoothingButtonsTablet;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LightSmoothingBox));
			this.layMainControl = new DevExpress.XtraLayout.LayoutControl();
			this.pnlSmoothingButtonsTablet = new DevExpress.XtraEditors.PanelControl();
			this.btnNaturalPlusTablet = new DevExpress.XtraEditors.CheckButton();
			this.chkLightEffectsTablet = new DevExpress.XtraEditors.CheckEdit();
			this.btnNaturalTablet = new DevExpress.XtraEditors.CheckButton();
			this.btnLowTablet = new DevExpress.XtraEditors.CheckButton();
			this.btnMidTablet = new DevExpress.XtraEditors.CheckButton();
			this.btnMinTablet = new DevExpress.XtraEditors.CheckButton();
			this.lblLightSmoothingTablet = new DevExpress.XtraEditors.LabelControl();
			this.pnlSmoothingButtons = new DevExpress.XtraEditors.PanelControl();
			this.btnNaturalPlus = new DevExpress.XtraEditors.CheckButton();
			this.chkLightEffects = new DevExpress.XtraEditors.CheckEdit();
			this.btnNatural = new DevExpress.XtraEditors.CheckButton();
			this.btnLow = new DevExpress.XtraEditors.CheckButton();
			this.btnMid = new DevExpress.XtraEditors.CheckButton();
			this.btnMin = new DevExpress.XtraEditors.CheckButton();
			this.lblLightSmoothing = new DevExpress.XtraEditors.LabelControl();
			this.sldSmoothingTM = new DevExpress.XtraEditors.TrackBarControl();
			this.chkLight = new DevExpress.XtraEditors.CheckEdit();
			this.grpMain = new DevExpress.XtraLayout.LayoutControlGroup();
			this.grpSmoothing = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemSmoothingButtons = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemLightMode = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemSmoothingButtonsTablet = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemSmoothing = new SliderItem();
			((System.ComponentModel.ISupportInitialize)(this.layMainControl)).BeginInit();
			this.layMainControl.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlSmoothingButtonsTablet)).BeginInit();
			this.pnlSmoothingButtonsTablet.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkLightEffectsTablet.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlSmoothingButtons)).BeginInit();
			this.pnlSmoothingButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkLightEffects.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldSmoothingTM)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldSmoothingTM.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLight.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSmoothing)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSmoothingButtons)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightMode)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSmoothingButtonsTablet)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSmoothing)).BeginInit();
			this.SuspendLayout();
			// 
			// layMainControl
			// 
			this.layMainControl.BackColor = System.Drawing.Color.FromArgb(67, 67, 67);
			this.layMainControl.Controls.Add(this.pnlSmoothingButtonsTablet);
			this.layMainControl.Controls.Add(this.pnlSmoothingButtons);
			this.layMainControl.Controls.Add(this.sldSmoothingTM);
			this.layMainControl.Controls.Add(this.chkLight);
			resources.ApplyResources(this.layMainControl, "layMainControl");
			this.layMainControl.Name = "layMainControl";
			this.layMainControl.Root = this.grpMain;
			// 
			// pnlSmoothingButtonsTablet
			// 
			this.pnlSmoothingButtonsTablet.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pnlSmoothingButtonsTablet.Appearance.BackColor")));
			this.pnlSmoothingButtonsTablet.Appearance.Options.UseBackColor = true;
			this.pnlSmoothingButtonsTablet.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlSmoothingButtonsTablet.Controls.Add(this.btnNaturalPlusTablet);
			this.pnlSmoothingButtonsTablet.Controls.Add(this.chkLightEffectsTablet);
			this.pnlSmoothingButtonsTablet.Controls.Add(this.btnNaturalTablet);
			this.pnlSmoothingButtonsTablet.Controls.Add(this.btnLowTablet);
			this.pnlSmoothingButtonsTablet.Controls.Add(this.btnMidTablet);
			this.pnlSmoothingButtonsTablet.Controls.Add(this.btnMinTablet);
			this.pnlSmoothingButtonsTablet.Controls.Add(this.lblLightSmoothingTablet);
			resources.ApplyResources(this.pnlSmoothingButtonsTablet, "pnlSmoothingButtonsTablet");
			this.pnlSmoothingButtonsTablet.Name = "pnlSmoothingButtonsTablet";
			// 
			// btnNaturalPlusTablet
			// 
			this.btnNaturalPlusTablet.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnNaturalPlusTablet.Appearance.Font")));
			this.btnNaturalPlusTablet.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnNaturalPlusTablet, "btnNaturalPlusTablet");
			this.btnNaturalPlusTablet.Name = "btnNaturalPlusTablet";
			this.btnNaturalPlusTablet.StyleController = this.layMainControl;
			// 
			// chkLightEffectsTablet
			// 
			resources.ApplyResources(this.chkLightEffectsTablet, "chkLightEffectsTablet");
			this.chkLightEffectsTablet.Name = "chkLightEffectsTablet";
			this.chkLightEffectsTablet.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("chkLightEffectsTablet.Properties.Appearance.Font")));
			this.chkLightEffectsTablet.Properties.Appearance.Options.UseFont = true;
			this.chkLightEffectsTablet.Properties.Caption = resources.GetString("chkLightEffectsTablet.Properties.Caption");
			this.chkLightEffectsTablet.StyleController = this.layMainControl;
			// 
			// btnNaturalTablet
			// 
			this.btnNaturalTablet.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnNaturalTablet.Appearance.Font")));
			this.btnNaturalTablet.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnNaturalTablet, "btnNaturalTablet");
			this.btnNaturalTablet.Name = "btnNaturalTablet";
			this.btnNaturalTablet.StyleController = this.layMainControl;
			// 
			// btnLowTablet
			// 
			this.btnLowTablet.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnLowTablet.Appearance.Font")));
			this.btnLowTablet.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnLowTablet, "btnLowTablet");
			this.btnLowTablet.Name = "btnLowTablet";
			this.btnLowTablet.StyleController = this.layMainControl;
			// 
			// btnMidTablet
			// 
			this.btnMidTablet.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnMidTablet.Appearance.Font")));
			this.btnMidTablet.Appearance.Options.UseFont = true;
			this.btnMidTablet.Checked = true;
			resources.ApplyResources(this.btnMidTablet, "btnMidTablet");
			this.btnMidTablet.Name = "btnMidTablet";
			this.btnMidTablet.StyleController = this.layMainControl;
			// 
			// btnMinTablet
			// 
			this.btnMinTablet.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnMinTablet.Appearance.Font")));
			this.btnMinTablet.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnMinTablet, "btnMinTablet");
			this.btnMinTablet.Name = "btnMinTablet";
			this.btnMinTablet.StyleController = this.layMainControl;
			// 
			// lblLightSmoothingTablet
			// 
			this.lblLightSmoothingTablet.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblLightSmoothingTablet.Appearance.Font")));
			resources.ApplyResources(this.lblLightSmoothingTablet, "lblLightSmoothingTablet");
			this.lblLightSmoothingTablet.Name = "lblLightSmoothingTablet";
			// 
			// pnlSmoothingButtons
			// 
			this.pnlSmoothingButtons.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("pnlSmoothingButtons.Appearance.BackColor")));
			this.pnlSmoothingButtons.Appearance.Options.UseBackColor = true;
			this.pnlSmoothingButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlSmoothingButtons.Controls.Add(this.btnNaturalPlus);
			this.pnlSmoothingButtons.Controls.Add(this.chkLightEffects);
			this.pnlSmoothingButtons.Controls.Add(this.btnNatural);
			this.pnlSmoothingButtons.Controls.Add(this.btnLow);
			this.pnlSmoothingButtons.Controls.Add(this.btnMid);
			this.pnlSmoothingButtons.Controls.Add(this.btnMin);
			this.pnlSmoothingButtons.Controls.Add(this.lblLightSmoothing);
			resources.ApplyResources(this.pnlSmoothingButtons, "pnlSmoothingButtons");
			this.pnlSmoothingButtons.Name = "pnlSmoothingButtons";
			// 
			// btnNaturalPlus
			// 
			this.btnNaturalPlus.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnNaturalPlus.Appearance.Font")));
			this.btnNaturalPlus.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnNaturalPlus, "btnNaturalPlus");
			this.btnNaturalPlus.Name = "btnNaturalPlus";
			this.btnNaturalPlus.StyleController = this.layMainControl;
			// 
			// chkLightEffects
			// 
			resources.ApplyResources(this.chkLightEffects, "chkLightEffects");
			this.chkLightEffects.Name = "chkLightEffects";
			this.chkLightEffects.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("chkLightEffects.Properties.Appearance.Font")));
			this.chkLightEffects.Properties.Appearance.Options.UseFont = true;
			this.chkLightEffects.Properties.Caption = resources.GetString("chkLightEffects.Properties.Caption");
			this.chkLightEffects.StyleController = this.layMainControl;
			// 
			// btnNatural
			// 
			this.btnNatural.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnNatural.Appearance.Font")));
			this.btnNatural.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnNatural, "btnNatural");
			this.btnNatural.Name = "btnNatural";
			this.btnNatural.StyleController = this.layMainControl;
			// 
			// btnLow
			// 
			this.btnLow.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnLow.Appearance.Font")));
			this.btnLow.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnLow, "btnLow");
			this.btnLow.Name = "btnLow";
			this.btnLow.StyleController = this.layMainControl;
			// 
			// btnMid
			// 
			this.btnMid.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnMid.Appearance.Font")));
			this.btnMid.Appearance.Options.UseFont = true;
			this.btnMid.Checked = true;
			resources.ApplyResources(this.btnMid, "btnMid");
			this.btnMid.Name = "btnMid";
			this.btnMid.StyleController = this.layMainControl;
			// 
			// btnMin
			// 
			this.btnMin.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("btnMin.Appearance.Font")));
			this.btnMin.Appearance.Options.UseFont = true;
			resources.ApplyResources(this.btnMin, "btnMin");
			this.btnMin.Name = "btnMin";
			this.btnMin.StyleController = this.layMainControl;
			// 
			// lblLightSmoothing
			// 
			this.lblLightSmoothing.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("lblLightSmoothing.Appearance.Font")));
			resources.ApplyResources(this.lblLightSmoothing, "lblLightSmoothing");
			this.lblLightSmoothing.Name = "lblLightSmoothing";
			// 
			// sldSmoothingTM
			// 
			resources.ApplyResources(this.sldSmoothingTM, "sldSmoothingTM");
			this.sldSmoothingTM.Name = "sldSmoothingTM";
			this.sldSmoothingTM.Properties.AllowFocused = false;
			this.sldSmoothingTM.Properties.AutoSize = false;
			this.sldSmoothingTM.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldSmoothingTM.Properties.Minimum = -10;
			this.sldSmoothingTM.Properties.ShowValueToolTip = true;
			this.sldSmoothingTM.Properties.TickFrequency = 10;
			this.sldSmoothingTM.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldSmoothingTM.StyleController = this.layMainControl;
			this.sldSmoothingTM.Value = 10;
			// 
			// chkLight
			// 
			this.chkLight.AutoSizeInLayoutControl = true;
			resources.ApplyResources(this.chkLight, "chkLight");
			this.chkLight.Name = "chkLight";
			this.chkLight.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("chkLight.Properties.Appearance.Font")));
			this.chkLight.Properties.Appearance.Options.UseFont = true;
			this.chkLight.Properties.Caption = resources.GetString("chkLight.Properties.Caption");
			this.chkLight.StyleController = this.layMainControl;
			// 
			// grpMain
			// 
			resources.ApplyResources(this.grpMain, "grpMain");
			this.grpMain.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.grpMain.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.grpSmoothing,
            this.itemSmoothing,
            this.itemLightMode,
            this.itemSmoothingButtonsTablet});
			this.grpMain.Location = new System.Drawing.Point(0, 0);
			this.grpMain.Name = "Root";
			this.grpMain.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.grpMain.Size = new System.Drawing.Size(208, 285);
			this.grpMain.TextVisible = false;
			// 
			// grpSmoothing
			// 
			this.grpSmoothing.AppearanceItemCaption.Font = ((System.Drawing.Font)(resources.GetObject("grpSmoothing.AppearanceItemCaption.Font")));
			this.grpSmoothing.AppearanceItemCaption.Options.UseFont = true;
			resources.ApplyResources(this.grpSmoothing, "grpSmoothing");
			this.grpSmoothing.GroupBordersVisible = false;
			this.grpSmoothing.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemSmoothingButtons});
			this.grpSmoothing.Location = new System.Drawing.Point(0, 0);
			this.grpSmoothing.Name = "grpSmoothing";
			this.grpSmoothing.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.grpSmoothing.Size = new System.Drawing.Size(206, 69);
			this.grpSmoothing.Spacing = new DevExpress.XtraLayout.Utils.Padding(37, 37, 17, 6);
			// 
			// itemSmoothingButtons
			// 
			this.itemSmoothingButtons.Control = this.pnlSmoothingButtons;
			resources.ApplyResources(this.itemSmoothingButtons, "itemSmoothingButtons");
			this.itemSmoothingButtons.Location = new System.Drawing.Point(0, 0);
			this.itemSmoothingButtons.MaxSize = new System.Drawing.Size(213, 69);
			this.itemSmoothingButtons.MinSize = new System.Drawing.Size(186, 69);
			this.itemSmoothingButtons.Name = "itemSmoothingButtons";
			this.itemSmoothingButtons.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemSmoothingButtons.Size = new System.Drawing.Size(206, 69);
			this.itemSmoothingButtons.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemSmoothingButtons.TextSize = new System.Drawing.Size(0, 0);
			this.itemSmoothingButtons.TextVisible = false;
			// 
			// itemLightMode
			// 
			this.itemLightMode.Control = this.chkLight;
			resources.ApplyResources(this.itemLightMode, "itemLightMode");
			this.itemLightMode.FillControlToClientArea = false;
			this.itemLightMode.Location = new System.Drawing.Point(0, 115);
			this.itemLightMode.Name = "itemLightMode";
			this.itemLightMode.Padding = new DevExpress.XtraLayout.Utils.Padding(2, 2, 0, 2);
			this.itemLightMode.Size = new System.Drawing.Size(206, 21);
			this.itemLightMode.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.SupportHorzAlignment;
			this.itemLightMode.Spacing = new DevExpress.XtraLayout.Utils.Padding(2, 0, 0, 0);
			this.itemLightMode.TextSize = new System.Drawing.Size(0, 0);
			this.itemLightMode.TextVisible = false;
			// 
			// itemSmoothingButtonsTablet
			// 
			this.itemSmoothingButtonsTablet.Control = this.pnlSmoothingButtonsTablet;
			this.itemSmoothingButtonsTablet.Location = new System.Drawing.Point(0, 136);
			this.itemSmoothingButtonsTablet.Name = "itemSmoothingButtonsTablet";
			this.itemSmoothingButtonsTablet.Size = new System.Drawing.Size(206, 147);
			this.itemSmoothingButtonsTablet.TextSize = new System.Drawing.Size(0, 0);
			this.itemSmoothingButtonsTablet.TextVisible = false;
			// 
			// itemSmoothing
			// 
			this.itemSmoothing.AppearanceItemCaption.Font = ((System.Drawing.Font)(resources.GetObject("itemSmoothing.AppearanceItemCaption.Font")));
			this.itemSmoothing.AppearanceItemCaption.ForeColor = ((System.Drawing.Color)(resources.GetObject("itemSmoothing.AppearanceItemCaption.ForeColor")));
			this.itemSmoothing.AppearanceItemCaption.Options.UseBorderColor = true;
			this.itemSmoothing.AppearanceItemCaption.Options.UseFont = true;
			this.itemSmoothing.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemSmoothing.CanWait = false;
			this.itemSmoothing.Control = this.sldSmoothingTM;
			resources.ApplyResources(this.itemSmoothing, "itemSmoothing");
			this.itemSmoothing.DefaultValue = 0F;
			this.itemSmoothing.DividingFactor = 1F;
			this.itemSmoothing.IsRealTime = false;
			this.itemSmoothing.Location = new System.Drawing.Point(0, 69);
			this.itemSmoothing.MaxSize = new System.Drawing.Size(184, 46);
			this.itemSmoothing.MinSize = new System.Drawing.Size(184, 46);
			this.itemSmoothing.Name = "itemSmoothing";
			this.itemSmoothing.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 1, 0);
			this.itemSmoothing.Size = new System.Drawing.Size(206, 46);
			this.itemSmoothing.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemSmoothing.TextLocation = DevExpress.Utils.Locations.Right;
			this.itemSmoothing.TextSize = new System.Drawing.Size(116, 14);
			this.itemSmoothing.Value = 10F;
			// 
			// LightSmoothingBox
			// 
			this.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("LightSmoothingBox.Appearance.BackColor")));
			this.Appearance.Options.UseBackColor = true;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.layMainControl);
			this.Name = "LightSmoothingBox";
			((System.ComponentModel.ISupportInitialize)(this.layMainControl)).EndInit();
			this.layMainControl.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pnlSmoothingButtonsTablet)).EndInit();
			this.pnlSmoothingButtonsTablet.ResumeLayout(false);
			this.pnlSmoothingButtonsTablet.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkLightEffectsTablet.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlSmoothingButtons)).EndInit();
			this.pnlSmoothingButtons.ResumeLayout(false);
			this.pnlSmoothingButtons.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.chkLightEffects.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldSmoothingTM.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldSmoothingTM)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.chkLight.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSmoothing)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSmoothingButtons)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightMode)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSmoothingButtonsTablet)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSmoothing)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
