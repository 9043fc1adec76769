/*
 * Holds one settings form's events, its integer method code and the settings object that goes with
 * each code, and the size math for the thumbnail strip in tablet and desktop modes. Listeners
 * subscribe to the public events, which the private Fire helpers raise with a null EventArgs.
 * CurrentMethod, IsToneMapping and CurrentSettings all read curMethod, so changing that value
 * changes which settings object and which group of sliders is in force. The settings fields come
 * in pairs per method: a working copy and a default copy.
 */
namespace DorveDex
{
  using DevExpress.Utils.Win;
  using DevExpress.XtraEditors;
  using DevExpress.XtraLayout;
  using DevExpress.XtraLayout.Utils;
  using Photomatix.Controls;
  using Photomatix.Controls.Win32;
  using DorveDex.Controls;
  using AldeFen;
  using AldeFen.Processing.Settings;
  using Photomatix.Misc;
  using Photomatix.Utils;
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;

  public partial class PreviewForm : XtraForm 
  {
    public event EventHandler MethodChanged; // called when the user selects a new method
    public event EventHandler SettingsChanged; // called when there is a change in settings
    public event EventHandler ProcessingNeeded;
    public event EventHandler ActionCancelled;
    public event EventHandler ZoomLevelChanged;

    /// <summary>
    /// Invoking an event that has no subscribers would throw a NullReferenceException, so the
    /// delegate is checked first. EventArgs is passed as null, so handlers must not dereference
    /// their second argument.
    /// </summary>
    private void FireMethodChanged()
    {
      if (MethodChanged != null)
        MethodChanged(this, null); 
    }

    /// <summary>
    /// Uses the same null check and null EventArgs as FireMethodChanged.
    /// </summary>
    private void FireSettingsChanged()
    {
      if (SettingsChanged != null)
        SettingsChanged(this, null);
    }

    /// <summary>
    /// Uses the same null check and null EventArgs as FireMethodChanged.
    /// </summary>
    private void FireProcessingNeeded()
    {
      if (ProcessingNeeded != null)
        ProcessingNeeded(this, null);
    }

    /// <summary>
    /// Uses the same null check and null EventArgs as FireMethodChanged.
    /// </summary>
    private void FireActionCancelled()
    {
      if (ActionCancelled != null)
        ActionCancelled(this, null);
    }

    /// <summary>
    /// Uses the same null check and null EventArgs as FireMethodChanged.
    /// </summary>
    private void FireZoomLevelChanged()
    {
      if (ZoomLevelChanged != null)
        ZoomLevelChanged(this, null);
    }


    #region Properties

    /// <summary>
    /// Read-only from outside. The codes in use are 1 to 4 for tone mapping and 10 for the ef
    /// settings; any other value falls through to the fi settings in CurrentSettings.
    /// </summary>
    public int CurrentMethod
    {
      get { return curMethod; }
    }



    /// <summary>
    /// True only for codes 1 through 4. For example, code 10 or code 0 gives false, and both of
    /// those select BlendingSettings in CurrentSettings.
    /// </summary>
    public bool IsToneMapping
    {
      get { return CurrentMethod == 1 || CurrentMethod == 2
        || CurrentMethod == 3 || CurrentMethod == 4; }
    }


    /// <summary>
    /// Picks the working settings object for curMethod by plain equality tests: 1 is de, 2 is tc, 3
    /// is co, 4 is tb and 10 is ef. Both ToneMappingSettings and BlendingSettings are handed back
    /// as SharedProcessingSettings, so callers see only the shared view.
    /// </summary>
    public SharedProcessingSettings CurrentSettings
    {
      get
      {
        if (curMethod == 1)
          return this.deSettings;
        if (curMethod == 2)
          return this.tcSettings;
        if (curMethod == 3)
          return this.coSettings;
        if (curMethod == 4)
          return this.tbSettings;
        if (curMethod == 10)
          return this.efSettings;

        // Every code not matched above lands here, including 0 and values outside the known set,
        // so this getter never returns from a missing case.
        return this.fiSettings;       // METHOD_FLOAT_IMAGE
      }
    }


    /// <summary>
    /// The base size is 88 in tablet mode and 116 otherwise, scaled by the vertical DPI ratio and
    /// truncated to an int. For example, at DpiRatioY 1.5 this gives 174 on the desktop and 132 in
    /// tablet mode.
    /// </summary>
    private static int ThumbnailLongSide
    {
      get { if (TouchSupport.InTabletMode)  return (int)(88 * GraphicsUtils.DpiRatioY);
            return (int)(116 * GraphicsUtils.DpiRatioY);
      }
    }

