using System;
using System.Drawing;
using System.IO;
using System.Text;
using AldeFen;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    /// <summary>
    /// The library's tests run one at a time, and not while other tests run: the program's window
    /// tests wait on their windows, which share the drawing library with these tests' photos.
    /// </summary>
    [CollectionDefinition("Library", DisableParallelization = true)]
    public class LibraryCollection
    {
    }

    /// <summary>
    /// The photos the library's tests make: one scene (a light gradient under a checker of blocks,
    /// red brighter than green brighter than blue) shot at several exposures, as 8- or 16-bit
    /// photos in memory (BGR rows, as the library keeps them), as a 32-bit HDR image (RGBE), or
    /// written to a temp folder.
    /// </summary>
    internal static class TestImages
    {
        public const int W = 64, H = 48;

        private static readonly string Root = Path.Combine(Path.GetTempPath(), "dd-lib-tests", Guid.NewGuid().ToString("N"));

        static TestImages()
        {
            EventHandler clean = (sender, e) =>
            {
                try { Directory.Delete(Root, true); }
                catch (IOException) { }
            };
            AppDomain.CurrentDomain.DomainUnload += clean;
            AppDomain.CurrentDomain.ProcessExit += clean;
        }

        /// <summary>A new folder for a test's files; all of them go when the test run ends.</summary>
        public static string NewFolder()
        {
            string folder = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>Light that makes a full-scale sample in a 1 s shot.</summary>
        public const double Gain = 20;

        /// <summary>Linear light of the scene at (x, y) in colour c (0 red, 1 green, 2 blue).</summary>
        public static double Scene(int x, int y, int c)
        {
            double light = Math.Exp(6.0 * x / W - 3) * (((x / 10 + y / 10) % 2 == 0) ? 1.0 : 0.25);
            return light * (1.0 - 0.2 * c);
        }

        /// <summary>
        /// The scene shot at 1/den s, f/8, ISO 100 (kept in the EXIF buffer), moved right by shift
        /// pixels; a ghost is a dark object that only this shot caught; noise adds up to that much
        /// (of full scale) either way to each sample. Another size scales the scene to it.
        /// </summary>
        public static PhotoImage Photo(int den, int bps = 8, int shift = 0, Rectangle ghost = default(Rectangle), double noise = 0, int w = W, int h = H)
        {
            var photo = new PhotoImage(w, h, 3, bps);
            int stride = photo.RowStride, bytes = bps / 8;
            var buf = MemoryManager.AllocOptimal((long)stride * h * bytes, false);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < 3; c++)
                    {
                        double light = ghost.Contains(x, y) ? 0.005 : Scene((x - shift) * W / w, y * H / h, c);
                        double v = Math.Min(1.0, Math.Pow(light * Gain / den, 1 / 2.2));
                        if (noise > 0)
                            v = Math.Max(0, Math.Min(1, v + noise * (((x * 7919 + y * 104729 + c * 1299709 + den) * 2654435761L % 1000) / 500.0 - 1)));
                        long at = ((long)y * stride + x * 3 + 2 - c) * bytes;
                        if (bytes == 1)
                            buf.SetByte(at, (byte)(v * 255 + 0.5));
                        else
                        {
                            int s = (int)(v * 65535 + 0.5);
                            buf.SetByte(at, (byte)s);
                            buf.SetByte(at + 1, (byte)(s >> 8));
                        }
                    }
            photo.ImageBuffer = buf;
            photo.ExifBuffer = Exif(den, "TestCam 1", new DateTime(2021, 5, 4, 10, 20, 30));
            return photo;
        }

        /// <summary>The sample (0..255) that a shot at 1/den s holds at (x, y) in colour c.</summary>
        public static double Level(int x, int y, int c, int den)
        {
            return 255 * Math.Min(1.0, Math.Pow(Scene(x, y, c) * Gain / den, 1 / 2.2));
        }

        /// <summary>An EXIF buffer: 1/den s (none when den is 0), f/8, ISO 100, a model and a time.</summary>
        public static int[] Exif(int den, string model, DateTime taken)
        {
            var exif = new int[60];
            if (den > 0) { exif[0] = 1; exif[1] = den; }
            exif[2] = 8; exif[3] = 1; exif[5] = 100;
            PutAscii(exif, 23, 16, model);
            PutAscii(exif, 39, 5, taken.ToString("yyyy:MM:dd HH:mm:ss"));
            return exif;
        }

        private static void PutAscii(int[] dst, int at, int ints, string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s);
            for (int j = 0; j < b.Length && j < 4 * ints - 1; j++)
                dst[at + j / 4] |= b[j] << (8 * (j % 4));
        }

        /// <summary>The scene as a 32-bit HDR image (RGBE, rows of w*4 bytes), times scale.</summary>
        public static PhotoImage Hdr(double scale = 1.0)
        {
            var photo = new PhotoImage(W, H, 3, 32, EImageFormatType.HDR, EPhotoImageType.HDR);
            var buf = MemoryManager.AllocOptimal((long)W * H * 4, false);
            for (int y = 0; y < H; y++)
                for (int x = 0; x < W; x++)
                {
                    double r = Scene(x, y, 0) * scale, g = Scene(x, y, 1) * scale, b = Scene(x, y, 2) * scale;
                    double m = Math.Max(r, Math.Max(g, b));
                    int e = (int)Math.Ceiling(Math.Log(m, 2) + 1e-9);
                    double f = Math.Pow(2, 8 - e);
                    long at = ((long)y * W + x) * 4;
                    buf.SetByte(at, (byte)(r * f));
                    buf.SetByte(at + 1, (byte)(g * f));
                    buf.SetByte(at + 2, (byte)(b * f));
                    buf.SetByte(at + 3, (byte)(e + 128));
                }
            photo.ImageBuffer = buf;
            photo.SetHdrPixelDimensions();
            photo.SetHdrHistogram();
            return photo;
        }

        /// <summary>Linear light of an RGBE pixel, in R, G, B order.</summary>
        public static double[] HdrPixel(PhotoImage hdr, int x, int y)
        {
            long at = ((long)y * hdr.Width + x) * 4;
            int e = hdr.ImageBuffer.GetByte(at + 3);
            if (e == 0) return new double[3];
            double f = Math.Pow(2, e - 136);
            return new[] { (hdr.ImageBuffer.GetByte(at) + 0.5) * f, (hdr.ImageBuffer.GetByte(at + 1) + 0.5) * f, (hdr.ImageBuffer.GetByte(at + 2) + 0.5) * f };
        }

        /// <summary>An 8- or 16-bit sample of a photo with padded BGR rows, scaled to 0..255; c 0 is red.</summary>
        public static double Sample(PhotoImage photo, int x, int y, int c)
        {
            int bytes = photo.BitsPerSample / 8;
            long at = ((long)y * photo.RowStride + x * photo.SamplesPerPixel + (photo.SamplesPerPixel == 1 ? 0 : 2 - c)) * bytes;
            if (bytes == 1) return photo.ImageBuffer.GetByte(at);
            return (photo.ImageBuffer.GetByte(at) | photo.ImageBuffer.GetByte(at + 1) << 8) / 257.0;
        }

        /// <summary>Mean of a photo's samples, 0..255.</summary>
        public static double Mean(PhotoImage photo)
        {
            double sum = 0;
            for (int y = 0; y < photo.Height; y++)
                for (int x = 0; x < photo.Width; x++)
                    for (int c = 0; c < 3; c++) sum += Sample(photo, x, y, c);
            return sum / (3.0 * photo.Width * photo.Height);
        }

        public static string Save(PhotoImage photo, string file, EImageFormatType format)
        {
            photo.FileName = file;
            if (!photo.Save(format)) throw new IOException("could not save " + file);
            return file;
        }

        /// <summary>Bracketed shots of the scene saved as JPEGs, prefix1.jpg..., one per exposure.</summary>
        public static string[] Set(string folder, string prefix, int[] dens, int shift = 0, bool withExif = true, Rectangle[] ghosts = null,
                                   double noise = 0, int w = W, int h = H)
        {
            var files = new string[dens.Length];
            for (int i = 0; i < dens.Length; i++)
                using (var p = Photo(dens[i], 8, i * shift, ghosts == null ? Rectangle.Empty : ghosts[i], noise, w, h))
                {
                    if (!withExif) p.ExifBuffer = null;
                    files[i] = Save(p, Path.Combine(folder, prefix + (i + 1) + ".jpg"), EImageFormatType.JPEG);
                }
            return files;
        }

        /// <summary>
        /// Bracketed raws: the library's own DNGs of the scene, prefix1.dng..., their EXIF copied
        /// from a JPEG of the same shot, as results take it from their sources.
        /// </summary>
        public static string[] RawSet(string folder, string prefix, int[] dens)
        {
            var files = new string[dens.Length];
            for (int i = 0; i < dens.Length; i++)
                using (var shot = Photo(dens[i]))
                using (var raw = Photo(dens[i], 16))
                {
                    raw.SourceImageFileForMetaData = Save(shot, Path.Combine(folder, prefix + (i + 1) + "-exif.jpg"), EImageFormatType.JPEG);
                    files[i] = Save(raw, Path.Combine(folder, prefix + (i + 1) + ".dng"), EImageFormatType.DRDNG);
                }
            return files;
        }

        /// <summary>
        /// The scene at 1/den s as a Photoshop file (RGB, 8 or 16 bits, raw merged image), written
        /// byte by byte since the library reads PSD but does not write it.
        /// </summary>
        public static string WritePsd(string file, int den, int bps)
        {
            using (var s = new BinaryWriter(File.Create(file)))
            {
                Action<int> be16 = v => { s.Write((byte)(v >> 8)); s.Write((byte)v); };
                Action<int> be32 = v => { be16(v >> 16); be16(v & 0xFFFF); };
                s.Write(Encoding.ASCII.GetBytes("8BPS"));
                be16(1); s.Write(new byte[6]); be16(3); be32(H); be32(W); be16(bps); be16(3);
                be32(0); be32(0); be32(0);
                be16(0);
                for (int c = 0; c < 3; c++)
                    for (int y = 0; y < H; y++)
                        for (int x = 0; x < W; x++)
                        {
                            double v = Level(x, y, c, den) / 255;
                            if (bps == 8) s.Write((byte)(v * 255 + 0.5)); else be16((int)(v * 65535 + 0.5));
                        }
            }
            return file;
        }
    }
}
