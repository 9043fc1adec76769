/*
 * Checks that the loader puts its input photos into one shared buffer, in input order. Each output
 * photo's global index is its position, and its bytes start at that index times one photo's buffer
 * size, matching the same file loaded alone.
 */
using System.IO;
using AldeFen;
using AldeFen.Processing;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    public class ImageLoaderTests
    {
        [Fact]
        public void Photos_AreLoadedIntoOneSharedBuffer_EachAtItsSlot()
        {
            string folder = TestImages.NewFolder();
            string[] files = BatchTestFiles.Set(folder, "l");
            var loader = new ImageLoader();
            loader.InputPhotos = new[] { new PhotoImage(files[0], false), new PhotoImage(files[2], false) };

            Assert.True(loader.ExecuteProcess());

            for (int k = 0; k < 2; k++)
            {
                PhotoImage loaded = loader.OutputPhotos[k];
                Assert.Equal(k, loaded.GlobalIndex);
                // files[2 * k] is the file behind input k: files[0] for k = 0, files[2] for k = 1.
                using (var alone = new PhotoImage(files[2 * k]))
                {
                    long size = alone.GetImageBufferSize(false), start = k * size;
                    for (long i = 0; i < size; i++)
                        Assert.Equal(alone.ImageBuffer.GetByte(i), loaded.GlobalImageBuffer.GetByte(start + i));
                }
            }
        }
    }
}
