/*
 * Tests run MultiBracketController over a whole batch. Each test builds it from a list of photo
 * paths and options that group them three to a set, and subscribes to HdrGenerationFinished with a
 * ManualResetEvent before starting the process with an HdrGenerator. It then blocks on that event
 * for up to two minutes before reading any results. The first test checks every set's preview and
 * moving forward and back between sets. The second checks that a set with an unreadable photo is
 * reported and dropped, while the remaining set still gets its preview.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using AldeFen;
using AldeFen.Processing;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    public class MultiBracketControllerTests
    {
        [Fact]
        public void Photos_SplitIntoSets_EachGetsAnHdrPreview_AndTheUserMovesBetweenThem()
        {
            string folder = TestImages.NewFolder();
            // The second set is a different view of the scene.
            string[] photos = BatchTestFiles.Concat(BatchTestFiles.Set(folder, "m"), BatchTestFiles.Set(folder, "n", 0, 12));
            var options = new MultiBracketController.BatchProcessingOptions { NumberOfImagesPerSet = 3 };
            using (var controller = new MultiBracketController(photos, options))
            {
                Assert.Equal(2, controller.NUmberOfBrackets);
                Assert.Equal(photos, controller.AllPhotoFileNames);
                // The handler is attached before StartMultiBracketProcess so that a finish
                // signalled quickly is not missed.
                var done = new ManualResetEvent(false);
                controller.HdrGenerationFinished += (sender, e) => done.Set();

                controller.StartMultiBracketProcess(new HdrGenerator { AlignImages = false });

                Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)), "the previews weren't made");
                Assert.Empty(controller.BracketErrors);
                Assert.All(controller.ResultPhotos, result => Assert.True(result.HasBuffer));
                var area = new Rectangle(0, 0, BatchTestFiles.W, BatchTestFiles.H);
                PhotoImage first = controller.GetCurrentHdrImage();
                Assert.Equal(32, first.BitsPerSample);
                Assert.Equal(area.Size, first.Size);
                double firstMean = BatchTestFiles.Mean(first, area);
                // The expected length counts three photos of W×H pixels with three one-byte
                // samples each: 3·W·H·3.
                Assert.Equal(3L * BatchTestFiles.W * BatchTestFiles.H * 3, controller.GetCurrentBigBuffer().Length);

                // With two sets, moving forward once lands on index 1, and no set follows it.
                Assert.True(controller.YieldToNextSetIndex());
                Assert.Equal(1, controller.CurrentSetIndex);
                Assert.False(controller.HasNextSet);
                double secondMean = BatchTestFiles.Mean(controller.GetCurrentHdrImage(), area);
                // The means must differ by more than 1% of the first, so the second preview is
                // really made from the second set and is not the first one shown again.
                Assert.True(Math.Abs(secondMean - firstMean) > 0.01 * firstMean);

                Assert.True(controller.GoToPreviousSetIndex());
                // Going back must give the first mean to six decimals, so the first set's preview
                // comes back unchanged.
                Assert.Equal(firstMean, BatchTestFiles.Mean(controller.GetCurrentHdrImage(), area), 6);
            }
        }

        [Fact]
        public void Photos_SplitIntoSets_OneWithAnUnreadableFile_IsReported_AndTheOtherGetsItsPreview()
        {
            string folder = TestImages.NewFolder();
            string[] broken = BatchTestFiles.Set(folder, "m"), readable = BatchTestFiles.Set(folder, "n", 0, 12);
            // Overwriting the first file of set "m" with text makes that set fail to load while
            // set "n" stays readable.
            File.WriteAllText(broken[0], "not a photo");
            var options = new MultiBracketController.BatchProcessingOptions { NumberOfImagesPerSet = 3 };
            using (var controller = new MultiBracketController(BatchTestFiles.Concat(broken, readable), options))
            {
                var done = new ManualResetEvent(false);
                controller.HdrGenerationFinished += (sender, e) => done.Set();

                controller.StartMultiBracketProcess(new HdrGenerator { AlignImages = false });

                Assert.True(done.WaitOne(TimeSpan.FromMinutes(2)), "the sets weren't processed");
                // The single error names the set by its first file, m1.tif, combined with the
                // load-error text.
                Assert.Equal(string.Format(LocalText.TextBatchPreviewErrorProcessingSet, "m1.tif", LocalText.TextMsgBatchErrload),
                             Assert.Single(controller.BracketErrors));
                // After the failure only the readable set's files remain in the photo list, so it
                // becomes the only set.
                Assert.Equal(readable, controller.AllPhotoFileNames);
                Assert.False(controller.HasNextSet);
                Assert.Equal(new Size(BatchTestFiles.W, BatchTestFiles.H), controller.GetCurrentHdrImage().Size);
            }
        }
    }
}
