/*
 * Drives the preview window through its own handlers, reaching private controls and protected
 * methods by reflection with Get and Call. Scene builds one merged preview, a tone mapper and a
 * blender once, in its static constructor. Open then sets up each window the way its caller does
 * and reuses the preset thumbnails already rendered for the same mode. Use closes and disposes the
 * window even when an assertion throws, and every test body runs inside OnUi on the shared UI
 * thread. The constructor and Dispose redirect and then restore the config home, and put back the
 * window state kept in LightRegistry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using DevExpress.XtraEditors;
using DorveDex.Controls;
using DorveDex.Misc;
using Microsoft.Win32;
using Photomatix.Controls;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>
    /// These tests change process-wide state (an environment variable, LightRegistry values, a
    /// current-user registry value), so the collection must not run in parallel with others.
    /// </summary>
    [CollectionDefinition("PreviewForm", DisableParallelization = true)]
    public class PreviewFormCollection
    {
    }

    /// <summary>
    /// The adjust-and-preview window (step 2), opened the way the program opens it: a merged HDR
    /// of bracketed photos made here, the preset thumbnails rendered by ToneMapper and Blender,
    /// the preview handed over with SetPreviewImage. Driven through the handlers its controls are
    /// joined to, on one STA thread, with the user's preset folder in a fresh temp folder.
    /// </summary>
    [Collection("PreviewForm")]
    public class PreviewFormTests : IDisposable
    {
        /// <summary>
        /// Current-user registry key under which the presets-list test writes ProPresetsLocation
        /// and then restores it.
        /// </summary>
        internal const string KeyPath = @"Software\RallaNo\DorveDex";
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own fresh folder, which
        /// Dispose deletes.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "dd-preview-tests", Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Null when the variable was unset; passing null back in Dispose removes the variable
        /// again.
        /// </summary>
        private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        // The window state that closing the window stores, put back after each test.
        private readonly int oldWidthDiff = LightRegistry.WidthDiff, oldHeightDiff = LightRegistry.HeightDiff, oldZoom = LightRegistry.PreviewZoom;
        private readonly bool oldMaximized = LightRegistry.PreviewWindowMaximized;
        private readonly string oldPosition = LightRegistry.WindowPosition;

        public PreviewFormTests()
        {
            Directory.CreateDirectory(folder);
            // The user's preset folder (RegistryAccess.XmpSettingsPath) is under the config home.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(folder, "config"));
            // Runs after the config home is redirected, so it starts from the temp folder rather
            // than the user's real one.
            LightRegistry.Initialize(typeof(PreviewForm).Assembly);
        }

        public void Dispose()
        {
            LightRegistry.WidthDiff = oldWidthDiff;
            LightRegistry.HeightDiff = oldHeightDiff;
            LightRegistry.PreviewZoom = oldZoom;
            LightRegistry.PreviewWindowMaximized = oldMaximized;
            LightRegistry.WindowPosition = oldPosition;
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
            // A file still held open makes the delete throw IOException; it is ignored so a
            // leftover folder cannot fail the test.
            try { Directory.Delete(folder, true); } catch (IOException) { }
        }

        [Fact]
        public void Open_WithMergedImage_ShowsThePreviewThePresetButtonsAndTheRenderedThumbnails()
        {
            // OnUi puts the test on the UI thread, and Use closes the window afterwards, whatever
            // the outcome.
            OnUi(() => Use(Open(false), form =>
            {
                var view = Get<ScrollableDisplayableImageControl>(form, "previewImage");
                Assert.True(view.Visible);
                Assert.Equal(Scene.Preview.Size, view.Photo.Size);
                Assert.All(form.presetButtons, b => Assert.True(b.Visible));
                Assert.Equal("Natural", form.presetButtons[3].Text);

                // One box a preset, each holding what its preset renders: the Details Enhancer
                // default (box 0) and the fusion default (box 4, Blender) differ.
                var boxes = Get<List<PictureEdit>>(form, "thumbBoxes");
                // The count of presets the window lays out; it also fixes the indexes used below
                // (4 is the fusion default, 5 and 6 follow in order).
                Assert.Equal(37, boxes.Count);
                Assert.All(boxes, b => Assert.True(b.Visible && b.Image != null));
                // Pixels turns a sampled grid into a hex string, so two different renders compare
                // as unequal strings.
                Assert.NotEqual(Pixels((Bitmap)boxes[0].Image), Pixels((Bitmap)boxes[4].Image));
                Assert.Equal(LocalText.TextPresetThumbnailsFusionDefault, Get<List<LabelControl>>(form, "thumbLabels")[4].Text);
            }));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PresetButton_Natural_LoadsItsPresetIntoTheSlidersAndTheThumbnails(bool isSingle)
        {
            // Bracketed photos: the fusion default. A single photo: the button reads Enhanced and
            // loads the Details Enhancer's Enhanced preset (thumbnail 15, after the three fusion
            // presets it has no box for).
            XmpSettings expected = isSingle
                ? (XmpSettings)new ToneMappingSettings(EToneMappingMethod.Details, ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Enhanced, EHdrDocumentType.Multi)
                : new BlendingSettings(EBlendingType.Fusion, XmpSettings.ESettingsType.Default);
            OnUi(() => Use(Open(isSingle), form =>
            {
                var changed = new List<XmpSettings>();
                // Records the settings at every raise; the last one must be the preset the click
                // loaded.
                form.SettingsChanged += delegate { changed.Add((XmpSettings)form.CurrentSettings); };
                CheckButton button = Get<CheckButton>(form, "btnNatural");
                Assert.Equal(isSingle ? DynamicText.TextEnhanced : "Natural", button.Text);

                // PerformClick raises Click as a mouse click would, so the button's own handler
                // does the loading.
                button.PerformClick();

                Assert.True(button.Checked);
                Assert.Equal(expected.MethodNumber, form.CurrentMethod);
                Assert.Equal(expected, form.CurrentSettings);
                Assert.Equal(expected, changed.Last());
                // The thumbnail selection follows the button: box 4 for the fusion default, box 15
                // for Enhanced in single mode.
                Assert.Equal(isSingle ? 15 : 4, Get<int>(form, "selectedPreset"));
                if (isSingle)
                    Assert.Equal(((ToneMappingSettings)expected).Strength, Get<SliderItem>(form, "itemStrengthDE").Value);
                else
                    Assert.Equal(((BlendingSettings)expected).AdjustAccentuation, Get<SliderItem>(form, "itemAccentEF").Value);
            }));
        }

        [Fact]
        public void PresetThumbnail_ClickThenDownArrow_LoadsThatPresetThenTheNext()
        {
            OnUi(() => Use(Open(false), form =>
            {
                var boxes = Get<List<PictureEdit>>(form, "thumbBoxes");
                // A click focuses the box (it is selectable) and raises Click.
                boxes[5].Focus();
                // OnClick is protected, so Call invokes it by reflection; the box must be focused
                // first for the arrow key below to reach it.
                Call(boxes[5], "OnClick", EventArgs.Empty);

                Assert.Equal(5, Get<int>(form, "selectedPreset"));
                Assert.Equal(new ToneMappingSettings(EToneMappingMethod.Details, ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly, EHdrDocumentType.Multi), form.CurrentSettings);
                Assert.True(Get<CheckButton>(form, "btnPainterly").Checked);

                // The key goes to the focused box, whose command keys go up to the window.
                Message key = Message.Create(boxes[5].Handle, 0x0100, (IntPtr)Keys.Down, IntPtr.Zero);
                // PreProcessMessage returns true only when some handler took the key; false would
                // mean the window never saw the arrow.
                Assert.True(boxes[5].PreProcessMessage(ref key));

                Assert.Equal(6, Get<int>(form, "selectedPreset"));
                Assert.Equal(new ToneMappingSettings(EToneMappingMethod.Details, ToneMappingSettings.EDetailsEnhancerBuiltinPreset.Painterly2, EHdrDocumentType.Multi), form.CurrentSettings);
                // Painterly2 has no preset button, so moving to it must clear the check on
                // btnPainterly.
                Assert.DoesNotContain(form.presetButtons, b => b.Checked);
            }));
        }

        [Fact]
        public void PresetsList_Entry_LoadsThePresetFile_WhenTheUserPresetFolderIsMissing()
        {
            // Presets of another program of the same maker, and no user preset folder yet.
            string proFolder = Path.Combine(folder, "pro") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(proFolder);
            var saved = new ToneMappingSettings(EToneMappingMethod.Details);
            // Defaults first, so the saved file differs from a default only in the two values set
            // next.
            saved.SetDefault();
            saved.Strength = 33;
            saved.Luminosity = 4;
            saved.SaveXmpParams(proFolder + "Pro look.xmp");

            // The old value is kept so the finally block can leave the user's registry as it was:
            // deleted if it was absent, rewritten otherwise.
            object oldLocation;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
            {
                oldLocation = key.GetValue("ProPresetsLocation");
                key.SetValue("ProPresetsLocation", proFolder);
            }
            try
            {
                // The window is opened only after the registry value is set, so its presets list
                // is built with the other program's folder in it.
                OnUi(() => Use(Open(false), form =>
                {
                    var list = Get<ComboBoxEdit>(form, "cbxPresets");
                    // The list shows the file name without its .xmp extension.
                    Assert.Equal("Pro look", list.Properties.Items[4].ToString());

                    // Selecting the entry loads the file at once; no button is needed.
                    list.SelectedIndex = 4;

                    Assert.Equal(saved, form.CurrentSettings);
                    Assert.Equal(33f, Get<SliderItem>(form, "itemStrengthDE").Value);
                    Assert.Equal(4f, Get<SliderItem>(form, "itemLumDE").Value);
                    Assert.DoesNotContain(form.presetButtons, b => b.Checked);
                    // -1 means no thumbnail is selected, since a loaded file matches none of the
                    // built-in presets.
                    Assert.Equal(-1, Get<int>(form, "selectedPreset"));
                }));
            }
            finally
            {
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(KeyPath))
                {
                    if (oldLocation == null) key.DeleteValue("ProPresetsLocation", false);
                    else key.SetValue("ProPresetsLocation", oldLocation);
                }
            }
        }

        [Fact]
        public void SavePreset_ThenLoadPreset_GivesBackTheSavedSettings()
        {
            // A file outside the user's preset folder, so the list cannot load it by name and must
            // go through the open dialog.
            string file = Path.Combine(folder, "my look.xmp");
            OnUi(() => Use(Open(false), form =>
            {
                var list = Get<ComboBoxEdit>(form, "cbxPresets");
                SliderItem strength = Get<SliderItem>(form, "itemStrengthDE");
                // Moving the slider control updates CurrentSettings through the window's handler.
                strength.SliderControl.Value = 42;
                // A clone, so the later slider change does not alter the snapshot being compared.
                var saved = (XmpSettings)((XmpSettings)form.CurrentSettings).Clone();

                Get<SaveFileDialog>(form, "saveXmpDialog").FileName = file;
                // Armed before the selection, because the dialog is modal and blocks until the
                // timer presses its button.
                AcceptNextFileDialog();
                // Entry 1 opens the save dialog, and entry 2 below opens the open dialog.
                list.SelectedIndex = 1;
                Assert.True(File.Exists(file));

                strength.SliderControl.Value = 80;
                Assert.NotEqual(saved, form.CurrentSettings);

                Get<OpenFileDialog>(form, "openXmpDialog").FileName = file;
                AcceptNextFileDialog();
                list.SelectedIndex = 2;

                Assert.Equal(saved, form.CurrentSettings);
                Assert.Equal(42f, strength.Value);
            }));
        }

        [Fact]
        public void PresetsList_OpenedByAClick_ListsThePresetSavedThroughIt_WhichLoadsBack()
        {
            OnUi(() => Use(Open(false), form =>
            {
                var list = Get<ComboBoxEdit>(form, "cbxPresets");
                SliderItem strength = Get<SliderItem>(form, "itemStrengthDE");
                strength.SliderControl.Value = 42;
                var saved = (XmpSettings)((XmpSettings)form.CurrentSettings).Clone();
                // Saved into the user's preset folder, so the file later appears as an entry of
                // the list itself.
                Get<SaveFileDialog>(form, "saveXmpDialog").FileName = RegistryAccess.XmpSettingsPath + "my look.xmp";
                AcceptNextFileDialog();
                list.SelectedIndex = 1;
                strength.SliderControl.Value = 80;

                // A click drops the list down, and its button asks the window to show the list.
                int opened = 0;
                list.DropDown += delegate { opened++; };
                // Opening the drop-down raises DropDown once, which is where the list is refilled
                // with the new file.
                list.DroppedDown = true;
                Assert.True(list.DroppedDown);
                Assert.Equal(1, opened);
                // FindStringExact finds the entry only if the refill listed "my look" without its
                // extension.
                list.SelectedIndex = list.FindStringExact("my look");
                list.DroppedDown = false;

                Assert.Equal(saved, form.CurrentSettings);
                Assert.Equal(42f, strength.Value);
            }));
        }

        [Fact]
        public void Sliders_EachChangesItsSetting_AndSettingsChangedCarriesIt()
        {
            // Slider (or the light smoothing box), its method, the setting it drives.
            var sliders = new[]
            {
                Tuple.Create("itemStrengthDE", 1, "Strength"), Tuple.Create("itemLumDE", 1, "Luminosity"),
                Tuple.Create("itemMicroContrastDE", 1, "MicroContrast"), Tuple.Create("itemColorSatDE", 1, "ColorSaturation"),
                Tuple.Create("itemBrightnessDE", 1, "GlobalBrightness"), Tuple.Create("ctrlLightSmoothingDE", 1, "LightSmoothing"),
                Tuple.Create("itemBrightnessTC", 2, "Brightness"), Tuple.Create("itemCompressionTC", 2, "Compression"),
                Tuple.Create("itemContrastAdaptTC", 2, "Contrast"), Tuple.Create("itemColorSatTC", 2, "ColorSaturation"),
                Tuple.Create("itemColorTempTC", 2, "Temperature"),
                Tuple.Create("itemStrengthCO", 3, "Strength"), Tuple.Create("itemCompressionCO", 3, "Compression"),
                Tuple.Create("itemLightingEffectCO", 3, "LightingEffect"), Tuple.Create("itemMidtoneCO", 3, "Gamma"),
                Tuple.Create("itemColorSatCO", 3, "ColorSaturation"),
                Tuple.Create("itemStrengthTB", 4, "Strength"), Tuple.Create("itemLightingTB", 4, "Lighting"),
                Tuple.Create("itemBrightnessBoostTB", 4, "Compression"), Tuple.Create("itemBrightnessTB", 4, "GlobalBrightness"),
                Tuple.Create("itemColorSatTB", 4, "GlobalSaturation"),
                Tuple.Create("itemAccentEF", 10, "AdjustAccentuation"), Tuple.Create("itemBlendingPointEF", 10, "AdjustBlendingPoint"),
                Tuple.Create("itemColorSatFusionEF", 10, "AdjustColorSaturation"), Tuple.Create("itemSharpnessEF", 10, "AdjustSharpness"),
                Tuple.Create("itemMidtonesContrastEF", 10, "AdjustMidtone"),
            };
            OnUi(() => Use(Open(false), form =>
            {
                var carried = new List<float>();
                string setting = null;
                // setting is captured by the delegate, so each raise reads whichever property the
                // loop is testing at that moment.
                form.SettingsChanged += delegate { carried.Add(Setting(form.CurrentSettings, setting)); };
                foreach (var s in sliders)
                {
                    // Switching the method first makes CurrentSettings an object of the type that
                    // has the property named in the tuple, which Setting reads by reflection.
                    form.SetMethod(s.Item2);
                    setting = s.Item3;
                    float before = Setting(form.CurrentSettings, setting);
                    // Cleared so carried holds only the raises caused by this control.
                    carried.Clear();

                    object control = Get<object>(form, s.Item1);
                    SliderItem item = control as SliderItem;
                    if (item != null)
                        item.SliderControl.Value += item.SliderControl.Value + 7 <= item.SliderControl.Properties.Maximum ? 7 : -7;
                    else // The light smoothing box starts with its buttons (light mode): the strongest.
                        Get<CheckButton>(control, "btnMin").PerformClick();

                    float now = Setting(form.CurrentSettings, setting);
                    Assert.True(now != before, s.Item1 + " left " + setting + " at " + before);
                    // The light smoothing box has no slider value to compare, so only sliders are
                    // checked here.
                    Assert.True(item == null || item.Value == now, s.Item1 + ": " + setting + " " + now + ", slider " + (item == null ? 0 : item.Value));
                    Assert.True(carried.Count > 0 && carried.Last() == now, s.Item1 + ": SettingsChanged did not carry " + setting);
                }
            }));
        }

        [Fact]
        public void Zoom_InAndOut_ShowsThePreviewTheCallerRendersAtTheNewScale()
        {
            OnUi(() => Use(Open(false), form =>
            {
                var view = Get<ScrollableDisplayableImageControl>(form, "previewImage");
                // The caller renders the preview anew at each zoom level and gives it back.
                form.ZoomLevelChanged += delegate
                {
                    // The scale doubles with each level: level 0 gives 4, level 1 gives 8 and
                    // level 2 gives 16, which the width checks below rely on.
                    int scale = 4 << form.ZoomLevel;
                    using (PhotoImage zoomed = TestImages.Photo(60, w: Scene.Preview.Width * scale, h: Scene.Preview.Height * scale))
                        form.SetPreviewImage(zoomed);
                    // Re-enabled after each render, as the caller does once the new preview is in
                    // place.
                    form.SetZoomButtonsEnability(true);
                };
                form.SetZoomButtonsEnability(true);
                PictureEdit zoomIn = Get<PictureEdit>(form, "btnZoomIn"), zoomOut = Get<PictureEdit>(form, "btnZoomOut");

                // Two clicks from level 0 bring the zoom to level 2.
                Call(zoomIn, "OnClick", EventArgs.Empty);
                Call(zoomIn, "OnClick", EventArgs.Empty);

                Assert.Equal(2, form.ZoomLevel);
                Assert.Equal(Scene.Preview.Width * 16, view.Photo.Width);
                // At 16 times the preview's size the image is larger than the view in both
                // directions, so both scrollbars appear.
                Assert.True(view.HasHorizontalScrollbar && view.HasVerticalScrollbar);

                // The caller steps the zoom itself to the largest and back to +3: zooming out
                // still works there.
                form.ZoomLevel = 4;
                form.ZoomLevel = 3;
                Call(zoomOut, "OnClick", EventArgs.Empty);

                Assert.Equal(2, form.ZoomLevel);
                Call(zoomOut, "OnClick", EventArgs.Empty);
                Assert.Equal(1, form.ZoomLevel);
                // Level 1 uses a scale of 8, so the width is back to 8 times the preview's.
                Assert.Equal(Scene.Preview.Width * 8, view.Photo.Width);
            }));
        }

        [Fact]
        public void ThumbnailsCheckBox_HidesAndShowsTheThumbnails()
        {
            OnUi(() => Use(Open(false), form =>
            {
                CheckEdit check = Get<CheckEdit>(form, "chkShowPreset");
                Control thumbs = Get<Control>(form, "pnlThumbs");
                int width = form.Width;
                Assert.True(check.Visible && check.Checked && thumbs.Visible);

                check.Checked = false;
                // Pump lets the queued layout messages run before the sizes are read.
                Pump();
                Assert.False(thumbs.Visible);
                // Hiding the panel narrows the window by exactly the panel's width, and showing it
                // widens the window by the same amount.
                Assert.Equal(width - thumbs.Width, form.Width);

                check.Checked = true;
                Pump();
                Assert.True(thumbs.Visible);
                Assert.Equal(width, form.Width);
            }));
        }

        [Fact]
        public void ResizeThenClose_FitsThePreviewToTheWindowAndKeepsItsState()
        {
            OnUi(() =>
            {
                PreviewForm form = Open(false);
                var view = Get<ScrollableDisplayableImageControl>(form, "previewImage");
                Control thumbnails = Get<Control>(form, "pnlThumbnails");
                Size viewSize = view.Size;
                int thumbnailsLeft = thumbnails.Left;

                // A drag on the window's border: enter the size-move loop, resize, leave it.
                SendMessage(form, 0x0231);
                form.Size = new Size(form.Width + 100, form.Height + 40);
                Pump();
                SendMessage(form, 0x0232);

                // The preview takes all of the added size, and the thumbnails keep their distance
                // from the right edge.
                Assert.Equal(new Size(viewSize.Width + 100, viewSize.Height + 40), view.Size);
                Assert.Equal(thumbnailsLeft + 100, thumbnails.Left);

                form.ZoomLevel = -2;
                form.Location = new Point(20, 30);
                // The differences are read before Close, which is when the window stores them in
                // LightRegistry.
                int widthDiff = form.Width - form.MinimumSize.Width, heightDiff = form.Height - form.MinimumSize.Height;
                // Use is not used here, because the stored values are checked after the window has
                // closed.
                form.Close();
                form.Dispose();

                Assert.Equal(widthDiff, LightRegistry.WidthDiff);
                Assert.Equal(heightDiff, LightRegistry.HeightDiff);
                Assert.Equal(-2, LightRegistry.PreviewZoom);
                // The position is stored as text in the form "x,y".
                Assert.Equal("20,30", LightRegistry.WindowPosition);
            });
        }

        [Fact]
        public void ProcessButton_AsksTheCallerToFinishAndSave()
        {
            OnUi(() => Use(Open(false), form =>
            {
                int asked = 0;
                form.ProcessingNeeded += delegate { asked++; };
                Get<SimpleButton>(form, "btnProcess").PerformClick();
                // Exactly one request per click.
                Assert.Equal(1, asked);
            }));
        }

        #region The window as the program opens it

        /// <summary>
        /// Bracketed photos of a scene, merged as the input window's preview plate merges them; the
        /// tone mapper and blender the preset thumbnails are rendered with; the preview.
        /// </summary>
        private static class Scene
        {
            /// <summary>
            /// Size of each bracketed shot, and so of the merged image and the preview.
            /// </summary>
            public const int W = 96, H = 64;
            public static readonly ToneMapper Mapper;
            public static readonly Blender Blender;
            public static readonly PhotoImage Preview;
            /// <summary>
            /// The rendered thumbnails for each mode, keyed by isSingle and filled by the first
            /// Open of that mode.
            /// </summary>
            public static readonly Dictionary<bool, List<PhotoImage>> Thumbnails = new Dictionary<bool, List<PhotoImage>>();

            static Scene()
            {
                // Three exposures of the same scene, from short to long.
                PhotoImage[] shots = { TestImages.Photo(250, w: W, h: H), TestImages.Photo(60, w: W, h: H), TestImages.Photo(15, w: W, h: H) };
                var generator = HdrGeneratorTests.PreviewPlateGenerator(shots);
                generator.AlignImages = false;
                generator.ExecuteProcess();

                Mapper = new ToneMapper(EToneMappingMethod.DetailsEnhancer);
                Mapper.InputPhotos = generator.OutputPhotos;
                ((PhotoProcessor)Mapper).ProcessBGR2RGB = false;
                Mapper.IsPreview = true;
                Mapper.IsIntegre = false;
                Mapper.CurrentSettings.SetDefault();
                Mapper.ExecuteProcess();
                Preview = Mapper.OutputPhoto.GetNewRef();

                // The blender gets the raw shots rather than the merged image.
                Blender = new Blender(EBlendingType.Normal);
                Blender.InputPhotos = shots;
                ((PhotoProcessor)Blender).ProcessBGR2RGB = false;
            }
        }

        /// <summary>
        /// Opens the window as its caller does: thumbnails panel, the methods' first settings,
        /// the presets' thumbnails (rendered once a mode, then handed back as the caller's cache),
        /// the preview, and shows it.
        /// </summary>
        private static PreviewForm Open(bool isSingle)
        {
            // Built in the order the caller uses: thumbnail layout, both methods' settings, the
            // method, then the thumbnails and finally the preview.
            var form = new PreviewForm(isSingle);
            form.InitLayoutPresetThumbnails();
            var blending = new BlendingSettings(EBlendingType.Normal);
            blending.SetDefault();
            form.SetBlendingSettings(blending, isSingle);
            var toneMapping = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
            toneMapping.SetDefault();
            form.SetToneMappingSettings(toneMapping);
            // Method 1 is the Details Enhancer, whose sliders end in DE.
            form.SetMethod(1);
            List<PhotoImage> cached;
            if (Scene.Thumbnails.TryGetValue(isSingle, out cached))
                form.ThumbnailImages = new List<PhotoImage>(cached);
            form.InitPresetThumbnails(Scene.Mapper, Scene.Blender, isSingle);
            // The window's list, rendered now or taken over from the cache, becomes the cache for
            // the next window of this mode.
            Scene.Thumbnails[isSingle] = form.ThumbnailImages;
            form.SetPreviewImage(Scene.Preview);
            form.Show();
            // Pump lets the shown window finish its first layout before a test reads it.
            Pump();
            return form;
        }

        private static void Use(PreviewForm form, Action<PreviewForm> test)
        {
            try
            {
                test(form);
            }
            finally
            {
                form.Close();
                form.Dispose();
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Runs the action on the tests' one STA thread (the input window tests' thread), which
        /// pumps the windows' messages. One thread for all windows: Mono's WinForms posts every
        /// BackgroundWorker completion to the thread that made the first control.
        /// </summary>
        private static void OnUi(Action action)
        {
            ImageInputFormTests.OnUi(action);
        }

        private static void Pump()
        {
            // Three passes, so messages posted while earlier ones are handled also run before the
            // caller goes on.
            for (int i = 0; i < 3; i++)
                Application.DoEvents();
        }

        /// <summary>
        /// Lets the next file dialog the window opens return OK with the file name it was given, as
        /// a press on its Save or Open button does.
        /// </summary>
        private static void AcceptNextFileDialog()
        {
            // A WinForms timer ticks on the UI thread, also inside a modal dialog's message loop,
            // so it fires while ShowDialog is blocking the test.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += delegate
            {
                // ToArray takes a snapshot, because pressing a dialog's button closes it and
                // changes OpenForms during the loop.
                foreach (Form open in Application.OpenForms.Cast<Form>().ToArray())
                {
                    if (open is PreviewForm)
                        continue;
                    // The first Button anywhere in a dialog whose text contains Save or Open; if
                    // no dialog is open yet, the timer tries again on its next tick.
                    Button accept = ImageInputFormTests.All(open).OfType<Button>().FirstOrDefault(b => b.Text.Contains("Save") || b.Text.Contains("Open"));
                    if (accept != null)
                    {
                        // Disposed before the click, so the timer cannot fire again once the
                        // dialog has closed.
                        timer.Dispose();
                        accept.PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
        }

        private static void SendMessage(Form form, int msg)
        {
            // WndProc is called directly, by reflection, so the message is handled before this
            // method returns rather than queued.
            Message m = Message.Create(form.Handle, msg, IntPtr.Zero, IntPtr.Zero);
            Call(form, "WndProc", m);
        }

        private static float Setting(object settings, string name)
        {
            // Reads a public property by name and converts it to float, so int and float settings
            // compare alike; an unknown name ends in a NullReferenceException.
            return Convert.ToSingle(settings.GetType().GetProperty(name).GetValue(settings, null));
        }

        internal static string Pixels(Bitmap bitmap)
        {
            // Samples every fourth pixel in each direction as 8-digit hex ARGB; for example a 40 x
            // 40 bitmap gives 10 x 10 samples and 800 characters.
            var s = new System.Text.StringBuilder();
            for (int y = 0; y < bitmap.Height; y += 4)
                for (int x = 0; x < bitmap.Width; x += 4)
                    s.Append(bitmap.GetPixel(x, y).ToArgb().ToString("x8"));
            return s.ToString();
        }

        internal static T Get<T>(object owner, string field)
        {
            // Walks from the runtime type up through its base types with DeclaredOnly, because a
            // private field declared in a base class is not found through the derived type.
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (f != null)
                    return (T)f.GetValue(owner);
            }
            // Reached only when no type in the chain declares the field.
            throw new MissingFieldException(owner.GetType().Name, field);
        }

        private static void Call(object owner, string method, params object[] args)
        {
            ImageInputFormTests.Call(owner, method, args);
        }

        #endregion
    }
}
