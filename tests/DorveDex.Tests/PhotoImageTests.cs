/*
 * Tests check PhotoImage opening and saving across formats against the synthetic scene from
 * TestImages. Each test writes a file into its own temp folder, using TestImages.Save or a
 * hand-built PSD, then reopens it with new PhotoImage(path). Format, size, depth, EXIF fields and
 * samples are compared with TestImages.Level or Scene within small tolerances. Floating-point
 * files are compared by light ratios. Unreadable files must throw CantOpenImageException carrying
 * a reason, while an unknown kind of file opens without format or pixels.
 */
using System;
using System.Drawing;
using System.IO;
using AldeFen;
using Photomatix.Misc;
using Photomatix.Misc.Exceptions;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>Opening photos, reading their facts and metadata, saving results.</summary>
    [Collection("Library")]
    public class PhotoImageTests
    {
        /// <summary>
        /// xUnit creates a new instance for every test, so each test writes into a folder of its
        /// own.
        /// </summary>
        private readonly string folder = TestImages.NewFolder();

        /// <summary>
        /// The channels to compare with the scene: a raw's red and blue follow the white balance
        /// preferred for raws (a user's setting), its green does not.
        /// </summary>
        private static int[] Channels(PhotoImage photo)
        {
            return photo.IsRaw ? new[] { 1 } : new[] { 0, 1, 2 };
        }

        /// <summary>
        /// A 16-bit TIFF still reports TIFF8 and a DNG saved as DRDNG reopens as RAW, so depth is
        /// checked through BitsPerSample rather than the format.
        /// </summary>
        [Theory]
        [InlineData("jpg", 8, EImageFormatType.JPEG)]
        [InlineData("tif", 8, EImageFormatType.TIFF8)]
        [InlineData("tif", 16, EImageFormatType.TIFF8)]
        [InlineData("dng", 8, EImageFormatType.RAW)]
        public void Open_ReadsSizeDepthExifAndPixels(string ext, int bps, EImageFormatType expected)
        {
            string file = Path.Combine(folder, "shot." + ext);
            using (var p = TestImages.Photo(60, bps))
            {
                // A DNG takes its metadata from a source photo, as results do from their shots.
                if (ext == "dng")
                    using (var shot = TestImages.Photo(60))
                        p.SourceImageFileForMetaData = TestImages.Save(shot, Path.Combine(folder, "source.jpg"), EImageFormatType.JPEG);
                TestImages.Save(p, file, ext == "dng" ? EImageFormatType.DRDNG : ext == "jpg" ? EImageFormatType.JPEG : EImageFormatType.TIFF8);
            }

            using (var photo = new PhotoImage(file))
            {
                Assert.Equal(expected, photo.ImageFormat);
                Assert.Equal(new Size(TestImages.W, TestImages.H), photo.Size);
                Assert.Equal(3, photo.SamplesPerPixel);
                Assert.Equal(bps, photo.BitsPerSample);
                ExifInfo exif = photo.Info.ExifInfo;
                // TestImages.Photo wrote 1/60 s, f/8 and ISO 100 into the EXIF buffer, and these
                // read back to six decimals.
                Assert.Equal(1 / 60.0, exif.Exposure, 6);
                Assert.Equal(8.0, exif.Aperture, 6);
                Assert.Equal(100, exif.ISO);
                Assert.Equal("TestCam 1", exif.Model);
                Assert.Equal(new DateTime(2021, 5, 4, 10, 20, 30), exif.Timestamp);
                foreach (int c in Channels(photo))
                {
                    // At (10, 4) the checker gives the 0.25 factor, so red is
                    // 255·(exp(-2.0625)·0.25·20/60)^(1/2.2) ≈ 32. The ±3 allows for JPEG loss and
                    // rounding.
                    double expect = TestImages.Level(10, 4, c, 60);
                    Assert.InRange(TestImages.Sample(photo, 10, 4, c), expect - 3, expect + 3);
                }
            }
        }

        [Theory]
        [InlineData(8)]
        [InlineData(16)]
        public void Open_PhotoshopFile_ReadsDepthAndPixels(int bps)
        {
            string file = TestImages.WritePsd(Path.Combine(folder, "shot.psd"), 60, bps);
            using (var photo = new PhotoImage(file))
            {
                // Both depths report PSD16, so only BitsPerSample tells 8 from 16 bits.
                Assert.Equal(EImageFormatType.PSD16, photo.ImageFormat);
                Assert.Equal(new Size(TestImages.W, TestImages.H), photo.Size);
                Assert.Equal(bps, photo.BitsPerSample);
                for (int c = 0; c < 3; c++)
                {
                    double expect = TestImages.Level(10, 4, c, 60);
                    // The PSD stores Level already rounded and uncompressed, so a narrower ±2 is
                    // enough.
                    Assert.InRange(TestImages.Sample(photo, 10, 4, c), expect - 2, expect + 2);
                }
            }
        }

        /// <summary>A 16-bit photo opened alone, outside a merge's shared buffer, reduced to 8 bits as it loads.</summary>
        [Theory]
        [InlineData("tif")]
        [InlineData("psd")]
        [InlineData("dng")]
        public void Open_16BitPhotoAs8Bits_OutsideABatch_KeepsItsPixels(string ext)
        {
            string file = Path.Combine(folder, "shot." + ext);
            // For DNG the path is replaced by RawSet's own file, raw1.dng, and "shot.dng" is never
            // written.
            if (ext == "psd") TestImages.WritePsd(file, 60, 16);
            else if (ext == "dng") file = TestImages.RawSet(folder, "raw", new[] { 60 })[0];
            else using (var p = TestImages.Photo(60, 16)) TestImages.Save(p, file, EImageFormatType.TIFF8);
            using (var photo = new PhotoImage(file, false))
            {
                // The flag is set before LoadBuffer, so the reduction to 8 bits happens while the
                // pixels load.
                photo.Load16As8 = true;
                photo.LoadBuffer();
                Assert.Equal(8, photo.BitsPerSample);
                foreach (int c in Channels(photo))
                {
                    double expect = TestImages.Level(10, 4, c, 60);
                    Assert.InRange(TestImages.Sample(photo, 10, 4, c), expect - 3, expect + 3);
                }
            }
        }

        [Fact]
        public void FillRowStride_OfByteArrays_SpreadsPackedRowsToTheirStride()
        {
            byte[] packed = { 1, 2, 3, 4, 5, 6 }, strided = new byte[8];
            // Two packed rows of 3 bytes land at a stride of 4, each padded with a zero:
            // {1,2,3,4,5,6} becomes {1,2,3,0,4,5,6,0}.
            PhotomatixLib.FillRowStride(1, 2, 3, 8, 3, 4, packed, strided);
            Assert.Equal(new byte[] { 1, 2, 3, 0, 4, 5, 6, 0 }, strided);
        }

        [Theory]
        [InlineData("hdr", EImageFormatType.HDR)]
        [InlineData("exr", EImageFormatType.EXR)]
        public void Open_HdrFile_ReadsLightRangeAndPixels(string ext, EImageFormatType format)
        {
            string file = Path.Combine(folder, "merged." + ext);
            using (var hdr = TestImages.Hdr(4.0))
            {
                hdr.ExifBuffer = TestImages.Exif(60, "TestCam 1", new DateTime(2021, 5, 4, 10, 20, 30));
                TestImages.Save(hdr, file, format);
            }
            using (var photo = new PhotoImage(file))
            {
                Assert.Equal(format, photo.ImageFormat);
                Assert.Equal(new Size(TestImages.W, TestImages.H), photo.Size);
                Assert.Equal(32, photo.BitsPerSample);
                Assert.True(photo.IsHdr);
                // Dynamic range is checked both as a max/min ratio and in EV, within loose bounds.
                Assert.InRange(photo.PixelMax / photo.PixelMin, 1000, 2000);
                Assert.InRange(photo.DynamicRangeInEV, 8, 11);
                for (int c = 0; c < 3; c++)
                    Assert.InRange(TestImages.HdrPixel(photo, 50, 20)[c] / (4.0 * TestImages.Scene(50, 20, c)), 0.97, 1.03);
                // Only the Radiance file is checked for its EXIF exposure after reopening.
                if (format == EImageFormatType.HDR)
                    Assert.Equal(1 / 60.0, photo.Info.ExifInfo.Exposure, 6);
            }
        }

        [Theory]
        [InlineData(EImageFormatType.JPEG, "jpg", 8, 8, 4)]
        [InlineData(EImageFormatType.TIFF8, "tif", 8, 8, 1)]
        [InlineData(EImageFormatType.TIFF8, "tif", 16, 16, 1)]
        [InlineData(EImageFormatType.TIFF8, "tif", 16, 8, 1)]
        [InlineData(EImageFormatType.DRDNG, "dng", 8, 8, 1)]
        [InlineData(EImageFormatType.DRDNG, "dng", 16, 16, 1)]
        public void Save_LdrResult_ReopensWithItsPixels(EImageFormatType format, string ext, int bps, int savedBps, int tolerance)
        {
            string file = Path.Combine(folder, "result." + ext);
            using (var result = TestImages.Photo(60, bps))
            {
                // A 16-bit result meant to be saved at 8 bits is reduced first, so the file's
                // depth comes out as savedBps.
                if (savedBps == 8 && bps == 16) result.From16To8();
                TestImages.Save(result, file, format);
                // Saving swaps the channels for the writer and back: the result is left as it was.
                Assert.Equal(TestImages.Level(10, 4, 0, 60), TestImages.Sample(result, 10, 4, 0), 0);
            }
            using (var photo = new PhotoImage(file))
            {
                Assert.Equal(savedBps, photo.BitsPerSample);
                foreach (int c in Channels(photo))
                {
                    double expect = TestImages.Level(10, 4, c, 60);
                    // The tolerance is 4 for JPEG and 1 for lossless files, each widened by one
                    // for rounding.
                    Assert.InRange(TestImages.Sample(photo, 10, 4, c), expect - tolerance - 1, expect + tolerance + 1);
                }
            }
        }

        [Fact]
        public void Save_Bmp_WritesTheBitmap()
        {
            string file = Path.Combine(folder, "result.bmp");
            using (var result = TestImages.Photo(60))
                TestImages.Save(result, file, EImageFormatType.BMP);
            using (var bmp = new Bitmap(file))
            {
                Assert.Equal(new Size(TestImages.W, TestImages.H), bmp.Size);
                Color px = bmp.GetPixel(10, 4);
                // Red at (10, 4) is Level ≈ 32.3, which rounds to 32.
                Assert.Equal((int)(TestImages.Level(10, 4, 0, 60) + 0.5), px.R);
                // The scene's colour factors are 1, 0.8 and 0.6, so red > green > blue holds in
                // every pixel.
                Assert.True(px.R > px.G && px.G > px.B);
            }
        }

        [Theory]
        [InlineData(EImageFormatType.HDR, "hdr", false)]
        [InlineData(EImageFormatType.EXR, "exr", false)]
        [InlineData(EImageFormatType.TIFF32, "tif", false)]
        [InlineData(EImageFormatType.RAW_FLOAT, "dng", false)]
        [InlineData(EImageFormatType.Dng16, "dng", true)]
        public void Save_HdrResult_ReopensWithItsLight(EImageFormatType format, string ext, bool halfFloat)
        {
            string file = Path.Combine(folder, "merged." + ext);
            using (var hdr = TestImages.Hdr(4.0))
            {
                hdr.FileName = file;
                // The half-float DNG has a save method of its own; every other format goes through
                // Save, which returns false on failure.
                Assert.True(halfFloat ? hdr.SaveAsHalfFloatingPointDNG() : hdr.Save(format));
            }
            using (var photo = new PhotoImage(file))
            {
                Assert.Equal(32, photo.BitsPerSample);
                // Floating-point files are written with their brightest sample at 1: compare
                // the light relative to a reference pixel.
                double[] at = TestImages.HdrPixel(photo, 50, 20), reference = TestImages.HdrPixel(photo, 5, 30);
                for (int c = 0; c < 3; c++)
                    Assert.InRange((at[c] / reference[c]) / (TestImages.Scene(50, 20, c) / TestImages.Scene(5, 30, c)), 0.95, 1.05);
            }
        }

        [Theory]
        [InlineData("broken.jpg", "Can't open")]
        [InlineData("broken.tif", "Can't open")]
        [InlineData("broken.psd", "is not a Photoshop file")]
        [InlineData("broken.hdr", "Can't open")]
        [InlineData("broken.dng", "Can't open")]
        [InlineData("missing.jpg", "Can't open")]
        public void Open_UnreadableFile_IsRefusedWithTheReason(string name, string reason)
        {
            string file = Path.Combine(folder, name);
            // Names starting with "missing" get no file at all, so the open fails on an absent
            // path.
            if (!name.StartsWith("missing")) File.WriteAllText(file, "not a photo");
            var e = Assert.Throws<CantOpenImageException>(() => new PhotoImage(file));
            // Only the PSD case expects a reason of its own, naming the wrong file kind.
            Assert.Contains(reason, e.Message);
        }

        [Fact]
        public void Open_FileOfAnUnknownKind_GivesNoFormatAndNoPixels()
        {
            string file = Path.Combine(folder, "notes.txt");
            File.WriteAllText(file, "not a photo");
            // Unlike a broken file of a known kind, a .txt file opens without throwing and yields
            // no format and no pixels.
            using (var photo = new PhotoImage(file))
            {
                Assert.Equal(EImageFormatType.UNKNOWN, photo.ImageFormat);
                Assert.False(photo.HasBuffer);
            }
        }
    }
}