    public EHdrDocumentType DocumentType { get; set; }

    /// <summary>
    /// A new array is built on every call. Its order (DE, TC, CO, TB, EF, FI) follows the branch
    /// order of CurrentSettings.
    /// </summary>
    private LayoutControlGroup[] SettingsSliderGroups
    {
      get { return new LayoutControlGroup[] { grpSettingsDE, grpSettingsTC, grpSettingsCO, grpSettingsTB, grpSettingsEF, grpSettingsFI }; }
    }

    /// <summary>
    /// Holds the same groups as SettingsSliderGroups with grpPresets placed first, so each settings
    /// group sits one index later here than in that array.
    /// </summary>
    private LayoutControlGroup[] SettingsLayoutGroups
    {
      get { return new LayoutControlGroup[] { grpPresets, grpSettingsDE, grpSettingsTC, grpSettingsCO, grpSettingsTB, grpSettingsEF, grpSettingsFI }; }
    }

    /// <summary>
    /// True when the stored maximum width is at least 12 pixels larger than the primary screen's
    /// working area. For example, a working area of 1366 with maxSize.Width of 1378 gives true.
    /// </summary>
    private bool IsLowResScreen
    {
      get { return this.maxSize.Width >= Screen.PrimaryScreen.WorkingArea.Width + 12; }
    }

    /// <summary>
    /// In tablet mode the width fits two thumbnail columns plus their margin, separation gap, a
    /// 2-pixel border, the scrollbar thickness and ScrollMargin. The height also loses the process
    /// button's height and 12 more pixels. Otherwise the width fits one column, and the height is
    /// the client height minus 2.
    /// </summary>
    private Size ThumbnailPanelSize
    {
      get
      {
        if (TouchSupport.InTabletMode)
          return new Size((int)(TwoColumnThumbnailMargin + ThumbnailLongSide * 2 +
                            (TwoColumnThumbnailSeparationGap + 2 + pnlThumbs.VerticalScrollThickness + ScrollMargin) * GraphicsUtils.DpiRatioX),
                          this.ClientSize.Height - 2 - this.btnProcess.Height - 12);

        // Only the fixed pixel terms are scaled by DpiRatioX here, because ThumbnailLongSide is
        // already DPI-scaled. For example, at ratio 1.0 the width is 116 + 2 + scrollbar thickness
        // + ScrollMargin.
        return new Size((int)(ThumbnailLongSide + (2 + pnlThumbs.VerticalScrollThickness + ScrollMargin) * GraphicsUtils.DpiRatioX),
                        this.ClientSize.Height - 2);
      }
    }


    #endregion
    
    private const int additionalXforZoomButtonsInRE = 50;

    // Settings
    PreviewForm.MouseMessageFilter mouseMessageFilter;
    private bool mouseWheelEventRaisedManually;
    Photomatix.Controls.ScrollableDisplayableImageControl previewImage;

    private bool customItemEnabled;

        
    /// <summary>
    /// The two-letter prefixes match CurrentSettings: de is method 1 and co is method 3. The paired
    /// default object sits beside each working copy.
    /// </summary>
    private ToneMappingSettings deSettings, deDefaultSettings;
    private ToneMappingSettings coSettings, coDefaultSettings;
    /// <summary>
    /// tb is method 4 and tc is method 2.
    /// </summary>
    private ToneMappingSettings tbSettings, tbDefaultSettings;
    private ToneMappingSettings tcSettings, tcDefaultSettings;


      
    /// <summary>
    /// ef is method 10, and fi is the settings object for every other code.
    /// </summary>
    private BlendingSettings efSettings, efDefaultSettings;
    private BlendingSettings fiSettings, fiDefaultSettings;


    /// <summary>
    /// Two arrays of XMP settings: a full list and a shorter one.
    /// </summary>
    private AldeFen.Processing.Settings.XmpSettings[] thumbSettings;
    private AldeFen.Processing.Settings.XmpSettings[] thumbSettingsShortList;

    private bool silentSliderChange;
    private System.Drawing.Size maxSize;
    private int maxPreviewWidth;

    private bool silentPresetChange = false;
    private SimpleButton btnProcessTablet;
    private SimpleButton btnShowSettingsTablet;
    private SimpleButton btnShowPreview;
    /// <summary>
    /// Public, so code outside the form can reach the preset toggle buttons directly.
    /// </summary>
    public DevExpress.XtraEditors.CheckButton[] presetButtons;
    private System.Windows.Forms.FormWindowState previousWindowState;
    
