/*
 * Builds the preview window. Once the designer controls exist, it moves the settings layout into a
 * scrollable panel, applies skins, fonts and colours, and builds per-method default settings that
 * seed the slider defaults. It then builds the thumbnail preset table as two index-aligned arrays,
 * one of settings and one of display names. The real-estate edition rebuilds that table with its
 * own entries first and, in that edition, picks a short list whose order matches the labels it
 * writes on the eight preset buttons. Slider ranges, defaults and one shared change handler
 * follow, then zoom images, the XMP file dialogs and three tablet buttons. The order matters:
 * DocumentType and isSingle are set before the lists that read them, defaults exist before sliders
 * read them, and InitPreviewLayout runs last.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorveDex.Misc;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Customization;

namespace DorveDex
{
	/// <summary>
	/// Input window using thumbnail previews
	/// </summary>
	public partial class PreviewForm : XtraForm
	{
		/// <summary>
		/// True when the application's current culture has the two-letter ISO 639-1 code "de"
		/// (German). It is evaluated once, when the field is initialised, so a later culture change
		/// is not seen by this form instance.
		/// </summary>
		bool applyKludgeDE = Application.CurrentCulture.TwoLetterISOLanguageName == "de";

		/// <summary>Names of thumbnails</summary>
		string[] thumbNames = new string[]
			{
				LocalText.TextPresetThumbnailsEnhancerDefault, LocalText.TextPresetThumbnailsContrastOptimizerDefault,
				LocalText.TextPresetThumbnailsToneBalancerDefault, LocalText.TextPresetThumbnailsCompressorDefault,
				LocalText.TextPresetThumbnailsFusionDefault, LocalText.TextPresetThumbnailsEnhancerPainterly,
				LocalText.TextPresetThumbnailsEnhancerPainterly2, LocalText.TextPresetThumbnailsEnhancerPainterly3,
				LocalText.TextPresetThumbnailsEnhancerPainterly4, LocalText.TextPresetThumbnailsEnhancerPainterly5,
				LocalText.TextPresetThumbnailsOptimizerVibrant, LocalText.TextPresetThumbnailsEnhancerSurreal,
				LocalText.TextPresetThumbnailsEnhancerSurreal2, LocalText.TextPresetThumbnailsEnhancerGrunge,
				LocalText.TextPresetThumbnailsEnhancerGrunge2, LocalText.TextPresetThumbnailsEnhancerCreative,
				LocalText.TextPresetThumbnailsEnhancerCreative2, LocalText.TextPresetThumbnailsEnhancerCreative3,
				LocalText.TextPresetThumbnailsEnhancerEnhanced, LocalText.TextPresetThumbnailsOptimizerEnhanced2,
				LocalText.TextPresetThumbnailsToneBalancerRealistic2, LocalText.TextPresetThumbnailsEnhancerSoft,
				LocalText.TextPresetThumbnailsEnhancerSoft2, LocalText.TextPresetThumbnailsEnhancerSoft3,
				LocalText.TextPresetThumbnailsEnhancerSoft4, LocalText.TextPresetThumbnailsEnhancerSmooth,
				LocalText.TextPresetThumbnailsEnhancerSmooth2, LocalText.TextPresetThumbnailsCompressorDeep,
				LocalText.TextPresetThumbnailsToneBalancerVibrant2, LocalText.TextPresetThumbnailsEnhancerBlackAndWhite,
				LocalText.TextPresetThumbnailsEnhancerBlackAndWhite2, LocalText.TextPresetThumbnailsOptimizerBlackAndWhite3,
				LocalText.TextPresetThumbnailsToneBalancerRealisticBW, LocalText.TextPresetThumbnailsCompressorMonochromePhotographic,
				LocalText.TextPresetThumbnailsEnhancerMonochromeArtistic, LocalText.TextPresetThumbnailsFusionMonochromeNatural,
				LocalText.TextPresetThumbnailsFusionAdjusted
			};

		/// <summary>List of thumbnail boxes</summary>
		private List<PictureEdit> thumbBoxes = new List<PictureEdit>();

		/// <summary>List of thumbnail labels</summary>
		private List<LabelControl> thumbLabels = new List<LabelControl>();

		/// <summary>Index of selected preset (thumbnail), set to -1 if custom settings</summary>
		private int selectedPreset = -1;

		/// <summary>Current method index</summary>
		private int curMethod = 1;

		/// <summary>
		/// Position of first element of built-in thumbnails, -1 if it hasn't been stored yet.
		/// </summary>
		private int builtinItems = -1;

		/// <summary>Position of previously selected preset</summary>
		private int previousPresetIndex = -1;

		/// <summary>
		/// Whether combobox has been reset at least once and has no custom item
		/// </summary>
		private bool resetComboBox = true;

		/// <summary>Thumbnails images</summary>
		private List<PhotoImage> thumbsImages = new List<PhotoImage>();

		bool zoomInEnabled = true;
		bool zoomOutEnabled = true;
		Size restoreMaximumSize = new Size(0,0);

		/// <summary>
		/// Constructor
		/// </summary>
		public PreviewForm(bool isSingleFile)
		{
			// Both assignments come before InitializeComponent and before any settings array is
			// built. isSingle chooses between the real-estate short lists further down, and
			// DocumentType is passed to each ToneMappingSettings constructor in the thumbnail
			// lists. Moving either assignment later would build those lists with whatever value
			// the field held before.
			isSingle = isSingleFile;
			DocumentType = EHdrDocumentType.Multi;
			// Creates the designer controls; every control reference below, including the panel
			// re-parenting and the slider items, needs this call to have run first.
			InitializeComponent();

			// The real-estate edition gets a client area 10 pixels taller than the designer size,
			// with the width unchanged. Later steps that read ClientSize.Height see the enlarged
			// value: the panel height, the preview height, maxSize and the tablet button
			// positions.
			if (LightRegistry.IsRealEstateEdition)
			{
				ClientSize = new Size(ClientSize.Width, ClientSize.Height + 10);
			}

			// The scrollbar's PmeSlider flag is on for the standard edition and off for every
			// other edition.
			pnlSettings.VerticalScrollbar.PmeSlider = LightRegistry.IsStandardEdition;
			
			// On a high-DPI screen (ratio above 1) the scaled form can be taller than the primary
			// screen's working area, so its height is clamped to that area. MinimumSize is lowered
			// first because WinForms does not let Height go below MinimumSize. For example, with a
			// working height of 1040, a form height of 1100 and a minimum height of 1080, both
			// become 1040. At ratio 1 nothing changes, even if the form is too tall.
			int screenHeight = Screen.PrimaryScreen.WorkingArea.Height;
			if (GraphicsUtils.DpiRatioX > 1f && Height > screenHeight)
			{
				if (MinimumSize.Height > screenHeight)
					MinimumSize = new Size(MinimumSize.Width, screenHeight);
				Height = screenHeight;
			}

			// pnlSettingsInner becomes a child of pnlSettings in every mode, design time included;
			// the rest of the re-parenting only runs at run time.
			pnlSettings.Controls.Add(pnlSettingsInner);
			
			// At run time laySettings is taken off the form and placed in pnlSettingsInner, which
			// sits inside pnlSettings. The outer panel is as tall as the client area, while the
			// inner panel keeps the full layout size. layPreview's maximum size is frozen first,
			// and the inner panel is sized from laySettings before that layout is removed from the
			// form and added back inside it.
			if (!DesignMode)
			{
				layPreview.MaximumSize = layPreview.Size;
				pnlSettingsInner.Size = laySettings.Size;
				pnlSettings.Size = new Size(pnlSettings.Width, ClientSize.Height);
				pnlSettings.Visible = true;
				Controls.Add(pnlSettings);
				Controls.Remove(laySettings);
				pnlSettingsInner.Controls.Add(laySettings);
			}

			if (GraphicsUtils.DpiRatioX > 1f)
			{
				// workaround for problem of button's image being resized if layout control item size
				// has constraints
				itemButtonProcess.SizeConstraintsType = SizeConstraintsType.Default;
			}

			// Freezes laySettings at its size after the re-parenting and DPI adjustments, so it
			// cannot grow past that size. The same width, scaled by the DPI ratio, is used for
			// maxSize near the end of the constructor.
			laySettings.MaximumSize = laySettings.Size;

			BackColor = Constants.BackColorStep2LeftPanel;

			// The index order of these eight buttons matters to the real-estate branches below,
			// which write presetButtons[0] through [7] to label the matching entries of the short
			// list.
			presetButtons = new[]
				{
					btnDefault, btnBalanced, btnRealistic, btnNatural, btnPainterly,
					btnVibrant, btnSurreal, btnGrunge
				};

			// Each preset button gets the same skin and colour. The Tahoma font is a new Font
			// object for each button, while the real-estate edition shares
			// Constants.FontPresetsRE. All eight buttons share the one PresetButtonCheckedChanged
			// handler.
			foreach (CheckButton button in presetButtons)
			{
				button.LookAndFeel.SkinName = "EssentialsFourthSkin";
				button.LookAndFeel.UseDefaultLookAndFeel = false;

				button.Font = LightRegistry.IsRealEstateEdition
					? Constants.FontPresetsRE
					: new Font("Tahoma", 9, FontStyle.Bold);

				button.ForeColor = Constants.ForeColorStep2LeftPanel;
				button.CheckedChanged += PresetButtonCheckedChanged;
			}

			// Three different skins are used: one for Process, one for the combobox and one for
			// the help panel. UseDefaultLookAndFeel is set to false on each control so that its
			// own SkinName takes effect instead of the application default.
			btnProcess.LookAndFeel.UseDefaultLookAndFeel = false;
			btnProcess.LookAndFeel.SkinName = "EssentialsMainSkin";

			cbxPresets.LookAndFeel.UseDefaultLookAndFeel = false;
			cbxPresets.LookAndFeel.SkinName = "EssentialsSecondarySkin";

			pnlHelp.LookAndFeel.UseDefaultLookAndFeel = false;
			pnlHelp.LookAndFeel.SkinName = "EssentialsThirdSkin";

			// Loads localised captions into this form through ImageInputForm's shared loader.
			// itemSharpnessEF's caption is assigned right after it, so that text is the last one
			// written here.
			ImageInputForm.LoadLocalText(this);

			itemSharpnessEF.Text = LocalText.TextEFC_SliderSharpness;

			// Each group in SettingsLayoutGroups gets a bold title font (or the real-estate preset
			// font) and near/centre alignment for both its title and its item captions.
			// UseTextOptions is switched on so that the HAlignment and VAlignment values are
			// applied.
			foreach (LayoutControlGroup group in SettingsLayoutGroups)
			{
				group.AppearanceGroup.Font = LightRegistry.IsRealEstateEdition
					? Constants.FontPresetsRE
					: new Font("Microsoft Sans Serif", 10.5f, FontStyle.Bold);

				group.AppearanceGroup.Options.UseTextOptions = true;
				group.AppearanceGroup.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
				group.AppearanceGroup.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;

				group.AppearanceItemCaption.Options.UseTextOptions = true;
				group.AppearanceItemCaption.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
				group.AppearanceItemCaption.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			}

			// The preset combobox is drawn without its own border and with a transparent
			// background. Its drop-down popup instead gets a simple border in
			// Constants.BorderColorComboBoxes, with UseBorderColor enabled so that colour is used.
			cbxPresets.Properties.BorderStyle = BorderStyles.NoBorder;
			cbxPresets.Properties.Appearance.Options.UseBorderColor = false;
			cbxPresets.Properties.Appearance.BackColor = Color.Transparent;
			cbxPresets.Properties.Appearance.BorderColor = Constants.BorderColorComboBoxes;
			cbxPresets.Properties.PopupBorderStyle = PopupBorderStyles.Simple;
			cbxPresets.Properties.AppearanceDropDown.Options.UseBorderColor = true;
			cbxPresets.Properties.AppearanceDropDown.BorderColor = Constants.BorderColorComboBoxes;

			// Buttons[0] is the combobox's first editor button. Its caption is drawn in light grey
			// (225, 225, 225) and trimmed character by character when it does not fit.
			cbxPresets.Properties.Buttons[0].Appearance.ForeColor = Color.FromArgb(225, 225, 225);
			cbxPresets.Properties.Buttons[0].Appearance.Font = LightRegistry.IsRealEstateEdition
				? Constants.FontPresetsRE
				: new Font("Tahoma", 9, FontStyle.Regular);

			cbxPresets.Properties.Buttons[0].Appearance.Options.UseTextOptions = true;
			cbxPresets.Properties.Buttons[0].Appearance.TextOptions.Trimming = DevExpress.Utils.Trimming.Character;

			// Clicks on the combobox's editor buttons go to PresetButtonClicked. This is separate
			// from SelectedIndexChanged, which is hooked near the end of the constructor.
			cbxPresets.ButtonClick += PresetButtonClicked;

			// Only the width of the presets item's maximum size is scaled by the DPI ratio; the
			// height stays as designed. For example, 200 at ratio 1.5 becomes 300, and the int
			// cast drops any fraction, so 201 at 1.25 gives 251.
			itemPresets.MaxSize = new Size((int)(itemPresets.MaxSize.Width * GraphicsUtils.DpiRatioX),
				itemPresets.MaxSize.Height);

			// One chained assignment gives the item captions of all five settings groups the same
			// ForeColorStandard.
			grpSettingsDE.AppearanceItemCaption.ForeColor = grpSettingsTC.AppearanceItemCaption.ForeColor =
				grpSettingsCO.AppearanceItemCaption.ForeColor = grpSettingsTB.AppearanceItemCaption.ForeColor =
				grpSettingsEF.AppearanceItemCaption.ForeColor = ForeColorStandard;
			lblHelp.Appearance.ForeColor = ForeColorStandard;

			// The light-smoothing control gets its colour in several places: its appearance (with
			// UseForeColor on so the value is used), its own ForeColor, its layout item caption,
			// and SetForeColorHierarchy for what it contains.
			ctrlLightSmoothingDE.Appearance.Options.UseForeColor = true;
			ctrlLightSmoothingDE.Appearance.ForeColor = ctrlLightSmoothingDE.ForeColor =
				itemLightSmoothingDE.AppearanceItemCaption.ForeColor = ForeColorStandard;
			ctrlLightSmoothingDE.SetForeColorHierarchy(ForeColorStandard);
			// Group titles use ForeColorTitle, while captions and labels elsewhere use
			// ForeColorStandard.
			grpPresets.AppearanceGroup.ForeColor = grpMain.AppearanceGroup.ForeColor = ForeColorTitle;
			lblPreset.ForeColor = ForeColorStandard;
			ctrlLightSmoothingDE.Padding = Padding.Empty;

			
			grpPreview.PaintAppearanceGroup.AppearanceGroup.BackColor = Constants.BackColorStep2MiddlePanel;

			// The designer's Text is used as a composite format string. Argument 0 is
			// Constants.ApplicationName and argument 1 is the version string for the edition,
			// checked in the order LorleDex, then FDK, then the plain Version. string.Format
			// throws if Text refers to an index above 1.
			if (LightRegistry.IsLorleDexVersion)
				Text = string.Format(Text, Constants.ApplicationName, Constants.VersionLorleDex);
			else if (LightRegistry.IsFDKVersion)
				Text = string.Format(Text, Constants.ApplicationName, Constants.VersionFDK);
			else
				Text = string.Format(Text, Constants.ApplicationName, Constants.Version);
		

			FormClosing += PreviewForm_FormClosing;

			SetToolTips();

			// One defaults object per method, each constructed for its method and then reset with
			// SetDefault. The slider DefaultValue assignments further down read from these
			// objects, so they must exist first. de, tc, co and tb are built on the Details,
			// Tones, ColorChroma and Balance tone-mapping methods, and ef on Fusion blending.
			deDefaultSettings = new ToneMappingSettings(EToneMappingMethod.Details);
			tcDefaultSettings = new ToneMappingSettings(EToneMappingMethod.Tones);
			coDefaultSettings = new ToneMappingSettings(EToneMappingMethod.ColorChroma);
			tbDefaultSettings = new ToneMappingSettings(EToneMappingMethod.Balance);
			efDefaultSettings = new BlendingSettings(EBlendingType.Fusion);

			deDefaultSettings.SetDefault();
			tcDefaultSettings.SetDefault();
			coDefaultSettings.SetDefault();
			tbDefaultSettings.SetDefault();
			efDefaultSettings.SetDefault();


			// fiDefaultSettings is created only in the real-estate edition, with RealisticFusion
			// blending. It is read only inside the later block guarded by the same edition check,
			// which sets the FI slider defaults.
			if (LightRegistry.IsRealEstateEdition)
			{
				fiDefaultSettings = new BlendingSettings(EBlendingType.RealisticFusion);
				fiDefaultSettings.SetDefault();
			}

			// thumbSettings is index-aligned with thumbNames: entry i is labelled by
			// thumbNames[i], and both arrays hold 37 entries. For example, index 10 is ColorChroma
			// tone mapping with the built-in Default contrast preset, labelled
			// TextPresetThumbnailsOptimizerVibrant. Any insertion or reordering here must be
			// mirrored in thumbNames.
			thumbSettings = new XmpSettings[]
				{
					new ToneMappingSettings(EToneMappingMethod.Details, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Default, DocumentType),
					new BlendingSettings(EBlendingType.Fusion, XmpSettings.ESettingsType.Default),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly3, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly4, DocumentType),
					new BlendingSettings(EBlendingType.Fusion,
						BlendingSettings.EFusionAdjustBuiltinPreset.Optimizer1),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Surreal1, DocumentType),
					new BlendingSettings(EBlendingType.Fusion,
						BlendingSettings.EFusionAdjustBuiltinPreset.Default),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Grunge1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Grunge2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Creative1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Creative2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Creative3, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Enhanced, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.Optimizer2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance,
						ToneMappingSettings.EToneBalancerBuiltinPreset.RealisticAlternative1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.Soft, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Soft1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Soft2, DocumentType),
					new BlendingSettings(EBlendingType.Fusion,
						BlendingSettings.EFusionAdjustBuiltinPreset.Use1Image),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Smooth1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Smooth2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Tones,
						ToneMappingSettings.EToneCompressorBuiltinPreset.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance,
						ToneMappingSettings.EToneBalancerBuiltinPreset.Vibrant, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.BlackAndWhite1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.BlackAndWhite2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.BlackAndWhite, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance,
						ToneMappingSettings.EToneBalancerBuiltinPreset.BlackAndWhite, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Tones,
						ToneMappingSettings.EToneCompressorBuiltinPreset.BlackAndWhite, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.BlackAndWhite3, DocumentType),
					new BlendingSettings(EBlendingType.Fusion,
						BlendingSettings.EFusionAdjustBuiltinPreset.BlackAndWhite),
					new BlendingSettings(EBlendingType.Fusion,
						BlendingSettings.EFusionAdjustBuiltinPreset.Optimizer2)
				};

			// In the real-estate edition the thumbnail table is rebuilt. The 22 extra settings go
			// to the front, with the 22 names of reExtraNames at the same indexes, and any base
			// entry equal to one of them is dropped so it does not appear twice.
			if (LightRegistry.IsRealEstateEdition)
			{
				XmpSettings[] reExtraItems = new XmpSettings[]
				{
					new BlendingSettings(EBlendingType.Fusion, XmpSettings.ESettingsType.Default),
					new ToneMappingSettings(EToneMappingMethod.Balance, XmpSettings.ESettingsType.Default, DocumentType),
					new BlendingSettings(EBlendingType.RealisticFusion, XmpSettings.ESettingsType.Default),
					new BlendingSettings(EBlendingType.RealisticFusion,
						BlendingSettings.EFusionRealisticBuiltinPreset.RealEstate1),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.OptimizerArchitecture, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.REOptimizer1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance,
						ToneMappingSettings.EToneBalancerBuiltinPreset.RealEstate, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Enhanced, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.Optimizer2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance,
						ToneMappingSettings.EToneBalancerBuiltinPreset.RealisticAlternative1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance,
						ToneMappingSettings.EToneBalancerBuiltinPreset.Vibrant, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.Soft, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Soft1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Soft2, DocumentType),
					new BlendingSettings(EBlendingType.Fusion, BlendingSettings.EFusionAdjustBuiltinPreset.Use1Image),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Smooth1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Smooth2, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Tones,
						ToneMappingSettings.EToneCompressorBuiltinPreset.Default, DocumentType),
				};

				string[] reExtraNames = new[]
				{
					LocalText.TextPresetThumbnailsFusionDefault,
					LocalText.TextPresetThumbnailsToneBalancerDefault,
					LocalText.TextPresetThumbnailsRealisticDefault,
					LocalText.TextPresetThumbnailsRealisticInterior2,
					LocalText.TextPresetThumbnailsContrastOptimizerArchitecture,
					LocalText.TextPresetThumbnailsEnhancerArchitecture2,
					LocalText.TextPresetThumbnailsToneBalancerArchitecture3,
					LocalText.TextPresetThumbnailsEnhancerDefault,
					LocalText.TextPresetThumbnailsContrastOptimizerDefault,
					LocalText.TextPresetThumbnailsOptimizerVibrant,
					LocalText.TextPresetThumbnailsEnhancerEnhanced,
					LocalText.TextPresetThumbnailsOptimizerEnhanced2,
					LocalText.TextPresetThumbnailsToneBalancerRealistic2,
					LocalText.TextPresetThumbnailsCompressorDefault,
					LocalText.TextPresetThumbnailsToneBalancerVibrant2,
					LocalText.TextPresetThumbnailsEnhancerSoft,
					LocalText.TextPresetThumbnailsEnhancerSoft2,
					LocalText.TextPresetThumbnailsEnhancerSoft3,
					LocalText.TextPresetThumbnailsEnhancerSoft4,
					LocalText.TextPresetThumbnailsEnhancerSmooth,
					LocalText.TextPresetThumbnailsEnhancerSmooth2,
					LocalText.TextPresetThumbnailsCompressorDeep,
				};

				// The work is done on list copies so entries can be removed and inserted while
				// settings and names stay at the same indexes.
				var thumbsSettingList = new List<XmpSettings>(thumbSettings);
				var thumbsNameList = new List<string>(thumbNames);

				// For each extra item, the inner loop finds the first base entry for which Equals
				// returns true. It removes that setting and the name at the same index, then
				// stops, so one extra removes at most one base entry. The extras are not in the
				// lists yet, so an extra never matches another extra, and null entries are skipped
				// by the check.
				int i, j;
				for (i = 0; i < reExtraItems.Length; ++i)
				{
					AldeFen.Processing.Settings.XmpSettings item = reExtraItems[i];
					for (j = 0; j < thumbsSettingList.Count; ++j)
					{
						var settings1 = thumbsSettingList[j];
						if (settings1 != null && settings1.Equals(item))
						{
							thumbsSettingList.RemoveAt(j);
							thumbsNameList.RemoveAt(j);
							break;
						}
					}
				}

				// The extras are inserted only after all removals, so the final order is the 22
				// extras as listed, followed by the remaining base entries in their original
				// order. If, say, 15 base entries matched, both arrays end up with 22 + (37 - 15)
				// = 44 entries.
				thumbsSettingList.InsertRange(0, reExtraItems);
				thumbsNameList.InsertRange(0, reExtraNames);

				thumbSettings = thumbsSettingList.ToArray();
				thumbNames = thumbsNameList.ToArray();
			}

			// Default nine-entry short list. The real-estate edition replaces it below with an
			// eight-entry list chosen by isSingle.
			thumbSettingsShortList = new XmpSettings[]
				{
					new ToneMappingSettings(EToneMappingMethod.Details, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma, XmpSettings.ESettingsType.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Balance, XmpSettings.ESettingsType.Default, DocumentType),
					new BlendingSettings(EBlendingType.Fusion, XmpSettings.ESettingsType.Default),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.ColorChroma,
						ToneMappingSettings.EContrastOptimizerBuiltinPreset.Default, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Surreal1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Grunge1, DocumentType),
					new ToneMappingSettings(EToneMappingMethod.Details,
						ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Enhanced, DocumentType)
				};

			// Real-estate edition only. The short list is rebuilt, and each presetButtons[i] is
			// relabelled with the name paired with short-list entry i, the same name that labels
			// that setting in the thumbnail tables.
			if (LightRegistry.IsRealEstateEdition)
			{
				// The multi-file list includes Fusion and RealisticFusion blending entries, with
				// RealisticFusion at default settings first. The single-file list below holds only
				// tone-mapping entries.
				if (!isSingle)
				{
					thumbSettingsShortList = new XmpSettings[]
						{
							new BlendingSettings(EBlendingType.RealisticFusion, XmpSettings.ESettingsType.Default),
							new ToneMappingSettings(EToneMappingMethod.Balance, XmpSettings.ESettingsType.Default, DocumentType),
							new BlendingSettings(EBlendingType.Fusion, XmpSettings.ESettingsType.Default),
							new ToneMappingSettings(EToneMappingMethod.Details, XmpSettings.ESettingsType.Default, DocumentType),
							new BlendingSettings(EBlendingType.RealisticFusion,
								BlendingSettings.EFusionRealisticBuiltinPreset.RealEstate1),
							new ToneMappingSettings(EToneMappingMethod.ColorChroma,
								ToneMappingSettings.EContrastOptimizerBuiltinPreset.OptimizerArchitecture, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.ColorChroma, XmpSettings.ESettingsType.Default, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.ColorChroma,
								ToneMappingSettings.EContrastOptimizerBuiltinPreset.Default, DocumentType)
						};

					// Labels follow the list above index for index. For example, entry 7,
					// ColorChroma with the built-in Default preset, is labelled
					// TextPresetThumbnailsOptimizerVibrant, the same pairing as in thumbNames.
					presetButtons[0].Text = LocalText.TextPresetThumbnailsRealisticDefault;
					presetButtons[1].Text = LocalText.TextPresetThumbnailsToneBalancerDefault;
					presetButtons[2].Text = LocalText.TextPresetThumbnailsFusionDefault;
					presetButtons[3].Text = LocalText.TextPresetThumbnailsEnhancerDefault;
					presetButtons[4].Text = LocalText.TextPresetThumbnailsRealisticInterior2;
					presetButtons[5].Text = LocalText.TextPresetThumbnailsContrastOptimizerArchitecture;
					presetButtons[6].Text = LocalText.TextPresetThumbnailsContrastOptimizerDefault;
					presetButtons[7].Text = LocalText.TextPresetThumbnailsOptimizerVibrant;
				}
				else
				{
					thumbSettingsShortList = new XmpSettings[]
						{
							new ToneMappingSettings(EToneMappingMethod.Balance, XmpSettings.ESettingsType.Default, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.Details, XmpSettings.ESettingsType.Default, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.Details,
								ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly1, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.Details,
								ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Enhanced, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.ColorChroma,
								ToneMappingSettings.EContrastOptimizerBuiltinPreset.OptimizerArchitecture, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.ColorChroma, XmpSettings.ESettingsType.Default, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.ColorChroma,
								ToneMappingSettings.EContrastOptimizerBuiltinPreset.Default, DocumentType),
							new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Default, DocumentType)
						};

					// Labels for the single-file list, index for index. For example, button 2
					// names the Painterly1 Details entry, and button 7 names the default Tones
					// entry.
					presetButtons[0].Text = LocalText.TextPresetThumbnailsToneBalancerDefault;
					presetButtons[1].Text = LocalText.TextPresetThumbnailsEnhancerDefault;
					presetButtons[2].Text = LocalText.TextPresetThumbnailsEnhancerPainterly;
					presetButtons[3].Text = LocalText.TextPresetThumbnailsEnhancerEnhanced;
					presetButtons[4].Text = LocalText.TextPresetThumbnailsContrastOptimizerArchitecture;
					presetButtons[5].Text = LocalText.TextPresetThumbnailsContrastOptimizerDefault;
					presetButtons[6].Text = LocalText.TextPresetThumbnailsOptimizerVibrant;
					presetButtons[7].Text = LocalText.TextPresetThumbnailsCompressorDefault;
				}
			}

			// customItemEnabled is cleared before the combobox's SelectedIndexChanged handler is
			// attached further down.
			customItemEnabled = false;

			// Each slider in this block gets a raw range of -100 to 100, DividingFactor 10 and a
			// tick every 10 steps, which gives 21 tick marks from -100 through 0 to 100. Sliders
			// not set up here, such as the strength sliders, keep whatever range they already
			// have.
			itemLumDE.DividingFactor = 10;
			itemLumDE.SliderControl.Properties.Minimum = -100;
			itemLumDE.SliderControl.Properties.Maximum = 100;
			itemLumDE.SliderControl.Properties.TickFrequency = 10;

			itemMicroContrastDE.DividingFactor = 10;
			itemMicroContrastDE.SliderControl.Properties.Minimum = -100;
			itemMicroContrastDE.SliderControl.Properties.Maximum = 100;
			itemMicroContrastDE.SliderControl.Properties.TickFrequency = 10;

			itemBrightnessDE.DividingFactor = 10;
			itemBrightnessDE.SliderControl.Properties.Minimum = -100;
			itemBrightnessDE.SliderControl.Properties.Maximum = 100;
			itemBrightnessDE.SliderControl.Properties.TickFrequency = 10;

			itemColorSatDE.DividingFactor = 10;
			itemColorSatDE.SliderControl.Properties.Minimum = -100;
			itemColorSatDE.SliderControl.Properties.Maximum = 100;
			itemColorSatDE.SliderControl.Properties.TickFrequency = 10;

			itemAccentEF.DividingFactor = 10;
			itemAccentEF.SliderControl.Properties.Minimum = -100;
			itemAccentEF.SliderControl.Properties.Maximum = 100;
			itemAccentEF.SliderControl.Properties.TickFrequency = 10;

			itemColorSatFusionEF.DividingFactor = 10;
			itemColorSatFusionEF.SliderControl.Properties.Minimum = -100;
			itemColorSatFusionEF.SliderControl.Properties.Maximum = 100;
			itemColorSatFusionEF.SliderControl.Properties.TickFrequency = 10;

			itemBlendingPointEF.DividingFactor = 10;
			itemBlendingPointEF.SliderControl.Properties.Minimum = -100;
			itemBlendingPointEF.SliderControl.Properties.Maximum = 100;
			itemBlendingPointEF.SliderControl.Properties.TickFrequency = 10;

			// Sharpness is the only slider in this block whose range starts at 0, giving 11 ticks
			// from 0 to 100.
			itemSharpnessEF.DividingFactor = 10;
			itemSharpnessEF.SliderControl.Properties.Minimum = 0;
			itemSharpnessEF.SliderControl.Properties.Maximum = 100;
			itemSharpnessEF.SliderControl.Properties.TickFrequency = 10;

			itemMidtonesContrastEF.DividingFactor = 10;
			itemMidtonesContrastEF.SliderControl.Properties.Minimum = -100;
			itemMidtonesContrastEF.SliderControl.Properties.Maximum = 100;
			itemMidtonesContrastEF.SliderControl.Properties.TickFrequency = 10;

			itemBrightnessTC.DividingFactor = 10;
			itemBrightnessTC.SliderControl.Properties.Minimum = -100;
			itemBrightnessTC.SliderControl.Properties.Maximum = 100;
			itemBrightnessTC.SliderControl.Properties.TickFrequency = 10;

			itemCompressionTC.DividingFactor = 10;
			itemCompressionTC.SliderControl.Properties.Minimum = -100;
			itemCompressionTC.SliderControl.Properties.Maximum = 100;
			itemCompressionTC.SliderControl.Properties.TickFrequency = 10;

			itemContrastAdaptTC.DividingFactor = 10;
			itemContrastAdaptTC.SliderControl.Properties.Minimum = -100;
			itemContrastAdaptTC.SliderControl.Properties.Maximum = 100;
			itemContrastAdaptTC.SliderControl.Properties.TickFrequency = 10;

			itemColorSatTC.DividingFactor = 10;
			itemColorSatTC.SliderControl.Properties.Minimum = -100;
			itemColorSatTC.SliderControl.Properties.Maximum = 100;
			itemColorSatTC.SliderControl.Properties.TickFrequency = 10;

			itemColorTempTC.DividingFactor = 10;
			itemColorTempTC.SliderControl.Properties.Minimum = -100;
			itemColorTempTC.SliderControl.Properties.Maximum = 100;
			itemColorTempTC.SliderControl.Properties.TickFrequency = 10;

			itemCompressionCO.DividingFactor = 10;
			itemCompressionCO.SliderControl.Properties.Minimum = -100;
			itemCompressionCO.SliderControl.Properties.Maximum = 100;
			itemCompressionCO.SliderControl.Properties.TickFrequency = 10;

			itemMidtoneCO.DividingFactor = 10;
			itemMidtoneCO.SliderControl.Properties.Minimum = -100;
			itemMidtoneCO.SliderControl.Properties.Maximum = 100;
			itemMidtoneCO.SliderControl.Properties.TickFrequency = 10;

			itemColorSatCO.DividingFactor = 10;
			itemColorSatCO.SliderControl.Properties.Minimum = -100;
			itemColorSatCO.SliderControl.Properties.Maximum = 100;
			itemColorSatCO.SliderControl.Properties.TickFrequency = 10;

			itemLightingTB.DividingFactor = 10;
			itemLightingTB.SliderControl.Properties.Minimum = -100;
			itemLightingTB.SliderControl.Properties.Maximum = 100;
			itemLightingTB.SliderControl.Properties.TickFrequency = 10;

			itemBrightnessTB.DividingFactor = 10;
			itemBrightnessTB.SliderControl.Properties.Minimum = -100;
			itemBrightnessTB.SliderControl.Properties.Maximum = 100;
			itemBrightnessTB.SliderControl.Properties.TickFrequency = 10;

			itemColorSatTB.DividingFactor = 10;
			itemColorSatTB.SliderControl.Properties.Minimum = -100;
			itemColorSatTB.SliderControl.Properties.Maximum = 100;
			itemColorSatTB.SliderControl.Properties.TickFrequency = 10;

			// Set slider values
			// -----------------

			itemLumDE.DefaultValue = deDefaultSettings.Luminosity;
			// Each DefaultValue is read from the defaults object for the slider's method, one
			// property per slider. For example, itemMidtoneCO takes coDefaultSettings.Gamma, and
			// itemBrightnessBoostTB takes tbDefaultSettings.Compression.
			itemMicroContrastDE.DefaultValue = deDefaultSettings.MicroContrast;
			itemStrengthDE.DefaultValue = deDefaultSettings.Strength;
			ctrlLightSmoothingDE.Slider.DefaultValue = deDefaultSettings.Smoothing;

			itemBrightnessTC.DefaultValue = tcDefaultSettings.Brightness;
			itemColorSatTC.DefaultValue = tcDefaultSettings.ColorSaturation;
			itemColorTempTC.DefaultValue = tcDefaultSettings.Temperature;
			itemCompressionTC.DefaultValue = tcDefaultSettings.Compression;
			itemContrastAdaptTC.DefaultValue = tcDefaultSettings.Contrast;

			itemStrengthCO.DefaultValue = coDefaultSettings.Strength;
			itemCompressionCO.DefaultValue = coDefaultSettings.Compression;
			itemLightingEffectCO.DefaultValue = coDefaultSettings.LightingEffect;
			itemMidtoneCO.DefaultValue = coDefaultSettings.Gamma;
			itemColorSatCO.DefaultValue = coDefaultSettings.ColorSaturation;

			itemStrengthTB.DefaultValue = tbDefaultSettings.Strength;
			itemLightingTB.DefaultValue = tbDefaultSettings.Lighting;
			itemBrightnessBoostTB.DefaultValue = tbDefaultSettings.Compression;

			itemAccentEF.DefaultValue = efDefaultSettings.AdjustAccentuation;
			itemBlendingPointEF.DefaultValue = efDefaultSettings.AdjustBlendingPoint;
			itemColorSatFusionEF.DefaultValue = efDefaultSettings.AdjustColorSaturation;
			itemMidtonesContrastEF.DefaultValue = efDefaultSettings.AdjustMidtone;
			itemSharpnessEF.DefaultValue = efDefaultSettings.AdjustSharpness;

			// Hook up slider events
			// ---------------------

			itemBrightnessTC.SliderValueHasChanged += (SliderValueHasChanged);
			// Every slider in this block is subscribed to the one SliderValueHasChanged handler. A
			// slider added to the form needs its own subscription here, or its changes never reach
			// that handler.
			itemCompressionTC.SliderValueHasChanged += (SliderValueHasChanged);
			itemContrastAdaptTC.SliderValueHasChanged += (SliderValueHasChanged);
			itemColorSatTC.SliderValueHasChanged += (SliderValueHasChanged);
			itemColorTempTC.SliderValueHasChanged += (SliderValueHasChanged);

			itemStrengthCO.SliderValueHasChanged += (SliderValueHasChanged);
			itemCompressionCO.SliderValueHasChanged += (SliderValueHasChanged);
			itemLightingEffectCO.SliderValueHasChanged += (SliderValueHasChanged);
			itemMidtoneCO.SliderValueHasChanged += (SliderValueHasChanged);
			itemColorSatCO.SliderValueHasChanged += (SliderValueHasChanged);

			itemStrengthTB.SliderValueHasChanged += (SliderValueHasChanged);
			itemLightingTB.SliderValueHasChanged += (SliderValueHasChanged);
			itemBrightnessBoostTB.SliderValueHasChanged += (SliderValueHasChanged);
			itemBrightnessTB.SliderValueHasChanged += (SliderValueHasChanged);
			itemColorSatTB.SliderValueHasChanged += (SliderValueHasChanged);

			itemAccentEF.SliderValueHasChanged += (SliderValueHasChanged);
			itemBlendingPointEF.SliderValueHasChanged += (SliderValueHasChanged);
			itemColorSatDE.SliderValueHasChanged += (SliderValueHasChanged);
			itemColorSatFusionEF.SliderValueHasChanged += (SliderValueHasChanged);
			itemLumDE.SliderValueHasChanged += (SliderValueHasChanged);
			itemBrightnessDE.SliderValueHasChanged += (SliderValueHasChanged);
			// new EventHandler(...) is the explicit form of the same method-group subscription
			// used on the other lines.
			itemSharpnessEF.SliderValueHasChanged += new EventHandler(SliderValueHasChanged);
			itemMidtonesContrastEF.SliderValueHasChanged += (SliderValueHasChanged);
			// The light-smoothing control raises SettingsChanged rather than
			// SliderValueHasChanged, and that event is routed to the same handler.
			ctrlLightSmoothingDE.SettingsChanged += SliderValueHasChanged;
			itemStrengthDE.SliderValueHasChanged += SliderValueHasChanged;
			itemMicroContrastDE.SliderValueHasChanged += SliderValueHasChanged;

			// Real-estate-only FI sliders use the same -100 to 100 range, except
			// itemLocalContrastFI, which runs from 0 to 100. Their defaults come from
			// fiDefaultSettings, which exists only in this edition, and they then join the shared
			// change handler.
			if (LightRegistry.IsRealEstateEdition)
			{
				itemHighlightsFI.DividingFactor = 10;
				itemHighlightsFI.SliderControl.Properties.Minimum = -100;
				itemHighlightsFI.SliderControl.Properties.Maximum = 100;
				itemHighlightsFI.SliderControl.Properties.TickFrequency = 10;

				itemShadowsFI.DividingFactor = 10;
				itemShadowsFI.SliderControl.Properties.Minimum = -100;
				itemShadowsFI.SliderControl.Properties.Maximum = 100;
				itemShadowsFI.SliderControl.Properties.TickFrequency = 10;

				itemBrightnessFI.DividingFactor = 10;
				itemBrightnessFI.SliderControl.Properties.Minimum = -100;
				itemBrightnessFI.SliderControl.Properties.Maximum = 100;
				itemBrightnessFI.SliderControl.Properties.TickFrequency = 10;

				itemColorSatFI.DividingFactor = 10;
				itemColorSatFI.SliderControl.Properties.Minimum = -100;
				itemColorSatFI.SliderControl.Properties.Maximum = 100;
				itemColorSatFI.SliderControl.Properties.TickFrequency = 10;

				itemLocalContrastFI.DividingFactor = 10;
				itemLocalContrastFI.SliderControl.Properties.Minimum = 0;
				itemLocalContrastFI.SliderControl.Properties.Maximum = 100;
				itemLocalContrastFI.SliderControl.Properties.TickFrequency = 10;

				itemHighlightsFI.DefaultValue = fiDefaultSettings.RealisticHighlights;
				itemShadowsFI.DefaultValue = fiDefaultSettings.RealisticShadows;
				itemBrightnessFI.DefaultValue = fiDefaultSettings.RealisticMidtone;
				itemColorSatFI.DefaultValue = fiDefaultSettings.RealisticColorSaturation;
				itemLocalContrastFI.DefaultValue = fiDefaultSettings.RealisticSharpness;

				itemHighlightsFI.SliderValueHasChanged += SliderValueHasChanged;
				itemShadowsFI.SliderValueHasChanged += SliderValueHasChanged;
				itemBrightnessFI.SliderValueHasChanged += SliderValueHasChanged;
				itemColorSatFI.SliderValueHasChanged += SliderValueHasChanged;
				itemLocalContrastFI.SliderValueHasChanged += SliderValueHasChanged;
			}

			// Attached only after the sliders, preset lists and button labels are in place, so
			// SelectedPresetChanged works against a fully built set of settings.
			cbxPresets.SelectedIndexChanged += SelectedPresetChanged;

			// The four empty spacer items are removed from grpImagePreview, then disposed and
			// their fields set to null. This happens before grpImagePreview.Width is read below,
			// so that width is measured without the spacers and taken as the preview's maximum
			// width.
			grpImagePreview.Remove(emptyTop);
			grpImagePreview.Remove(emptyBottom);
			grpImagePreview.Remove(emptyLeft);
			grpImagePreview.Remove(emptyRight);

			emptyTop.Dispose(); emptyTop = null;
			emptyBottom.Dispose(); emptyBottom = null;
			emptyLeft.Dispose(); emptyLeft = null;
			emptyRight.Dispose(); emptyRight = null;

			// retrieve clear size of grpImagPreview:
			maxPreviewWidth = grpImagePreview.Width;

			// The preview layout takes the full client height, including the real-estate extra 10
			// pixels when that edition is active.
			layPreview.Height = ClientSize.Height;

			// maxSize is the DPI-scaled settings width plus the preview width, at client height.
			// For example, a settings width of 300 at ratio 1.25 gives 375, and adding an 800-wide
			// preview gives 1175.
			maxSize = new Size((int)(laySettings.Size.Width * GraphicsUtils.DpiRatioX) + layPreview.Size.Width, ClientSize.Height);

			var res = new ComponentResourceManager(typeof(PreviewForm));
			// Zoom images come from the embedded resource set
			// DorveDex.Resources.EssentialsControlImages in this assembly.
			var rm = new System.Resources.ResourceManager("DorveDex.Resources.EssentialsControlImages", typeof(PreviewForm).Assembly);

			// The real-estate edition and non-tablet mode both load the plain zoom images; only
			// the tablet branch picks a DPI-dependent variant.
			if (LightRegistry.IsRealEstateEdition)
			{
				imgZoomInOn = (Image)rm.GetObject("zoom_in");
				imgZoomInOff = (Image)rm.GetObject("zoom_in_disabled");

				imgZoomOutOn = (Image)rm.GetObject("zoom_out");
				imgZoomOutOff = (Image)rm.GetObject("zoom_out_disabled");
			}
			else if (Photomatix.Controls.Win32.TouchSupport.InTabletMode)
			{
				float zoomFactor = GraphicsUtils.DpiRatioX;

				// The suffix follows the DPI ratio: above 2 gives "_2x", above 1 up to and
				// including 2 gives "_1_25x", and 1 or less adds nothing. For example, ratios 1.5
				// and 2.0 both load "zoom_in_1_25x", while 2.5 loads "zoom_in_2x".
				imgZoomInOn = (Image)rm.GetObject("zoom_in" + (zoomFactor > 1f ? (zoomFactor > 2f ? "_2x" : "_1_25x") : ""));
				imgZoomInOff = (Image)rm.GetObject("zoom_in_disabled" + (zoomFactor > 1f ? (zoomFactor > 2f ? "_2x" : "_1_25x") : ""));

				imgZoomOutOn = (Image)rm.GetObject("zoom_out" + (zoomFactor > 1f ? (zoomFactor > 2f ? "_2x" : "_1_25x") : ""));
				imgZoomOutOff = (Image)rm.GetObject("zoom_out_disabled" + (zoomFactor > 1f ? (zoomFactor > 2f ? "_2x" : "_1_25x") : ""));
			}
			else
			{
				imgZoomInOn = (Image)rm.GetObject("zoom_in");
				imgZoomInOff = (Image)rm.GetObject("zoom_in_disabled");

				imgZoomOutOn = (Image)rm.GetObject("zoom_out");
				imgZoomOutOff = (Image)rm.GetObject("zoom_out_disabled");
			}

			MinFactorLevel = 3;
			MaxFactorLevel = 4;

			// Each filter string holds description|pattern pairs, so both dialogs offer two
			// choices: XMP files and all files. The open dialog starts in the last opened folder,
			// and the save dialog starts in the XMP settings folder.
			openXmpDialog = new OpenFileDialog();
			openXmpDialog.InitialDirectory = RegistryAccess.LastOpenDirectory;
			openXmpDialog.DefaultExt = "xmp";
			openXmpDialog.Filter = "XMP files (*.xmp) |*.xmp|All files (*.*)|*.*";

			saveXmpDialog = new SaveFileDialog();
			saveXmpDialog.InitialDirectory = RegistryAccess.XmpSettingsPath;
			saveXmpDialog.DefaultExt = "xmp";
			saveXmpDialog.Filter = "XMP files (*.xmp) |*.xmp|All files (*.*)|*.*";

			/* Create Process and Show settings buttons for tablet devices */

			/* Process button */
			btnProcessTablet = new SimpleButton();
			// The tablet Process button copies btnProcess's caption and appearance, then gets a
			// larger 16.25-point font in the same family and style, and a fixed 188x54 size.
			btnProcessTablet.Text = btnProcess.Text;
			btnProcessTablet.Appearance.Assign(btnProcess.Appearance);
			this.Controls.Add(btnProcessTablet);

			// Set size and location
			btnProcessTablet.Size = new Size(188, 54);
			btnProcessTablet.Font = new Font(btnProcess.Font.Name, 16.25f, btnProcess.Font.Style, btnProcess.Font.Unit);
			// Size is set first because this position subtracts the button's width and height. It
			// sits 27 pixels from the right and 12 from the bottom; with a 1200x800 client area
			// that is (1200-188-27, 800-54-12) = (985, 734). Bottom-right anchoring keeps those
			// gaps when the form is resized.
			btnProcessTablet.Location = new Point(ClientSize.Width - btnProcessTablet.Width - 27, ClientSize.Height - btnProcessTablet.Height - 12);
			btnProcessTablet.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

			// Event
			btnProcessTablet.Click += new EventHandler(ProcessButtonClick);
			// All three tablet buttons are created in every mode but are visible only if tablet
			// mode is on when the form is constructed. This one routes its clicks to
			// ProcessButtonClick.
			btnProcessTablet.Visible = Photomatix.Controls.Win32.TouchSupport.InTabletMode;

			// Skins
			btnProcessTablet.LookAndFeel.SkinName = "EssentialsMainSkin";
			btnProcessTablet.LookAndFeel.UseDefaultLookAndFeel = false;


			/* "Show Settings" button for zoomed preview */
			btnShowSettingsTablet = new SimpleButton();
			btnShowSettingsTablet.Text = DynamicText.TextShowSettings;
			btnShowSettingsTablet.Appearance.Assign(btnProcess.Appearance);
			this.Controls.Add(btnShowSettingsTablet);

			// Set size and location
			btnShowSettingsTablet.Font = new Font(btnProcess.Font.Name, 11, btnProcess.Font.Style, btnProcess.Font.Unit);
			// The size is set before the location, which subtracts the height: with an 800-high
			// client area the button sits at y = 800-35-12 = 753, 15 pixels from the left,
			// anchored bottom-left.
			btnShowSettingsTablet.Size = new Size(120, 35);
			btnShowSettingsTablet.Location = new Point(15, ClientSize.Height - btnShowSettingsTablet.Height - 12);
			btnShowSettingsTablet.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

			// Event
			btnShowSettingsTablet.Click += new EventHandler(ShowSettingsClicked);
			btnShowSettingsTablet.Visible = Photomatix.Controls.Win32.TouchSupport.InTabletMode;

			// Skins
			btnShowSettingsTablet.LookAndFeel.SkinName = "EssentialsMainSkin";
			btnShowSettingsTablet.LookAndFeel.UseDefaultLookAndFeel = false;


			/* "Show Original" button for zoomed preview */
			btnShowPreview = new SimpleButton();
			btnShowPreview.Text = DynamicText.TextShowOriginal;
			btnShowPreview.Appearance.Assign(btnProcess.Appearance);
			btnShowPreview.Font = new Font(btnProcess.Font.Name, 11, btnProcess.Font.Style, btnProcess.Font.Unit);
			this.Controls.Add(btnShowPreview);

			// Set size and location
			btnShowPreview.Size = new Size(122, 35);
			// Same bottom gap as the Show Settings button, but 33 pixels from the left; this
			// button routes its clicks to ShowPreviewButtonClicked.
			btnShowPreview.Location = new Point(33, ClientSize.Height - btnShowPreview.Height - 12);
			btnShowPreview.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;

			// Event
			btnShowPreview.Click += new EventHandler(ShowPreviewButtonClicked);
			btnShowPreview.Visible = Photomatix.Controls.Win32.TouchSupport.InTabletMode;

			// Skins
			btnShowPreview.LookAndFeel.SkinName = "EssentialsMainSkin";
			btnShowPreview.LookAndFeel.UseDefaultLookAndFeel = false;
			
			if (LightRegistry.IsRealEstateEdition)
			{
				// In the real-estate edition the settings panel's scrollbar uses the flat skin.
				pnlSettings.VerticalScrollbar.UseFlatSkin = true;
			}

			// Called last, so the preview layout is set up after every control, image, size limit
			// and zoom level above has been assigned.
			InitPreviewLayout();
		}
	}
}
