/*
 * Connects the preview window's adjustment sliders, preset buttons, thumbnail boxes and preset
 * combo box to the per-method settings objects deSettings, tcSettings, coSettings, tbSettings,
 * efSettings and fiSettings. A slider change writes one field into the matching settings object.
 * Unless silentSliderChange is set, it then tries to match the result against the preset buttons
 * and combo entries and calls FireSettingsChanged. A combo pick opens or saves an XMP file,
 * reverts a separator, or loads a stored preset, then pushes CurrentSettings back into the
 * controls unless silentPresetChange is set. Tooltip popups are suppressed and their text goes to
 * lblHelp; code that sets cbxPresets.SelectedIndex or a preset button's Checked detaches and
 * reattaches the handler so the handlers do not re-enter each other.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

using AxWMPLib;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraLayout;

using DorveDex.Controls;
using DorveDex.Misc;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Photomatix.Misc;

namespace DorveDex
{
	public partial class PreviewForm : XtraForm
	{
        /// <summary>
        /// Gives each slider its help text in two places: the layout item's OptionsToolTip and the
        /// default DevExpress ToolTipController entry for the item's control. The controller entry
        /// is the one TooltipChangedGetActiveObjectInfo reads back with GetToolTip, so a slider
        /// with only the OptionsToolTip text set shows nothing in lblHelp.
        /// </summary>
        private void SetToolTips()
        {
            // Lets the help label grow in height so long, wrapped tooltip text stays readable
            // instead of being cut off.
            lblHelp.AutoSizeMode = LabelAutoSizeMode.Vertical;
            itemStrengthDE.OptionsToolTip.ToolTip = DynamicText.TooltipSldEnhancerStrength;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemStrengthDE.Control, DynamicText.TooltipSldEnhancerStrength);
            itemLumDE.OptionsToolTip.ToolTip = DynamicText.TooltipSldEnhancerLuminosity;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemLumDE.Control, DynamicText.TooltipSldEnhancerLuminosity);
            itemMicroContrastDE.OptionsToolTip.ToolTip = DynamicText.TooltipSldEnhancerMicrocontrast;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemMicroContrastDE.Control, DynamicText.TooltipSldEnhancerMicrocontrast);
            itemStrengthCO.OptionsToolTip.ToolTip = LocalText.TextTooltipContrastOptimizerStrength;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemStrengthCO.Control, LocalText.TextTooltipContrastOptimizerStrength);
            itemCompressionCO.OptionsToolTip.ToolTip = LocalText.TextTooltipContrastOptimizerToneCompression;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemCompressionCO.Control, LocalText.TextTooltipContrastOptimizerToneCompression);
            itemLightingEffectCO.OptionsToolTip.ToolTip = DynamicText.TooltipSldOptimizerLightingEffect;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemLightingEffectCO.Control, DynamicText.TooltipSldOptimizerLightingEffect);
            itemAccentEF.OptionsToolTip.ToolTip = LocalText.TextToolTipAdjustAccentuation;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemAccentEF.Control, LocalText.TextToolTipAdjustAccentuation);
            itemBlendingPointEF.OptionsToolTip.ToolTip = LocalText.TextToolTipAdjustBlendingPoint;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemBlendingPointEF.Control, LocalText.TextToolTipAdjustBlendingPoint);
            // For French and Italian cultures the local-contrast text is chosen from inline
            // strings; every other culture uses LocalText.TextToolTipAdjustSharpness. The result
            // is reused for both the layout item and the controller below.
            string efSharpnessTooltip = Application.CurrentCulture.TwoLetterISOLanguageName == "fr" ? "Le contraste local augmente le contraste et la netteté des détails dans l'image. Augmenter le contraste local peut avoir comme effet secondaire de renforcer le bruit et de générer de légers halos autour des zones brillantes.  Les valeurs proches du maximum tendent à donner un aspect suréaliste à l'image.  La valeur par défaut est 2." :
                Application.CurrentCulture.TwoLetterISOLanguageName == "it" ? "L'incremento del Contrasto Locale, rafforzando il contrasto e la definizione nei dettagli dell'immagine, può determinare una maggior visibilità del Rumore e/o creare sottili aloni nelle aree di forte contrasto. Valori prossimi al massimo conferiscono all'immagine un effetto surreale. Il valore di default è 2." : 
                LocalText.TextToolTipAdjustSharpness;
            itemSharpnessEF.OptionsToolTip.ToolTip = efSharpnessTooltip;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemSharpnessEF.Control, efSharpnessTooltip);
            itemMidtonesContrastEF.OptionsToolTip.ToolTip = LocalText.TextTooltipContrastOptimizerMidtone;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemMidtonesContrastEF.Control, LocalText.TextTooltipContrastOptimizerMidtone);
            itemColorTempTC.OptionsToolTip.ToolTip = DynamicText.TooltipSldCompressorTemperature;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemColorTempTC.Control, DynamicText.TooltipSldCompressorTemperature);
            itemCompressionTC.OptionsToolTip.ToolTip = DynamicText.TooltipSldCompressorCompression;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemCompressionTC.Control, DynamicText.TooltipSldCompressorCompression);
            itemContrastAdaptTC.OptionsToolTip.ToolTip = DynamicText.TooltipSldCompressorContrast;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemContrastAdaptTC.Control, DynamicText.TooltipSldCompressorContrast);
            itemStrengthTB.OptionsToolTip.ToolTip = LocalText.TextTooltipToneBalancerStrength;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemStrengthTB.Control, LocalText.TextTooltipToneBalancerStrength);
            itemLightingTB.OptionsToolTip.ToolTip = LocalText.TextTooltipToneBalancerLighting;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemLightingTB.Control, LocalText.TextTooltipToneBalancerLighting);
            itemBrightnessBoostTB.OptionsToolTip.ToolTip = LocalText.TextTooltipToneBalancerBrightnessBoost;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemBrightnessBoostTB.Control, LocalText.TextTooltipToneBalancerBrightnessBoost);
            itemColorSatDE.OptionsToolTip.ToolTip = LocalText.TextTooltipColorSaturationAll;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemColorSatDE.Control, LocalText.TextTooltipColorSaturationAll);
            itemColorSatCO.OptionsToolTip.ToolTip = LocalText.TextTooltipColorSaturationAll;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemColorSatCO.Control, LocalText.TextTooltipColorSaturationAll);
            itemColorSatFusionEF.OptionsToolTip.ToolTip = LocalText.TextTooltipColorSaturationAll;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemColorSatFusionEF.Control, LocalText.TextTooltipColorSaturationAll);
            itemColorSatTC.OptionsToolTip.ToolTip = LocalText.TextTooltipColorSaturationAll;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemColorSatTC.Control, LocalText.TextTooltipColorSaturationAll);
            itemColorSatTB.OptionsToolTip.ToolTip = LocalText.TextTooltipColorSaturationAll;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemColorSatTB.Control, LocalText.TextTooltipColorSaturationAll);
            itemBrightnessDE.OptionsToolTip.ToolTip = LocalText.TextTooltipColorBrightness;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemBrightnessDE.Control, LocalText.TextTooltipColorBrightness);
            itemBrightnessTC.OptionsToolTip.ToolTip = LocalText.TextTooltipColorBrightness;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemBrightnessTC.Control, LocalText.TextTooltipColorBrightness);
            itemMidtoneCO.OptionsToolTip.ToolTip = LocalText.TextTooltipColorBrightness;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemMidtoneCO.Control, LocalText.TextTooltipColorBrightness);
            itemMidtonesContrastEF.OptionsToolTip.ToolTip = LocalText.TextTooltipColorBrightness;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemMidtonesContrastEF.Control, LocalText.TextTooltipColorBrightness);
            itemBrightnessTB.OptionsToolTip.ToolTip = LocalText.TextTooltipColorBrightness;
            DevExpress.Utils.ToolTipController.DefaultController.SetToolTip(itemBrightnessTB.Control, LocalText.TextTooltipColorBrightness);
            // The FI sliders exist only in the real estate edition. Here only their OptionsToolTip
            // text is set, not the controller entry.
            if (LightRegistry.IsRealEstateEdition)
            {
                itemHighlightsFI.OptionsToolTip.ToolTip = LocalText.TextRealisticHL;
                itemShadowsFI.OptionsToolTip.ToolTip = LocalText.TextRealisticSH;
                itemBrightnessFI.OptionsToolTip.ToolTip = LocalText.TextToolTipRealisticMidtone;
                itemColorSatFI.OptionsToolTip.ToolTip = LocalText.TextToolTipAdjustSaturation;
                itemLocalContrastFI.OptionsToolTip.ToolTip = LocalText.TextToolTipAdjustSharpness;
            }
            // BeforeShow cancels every popup, and GetActiveObjectInfo redirects the text into
            // lblHelp. Together they turn hover tooltips into a fixed help panel.
            DevExpress.Utils.ToolTipController.DefaultController.BeforeShow += new DevExpress.Utils.ToolTipControllerBeforeShowEventHandler(this.BeforeShowTooltip);
            DevExpress.Utils.ToolTipController.DefaultController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(this.TooltipChangedGetActiveObjectInfo);
        }
        /// <summary>
        /// Sets Show to false, so the default controller never draws a floating tooltip for any
        /// control; the text reaches the user only through lblHelp.
        /// </summary>
        void BeforeShowTooltip(object sender, DevExpress.Utils.ToolTipControllerShowEventArgs e)
        {
            e.Show = false;
        }
        /// <summary>
        /// Runs while the mouse is over a control and fills lblHelp with that control's help text.
        /// When nothing applies, lblHelp is cleared to an empty string.
        /// </summary>
        void TooltipChangedGetActiveObjectInfo(object sender, DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventArgs e)
        {
            string text = string.Empty;
            if (e.SelectedControl != null)
            {
                // A RadioGroup has no single tooltip. The item under the mouse is found by
                // hit-testing each item rectangle, and that item gets the preset help text for
                // single or bracketed photos.
                if (e.SelectedControl is RadioGroup)
                {
                    RadioGroup rg = (RadioGroup)e.SelectedControl;
                    for (int i = 0; i < rg.Properties.Items.Count; i++)
                    {
                        if (rg.GetItemRectangle(i).Contains(e.ControlMousePosition))
                        {
                            // The item index i serves as the tooltip object, so moving between
                            // items counts as a new object. The text depends only on isSingle, not
                            // on which item is hovered.
                            e.Info = new DevExpress.Utils.ToolTipControlInfo(i, this.isSingle ? DynamicText.TooltipPresetsSinglePhoto : DynamicText.TooltipPresetsBracketedPhotos);
                            break;
                        }
                    }
                }
                else
                    text = DevExpress.Utils.ToolTipController.DefaultController.GetToolTip(e.SelectedControl);
            }
            // e.Info is set only in the RadioGroup branch above, unless the controller already
            // filled it. When present it overrides the text read from the controller.
            if (e.Info != null)
                text = e.Info.Text;
            lblHelp.Text = text;
        }
        /// <summary>
        /// Two settings count as equal when these six fields match. Other fields, such as
        /// GlobalBrightness, do not affect the result.
        /// </summary>
        private static bool SettingsEqual(ToneMappingSettings tms1, ToneMappingSettings tms2)
        {
            return (tms1.Strength == tms2.Strength && tms1.ColorSaturation == tms2.ColorSaturation &&
                tms1.Luminosity == tms2.Luminosity && tms1.LightSmoothing == tms2.LightSmoothing &&
                tms1.Smoothing == tms2.Smoothing && tms1.MicroContrast == tms2.MicroContrast);
        }
        /// <summary>
        /// Returns EPresets.Custom in every case.
        /// </summary>
        private EPresets GetPresetType()
        {
            return EPresets.Custom;
        }
        /// <summary>
        /// Highlights thumbnail box boxIdx with a white background and a border, and clears every
        /// other box. The border is Default in the real estate edition and Simple otherwise. With
        /// -1, or any index outside the list, no box is highlighted, but selectedPreset still takes
        /// that value.
        /// </summary>
        private void SelectGivenBox(int boxIdx)
        {
            for (int i = 0; i < thumbBoxes.Count; i++)
            {
                thumbBoxes[i].BackColor = (boxIdx == i) ? Color.White : Color.Transparent;
                thumbBoxes[i].BorderStyle = (boxIdx == i) ? (LightRegistry.IsRealEstateEdition ? BorderStyles.Default : BorderStyles.Simple) : BorderStyles.NoBorder;
            }
            selectedPreset = boxIdx;
        }
        private void SetCustomButtonVisibility()
        {
            EPresets ptype = GetPresetType();
            customItemEnabled = false;
        }
        /// <summary>
        /// Handles every slider's value change. The sender is compared by reference against each
        /// slider item, and its value is copied into the settings object of its method: DE to
        /// deSettings, TC to tcSettings, CO to coSettings, TB to tbSettings, EF to efSettings, FI
        /// to fiSettings. Each check is an independent if, so a sender matching none of them
        /// changes no settings but still runs the preset-matching tail.
        /// </summary>
        private void SliderValueHasChanged(object sender, System.EventArgs e)
        {
            // sld is null when the sender is not a SliderItem, such as the light-smoothing
            // control. That is why the later sld uses are guarded by canWaitBasedOnSlider.
            SliderItem sld = sender as SliderItem;
            bool canWaitBasedOnSlider = true;
            // Cleared first so that only a branch below, or the tail, decides which slider the
            // next update is tied to.
            this.sldPreviousSlider = null;

            if (sender == itemAccentEF)
            {
                this.efSettings.AdjustAccentuation = this.itemAccentEF.Value;
            }
            if (sender == itemBlendingPointEF)
            {
                this.efSettings.AdjustBlendingPoint = this.itemBlendingPointEF.Value;
            }
            if (sender == itemColorSatDE)
            {
                this.deSettings.ColorSaturation = this.itemColorSatDE.Value;
            }
            if (sender == itemColorSatFusionEF)
            {
                this.efSettings.AdjustColorSaturation = this.itemColorSatFusionEF.Value;
            }
            if (sender == itemLumDE)
            {
                this.deSettings.Luminosity = this.itemLumDE.Value;
            }
            if (sender == itemSharpnessEF)
            {
                this.efSettings.AdjustSharpness = this.itemSharpnessEF.Value;
            }
            if (sender == itemMidtonesContrastEF)
            {
                this.efSettings.AdjustMidtone = this.itemMidtonesContrastEF.Value;
            }
            // The light-smoothing control carries a mode flag and one value. The value goes to
            // LightSmoothing when IsSmoothingLight is true, and to Smoothing otherwise.
            // canWaitBasedOnSlider is turned off because sld is not valid for this sender.
            if (sender == this.ctrlLightSmoothingDE)
            {
                this.deSettings.IsSmoothingLight = this.ctrlLightSmoothingDE.CurrentValue.IsSmoothingLight;
                canWaitBasedOnSlider = false;
                if (this.deSettings.IsSmoothingLight)
                    this.deSettings.LightSmoothing = this.ctrlLightSmoothingDE.CurrentValue.LightSmoothing;
                else
                {
                    this.deSettings.Smoothing = this.ctrlLightSmoothingDE.CurrentValue.LightSmoothing;
                    if (!silentSliderChange)
                    {
                        // Only the Smoothing mode records the control's inner slider and its
                        // CanWait. In LightSmoothing mode, sldPreviousSlider stays null and
                        // CanWaitForUpdate keeps its earlier value.
                        this.sldPreviousSlider = this.ctrlLightSmoothingDE.Slider;
                        this.CanWaitForUpdate = this.ctrlLightSmoothingDE.Slider.CanWait;
                    }
                }
            }
            if (sender == itemStrengthDE)
            {
                this.deSettings.Strength = this.itemStrengthDE.Value;
            }
            if (sender == this.itemMicroContrastDE)
            {
                this.deSettings.MicroContrast = this.itemMicroContrastDE.Value;
            }
            if (sender == this.itemBrightnessDE)
            {
                // sld is the same object as itemBrightnessDE here, since the sender matched it.
                deSettings.GlobalBrightness = sld.Value;
            }
            if (sender == itemBrightnessTC)
            {
                tcSettings.Brightness = itemBrightnessTC.Value;
            }
            if (sender == itemCompressionTC)
            {
                tcSettings.Compression = itemCompressionTC.Value;
            }
            if (sender == itemContrastAdaptTC)
            {
                tcSettings.Contrast = itemContrastAdaptTC.Value;
            }
            if (sender == itemColorSatTC)
            {
                tcSettings.ColorSaturation = itemColorSatTC.Value;
            }
            if (sender == itemColorTempTC)
            {
                tcSettings.Temperature = itemColorTempTC.Value;
            }
            if (sender == itemStrengthCO)
            {
                coSettings.Strength = itemStrengthCO.Value;
            }
            if (sender == itemCompressionCO)
            {
                coSettings.Compression = itemCompressionCO.Value;
            }
            if (sender == itemLightingEffectCO)
            {
                coSettings.LightingEffect = itemLightingEffectCO.Value;
            }
            if (sender == itemMidtoneCO)
            {
                coSettings.Gamma = itemMidtoneCO.Value;
            }
            if (sender == itemColorSatCO)
            {
                coSettings.ColorSaturation = itemColorSatCO.Value;
            }
            if (sender == itemStrengthTB)
            {
                tbSettings.Strength = itemStrengthTB.Value;
            }
            if (sender == itemLightingTB)
            {
                tbSettings.Lighting = itemLightingTB.Value;
            }
            // The brightness-boost slider writes tbSettings.Compression, and the CO midtone slider
            // above writes coSettings.Gamma. The field names differ from the slider names, so keep
            // this mapping when renaming.
            if (sender == itemBrightnessBoostTB)
            {
                tbSettings.Compression = itemBrightnessBoostTB.Value;
            }
            if (sender == itemBrightnessTB)
            {
                tbSettings.GlobalBrightness = sld.Value;
            }
            if (sender == itemColorSatTB)
            {
                tbSettings.GlobalSaturation = sld.Value; ;
            }            
            // The FI sliders write the Realistic* fields of fiSettings through sld, the sender
            // cast to SliderItem.
            if (sender == itemHighlightsFI)
            {
                fiSettings.RealisticHighlights = sld.Value;
            }
            if (sender == itemShadowsFI)
            {
                fiSettings.RealisticShadows = sld.Value;
            }
            if (sender == itemBrightnessFI)
            {
                fiSettings.RealisticMidtone = sld.Value;
            }
            if (sender == itemColorSatFI)
            {
                fiSettings.RealisticColorSaturation = sld.Value;
            }
            if (sender == itemLocalContrastFI)
            {
                fiSettings.RealisticSharpness = sld.Value;
            }
            this.SetCustomButtonVisibility();
            // While silentSliderChange is set, only the settings objects change; preset matching
            // and FireSettingsChanged are skipped. This lets code set many sliders before a single
            // update.
            if (!silentSliderChange)
            {
                isManualChange = true;
                // When the new values match no preset button and no combo entry, and resetComboBox
                // allows it, the combo is moved back to entry 0. The handler is detached during
                // this, so SelectedPresetChanged does not run and open the file dialog or load a
                // preset.
                bool match = FindPresetForSettings();
                if (!match && this.resetComboBox)
                {
                    this.cbxPresets.SelectedIndexChanged -= new System.EventHandler(this.SelectedPresetChanged);
                    this.cbxPresets.SelectedIndex = 0;
                    this.UpdatePresetsComboBoxText();
                    this.cbxPresets.SelectedIndexChanged += new System.EventHandler(this.SelectedPresetChanged);
                }
                // CanWaitForUpdate is set before FireSettingsChanged so listeners of that event
                // read the value for the slider just moved.
                if (canWaitBasedOnSlider)
                    this.sldPreviousSlider = sld;
                if (canWaitBasedOnSlider)
                    this.CanWaitForUpdate = sld.CanWait;
                FireSettingsChanged();
            }
        }
        /// <summary>
        /// Holds the CanWait flag of the slider behind the latest change, taken from it just before
        /// FireSettingsChanged.
        /// </summary>
        public bool CanWaitForUpdate { get; set; }
        /// <summary>
        /// Tries to match CurrentSettings first against the quick preset buttons, then against the
        /// combo entries, and updates the controls to show the match. It returns true when either
        /// search finds a match.
        /// </summary>
        public bool FindPresetForSettings()
        {
            bool foundPreset = false;
            int match = 0;
            for (match = 0; match < thumbSettingsShortList.Length; match++)
            {
                XmpSettings cur;
                // For single photos, button 3 stands for the last entry of thumbSettingsShortList
                // instead of entry 3.
                if (match == 3 && isSingle)
                    cur = this.thumbSettingsShortList[thumbSettingsShortList.Length - 1];
                else
                    cur = this.thumbSettingsShortList[match];
                if (cur.Equals(this.CurrentSettings))
                    break;
            }

            // A loop end at the last index, or past the end when nothing matched, both become -1.
            // The last entry can therefore be matched only through index 3 in single mode. Example
            // with length 5: a break at 3 checks presetButtons[3], while a break at 4 or a run to
            // 5 falls to the combo search.
            match = match < thumbSettingsShortList.Length - 1 ? match : -1;
            if (match != -1)
            {
                this.presetButtons[match].Checked = true;
                foundPreset = true;
            }
            else
            {
                // Without a button match, all buttons are cleared and the combo entries are
                // searched. Entries whose Settings is null, such as the open, save and separator
                // items, are skipped.
                UncheckAllPresetButtons();
                match = 0;
                PresetsComboBoxItem item;
                for (; match < this.cbxPresets.Properties.Items.Count; match++)
                {
                    item = (PresetsComboBoxItem)this.cbxPresets.Properties.Items[match];
                    if (item.Settings != null && this.CurrentSettings.Equals(item.Settings))
                    {
                        foundPreset = true;
                        break;
                    }
                }
                // When no combo entry matches, the loop ends at Count and the combo falls back to
                // entry 0. The handler is detached so this selection does not act as a user pick.
                if (match == this.cbxPresets.Properties.Items.Count)
                    match = 0;
                this.cbxPresets.SelectedIndexChanged -= new System.EventHandler(this.SelectedPresetChanged);
                this.cbxPresets.SelectedIndex = match;
                this.UpdatePresetsComboBoxText();
                this.cbxPresets.SelectedIndexChanged += new System.EventHandler(this.SelectedPresetChanged);
            }
            bool anyChecked = false;
            foreach (CheckButton cb in presetButtons)
                if (cb.Checked)
                    anyChecked = true;
            // With no preset button checked, the thumbnail highlight is cleared as well.
            if (!anyChecked)
                SelectGivenBox(-1);
            return foundPreset;
        }
        /// <summary>
        /// Clears every preset button without firing PresetButtonCheckedChanged. AllowAllUnchecked
        /// is raised only for the moment of unchecking, so the buttons still cannot all be cleared
        /// by the user afterwards.
        /// </summary>
        private void UncheckAllPresetButtons()
        {
            foreach (CheckButton presetButton in presetButtons)
            {
                presetButton.CheckedChanged -= new System.EventHandler(PresetButtonCheckedChanged);
                presetButton.AllowAllUnchecked = true;
                presetButton.Checked = false;
                presetButton.AllowAllUnchecked = false;
                presetButton.CheckedChanged += new System.EventHandler(PresetButtonCheckedChanged);
            }
        }
        /// <summary>
        /// Highlights the thumbnail whose settings equal CurrentSettings. For single photos, each
        /// non-tone-mapping entry before the match is subtracted, because those entries have no
        /// box. Example: entries [blending, tone, tone] matching at 2 give xOffset 1, so box 1 is
        /// chosen.
        /// </summary>
        public void FindThumbnailForSettings()
        {
            int xOffset = 0;
            int match = 0;
            // Without a match, the loop ends at thumbSettings.Length, and that value minus xOffset
            // is passed on.
            for (match = 0; match < this.thumbSettings.Length; match++)
            {
                if (this.thumbSettings[match].Equals(this.CurrentSettings))
                    break;
                //for single images, no points for matching non tonemapping thumbs
                ToneMappingSettings tms = this.thumbSettings[match] as ToneMappingSettings;
                if (isSingle && tms == null) ++xOffset;
            }

            SelectGivenBox(match - xOffset);
        }
        /// <summary>
        /// Returns the combo to the entry chosen before the current pick, without running
        /// SelectedPresetChanged. It then fits the drop-down button caption to the combo width.
        /// </summary>
        private void SelectPreviousPresetComboBoxItem()
        {
            this.cbxPresets.SelectedIndexChanged -= new System.EventHandler(this.SelectedPresetChanged);
            this.cbxPresets.SelectedIndex = this.previousPresetIndex;
            this.cbxPresets.SelectedIndexChanged += new System.EventHandler(this.SelectedPresetChanged);
            this.customPreset = false;

            if (this.cbxPresets.SelectedItem != null)
            {
                Graphics g = Graphics.FromHwnd(this.Handle);
                // Each & is doubled so it is shown literally instead of being read as a mnemonic
                // marker.
                string text = this.cbxPresets.SelectedItem.ToString().Replace("&", "&&");
                // The starting size of 1000 forces at least one measurement. Characters are
                // removed from the end until the measured width fits within the combo width minus
                // 33 pixels.
                SizeF measuredText = new Size(1000, 1000);
                int maxTextWidth = this.cbxPresets.Width - 33;
                while (measuredText.Width > maxTextWidth)
                {
                    measuredText = g.MeasureString(text, this.cbxPresets.Properties.Buttons[0].Appearance.Font);
                    if (measuredText.Width > maxTextWidth)
                        text = text.Remove(text.Length - 1);
                }
                this.cbxPresets.Properties.Buttons[0].Caption = text;
            }
        }
        /// <summary>
        /// Handles a selection in the preset combo. Index 2 opens an XMP file, index 1 saves one, a
        /// "-" entry is a separator that is undone, index 3 and up loads a stored preset, and index
        /// 0 only marks the change as manual. Open, and the load path, fall through to the final
        /// block that pushes CurrentSettings into the controls. Save, separator and a cancelled
        /// open return early.
        /// </summary>
        private void SelectedPresetChanged(object sender, System.EventArgs e)
        {
            this.isManualChange = false;
            this.customPreset = false;

            this.UpdatePresetsComboBoxText();
            int idx = this.cbxPresets.SelectedIndex;
            // After a successful open, the combo is moved back to 0 silently. The file's method is
            // then checked, and a method outside the allowed list ends the handler without loading
            // anything.
            if (idx == 2) // open
            {
                DialogResult dr = this.openXmpDialog.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    string loadedFile = this.openXmpDialog.FileName;
                    this.cbxPresets.SelectedIndexChanged -= new System.EventHandler(this.SelectedPresetChanged);
                    this.cbxPresets.SelectedIndex = 0;
                    this.cbxPresets.SelectedIndexChanged += new System.EventHandler(this.SelectedPresetChanged);
                    int method = ((XmpSettings)this.CurrentSettings).DetermineFileMethod(loadedFile);
                    if (LightRegistry.IsRealEstateEdition)
                    {
                        if (method != 1 && method != 2 && method != 3 && method != 4 && method != 10 && method != 15)
                        {
                            return;
                        }
                    }
                    else                                                                    // DE, TC, CO, TB, FU
                    {
                        if (method != 1 && method != 2 && method != 3 && method != 4 && method != 10)
                        {
                            return;
                        }
                    }
                    // resetComboBox is off while the method is switched, so slider changes raised
                    // by SetMethod do not reset the combo to entry 0.
                    if (this.CurrentMethod != method)
                    {
                        this.resetComboBox = false;
                        this.SetMethod(-1, -1, method);
                        this.resetComboBox = true;
                    }
                    try
                    {
                        // The cached copy of this file is dropped first, so LoadXmpParams reads
                        // the file's current contents. A load error is shown in a message box, and
                        // the controls are then refreshed with whatever CurrentSettings holds.
                        if (XmpSettings.HasXmpParamsInCache(loadedFile))
                        {
                            XmpSettings.RemoveFromCache(loadedFile);
                        }
                        ((XmpSettings)this.CurrentSettings).LoadXmpParams(loadedFile);
                    }
                    catch (Exception ex)
                    {
                        XtraMessageBox.Show(ex.Message);
                    }
                    if (this.CurrentSettings is ToneMappingSettings)
                        this.SetToneMappingSettings(this.CurrentSettings as ToneMappingSettings);
                    else
                        this.SetBlendingSettings(this.CurrentSettings as BlendingSettings, false);
                    // A loaded file is not tied to any quick preset or thumbnail, so the button
                    // checks and box highlight are cleared.
                    UncheckAllPresetButtons();
                    SelectGivenBox(-1);
                }
                else
                {
                    this.SelectPreviousPresetComboBoxItem();
                    return;
                }
            }
            else if (idx == 1) // save
            {
                DialogResult dr = this.saveXmpDialog.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    ((XmpSettings)this.CurrentSettings).SaveXmpParams(this.saveXmpDialog.FileName);
                    // Dropping the cache entry makes a later open of this file read what was just
                    // written. FindPresetForSettings then selects the matching entry, or the
                    // previous entry is restored.
                    XmpSettings.RemoveFromCache(this.saveXmpDialog.FileName);
                    this.SetMenu(this.CurrentMethod);
                    bool isKnown = FindPresetForSettings();
                    if (!isKnown)
                        this.SelectPreviousPresetComboBoxItem();
                    return;
                }
                else
                    this.SelectPreviousPresetComboBoxItem();
                return;
            }
            else if (this.cbxPresets.EditValue.ToString() == "-") //Separator
            {
                this.SelectPreviousPresetComboBoxItem();
                return;
            }
            else if (idx >= 3)
            {
                // A stored preset switches to the item's method when needed, then assigns a Clone
                // of the item's settings to that method's field: 1 DE, 2 TC, 3 CO, 4 TB, 10 EF,
                // anything else FI. Assigning the clone rather than the item's own object keeps
                // slider edits away from the entry.
                try
                {
                    PresetsComboBoxItem item = (PresetsComboBoxItem)this.cbxPresets.SelectedItem;
                    if (this.CurrentMethod != item.Method)
                    {
                        this.resetComboBox = false;
                        this.SetMethod(-1, -1, item.Method);
                        this.resetComboBox = true;
                    }
                    UncheckAllPresetButtons();
                    this.curMethod = item.Method;
                    if (this.curMethod == 1)
                        deSettings = (ToneMappingSettings)item.Settings.Clone();
                    else if (this.curMethod == 2)
                        tcSettings = (ToneMappingSettings)item.Settings.Clone();
                    else if (this.curMethod == 3)
                        coSettings = (ToneMappingSettings)item.Settings.Clone();
                    else if (this.curMethod == 4)
                        tbSettings = (ToneMappingSettings)item.Settings.Clone();
                    else if (this.curMethod == 10)
                        efSettings = (BlendingSettings)item.Settings.Clone();
                    else
                        fiSettings = (BlendingSettings)item.Settings.Clone();
                    this.customPreset = true;

                    // We don't want a single thumbnail to be checked because what is displayed may not really be what that thumb represents
                    // (because of the different linear/reinhard etc. conversion methods)
                    SelectGivenBox(-1);
                }
                catch (Exception ex)
                {
                    XtraMessageBox.Show(ex.Message);
                }
                // Remembered so that a later cancelled open, save or separator pick returns to
                // this entry.
                this.previousPresetIndex = idx;
            }
            else
                isManualChange = true;
            // Unless silentPresetChange is set, a settings object for CurrentMethod is built from
            // CurrentSettings and pushed into the controls. Methods 1 to 4 take the tone-mapping
            // path, and every other method uses BlendingSettings.
            this.sldPreviousSlider = null;
            if (!this.silentPresetChange)
            {
                ToneMappingSettings tms = new ToneMappingSettings((EToneMappingMethod)this.CurrentMethod);
                if (this.CurrentMethod == 1)
                {
                    tms.ApplySettings((XmpSettings)this.CurrentSettings);
                    this.SetToneMappingSettings(tms);
                }
                else if (this.CurrentMethod == 2)
                {
                    tms.ApplySettings((XmpSettings)this.CurrentSettings);
                    this.SetToneMappingSettings(tms);
                }
                else if (this.CurrentMethod == 3)
                {
                    tms.ApplySettings((XmpSettings)this.CurrentSettings);
                    this.SetToneMappingSettings(tms);
                }
                else if (this.CurrentMethod == 4)
                {
                    tms.ApplySettings((XmpSettings)this.CurrentSettings);
                    this.SetToneMappingSettings(tms);
                }
                else
                {
                    BlendingSettings bms = new BlendingSettings();
                    bms.ApplySettings((XmpSettings)this.CurrentSettings);
                    this.SetBlendingSettings(bms, false);
                }
            }
            // silentPresetChange covers only a single call and is cleared here, as is
            // customPreset.
            this.silentPresetChange = false;
            this.customPreset = false;
        }
    }
}
