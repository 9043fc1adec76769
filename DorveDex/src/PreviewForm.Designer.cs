using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

using Photomatix.Controls;

namespace DorveDex
{
	public partial class
	PreviewForm : DevExpress.XtraEditors.XtraForm
	{
		/// <summary>
		/// Builds all method setting groups in one scrolling layout; only sliders with
		/// StyleController laySettings share its skin.
		/// </summary>
		private void
		InitializeComponent() {
			DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PreviewForm));
			this.laySettings = new DevExpress.XtraLayout.LayoutControl();
			this.ctrlLightSmoothingDE = new DorveDex.Controls.LightSmoothingBox();
			this.sldMidtonesContrastEF = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldMicroContrastDE = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.pnlHelp = new DevExpress.XtraEditors.PanelControl();
			this.lblHelp = new DevExpress.XtraEditors.LabelControl();
			this.pnlPreset = new DevExpress.XtraEditors.PanelControl();
			this.lblPreset = new DevExpress.XtraEditors.LabelControl();
			this.cbxPresets = new DevExpress.XtraEditors.ComboBoxEdit();
			this.sldBlendingPointEF = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldColorSatEF = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldAccentuationEF = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldShadowsEF = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldLumDE = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldColorSatDE = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldStrengthDE = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldStrengthCO = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldCompressionCO = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldLightingEffectCO = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldMidtoneCO = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldColorSatCO = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldColorTempTC = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldCompressionTC = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldColorSatTC = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldBrightnessTC = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldContrastAdaptTC = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.btnProcess = new DevExpress.XtraEditors.SimpleButton();
			this.pnlPresetButtons = new DevExpress.XtraEditors.PanelControl();
			this.btnDefault = new DevExpress.XtraEditors.CheckButton();
			this.btnBalanced = new DevExpress.XtraEditors.CheckButton();
			this.btnRealistic = new DevExpress.XtraEditors.CheckButton();
			this.btnNatural = new DevExpress.XtraEditors.CheckButton();
			this.btnPainterly = new DevExpress.XtraEditors.CheckButton();
			this.btnVibrant = new DevExpress.XtraEditors.CheckButton();
			this.btnSurreal = new DevExpress.XtraEditors.CheckButton();
			this.btnGrunge = new DevExpress.XtraEditors.CheckButton();
			this.lblMethodLabelDE = new DevExpress.XtraEditors.LabelControl();
			this.lblMethodLabelTC = new DevExpress.XtraEditors.LabelControl();
			this.lblMethodLabelEF = new DevExpress.XtraEditors.LabelControl();
			this.lblMethodLabelCO = new DevExpress.XtraEditors.LabelControl();
			this.lblMethodLabelFI = new DevExpress.XtraEditors.LabelControl();
			this.sldColorSatFI = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldHighlightsFI = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldShadowsFI = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldBrightnessFI = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.LocalContrastFI = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.lblMethodLabelTB = new DevExpress.XtraEditors.LabelControl();
			this.sldStrengthTB = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldLightingTB = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldBrightnessBoostTB = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldBrightnessDE = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldColrSatTB = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.sldBrightnessTB = new DorveDex.Controls.TouchAwareTrackBarControl();
			this.grpMain = new DevExpress.XtraLayout.LayoutControlGroup();
			this.grpPresets = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemMethods = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemPresets = new DevExpress.XtraLayout.LayoutControlItem();
			this.grpSettingsDE = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemMethodLabelDE = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemStrengthDE = new DorveDex.Controls.SliderItem();
			this.itemLumDE = new DorveDex.Controls.SliderItem();
			this.itemMicroContrastDE = new DorveDex.Controls.SliderItem();
			this.itemLightSmoothingDE = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemColorSatDE = new DorveDex.Controls.SliderItem();
			this.itemBrightnessDE = new DorveDex.Controls.SliderItem();
			this.grpSettingsTC = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemMethodLabelTC = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemCompressionTC = new DorveDex.Controls.SliderItem();
			this.itemContrastAdaptTC = new DorveDex.Controls.SliderItem();
			this.itemColorTempTC = new DorveDex.Controls.SliderItem();
			this.emptySpaceItemTC = new DevExpress.XtraLayout.EmptySpaceItem();
			this.itemBrightnessTC = new DorveDex.Controls.SliderItem();
			this.itemColorSatTC = new DorveDex.Controls.SliderItem();
			this.grpSettingsEF = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemMethodLabelEF = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemColorSatFusionEF = new DorveDex.Controls.SliderItem();
			this.itemAccentEF = new DorveDex.Controls.SliderItem();
			this.itemBlendingPointEF = new DorveDex.Controls.SliderItem();
			this.itemSharpnessEF = new DorveDex.Controls.SliderItem();
			this.itemMidtonesContrastEF = new DorveDex.Controls.SliderItem();
			this.emptySpaceItemEF = new DevExpress.XtraLayout.EmptySpaceItem();
			this.grpSettingsCO = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemMethodLabelCO = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemColorSatCO = new DorveDex.Controls.SliderItem();
			this.itemStrengthCO = new DorveDex.Controls.SliderItem();
			this.itemCompressionCO = new DorveDex.Controls.SliderItem();
			this.itemLightingEffectCO = new DorveDex.Controls.SliderItem();
			this.emptySpaceItemCO = new DevExpress.XtraLayout.EmptySpaceItem();
			this.itemMidtoneCO = new DorveDex.Controls.SliderItem();
			this.grpSettingsTB = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemMethodLabelTB = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemStrengthTB = new DorveDex.Controls.SliderItem();
			this.itemLightingTB = new DorveDex.Controls.SliderItem();
			this.itemBrightnessBoostTB = new DorveDex.Controls.SliderItem();
			this.emptySpaceItemTB = new DevExpress.XtraLayout.EmptySpaceItem();
			this.itemColorSatTB = new DorveDex.Controls.SliderItem();
			this.itemBrightnessTB = new DorveDex.Controls.SliderItem();
			this.grpSettingsFI = new DevExpress.XtraLayout.LayoutControlGroup();
			this.itemMethodLabelFI = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemHighlightsFI = new DorveDex.Controls.SliderItem();
			this.itemShadowsFI = new DorveDex.Controls.SliderItem();
			this.itemLocalContrastFI = new DorveDex.Controls.SliderItem();
			this.emptySpaceItemFI = new DevExpress.XtraLayout.EmptySpaceItem();
			this.itemBrightnessFI = new DorveDex.Controls.SliderItem();
			this.itemColorSatFI = new DorveDex.Controls.SliderItem();
			this.itemButtonProcess = new DevExpress.XtraLayout.LayoutControlItem();
			this.itemHelp = new DevExpress.XtraLayout.LayoutControlItem();
			this.emptySpaceBeforeHelp = new DevExpress.XtraLayout.EmptySpaceItem();
			this.pnlSettings = new Photomatix.Controls.KScrollablePanel();
			this.pnlSettingsInner = new System.Windows.Forms.Panel();
			this.layPreview = new DevExpress.XtraLayout.LayoutControl();
			this.grpPreview = new DevExpress.XtraLayout.LayoutControlGroup();
			this.grpImagePreview = new DevExpress.XtraLayout.LayoutControlGroup();
			this.emptyBottom = new DevExpress.XtraLayout.EmptySpaceItem();
			this.emptyTop = new DevExpress.XtraLayout.EmptySpaceItem();
			this.emptyLeft = new DevExpress.XtraLayout.EmptySpaceItem();
			this.emptyRight = new DevExpress.XtraLayout.EmptySpaceItem();
			((System.ComponentModel.ISupportInitialize)(this.laySettings)).BeginInit();
			this.laySettings.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sldMidtonesContrastEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMidtonesContrastEF.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMicroContrastDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMicroContrastDE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlHelp)).BeginInit();
			this.pnlHelp.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlPreset)).BeginInit();
			this.pnlPreset.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbxPresets.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBlendingPointEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBlendingPointEF.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatEF.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldAccentuationEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldAccentuationEF.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsEF.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLumDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLumDE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatDE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthDE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthCO.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionCO.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingEffectCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingEffectCO.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMidtoneCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMidtoneCO.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatCO.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorTempTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorTempTC.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionTC.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatTC.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTC.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldContrastAdaptTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldContrastAdaptTC.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlPresetButtons)).BeginInit();
			this.pnlPresetButtons.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatFI.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldHighlightsFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldHighlightsFI.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsFI.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessFI.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LocalContrastFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.LocalContrastFI.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthTB.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingTB.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessBoostTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessBoostTB.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessDE.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColrSatTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColrSatTB.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTB.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpPresets)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethods)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemPresets)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemStrengthDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLumDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMicroContrastDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightSmoothingDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessDE)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemCompressionTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemContrastAdaptTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorTempTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatTC)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatFusionEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemAccentEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBlendingPointEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSharpnessEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMidtonesContrastEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemEF)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemStrengthCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemCompressionCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightingEffectCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMidtoneCO)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemStrengthTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightingTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessBoostTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessTB)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemHighlightsFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemShadowsFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLocalContrastFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatFI)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemButtonProcess)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.itemHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceBeforeHelp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.layPreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpPreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.grpImagePreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyBottom)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyTop)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyLeft)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyRight)).BeginInit();
			this.SuspendLayout();
			// 
			// laySettings
			// 
			this.laySettings.AllowCustomization = false;
			this.laySettings.AutoScroll = false;
			this.laySettings.Controls.Add(this.ctrlLightSmoothingDE);
			this.laySettings.Controls.Add(this.sldMidtonesContrastEF);
			this.laySettings.Controls.Add(this.sldMicroContrastDE);
			this.laySettings.Controls.Add(this.pnlHelp);
			this.laySettings.Controls.Add(this.pnlPreset);
			this.laySettings.Controls.Add(this.sldBlendingPointEF);
			this.laySettings.Controls.Add(this.sldColorSatEF);
			this.laySettings.Controls.Add(this.sldAccentuationEF);
			this.laySettings.Controls.Add(this.sldShadowsEF);
			this.laySettings.Controls.Add(this.sldLumDE);
			this.laySettings.Controls.Add(this.sldColorSatDE);
			this.laySettings.Controls.Add(this.sldStrengthDE);
			this.laySettings.Controls.Add(this.sldStrengthCO);
			this.laySettings.Controls.Add(this.sldCompressionCO);
			this.laySettings.Controls.Add(this.sldLightingEffectCO);
			this.laySettings.Controls.Add(this.sldMidtoneCO);
			this.laySettings.Controls.Add(this.sldColorSatCO);
			this.laySettings.Controls.Add(this.sldColorTempTC);
			this.laySettings.Controls.Add(this.sldCompressionTC);
			this.laySettings.Controls.Add(this.sldColorSatTC);
			this.laySettings.Controls.Add(this.sldBrightnessTC);
			this.laySettings.Controls.Add(this.sldContrastAdaptTC);
			this.laySettings.Controls.Add(this.btnProcess);
			this.laySettings.Controls.Add(this.pnlPresetButtons);
			this.laySettings.Controls.Add(this.lblMethodLabelDE);
			this.laySettings.Controls.Add(this.lblMethodLabelTC);
			this.laySettings.Controls.Add(this.lblMethodLabelEF);
			this.laySettings.Controls.Add(this.lblMethodLabelCO);
			this.laySettings.Controls.Add(this.lblMethodLabelFI);
			this.laySettings.Controls.Add(this.sldColorSatFI);
			this.laySettings.Controls.Add(this.sldHighlightsFI);
			this.laySettings.Controls.Add(this.sldShadowsFI);
			this.laySettings.Controls.Add(this.sldBrightnessFI);
			this.laySettings.Controls.Add(this.LocalContrastFI);
			this.laySettings.Controls.Add(this.lblMethodLabelTB);
			this.laySettings.Controls.Add(this.sldStrengthTB);
			this.laySettings.Controls.Add(this.sldLightingTB);
			this.laySettings.Controls.Add(this.sldBrightnessBoostTB);
			this.laySettings.Controls.Add(this.sldBrightnessDE);
			this.laySettings.Controls.Add(this.sldColrSatTB);
			this.laySettings.Controls.Add(this.sldBrightnessTB);
			this.laySettings.Dock = System.Windows.Forms.DockStyle.Left;
			this.laySettings.Location = new System.Drawing.Point(0, 0);
			this.laySettings.LookAndFeel.SkinName = "EssentialsFourthSkin";
			this.laySettings.LookAndFeel.UseDefaultLookAndFeel = false;
			this.laySettings.MaximumSize = new System.Drawing.Size(238, 0);
			this.laySettings.MinimumSize = new System.Drawing.Size(238, 0);
			this.laySettings.Name = "laySettings";
			this.laySettings.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new System.Drawing.Rectangle(1159, 307, 1385, 1583);
			this.laySettings.Root = this.grpMain;
			this.laySettings.Size = new System.Drawing.Size(238, 800);
			this.laySettings.TabIndex = 0;
			this.laySettings.Text = "lay";
			// 
			// ctrlLightSmoothingDE
			// 
			this.ctrlLightSmoothingDE.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(67)))), ((int)(((byte)(67)))), ((int)(((byte)(67)))));
			this.ctrlLightSmoothingDE.Appearance.Options.UseBackColor = true;
			this.ctrlLightSmoothingDE.Appearance.Options.UseFont = true;
			this.ctrlLightSmoothingDE.Location = new System.Drawing.Point(7, 449);
			this.ctrlLightSmoothingDE.Margin = new System.Windows.Forms.Padding(0);
			this.ctrlLightSmoothingDE.MaximumSize = new System.Drawing.Size(186, 72);
			this.ctrlLightSmoothingDE.MinimumSize = new System.Drawing.Size(186, 0);
			this.ctrlLightSmoothingDE.Name = "ctrlLightSmoothingDE";
			this.ctrlLightSmoothingDE.Size = new System.Drawing.Size(186, 72);
			this.ctrlLightSmoothingDE.TabIndex = 22;
			// 
			// sldMidtonesContrastEF
			// 
			this.sldMidtonesContrastEF.EditValue = 10;
			this.sldMidtonesContrastEF.Location = new System.Drawing.Point(8, 1395);
			this.sldMidtonesContrastEF.Name = "sldMidtonesContrastEF";
			this.sldMidtonesContrastEF.Properties.AllowFocused = false;
			this.sldMidtonesContrastEF.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldMidtonesContrastEF.Properties.Minimum = -10;
			this.sldMidtonesContrastEF.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldMidtonesContrastEF.Size = new System.Drawing.Size(221, 45);
			this.sldMidtonesContrastEF.StyleController = this.laySettings;
			this.sldMidtonesContrastEF.TabIndex = 20;
			this.sldMidtonesContrastEF.Value = 10;
			// 
			// sldMicroContrastDE
			// 
			this.sldMicroContrastDE.EditValue = 10;
			this.sldMicroContrastDE.Location = new System.Drawing.Point(8, 416);
			this.sldMicroContrastDE.Name = "sldMicroContrastDE";
			this.sldMicroContrastDE.Properties.AllowFocused = false;
			this.sldMicroContrastDE.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldMicroContrastDE.Properties.Minimum = -10;
			this.sldMicroContrastDE.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldMicroContrastDE.Size = new System.Drawing.Size(221, 45);
			this.sldMicroContrastDE.StyleController = this.laySettings;
			this.sldMicroContrastDE.TabIndex = 10;
			this.sldMicroContrastDE.Value = 10;
			// 
			// pnlHelp
			// 
			this.pnlHelp.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pnlHelp.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.pnlHelp.Appearance.Options.UseBackColor = true;
			this.pnlHelp.Controls.Add(this.lblHelp);
			this.pnlHelp.Location = new System.Drawing.Point(7, 2732);
			this.pnlHelp.LookAndFeel.SkinName = "EssentialsSecondarySkin";
			this.pnlHelp.LookAndFeel.UseDefaultLookAndFeel = false;
			this.pnlHelp.Name = "pnlHelp";
			this.pnlHelp.Size = new System.Drawing.Size(191, 112);
			this.pnlHelp.TabIndex = 15;
			// 
			// lblHelp
			// 
			this.lblHelp.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblHelp.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblHelp.Location = new System.Drawing.Point(2, 2);
			this.lblHelp.Name = "lblHelp";
			this.lblHelp.Padding = new System.Windows.Forms.Padding(2, 2, 6, 2);
			this.lblHelp.Size = new System.Drawing.Size(8, 17);
			this.lblHelp.TabIndex = 0;
			// 
			// pnlPreset
			// 
			this.pnlPreset.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pnlPreset.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.pnlPreset.Appearance.Options.UseBackColor = true;
			this.pnlPreset.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlPreset.Controls.Add(this.lblPreset);
			this.pnlPreset.Controls.Add(this.cbxPresets);
			this.pnlPreset.Location = new System.Drawing.Point(9, 143);
			this.pnlPreset.Name = "pnlPreset";
			this.pnlPreset.Size = new System.Drawing.Size(227, 30);
			this.pnlPreset.TabIndex = 15;
			// 
			// lblPreset
			// 
			this.lblPreset.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblPreset.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
			this.lblPreset.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
			this.lblPreset.Location = new System.Drawing.Point(10, 3);
			this.lblPreset.Name = "lblPreset";
			this.lblPreset.Padding = new System.Windows.Forms.Padding(2);
			this.lblPreset.Size = new System.Drawing.Size(49, 18);
			this.lblPreset.TabIndex = 0;
			this.lblPreset.Text = "Custom:";
			// 
			// cbxPresets
			// 
			this.cbxPresets.Location = new System.Drawing.Point(64, 3);
			this.cbxPresets.Name = "cbxPresets";
			serializableAppearanceObject1.Font = new System.Drawing.Font("Tahoma", 8F);
			serializableAppearanceObject1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(225)))), ((int)(((byte)(225)))), ((int)(((byte)(225)))));
			serializableAppearanceObject1.Options.UseFont = true;
			serializableAppearanceObject1.Options.UseForeColor = true;
			serializableAppearanceObject1.Options.UseTextOptions = true;
			serializableAppearanceObject1.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
			this.cbxPresets.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, null, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true)});
			this.cbxPresets.Properties.DropDownRows = 10;
			this.cbxPresets.Properties.HighlightedItemStyle = DevExpress.XtraEditors.HighlightStyle.Standard;
			this.cbxPresets.Properties.LookAndFeel.SkinName = "EssentialsMainSkin";
			this.cbxPresets.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.cbxPresets.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.cbxPresets.Size = new System.Drawing.Size(154, 33);
			this.cbxPresets.TabIndex = 23;
			this.cbxPresets.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this.PresetComboDrawItem);
			// 
			// sldBlendingPointEF
			// 
			this.sldBlendingPointEF.EditValue = 10;
			this.sldBlendingPointEF.Location = new System.Drawing.Point(8, 1209);
			this.sldBlendingPointEF.Name = "sldBlendingPointEF";
			this.sldBlendingPointEF.Properties.AllowFocused = false;
			this.sldBlendingPointEF.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldBlendingPointEF.Properties.Minimum = -10;
			this.sldBlendingPointEF.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldBlendingPointEF.Size = new System.Drawing.Size(221, 45);
			this.sldBlendingPointEF.StyleController = this.laySettings;
			this.sldBlendingPointEF.TabIndex = 12;
			this.sldBlendingPointEF.Value = 10;
			// 
			// sldColorSatEF
			// 
			this.sldColorSatEF.EditValue = 10;
			this.sldColorSatEF.Location = new System.Drawing.Point(8, 1333);
			this.sldColorSatEF.Name = "sldColorSatEF";
			this.sldColorSatEF.Properties.AllowFocused = false;
			this.sldColorSatEF.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldColorSatEF.Properties.Minimum = -10;
			this.sldColorSatEF.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldColorSatEF.Size = new System.Drawing.Size(221, 45);
			this.sldColorSatEF.StyleController = this.laySettings;
			this.sldColorSatEF.TabIndex = 12;
			this.sldColorSatEF.Value = 10;
			// 
			// sldAccentuationEF
			// 
			this.sldAccentuationEF.EditValue = 10;
			this.sldAccentuationEF.Location = new System.Drawing.Point(8, 1147);
			this.sldAccentuationEF.Name = "sldAccentuationEF";
			this.sldAccentuationEF.Properties.AllowFocused = false;
			this.sldAccentuationEF.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldAccentuationEF.Properties.Minimum = -10;
			this.sldAccentuationEF.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldAccentuationEF.Size = new System.Drawing.Size(221, 45);
			this.sldAccentuationEF.StyleController = this.laySettings;
			this.sldAccentuationEF.TabIndex = 11;
			this.sldAccentuationEF.Value = 10;
			// 
			// sldShadowsEF
			// 
			this.sldShadowsEF.EditValue = 10;
			this.sldShadowsEF.Location = new System.Drawing.Point(8, 1271);
			this.sldShadowsEF.Name = "sldShadowsEF";
			this.sldShadowsEF.Properties.AllowFocused = false;
			this.sldShadowsEF.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldShadowsEF.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldShadowsEF.Size = new System.Drawing.Size(221, 45);
			this.sldShadowsEF.StyleController = this.laySettings;
			this.sldShadowsEF.TabIndex = 13;
			this.sldShadowsEF.Value = 10;
			// 
			// sldLumDE
			// 
			this.sldLumDE.EditValue = 10;
			this.sldLumDE.Location = new System.Drawing.Point(8, 354);
			this.sldLumDE.Name = "sldLumDE";
			this.sldLumDE.Properties.AllowFocused = false;
			this.sldLumDE.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldLumDE.Properties.Minimum = -10;
			this.sldLumDE.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldLumDE.Size = new System.Drawing.Size(221, 45);
			this.sldLumDE.StyleController = this.laySettings;
			this.sldLumDE.TabIndex = 8;
			this.sldLumDE.Value = 10;
			// 
			// sldColorSatDE
			// 
			this.sldColorSatDE.EditValue = 44;
			this.sldColorSatDE.Location = new System.Drawing.Point(8, 552);
			this.sldColorSatDE.Name = "sldColorSatDE";
			this.sldColorSatDE.Properties.AllowFocused = false;
			this.sldColorSatDE.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldColorSatDE.Properties.Maximum = 100;
			this.sldColorSatDE.Properties.TickFrequency = 10;
			this.sldColorSatDE.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldColorSatDE.Size = new System.Drawing.Size(221, 45);
			this.sldColorSatDE.StyleController = this.laySettings;
			this.sldColorSatDE.TabIndex = 7;
			this.sldColorSatDE.Value = 44;
			// 
			// sldStrengthDE
			// 
			this.sldStrengthDE.EditValue = 76;
			this.sldStrengthDE.Location = new System.Drawing.Point(8, 292);
			this.sldStrengthDE.Name = "sldStrengthDE";
			this.sldStrengthDE.Properties.AllowFocused = false;
			this.sldStrengthDE.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldStrengthDE.Properties.Maximum = 100;
			this.sldStrengthDE.Properties.TickFrequency = 10;
			this.sldStrengthDE.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldStrengthDE.Size = new System.Drawing.Size(221, 45);
			this.sldStrengthDE.StyleController = this.laySettings;
			this.sldStrengthDE.TabIndex = 6;
			this.sldStrengthDE.Value = 76;
			// 
			// sldStrengthCO
			// 
			this.sldStrengthCO.EditValue = 100;
			this.sldStrengthCO.Location = new System.Drawing.Point(8, 1548);
			this.sldStrengthCO.Name = "sldStrengthCO";
			this.sldStrengthCO.Properties.AllowFocused = false;
			this.sldStrengthCO.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldStrengthCO.Properties.Maximum = 100;
			this.sldStrengthCO.Properties.TickFrequency = 10;
			this.sldStrengthCO.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldStrengthCO.Size = new System.Drawing.Size(221, 45);
			this.sldStrengthCO.StyleController = this.laySettings;
			this.sldStrengthCO.TabIndex = 6;
			this.sldStrengthCO.Value = 100;
			// 
			// sldCompressionCO
			// 
			this.sldCompressionCO.EditValue = 10;
			this.sldCompressionCO.Location = new System.Drawing.Point(8, 1610);
			this.sldCompressionCO.Name = "sldCompressionCO";
			this.sldCompressionCO.Properties.AllowFocused = false;
			this.sldCompressionCO.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldCompressionCO.Properties.Minimum = -10;
			this.sldCompressionCO.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldCompressionCO.Size = new System.Drawing.Size(221, 45);
			this.sldCompressionCO.StyleController = this.laySettings;
			this.sldCompressionCO.TabIndex = 6;
			this.sldCompressionCO.Value = 10;
			// 
			// sldLightingEffectCO
			// 
			this.sldLightingEffectCO.EditValue = 100;
			this.sldLightingEffectCO.Location = new System.Drawing.Point(8, 1672);
			this.sldLightingEffectCO.Name = "sldLightingEffectCO";
			this.sldLightingEffectCO.Properties.AllowFocused = false;
			this.sldLightingEffectCO.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldLightingEffectCO.Properties.Maximum = 100;
			this.sldLightingEffectCO.Properties.TickFrequency = 10;
			this.sldLightingEffectCO.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldLightingEffectCO.Size = new System.Drawing.Size(221, 45);
			this.sldLightingEffectCO.StyleController = this.laySettings;
			this.sldLightingEffectCO.TabIndex = 6;
			this.sldLightingEffectCO.Value = 100;
			// 
			// sldMidtoneCO
			// 
			this.sldMidtoneCO.EditValue = 10;
			this.sldMidtoneCO.Location = new System.Drawing.Point(8, 1796);
			this.sldMidtoneCO.Name = "sldMidtoneCO";
			this.sldMidtoneCO.Properties.AllowFocused = false;
			this.sldMidtoneCO.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldMidtoneCO.Properties.Minimum = -10;
			this.sldMidtoneCO.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldMidtoneCO.Size = new System.Drawing.Size(221, 45);
			this.sldMidtoneCO.StyleController = this.laySettings;
			this.sldMidtoneCO.TabIndex = 6;
			this.sldMidtoneCO.Value = 10;
			// 
			// sldColorSatCO
			// 
			this.sldColorSatCO.EditValue = 10;
			this.sldColorSatCO.Location = new System.Drawing.Point(8, 1734);
			this.sldColorSatCO.Name = "sldColorSatCO";
			this.sldColorSatCO.Properties.AllowFocused = false;
			this.sldColorSatCO.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldColorSatCO.Properties.Minimum = -10;
			this.sldColorSatCO.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldColorSatCO.Size = new System.Drawing.Size(221, 45);
			this.sldColorSatCO.StyleController = this.laySettings;
			this.sldColorSatCO.TabIndex = 6;
			this.sldColorSatCO.Value = 10;
			// 
			// sldColorTempTC
			// 
			this.sldColorTempTC.EditValue = 10;
			this.sldColorTempTC.Location = new System.Drawing.Point(8, 869);
			this.sldColorTempTC.Name = "sldColorTempTC";
			this.sldColorTempTC.Properties.AllowFocused = false;
			this.sldColorTempTC.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldColorTempTC.Properties.Minimum = -10;
			this.sldColorTempTC.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldColorTempTC.Size = new System.Drawing.Size(221, 45);
			this.sldColorTempTC.StyleController = this.laySettings;
			this.sldColorTempTC.TabIndex = 20;
			this.sldColorTempTC.Value = 10;
			// 
			// sldCompressionTC
			// 
			this.sldCompressionTC.EditValue = 10;
			this.sldCompressionTC.Location = new System.Drawing.Point(8, 745);
			this.sldCompressionTC.Name = "sldCompressionTC";
			this.sldCompressionTC.Properties.AllowFocused = false;
			this.sldCompressionTC.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldCompressionTC.Properties.Minimum = -10;
			this.sldCompressionTC.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldCompressionTC.Size = new System.Drawing.Size(221, 45);
			this.sldCompressionTC.StyleController = this.laySettings;
			this.sldCompressionTC.TabIndex = 12;
			this.sldCompressionTC.Value = 10;
			// 
			// sldColorSatTC
			// 
			this.sldColorSatTC.EditValue = 10;
			this.sldColorSatTC.Location = new System.Drawing.Point(8, 931);
			this.sldColorSatTC.Name = "sldColorSatTC";
			this.sldColorSatTC.Properties.AllowFocused = false;
			this.sldColorSatTC.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldColorSatTC.Properties.Minimum = -10;
			this.sldColorSatTC.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldColorSatTC.Size = new System.Drawing.Size(221, 45);
			this.sldColorSatTC.StyleController = this.laySettings;
			this.sldColorSatTC.TabIndex = 12;
			this.sldColorSatTC.Value = 10;
			// 
			// sldBrightnessTC
			// 
			this.sldBrightnessTC.EditValue = 10;
			this.sldBrightnessTC.Location = new System.Drawing.Point(8, 993);
			this.sldBrightnessTC.Name = "sldBrightnessTC";
			this.sldBrightnessTC.Properties.AllowFocused = false;
			this.sldBrightnessTC.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldBrightnessTC.Properties.Minimum = -10;
			this.sldBrightnessTC.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldBrightnessTC.Size = new System.Drawing.Size(221, 45);
			this.sldBrightnessTC.StyleController = this.laySettings;
			this.sldBrightnessTC.TabIndex = 11;
			this.sldBrightnessTC.Value = 10;
			// 
			// sldContrastAdaptTC
			// 
			this.sldContrastAdaptTC.EditValue = 10;
			this.sldContrastAdaptTC.Location = new System.Drawing.Point(8, 807);
			this.sldContrastAdaptTC.Name = "sldContrastAdaptTC";
			this.sldContrastAdaptTC.Properties.AllowFocused = false;
			this.sldContrastAdaptTC.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldContrastAdaptTC.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldContrastAdaptTC.Size = new System.Drawing.Size(221, 45);
			this.sldContrastAdaptTC.StyleController = this.laySettings;
			this.sldContrastAdaptTC.TabIndex = 13;
			this.sldContrastAdaptTC.Value = 10;
			// 
			// btnProcess
			// 
			this.btnProcess.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.btnProcess.Appearance.Font = new System.Drawing.Font("Segoe UI", 14F);
			this.btnProcess.Appearance.ForeColor = System.Drawing.Color.Black;
			this.btnProcess.Appearance.Options.UseFont = true;
			this.btnProcess.Appearance.Options.UseForeColor = true;
			this.btnProcess.Location = new System.Drawing.Point(12, 2688);
			this.btnProcess.MaximumSize = new System.Drawing.Size(213, 34);
			this.btnProcess.MinimumSize = new System.Drawing.Size(213, 34);
			this.btnProcess.Name = "btnProcess";
			this.btnProcess.Size = new System.Drawing.Size(213, 34);
			this.btnProcess.StyleController = this.laySettings;
			this.btnProcess.TabIndex = 14;
			this.btnProcess.Text = "Next: Finish";
			this.btnProcess.Click += new System.EventHandler(this.ProcessButtonClick);
			// 
			// pnlPresetButtons
			// 
			this.pnlPresetButtons.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.pnlPresetButtons.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.pnlPresetButtons.Appearance.Options.UseBackColor = true;
			this.pnlPresetButtons.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlPresetButtons.Controls.Add(this.btnDefault);
			this.pnlPresetButtons.Controls.Add(this.btnBalanced);
			this.pnlPresetButtons.Controls.Add(this.btnRealistic);
			this.pnlPresetButtons.Controls.Add(this.btnNatural);
			this.pnlPresetButtons.Controls.Add(this.btnPainterly);
			this.pnlPresetButtons.Controls.Add(this.btnVibrant);
			this.pnlPresetButtons.Controls.Add(this.btnSurreal);
			this.pnlPresetButtons.Controls.Add(this.btnGrunge);
			this.pnlPresetButtons.Location = new System.Drawing.Point(9, 42);
			this.pnlPresetButtons.Name = "pnlPresetButtons";
			this.pnlPresetButtons.Size = new System.Drawing.Size(257, 101);
			this.pnlPresetButtons.TabIndex = 15;
			// 
			// btnDefault
			// 
			this.btnDefault.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnDefault.Appearance.Options.UseFont = true;
			this.btnDefault.GroupIndex = 2;
			this.btnDefault.Location = new System.Drawing.Point(0, 0);
			this.btnDefault.Name = "btnDefault";
			this.btnDefault.Size = new System.Drawing.Size(108, 22);
			this.btnDefault.StyleController = this.laySettings;
			this.btnDefault.TabIndex = 18;
			this.btnDefault.TabStop = false;
			this.btnDefault.Text = "Detailed";
			// 
			// btnBalanced
			// 
			this.btnBalanced.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnBalanced.Appearance.Options.UseFont = true;
			this.btnBalanced.GroupIndex = 2;
			this.btnBalanced.Location = new System.Drawing.Point(0, 25);
			this.btnBalanced.Name = "btnBalanced";
			this.btnBalanced.Size = new System.Drawing.Size(108, 22);
			this.btnBalanced.StyleController = this.laySettings;
			this.btnBalanced.TabIndex = 18;
			this.btnBalanced.TabStop = false;
			this.btnBalanced.Text = "Balanced";
			// 
			// btnRealistic
			// 
			this.btnRealistic.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnRealistic.Appearance.Options.UseFont = true;
			this.btnRealistic.GroupIndex = 2;
			this.btnRealistic.Location = new System.Drawing.Point(0, additionalXforZoomButtonsInRE);
			this.btnRealistic.Name = "btnRealistic";
			this.btnRealistic.Size = new System.Drawing.Size(108, 22);
			this.btnRealistic.StyleController = this.laySettings;
			this.btnRealistic.TabIndex = 18;
			this.btnRealistic.TabStop = false;
			this.btnRealistic.Text = "Realistic";
			// 
			// btnNatural
			// 
			this.btnNatural.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnNatural.Appearance.Options.UseFont = true;
			this.btnNatural.GroupIndex = 2;
			this.btnNatural.Location = new System.Drawing.Point(0, 75);
			this.btnNatural.Name = "btnNatural";
			this.btnNatural.Size = new System.Drawing.Size(108, 22);
			this.btnNatural.StyleController = this.laySettings;
			this.btnNatural.TabIndex = 18;
			this.btnNatural.TabStop = false;
			this.btnNatural.Text = "Natural";
			// 
			// btnPainterly
			// 
			this.btnPainterly.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnPainterly.Appearance.Options.UseFont = true;
			this.btnPainterly.GroupIndex = 2;
			this.btnPainterly.Location = new System.Drawing.Point(110, 0);
			this.btnPainterly.Name = "btnPainterly";
			this.btnPainterly.Size = new System.Drawing.Size(108, 22);
			this.btnPainterly.StyleController = this.laySettings;
			this.btnPainterly.TabIndex = 18;
			this.btnPainterly.TabStop = false;
			this.btnPainterly.Text = "Painterly";
			// 
			// btnVibrant
			// 
			this.btnVibrant.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnVibrant.Appearance.Options.UseFont = true;
			this.btnVibrant.GroupIndex = 2;
			this.btnVibrant.Location = new System.Drawing.Point(110, 25);
			this.btnVibrant.Name = "btnVibrant";
			this.btnVibrant.Size = new System.Drawing.Size(108, 22);
			this.btnVibrant.StyleController = this.laySettings;
			this.btnVibrant.TabIndex = 18;
			this.btnVibrant.TabStop = false;
			this.btnVibrant.Text = "Vibrant";
			// 
			// btnSurreal
			// 
			this.btnSurreal.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnSurreal.Appearance.Options.UseFont = true;
			this.btnSurreal.GroupIndex = 2;
			this.btnSurreal.Location = new System.Drawing.Point(110, additionalXforZoomButtonsInRE);
			this.btnSurreal.Name = "btnSurreal";
			this.btnSurreal.Size = new System.Drawing.Size(108, 22);
			this.btnSurreal.StyleController = this.laySettings;
			this.btnSurreal.TabIndex = 18;
			this.btnSurreal.TabStop = false;
			this.btnSurreal.Text = "Surreal";
			// 
			// btnGrunge
			// 
			this.btnGrunge.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
			this.btnGrunge.Appearance.Options.UseFont = true;
			this.btnGrunge.GroupIndex = 2;
			this.btnGrunge.Location = new System.Drawing.Point(110, 75);
			this.btnGrunge.Name = "btnGrunge";
			this.btnGrunge.Size = new System.Drawing.Size(108, 22);
			this.btnGrunge.StyleController = this.laySettings;
			this.btnGrunge.TabIndex = 18;
			this.btnGrunge.TabStop = false;
			this.btnGrunge.Text = "Grunge";
			// 
			// lblMethodLabelDE
			// 
			this.lblMethodLabelDE.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblMethodLabelDE.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
			this.lblMethodLabelDE.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
			this.lblMethodLabelDE.Location = new System.Drawing.Point(8, 245);
			this.lblMethodLabelDE.Name = "lblMethodLabelDE";
			this.lblMethodLabelDE.Size = new System.Drawing.Size(203, 12);
			this.lblMethodLabelDE.StyleController = this.laySettings;
			this.lblMethodLabelDE.TabIndex = 0;
			this.lblMethodLabelDE.Text = "Details Enhancer";
			// 
			// lblMethodLabelTC
			// 
			this.lblMethodLabelTC.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblMethodLabelTC.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
			this.lblMethodLabelTC.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
			this.lblMethodLabelTC.Location = new System.Drawing.Point(8, 698);
			this.lblMethodLabelTC.Name = "lblMethodLabelTC";
			this.lblMethodLabelTC.Size = new System.Drawing.Size(203, 14);
			this.lblMethodLabelTC.StyleController = this.laySettings;
			this.lblMethodLabelTC.TabIndex = 0;
			this.lblMethodLabelTC.Text = "Tone Compressor";
			// 
			// lblMethodLabelEF
			// 
			this.lblMethodLabelEF.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblMethodLabelEF.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
			this.lblMethodLabelEF.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
			this.lblMethodLabelEF.Location = new System.Drawing.Point(8, 1100);
			this.lblMethodLabelEF.Name = "lblMethodLabelEF";
			this.lblMethodLabelEF.Size = new System.Drawing.Size(203, 13);
			this.lblMethodLabelEF.StyleController = this.laySettings;
			this.lblMethodLabelEF.TabIndex = 0;
			this.lblMethodLabelEF.Text = "Fusion/Natural";
			// 
			// lblMethodLabelCO
			// 
			this.lblMethodLabelCO.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblMethodLabelCO.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
			this.lblMethodLabelCO.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
			this.lblMethodLabelCO.Location = new System.Drawing.Point(8, 1501);
			this.lblMethodLabelCO.Name = "lblMethodLabelCO";
			this.lblMethodLabelCO.Size = new System.Drawing.Size(203, 14);
			this.lblMethodLabelCO.StyleController = this.laySettings;
			this.lblMethodLabelCO.TabIndex = 0;
			this.lblMethodLabelCO.Text = "Contrast Optimizer";
			// 
			// lblMethodLabelFI
			// 
			this.lblMethodLabelFI.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblMethodLabelFI.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
			this.lblMethodLabelFI.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
			this.lblMethodLabelFI.Location = new System.Drawing.Point(8, 2304);
			this.lblMethodLabelFI.Name = "lblMethodLabelFI";
			this.lblMethodLabelFI.Size = new System.Drawing.Size(203, 14);
			this.lblMethodLabelFI.StyleController = this.laySettings;
			this.lblMethodLabelFI.TabIndex = 0;
			this.lblMethodLabelFI.Text = "Fusion/Interior";
			// 
			// sldColorSatFI
			// 
			this.sldColorSatFI.EditValue = 10;
			this.sldColorSatFI.Location = new System.Drawing.Point(8, 2537);
			this.sldColorSatFI.Name = "sldColorSatFI";
			this.sldColorSatFI.Properties.AllowFocused = false;
			this.sldColorSatFI.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldColorSatFI.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldColorSatFI.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldColorSatFI.Properties.Minimum = -10;
			this.sldColorSatFI.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldColorSatFI.Size = new System.Drawing.Size(221, 45);
			this.sldColorSatFI.StyleController = this.laySettings;
			this.sldColorSatFI.TabIndex = 12;
			this.sldColorSatFI.Value = 10;
			// 
			// sldHighlightsFI
			// 
			this.sldHighlightsFI.EditValue = -4;
			this.sldHighlightsFI.Location = new System.Drawing.Point(8, 2351);
			this.sldHighlightsFI.Name = "sldHighlightsFI";
			this.sldHighlightsFI.Properties.AllowFocused = false;
			this.sldHighlightsFI.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldHighlightsFI.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldHighlightsFI.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldHighlightsFI.Properties.Minimum = -10;
			this.sldHighlightsFI.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldHighlightsFI.Size = new System.Drawing.Size(221, 45);
			this.sldHighlightsFI.StyleController = this.laySettings;
			this.sldHighlightsFI.TabIndex = 11;
			this.sldHighlightsFI.Value = -4;
			// 
			// sldShadowsFI
			// 
			this.sldShadowsFI.EditValue = 10;
			this.sldShadowsFI.Location = new System.Drawing.Point(8, 2413);
			this.sldShadowsFI.Name = "sldShadowsFI";
			this.sldShadowsFI.Properties.AllowFocused = false;
			this.sldShadowsFI.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldShadowsFI.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldShadowsFI.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldShadowsFI.Properties.Minimum = -10;
			this.sldShadowsFI.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldShadowsFI.Size = new System.Drawing.Size(221, 45);
			this.sldShadowsFI.StyleController = this.laySettings;
			this.sldShadowsFI.TabIndex = 12;
			this.sldShadowsFI.Value = 10;
			// 
			// sldBrightnessFI
			// 
			this.sldBrightnessFI.EditValue = 10;
			this.sldBrightnessFI.Location = new System.Drawing.Point(8, 2599);
			this.sldBrightnessFI.Name = "sldBrightnessFI";
			this.sldBrightnessFI.Properties.AllowFocused = false;
			this.sldBrightnessFI.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldBrightnessFI.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldBrightnessFI.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldBrightnessFI.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldBrightnessFI.Size = new System.Drawing.Size(221, 45);
			this.sldBrightnessFI.StyleController = this.laySettings;
			this.sldBrightnessFI.TabIndex = 13;
			this.sldBrightnessFI.Value = 10;
			// 
			// LocalContrastFI
			// 
			this.LocalContrastFI.EditValue = 10;
			this.LocalContrastFI.Location = new System.Drawing.Point(8, 2475);
			this.LocalContrastFI.Name = "LocalContrastFI";
			this.LocalContrastFI.Properties.AllowFocused = false;
			this.LocalContrastFI.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.LocalContrastFI.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.LocalContrastFI.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.LocalContrastFI.Properties.Minimum = -10;
			this.LocalContrastFI.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.LocalContrastFI.Size = new System.Drawing.Size(221, 45);
			this.LocalContrastFI.StyleController = this.laySettings;
			this.LocalContrastFI.TabIndex = 20;
			this.LocalContrastFI.Value = 10;
			// 
			// lblMethodLabelTB
			// 
			this.lblMethodLabelTB.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.lblMethodLabelTB.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Italic);
			this.lblMethodLabelTB.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(191)))), ((int)(((byte)(191)))), ((int)(((byte)(191)))));
			this.lblMethodLabelTB.Location = new System.Drawing.Point(8, 1902);
			this.lblMethodLabelTB.Name = "lblMethodLabelTB";
			this.lblMethodLabelTB.Size = new System.Drawing.Size(203, 14);
			this.lblMethodLabelTB.StyleController = this.laySettings;
			this.lblMethodLabelTB.TabIndex = 0;
			this.lblMethodLabelTB.Text = "Tone Balancer";
			// 
			// sldStrengthTB
			// 
			this.sldStrengthTB.EditValue = 62;
			this.sldStrengthTB.Location = new System.Drawing.Point(8, 1949);
			this.sldStrengthTB.Name = "sldStrengthTB";
			this.sldStrengthTB.Properties.AllowFocused = false;
			this.sldStrengthTB.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldStrengthTB.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldStrengthTB.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldStrengthTB.Properties.Maximum = 100;
			this.sldStrengthTB.Properties.TickFrequency = 10;
			this.sldStrengthTB.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldStrengthTB.Size = new System.Drawing.Size(221, 45);
			this.sldStrengthTB.StyleController = this.laySettings;
			this.sldStrengthTB.TabIndex = 6;
			this.sldStrengthTB.Value = 62;
			// 
			// sldLightingTB
			// 
			this.sldLightingTB.EditValue = 10;
			this.sldLightingTB.Location = new System.Drawing.Point(8, 2011);
			this.sldLightingTB.Name = "sldLightingTB";
			this.sldLightingTB.Properties.AllowFocused = false;
			this.sldLightingTB.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldLightingTB.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldLightingTB.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldLightingTB.Properties.Minimum = -10;
			this.sldLightingTB.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldLightingTB.Size = new System.Drawing.Size(221, 45);
			this.sldLightingTB.StyleController = this.laySettings;
			this.sldLightingTB.TabIndex = 6;
			this.sldLightingTB.Value = 10;
			// 
			// sldBrightnessBoostTB
			// 
			this.sldBrightnessBoostTB.EditValue = 100;
			this.sldBrightnessBoostTB.Location = new System.Drawing.Point(8, 2073);
			this.sldBrightnessBoostTB.Name = "sldBrightnessBoostTB";
			this.sldBrightnessBoostTB.Properties.AllowFocused = false;
			this.sldBrightnessBoostTB.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldBrightnessBoostTB.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldBrightnessBoostTB.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldBrightnessBoostTB.Properties.Maximum = 100;
			this.sldBrightnessBoostTB.Properties.TickFrequency = 10;
			this.sldBrightnessBoostTB.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldBrightnessBoostTB.Size = new System.Drawing.Size(221, 45);
			this.sldBrightnessBoostTB.StyleController = this.laySettings;
			this.sldBrightnessBoostTB.TabIndex = 6;
			this.sldBrightnessBoostTB.Value = 100;
			// 
			// sldBrightnessDE
			// 
			this.sldBrightnessDE.EditValue = 51;
			this.sldBrightnessDE.Location = new System.Drawing.Point(8, 614);
			this.sldBrightnessDE.Name = "sldBrightnessDE";
			this.sldBrightnessDE.Properties.AllowFocused = false;
			this.sldBrightnessDE.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldBrightnessDE.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldBrightnessDE.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldBrightnessDE.Properties.Maximum = 100;
			this.sldBrightnessDE.Properties.TickFrequency = 10;
			this.sldBrightnessDE.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldBrightnessDE.Size = new System.Drawing.Size(221, 45);
			this.sldBrightnessDE.StyleController = this.laySettings;
			this.sldBrightnessDE.TabIndex = 7;
			this.sldBrightnessDE.Value = 51;
			// 
			// sldColrSatTB
			// 
			this.sldColrSatTB.EditValue = 44;
			this.sldColrSatTB.Location = new System.Drawing.Point(8, 2135);
			this.sldColrSatTB.Name = "sldColrSatTB";
			this.sldColrSatTB.Properties.AllowFocused = false;
			this.sldColrSatTB.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldColrSatTB.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldColrSatTB.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldColrSatTB.Properties.Maximum = 100;
			this.sldColrSatTB.Properties.TickFrequency = 10;
			this.sldColrSatTB.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldColrSatTB.Size = new System.Drawing.Size(218, 45);
			this.sldColrSatTB.StyleController = this.laySettings;
			this.sldColrSatTB.TabIndex = 7;
			this.sldColrSatTB.Value = 44;
			// 
			// sldBrightnessTB
			// 
			this.sldBrightnessTB.EditValue = 51;
			this.sldBrightnessTB.Location = new System.Drawing.Point(8, 2197);
			this.sldBrightnessTB.Name = "sldBrightnessTB";
			this.sldBrightnessTB.Properties.AllowFocused = false;
			this.sldBrightnessTB.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Buffered;
			this.sldBrightnessTB.Properties.LabelAppearance.Options.UseTextOptions = true;
			this.sldBrightnessTB.Properties.LabelAppearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.sldBrightnessTB.Properties.Maximum = 100;
			this.sldBrightnessTB.Properties.TickFrequency = 10;
			this.sldBrightnessTB.Properties.TickStyle = System.Windows.Forms.TickStyle.None;
			this.sldBrightnessTB.Size = new System.Drawing.Size(218, 45);
			this.sldBrightnessTB.StyleController = this.laySettings;
			this.sldBrightnessTB.TabIndex = 7;
			this.sldBrightnessTB.Value = 51;
			// 
			// grpMain
			// 
			this.grpMain.AppearanceGroup.Options.UseTextOptions = true;
			this.grpMain.AppearanceGroup.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.grpMain.CustomizationFormText = "Presets";
			this.grpMain.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.grpMain.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.grpPresets,
            this.grpSettingsDE,
            this.grpSettingsTC,
            this.grpSettingsEF,
            this.grpSettingsCO,
            this.grpSettingsTB,
            this.grpSettingsFI,
            this.itemButtonProcess,
            this.itemHelp,
            this.emptySpaceBeforeHelp});
			this.grpMain.Location = new System.Drawing.Point(0, 0);
			this.grpMain.Name = "Root";
			this.grpMain.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 6);
			this.grpMain.Size = new System.Drawing.Size(238, 2859);
			this.grpMain.TextVisible = false;
			// 
			// grpPresets
			// 
			this.grpPresets.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.grpPresets.AppearanceGroup.Options.UseFont = true;
			this.grpPresets.CustomizationFormText = "grpPresets";
			this.grpPresets.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemMethods,
            this.itemPresets});
			this.grpPresets.Location = new System.Drawing.Point(0, 0);
			this.grpPresets.Name = "grpPresets";
			this.grpPresets.Padding = new DevExpress.XtraLayout.Utils.Padding(7, 0, 6, 5);
			this.grpPresets.Size = new System.Drawing.Size(236, 212);
			this.grpPresets.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 36);
			this.grpPresets.Text = "PRESETS";
			// 
			// itemMethods
			// 
			this.itemMethods.Control = this.pnlPresetButtons;
			this.itemMethods.CustomizationFormText = "itemMethods";
			this.itemMethods.FillControlToClientArea = false;
			this.itemMethods.Location = new System.Drawing.Point(0, 0);
			this.itemMethods.MinSize = new System.Drawing.Size(227, 104);
			this.itemMethods.Name = "itemMethods";
			this.itemMethods.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 2, 0);
			this.itemMethods.Size = new System.Drawing.Size(227, 104);
			this.itemMethods.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemMethods.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, -30, 1, 0);
			this.itemMethods.TextSize = new System.Drawing.Size(0, 0);
			this.itemMethods.TextVisible = false;
			// 
			// itemPresets
			// 
			this.itemPresets.Control = this.pnlPreset;
			this.itemPresets.CustomizationFormText = "itemPresets";
			this.itemPresets.FillControlToClientArea = false;
			this.itemPresets.Location = new System.Drawing.Point(0, 104);
			this.itemPresets.MaxSize = new System.Drawing.Size(230, 30);
			this.itemPresets.MinSize = new System.Drawing.Size(200, 30);
			this.itemPresets.Name = "itemPresets";
			this.itemPresets.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemPresets.ShowInCustomizationForm = false;
			this.itemPresets.Size = new System.Drawing.Size(227, 30);
			this.itemPresets.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemPresets.TextSize = new System.Drawing.Size(0, 0);
			this.itemPresets.TextVisible = false;
			// 
			// grpSettingsDE
			// 
			this.grpSettingsDE.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.grpSettingsDE.AppearanceGroup.Options.UseBorderColor = true;
			this.grpSettingsDE.AppearanceGroup.Options.UseFont = true;
			this.grpSettingsDE.AppearanceGroup.Options.UseTextOptions = true;
			this.grpSettingsDE.AppearanceGroup.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.grpSettingsDE.AppearanceGroup.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Bottom;
			this.grpSettingsDE.AppearanceItemCaption.BorderColor = System.Drawing.Color.Red;
			this.grpSettingsDE.AppearanceItemCaption.Options.UseBorderColor = true;
			this.grpSettingsDE.CustomizationFormText = "grpSettingsDE";
			this.grpSettingsDE.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemMethodLabelDE,
            this.itemStrengthDE,
            this.itemLumDE,
            this.itemMicroContrastDE,
            this.itemLightSmoothingDE,
            this.itemColorSatDE,
            this.itemBrightnessDE});
			this.grpSettingsDE.Location = new System.Drawing.Point(0, 212);
			this.grpSettingsDE.Name = "grpSettingsDE";
			this.grpSettingsDE.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 4, 0, 9);
			this.grpSettingsDE.Size = new System.Drawing.Size(236, 454);
			this.grpSettingsDE.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.grpSettingsDE.Text = "SETTINGS";
			// 
			// itemMethodLabelDE
			// 
			this.itemMethodLabelDE.Control = this.lblMethodLabelDE;
			this.itemMethodLabelDE.CustomizationFormText = "itemMethodLabelDE";
			this.itemMethodLabelDE.Location = new System.Drawing.Point(0, 0);
			this.itemMethodLabelDE.MaxSize = new System.Drawing.Size(203, 30);
			this.itemMethodLabelDE.MinSize = new System.Drawing.Size(186, 30);
			this.itemMethodLabelDE.Name = "itemMethodLabelDE";
			this.itemMethodLabelDE.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 18);
			this.itemMethodLabelDE.Size = new System.Drawing.Size(224, 30);
			this.itemMethodLabelDE.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemMethodLabelDE.TextSize = new System.Drawing.Size(0, 0);
			this.itemMethodLabelDE.TextVisible = false;
			// 
			// itemStrengthDE
			// 
			this.itemStrengthDE.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemStrengthDE.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemStrengthDE.AppearanceItemCaption.Options.UseFont = true;
			this.itemStrengthDE.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemStrengthDE.CanWait = true;
			this.itemStrengthDE.Control = this.sldStrengthDE;
			this.itemStrengthDE.CustomizationFormText = "itemStrengthDE";
			this.itemStrengthDE.DefaultValue = 0F;
			this.itemStrengthDE.DividingFactor = 1F;
			this.itemStrengthDE.IsRealTime = false;
			this.itemStrengthDE.Location = new System.Drawing.Point(0, 30);
			this.itemStrengthDE.Name = "itemStrengthDE";
			this.itemStrengthDE.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 3, 0, 0);
			this.itemStrengthDE.Size = new System.Drawing.Size(224, 62);
			this.itemStrengthDE.Text = "Strength";
			this.itemStrengthDE.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemStrengthDE.TextSize = new System.Drawing.Size(110, 14);
			this.itemStrengthDE.Value = 76F;
			// 
			// itemLumDE
			// 
			this.itemLumDE.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemLumDE.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemLumDE.AppearanceItemCaption.Options.UseFont = true;
			this.itemLumDE.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemLumDE.CanWait = false;
			this.itemLumDE.Control = this.sldLumDE;
			this.itemLumDE.CustomizationFormText = "itemLumDE";
			this.itemLumDE.DefaultValue = 0F;
			this.itemLumDE.DividingFactor = 1F;
			this.itemLumDE.IsRealTime = false;
			this.itemLumDE.Location = new System.Drawing.Point(0, 92);
			this.itemLumDE.Name = "itemLumDE";
			this.itemLumDE.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 3, 0, 0);
			this.itemLumDE.Size = new System.Drawing.Size(224, 62);
			this.itemLumDE.Text = "Tone Compression";
			this.itemLumDE.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemLumDE.TextSize = new System.Drawing.Size(110, 14);
			this.itemLumDE.Value = 10F;
			// 
			// itemMicroContrastDE
			// 
			this.itemMicroContrastDE.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemMicroContrastDE.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemMicroContrastDE.AppearanceItemCaption.Options.UseFont = true;
			this.itemMicroContrastDE.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemMicroContrastDE.CanWait = false;
			this.itemMicroContrastDE.Control = this.sldMicroContrastDE;
			this.itemMicroContrastDE.CustomizationFormText = "itemMicroContrastDE";
			this.itemMicroContrastDE.DefaultValue = 0F;
			this.itemMicroContrastDE.DividingFactor = 1F;
			this.itemMicroContrastDE.IsRealTime = false;
			this.itemMicroContrastDE.Location = new System.Drawing.Point(0, 154);
			this.itemMicroContrastDE.Name = "itemMicroContrastDE";
			this.itemMicroContrastDE.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 3, 0, 0);
			this.itemMicroContrastDE.Size = new System.Drawing.Size(224, 62);
			this.itemMicroContrastDE.Text = "Detail Contrast";
			this.itemMicroContrastDE.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemMicroContrastDE.TextSize = new System.Drawing.Size(110, 14);
			this.itemMicroContrastDE.Value = 10F;
			// 
			// itemLightSmoothingDE
			// 
			this.itemLightSmoothingDE.Control = this.ctrlLightSmoothingDE;
			this.itemLightSmoothingDE.CustomizationFormText = "itemLightSmoothingDE";
			this.itemLightSmoothingDE.Location = new System.Drawing.Point(0, 216);
			this.itemLightSmoothingDE.MaxSize = new System.Drawing.Size(224, 74);
			this.itemLightSmoothingDE.MinSize = new System.Drawing.Size(224, 74);
			this.itemLightSmoothingDE.Name = "itemLightSmoothingDE";
			this.itemLightSmoothingDE.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemLightSmoothingDE.Size = new System.Drawing.Size(224, 74);
			this.itemLightSmoothingDE.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemLightSmoothingDE.Spacing = new DevExpress.XtraLayout.Utils.Padding(-1, -4, -12, 0);
			this.itemLightSmoothingDE.TextSize = new System.Drawing.Size(0, 0);
			this.itemLightSmoothingDE.TextVisible = false;
			// 
			// itemColorSatDE
			// 
			this.itemColorSatDE.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemColorSatDE.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemColorSatDE.AppearanceItemCaption.Options.UseFont = true;
			this.itemColorSatDE.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemColorSatDE.CanWait = true;
			this.itemColorSatDE.Control = this.sldColorSatDE;
			this.itemColorSatDE.CustomizationFormText = "itemColorSatDE";
			this.itemColorSatDE.DefaultValue = 0F;
			this.itemColorSatDE.DividingFactor = 1F;
			this.itemColorSatDE.IsRealTime = false;
			this.itemColorSatDE.Location = new System.Drawing.Point(0, 290);
			this.itemColorSatDE.Name = "itemColorSatDE";
			this.itemColorSatDE.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 3, 0, 0);
			this.itemColorSatDE.Size = new System.Drawing.Size(224, 62);
			this.itemColorSatDE.Text = "Color Saturation";
			this.itemColorSatDE.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemColorSatDE.TextSize = new System.Drawing.Size(110, 14);
			this.itemColorSatDE.Value = 44F;
			// 
			// itemBrightnessDE
			// 
			this.itemBrightnessDE.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemBrightnessDE.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemBrightnessDE.AppearanceItemCaption.Options.UseFont = true;
			this.itemBrightnessDE.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemBrightnessDE.Control = this.sldBrightnessDE;
			this.itemBrightnessDE.CustomizationFormText = "itemBrightnessDE";
			this.itemBrightnessDE.Location = new System.Drawing.Point(0, 352);
			this.itemBrightnessDE.Name = "itemBrightnessDE";
			this.itemBrightnessDE.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 3, 0, 0);
			this.itemBrightnessDE.Size = new System.Drawing.Size(224, 62);
			this.itemBrightnessDE.Text = "Brightness";
			this.itemBrightnessDE.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemBrightnessDE.TextSize = new System.Drawing.Size(110, 14);
			// 
			// grpSettingsTC
			// 
			this.grpSettingsTC.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.grpSettingsTC.AppearanceGroup.Options.UseFont = true;
			this.grpSettingsTC.CustomizationFormText = "grpSettingsTC";
			this.grpSettingsTC.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemMethodLabelTC,
            this.itemCompressionTC,
            this.itemContrastAdaptTC,
            this.itemColorTempTC,
            this.emptySpaceItemTC,
            this.itemBrightnessTC,
            this.itemColorSatTC});
			this.grpSettingsTC.Location = new System.Drawing.Point(0, 666);
			this.grpSettingsTC.Name = "grpSettingsTC";
			this.grpSettingsTC.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 7, 0, 61);
			this.grpSettingsTC.Size = new System.Drawing.Size(236, 403);
			this.grpSettingsTC.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, -1, 0);
			this.grpSettingsTC.Text = "SETTINGS";
			// 
			// itemMethodLabelTC
			// 
			this.itemMethodLabelTC.Control = this.lblMethodLabelTC;
			this.itemMethodLabelTC.CustomizationFormText = "itemMethodLabelTC";
			this.itemMethodLabelTC.Location = new System.Drawing.Point(0, 0);
			this.itemMethodLabelTC.MaxSize = new System.Drawing.Size(203, 30);
			this.itemMethodLabelTC.MinSize = new System.Drawing.Size(186, 30);
			this.itemMethodLabelTC.Name = "itemMethodLabelTC";
			this.itemMethodLabelTC.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 16);
			this.itemMethodLabelTC.Size = new System.Drawing.Size(221, 30);
			this.itemMethodLabelTC.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemMethodLabelTC.TextSize = new System.Drawing.Size(0, 0);
			this.itemMethodLabelTC.TextVisible = false;
			// 
			// itemCompressionTC
			// 
			this.itemCompressionTC.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemCompressionTC.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemCompressionTC.AppearanceItemCaption.Options.UseFont = true;
			this.itemCompressionTC.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemCompressionTC.CanWait = false;
			this.itemCompressionTC.Control = this.sldCompressionTC;
			this.itemCompressionTC.CustomizationFormText = "itemCompressionTC";
			this.itemCompressionTC.DefaultValue = 0F;
			this.itemCompressionTC.DividingFactor = 1F;
			this.itemCompressionTC.IsRealTime = false;
			this.itemCompressionTC.Location = new System.Drawing.Point(0, 30);
			this.itemCompressionTC.Name = "itemCompressionTC";
			this.itemCompressionTC.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemCompressionTC.Size = new System.Drawing.Size(221, 62);
			this.itemCompressionTC.Text = "Compression";
			this.itemCompressionTC.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemCompressionTC.TextSize = new System.Drawing.Size(110, 14);
			this.itemCompressionTC.Value = 10F;
			// 
			// itemContrastAdaptTC
			// 
			this.itemContrastAdaptTC.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemContrastAdaptTC.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemContrastAdaptTC.AppearanceItemCaption.Options.UseFont = true;
			this.itemContrastAdaptTC.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemContrastAdaptTC.CanWait = false;
			this.itemContrastAdaptTC.Control = this.sldContrastAdaptTC;
			this.itemContrastAdaptTC.CustomizationFormText = "itemContrastAdaptTC";
			this.itemContrastAdaptTC.DefaultValue = 0F;
			this.itemContrastAdaptTC.DividingFactor = 1F;
			this.itemContrastAdaptTC.IsRealTime = false;
			this.itemContrastAdaptTC.Location = new System.Drawing.Point(0, 92);
			this.itemContrastAdaptTC.Name = "itemContrastAdaptTC";
			this.itemContrastAdaptTC.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemContrastAdaptTC.Size = new System.Drawing.Size(221, 62);
			this.itemContrastAdaptTC.Text = "Contrast Adaptation";
			this.itemContrastAdaptTC.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemContrastAdaptTC.TextSize = new System.Drawing.Size(110, 14);
			this.itemContrastAdaptTC.Value = 10F;
			// 
			// itemColorTempTC
			// 
			this.itemColorTempTC.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemColorTempTC.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemColorTempTC.AppearanceItemCaption.Options.UseFont = true;
			this.itemColorTempTC.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemColorTempTC.CanWait = false;
			this.itemColorTempTC.Control = this.sldColorTempTC;
			this.itemColorTempTC.CustomizationFormText = "itemColorTempTC";
			this.itemColorTempTC.DefaultValue = 0F;
			this.itemColorTempTC.DividingFactor = 1F;
			this.itemColorTempTC.IsRealTime = false;
			this.itemColorTempTC.Location = new System.Drawing.Point(0, 154);
			this.itemColorTempTC.Name = "itemColorTempTC";
			this.itemColorTempTC.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemColorTempTC.Size = new System.Drawing.Size(221, 62);
			this.itemColorTempTC.Text = "Color Temperature";
			this.itemColorTempTC.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemColorTempTC.TextSize = new System.Drawing.Size(110, 14);
			this.itemColorTempTC.Value = 10F;
			// 
			// emptySpaceItemTC
			// 
			this.emptySpaceItemTC.AllowHotTrack = false;
			this.emptySpaceItemTC.CustomizationFormText = "emptySpaceItemTC";
			this.emptySpaceItemTC.Location = new System.Drawing.Point(0, 340);
			this.emptySpaceItemTC.MaxSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemTC.MinSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemTC.Name = "emptySpaceItemTC";
			this.emptySpaceItemTC.Size = new System.Drawing.Size(221, 22);
			this.emptySpaceItemTC.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.emptySpaceItemTC.TextSize = new System.Drawing.Size(0, 0);
			// 
			// itemBrightnessTC
			// 
			this.itemBrightnessTC.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemBrightnessTC.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemBrightnessTC.AppearanceItemCaption.Options.UseFont = true;
			this.itemBrightnessTC.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemBrightnessTC.CanWait = false;
			this.itemBrightnessTC.Control = this.sldBrightnessTC;
			this.itemBrightnessTC.CustomizationFormText = "itemBrightnessTC";
			this.itemBrightnessTC.DefaultValue = 0F;
			this.itemBrightnessTC.DividingFactor = 1F;
			this.itemBrightnessTC.IsRealTime = false;
			this.itemBrightnessTC.Location = new System.Drawing.Point(0, 278);
			this.itemBrightnessTC.Name = "itemBrightnessTC";
			this.itemBrightnessTC.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemBrightnessTC.Size = new System.Drawing.Size(221, 62);
			this.itemBrightnessTC.Text = "Brightness";
			this.itemBrightnessTC.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemBrightnessTC.TextSize = new System.Drawing.Size(110, 14);
			this.itemBrightnessTC.Value = 10F;
			// 
			// itemColorSatTC
			// 
			this.itemColorSatTC.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemColorSatTC.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemColorSatTC.AppearanceItemCaption.Options.UseFont = true;
			this.itemColorSatTC.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemColorSatTC.CanWait = false;
			this.itemColorSatTC.Control = this.sldColorSatTC;
			this.itemColorSatTC.CustomizationFormText = "itemColorSatTC";
			this.itemColorSatTC.DefaultValue = 0F;
			this.itemColorSatTC.DividingFactor = 1F;
			this.itemColorSatTC.IsRealTime = false;
			this.itemColorSatTC.Location = new System.Drawing.Point(0, 216);
			this.itemColorSatTC.Name = "itemColorSatTC";
			this.itemColorSatTC.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemColorSatTC.Size = new System.Drawing.Size(221, 62);
			this.itemColorSatTC.Text = "Color Saturation";
			this.itemColorSatTC.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemColorSatTC.TextSize = new System.Drawing.Size(110, 14);
			this.itemColorSatTC.Value = 10F;
			// 
			// grpSettingsEF
			// 
			this.grpSettingsEF.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.grpSettingsEF.AppearanceGroup.Options.UseFont = true;
			this.grpSettingsEF.CustomizationFormText = "grpSettingsEF";
			this.grpSettingsEF.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemMethodLabelEF,
            this.itemColorSatFusionEF,
            this.itemAccentEF,
            this.itemBlendingPointEF,
            this.itemSharpnessEF,
            this.itemMidtonesContrastEF,
            this.emptySpaceItemEF});
			this.grpSettingsEF.Location = new System.Drawing.Point(0, 1069);
			this.grpSettingsEF.Name = "grpSettingsEF";
			this.grpSettingsEF.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 7, 0, 61);
			this.grpSettingsEF.Size = new System.Drawing.Size(236, 402);
			this.grpSettingsEF.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, -2, 0);
			this.grpSettingsEF.Text = "SETTINGS";
			// 
			// itemMethodLabelEF
			// 
			this.itemMethodLabelEF.Control = this.lblMethodLabelEF;
			this.itemMethodLabelEF.CustomizationFormText = "itemMethodLabelEF";
			this.itemMethodLabelEF.Location = new System.Drawing.Point(0, 0);
			this.itemMethodLabelEF.MaxSize = new System.Drawing.Size(203, 30);
			this.itemMethodLabelEF.MinSize = new System.Drawing.Size(186, 30);
			this.itemMethodLabelEF.Name = "itemMethodLabelEF";
			this.itemMethodLabelEF.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 17);
			this.itemMethodLabelEF.Size = new System.Drawing.Size(221, 30);
			this.itemMethodLabelEF.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemMethodLabelEF.TextSize = new System.Drawing.Size(0, 0);
			this.itemMethodLabelEF.TextVisible = false;
			// 
			// itemColorSatFusionEF
			// 
			this.itemColorSatFusionEF.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemColorSatFusionEF.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemColorSatFusionEF.AppearanceItemCaption.Options.UseFont = true;
			this.itemColorSatFusionEF.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemColorSatFusionEF.CanWait = false;
			this.itemColorSatFusionEF.Control = this.sldColorSatEF;
			this.itemColorSatFusionEF.CustomizationFormText = "itemColorSatFusionEF";
			this.itemColorSatFusionEF.DefaultValue = 0F;
			this.itemColorSatFusionEF.DividingFactor = 1F;
			this.itemColorSatFusionEF.IsRealTime = false;
			this.itemColorSatFusionEF.Location = new System.Drawing.Point(0, 216);
			this.itemColorSatFusionEF.Name = "itemColorSatFusionEF";
			this.itemColorSatFusionEF.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemColorSatFusionEF.Size = new System.Drawing.Size(221, 62);
			this.itemColorSatFusionEF.Text = "Color Saturation";
			this.itemColorSatFusionEF.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemColorSatFusionEF.TextSize = new System.Drawing.Size(110, 14);
			this.itemColorSatFusionEF.Value = 10F;
			// 
			// itemAccentEF
			// 
			this.itemAccentEF.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemAccentEF.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemAccentEF.AppearanceItemCaption.Options.UseFont = true;
			this.itemAccentEF.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemAccentEF.CanWait = false;
			this.itemAccentEF.Control = this.sldAccentuationEF;
			this.itemAccentEF.CustomizationFormText = "itemAccentEF";
			this.itemAccentEF.DefaultValue = 0F;
			this.itemAccentEF.DividingFactor = 1F;
			this.itemAccentEF.IsRealTime = false;
			this.itemAccentEF.Location = new System.Drawing.Point(0, 30);
			this.itemAccentEF.Name = "itemAccentEF";
			this.itemAccentEF.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemAccentEF.Size = new System.Drawing.Size(221, 62);
			this.itemAccentEF.Text = "Strength";
			this.itemAccentEF.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemAccentEF.TextSize = new System.Drawing.Size(110, 14);
			this.itemAccentEF.Value = 10F;
			// 
			// itemBlendingPointEF
			// 
			this.itemBlendingPointEF.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemBlendingPointEF.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemBlendingPointEF.AppearanceItemCaption.Options.UseFont = true;
			this.itemBlendingPointEF.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemBlendingPointEF.CanWait = false;
			this.itemBlendingPointEF.Control = this.sldBlendingPointEF;
			this.itemBlendingPointEF.CustomizationFormText = "itemBlendingPointEF";
			this.itemBlendingPointEF.DefaultValue = 0F;
			this.itemBlendingPointEF.DividingFactor = 1F;
			this.itemBlendingPointEF.IsRealTime = false;
			this.itemBlendingPointEF.Location = new System.Drawing.Point(0, 92);
			this.itemBlendingPointEF.Name = "itemBlendingPointEF";
			this.itemBlendingPointEF.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemBlendingPointEF.Size = new System.Drawing.Size(221, 62);
			this.itemBlendingPointEF.Text = "Exposure Balance";
			this.itemBlendingPointEF.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemBlendingPointEF.TextSize = new System.Drawing.Size(110, 14);
			this.itemBlendingPointEF.Value = 10F;
			// 
			// itemSharpnessEF
			// 
			this.itemSharpnessEF.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemSharpnessEF.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemSharpnessEF.AppearanceItemCaption.Options.UseFont = true;
			this.itemSharpnessEF.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemSharpnessEF.CanWait = false;
			this.itemSharpnessEF.Control = this.sldShadowsEF;
			this.itemSharpnessEF.CustomizationFormText = "itemSharpnessEF";
			this.itemSharpnessEF.DefaultValue = 0F;
			this.itemSharpnessEF.DividingFactor = 1F;
			this.itemSharpnessEF.IsRealTime = false;
			this.itemSharpnessEF.Location = new System.Drawing.Point(0, 154);
			this.itemSharpnessEF.Name = "itemShadowsEF";
			this.itemSharpnessEF.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemSharpnessEF.Size = new System.Drawing.Size(221, 62);
			this.itemSharpnessEF.Text = "Local Contrast";
			this.itemSharpnessEF.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemSharpnessEF.TextSize = new System.Drawing.Size(110, 14);
			this.itemSharpnessEF.Value = 10F;
			// 
			// itemMidtonesContrastEF
			// 
			this.itemMidtonesContrastEF.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemMidtonesContrastEF.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemMidtonesContrastEF.AppearanceItemCaption.Options.UseFont = true;
			this.itemMidtonesContrastEF.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemMidtonesContrastEF.CanWait = false;
			this.itemMidtonesContrastEF.Control = this.sldMidtonesContrastEF;
			this.itemMidtonesContrastEF.CustomizationFormText = "itemMidtonesContrastEF";
			this.itemMidtonesContrastEF.DefaultValue = 0F;
			this.itemMidtonesContrastEF.DividingFactor = 1F;
			this.itemMidtonesContrastEF.IsRealTime = false;
			this.itemMidtonesContrastEF.Location = new System.Drawing.Point(0, 278);
			this.itemMidtonesContrastEF.Name = "itemMidtonesContrastEF";
			this.itemMidtonesContrastEF.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemMidtonesContrastEF.Size = new System.Drawing.Size(221, 62);
			this.itemMidtonesContrastEF.Text = "Brightness";
			this.itemMidtonesContrastEF.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemMidtonesContrastEF.TextSize = new System.Drawing.Size(110, 14);
			this.itemMidtonesContrastEF.Value = 10F;
			// 
			// emptySpaceItemEF
			// 
			this.emptySpaceItemEF.AllowHotTrack = false;
			this.emptySpaceItemEF.CustomizationFormText = "emptySpaceItemEF";
			this.emptySpaceItemEF.Location = new System.Drawing.Point(0, 340);
			this.emptySpaceItemEF.MaxSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemEF.MinSize = new System.Drawing.Size(10, 22);
			this.emptySpaceItemEF.Name = "emptySpaceItemEF";
			this.emptySpaceItemEF.Size = new System.Drawing.Size(221, 22);
			this.emptySpaceItemEF.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.emptySpaceItemEF.TextSize = new System.Drawing.Size(0, 0);
			// 
			// grpSettingsCO
			// 
			this.grpSettingsCO.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.grpSettingsCO.AppearanceGroup.Options.UseFont = true;
			this.grpSettingsCO.CustomizationFormText = "grpSettingsCO";
			this.grpSettingsCO.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemMethodLabelCO,
            this.itemColorSatCO,
            this.itemStrengthCO,
            this.itemCompressionCO,
            this.itemLightingEffectCO,
            this.emptySpaceItemCO,
            this.itemMidtoneCO});
			this.grpSettingsCO.Location = new System.Drawing.Point(0, 1471);
			this.grpSettingsCO.Name = "grpSettingsCO";
			this.grpSettingsCO.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 7, 0, 61);
			this.grpSettingsCO.Size = new System.Drawing.Size(236, 401);
			this.grpSettingsCO.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, -3, 0);
			this.grpSettingsCO.Text = "SETTINGS";
			// 
			// itemMethodLabelCO
			// 
			this.itemMethodLabelCO.Control = this.lblMethodLabelCO;
			this.itemMethodLabelCO.CustomizationFormText = "itemMethodLabelCO";
			this.itemMethodLabelCO.Location = new System.Drawing.Point(0, 0);
			this.itemMethodLabelCO.MaxSize = new System.Drawing.Size(203, 30);
			this.itemMethodLabelCO.MinSize = new System.Drawing.Size(186, 30);
			this.itemMethodLabelCO.Name = "itemMethodLabelCO";
			this.itemMethodLabelCO.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 16);
			this.itemMethodLabelCO.Size = new System.Drawing.Size(221, 30);
			this.itemMethodLabelCO.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemMethodLabelCO.TextSize = new System.Drawing.Size(0, 0);
			this.itemMethodLabelCO.TextVisible = false;
			// 
			// itemColorSatCO
			// 
			this.itemColorSatCO.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemColorSatCO.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemColorSatCO.AppearanceItemCaption.Options.UseFont = true;
			this.itemColorSatCO.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemColorSatCO.CanWait = false;
			this.itemColorSatCO.Control = this.sldColorSatCO;
			this.itemColorSatCO.CustomizationFormText = "itemColorSatCO";
			this.itemColorSatCO.DefaultValue = 0F;
			this.itemColorSatCO.DividingFactor = 1F;
			this.itemColorSatCO.IsRealTime = false;
			this.itemColorSatCO.Location = new System.Drawing.Point(0, 216);
			this.itemColorSatCO.Name = "itemColorSatCO";
			this.itemColorSatCO.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemColorSatCO.Size = new System.Drawing.Size(221, 62);
			this.itemColorSatCO.Text = "Color Saturation";
			this.itemColorSatCO.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemColorSatCO.TextSize = new System.Drawing.Size(110, 14);
			this.itemColorSatCO.Value = 10F;
			// 
			// itemStrengthCO
			// 
			this.itemStrengthCO.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemStrengthCO.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemStrengthCO.AppearanceItemCaption.Options.UseFont = true;
			this.itemStrengthCO.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemStrengthCO.CanWait = false;
			this.itemStrengthCO.Control = this.sldStrengthCO;
			this.itemStrengthCO.CustomizationFormText = "itemStrengthCO";
			this.itemStrengthCO.DefaultValue = 0F;
			this.itemStrengthCO.DividingFactor = 1F;
			this.itemStrengthCO.IsRealTime = false;
			this.itemStrengthCO.Location = new System.Drawing.Point(0, 30);
			this.itemStrengthCO.Name = "itemStrengthCO";
			this.itemStrengthCO.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemStrengthCO.Size = new System.Drawing.Size(221, 62);
			this.itemStrengthCO.Text = "Strength";
			this.itemStrengthCO.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemStrengthCO.TextSize = new System.Drawing.Size(110, 14);
			this.itemStrengthCO.Value = 100F;
			// 
			// itemCompressionCO
			// 
			this.itemCompressionCO.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemCompressionCO.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemCompressionCO.AppearanceItemCaption.Options.UseFont = true;
			this.itemCompressionCO.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemCompressionCO.CanWait = false;
			this.itemCompressionCO.Control = this.sldCompressionCO;
			this.itemCompressionCO.CustomizationFormText = "itemCompressionCO";
			this.itemCompressionCO.DefaultValue = 0F;
			this.itemCompressionCO.DividingFactor = 1F;
			this.itemCompressionCO.IsRealTime = false;
			this.itemCompressionCO.Location = new System.Drawing.Point(0, 92);
			this.itemCompressionCO.Name = "itemCompressionCO";
			this.itemCompressionCO.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemCompressionCO.Size = new System.Drawing.Size(221, 62);
			this.itemCompressionCO.Text = "Tone Compression";
			this.itemCompressionCO.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemCompressionCO.TextSize = new System.Drawing.Size(110, 14);
			this.itemCompressionCO.Value = 10F;
			// 
			// itemLightingEffectCO
			// 
			this.itemLightingEffectCO.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemLightingEffectCO.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemLightingEffectCO.AppearanceItemCaption.Options.UseFont = true;
			this.itemLightingEffectCO.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemLightingEffectCO.CanWait = false;
			this.itemLightingEffectCO.Control = this.sldLightingEffectCO;
			this.itemLightingEffectCO.CustomizationFormText = "itemLightingEffectCO";
			this.itemLightingEffectCO.DefaultValue = 0F;
			this.itemLightingEffectCO.DividingFactor = 1F;
			this.itemLightingEffectCO.IsRealTime = false;
			this.itemLightingEffectCO.Location = new System.Drawing.Point(0, 154);
			this.itemLightingEffectCO.Name = "itemLightingEffectCO";
			this.itemLightingEffectCO.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemLightingEffectCO.Size = new System.Drawing.Size(221, 62);
			this.itemLightingEffectCO.Text = "Lighting Effect";
			this.itemLightingEffectCO.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemLightingEffectCO.TextSize = new System.Drawing.Size(110, 14);
			this.itemLightingEffectCO.Value = 100F;
			// 
			// emptySpaceItemCO
			// 
			this.emptySpaceItemCO.AllowHotTrack = false;
			this.emptySpaceItemCO.CustomizationFormText = "emptySpaceItemCO";
			this.emptySpaceItemCO.Location = new System.Drawing.Point(0, 340);
			this.emptySpaceItemCO.MaxSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemCO.MinSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemCO.Name = "emptySpaceItemCO";
			this.emptySpaceItemCO.Size = new System.Drawing.Size(221, 22);
			this.emptySpaceItemCO.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.emptySpaceItemCO.TextSize = new System.Drawing.Size(0, 0);
			// 
			// itemMidtoneCO
			// 
			this.itemMidtoneCO.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemMidtoneCO.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemMidtoneCO.AppearanceItemCaption.Options.UseFont = true;
			this.itemMidtoneCO.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemMidtoneCO.CanWait = false;
			this.itemMidtoneCO.Control = this.sldMidtoneCO;
			this.itemMidtoneCO.CustomizationFormText = "itemMidtoneCO";
			this.itemMidtoneCO.DefaultValue = 0F;
			this.itemMidtoneCO.DividingFactor = 1F;
			this.itemMidtoneCO.IsRealTime = false;
			this.itemMidtoneCO.Location = new System.Drawing.Point(0, 278);
			this.itemMidtoneCO.Name = "itemMidtoneCO";
			this.itemMidtoneCO.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemMidtoneCO.Size = new System.Drawing.Size(221, 62);
			this.itemMidtoneCO.Text = "Brightness";
			this.itemMidtoneCO.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemMidtoneCO.TextSize = new System.Drawing.Size(110, 14);
			this.itemMidtoneCO.Value = 10F;
			// 
			// grpSettingsTB
			// 
			this.grpSettingsTB.AppearanceGroup.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.grpSettingsTB.AppearanceGroup.Options.UseFont = true;
			this.grpSettingsTB.CustomizationFormText = "grpSettingsTB";
			this.grpSettingsTB.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemMethodLabelTB,
            this.itemStrengthTB,
            this.itemLightingTB,
            this.itemBrightnessBoostTB,
            this.emptySpaceItemTB,
            this.itemColorSatTB,
            this.itemBrightnessTB});
			this.grpSettingsTB.Location = new System.Drawing.Point(0, 1872);
			this.grpSettingsTB.Name = "grpSettingsTB";
			this.grpSettingsTB.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 7, 0, 61);
			this.grpSettingsTB.Size = new System.Drawing.Size(236, 401);
			this.grpSettingsTB.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, -3, 0);
			this.grpSettingsTB.Text = "SETTINGS";
			// 
			// itemMethodLabelTB
			// 
			this.itemMethodLabelTB.Control = this.lblMethodLabelTB;
			this.itemMethodLabelTB.CustomizationFormText = "itemMethodLabelTB";
			this.itemMethodLabelTB.Location = new System.Drawing.Point(0, 0);
			this.itemMethodLabelTB.MaxSize = new System.Drawing.Size(203, 30);
			this.itemMethodLabelTB.MinSize = new System.Drawing.Size(186, 30);
			this.itemMethodLabelTB.Name = "itemMethodLabelTB";
			this.itemMethodLabelTB.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 16);
			this.itemMethodLabelTB.Size = new System.Drawing.Size(221, 30);
			this.itemMethodLabelTB.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemMethodLabelTB.Text = "itemMethodLabelCO";
			this.itemMethodLabelTB.TextSize = new System.Drawing.Size(0, 0);
			this.itemMethodLabelTB.TextVisible = false;
			// 
			// itemStrengthTB
			// 
			this.itemStrengthTB.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemStrengthTB.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemStrengthTB.AppearanceItemCaption.Options.UseFont = true;
			this.itemStrengthTB.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemStrengthTB.CanWait = false;
			this.itemStrengthTB.Control = this.sldStrengthTB;
			this.itemStrengthTB.CustomizationFormText = "itemStrengthTB";
			this.itemStrengthTB.DefaultValue = 0F;
			this.itemStrengthTB.DividingFactor = 1F;
			this.itemStrengthTB.IsRealTime = false;
			this.itemStrengthTB.Location = new System.Drawing.Point(0, 30);
			this.itemStrengthTB.Name = "itemStrengthTB";
			this.itemStrengthTB.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemStrengthTB.Size = new System.Drawing.Size(221, 62);
			this.itemStrengthTB.Text = "Strength";
			this.itemStrengthTB.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemStrengthTB.TextSize = new System.Drawing.Size(110, 14);
			this.itemStrengthTB.Value = 62F;
			// 
			// itemLightingTB
			// 
			this.itemLightingTB.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemLightingTB.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemLightingTB.AppearanceItemCaption.Options.UseFont = true;
			this.itemLightingTB.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemLightingTB.CanWait = false;
			this.itemLightingTB.Control = this.sldLightingTB;
			this.itemLightingTB.CustomizationFormText = "itemLightingTB";
			this.itemLightingTB.DefaultValue = 0F;
			this.itemLightingTB.DividingFactor = 1F;
			this.itemLightingTB.IsRealTime = false;
			this.itemLightingTB.Location = new System.Drawing.Point(0, 92);
			this.itemLightingTB.Name = "itemLightingTB";
			this.itemLightingTB.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemLightingTB.Size = new System.Drawing.Size(221, 62);
			this.itemLightingTB.Text = "Lighting";
			this.itemLightingTB.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemLightingTB.TextSize = new System.Drawing.Size(110, 14);
			this.itemLightingTB.Value = 10F;
			// 
			// itemBrightnessBoostTB
			// 
			this.itemBrightnessBoostTB.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemBrightnessBoostTB.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemBrightnessBoostTB.AppearanceItemCaption.Options.UseFont = true;
			this.itemBrightnessBoostTB.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemBrightnessBoostTB.CanWait = false;
			this.itemBrightnessBoostTB.Control = this.sldBrightnessBoostTB;
			this.itemBrightnessBoostTB.CustomizationFormText = "itemBrightnessBoostTB";
			this.itemBrightnessBoostTB.DefaultValue = 0F;
			this.itemBrightnessBoostTB.DividingFactor = 1F;
			this.itemBrightnessBoostTB.IsRealTime = false;
			this.itemBrightnessBoostTB.Location = new System.Drawing.Point(0, 154);
			this.itemBrightnessBoostTB.Name = "itemBrightnessBoostTB";
			this.itemBrightnessBoostTB.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemBrightnessBoostTB.Size = new System.Drawing.Size(221, 62);
			this.itemBrightnessBoostTB.Text = "Brightness Boost";
			this.itemBrightnessBoostTB.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemBrightnessBoostTB.TextSize = new System.Drawing.Size(110, 14);
			this.itemBrightnessBoostTB.Value = 100F;
			// 
			// emptySpaceItemTB
			// 
			this.emptySpaceItemTB.AllowHotTrack = false;
			this.emptySpaceItemTB.CustomizationFormText = "emptySpaceItemTB";
			this.emptySpaceItemTB.Location = new System.Drawing.Point(0, 340);
			this.emptySpaceItemTB.MaxSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemTB.MinSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemTB.Name = "emptySpaceItemTB";
			this.emptySpaceItemTB.Size = new System.Drawing.Size(221, 22);
			this.emptySpaceItemTB.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.emptySpaceItemTB.TextSize = new System.Drawing.Size(0, 0);
			// 
			// itemColorSatTB
			// 
			this.itemColorSatTB.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemColorSatTB.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemColorSatTB.AppearanceItemCaption.Options.UseFont = true;
			this.itemColorSatTB.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemColorSatTB.Control = this.sldColrSatTB;
			this.itemColorSatTB.CustomizationFormText = "itemColorSatTB";
			this.itemColorSatTB.Location = new System.Drawing.Point(0, 216);
			this.itemColorSatTB.Name = "itemColorSatTB";
			this.itemColorSatTB.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 3, 0, 0);
			this.itemColorSatTB.Size = new System.Drawing.Size(221, 62);
			this.itemColorSatTB.Text = "Color Saturation";
			this.itemColorSatTB.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemColorSatTB.TextSize = new System.Drawing.Size(110, 14);
			// 
			// itemBrightnessTB
			// 
			this.itemBrightnessTB.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemBrightnessTB.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemBrightnessTB.AppearanceItemCaption.Options.UseFont = true;
			this.itemBrightnessTB.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemBrightnessTB.Control = this.sldBrightnessTB;
			this.itemBrightnessTB.CustomizationFormText = "itemBrightnessTB";
			this.itemBrightnessTB.Location = new System.Drawing.Point(0, 278);
			this.itemBrightnessTB.Name = "itemBrightnessTB";
			this.itemBrightnessTB.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 3, 0, 0);
			this.itemBrightnessTB.Size = new System.Drawing.Size(221, 62);
			this.itemBrightnessTB.Text = "Brightness";
			this.itemBrightnessTB.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemBrightnessTB.TextSize = new System.Drawing.Size(110, 14);
			// 
			// grpSettingsFI
			// 
			this.grpSettingsFI.CustomizationFormText = "grpSettingsFI";
			this.grpSettingsFI.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.itemMethodLabelFI,
            this.itemHighlightsFI,
            this.itemShadowsFI,
            this.itemLocalContrastFI,
            this.emptySpaceItemFI,
            this.itemBrightnessFI,
            this.itemColorSatFI});
			this.grpSettingsFI.Location = new System.Drawing.Point(0, 2273);
			this.grpSettingsFI.Name = "grpSettingsFI";
			this.grpSettingsFI.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 7, 0, 11);
			this.grpSettingsFI.Size = new System.Drawing.Size(236, 402);
			this.grpSettingsFI.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, -1, 0);
			this.grpSettingsFI.Text = "SETTINGS";
			// 
			// itemMethodLabelFI
			// 
			this.itemMethodLabelFI.Control = this.lblMethodLabelFI;
			this.itemMethodLabelFI.CustomizationFormText = "itemMethodLabelFI";
			this.itemMethodLabelFI.Location = new System.Drawing.Point(0, 0);
			this.itemMethodLabelFI.MaxSize = new System.Drawing.Size(203, 30);
			this.itemMethodLabelFI.MinSize = new System.Drawing.Size(186, 30);
			this.itemMethodLabelFI.Name = "itemMethodLabelFI";
			this.itemMethodLabelFI.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 16);
			this.itemMethodLabelFI.Size = new System.Drawing.Size(221, 30);
			this.itemMethodLabelFI.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemMethodLabelFI.Text = "itemMethodLabelTC";
			this.itemMethodLabelFI.TextSize = new System.Drawing.Size(0, 0);
			this.itemMethodLabelFI.TextVisible = false;
			// 
			// itemHighlightsFI
			// 
			this.itemHighlightsFI.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemHighlightsFI.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemHighlightsFI.AppearanceItemCaption.Options.UseFont = true;
			this.itemHighlightsFI.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemHighlightsFI.CanWait = false;
			this.itemHighlightsFI.Control = this.sldHighlightsFI;
			this.itemHighlightsFI.CustomizationFormText = "itemHighlightsFI";
			this.itemHighlightsFI.DefaultValue = 0F;
			this.itemHighlightsFI.DividingFactor = 1F;
			this.itemHighlightsFI.IsRealTime = false;
			this.itemHighlightsFI.Location = new System.Drawing.Point(0, 30);
			this.itemHighlightsFI.Name = "itemHighlightsFI";
			this.itemHighlightsFI.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemHighlightsFI.Size = new System.Drawing.Size(221, 62);
			this.itemHighlightsFI.Text = "Highlights";
			this.itemHighlightsFI.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemHighlightsFI.TextSize = new System.Drawing.Size(110, 14);
			this.itemHighlightsFI.Value = -4F;
			// 
			// itemShadowsFI
			// 
			this.itemShadowsFI.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemShadowsFI.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemShadowsFI.AppearanceItemCaption.Options.UseFont = true;
			this.itemShadowsFI.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemShadowsFI.CanWait = false;
			this.itemShadowsFI.Control = this.sldShadowsFI;
			this.itemShadowsFI.CustomizationFormText = "itemShadowsFI";
			this.itemShadowsFI.DefaultValue = 0F;
			this.itemShadowsFI.DividingFactor = 1F;
			this.itemShadowsFI.IsRealTime = false;
			this.itemShadowsFI.Location = new System.Drawing.Point(0, 92);
			this.itemShadowsFI.Name = "itemShadowsFI";
			this.itemShadowsFI.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemShadowsFI.Size = new System.Drawing.Size(221, 62);
			this.itemShadowsFI.Text = "Shadows";
			this.itemShadowsFI.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemShadowsFI.TextSize = new System.Drawing.Size(110, 14);
			this.itemShadowsFI.Value = 10F;
			// 
			// itemLocalContrastFI
			// 
			this.itemLocalContrastFI.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemLocalContrastFI.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemLocalContrastFI.AppearanceItemCaption.Options.UseFont = true;
			this.itemLocalContrastFI.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemLocalContrastFI.CanWait = false;
			this.itemLocalContrastFI.Control = this.LocalContrastFI;
			this.itemLocalContrastFI.CustomizationFormText = "itemLocalContrastFI";
			this.itemLocalContrastFI.DefaultValue = 0F;
			this.itemLocalContrastFI.DividingFactor = 1F;
			this.itemLocalContrastFI.IsRealTime = false;
			this.itemLocalContrastFI.Location = new System.Drawing.Point(0, 154);
			this.itemLocalContrastFI.Name = "itemLocalContrastFI";
			this.itemLocalContrastFI.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemLocalContrastFI.Size = new System.Drawing.Size(221, 62);
			this.itemLocalContrastFI.Text = "Local Contrast";
			this.itemLocalContrastFI.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemLocalContrastFI.TextSize = new System.Drawing.Size(110, 14);
			this.itemLocalContrastFI.Value = 10F;
			// 
			// emptySpaceItemFI
			// 
			this.emptySpaceItemFI.AllowHotTrack = false;
			this.emptySpaceItemFI.CustomizationFormText = "emptySpaceItemFI";
			this.emptySpaceItemFI.Location = new System.Drawing.Point(0, 340);
			this.emptySpaceItemFI.MaxSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemFI.MinSize = new System.Drawing.Size(186, 22);
			this.emptySpaceItemFI.Name = "emptySpaceItemFI";
			this.emptySpaceItemFI.Size = new System.Drawing.Size(221, 22);
			this.emptySpaceItemFI.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.emptySpaceItemFI.Text = "emptySpaceItemTC";
			this.emptySpaceItemFI.TextSize = new System.Drawing.Size(0, 0);
			// 
			// itemBrightnessFI
			// 
			this.itemBrightnessFI.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemBrightnessFI.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemBrightnessFI.AppearanceItemCaption.Options.UseFont = true;
			this.itemBrightnessFI.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemBrightnessFI.CanWait = false;
			this.itemBrightnessFI.Control = this.sldBrightnessFI;
			this.itemBrightnessFI.CustomizationFormText = "itemBrightnessFI";
			this.itemBrightnessFI.DefaultValue = 0F;
			this.itemBrightnessFI.DividingFactor = 1F;
			this.itemBrightnessFI.IsRealTime = false;
			this.itemBrightnessFI.Location = new System.Drawing.Point(0, 278);
			this.itemBrightnessFI.Name = "itemBrightnessFI";
			this.itemBrightnessFI.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemBrightnessFI.Size = new System.Drawing.Size(221, 62);
			this.itemBrightnessFI.Text = "Brightness";
			this.itemBrightnessFI.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemBrightnessFI.TextSize = new System.Drawing.Size(110, 14);
			this.itemBrightnessFI.Value = 10F;
			// 
			// itemColorSatFI
			// 
			this.itemColorSatFI.AppearanceItemCaption.Font = new System.Drawing.Font("Tahoma", 9F);
			this.itemColorSatFI.AppearanceItemCaption.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(216)))), ((int)(((byte)(216)))), ((int)(((byte)(216)))));
			this.itemColorSatFI.AppearanceItemCaption.Options.UseFont = true;
			this.itemColorSatFI.AppearanceItemCaption.Options.UseForeColor = true;
			this.itemColorSatFI.CanWait = false;
			this.itemColorSatFI.Control = this.sldColorSatFI;
			this.itemColorSatFI.CustomizationFormText = "itemColorSatFI";
			this.itemColorSatFI.DefaultValue = 0F;
			this.itemColorSatFI.DividingFactor = 1F;
			this.itemColorSatFI.IsRealTime = false;
			this.itemColorSatFI.Location = new System.Drawing.Point(0, 216);
			this.itemColorSatFI.Name = "itemColorSatFI";
			this.itemColorSatFI.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
			this.itemColorSatFI.Size = new System.Drawing.Size(221, 62);
			this.itemColorSatFI.Text = "Color Saturation";
			this.itemColorSatFI.TextLocation = DevExpress.Utils.Locations.Left;
			this.itemColorSatFI.TextSize = new System.Drawing.Size(110, 14);
			this.itemColorSatFI.Value = 10F;
			// 
			// itemButtonProcess
			// 
			this.itemButtonProcess.Control = this.btnProcess;
			this.itemButtonProcess.ControlAlignment = System.Drawing.ContentAlignment.MiddleCenter;
			this.itemButtonProcess.CustomizationFormText = "itemButtonProcess";
			this.itemButtonProcess.Location = new System.Drawing.Point(0, 2675);
			this.itemButtonProcess.MaxSize = new System.Drawing.Size(213, 34);
			this.itemButtonProcess.MinSize = new System.Drawing.Size(213, 34);
			this.itemButtonProcess.Name = "itemButtonProcess";
			this.itemButtonProcess.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 5, 5);
			this.itemButtonProcess.Size = new System.Drawing.Size(236, 34);
			this.itemButtonProcess.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemButtonProcess.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 5, 5);
			this.itemButtonProcess.TextAlignMode = DevExpress.XtraLayout.TextAlignModeItem.CustomSize;
			this.itemButtonProcess.TextSize = new System.Drawing.Size(0, 0);
			this.itemButtonProcess.TextToControlDistance = 0;
			this.itemButtonProcess.TextVisible = false;
			// 
			// itemHelp
			// 
			this.itemHelp.Control = this.pnlHelp;
			this.itemHelp.CustomizationFormText = "itemHelp";
			this.itemHelp.Location = new System.Drawing.Point(0, 2729);
			this.itemHelp.MaxSize = new System.Drawing.Size(203, 120);
			this.itemHelp.MinSize = new System.Drawing.Size(186, 120);
			this.itemHelp.Name = "itemHelp";
			this.itemHelp.Padding = new DevExpress.XtraLayout.Utils.Padding(6, 6, 0, 0);
			this.itemHelp.Size = new System.Drawing.Size(236, 120);
			this.itemHelp.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.itemHelp.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 8);
			this.itemHelp.TextSize = new System.Drawing.Size(0, 0);
			this.itemHelp.TextVisible = false;
			// 
			// emptySpaceBeforeHelp
			// 
			this.emptySpaceBeforeHelp.AllowHotTrack = false;
			this.emptySpaceBeforeHelp.CustomizationFormText = "emptySpaceBeforeHelp";
			this.emptySpaceBeforeHelp.Location = new System.Drawing.Point(0, 2709);
			this.emptySpaceBeforeHelp.MaxSize = new System.Drawing.Size(0, 20);
			this.emptySpaceBeforeHelp.MinSize = new System.Drawing.Size(104, 20);
			this.emptySpaceBeforeHelp.Name = "emptySpaceBeforeHelp";
			this.emptySpaceBeforeHelp.Size = new System.Drawing.Size(236, 20);
			this.emptySpaceBeforeHelp.SizeConstraintsType = DevExpress.XtraLayout.SizeConstraintsType.Custom;
			this.emptySpaceBeforeHelp.TextSize = new System.Drawing.Size(0, 0);
			// 
			// pnlSettings
			// 
			this.pnlSettings.BackColor = System.Drawing.Color.Transparent;
			this.pnlSettings.Flipped = false;
			this.pnlSettings.HorizontalScrollEnabled = false;
			this.pnlSettings.HorizontalScrollSize = Photomatix.Misc.ECustomControlSize.Normal;
			this.pnlSettings.HorizontalScrollVisible = false;
			this.pnlSettings.Location = new System.Drawing.Point(0, 0);
			this.pnlSettings.Name = "pnlSettings";
			this.pnlSettings.Size = new System.Drawing.Size(250, 1512);
			this.pnlSettings.TabIndex = 15;
			this.pnlSettings.VerticalScrollEnabled = true;
			this.pnlSettings.VerticalScrollSize = Photomatix.Misc.ECustomControlSize.Normal;
			this.pnlSettings.VerticalScrollVisible = false;
			this.pnlSettings.Visible = false;
			// 
			// pnlSettingsInner
			// 
			this.pnlSettingsInner.Location = new System.Drawing.Point(0, 0);
			this.pnlSettingsInner.Name = "pnlSettingsInner";
			this.pnlSettingsInner.Size = new System.Drawing.Size(238, 743);
			this.pnlSettingsInner.TabIndex = 15;
			// 
			// layPreview
			// 
			this.layPreview.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layPreview.Location = new System.Drawing.Point(238, 0);
			this.layPreview.LookAndFeel.UseDefaultLookAndFeel = false;
			this.layPreview.Margin = new System.Windows.Forms.Padding(30);
			this.layPreview.Name = "layPreview";
			this.layPreview.OptionsView.AlwaysScrollActiveControlIntoView = false;
			this.layPreview.Padding = new System.Windows.Forms.Padding(30);
			this.layPreview.Root = this.grpPreview;
			this.layPreview.Size = new System.Drawing.Size(832, 800);
			this.layPreview.TabIndex = 1;
			this.layPreview.Text = "layoutControl1";
			// 
			// grpPreview
			// 
			this.grpPreview.CustomizationFormText = "grpPreview";
			this.grpPreview.EnableIndentsWithoutBorders = DevExpress.Utils.DefaultBoolean.True;
			this.grpPreview.GroupBordersVisible = false;
			this.grpPreview.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.grpImagePreview});
			this.grpPreview.Location = new System.Drawing.Point(0, 0);
			this.grpPreview.Name = "grpPreview";
			this.grpPreview.Size = new System.Drawing.Size(832, 800);
			this.grpPreview.TextVisible = false;
			// 
			// grpImagePreview
			// 
			this.grpImagePreview.CustomizationFormText = "grpImagePreview";
			this.grpImagePreview.GroupBordersVisible = false;
			this.grpImagePreview.Items.AddRange(new DevExpress.XtraLayout.BaseLayoutItem[] {
            this.emptyBottom,
            this.emptyTop,
            this.emptyLeft,
            this.emptyRight});
			this.grpImagePreview.Location = new System.Drawing.Point(0, 0);
			this.grpImagePreview.Name = "grpImagePreview";
			this.grpImagePreview.Size = new System.Drawing.Size(812, 730);
			this.grpImagePreview.TextVisible = false;
			// 
			// emptyBottom
			// 
			this.emptyBottom.AllowHotTrack = false;
			this.emptyBottom.CustomizationFormText = "emptyBottom";
			this.emptyBottom.Location = new System.Drawing.Point(16, 394);
			this.emptyBottom.Name = "emptyBottom";
			this.emptyBottom.Size = new System.Drawing.Size(780, 336);
			this.emptyBottom.TextSize = new System.Drawing.Size(0, 0);
			// 
			// emptyTop
			// 
			this.emptyTop.AllowHotTrack = false;
			this.emptyTop.CustomizationFormText = "emptyTop";
			this.emptyTop.Location = new System.Drawing.Point(16, 0);
			this.emptyTop.Name = "emptyTop";
			this.emptyTop.Size = new System.Drawing.Size(780, 394);
			this.emptyTop.TextSize = new System.Drawing.Size(0, 0);
			// 
			// emptyLeft
			// 
			this.emptyLeft.AllowHotTrack = false;
			this.emptyLeft.CustomizationFormText = "emptySpaceItem1";
			this.emptyLeft.Location = new System.Drawing.Point(0, 0);
			this.emptyLeft.Name = "emptySpaceItem1";
			this.emptyLeft.Size = new System.Drawing.Size(16, 730);
			this.emptyLeft.TextSize = new System.Drawing.Size(0, 0);
			// 
			// emptyRight
			// 
			this.emptyRight.AllowHotTrack = false;
			this.emptyRight.CustomizationFormText = "emptySpaceItem2";
			this.emptyRight.Location = new System.Drawing.Point(796, 0);
			this.emptyRight.Name = "emptySpaceItem2";
			this.emptyRight.Size = new System.Drawing.Size(16, 730);
			this.emptyRight.TextSize = new System.Drawing.Size(0, 0);
			// 
			// PreviewForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(1070, 800);
			this.Controls.Add(this.layPreview);
			this.Controls.Add(this.laySettings);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.LookAndFeel.SkinName = "EssentialsMainSkin";
			this.LookAndFeel.UseDefaultLookAndFeel = false;
			this.MinimumSize = new System.Drawing.Size(500, 800);
			this.Name = "PreviewForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "{0} {1} - Step 2: Adjust & Preview";
			((System.ComponentModel.ISupportInitialize)(this.laySettings)).EndInit();
			this.laySettings.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sldMidtonesContrastEF.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMidtonesContrastEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMicroContrastDE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMicroContrastDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlHelp)).EndInit();
			this.pnlHelp.ResumeLayout(false);
			this.pnlHelp.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlPreset)).EndInit();
			this.pnlPreset.ResumeLayout(false);
			this.pnlPreset.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.cbxPresets.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBlendingPointEF.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBlendingPointEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatEF.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldAccentuationEF.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldAccentuationEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsEF.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLumDE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLumDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatDE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthDE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthCO.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionCO.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingEffectCO.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingEffectCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMidtoneCO.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldMidtoneCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatCO.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorTempTC.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorTempTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionTC.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldCompressionTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatTC.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTC.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldContrastAdaptTC.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldContrastAdaptTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlPresetButtons)).EndInit();
			this.pnlPresetButtons.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatFI.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColorSatFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldHighlightsFI.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldHighlightsFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsFI.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldShadowsFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessFI.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LocalContrastFI.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.LocalContrastFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthTB.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldStrengthTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingTB.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldLightingTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessBoostTB.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessBoostTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessDE.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColrSatTB.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldColrSatTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTB.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.sldBrightnessTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpPresets)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethods)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemPresets)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemStrengthDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLumDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMicroContrastDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightSmoothingDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessDE)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemCompressionTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemContrastAdaptTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorTempTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatTC)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatFusionEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemAccentEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBlendingPointEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemSharpnessEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMidtonesContrastEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemEF)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemStrengthCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemCompressionCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightingEffectCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMidtoneCO)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemStrengthTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLightingTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessBoostTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessTB)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpSettingsFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemMethodLabelFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemHighlightsFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemShadowsFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemLocalContrastFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceItemFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemBrightnessFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemColorSatFI)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemButtonProcess)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.itemHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptySpaceBeforeHelp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.layPreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpPreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.grpImagePreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyBottom)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyTop)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyLeft)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.emptyRight)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
