using System;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>Finishing a result: contrast, saturation, sharpening, straightening.</summary>
    [Collection("Library")]
    public class PostProcessorTests
    {
        private readonly string folder = TestImages.NewFolder();

        /// <summary>A final tone-mapped result, with the trial mark an unregistered copy puts on it.</summary>
        private PhotoImage Result()
        {
            var tm = ToneMapperTests.FinalMapper(ToneMapperTests.HdrFile(folder),
                new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer, XmpSettings.ESettingsType.Default));
            tm.ExecuteProcess();
            return tm.OutputPhoto;
        }

        /// <summary>A post-processor set up as the batch conversion sets one, on a result.</summary>
        private static PostProcessor Post(PhotoImage result)
        {
            var post = new PostProcessor();
            post.CurrentSettings.SetDefault();
            post.RedoWatermark = RegistrationController.UnregisteredVersion();
            post.InputPhoto = result;
            post.IsPreview = false;
            post.DisposeInput = false;
            post.DisposeOutput = false;
            return post;
        }

        private static double Spread(PhotoImage p, int c1, int c2)
        {
            double s = 0;
            for (int y = 0; y < 36; y++)
                for (int x = 0; x < p.Width; x++) s += TestImages.Sample(p, x, y, c1) - TestImages.Sample(p, x, y, c2);
            return s / (36 * p.Width);
        }

        [Fact]
        public void PostProcess_ContrastSaturationAndSharpening_ChangeTheResultAndKeepTheTrialMark()
        {
            PhotoImage plain = Result(), result = Result();
            var post = Post(result);
            // The batch conversion's medium contrast curve and sharpening.
            int[] lut = new int[1 << 16];
            InteropPM.get_contrast_lut(new[] { 0.25f, 0f, 0f, 0.5f }, lut);
            post.CurrentSettings.Lut16 = Array.ConvertAll(lut, v => (ushort)v);
            post.CurrentSettings.SharpenAmount = 100;
            post.CurrentSettings.SharpenRadius = 2;
            post.CurrentSettings.SharpenThreshold = 0;
            // The scene is orange to yellow.
            post.CurrentSettings.Orange = 100;
            post.CurrentSettings.Yellow = 100;
            Assert.True(post.ExecuteProcess());
            Assert.Same(result, post.OutputPhoto);
            Assert.True(ToneMapperTests.HasWatermark(result));
            // Contrast: a light and a dark block part further.
            Func<PhotoImage, int, int, double> step = (p, x1, x2) => TestImages.Sample(p, x1, 25, 1) - TestImages.Sample(p, x2, 25, 1);
            Assert.True(step(result, 45, 35) > step(plain, 45, 35) + 5, "contrast");
            // Sharpening: the dark block darkens along its edge with a light one, against its middle.
            Assert.True(step(result, 19, 15) < step(plain, 19, 15) - 5, "sharpening");
            // Saturation: red and blue part further.
            Assert.True(Spread(result, 0, 2) > Spread(plain, 0, 2) * 1.3, "saturation");
        }

        [Fact]
        public void PostProcess_Straighten_TurnsTheResultAndCropsItToItsShape()
        {
            PhotoImage plain = Result(), result = Result();
            var post = Post(result);
            post.CurrentSettings.Rotation = 11;
            Assert.True(post.ExecuteProcess());
            // Turned 11 degrees and cut to the largest rectangle of the same shape inside it.
            Assert.Equal(51, result.Width);
            Assert.InRange(result.Height / (double)result.Width, 0.70, 0.80);
            // It turns about its centre, and its rows are padded again to the library's stride.
            for (int c = 0; c < 3; c++)
                Assert.InRange(TestImages.Sample(result, 25, 19, c), TestImages.Sample(plain, 32, 24, c) - 10, TestImages.Sample(plain, 32, 24, c) + 10);
            Assert.True(ToneMapperTests.HasWatermark(result));
        }
    }
}
