/*
 * Runs BatchProcessor end to end on small synthetic photos. BatchTestFiles writes bracketed TIFF
 * sets into a fresh temp folder. NewBatch pairs the photo list with per-set counts and an output
 * folder, and Run starts the batch and blocks until its completion callback fires, collecting
 * every progress message. Concat keeps each set's files together and in order, matching the counts
 * given as NumberOfImagesInSet. Each test then checks output names, return codes, output-folder
 * lists and messages, and some compare mean pixel values of results with those of their sources.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>The photos the batch and conversion tests make: 64x48, written to a temp folder.</summary>
    internal static class BatchTestFiles
    {
        public const int W = 64, H = 48;

        /// <summary>
        /// A scene of 6x6 blocks of random light, shot at 1/den s (kept in the EXIF), moved right by
        /// shift pixels; a ghost adds a dark square at (20,12)-(32,24).
        /// </summary>
        public static PhotoImage Photo(int den, int shift = 0, int bps = 8, bool ghost = false)
        {
            // RowStride is used as a count of samples, not bytes: the offset at the write below
            // multiplies by bytes only after adding x * 3 + c.
            var photo = new PhotoImage(W, H, 3, bps);
            int stride = photo.RowStride, bytes = bps / 8;
            // One buffer of stride * H samples of 1 or 2 bytes each holds the whole picture.
            var buf = MemoryManager.AllocOptimal((long)stride * H * bytes, false);
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    // Pixel x shows the scene point x - shift, so a positive shift moves the
                    // picture right.
                    int sx = x - shift;
                    // Adding W keeps the block column non-negative for any shift up to W. Column
                    // (sx + W) / 6 and row y / 6 give the 6x6 block, and the multiplier spreads
                    // neighbouring blocks to unrelated values.
                    long cell = ((sx + W) / 6 * 31 + y / 6 * 17) * 2654435761L;
                    // The product with 0.4 is taken before % 1000, so light is at least 0.05 and
                    // below 1.05.
                    double light = 0.05 + 0.4 * (cell >> 16) % 1000 / 1000.0;
                    // The ghost test uses x rather than sx, so the dark square stays in place
                    // whatever the shift.
                    if (ghost && x >= 20 && x < 32 && y >= 12 && y < 24) light = 0.01;
                    for (int c = 0; c < 3; c++)
                    {
                        // Light scales with 240 / den, so den 240 gives exposure 1 and den 60
                        // gives 4. Channel c is raised 10% per step, then gamma 1/2.2 encodes it.
                        // For light 0.5 at den 240, channel 0 is 0.5^(1/2.2), about 0.73; at den
                        // 60 it reaches 2 and is clipped to 1.
                        double v = Math.Min(1.0, Math.Pow(light * 240.0 / den * (1 + 0.1 * c), 1 / 2.2));
                        long at = ((long)y * stride + x * 3 + c) * bytes;
                        if (bytes == 1)
                            buf.SetByte(at, (byte)(v * 255));
                        else
                        {
                            // 16-bit samples are stored low byte first.
                            int s = (int)(v * 65535);
                            buf.SetByte(at, (byte)s);
                            buf.SetByte(at + 1, (byte)(s >> 8));
                        }
                    }
                }
            photo.ImageBuffer = buf;
            var exif = new int[64];
            // Slots 0 and 1 hold the exposure time 1/den; slots 2, 3 and 5 take fixed values and
            // the rest stay zero.
            exif[0] = 1; exif[1] = den; exif[2] = 8; exif[3] = 1; exif[5] = 100;
            photo.ExifBuffer = exif;
            return photo;
        }

        public static string Save(PhotoImage photo, string file, EImageFormatType format)
        {
            photo.FileName = file;
            photo.ImageFormat = format;
            // A failed save fails the calling test here rather than at a later, harder-to-read
            // step.
            Assert.True(photo.Save());
            return file;
        }

        /// <summary>
        /// A bracketed set of three TIFFs, prefix1..3.tif, one EV apart, each shot shift pixels
        /// right of the one before; view moves the whole set.
        /// </summary>
        public static string[] Set(string folder, string prefix, int shift = 0, int view = 0)
        {
            // Each denominator is half the one before, so every shot gets twice the exposure of
            // the previous one, one EV apart.
            int[] dens = { 240, 120, 60 };
            var files = new string[dens.Length];
            // Shot i is moved view + i * shift pixels; with shift 4 the three shots sit at 0, 4
            // and 8.
            for (int i = 0; i < dens.Length; i++)
                files[i] = Save(Photo(dens[i], view + i * shift), Path.Combine(folder, prefix + (i + 1) + ".tif"), EImageFormatType.TIFF8);
            return files;
        }

        public static string[] Concat(params string[][] sets)
        {
            var all = new List<string>();
            foreach (string[] set in sets)
                all.AddRange(set);
            return all.ToArray();
        }

        /// <summary>
        /// Mean of the samples in a rectangle: 8 and 16 bits on the 0..255 scale (TestImages.Sample),
        /// 32 bits (RGBE) as linear values (TestImages.HdrPixel).
        /// </summary>
        public static double Mean(PhotoImage photo, Rectangle r)
        {
            double sum = 0;
            for (int y = r.Top; y < r.Bottom; y++)
                for (int x = r.Left; x < r.Right; x++)
                    for (int c = 0; c < 3; c++)
                        sum += photo.BitsPerSample == 32 ? TestImages.HdrPixel(photo, x, y)[c] : TestImages.Sample(photo, x, y, c);
            // An empty rectangle divides by zero and gives NaN.
            return sum / (r.Width * r.Height * 3);
        }
    }

    public class BatchProcessorTests
    {
        /// <summary>Runs the batch the way an IProcess caller does and gathers its messages.</summary>
        private static List<string> Run(BatchProcessor batch)
        {
            var log = new List<string>();
            var done = new ManualResetEvent(false);
            // The lock lets messages be added from another thread while this one waits.
            batch.BatchProgressing += (text, type) => { lock (log) log.Add(text); };
            batch.StartProcess((process, state) => done.Set());
            // The three-minute wait turns a batch that never finishes into a failed assertion
            // instead of a hung test run.
            Assert.True(done.WaitOne(TimeSpan.FromMinutes(3)), "the batch didn't finish");
            return log;
        }

        private static BatchProcessor NewBatch(string[] photos, int[] sets, string output)
        {
            var batch = new BatchProcessor();
            batch.InputImages = photos;
            batch.NumberOfImagesInSet = sets;
            batch.OutputPath = output;
            batch.HdrGenerationSettings = new HdrSettings();
            // Alignment is off by default so unmoved sets are merged without cropping; tests that
            // need it turn it on.
            batch.AlignImages = false;
            return batch;
        }

        internal static string[] Names(string folder, string pattern)
        {
            string[] files = Directory.GetFiles(folder, pattern);
            for (int i = 0; i < files.Length; i++)
                files[i] = Path.GetFileName(files[i]);
            // Ordinal sorting makes the result independent of directory enumeration order and
            // culture, so it compares exactly with the expected arrays.
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        [Fact]
        public void TwoBracketedSets_GiveOneToneMappedImagePerSet_NamedAsAsked()
        {
            string folder = TestImages.NewFolder(), output = Path.Combine(folder, "out");
            var named = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
            named.PresetName = "Vivid Sky";
            var batch = NewBatch(BatchTestFiles.Concat(BatchTestFiles.Set(folder, "t"), BatchTestFiles.Set(folder, "u")), new[] { 3, 3 }, output);
            batch.InputSettings = new List<XmpSettings> { named, new ToneMappingSettings(EToneMappingMethod.ToneCompressor) };
            // With DeleteHdr set, only the tone-mapped images remain in the output.
            batch.DeleteHdr = true;

            List<string> log = Run(batch);

            // The preset name's space becomes an underscore; settings without a preset name are
            // labelled by method plus Custom_Settings.
            Assert.Equal(new[] { "t1_t3_Vivid_Sky.jpg", "u1_u3_Compressor_Custom_Settings.jpg" }, Names(output, "*"));
            Assert.Equal(0, batch.LastReturnCode);
            Assert.Single(batch.PopulatedOutputFolders);
            Assert.Contains(string.Format(LocalText.TextMsgBatchProcessingWithPreset, "Vivid Sky"), log);
            // Only the first ten characters are compared, so whatever the end message contains
            // after them doesn't matter.
            Assert.StartsWith(LocalText.TextMsgBatchEnd.Substring(0, 10), log[log.Count - 1]);
            using (var result = new PhotoImage(Path.Combine(output, "t1_t3_Vivid_Sky.jpg")))
            {
                Assert.Equal(new Size(BatchTestFiles.W, BatchTestFiles.H), result.Size);
                // A render of the merged set, none of its shots.
                var quarters = new[] { new Rectangle(0, 0, 32, 24), new Rectangle(32, 0, 32, 24), new Rectangle(0, 24, 32, 24), new Rectangle(32, 24, 32, 24) };
                // Each shot must differ from the result by more than 5 (on the 0..255 scale) in at
                // least one quarter, so the output cannot be a plain copy of any shot.
                foreach (string shot in new[] { "t1.tif", "t2.tif", "t3.tif" })
                    using (var source = new PhotoImage(Path.Combine(folder, shot)))
                        Assert.Contains(quarters, q => Math.Abs(BatchTestFiles.Mean(result, q) - BatchTestFiles.Mean(source, q)) > 5);
            }
        }

        [Fact]
        public void PreviewWithSeveralPresets_RendersEachPresetForTheSet()
        {
            string folder = TestImages.NewFolder(), output = Path.Combine(folder, "out");
            string natural = Path.Combine(folder, "natural.xmp");
            // The built-in fusion preset reads its parameters from this XMP file.
            new BlendingSettings(EBlendingType.AdjustedNoBlur).SaveXmpParams(natural);
            var batch = NewBatch(BatchTestFiles.Set(folder, "p"), new[] { 3 }, output);
            batch.InputPresets = new List<CustomSettings>
            {
                new CustomSettings { Name = "Fusion Natural 2", Type = CustomSettings.SettingsType.BuiltInPreset, FileName = natural, ProcessingMethod = 3 },
                new CustomSettings { Name = "Average", Type = CustomSettings.SettingsType.BuiltInPreset, FileName = LocalText.TextTxtAve, ProcessingMethod = 3 },
                new CustomSettings { Name = "My Look", Type = CustomSettings.SettingsType.CustomSettings, ProcessingMethod = 0,
                    Settings = new ToneMappingSettings(EToneMappingMethod.ToneBalancer) },
            };

            List<string> log = Run(batch);

            // DeleteHdr stays off here, so the merged .hdr is kept beside one image per preset;
            // "Fusion Natural 2" appears in the file name as Fusion_Natural2.
            Assert.Equal(new[] { "p1_p3.hdr", "p1_p3_Average.jpg", "p1_p3_Fusion_Natural2.jpg", "p1_p3_ToneBalancer.jpg" }, Names(output, "*"));
            // The progress codes name each preset by its place in the list.
            Assert.Contains(string.Format(LocalText.TextMsgBatchProcessingWithPreset, "Fusion Natural 2"), log);
            Assert.Contains(string.Format(LocalText.TextMsgBatchProcessingWithPreset, "Average"), log);
            // Custom settings are announced with TextMsgBatchProcessingWith, not the preset form
            // used for built-in presets.
            Assert.Contains(string.Format(LocalText.TextMsgBatchProcessingWith, "My Look"), log);
        }

        [Fact]
        public void SaveCustomSettings_ExportsEachSetsSettingsAsPresets()
        {
            string folder = TestImages.NewFolder(), output = Path.Combine(folder, "out");
            var named = new ToneMappingSettings(EToneMappingMethod.ContrastOptimizer);
            named.PresetName = "Deep";
            var batch = NewBatch(BatchTestFiles.Concat(BatchTestFiles.Set(folder, "c"), BatchTestFiles.Set(folder, "d")), new[] { 3, 3 }, output);
            batch.InputSettings = new List<XmpSettings> { named, new BlendingSettings(EBlendingType.Intensive) };
            batch.SaveCustomSettings = true;

            Run(batch);

            // Named settings are exported under their PresetName, and the unnamed blending
            // settings under the method name with a number.
            Assert.Equal(new[] { "Deep.xmp", "Intensive01.xmp" }, Names(output, "*.xmp"));
            // Reading each file's method back shows that the export kept the settings' type, not
            // just their name.
            Assert.Equal((int)EToneMappingMethod.ContrastOptimizer, XmpSettings.DetermineXmpFileMethod(Path.Combine(output, "Deep.xmp")));
            Assert.Equal((int)EBlendingType.Intensive, XmpSettings.DetermineXmpFileMethod(Path.Combine(output, "Intensive01.xmp")));
        }

        [Fact]
        public void SmallestCrop_CutsEveryResultToTheSizeCommonToTheSets()
        {
            string folder = TestImages.NewFolder(), output = Path.Combine(folder, "out");
            // The second set moved between shots: aligning it crops its results.
            var batch = NewBatch(BatchTestFiles.Concat(BatchTestFiles.Set(folder, "e"), BatchTestFiles.Set(folder, "f", 4)), new[] { 3, 3 }, output);
            // AdjustedNoBlur appears in output names as Natural_Custom_Settings.
            batch.InputSettings = new List<XmpSettings> { new BlendingSettings(EBlendingType.AdjustedNoBlur), new BlendingSettings(EBlendingType.AdjustedNoBlur) };
            batch.AlignImages = true;
            batch.AlignmentType = EAlignmentType.HandHeldShot;
            batch.ApplySmallestCropToAllImages = true;

            List<string> log = Run(batch);

            Size common = Size.Empty;
            foreach (string name in new[] { "e1_e3.hdr", "e1_e3_Natural_Custom_Settings.jpg", "f1_f3.hdr", "f1_f3_Natural_Custom_Settings.jpg" })
                using (var result = new PhotoImage(Path.Combine(output, name), false))
                {
                    // The first result sets the size; every later result, .hdr or .jpg and from
                    // either set, must match it exactly.
                    if (common.IsEmpty)
                        common = result.Size;
                    Assert.Equal(common, result.Size);
                }
            // A width below W shows that a crop took place; equal sizes alone would also hold
            // without any cropping.
            Assert.True(common.Width < BatchTestFiles.W);
            Assert.Contains(log, m => m.StartsWith("Cropping e1_e3"));
        }

        /// <summary>The merged HDR of a set whose first shot holds a ghost, with or without a mask on it.</summary>
        private static PhotoImage MergeWithGhost(string maskText)
        {
            string folder = TestImages.NewFolder(), output = Path.Combine(folder, "out");
            string[] photos = BatchTestFiles.Set(folder, "g");
            // The first shot is overwritten with the ghosted version after Set has written the
            // clean one.
            BatchTestFiles.Save(BatchTestFiles.Photo(240, 0, 8, true), photos[0], EImageFormatType.TIFF8);
            var batch = NewBatch(photos, new[] { 3 }, output);
            // Only the merged HDR is produced, so the ghost handling is measured before any tone
            // mapping.
            batch.GenerateHdrOnly = true;
            batch.HdrGenerationSettings.DeghostingEnabled = true;
            batch.HdrGenerationSettings.GhostingType = EGhostingType.RetouchedImage;
            batch.HdrGenerationSettings.GhostingMaskFile = Path.Combine(folder, "mask.txt");
            // The mask file's first line gives its size, 64 by 48, matching the photos.
            File.WriteAllText(batch.HdrGenerationSettings.GhostingMaskFile, maskText);
            List<string> log = Run(batch);
            Assert.StartsWith(LocalText.TextMsgBatchEnd.Substring(0, 10), log[log.Count - 1]);
            return new PhotoImage(Path.Combine(output, "g1_g3.hdr"));
        }

        [Fact]
        public void RetouchedGhostMask_TakesTheMaskedAreaFromItsShot()
        {
            // The contour (y counted up from the bottom) covers the ghost and gives it to shot 1.
            PhotoImage masked = MergeWithGhost("64 48\n1 16 40 36 40 36 20 16 20\n");
            // A mask without a contour gives no bitmap: the batch goes on without it.
            PhotoImage plain = MergeWithGhost("64 48\n");
            // In top-down rows the contour spans x 16..36 and y 8..28 (48 - 40 and 48 - 20). It
            // contains the ghost at (20,12)-(32,24), and this 8x8 square keeps a 2-pixel margin
            // inside the ghost.
            var ghost = new Rectangle(22, 14, 8, 8);
            Assert.True(BatchTestFiles.Mean(masked, ghost) > 2 * BatchTestFiles.Mean(plain, ghost));
        }

        [Fact]
        public void UnreadablePhoto_IsReportedWithTheBatchProgramsErrorCode()
        {
            string folder = TestImages.NewFolder(), output = Path.Combine(folder, "out");
            string[] photos = BatchTestFiles.Set(folder, "b");
            // Four arbitrary bytes make the middle shot unreadable as an image.
            File.WriteAllBytes(photos[1], new byte[] { 1, 2, 3, 4 });
            var batch = NewBatch(photos, new[] { 3 }, output);
            batch.InputSettings = new List<XmpSettings> { new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer) };

            List<string> log = Run(batch);

            Assert.Equal(-113, batch.LastReturnCode);
            // The error message puts the code after TextMsgBatchErrCode and the load-error text on
            // a new line.
            Assert.Contains(string.Format("{0} {1}\n{2}", LocalText.TextMsgBatchErrCode, -113, LocalText.TextMsgBatchErrload), log);
            Assert.Equal(LocalText.TextMsgBatchEndNoOutput, log[log.Count - 1]);
            // The failed set's output folder is listed as unpopulated rather than dropped.
            Assert.Single(batch.UnpopulatedOutputFolders);
        }

        [Fact]
        public void OutputRelativeToSource_WritesEachSetBesideItsPhotos_NumberedBySet()
        {
            string folder = TestImages.NewFolder(), one = Path.Combine(folder, "one"), two = Path.Combine(folder, "two");
            Directory.CreateDirectory(one);
            Directory.CreateDirectory(two);
            // With OutputRelativeToSource, "results" is taken under each set's own source folder.
            var batch = NewBatch(BatchTestFiles.Concat(BatchTestFiles.Set(one, "r"), BatchTestFiles.Set(two, "r")), new[] { 3, 3 }, "results");
            batch.OutputRelativeToSource = true;
            batch.NamingType = BatchProcessor.ENamingType.SetNumberEndShort;
            batch.InputSettings = new List<XmpSettings> { new BlendingSettings(EBlendingType.Intensive), new BlendingSettings(EBlendingType.Intensive) };
            batch.DeleteHdr = true;

            Run(batch);

            // Both sets begin with r1, so the set number after it (1 and 2) keeps the two names
            // apart.
            Assert.Equal(new[] { "r1_1_Intensive_Custom_Settings.jpg" }, Names(Path.Combine(one, "results"), "*"));
            Assert.Equal(new[] { "r1_2_Intensive_Custom_Settings.jpg" }, Names(Path.Combine(two, "results"), "*"));
            Assert.Equal(2, batch.PopulatedOutputFolders.Length);
        }
    }
}
