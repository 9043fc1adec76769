/*
 * Saves a generated photo as a DNG and reopens it as a raw source. It then checks that the
 * exposure generator turns it into four 8-bit exposures. Each exposure's mean sample must be more
 * than 5 above the one before.
 */
using System.IO;
using AldeFen;
using AldeFen.Processing;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    public class RawExposureGeneratorTests
    {
        [Fact]
        public void RawPhoto_GivesFourExposures_EachWithItsOwnPixels()
        {
            string folder = TestImages.NewFolder();
            string raw = BatchTestFiles.Save(BatchTestFiles.Photo(120, 0, 16), Path.Combine(folder, "shot.dng"), EImageFormatType.DRDNG);
            var source = new PhotoImage(raw);
            Assert.True(source.IsRaw);
            var generator = new RawExposureGenerator(source);

            Assert.True(generator.ExecuteProcess());

            Assert.Equal(4, generator.InputPhotos.Length);
            // Starts below any possible mean, so the first exposure passes the brightness check
            // whatever its level.
            double previous = -1;
            foreach (PhotoImage exposure in generator.InputPhotos)
            {
                Assert.Equal(8, exposure.BitsPerSample);
                PBuffer pixels = exposure.GlobalImageBuffer;
                Assert.NotNull(pixels);
                // Each exposure is read from GlobalImageBuffer starting at GlobalIndex times its
                // buffer size; for example, index 2 with a size of 1000 covers bytes 2000 to 2999.
                long size = exposure.GetImageBufferSize(), start = exposure.GlobalIndex * size;
                double sum = 0;
                for (long i = start; i < start + size; i++)
                    sum += pixels.GetByte(i);
                // From the darkest exposure to the brightest.
                Assert.True(sum / size > previous + 5);
                previous = sum / size;
            }
        }
    }
}