    private TouchSupport touchSupport;

    
    private bool showSettingsTablet;
    private Dictionary<string, Point> originalControlLocations;
    private Dictionary<string, Size> originalControlSizes;
    private bool isManualChange;
    private OpenFileDialog openXmpDialog;
    private SaveFileDialog saveXmpDialog;

    private bool customPreset;
    private TrackBarControl sldLightSmoothing;
    private LayoutControlGroup grpLightSmoothing;
    private GroupControl tgrp;
    private LayoutControlItem titm;
    private bool cliSet;
    private XtraPanel pnlImage;
    private XtraPanel pnlBorder;
    private PanelControl pnlThumbnails;
    private KScrollablePanel pnlThumbs;
    private bool lowResMode;
    private CheckEdit chkShowPreset;
    private CheckEdit chkShowPreview;
    private PictureEdit btnZoomIn;
    private PictureEdit btnZoomOut;
    private SliderItem sldPreviousSlider;
    private Size previousSize;
    private bool isResizing;
    private Image imgZoomInOn;
    private Image imgZoomInOff;
    private Image imgZoomOutOn;
    private Image imgZoomOutOff;
    private int wholeThumbsSize;
    private bool isSingle;
    private int thumbnailHeight;
    /// <summary>
    /// Stores a handler of the nested ShowPreviewChangedHandler delegate type, separate from the
    /// public events above.
    /// </summary>
    private PreviewForm.ShowPreviewChangedHandler showPreviewChanged;
    private bool presetDisabledInFullScreen;
    private int lowResDiff;
    private int zoomLevel;
    private bool prevHeightChanged;
    private Size previewSize;
    private int zoomDirection;
    private Size previousMinimumSize;

    private ProgressForm frmProgress;
    private LayoutControlGroup grpProgress;
    private ProgressControl pmxProgress;
    private ProcessProgressControl prgControlProcess;
    private LayoutControlItem itemProgress;
    private LabelControl lblProgressReport;

    /// <summary>
    /// Static, so every PreviewForm instance shares one comparison for ordering PresetsComboBoxItem
    /// entries.
    /// </summary>
    private static Comparison<PresetsComboBoxItem> presetComparison;

