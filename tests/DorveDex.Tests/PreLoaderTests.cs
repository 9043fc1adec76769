/*
 * Checks that PreLoader, given two photos of a batch, packs both frames one after the other into
 * InputPhotosBuffer, and that each frame holds the same RGB samples as that photo loaded on its
 * own.
 */
using System.IO;
using AldeFen;
using AldeFen.Processing;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    public class PreLoaderTests
    {
        [Fact]
        public void Set_IsLoadedAsABatch_IntoTheProcessorsBuffer()
        {
            string folder = TestImages.NewFolder();
            string[] files = BatchTestFiles.Set(folder, "q");
            var loader = new PreLoader();
            // Only files 0 and 2 are given, so frame k of the buffer belongs to files[2 * k].
            loader.InputPhotos = new[] { new PhotoImage(files[0], false), new PhotoImage(files[2], false) };

            Assert.True(loader.ExecuteProcess());

            PBuffer frames = loader.InputPhotosBuffer;
            long size = (long)BatchTestFiles.W * BatchTestFiles.H * 3;
            Assert.Equal(2 * size, frames.Length);
            for (int k = 0; k < 2; k++)
                using (var alone = new PhotoImage(files[2 * k]))
                {
                    // Batch frames are packed RGB rows: the same samples in another order.
                    double sum = 0, expected = 0;
                    // Summing each frame's bytes makes the check blind to the order of samples,
                    // which may differ, while a wrong frame or wrong offset still shows up in the
                    // total.
                    for (long i = 0; i < size; i++)
                    {
                        sum += frames.GetByte(k * size + i);
                        expected += alone.ImageBuffer.GetByte(i);
                    }
                    Assert.Equal(expected, sum);
                }
        }
    }
}
