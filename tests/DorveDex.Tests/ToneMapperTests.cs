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
    /// <summary>Tone mapping a merged HDR image.</summary>
    [Collection("Library")]
    public class ToneMapperTests
    {
        private readonly string folder = TestImages.NewFolder();

        /// <summary>The HDR image the program's preview plate merges from bracketed shots.</summary>
        private PhotoImage PlateHdr()
        {
            var generator = HdrGeneratorTests.PreviewPlateGenerator(HdrGeneratorTests.Thumbnails(TestImages.Set(folder, "t", HdrGeneratorTests.Dens)));
            generator.ExecuteProcess();
            return generator.OutputPhoto;
        }

        /// <summary>A tone mapper set up as the program's preview plate sets it.</summary>
        private static ToneMapper PlateMapper(PhotoImage hdr)
        {
            var mapper = new ToneMapper(EToneMappingMethod.NaturalRealEstate);
            mapper.InputPhotos = new[] { hdr };
            ((PhotoProcessor)mapper).ProcessBGR2RGB = false;
            mapper.IsPreview = true;
            mapper.IsIntegre = false;
            mapper.DisposeInput = false;
            return mapper;
        }

        /// <summary>
        /// A tone-mapped rendering of the scene: its size, its colours in the library's order, the
        /// scene's light order kept, neither black nor burnt out, and the blocks' edges still seen.
        /// </summary>
        internal static void AssertRendersTheScene(PhotoImage result, int bps, int width = TestImages.W)
        {
            Assert.Equal(new Size(width, TestImages.H), result.Size);
            Assert.Equal(bps, result.BitsPerSample);
            Assert.True(TestImages.Sample(result, 24, 4, 0) > TestImages.Sample(result, 24, 4, 2) + 10, "red over blue");
            Assert.True(TestImages.Sample(result, 40, 4, 1) > TestImages.Sample(result, 5, 25, 1), "bright over mid");
            Assert.True(TestImages.Sample(result, 5, 25, 1) > TestImages.Sample(result, 1, 12, 1), "mid over dark");
            Assert.InRange(TestImages.Mean(result), 30, 220);
            Assert.True(TestImages.Sample(result, 21, 20, 1) > 1.1 * TestImages.Sample(result, 18, 20, 1), "edge between blocks");
        }

        /// <summary>Each method by the name the program's preset thumbnails give it.</summary>
        [Theory]
        [InlineData(EToneMappingMethod.Details)]
        [InlineData(EToneMappingMethod.Tones)]
        [InlineData(EToneMappingMethod.ColorChroma)]
        [InlineData(EToneMappingMethod.Balance)]
        public void ToneMap_EachMethod_AsThePresetThumbnailsDo_RendersTheScene(EToneMappingMethod method)
        {
            var mapper = PlateMapper(PlateHdr());
            var settings = new ToneMappingSettings(method, XmpSettings.ESettingsType.Default, EHdrDocumentType.hdr32);
            mapper.ApplySettings(settings);
            mapper.Method = settings.Method;
            Assert.True(mapper.ExecuteProcess());
            AssertRendersTheScene(mapper.OutputPhoto, 8);
            using (Bitmap bmp = mapper.OutputPhoto.GetAsBitmap())
            {
                Color px = bmp.GetPixel(24, 4);
                Assert.True(px.R > px.B + 10);
            }
        }

        /// <summary>An HDR file of the scene (4 times its light) opened as the batch conversion opens one.</summary>
        internal static PhotoImage HdrFile(string folder)
        {
            string file = Path.Combine(folder, "merged.hdr");
            using (var hdr = TestImages.Hdr(4.0))
                TestImages.Save(hdr, file, EImageFormatType.HDR);
            return new PhotoImage(file);
        }

        /// <summary>A final (not preview) tone mapper on a photo, set up as the batch conversion sets one.</summary>
        internal static ToneMapper FinalMapper(PhotoImage photo, ToneMappingSettings settings)
        {
            var tm = new ToneMapper(settings.Method);
            tm.ApplySettings(settings);
            tm.InputPhoto = photo;
            tm.IsIntegre = false;
            tm.IsPreview = false;
            return tm;
        }

        /// <summary>
        /// Whether the top bar of the trial mark's T (light grey, at the lower right, in cells of a
        /// pixel or more as the result is larger) is in a result.
        /// </summary>
        internal static bool HasWatermark(PhotoImage result)
        {
            int cell = Math.Max(1, Math.Min(Math.Min(result.Width, result.Height) / 60, result.Width / 40));
            int x0 = result.Width - 31 * cell, y0 = result.Height - 9 * cell;
            for (int x = x0; x < x0 + 5 * cell; x++)
                for (int c = 0; c < 3; c++)
                    if (Math.Abs(TestImages.Sample(result, x, y0, c) - 0.9 * 255) > 1) return false;
            return true;
        }

        [Fact]
        public void ToneMap_FinalRender_Gives16BitsWithTheTrialMark()
        {
            var tm = FinalMapper(HdrFile(folder), new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer, XmpSettings.ESettingsType.Default));
            Assert.True(tm.ExecuteProcess());
            AssertRendersTheScene(tm.OutputPhoto, 16);
            Assert.True(HasWatermark(tm.OutputPhoto));
        }

        [Fact]
        public void ToneMap_BlendedWithTheSource_ShowsTheSourceAtItsOpacity()
        {
            // As the batch conversion blends a result with the HDR image it came from.
            var settings = new ToneMappingSettings(EToneMappingMethod.ContrastOptimizer, XmpSettings.ESettingsType.Default);
            settings.BlendOpacity = 100;
            PhotoImage photo = HdrFile(folder);
            var tm = FinalMapper(photo, settings);
            Assert.True(tm.NeedsBlending);
            tm.BlendingSourceImages = photo.ImageBuffer.GetNewRef();
            tm.BpsSourcePhotos = photo.BitsPerSample;
            Assert.True(tm.ExecuteProcess());
            // Fully opaque, the source shows as it is at 0 EV (gamma 2.2).
            for (int c = 0; c < 3; c++)
                Assert.InRange(TestImages.Sample(tm.OutputPhoto, 5, 25, c), 255 * Math.Pow(4 * TestImages.Scene(5, 25, c), 1 / 2.2) - 3,
                               255 * Math.Pow(4 * TestImages.Scene(5, 25, c), 1 / 2.2) + 3);
        }

        [Fact]
        public void ToneMap_BlendedWithTheShots_ShowsTheShotNearestTheChosenEV()
        {
            var generator = HdrGeneratorTests.PreviewPlateGenerator(HdrGeneratorTests.Thumbnails(TestImages.Set(folder, "e", HdrGeneratorTests.Dens)));
            generator.ExecuteProcess();
            var mapper = PlateMapper(generator.OutputPhoto);
            mapper.CurrentSettings.SetDefault();
            mapper.CurrentSettings.BlendOpacity = 100;
            mapper.CurrentSettings.BlendRelativeEV = 2;
            mapper.BlendingSourceImages = generator.InputPhotosBuffer;
            mapper.RelativeEV = new float[] { -2, 0, 2 };
            Assert.True(mapper.ExecuteProcess());
            // Fully opaque, the longest shot (+2 EV) shows as it is.
            for (int c = 0; c < 3; c++)
                Assert.InRange(TestImages.Sample(mapper.OutputPhoto, 5, 25, c), TestImages.Level(5, 25, c, 15) - 3, TestImages.Level(5, 25, c, 15) + 3);
        }

        [Fact]
        public void ToneMap_BlendedWithThePhotosOfAMergedSet_ShowsTheirColours()
        {
            // As a program on the library merges photo files, then blends the final result with them.
            var generator = new HdrGenerator();
            generator.InputPhotos = TestImages.Set(folder, "s", HdrGeneratorTests.Dens).Select(f => new PhotoImage(f, false)).ToArray();
            generator.AlignImages = false;
            Assert.True(generator.ExecuteProcess());
            var settings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer, XmpSettings.ESettingsType.Default);
            settings.BlendOpacity = 100;
            var tm = FinalMapper(generator.OutputPhoto, settings);
            tm.BlendingSourceImages = generator.InputPhotosBuffer;
            tm.BpsSourcePhotos = 8;
            tm.RelativeEV = new float[] { -2, 0, 2 };
            Assert.True(tm.ExecuteProcess());
            // Fully opaque, the 0 EV shot (1/60 s) shows with its own colours.
            for (int c = 0; c < 3; c++)
                Assert.InRange(TestImages.Sample(tm.OutputPhoto, 5, 25, c), TestImages.Level(5, 25, c, 60) - 3, TestImages.Level(5, 25, c, 60) + 3);
        }
    }
}
