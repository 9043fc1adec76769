/*
 * Checks that the fast noise reduction, picked through the registry preference for 8-bit TIFF
 * photos, smooths a noisy photo in place. It compares Spread before and after, and restores the
 * registry value afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using AldeFen;
using AldeFen.Processing;
using Microsoft.Win32;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    public class PhotoReducerTests
    {
        private const string Key = @"Software\RallaNo\DorveDex\Combination\General";

        /// <summary>
        /// The root-mean-square distance of every buffer byte, row padding included, from the
        /// photo's mean over its full rectangle.
        /// </summary>
        private static double Spread(PhotoImage photo)
        {
            double mean = BatchTestFiles.Mean(photo, new Rectangle(0, 0, photo.Width, photo.Height)), sum = 0;
            for (long i = 0; i < (long)photo.RowStride * photo.Height; i++)
                sum += Math.Pow(photo.ImageBuffer.GetByte(i) - mean, 2);
            return Math.Sqrt(sum / (photo.RowStride * photo.Height));
        }

        [Fact]
        public void FastNoiseReduction_ChosenForTheFormat_SmoothsThePhotoInPlace()
        {
            var noisy = new PhotoImage(BatchTestFiles.W, BatchTestFiles.H, 3, 8);
            var pixels = MemoryManager.AllocOptimal((long)noisy.RowStride * noisy.Height, false);
            var random = new Random(7);
            // Next's upper bound is exclusive, so each byte is uniform from 70 to 130. The fixed
            // seed 7 gives the same noise on every run.
            for (long i = 0; i < pixels.Length; i++)
                pixels.SetByte(i, (byte)random.Next(70, 131));
            noisy.ImageBuffer = pixels;
            // The photo is built from what Save returns for the TIFF file, so the reducer works on
            // a photo of the TIFF8 format the preference is keyed on.
            var photo = new PhotoImage(BatchTestFiles.Save(noisy, Path.Combine(TestImages.NewFolder(), "noisy.tif"), EImageFormatType.TIFF8));
            double before = Spread(photo);
            // The noise reduction is the user's choice for TIFF photos (the "General" preferences).
            string value = "ReduceNoise" + (int)EImageFormatType.TIFF8;
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(Key))
            {
                object old = key.GetValue(value);
                key.SetValue(value, (int)ENoiseReductionType.NoiseReductionFast);
                try
                {
                    var reducer = new PhotoReducer();
                    reducer.InputPhoto = photo;
                    Assert.True(reducer.ExecuteProcess());
                    Assert.Same(photo, reducer.OutputPhoto);
                }
                finally
                {
                    // Puts back the earlier value, or deletes the value if there was none. Being
                    // in finally, this also runs when the processing throws or an assertion fails.
                    if (old == null) key.DeleteValue(value); else key.SetValue(value, old);
                }
            }
            Assert.True(photo.NoiseHasBeenReduced);
            // The spread must drop by at least 5%: a spread of 17.6 before must fall under 16.72.
            Assert.True(Spread(photo) < 0.95 * before);
        }
    }
}
