/*
 * Exercises the settings layer. Presets are written with SaveXmpParams and read back through
 * DetermineFileMethod and LoadXmpParams, together with the cache those reads fill. Other tests
 * cover sticky settings, the built-in preset files beside the program, and two undo stacks: one of
 * settings objects and one of edited photos. The sticky test overwrites the program's own sticky
 * file and restores it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>Presets: files, sticky settings, the built-in presets; undo and redo of settings and edits.</summary>
    [Collection("Library")]
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test and each theory case gets its
        /// own folder and files such as mine.xmp never collide.
        /// </summary>
        private readonly string folder = TestImages.NewFolder();

        /// <summary>Settings of the Details Enhancer, or of the Fusion, away from their defaults.</summary>
        internal static XmpSettings Changed(bool fusion)
        {
            // Each branch moves several values off their defaults, so a round trip that dropped or
            // reset any one of them fails the equality checks.
            if (fusion)
            {
                var f = new BlendingSettings(EBlendingType.Fusion, XmpSettings.ESettingsType.Default);
                f.AdjustAccentuation = 5;
                f.AdjustColorSaturation = 2;
                return f;
            }
            var de = new ToneMappingSettings(EToneMappingMethod.Details, XmpSettings.ESettingsType.Default);
            de.Strength = 85;
            de.ColorSaturation = -3;
            de.IsSmoothingLight = false;
            de.Smoothing = 4;
            return de;
        }

        /// <summary>As the program's preset box saves a preset and opens it again.</summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Preset_SavedAndOpened_GivesTheSameSettings(bool fusion)
        {
            XmpSettings saved = Changed(fusion);
            string file = Path.Combine(folder, "mine.xmp");
            saved.SaveXmpParams(file);
            // Clears any cached entry for the file, so the reads below start from the file.
            XmpSettings.RemoveFromCache(file);

            // An empty object of the same kind as the saved one; its method must be set from the
            // file before loading.
            XmpSettings opened = saved is ToneMappingSettings ? (XmpSettings)new ToneMappingSettings() : new BlendingSettings();
            // The method number stored in the file must match the saved object's MethodNumber.
            int method = opened.DetermineFileMethod(file);
            Assert.Equal(saved.MethodNumber, method);
            opened.MethodNumber = method;
            // Reading the method can leave the file in the cache; removing it makes LoadXmpParams
            // parse the file itself.
            if (XmpSettings.HasXmpParamsInCache(file))
                XmpSettings.RemoveFromCache(file);
            opened.LoadXmpParams(file);
            Assert.True(saved.Equals(opened));
            Assert.Equal(file, opened.LastFileNameLoaded);
            Assert.Equal(saved.GetParams(), opened.GetParams());
        }

        [Fact]
        public void Preset_OfAnotherMethodOrUnreadable_IsRefused()
        {
            string file = Path.Combine(folder, "details.xmp");
            Changed(false).SaveXmpParams(file);
            // Read from the file, then from the cache that reading the method fills.
            Assert.Throws<XmpSettingsException>(() => new ToneMappingSettings(EToneMappingMethod.Tones).LoadXmpParams(file));
            // The file stores Details, so loading it into a Tones object throws both before and
            // after the method read.
            Assert.Equal((int)EToneMappingMethod.Details, XmpSettings.DetermineXmpFileMethod(file));
            Assert.Throws<XmpSettingsException>(() => new ToneMappingSettings(EToneMappingMethod.Tones).LoadXmpParams(file));

            string junk = Path.Combine(folder, "junk.xmp");
            File.WriteAllText(junk, "not a preset");
            // A file that is not a preset gives method 0 and null settings rather than an
            // exception; only LoadXmpParams throws.
            Assert.Equal(0, XmpSettings.DetermineXmpFileMethod(junk));
            Assert.Null(XmpSettings.GetSettingsForFile(junk));
            // A missing file throws the same XmpSettingsException as a preset of the wrong method.
            Assert.Throws<XmpSettingsException>(() => new ToneMappingSettings(EToneMappingMethod.Details).LoadXmpParams(Path.Combine(folder, "missing.xmp")));
        }

        [Fact]
        public void StickySettings_KeepTheLastSavedOrFallBackToTheDefaults()
        {
            var tones = new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Default);
            string sticky = tones.StickyFileName;
            // The user's sticky file, if any, is kept in memory because the test overwrites and
            // deletes it.
            byte[] kept = File.Exists(sticky) ? File.ReadAllBytes(sticky) : null;
            try
            {
                tones.Compression = 7;
                tones.SaveSticky();
                Assert.True(tones.HasSticky);
                // A Sticky-type object reads back the value saved just before.
                Assert.Equal(7, new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Sticky).Compression);
                // Sticky settings are read afresh each time, never from the preset cache.
                tones.Compression = -2;
                tones.SaveSticky();
                Assert.Equal(-2, new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Sticky).Compression);
                // With the sticky file gone, Sticky settings must equal the defaults.
                File.Delete(sticky);
                Assert.True(new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Sticky)
                    .Equals(new ToneMappingSettings(EToneMappingMethod.Tones, XmpSettings.ESettingsType.Default)));
            }
            finally
            {
                // Restores the earlier file, or removes the test's own if there was none, even
                // when an assertion fails.
                if (kept != null) File.WriteAllBytes(sticky, kept);
                else File.Delete(sticky);
            }
        }

        /// <summary>
        /// Distinct removes enum names that share a value, so an alias in a preset enum does not
        /// build the same preset twice.
        /// </summary>
        private static IEnumerable<T> Presets<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>().Distinct();
        }

        /// <summary>Every built-in preset, built as the program's preview window builds them.</summary>
        private static List<XmpSettings> BuiltinPresets()
        {
            // Every tone-mapping preset is built for the hdr32 document type; the blending presets
            // take no document type.
            var doc = EHdrDocumentType.hdr32;
            var all = new List<XmpSettings>();
            all.AddRange(Presets<ToneMappingSettings.EDetailsEnhancerBuiltinPreset>().Select(p => new ToneMappingSettings(EToneMappingMethod.Details, p, doc)));
            all.AddRange(Presets<ToneMappingSettings.EToneCompressorBuiltinPreset>().Select(p => new ToneMappingSettings(EToneMappingMethod.Tones, p, doc)));
            all.AddRange(Presets<ToneMappingSettings.EContrastOptimizerBuiltinPreset>().Select(p => new ToneMappingSettings(EToneMappingMethod.ColorChroma, p, doc)));
            all.AddRange(Presets<ToneMappingSettings.EToneBalancerBuiltinPreset>().Select(p => new ToneMappingSettings(EToneMappingMethod.Balance, p, doc)));
            all.AddRange(Presets<BlendingSettings.EFusionAdjustBuiltinPreset>().Select(p => new BlendingSettings(EBlendingType.Fusion, p)));
            all.AddRange(Presets<BlendingSettings.EFusionRealisticBuiltinPreset>().Select(p => new BlendingSettings(EBlendingType.RealisticFusion, p)));
            return all;
        }

        [Fact]
        public void BuiltinPresets_EachReadsItsFileBesideTheProgram_AndNoTwoAreAlike()
        {
            List<XmpSettings> presets = BuiltinPresets();
            // 38 is the number of distinct values across the six preset enums, so adding or
            // removing a preset changes it.
            Assert.Equal(38, presets.Count);
            foreach (XmpSettings p in presets)
            {
                // LastFileNameLoaded shows that each preset was read from a file in
                // BuiltinSettingsPath.
                Assert.Equal(RegistryAccess.BuiltinSettingsPath, Path.GetDirectoryName(p.LastFileNameLoaded));
                Assert.True(File.Exists(p.LastFileNameLoaded), p.LastFileNameLoaded);
                // Black and white presets take all the colour out; the others keep it.
                bool bw = Path.GetFileName(p.LastFileNameLoaded).Contains("BW");
                // Every preset is cast to SharedProcessingSettings; a file whose name contains BW
                // must have GlobalSaturation -10, and any other file must not.
                Assert.True(bw == (((SharedProcessingSettings)p).GlobalSaturation == -10), p.LastFileNameLoaded);
            }
            // Compares every pair once: 38 presets give 38·37/2 = 703 Equals calls, and a failure
            // names both files.
            for (int i = 0; i < presets.Count; i++)
                for (int j = i + 1; j < presets.Count; j++)
                    Assert.False(presets[i].Equals(presets[j]), presets[i].LastFileNameLoaded + " = " + presets[j].LastFileNameLoaded);
        }

        [Fact]
        public void SettingsList_UndoRedo_StepThroughTheChanges()
        {
            var first = new ToneMappingSettings(EToneMappingMethod.Details, XmpSettings.ESettingsType.Default);
            // The list starts with first as its only entry and its current setting.
            var list = new XmpSettingsList(first);
            var stronger = (ToneMappingSettings)first.GetCopy();
            stronger.Strength = 90;
            list.AddSettings(stronger);
            var strongest = (ToneMappingSettings)stronger.GetCopy();
            strongest.Strength = 100;
            list.AddSettings(strongest);
            // The same settings again add no step.
            list.AddSettings(strongest.GetCopy());
            // The three steps are first, stronger and strongest; the equal copy added none.
            Assert.Equal(3, list.Count);

            // Undo returns the very objects that were added, not copies, which is why Assert.Same
            // is used.
            Assert.Same(stronger, list.Undo());
            Assert.Same(first, list.Undo());
            Assert.False(list.CanUndo);
            Assert.Same(stronger, list.Redo());
            // One redo leaves strongest ahead, so CanRedo still holds.
            Assert.True(list.CanRedo);
            // The settings shown again after a step come back as a change, and add no step.
            list.AddSettings(list.CurrentSetting);
            // A new change drops what could be redone.
            XmpSettings loaded = list.LoadSettings(Path.Combine(RegistryAccess.BuiltinSettingsPath, "Grunge.xmp"));
            // Grunge.xmp in the built-in folder holds a Strength of 100, and the loaded settings
            // become the current entry.
            Assert.Equal(100, ((ToneMappingSettings)loaded).Strength);
            Assert.False(list.CanRedo);
            Assert.Same(loaded, list.CurrentSetting);
            // SetDefault adds the defaults as a new step equal to first, which was built from the
            // defaults; undoing it returns to loaded.
            XmpSettings defaults = list.SetDefault();
            Assert.True(defaults.Equals(first));
            Assert.Same(loaded, list.Undo());
        }

        [Fact]
        public void UndoRedoStack_OfEditedImages_StepsBackAndForthAndFreesTheDroppedSteps()
        {
            AldeFen.PhotoImage first = TestImages.Photo(60), brighter = TestImages.Photo(15), darker = TestImages.Photo(250);
            // The stack starts at first, which Undo can reach but not go past.
            var stack = new AldeFen.Utils.UndoRedoStack(first);
            stack.AddAction(new AldeFen.Utils.UndoRedoStack.UndoRedoObject("Brighter", "Brighter", brighter));
            Assert.Same(first, stack.Undo().StepImage);
            Assert.False(stack.CanUndo);
            Assert.Same(brighter, stack.Redo().StepImage);
            Assert.Same(first, stack.Undo().StepImage);
            // A new step drops the one that could be redone, and frees its image.
            stack.AddAction(new AldeFen.Utils.UndoRedoStack.UndoRedoObject("Darker", "Darker", darker));
            Assert.False(stack.CanRedo);
            // Adding Darker after an undo discards Brighter and frees its buffer.
            Assert.False(brighter.HasBuffer);
            Assert.Same(darker, stack.CurrentAction.StepImage);
            Assert.Equal("Darker", stack.CurrentAction.UndoText);
            Assert.True(darker.HasBuffer);
            // Dispose frees the buffers of the images still on the stack, here first and darker.
            stack.Dispose();
            Assert.False(darker.HasBuffer || first.HasBuffer);
        }
    }
}
