using System;
using System.Drawing;
using System.IO;
using System.Linq;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>Merging bracketed exposures into an HDR image.</summary>
    [Collection("Library")]
    public class HdrGeneratorTests
    {
        private readonly string folder = TestImages.NewFolder();
        internal static readonly int[] Dens = { 250, 60, 15 };

        /// <summary>The calculation thumbnails the program merges for its preview plate.</summary>
        internal static PhotoImage[] Thumbnails(string[] files)
        {
            return files.Select(f =>
            {
                var element = new ImageBrowserElement(new PhotoImage(f, false), new Size(100, 75));
                element.LoadThumbnail();
                return element.CalculationImage;
            }).ToArray();
        }

        /// <summary>A generator set up as the program's preview plate sets it.</summary>
        internal static HdrGenerator PreviewPlateGenerator(PhotoImage[] inputs)
        {
            var generator = new HdrGenerator();
            generator.IsIntegre = false;
            generator.DisposeInput = false;
            generator.ResizeInputImagesAfterAlign = false;
            generator.InputPhotos = inputs;
            generator.AlignImages = true;
            generator.AlignmentCrop = true;
            generator.AlignmentType = EAlignmentType.Sharp;
            generator.UseGlobalBuffer = false;
            generator.DisposeBufferOnDisk = false;
            generator.GuessMultipleEV = true;
            return generator;
        }

        /// <summary>Light at (x, y) of the merged image over light at (xr, yr), red.</summary>
        private static double Ratio(PhotoImage hdr, int x, int y, int xr, int yr, int c = 0)
        {
            return TestImages.HdrPixel(hdr, x, y)[c] / TestImages.HdrPixel(hdr, xr, yr)[c];
        }

        /// <summary>Photos larger than the calculation size (160 x 120) are reduced for the preview plate.</summary>
        [Theory]
        [InlineData(64, 48)]
        [InlineData(200, 150)]
        public void Merge_BracketedShots_AsThePreviewPlateDoes_KeepsTheSceneLight(int w, int h)
        {
            var generator = PreviewPlateGenerator(Thumbnails(TestImages.Set(folder, "b", Dens, 0, true, null, 0, w, h)));
            Assert.True(generator.ExecuteProcess());
            PhotoImage hdr = generator.OutputPhoto;
            Assert.NotNull(hdr);
            Assert.Equal(32, hdr.BitsPerSample);
            Assert.Equal(new Size(Math.Min(w, 160), Math.Min(h, 120)), hdr.Size);
            // (45,5) is clipped in the longest shot and (5,15) nearly black in the shortest: the
            // merged image holds both in the scene's proportion.
            Func<int, int> at = v => v * hdr.Width / TestImages.W;
            double expected = TestImages.Scene(45, 5, 0) / TestImages.Scene(5, 15, 0);
            Assert.InRange(Ratio(hdr, at(45), at(5), at(5), at(15)) / expected, 0.85, 1.15);
            // The merge keeps the channel order of the photos it was given (blue first here).
            double[] px = TestImages.HdrPixel(hdr, at(25), at(25));
            Assert.InRange(px[0] / px[2], 0.55, 0.65);
        }

        [Fact]
        public void Merge_ShotsWithoutExif_GuessesTheirExposures()
        {
            var generator = PreviewPlateGenerator(Thumbnails(TestImages.Set(folder, "n", Dens, 0, false)));
            generator.ExecuteProcess();
            double expected = TestImages.Scene(40, 4, 0) / TestImages.Scene(1, 12, 0);
            Assert.InRange(Ratio(generator.OutputPhoto, 40, 4, 1, 12, 2) / expected, 0.9, 1.1);
        }

        [Theory]
        [InlineData(EAlignmentType.Sharp)]
        [InlineData(EAlignmentType.TripodShot)]
        public void Merge_ShiftedShots_AlignsThemAndCropsToTheCommonArea(EAlignmentType type)
        {
            // Each shot is 2 pixels right of the one before; the middle one is the reference.
            var generator = PreviewPlateGenerator(Thumbnails(TestImages.Set(folder, "s", Dens, 2)));
            generator.AlignmentType = type;
            generator.ExecuteProcess();
            PhotoImage hdr = generator.OutputPhoto;
            Assert.Equal(new Size(TestImages.W - 4, TestImages.H), hdr.Size);
            // The crop leaves the scene where it was in the first shot. Across the edge of two
            // blocks the light jumps as in the scene: unaligned shots would smear it.
            Assert.InRange(Ratio(hdr, 20, 20, 18, 20, 2) / (TestImages.Scene(20, 20, 0) / TestImages.Scene(18, 20, 0)), 0.9, 1.1);
        }

        [Fact]
        public void Merge_ShotsWithExif_UsesTheirExposuresNotGuesses()
        {
            // Most of the longest shot is clipped: its median says little of its exposure.
            var generator = PreviewPlateGenerator(Thumbnails(TestImages.Set(folder, "x", new[] { 60, 15, 4 })));
            generator.AlignImages = false;
            generator.ExecuteProcess();
            double expected = TestImages.Scene(40, 4, 0) / TestImages.Scene(1, 12, 0);
            Assert.InRange(Ratio(generator.OutputPhoto, 40, 4, 1, 12, 2) / expected, 0.9, 1.1);
        }

        private static readonly Rectangle GhostA = new Rectangle(20, 12, 12, 12), GhostB = new Rectangle(44, 30, 10, 10);

        /// <summary>Light at the centre of a ghost's square against the scene there, both over a pixel away from ghosts.</summary>
        private static double GhostLight(PhotoImage hdr, Rectangle ghost)
        {
            int x = ghost.X + ghost.Width / 2, y = ghost.Y + ghost.Height / 2;
            return Ratio(hdr, x, y, 5, 25, 2) / (TestImages.Scene(x, y, 0) / TestImages.Scene(5, 25, 0));
        }

        /// <summary>A generator set up as the batch preview sets one up for a set, on the photos of files.</summary>
        private static HdrGenerator SetGenerator(string[] files)
        {
            var generator = new HdrGenerator();
            generator.InputPhotos = files.Select(f => new PhotoImage(f, false)).ToArray();
            generator.AlignImages = false;
            generator.IsPreview = true;
            return generator;
        }

        [Theory]
        [InlineData(EGhostingType.NoGhostReduction, false)]
        [InlineData(EGhostingType.Movement, true)]
        public void Merge_ShotWithAGhost_RemovesItWhenDeghosting(EGhostingType type, bool removed)
        {
            // Something moved through the longest shot only.
            var files = TestImages.Set(folder, "g", Dens, 0, true, new[] { Rectangle.Empty, Rectangle.Empty, GhostA });
            var generator = SetGenerator(files);
            generator.GhostingType = type;
            generator.GhostingStrength = 1;
            Assert.True(generator.ExecuteProcess());
            double light = GhostLight(generator.OutputPhoto, GhostA);
            if (removed)
                Assert.InRange(light, 0.9, 1.1);
            else
                Assert.InRange(light, 0, 0.85);
        }

        [Fact]
        public void Merge_GhostMaskFile_TakesEachMarkedAreaFromItsShot()
        {
            // Ghosts in the longest shot (A) and the middle one (B): the mask file takes A from the
            // middle shot and B from the shortest. Its y counts up from the bottom.
            var files = TestImages.Set(folder, "m", Dens, 0, true, new[] { Rectangle.Empty, GhostB, GhostA });
            string mask = Path.Combine(folder, "ghosts.txt");
            File.WriteAllLines(mask, new[] { "64 48", "1 17 39 35 39 35 21 17 21", "0 41 21 57 21 57 5 41 5" });
            var generator = SetGenerator(files);
            generator.GhostingType = EGhostingType.ImportGhostMapFile;
            generator.GhostingMaskFile = mask;
            Assert.True(generator.ExecuteProcess());
            Assert.InRange(GhostLight(generator.OutputPhoto, GhostA), 0.9, 1.1);
            Assert.InRange(GhostLight(generator.OutputPhoto, GhostB), 0.9, 1.1);
        }

        /// <summary>Spread of the merged light against the scene's over a bright block (where the shortest shot counts most).</summary>
        private static double Noise(PhotoImage hdr)
        {
            var r = new System.Collections.Generic.List<double>();
            for (int y = 1; y < 9; y++)
                for (int x = 41; x < 49; x++)
                    r.Add(TestImages.HdrPixel(hdr, x, y)[2] / TestImages.Scene(x, y, 0));
            double mean = r.Average();
            return Math.Sqrt(r.Sum(v => (v - mean) * (v - mean)) / r.Count) / mean;
        }

        [Theory]
        [InlineData(ENoiseReductionType.EnhanceDetails)]
        [InlineData(ENoiseReductionType.GenerateHDR)]
        public void Merge_NoisyShots_ReducesTheNoise(ENoiseReductionType type)
        {
            var files = TestImages.Set(folder, "z", Dens, 0, true, null, 0.04);
            var plain = SetGenerator(files);
            plain.ExecuteProcess();
            var generator = SetGenerator(files);
            generator.ReduceNoise = type;
            generator.NoiseReductionStrength = 100;
            generator.ExecuteProcess();
            Assert.InRange(Noise(generator.OutputPhoto), 0, 0.7 * Noise(plain.OutputPhoto));
        }

        [Fact]
        public void Merge_RawShots_TakesEachShotsWhiteBalance()
        {
            var generator = SetGenerator(TestImages.RawSet(folder, "w", Dens));
            generator.WhiteBalancesToUse = new WhiteBalanceInfos(generator);
            // Only the over-exposed shot is balanced for tungsten light, which turns it blue.
            generator.WhiteBalancesToUse.ApplyWhiteBalance(EWhiteBalance.Tungsten, 0, false, false, true);
            Assert.True(generator.ExecuteProcess());
            PhotoImage hdr = generator.OutputPhoto;
            // Raws merge in R, G, B order. The dark block at (1,12) comes mostly from the long
            // shot; the bright one at (44,4) only from the others, where the long one is clipped.
            Func<int, int, double> blueOverRed = (x, y) => TestImages.HdrPixel(hdr, x, y)[2] / TestImages.HdrPixel(hdr, x, y)[0];
            Assert.InRange(blueOverRed(1, 12), 0.6 * 1.3, 0.6 * 3);
            Assert.InRange(blueOverRed(44, 4), 0.6 * 0.9, 0.6 * 1.1);
        }

        [Fact]
        public void WhiteBalanceInfos_ShotsOutOfOrder_RankAndLabelEachShotByItsOwnExposure()
        {
            var generator = new HdrGenerator();
            generator.InputPhotos = new[] { 60, 85, 15 }.Select(d => TestImages.Photo(d)).ToArray();
            var infos = new WhiteBalanceInfos(generator);
            Assert.Equal(new[] { EEXposureSide.Normal, EEXposureSide.Under, EEXposureSide.Over },
                         Enumerable.Range(0, 3).Select(i => infos.GetWhiteBalanceForPhoto(i).ExposureSide).ToArray());
            // Ranked by exposure, the shots come 1, 0, 2.
            Assert.Same(infos.GetWhiteBalanceForPhoto(1), infos[0]);
            Assert.Same(infos.GetWhiteBalanceForPhoto(0), infos[1]);
            Assert.Same(infos.GetWhiteBalanceForPhoto(2), infos[2]);
            Assert.Equal(new[] { "0", "-  1/2", "+2" }, Enumerable.Range(0, 3).Select(i => infos.GetWhiteBalanceForPhoto(i).ToString()));
        }

        [Fact]
        public void Merge_ShotsThatDoNotMatch_IsRefused()
        {
            // Sizes more than 5% apart.
            var generator = new HdrGenerator();
            generator.InputPhotos = new[] { TestImages.Photo(250), TestImages.Photo(60, 8, 0, Rectangle.Empty, 0, 60, 48) };
            var e = Assert.Throws<Photomatix.Misc.Exceptions.PhotomatixException>(() => generator.ExecuteProcess());
            Assert.Equal(LocalText.TextMsgErrDim, e.Message);
            // Depths that differ.
            generator = new HdrGenerator();
            generator.InputPhotos = new[] { TestImages.Photo(250), TestImages.Photo(60, 16) };
            Assert.Contains("has 8 bits per channel, but", Assert.Throws<Photomatix.Misc.Exceptions.CantOpenImageException>(() => generator.ExecuteProcess()).Message);
            // No photos at all.
            generator = new HdrGenerator();
            generator.InputPhotos = new PhotoImage[0];
            Assert.Equal(LocalText.TextMsgErrProcessNoImages, Assert.Throws<Photomatix.Misc.Exceptions.PhotomatixException>(() => generator.ExecuteProcess()).Message);
        }
    }
}
