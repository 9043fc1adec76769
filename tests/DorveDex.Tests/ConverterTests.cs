/*
 * Exercises the batch Converter and the LargeFileToneMapper against small generated images written
 * to a fresh folder per test. Each test builds an input file with the TestImages or BatchTestFiles
 * helpers, configures a Converter through NewConverter (or a mapper directly), runs it, then reads
 * the files on disk back as PhotoImage to check names, bit depth, size and pixel content.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using AldeFen;
using AldeFen.Processing;
using AldeFen.Processing.Batch;
using AldeFen.Processing.Settings;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    public class ConverterTests
    {
        /// <summary>A Radiance file of the test scene (TestImages.Hdr, 4 times its light).</summary>
        private static string HdrFile(string folder, string name)
        {
            using (var hdr = TestImages.Hdr(4.0))
                return TestImages.Save(hdr, Path.Combine(folder, name), EImageFormatType.HDR);
        }

        /// <summary>
        /// Sets the conversion type, a single input path and the output folder, and copies every
        /// progress text into log; the message kind is dropped.
        /// </summary>
        private static Converter NewConverter(EConvertType type, string input, string output, List<string> log)
        {
            var conv = new Converter();
            conv.ConversionType = type;
            conv.InputImages = new[] { input };
            conv.OutputPath = output;
            conv.BatchProgressing += (text, kind) => log.Add(text);
            return conv;
        }

        [Fact]
        public void HdrFile_IsToneMappedWithEachSelectedMethod_WithoutOverwritingEarlierResults()
        {
            // The output subfolder is created up front so the converter writes into a folder that
            // already exists, apart from the HDR input.
            string folder = TestImages.NewFolder(), output = Path.Combine(folder, "out");
            Directory.CreateDirectory(output);
            string hdr = HdrFile(folder, "scene.hdr");
            var log = new List<string>();
            var conv = NewConverter(EConvertType.Hdr2Ldr, hdr, output, log);
            conv.OutputImageFormat = EImageFormatType.Tiff8;
            conv.OutputImageBitDepth = 8;
            conv.DetailsEnhance = true;
            conv.DetailsEnhancerSettings = new ToneMappingSettings(EToneMappingMethod.DetailsEnhancer);
            conv.ToneCompress = true;
            conv.ToneCompressorSettings = new ToneMappingSettings(EToneMappingMethod.ToneCompressor);
            conv.ContrastOptimize = true;
            conv.ContrastOptimizerSettings = new ToneMappingSettings(EToneMappingMethod.ContrastOptimizer);

            conv.StartBatchProcess();
            // The second run writes to the same folder, so each method's file must get a _1 suffix
            // rather than replace the first, e.g. scene_Enhancer.tif then scene_Enhancer_1.tif.
            conv.StartBatchProcess();

            // Three methods times two runs gives six files; the expected list is in alphabetical
            // order.
            Assert.Equal(new[] { "scene_Compressor.tif", "scene_Compressor_1.tif", "scene_Enhancer.tif", "scene_Enhancer_1.tif", "scene_Optimizer.tif", "scene_Optimizer_1.tif" }, BatchProcessorTests.Names(output, "*"));
            using (var enhanced = new PhotoImage(Path.Combine(output, "scene_Enhancer.tif")))
            {
                Assert.Equal(8, enhanced.BitsPerSample);
                // The light grows from left to right; the render keeps that order.
                Assert.True(BatchTestFiles.Mean(enhanced, new Rectangle(0, 0, 16, 24)) + 20 < BatchTestFiles.Mean(enhanced, new Rectangle(48, 0, 16, 24)));
            }
            // Only the first ten characters of the batch-end message are compared, so the last log
            // entry need only start like it.
            Assert.StartsWith(LocalText.TextMsgBatchEnd.Substring(0, 10), log[log.Count - 1]);
        }

        [Theory]
        [InlineData(EImageFormatType.Openexr, "exr")]
        [InlineData(EImageFormatType.Rgbe, "hdr")]
        public void OnePhoto_BecomesA32BitHdrFile(EImageFormatType format, string extension)
        {
            // The conversion loads raw photos and 16-bit TIFFs.
            string folder = TestImages.NewFolder();
            string photo = BatchTestFiles.Save(BatchTestFiles.Photo(120, 0, 16), Path.Combine(folder, "single.tif"), EImageFormatType.TIFF8);
            var conv = NewConverter(EConvertType.Ldr2Hdr, photo, folder, new List<string>());
            conv.OutputImageFormat = format;

            conv.StartBatchProcess();

            using (var hdr = new PhotoImage(Path.Combine(folder, "single." + extension), false))
            {
                Assert.Equal(32, hdr.BitsPerSample);
                // The output keeps the input's pixel size, BatchTestFiles.W by BatchTestFiles.H.
                Assert.Equal(new Size(BatchTestFiles.W, BatchTestFiles.H), hdr.Size);
            }
        }

        [Fact]
        public void WatermarkRemoval_IsRefusedInTheUnregisteredCopy_AndTheWrittenFileKeepsTheMark()
        {
            string folder = TestImages.NewFolder();
            var photo = BatchTestFiles.Photo(120);
            // The pixel buffer goes through InteropPM.pmgj before saving, so marked.tif holds
            // whatever that call left in the buffer.
            InteropPM.pmgj(photo.Width, photo.Height, photo.RowStride, 3, 8, "pm.dat", photo.ImageBuffer);
            string marked = BatchTestFiles.Save(photo, Path.Combine(folder, "marked.tif"), EImageFormatType.TIFF8);
            var conv = NewConverter(EConvertType.Watermark, marked, folder, new List<string>());

            conv.StartBatchProcess();

            string[] files = BatchProcessorTests.Names(folder, "*");
            // Two files means the input plus exactly one result; the result is found as the name
            // that is not marked.tif.
            Assert.Equal(2, files.Length);
            using (var written = new PhotoImage(Path.Combine(folder, Array.Find(files, f => f != "marked.tif"))))
                Assert.True(ToneMapperTests.HasWatermark(written));
        }

        [Fact]
        public void LargeFileToneMapper_ToneMapsTheFileOnDiskIntoTheDestination()
        {
            string folder = TestImages.NewFolder();
            string hdr = HdrFile(folder, "large.hdr"), dest = Path.Combine(folder, "large-mapped.tif");
            var mapper = new LargeFileToneMapper(EToneMappingMethod.DetailsEnhancerTM, hdr, dest, EImageFormatType.Tiff8);
            // Both InputPhoto and ProgressMeter are set before ExecuteProcess, which must return
            // true.
            mapper.InputPhoto = new PhotoImage(hdr, false);
            mapper.ProgressMeter = new ProgressNotifier();

            Assert.True(mapper.ExecuteProcess());

            using (var result = new PhotoImage(dest))
            {
                Assert.Equal(new Size(BatchTestFiles.W, BatchTestFiles.H), result.Size);
                // The result is expected at 16 bits per sample and at the scene's original size.
                Assert.Equal(16, result.BitsPerSample);
            }
        }
    }
}
