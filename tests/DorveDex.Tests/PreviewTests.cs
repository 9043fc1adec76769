/*
 * Checks thumbnails and previews made from files of each kind. PhotoFile writes a JPEG, a TIFF or
 * an HDR image of the test scene into a fresh folder. One test loads a browser element's
 * thumbnails and compares its calculation image with the scene. The other queues two files on a
 * Previewer and waits on one event per photo for the bitmaps it hands back.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using AldeFen;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>Thumbnails and previews of photos.</summary>
    [Collection("Library")]
    public class PreviewTests
    {
        /// <summary>
        /// A new folder for each test, since xUnit builds a new instance for every test.
        /// </summary>
        private readonly string folder = TestImages.NewFolder();

        /// <summary>A photo of the scene at 1/60 s, 66 pixels wide (its rows need padding), or the HDR scene.</summary>
        private string PhotoFile(string kind)
        {
            string file = Path.Combine(folder, "shot." + kind);
            if (kind == "hdr")
                using (var hdr = TestImages.Hdr(3.0))
                    return TestImages.Save(hdr, file, EImageFormatType.HDR);
            using (var p = TestImages.Photo(60, kind == "tif" ? 16 : 8, 0, Rectangle.Empty, 0, 66, 48))
                return TestImages.Save(p, file, kind == "tif" ? EImageFormatType.TIFF8 : EImageFormatType.JPEG);
        }

        [Theory]
        [InlineData("jpg")]
        [InlineData("tif")]
        [InlineData("hdr")]
        public void LoadThumbnail_OfEachKindOfPhoto_GivesItsDisplayAndCalculationThumbnails(string kind)
        {
            var element = new ImageBrowserElement(new PhotoImage(PhotoFile(kind), false), new Size(40, 40));
            element.LoadThumbnail();
            Assert.True(element.ThumbnailLoaded);
            Bitmap bmp = element.ThumbnailBitmap;
            Assert.Equal(element.ThumbnailSize, bmp.Size);
            // The photo is wider than tall (66 x 48), so the 40-pixel limit falls on its width.
            Assert.Equal(40, bmp.Width);
            // The bottom rows show the scene too: a light block right of a dark one, reddish.
            Color dark = bmp.GetPixel(bmp.Width * 15 / 64, bmp.Height * 45 / 48), light = bmp.GetPixel(bmp.Width * 25 / 64, bmp.Height * 45 / 48);
            Assert.True(light.G > dark.G + 20 && light.R > light.B, dark + " " + light);
            PhotoImage calc = element.CalculationImage;
            Assert.True(calc.HasBuffer);
            if (kind == "hdr")
                // The HDR image's light, at the calculation size (160 x 120).
                Assert.InRange(TestImages.HdrPixel(calc, 62, 112)[0] / TestImages.HdrPixel(calc, 37, 112)[0]
                               / (TestImages.Scene(24, 44, 0) / TestImages.Scene(14, 44, 0)), 0.9, 1.1);
            else
            {
                // The photo itself, row by row.
                double diff = 0;
                for (int y = 0; y < 48; y++)
                    for (int x = 0; x < 66; x++)
                        for (int c = 0; c < 3; c++) diff = Math.Max(diff, Math.Abs(TestImages.Sample(calc, x, y, c) - TestImages.Level(x * 64 / 66, y, c, 60)));
                Assert.InRange(diff, 0, 12);
            }
        }

        [Fact]
        public void Previewer_QueuedPhotos_ComeBackAsPreviewsOfTheAskedSize()
        {
            var previews = new Bitmap[2];
            var done = new[] { new ManualResetEvent(false), new ManualResetEvent(false) };
            var previewer = new Previewer();
            try
            {
                previewer.AddPhoto(PhotoFile("jpg"), b => { previews[0] = b; done[0].Set(); }, 100, 100);
                previewer.AddPhoto(PhotoFile("hdr"), b => { previews[1] = b; done[1].Set(); }, 50, 50);
                // WaitAll returns false if both previews are not back within 20 seconds.
                Assert.True(WaitHandle.WaitAll(done, 20000));
            }
            finally
            {
                // Disposed in finally, so the previewer is stopped even when the wait fails.
                previewer.Dispose();
            }
            // The longer side takes the size asked; the other keeps the photo's proportions.
            Assert.Equal(new Size(100, 72), previews[0].Size);
            Assert.Equal(new Size(50, 37), previews[1].Size);
            foreach (Bitmap b in previews)
            {
                Color dark = b.GetPixel(b.Width * 15 / 64, b.Height * 45 / 48), light = b.GetPixel(b.Width * 25 / 64, b.Height * 45 / 48);
                Assert.True(light.G > dark.G + 20 && light.R > light.B, dark + " " + light);
            }
        }
    }
}
