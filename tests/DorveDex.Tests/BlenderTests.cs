/*
 * Checks fusion of bracketed test images built from the shutter denominators in
 * HdrGeneratorTests.Dens. Each test fills a Blender's InputPhotos, sets the alignment and preview
 * flags, runs ExecuteProcess and inspects OutputPhoto. The folder field gives each test instance
 * its own directory for the files it generates. Previews are checked as 8-bit renderings of the
 * scene and the final result as 16-bit with the trial mark. Two tests also compare pixels sampled
 * on channel 1.
 */
using System;
using System.Linq;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>Fusing bracketed exposures without an HDR image.</summary>
    [Collection("Library")]
    public class BlenderTests
    {
        private readonly string folder = TestImages.NewFolder();

        /// <summary>
        /// Runs once per blending type, each with its default settings applied through
        /// BlendingSettings.
        /// </summary>
        [Theory]
        [InlineData(EBlendingType.Fusion)]
        [InlineData(EBlendingType.Intensive)]
        [InlineData(EBlendingType.HighSpeedPreview)]
        [InlineData(EBlendingType.TwoImagesMixing)]
        [InlineData(EBlendingType.BrushAverage)]
        [InlineData(EBlendingType.RealisticFusion)]
        public void Fuse_EachBlendingType_AsThePresetThumbnailsDo_RendersTheScene(EBlendingType type)
        {
            var blender = new Blender();
            blender.InputPhotos = TestImages.Set(folder, "f", HdrGeneratorTests.Dens).Select(f => new PhotoImage(f, false)).ToArray();
            blender.AlignImages = false;
            blender.IsPreview = true;
            // The parameterless Blender gets its blending type only from these settings.
            blender.ApplySettings(new BlendingSettings(type, XmpSettings.ESettingsType.Default));
            Assert.True(blender.ExecuteProcess());
            // 8 is the depth expected of a preview; the final-result test passes 16 for the same
            // check.
            ToneMapperTests.AssertRendersTheScene(blender.OutputPhoto, 8);
        }

        [Fact]
        public void Fuse_ShotsAlignedAndCropped_KeepsTheRowsOfTheCroppedWidth()
        {
            // As the program's preview fuses its photos: aligned, cropped to their common area.
            var blender = new Blender(EBlendingType.Fusion);
            // The 2 shifts each shot 2 pixels right of the one before, as in the shifted-shot
            // merge test, so aligning and cropping must narrow the result.
            blender.InputPhotos = TestImages.Set(folder, "c", HdrGeneratorTests.Dens, 2).Select(f => new PhotoImage(f, false)).ToArray();
            blender.AlignImages = true;
            blender.AlignmentCrop = true;
            blender.AlignmentType = EAlignmentType.Sharp;
            blender.ResizeInputImagesAfterAlign = false;
            blender.IsPreview = true;
            Assert.True(blender.ExecuteProcess());
            PhotoImage result = blender.OutputPhoto;
            // Three shots 2 pixels apart share an area 4 pixels narrower. The range W-8 to W-1
            // accepts any crop that removed between 1 and 8 columns.
            Assert.InRange(result.Width, TestImages.W - 8, TestImages.W - 1);
            // Rows 2 and 6 cross the same blocks: they match where each row starts where it should.
            double diff = 0;
            for (int x = 0; x < result.Width; x++)
                diff += Math.Abs(TestImages.Sample(result, x, 2, 1) - TestImages.Sample(result, x, 6, 1));
            // The mean absolute difference per column between the two rows must stay at or below
            // 3.
            Assert.InRange(diff / result.Width, 0, 3);
        }

        [Fact]
        public void Fuse_FinalResult_Gives16BitsWithTheTrialMark()
        {
            var blender = new Blender(EBlendingType.Intensive);
            blender.InputPhotos = TestImages.Set(folder, "i", HdrGeneratorTests.Dens).Select(f => new PhotoImage(f, false)).ToArray();
            blender.AlignImages = false;
            // IsPreview is not set, so this run produces the final result that the name and the
            // 16-bit check refer to.
            Assert.True(blender.ExecuteProcess());
            ToneMapperTests.AssertRendersTheScene(blender.OutputPhoto, 16);
            Assert.True(ToneMapperTests.HasWatermark(blender.OutputPhoto));
        }

        [Fact]
        public void Fuse_IntensivePreviewAtFullSize_LooksLikeTheFinalResult()
        {
            var files = TestImages.Set(folder, "p", HdrGeneratorTests.Dens);
            // results[0] is the preview and results[1] the final result, both made from the same
            // files with the same settings.
            PhotoImage[] results = new[] { true, false }.Select(preview =>
            {
                var blender = new Blender(EBlendingType.Intensive);
                blender.InputPhotos = files.Select(f => new PhotoImage(f, false)).ToArray();
                blender.AlignImages = false;
                blender.IsPreview = preview;
                blender.ExecuteProcess();
                return blender.OutputPhoto;
            }).ToArray();
            double diff = 0;
            for (int y = 0; y < 36; y++)
                for (int x = 0; x < TestImages.W; x++)
                    diff += Math.Abs(TestImages.Sample(results[0], x, y, 1) - TestImages.Sample(results[1], x, y, 1));
            // Only the first 36 rows are compared. Over 36 × W samples of channel 1, the mean
            // absolute difference may be at most 6.
            Assert.InRange(diff / (36 * TestImages.W), 0, 6);
        }
    }
}
