/*
 * Drives the preview form's settings panel: picking a method shows one slider group, and applying
 * settings copies values into that group's sliders. Preset thumbnails, the preset buttons and the
 * presets combo box all feed saved settings through SetMethod and then SetToneMappingSettings or
 * SetBlendingSettings, and each of those ends by calling FireSettingsChanged. The code shares
 * several fields: curMethod, the silentSliderChange flag, customPreset, thumbSettings and one
 * lazily created settings object per method. The first SetMethod call on an empty combo box fills
 * it through SetMenu, which reads XMP preset files from up to two folders. The rest is layout
 * tuning for one edition, resize handling and a recursive control dump.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraLayout;
using DevExpress.XtraLayout.Utils;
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
        /// <summary>
        /// Trims the selected preset's caption one character at a time until it fits the combo box
        /// width minus a DPI-scaled 33 px margin, then shows it on the first button. For example, a
        /// 200 px box at DpiRatioX 1.5 leaves 200 - 49 = 151 px. The starting 1000x1000 size forces
        /// at least one measurement.
        /// </summary>
        void UpdatePresetsComboBoxText()
        {
            // Change the text of combobox to selected item
            Graphics g = Graphics.FromHwnd(Handle);
            // Assumes a PresetsComboBoxItem is selected, because the cast fails on null. The
            // ampersand is doubled so the caption shows a literal '&' instead of a mnemonic
            // underline.
            var txt = ((PresetsComboBoxItem)cbxPresets.SelectedItem).ToString().Replace("&", "&&"); // Added to handle '&' symbol

            SizeF size = new Size(1000, 1000);
            int width = cbxPresets.Width - (int)(33 * GraphicsUtils.DpiRatioX);
            while (size.Width > width)
            {
                // Measures with the button's own font, since that is the font the caption is drawn
                // with.
                size = g.MeasureString(txt, cbxPresets.Properties.Buttons[0].Appearance.Font);
                if (size.Width > width)
                {
                    txt = txt.Remove(txt.Length - 1);
                }
            }
            cbxPresets.Properties.Buttons[0].Caption = txt;
        }
        /// <summary>
        /// Applies the settings stored for a clicked thumbnail, then syncs the preset buttons and
        /// the thumbnail highlight to match. The sender must be a PictureEdit whose Tag is a
        /// ThumbnailTag.
        /// </summary>
        private void PresetThumbnailClicked(object sender, EventArgs e)
        {
            CanWaitForUpdate = false;
            isManualChange = false;

            // Selects the first combo box entry before loading; SetMenu puts the built-in
            // "unlisted" item at index 0.
            cbxPresets.SelectedIndex = 0; // storing current settings

            PictureEdit pictureBox = sender as PictureEdit;
            ThumbnailTag tag = (ThumbnailTag)pictureBox.Tag;

            // setting presets
            XmpSettings loadedSettings = thumbSettings[tag.SettingsIndex];

            // Settings equal to the current ones are not re-applied, so the sliders are not
            // rewritten and no settings-changed event fires for them.
            if (!loadedSettings.Equals(CurrentSettings)) // if not equal to the current one
            {
                SetZoomButtonsEnability(false);

                // The layout switches first so that the matching slider group is visible before
                // its values are written.
                if (loadedSettings.MethodNumber != CurrentMethod) // if not the same method as the current one
                {
                    SetMethod(loadedSettings.MethodNumber);
                }

                // Anything that is not ToneMappingSettings is passed on as BlendingSettings.
                if (loadedSettings is ToneMappingSettings)
                {
                    SetToneMappingSettings(loadedSettings as ToneMappingSettings);
                }
                else
                {
                    SetBlendingSettings(loadedSettings as BlendingSettings, false);
                }
            }

            // updating preset buttons
            string name = thumbNames[tag.SettingsIndex];
            // Finds the preset button whose text matches the thumbnail's name. With no match,
            // buttonIndex ends equal to presetButtons.Length; with 4 buttons it ends at 4, so
            // every button is unchecked.
            int buttonIndex = 0;
            foreach (CheckButton button in presetButtons)
            {
                if (button.Text.Equals(name))
                {
                    break;
                }
                buttonIndex++;
            }

            if (buttonIndex < presetButtons.Length)
            {
                presetButtons[buttonIndex].Checked = true;
            }
            else
            {
                UncheckAllPresetButtons();
            }

            SelectGivenBox(tag.ThumbnailIndex);
        }
        /// <summary>
        /// An empty BeginUpdate/EndUpdate pair on the settings layout, so the layout runs its
        /// end-of-update pass with no changes made in between.
        /// </summary>
        private void SetSmoothingMode()
        {

            laySettings.BeginUpdate();
            laySettings.EndUpdate();

        }
      
        
        /// <summary>
        /// Stores the given tone-mapping values in the cached settings object for their method and
        /// copies them into that method's sliders. Each of the four caches is created on first use.
        /// </summary>
        public void SetToneMappingSettings(ToneMappingSettings settings)
        {
            if (deSettings == null)
            {
                deSettings = new ToneMappingSettings(EToneMappingMethod.Details); // to save when switching from specific preset
            }
            if (tcSettings == null)
            {
                tcSettings = new ToneMappingSettings(EToneMappingMethod.Contrast);
            }
            if (coSettings == null)
            {
                coSettings = new ToneMappingSettings(EToneMappingMethod.TonedDown);
            }
            if (tbSettings == null)
            {
                tbSettings = new ToneMappingSettings(EToneMappingMethod.Tradition);
            }

            // The branches cover Details, TonedDown and Tradition; any other method, Contrast
            // included, falls to the last branch and the tcSettings cache.
            if (settings.Method == EToneMappingMethod.Details)
            {
                deSettings.ApplySettings(settings);

                // silentSliderChange stays true only while the slider values are assigned, and is
                // cleared after the branch.
                silentSliderChange = true;

                itemStrengthDE.Value = settings.Strength;
                itemColorSatDE.Value = settings.ColorSaturation;
                itemLumDE.Value = settings.Luminosity;
                itemMicroContrastDE.Value = settings.MicroContrast;
                // The smoothing control takes LightSmoothing when IsSmoothingLight is true and
                // Smoothing otherwise; for example, (false, Smoothing=3) yields a value of 3 in
                // normal smoothing mode.
                ctrlLightSmoothingDE.CurrentValue = new SmoothingValue(settings.IsSmoothingLight, settings.IsSmoothingLight ? settings.LightSmoothing : settings.Smoothing);

                ctrlLightSmoothingDE.SetSmoothingMode();
                itemBrightnessDE.Value = settings.GlobalBrightness;
            }
            else if (settings.Method == EToneMappingMethod.TonedDown)
            {
                silentSliderChange = true;

                coSettings.ApplySettings(settings);

                itemStrengthCO.Value = settings.Strength;
                itemCompressionCO.Value = settings.Compression;
                itemLightingEffectCO.Value = settings.LightingEffect;
                itemMidtoneCO.Value = settings.Gamma;
                itemColorSatCO.Value = settings.ColorSaturation;
            }
            else if (settings.Method == EToneMappingMethod.Tradition) // Traditional
            {
                silentSliderChange = true;
                tbSettings.ApplySettings(settings);
                itemStrengthTB.Value = settings.Strength;
                // The brightness-boost slider for this method is fed from Compression, and the
                // colour slider below is fed from GlobalSaturation.
                itemBrightnessBoostTB.Value = settings.Compression;
                itemLightingTB.Value = settings.Lighting;
                itemBrightnessTB.Value = settings.GlobalBrightness;
                itemColorSatTB.Value = settings.GlobalSaturation;
            }
            else
            {

                silentSliderChange = true;

                tcSettings.ApplySettings(settings);

                itemBrightnessTC.Value = settings.Brightness;
                itemCompressionTC.Value = settings.Compression;
              
                itemContrastAdaptTC.Value = settings.Contrast;
                itemColorSatTC.Value = settings.ColorSaturation;
                itemColorTempTC.Value = settings.Temperature;

                // This branch also writes the smoothing control with the DE suffix and refreshes
                // its mode.
                ctrlLightSmoothingDE.CurrentValue = new SmoothingValue(settings.IsSmoothingLight, settings.IsSmoothingLight ? settings.LightSmoothing : settings.Smoothing);
                ctrlLightSmoothingDE.SetSmoothingMode();

            }
            silentSliderChange = false;
            // The custom button's visibility is refreshed only when the form is not already in
            // custom-preset mode.
            if (!customPreset)
            {
                SetCustomButtonVisibility();
            }
            // Raised only after every slider has been written, so listeners see the complete set
            // of values.
            FireSettingsChanged();
        }


        /// <summary>
        /// Blending counterpart of SetToneMappingSettings. With isSingleFile set, it also relabels
        /// btnNatural (outside the real-estate edition) and records isSingle; a false argument
        /// leaves isSingle unchanged.
        /// </summary>
        public void SetBlendingSettings(BlendingSettings settings, bool isSingleFile)
        {
            if (isSingleFile)
            {
                if (!LightRegistry.IsRealEstateEdition)
                {
                    btnNatural.Text = DynamicText.TextEnhanced;
                }
                isSingle = isSingleFile;
            }

            if (efSettings == null)
            {
                efSettings = new BlendingSettings(EBlendingType.Normal); // to save when switching from specific preset
            }

            if (fiSettings == null)
            {
                fiSettings = new BlendingSettings(EBlendingType.RealEstate);
            }

            // Only Normal and RealEstate method numbers update sliders. Any other number changes
            // nothing, but the flag reset and the event below still run.
            if (settings.MethodNumber == (int)EBlendingType.Normal)
            {
                efSettings.ApplySettings(settings);
                
                silentSliderChange = true;

                itemAccentEF.Value = settings.AdjustAccentuation;
                itemBlendingPointEF.Value = settings.AdjustBlendingPoint;
                itemColorSatFusionEF.Value = settings.AdjustColorSaturation;
                itemSharpnessEF.Value = settings.AdjustSharpness;
                itemMidtonesContrastEF.Value = settings.AdjustMidtone;
            }
            else if (settings.MethodNumber == (int)EBlendingType.RealEstate)
            {
                fiSettings.ApplySettings(settings);
                
                silentSliderChange = true;

                itemHighlightsFI.Value = settings.RealisticHighlights;
                itemShadowsFI.Value = settings.RealisticShadows;
                itemBrightnessFI.Value = settings.RealisticMidtone;
                itemColorSatFI.Value = settings.RealisticColorSaturation;
                itemLocalContrastFI.Value = settings.RealisticSharpness;
            }
            
            silentSliderChange = false;
            if (!customPreset)
            {
                SetCustomButtonVisibility();
            }
            FireSettingsChanged();
        }

        /// <summary>
        /// Switches to a method selected from a thumbnail or preset and, unless index is -1
        /// (custom), loads that preset's stored settings. Loading is skipped while
        /// silentPresetChange is set.
        /// </summary>
        void SetMethod(int index, int thumbIndex, int method)
        {
            sldPreviousSlider = null; // just before the settings change!
            // The layout is rebuilt only when the method actually changes; SetMethod(int) also
            // writes curMethod itself at its end.
            if (curMethod != method)
            {
                curMethod = method;
                SetMethod(curMethod);
            }

            SetCustomButtonVisibility();
            customItemEnabled = false;

            if (index != (-1)) // if not custom
            {
                // Resetting the combo box to its first entry is optional and depends on
                // resetComboBox.
                if (resetComboBox)
                {
                    cbxPresets.SelectedIndex = 0;
                }

                SelectGivenBox(thumbIndex); // updating thumbnails

                SetCustomButtonVisibility();

                if (!silentPresetChange)
                {
                    // Each tone-mapping case copies the thumbnail's stored values into a fresh
                    // object for the current method and applies it through SetToneMappingSettings.
                    var loadedSettings = new ToneMappingSettings((EToneMappingMethod)CurrentMethod);

                    switch (CurrentMethod)
                    {
                        case (int)(EToneMappingMethod.Details):
                            loadedSettings.ApplySettings(thumbSettings[index]);
                            SetToneMappingSettings(loadedSettings);
                            break;
                        case (int)(EToneMappingMethod.Contrast):
                            loadedSettings.ApplySettings(thumbSettings[index]);
                            SetToneMappingSettings(loadedSettings);
                            break;
                        case (int)(EToneMappingMethod.TonedDown):
                            loadedSettings.ApplySettings(thumbSettings[index]);
                            SetToneMappingSettings(loadedSettings);
                            break;
                        case (int)(EToneMappingMethod.Tradition):
                            loadedSettings.ApplySettings(thumbSettings[index]);
                            SetToneMappingSettings(loadedSettings);
                            break;
                        // For any non-tone-mapping method, the values are copied into a fresh
                        // BlendingSettings and applied; both branches here do the same work.
                        default:
                            if (CurrentMethod == (int)EBlendingType.Normal)
                            {
                                var loadedBlendingSettings = new BlendingSettings();
                                loadedBlendingSettings.ApplySettings(thumbSettings[index]);
                                SetBlendingSettings(loadedBlendingSettings, false);
                            }
                            else // Realistic
                            {
                                var loadedBlendingSettings = new BlendingSettings();
                                loadedBlendingSettings.ApplySettings(thumbSettings[index]);
                                SetBlendingSettings(loadedBlendingSettings, false);
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Shows the slider group for the given method and hides all the others. The presets menu
        /// is built on the first call, and curMethod is stored last.
        /// </summary>
        public void SetMethod(int method)
        {
            bool methodIsDE = method == (int)EToneMappingMethod.Details;
            bool methodIsTC = method == (int)EToneMappingMethod.Contrast;
            bool methodIsCO = method == (int)EToneMappingMethod.TonedDown;
            bool methodIsTB = method == (int)EToneMappingMethod.Tradition;
            bool methodIsFI = method == (int)EBlendingType.RealEstate;
            bool methodIsTonemap = methodIsDE || methodIsTC || methodIsCO || methodIsTB;

            // The combo box is filled only while it is empty, so SetMenu runs on the first call
            // and not again unless the items are cleared elsewhere.
            if (cbxPresets.Properties.Items.Count == 0) // then add items with tag as well
            {
                SetMenu(method); // this should occur only once.
            }

            // Each spacer is pinned to a fixed height (24, 24, 23, 25 and 25 px) by making its
            // minimum, maximum and current sizes equal.
            emptySpaceItemFI.MinSize = new Size(000, (int)(0+24));
            emptySpaceItemFI.MaxSize = emptySpaceItemFI.MinSize;
            emptySpaceItemFI.Size = emptySpaceItemFI.MinSize;

            emptySpaceItemEF.MinSize = new Size(000, (int)(0 + 24));
            emptySpaceItemEF.MaxSize = emptySpaceItemEF.MinSize;
            emptySpaceItemEF.Size = emptySpaceItemEF.MinSize;

            emptySpaceItemTC.MinSize = new Size(000, (int)(0 + 23));
            emptySpaceItemTC.MaxSize = emptySpaceItemTC.MinSize;
            emptySpaceItemTC.Size = emptySpaceItemTC.MinSize;

            emptySpaceItemCO.MinSize = new Size(000, (int)(0 + 25));
            emptySpaceItemCO.MaxSize = emptySpaceItemCO.MinSize;
            emptySpaceItemCO.Size = emptySpaceItemCO.MinSize;

            emptySpaceItemTB.MinSize = new Size(000, (int)(0 + 25));
            emptySpaceItemTB.MaxSize = emptySpaceItemTB.MinSize;
            emptySpaceItemTB.Size = emptySpaceItemTB.MinSize;

            // The layout is hidden and every group collapsed before exactly one group is shown
            // again below.
            laySettings.Visible = false;
            grpSettingsEF.Visibility = LayoutVisibility.Never;
            grpSettingsTC.Visibility = LayoutVisibility.Never;
            grpSettingsCO.Visibility = LayoutVisibility.Never;
            grpSettingsTB.Visibility = LayoutVisibility.Never;
            grpSettingsDE.Visibility = LayoutVisibility.Never;
            grpSettingsFI.Visibility = LayoutVisibility.Never;



            // EF is the fallback: any method that is neither tone-mapping nor FI shows the EF
            // group.
            LayoutControlGroup currentGroup = grpSettingsEF;
            if (methodIsTonemap)
            {
                currentGroup = methodIsDE ? grpSettingsDE :
                               methodIsTC ? grpSettingsTC :
                               methodIsCO ? grpSettingsCO : grpSettingsTB;
            }


            // In the real-estate edition the help item gets a top gap of 0 for Details and 24
            // otherwise, with an 8 px bottom gap. The Padding arguments run left, right, top,
            // bottom, and these values are not DPI-scaled here.
            if (LightRegistry.IsRealEstateEdition)
            {
                if (methodIsDE)
                {
                    itemHelp.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, (0), (8));
                }
                else
                {
                    itemHelp.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, (24), (8));
                }
            }



            if (methodIsFI)
            {
                currentGroup = grpSettingsFI;
            }
            currentGroup.Visibility = LayoutVisibility.Always;

            // Assigns the client size back to itself once; cliSet stops this from repeating on
            // later method changes.
            if (!cliSet)
            {
                Size newSize = ClientSize;
                ClientSize = newSize;
                cliSet = true;

            }

            // In tablet mode the settings stay hidden unless showSettingsTablet is set; otherwise
            // they are always shown.
            laySettings.Visible = (!TouchSupport.InTabletMode) || (showSettingsTablet);
            // Writes the full control tree to the console on every method switch.
            Console.WriteLine(DumpControlHierarchy(0, this));
            curMethod = method;
        }

        /// <summary>
        /// Stretches the settings panel to the form's client height. When the outer and inner
        /// panels differ by under 20 px, for example 600 and 585, the vertical scrollbar is hidden.
        /// This handler never turns it back on.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (!DesignMode)
            {
                pnlSettings.Size = new Size(pnlSettings.Width, this.ClientSize.Height);
                if (Math.Abs(pnlSettings.Height - pnlSettingsInner.Height) < 20)
                {
                    pnlSettings.VerticalScrollVisible = false;
                }
            }
        }

        // Dump out a shortened description of a given control (for debug logging)
        private static string DumpControlInfo(Control ctrl)
        {
            // Set the following flags to true to dump out that information to the debug log
            bool dumpType = true;
            // Local toggles for which fields are listed; the client and display rectangles are
            // left out.
            bool dumpName = true;
            bool dumpClientRectangle = false;
            bool dumpDisplayRectangle = false;
            bool dumpLocation = true;
            bool dumpSize = true;
            List<String> dumpList = new List<String>();
            if (dumpType)
                dumpList.Add(String.Format("Control of Type: {0}", ctrl.GetType()));
            if (dumpName)
                dumpList.Add(String.Format("Name: {0}", ctrl.Name));
            if (dumpClientRectangle)
                dumpList.Add(String.Format("ClientRectangle: {0}", ctrl.ClientRectangle));
            if (dumpDisplayRectangle)
                dumpList.Add(String.Format("DisplayRectangle: {0}", ctrl.DisplayRectangle));
            if (dumpLocation)
                dumpList.Add(String.Format("Location: {0}", ctrl.Location));
            if (dumpSize)
                dumpList.Add(String.Format("Size: {0}", ctrl.Size));

            // Only the enabled fields are joined, separated by ", ".
            return String.Join(", ", dumpList.ToArray());
        }

        /// <summary>
        /// Formats the padding as a string: [Left=0,Top=0,Right=0,Bottom=0].
        /// </summary>
        private static string DispPadding(DevExpress.XtraLayout.Utils.Padding pd)
        {
            // Used by the hierarchy dump for both layout item padding and spacing.
            return String.Format("[Left={0},Top={1},Right={2},Bottom={3}]", pd.Left, pd.Top, pd.Right, pd.Bottom);
        }

        /// Recursively creates a dump of the Client area UI.  This is very useful for debugging UI problems.
        /// @param depth [IN] Pass 0 on the intitial call.  Used internally to indent control output to make it more readable.
        /// @param baseCtrl [IN] The base/starting point for the dump.
        /// @return The UI layout information.
        private static String DumpControlHierarchy(int depth, Control baseCtrl)
        {
            StringBuilder dumpString = new StringBuilder(String.Empty);

            // The current depth/indentation
            String indent = new string('\t', depth);

            // A LayoutControl gets a header line plus one line per layout item; any other control
            // gets a single line from DumpControlInfo.
            LayoutControl layoutCtrl = baseCtrl as LayoutControl;
            if (layoutCtrl == null)
            {
                dumpString.AppendFormat("{0}{1}\n", indent, DumpControlInfo(baseCtrl));
            }
            else
            {
                dumpString.AppendFormat("{7}LayoutGroup: {0}({1}) Loc={2} Size={3} (min={4} max={5}) Padding={6}\n",
                layoutCtrl.Name, layoutCtrl.GetType(), layoutCtrl.Location, layoutCtrl.Size, layoutCtrl.MinimumSize, layoutCtrl.MaximumSize, layoutCtrl.Padding,
                indent);

                foreach (BaseLayoutItem item in layoutCtrl.Items)
                {
                    // Layout items are indented one tab deeper than their layout control.
                    dumpString.AppendFormat("\t{8}LayoutItem: {0}({1}) Loc={2} Size={3} (min={4} max={5}) Padding={6} Spacing={7}\n",
                        item.Name, item.GetType(), item.Location, item.Size, item.MinSize, item.MaxSize, DispPadding(item.Padding), DispPadding(item.Spacing),
                        indent);
                }
            }

            // Recursively call this method for each child control
            foreach (Control child in baseCtrl.Controls)
            {
                dumpString.Append(DumpControlHierarchy(depth + 1, child));
            }
            return dumpString.ToString();
        }

        /// <summary>
        /// Rebuilds the presets list: three built-in entries, then a "-" separator and the preset
        /// files, but only when at least one file was found.
        /// </summary>
        private void SetMenu(int method)
        {
            cbxPresets.Properties.Items.Clear();
            cbxPresets.Properties.Items.AddRange(new object[] {
            new PresetsComboBoxItem(DynamicText.TextUnlisted, "", 0),
            new PresetsComboBoxItem(DynamicText.TextSavePreset, "", 0),
            new PresetsComboBoxItem(DynamicText.TextLoadPreset, "", 0)});

            // builtinItems records the three built-in entries, which are counted before any files
            // are added.
            builtinItems = cbxPresets.Properties.Items.Count;
            PresetsComboBoxItem[] presetItems = GetPresetsFiles();
            if (presetItems != null && presetItems.Length > 0)
            {
                cbxPresets.Properties.Items.AddRange(new object[] { new PresetsComboBoxItem("-", "", 0) });
                foreach (PresetsComboBoxItem item in presetItems)
                {
                    // Loads each preset's parameters from Path + Name. Path is the search folder
                    // string as given, so it must end with a separator for the path to resolve.
                    item.Settings.LoadXmpParams(item.Path + item.Name);
                    cbxPresets.Properties.Items.Add(item);
                }
            }
        }

        /// <summary>
        /// Lists the XMP presets directly inside searchPath. Returns null when the folder does not
        /// exist, and a possibly empty array otherwise.
        /// </summary>
        protected PresetsComboBoxItem[] GetPresetsFiles(string searchPath)
        {
            ArrayList presetsFiles = new ArrayList();
            DirectoryInfo dir = new DirectoryInfo(searchPath);

            if (dir.Exists)
            {
                // Collect Tonemapped files. get an array of FileSystemInfo objects
                FileSystemInfo[] filesList = dir.GetFileSystemInfos(PhotomatixConstants.XmpSearchFilter);

                if (filesList.Length > 0)
                {
                    for (int i = 0; i < filesList.Length; i++)
                    {
                        FileSystemInfo fsi = filesList[i];
                        // Skips entries whose path after searchPath still contains a backslash
                        // past its first character. With searchPath "C:\P\", "C:\P\a.xmp" leaves
                        // "a.xmp" and is kept.
                        if (fsi.FullName.Substring(searchPath.Length).IndexOf(@"\") > 0)
                        {
                            continue;
                        }

                        int method = 0;
                        String path = fsi.FullName;
                        method = CurrentSettings.DetermineFileMethod(path);
                        // Because && binds tighter than ||, the edition check applies only to the
                        // RealEstate method; the other five methods pass without it.
                        if (method == (int)EToneMappingMethod.Details ||
                            method == (int)EToneMappingMethod.Contrast ||
                            method == (int)EToneMappingMethod.TonedDown ||
                            method == (int)EToneMappingMethod.Tradition ||
                            method == ((int)EBlendingType.Normal) ||
                            method == ((int)EBlendingType.RealEstate) && LightRegistry.IsRealEstateEdition)
                        {
                            // Blending presets (Normal or RealEstate) are left out while the form
                            // is in single-file mode.
                            if (!((method == (int)EBlendingType.Normal) || (method == (int)EBlendingType.RealEstate)) || !isSingle)
                            {
                                // Files are listed only once a method is set (curMethod > 0).
                                // Inserting at the front reverses the directory's order.
                                if (curMethod > 0)
                                {
                                    // only create new ones with filter for methods
                                    presetsFiles.Insert(0, new PresetsComboBoxItem(fsi.Name, searchPath, method));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                return null;
            }
            PresetsComboBoxItem[] presetsList = (PresetsComboBoxItem[])presetsFiles.ToArray(typeof(PresetsComboBoxItem));

            return presetsList;
        }
        /// <summary>
        /// Merges presets from the settings folder and the second presets location. Only the merged
        /// result is sorted by name; otherwise the first list is returned, possibly null.
        /// </summary>
        protected PresetsComboBoxItem[] GetPresetsFiles()
        {
            PresetsComboBoxItem[] list1 = GetPresetsFiles(RegistryAccess.XmpSettingsPath);
            if (LightRegistry.PhotomatixProPresetsLocation() != null)
            {
                PresetsComboBoxItem[] list2 = GetPresetsFiles(LightRegistry.PhotomatixProPresetsLocation());
                if (list2 != null)
                {
                    // list1 is null when the XmpSettingsPath folder does not exist.
                    if (list1 == null)
                        return list2;
                    // Both lists are non-null here, so the first list is followed by the second
                    // before sorting.
                    PresetsComboBoxItem[] both = new PresetsComboBoxItem[list1.Length + list2.Length];
                    list1.CopyTo(both, 0);
                    list2.CopyTo(both, list1.Length);

                    Array.Sort(both, (PresetsComboBoxItem item1,
                        PresetsComboBoxItem item2) => item1.Name.CompareTo(item2.Name));

                    return both;
                }
            }
            return list1;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Unregisters the form's mouse message filter from the application so it stops seeing
            // messages once the form is closed.
            Application.RemoveMessageFilter(mouseMessageFilter);
            base.OnClosed(e);
        }


        /// <summary>
        /// Restyles the panel for the real-estate edition and returns at once in any other edition.
        /// ImageInputForm.CurrentInstance must already exist, because its icon is reused.
        /// </summary>
        void SetUpForRE()
        {
            if (!LightRegistry.IsRealEstateEdition) return;

            Icon = ImageInputForm.CurrentInstance.Icon;

            btnProcess.LookAndFeel.UseDefaultLookAndFeel = false;
            btnProcess.LookAndFeel.SkinName = "GreenButtonPMERE";
            ImageInputForm.ChangeFontForControl(btnProcess, Constants.FontGreenButton, 1);
            btnProcess.Font = Constants.FontRE14;
            // The doubled ampersand shows a single '&' instead of marking a mnemonic.
            btnProcess.Text = "Next: Finish && Save";
            // Both coordinates are scaled by the horizontal DPI ratio.
            cbxPresets.Location=new Point((int)(GraphicsUtils.DpiRatioX * 64), (int)(GraphicsUtils.DpiRatioX * 7));
            // Non-Details methods get the same gaps as in SetMethod, but DPI-scaled.
            if (curMethod != (int)EToneMappingMethod.Details)
            {
                itemHelp.Spacing = new DevExpress.XtraLayout.Utils.Padding(0, 0, (int)(GraphicsUtils.DpiRatioX * 24), (int)(GraphicsUtils.DpiRatioX * 8));
            }

            lblPreset.Font = Constants.FontRE10;

            pnlHelp.LookAndFeel.UseDefaultLookAndFeel = false;
            pnlHelp.LookAndFeel.SkinName = "EssentialsThirdSkin";

            grpPresets.AppearanceGroup.Font = Constants.FontRE14;
            grpPresets.AppearanceGroup.ForeColor = Constants.ForeColorStep2LeftPanel;
            foreach (LayoutControlGroup lcg in SettingsSliderGroups)
            {
                lcg.AppearanceGroup.Font = Constants.FontRE14;
                // Sets the bottom padding to 9 px for the Details group and 25 px for the others,
                // scaled; at ratio 1.25 these become 11 and 31. The Padding arguments run left,
                // right, top, bottom.
                lcg.Padding = new DevExpress.XtraLayout.Utils.Padding(lcg.Padding.Left, lcg.Padding.Right, lcg.Padding.Top, (int)(GraphicsUtils.DpiRatioX * (lcg == grpSettingsDE ? 9 : 25)));
                lcg.Height += (int)(GraphicsUtils.DpiRatioX * 10);
                foreach (LayoutControlItem lci in lcg.Items)
                {
                    lci.AppearanceItemCaption.Options.UseForeColor = true;
                    lci.AppearanceItemCaption.ForeColor = Constants.ForeColorStep2LeftPanel;
                    lci.AppearanceItemCaption.Options.UseFont = true;
                    lci.AppearanceItemCaption.Font = Constants.FontRE10;
                    // Each item is pinned 2 px taller by making its minimum, current and maximum
                    // sizes equal.
                    lci.MinSize = lci.Size = lci.MaxSize = new Size(lci.Width, lci.Height + 2);
                    var siSlider = lci as SliderItem;
                    if (siSlider != null)
                    {
                        siSlider.SetSliderText(null);
                    }
                    if (lci.Control != null)
                    {
                        lci.Control.ForeColor = Constants.ForeColorStep2LeftPanel;
                    }
                }
            }

            ctrlLightSmoothingDE.SetForeColorHierarchy(Constants.ForeColorStep2LeftPanel);

            {
                LayoutControlItem[] methodNames = {
                itemMethodLabelCO,
                itemMethodLabelDE,
                itemMethodLabelEF,
                itemMethodLabelFI,
                itemMethodLabelTC,
                itemMethodLabelTB,
                itemHelp
            };

                foreach (LayoutControlItem lci in methodNames)
                {
                    // Keeps the item's space outside the control, then adds the control's new
                    // height and a scaled 10 px. For example, a 40 px item with a 20 px control
                    // that grows to 30 px becomes 40 - 20 + 30 + 10 = 60 at ratio 1.
                    int oldh = lci.Control.Height;
                    ImageInputForm.ChangeFontForControl((lci.Control), Constants.FontMethodNameRE, 8);
                    Size newSize = new Size(lci.Width, lci.Height - oldh + lci.Control.Height + (int)(GraphicsUtils.DpiRatioX * 10));
                    lci.MinSize = lci.Size = lci.MaxSize = newSize;
                    // A negative, scaled top padding pulls the enlarged label upward.
                    lci.Padding = new DevExpress.XtraLayout.Utils.Padding(lci.Padding.Left, lci.Padding.Right, (int)((-7) * GraphicsUtils.DpiRatioX), lci.Padding.Bottom);
                }

                {
                    // AutoHeight is turned off so the manual 5 px scaled reduction is kept.
                    cbxPresets.Properties.AutoHeight = false;
                    cbxPresets.Height -= (int)(5 * GraphicsUtils.DpiRatioX);
                }
            }
        }
    }

}