    /// <summary>
    /// The standard WinForms container that holds components added in the designer, so they can be
    /// disposed together with the form.
    /// </summary>
    private IContainer components;
    private CheckButton btnDefault;
    private CheckButton btnBalanced;
    private CheckButton btnRealistic;
    private CheckButton btnNatural;
    private CheckButton btnPainterly;
    private CheckButton btnVibrant;
    private CheckButton btnSurreal;
    private CheckButton btnGrunge;
    private LayoutControl laySettings;
    private LayoutControlGroup grpMain;
    private LayoutControlItem itemMethods;
    private LayoutControlItem itemPresets;
    private LayoutControlGroup grpPresets;
    private KScrollablePanel pnlSettings;
    private Panel pnlSettingsInner;
    /// <summary>
    /// Each method's layout group collects the track bars and SliderItems that carry its suffix.
    /// For example, grpSettingsDE holds the DE sliders, and SettingsSliderGroups lists all six
    /// groups.
    /// </summary>
    private LayoutControlGroup grpSettingsDE;
    private ComboBoxEdit cbxPresets;
    private TouchAwareTrackBarControl sldColorSatDE;
    private TouchAwareTrackBarControl sldStrengthDE;
    private TouchAwareTrackBarControl sldMicroContrastDE;
    private TouchAwareTrackBarControl sldLumDE;
    private LightSmoothingBox ctrlLightSmoothingDE;
    private SliderItem itemStrengthDE;
    private SliderItem itemColorSatDE;
    private SliderItem itemLumDE;
    private SliderItem itemMicroContrastDE;
    private LayoutControlItem itemLightSmoothingDE;
    private LayoutControlItem itemMethodLabelDE;
    private LayoutControlItem itemMethodLabelTC;
    private LayoutControlItem itemMethodLabelCO;
    private LayoutControlItem itemMethodLabelEF;
    private LabelControl lblMethodLabelDE;
    private LabelControl lblMethodLabelTC;
    private LabelControl lblMethodLabelCO;
    private LabelControl lblMethodLabelEF;
    private TouchAwareTrackBarControl sldBrightnessTC;
    private TouchAwareTrackBarControl sldCompressionTC;
    private TouchAwareTrackBarControl sldContrastAdaptTC;
    private TouchAwareTrackBarControl sldColorSatTC;
    private TouchAwareTrackBarControl sldColorTempTC;
    private SliderItem itemBrightnessTC;
    private SliderItem itemCompressionTC;
    private SliderItem itemContrastAdaptTC;
    private SliderItem itemColorSatTC;
    private SliderItem itemColorTempTC;
    private EmptySpaceItem emptySpaceItemTC;
    /// <summary>
    /// Serves method code 2 in the same order used by CurrentSettings.
    /// </summary>
    private LayoutControlGroup grpSettingsTC;
    private TouchAwareTrackBarControl sldStrengthCO;
    private TouchAwareTrackBarControl sldCompressionCO;
    private TouchAwareTrackBarControl sldLightingEffectCO;
    private TouchAwareTrackBarControl sldMidtoneCO;
    private TouchAwareTrackBarControl sldColorSatCO;
    private SliderItem itemStrengthCO;
    private SliderItem itemCompressionCO;
    private SliderItem itemLightingEffectCO;
    private SliderItem itemMidtoneCO;
    private SliderItem itemColorSatCO;
    private EmptySpaceItem emptySpaceItemCO;
    /// <summary>
    /// Serves method code 3.
    /// </summary>
    private LayoutControlGroup grpSettingsCO;
    private TouchAwareTrackBarControl sldAccentuationEF;
    private TouchAwareTrackBarControl sldBlendingPointEF;
    private TouchAwareTrackBarControl sldShadowsEF;
    private TouchAwareTrackBarControl sldColorSatEF;
    private TouchAwareTrackBarControl sldMidtonesContrastEF;
    private SliderItem itemAccentEF;
    private SliderItem itemBlendingPointEF;
    private SliderItem itemSharpnessEF;
    private SliderItem itemColorSatFusionEF;
    private SliderItem itemMidtonesContrastEF;
    private EmptySpaceItem emptySpaceItemEF;
    /// <summary>
    /// Serves method code 10, whose values are BlendingSettings rather than ToneMappingSettings.
    /// </summary>
    private LayoutControlGroup grpSettingsEF;
    private LabelControl lblPreset;
    private SimpleButton btnProcess;
    private LayoutControlItem itemButtonProcess;
    private LayoutControl layPreview;
    private LayoutControlGroup grpPreview;
    private EmptySpaceItem emptyTop;
    private EmptySpaceItem emptyBottom;
    private LayoutControlGroup grpImagePreview;
    private EmptySpaceItem emptyLeft;
    private EmptySpaceItem emptyRight;
    private PanelControl pnlHelp;
    private PanelControl pnlPreset;
    private PanelControl pnlPresetButtons;
    private LayoutControlItem itemHelp;
    private LabelControl lblHelp;
    private EmptySpaceItem emptySpaceBeforeHelp;
    private LabelControl lblMethodLabelFI;
    private TouchAwareTrackBarControl sldColorSatFI;
    private TouchAwareTrackBarControl sldHighlightsFI;
    private TouchAwareTrackBarControl sldShadowsFI;
    private TouchAwareTrackBarControl sldBrightnessFI;
    private TouchAwareTrackBarControl LocalContrastFI;
    /// <summary>
    /// Serves the fallback method, which covers every code that CurrentSettings does not match
    /// explicitly.
    /// </summary>
    private LayoutControlGroup grpSettingsFI;
    private LayoutControlItem itemMethodLabelFI;
    private SliderItem itemColorSatFI;
    private SliderItem itemHighlightsFI;
    private SliderItem itemShadowsFI;
    private SliderItem itemBrightnessFI;
    private SliderItem itemLocalContrastFI;
    private EmptySpaceItem emptySpaceItemFI;
    private LabelControl lblMethodLabelTB;
    private TouchAwareTrackBarControl sldStrengthTB;
    private TouchAwareTrackBarControl sldLightingTB;
    private TouchAwareTrackBarControl sldBrightnessBoostTB;
    /// <summary>
    /// Serves method code 4. Its brightness and color saturation sliders are declared further down,
    /// apart from its other sliders.
    /// </summary>
    private LayoutControlGroup grpSettingsTB;
    private LayoutControlItem itemMethodLabelTB;
    private SliderItem itemStrengthTB;
    private SliderItem itemLightingTB;
    private SliderItem itemBrightnessBoostTB;
    private EmptySpaceItem emptySpaceItemTB;
    /// <summary>
    /// Belongs to the DE group even though it is declared after the other groups.
    /// </summary>
    private TouchAwareTrackBarControl sldBrightnessDE;
    private SliderItem itemBrightnessDE;
    private TouchAwareTrackBarControl sldColrSatTB;
    private TouchAwareTrackBarControl sldBrightnessTB;
    private SliderItem itemColorSatTB;
    private SliderItem itemBrightnessTB;
  }
}
