// Stand-in for the native engine's HDR files and statistics: Radiance .hdr (flat or RLE scanlines)
// and OpenEXR (scanlines, uncompressed or ZIP), read into and written from RGBE buffers; luminance
// minimum/maximum/average, log histogram and its percentiles; quick display renderings.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        // ---- Radiance ----
        // Besides FORMAT and PRIMARIES, the stand-in writes the image's EXIF slots in an EXIF= header
        // line (slot 7 holding the colour space: 0 ProPhoto, 1 Adobe RGB, 2 sRGB, -1 none), which
        // GetRadianceMetadata reads back.

        /// <summary>Header variables of a Radiance file, its size and where its scanlines start.</summary>
        private static Dictionary<string, string> RadianceHeader(byte[] b, out int w, out int h, out int dataStart)
        {
            w = h = dataStart = 0;
            if (!StartsWith(b, 0, "#?")) throw new InvalidDataException("not a Radiance file");
            var vars = new Dictionary<string, string>();
            int p = 0;
            while (true)
            {
                int e = Array.IndexOf(b, (byte)'\n', p);
                if (e < 0) throw new InvalidDataException("Radiance header");
                string line = Encoding.ASCII.GetString(b, p, e - p).TrimEnd('\r');
                p = e + 1;
                int eq = line.IndexOf('=');
                if (line.Length == 0)
                {
                    e = Array.IndexOf(b, (byte)'\n', p);
                    string[] r = Encoding.ASCII.GetString(b, p, e - p).Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                    // Only the top-to-bottom, left-to-right orientation is accepted. The Radiance
                    // format also allows the other seven resolution strings (such as +Y or -X
                    // first), and those files throw here, so every public reader returns -1 for
                    // them.
                    if (r.Length != 4 || r[0] != "-Y" || r[2] != "+X") throw new NotSupportedException("Radiance orientation");
                    h = int.Parse(r[1], CultureInfo.InvariantCulture);
                    w = int.Parse(r[3], CultureInfo.InvariantCulture);
                    dataStart = e + 1;
                    string f;
                    if (vars.TryGetValue("FORMAT", out f) && f != "32-bit_rle_rgbe") throw new NotSupportedException("Radiance format " + f);
                    return vars;
                }
                // Header variables are only collected. EXPOSURE, which the Radiance format defines
                // as a factor already applied to the stored pixels, is never divided out by any
                // reader here. COLORCORR is likewise ignored, so pixels come back exactly as
                // stored.
                if (eq > 0) vars[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        private static void RadianceScanlines(byte[] b, int p, int w, int h, byte* dst)
        {
            for (long y = 0; y < h; y++)
            {
                byte* d = dst + y * w * 4;
                // A scanline without the new-style 2, 2, width marker is copied as flat RGBE. The
                // older Radiance run encoding, in which a pixel of 1, 1, 1 repeats the previous
                // pixel, is therefore taken as literal pixels and not expanded.
                if (w >= 8 && w < 32768 && p + 4 <= b.Length && b[p] == 2 && b[p + 1] == 2 && BE16(b, p + 2) == w)
                {
                    p += 4;
                    for (int c = 0; c < 4; c++)
                        for (int x = 0; x < w;)
                        {
                            int n = b[p++];
                            if (n > 128)
                            {
                                byte v = b[p++];
                                for (n -= 128; n > 0 && x < w; n--) d[4 * x++ + c] = v;
                            }
                            else
                                for (; n > 0 && x < w; n--) d[4 * x++ + c] = b[p++];
                        }
                }
                else
                    for (int i = 0; i < w * 4; i++) d[i] = b[p++];
            }
        }

        /// <summary>Fills info ([0] width, [1] height) and rgbw[0..7] with the PRIMARIES; returns 32.</summary>
        public static int GetRgbeInfo(string fileName, float[] rgbw, int[] info)
        {
            try
            {
                int w, h, start;
                var vars = RadianceHeader(File.ReadAllBytes(fileName), out w, out h, out start);
                info[0] = w;
                info[1] = h;
                string prim;
                if (vars.TryGetValue("PRIMARIES", out prim))
                {
                    string[] v = prim.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < Math.Min(8, v.Length); i++) rgbw[i] = float.Parse(v[i], CultureInfo.InvariantCulture);
                }
                return 32;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static int GetRadianceMetadata(string fileName, int[] exif)
        {
            try
            {
                int w, h, start;
                var vars = RadianceHeader(File.ReadAllBytes(fileName), out w, out h, out start);
                string v;
                exif[7] = -1;
                if (vars.TryGetValue("EXIF", out v))
                {
                    string[] s = v.Split(' ');
                    for (int i = 0; i < Math.Min(s.Length, exif.Length); i++) exif[i] = int.Parse(s[i], CultureInfo.InvariantCulture);
                }
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static int ReadRadianceFileWithLoadingInMem(string fileName, int[] size, PBuffer buf)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                int w, h, start;
                RadianceHeader(b, out w, out h, out start);
                RadianceScanlines(b, start, Math.Min(w, size[0]), Math.Min(h, size[1]), Ptr(buf));
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Reads a Radiance file downsized to outW x outH RGBE pixels.</summary>
        public static int Read_Preview_RGBE(int w, int h, int outW, int outH, string fileName, PBuffer buf)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName), full = new byte[(long)w * h * 4];
                int fw, fh, start;
                RadianceHeader(b, out fw, out fh, out start);
                fixed (byte* p = full)
                {
                    RadianceScanlines(b, start, w, h, p);
                    Resample(w, h, (long)w * 4, outW, outH, (long)outW * 4, 3, 32, 32, p, Ptr(buf));
                }
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Writes an RGBE buffer as a Radiance file (RLE scanlines) with primaries, profile and EXIF.</summary>
        public static int WriteRgbe(string fileName, int w, int h, int[] exif, float[] rgbw, byte[] profileName, PBuffer buf)
        {
            try
            {
                var head = new StringBuilder("#?RADIANCE\n# Made by the DorveDex engine stand-in\nFORMAT=32-bit_rle_rgbe\n");
                if (rgbw != null && rgbw.Length >= 8 && rgbw[0] > 0)
                {
                    head.Append("PRIMARIES=");
                    for (int i = 0; i < 8; i++) head.Append(i > 0 ? " " : "").Append(rgbw[i].ToString("R", CultureInfo.InvariantCulture));
                    head.Append('\n');
                }
                if (exif != null && exif.Length >= 60)
                {
                    int[] e = (int[])exif.Clone();
                    for (int i = 16; i <= 22; i++) e[i] = 0;
                    string name = Encoding.ASCII.GetString(profileName ?? new byte[0]).TrimEnd('\0').Replace(" ", "").ToLowerInvariant();
                    e[7] = name.Contains("srgb") ? 2 : name.Contains("adobe") ? 1 : name.Contains("prophoto") ? 0 : -1;
                    head.Append("EXIF=").Append(string.Join(" ", Array.ConvertAll(e, v => v.ToString(CultureInfo.InvariantCulture)))).Append('\n');
                }
                head.AppendFormat("\n-Y {0} +X {1}\n", h, w);
                byte* src = Ptr(buf);
                using (var f = new BufferedStream(new FileStream(fileName, FileMode.Create, FileAccess.Write), 1 << 20))
                {
                    byte[] hb = Encoding.ASCII.GetBytes(head.ToString());
                    f.Write(hb, 0, hb.Length);
                    byte[] comp = new byte[w];
                    for (long y = 0; y < h; y++)
                    {
                        byte* row = src + y * w * 4;
                        if (w < 8 || w >= 32768)
                        {
                            for (int i = 0; i < w * 4; i++) f.WriteByte(row[i]);
                            continue;
                        }
                        f.Write(new byte[] { 2, 2, (byte)(w >> 8), (byte)w }, 0, 4);
                        for (int c = 0; c < 4; c++)
                        {
                            for (int x = 0; x < w; x++) comp[x] = row[4 * x + c];
                            WriteRleComponent(f, comp, w);
                        }
                    }
                }
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>One component of a scanline: runs of 3 or more as (128 + n, value), the rest as literals.</summary>
        private static void WriteRleComponent(Stream f, byte[] v, int w)
        {
            int x = 0;
            while (x < w)
            {
                int run = 1;
                while (x + run < w && run < 127 && v[x + run] == v[x]) run++;
                if (run >= 3)
                {
                    f.WriteByte((byte)(128 + run));
                    f.WriteByte(v[x]);
                    x += run;
                    continue;
                }
                int lit = 0;
                while (x + lit < w && lit < 128 && !(x + lit + 2 < w && v[x + lit] == v[x + lit + 1] && v[x + lit] == v[x + lit + 2])) lit++;
                f.WriteByte((byte)lit);
                f.Write(v, x, lit);
                x += lit;
            }
        }

        // ---- OpenEXR ----
        // Scanline files; compression NONE, ZIPS or ZIP; channels R, G and B as HALF, FLOAT or UINT.
        // The stand-in writes FLOAT channels, ZIP-compressed when the callers ask for compression (4)
        // and uncompressed otherwise (3).

        private sealed class ExrHeader
        {
            internal int X0, Y0, W, H, Compression, DataStart;
            internal readonly List<string> Names = new List<string>();
            internal readonly List<int> Types = new List<int>();
        }

        private static ExrHeader ReadExrHeader(byte[] b)
        {
            if (BitConverter.ToInt32(b, 0) != 20000630) throw new InvalidDataException("not an OpenEXR file");
            // In the OpenEXR version field, these bits mark single-part tiled files, long
            // attribute names, deep (non-image) data and multi-part files. Any of them makes
            // GetExrInfo and ReadExrFile return -1, although the format itself allows all four.
            if ((b[5] & 0x1E) != 0) throw new NotSupportedException("tiled or multi-part OpenEXR");
            var hd = new ExrHeader();
            int p = 8;
            while (b[p] != 0)
            {
                string name = CString(b, ref p), type = CString(b, ref p);
                int size = BitConverter.ToInt32(b, p), v = p + 4;
                p = v + size;
                if (name == "channels")
                    while (b[v] != 0)
                    {
                        hd.Names.Add(CString(b, ref v));
                        hd.Types.Add(BitConverter.ToInt32(b, v));
                        // The 16 skipped bytes include each channel's x and y sampling. Every
                        // channel is then taken to hold w values per line, which the OpenEXR
                        // format does not require when a sampling factor is above 1.
                        v += 16;
                    }
                else if (name == "compression") hd.Compression = b[v];
                else if (name == "dataWindow")
                {
                    hd.X0 = BitConverter.ToInt32(b, v);
                    hd.Y0 = BitConverter.ToInt32(b, v + 4);
                    hd.W = BitConverter.ToInt32(b, v + 8) - hd.X0 + 1;
                    hd.H = BitConverter.ToInt32(b, v + 12) - hd.Y0 + 1;
                }
            }
            // Of the OpenEXR compressions, only NONE (0), ZIPS (2) and ZIP (3) are decoded. RLE,
            // PIZ, PXR24, B44 and DWA files throw here, so even GetExrInfo, which needs only the
            // size, returns -1 for them.
            if (hd.Compression != 0 && hd.Compression != 2 && hd.Compression != 3) throw new NotSupportedException("OpenEXR compression");
            hd.DataStart = p + 1;
            return hd;
        }

        private static string CString(byte[] b, ref int p)
        {
            int e = Array.IndexOf(b, (byte)0, p);
            string s = Encoding.ASCII.GetString(b, p, e - p);
            p = e + 1;
            return s;
        }

        public static int GetExrInfo(string fileName, int[] info)
        {
            try
            {
                ExrHeader hd = ReadExrHeader(File.ReadAllBytes(fileName));
                info[0] = hd.W;
                info[1] = hd.H;
                return 32;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Reads an OpenEXR file into RGBE and gives its minimum, maximum and average luminance.</summary>
        public static int ReadExrFile(string fileName, float[] minMaxAvg, PBuffer buf)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                ExrHeader hd = ReadExrHeader(b);
                int lines = hd.Compression == 3 ? 16 : 1, w = hd.W, chunks = (hd.H + lines - 1) / lines;
                int[] size = new int[hd.Names.Count], at = new int[hd.Names.Count];
                int line = 0;
                for (int c = 0; c < size.Length; c++)
                {
                    size[c] = hd.Types[c] == 1 ? 2 : 4;
                    at[c] = line;
                    line += w * size[c];
                }
                int[] rgb = { hd.Names.IndexOf("R"), hd.Names.IndexOf("G"), hd.Names.IndexOf("B") };
                float[] v = new float[3];
                byte* dst = Ptr(buf);
                for (int k = 0; k < chunks; k++)
                {
                    int p = (int)BitConverter.ToInt64(b, hd.DataStart + 8 * k);
                    int y0 = BitConverter.ToInt32(b, p) - hd.Y0, len = BitConverter.ToInt32(b, p + 4), n = Math.Min(lines, hd.H - y0);
                    byte[] data = new byte[line * n];
                    if (len < data.Length) Unzip(b, p + 8, len, data);
                    else Array.Copy(b, p + 8, data, 0, data.Length);
                    for (int r = 0; r < n; r++)
                        for (int x = 0; x < w; x++)
                        {
                            for (int c = 0; c < 3; c++)
                            {
                                // A missing colour channel borrows the highest-indexed one that is
                                // present. A file with none of R, G and B, such as an OpenEXR
                                // luminance/chroma image with Y, RY and BY channels, comes out
                                // black instead of being converted.
                                int ch = rgb[c] >= 0 ? rgb[c] : Math.Max(rgb[0], Math.Max(rgb[1], rgb[2]));
                                if (ch < 0) { v[c] = 0; continue; }
                                int q = r * line + at[ch] + x * size[ch];
                                v[c] = hd.Types[ch] == 1 ? HalfToFloat(BitConverter.ToUInt16(data, q))
                                    : hd.Types[ch] == 2 ? BitConverter.ToSingle(data, q) : BitConverter.ToUInt32(data, q);
                            }
                            FloatToRgbe(v[0], v[1], v[2], dst + ((long)(y0 + r) * w + x) * 4);
                        }
                }
                GetHdrMinMax(w, hd.H, buf, 0, minMaxAvg);
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>zlib data, then the OpenEXR predictor and byte interleaving undone.</summary>
        private static void Unzip(byte[] b, int p, int len, byte[] data)
        {
            byte[] t = new byte[data.Length];
            using (var z = new DeflateStream(new MemoryStream(b, p + 2, len - 2), CompressionMode.Decompress))
                for (int n = 0, r; n < t.Length && (r = z.Read(t, n, t.Length - n)) > 0; n += r) { }
            for (int i = 1; i < t.Length; i++) t[i] = (byte)(t[i - 1] + t[i] - 128);
            int half = (t.Length + 1) / 2;
            for (int i = 0; i < t.Length; i++) data[i] = i % 2 == 0 ? t[i / 2] : t[half + i / 2];
        }

        private static byte[] Zip(byte[] data)
        {
            int n = data.Length, half = (n + 1) / 2;
            byte[] t = new byte[n];
            for (int i = 0; i < n; i++) t[i % 2 == 0 ? i / 2 : half + i / 2] = data[i];
            for (int i = n - 1; i > 0; i--) t[i] = (byte)(t[i] - t[i - 1] + 128);
            var ms = new MemoryStream();
            ms.WriteByte(0x78);
            ms.WriteByte(0x9C);
            using (var z = new DeflateStream(ms, CompressionMode.Compress, true)) z.Write(t, 0, n);
            uint a = 1, s = 0;
            foreach (byte x in t)
            {
                a = (a + x) % 65521;
                s = (s + a) % 65521;
            }
            uint adler = s << 16 | a;
            for (int i = 3; i >= 0; i--) ms.WriteByte((byte)(adler >> (8 * i)));
            return ms.ToArray();
        }

        private static void ExrAttribute(BinaryWriter o, string name, string type, byte[] value)
        {
            o.Write(Encoding.ASCII.GetBytes(name + "\0" + type + "\0"));
            o.Write(value.Length);
            o.Write(value);
        }

        /// <summary>Writes an RGBE buffer as OpenEXR with FLOAT channels; compression 4 gives ZIP, 3 none.</summary>
        public static int WriteExr(string fileName, int w, int h, int compression, PBuffer buf)
        {
            try
            {
                bool zip = compression >= 4;
                int lines = zip ? 16 : 1, chunks = (h + lines - 1) / lines, line = w * 12;
                var hm = new MemoryStream();
                var o = new BinaryWriter(hm);
                o.Write(20000630);
                o.Write(2);
                var ch = new MemoryStream();
                foreach (string c in new[] { "B", "G", "R" })
                {
                    ch.Write(Encoding.ASCII.GetBytes(c + "\0"), 0, 2);
                    ch.Write(new byte[] { 2, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0 }, 0, 16);
                }
                ch.WriteByte(0);
                ExrAttribute(o, "channels", "chlist", ch.ToArray());
                ExrAttribute(o, "compression", "compression", new[] { (byte)(zip ? 3 : 0) });
                byte[] box = new byte[16];
                Put(box, 8, w - 1, 4);
                Put(box, 12, h - 1, 4);
                ExrAttribute(o, "dataWindow", "box2i", box);
                ExrAttribute(o, "displayWindow", "box2i", box);
                ExrAttribute(o, "lineOrder", "lineOrder", new byte[1]);
                ExrAttribute(o, "pixelAspectRatio", "float", BitConverter.GetBytes(1f));
                ExrAttribute(o, "screenWindowCenter", "v2f", new byte[8]);
                ExrAttribute(o, "screenWindowWidth", "float", BitConverter.GetBytes(1f));
                o.Write((byte)0);
                long tableAt = hm.Length, pos = tableAt + 8L * chunks;
                var table = new long[chunks];
                byte* src = Ptr(buf);
                float r, g, bl;
                using (var f = new BufferedStream(new FileStream(fileName, FileMode.Create, FileAccess.Write), 1 << 20))
                {
                    f.Write(hm.ToArray(), 0, (int)tableAt);
                    f.Write(new byte[8L * chunks], 0, 8 * chunks);
                    for (int k = 0; k < chunks; k++)
                    {
                        int n = Math.Min(lines, h - k * lines);
                        byte[] data = new byte[line * n];
                        fixed (byte* d = data)
                            for (int y = 0; y < n; y++)
                                for (int x = 0; x < w; x++)
                                {
                                    RgbeToFloat(src + ((long)(k * lines + y) * w + x) * 4, out r, out g, out bl);
                                    float* q = (float*)(d + y * line);
                                    q[x] = bl;
                                    q[w + x] = g;
                                    q[2 * w + x] = r;
                                }
                        byte[] packed = zip ? Zip(data) : data;
                        if (packed.Length >= data.Length) packed = data;
                        table[k] = pos;
                        f.Write(BitConverter.GetBytes(k * lines), 0, 4);
                        f.Write(BitConverter.GetBytes(packed.Length), 0, 4);
                        f.Write(packed, 0, packed.Length);
                        pos += 8 + packed.Length;
                    }
                    f.Seek(tableAt, SeekOrigin.Begin);
                    foreach (long t in table) f.Write(BitConverter.GetBytes(t), 0, 8);
                }
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        // ---- Statistics ----
        // PixelDimensions are luminances (0.2126 R + 0.7152 G + 0.0722 B): the smallest positive one,
        // the largest one and the average.

        private static float RgbeLuma(byte* p)
        {
            float r, g, b;
            RgbeToFloat(p, out r, out g, out b);
            return ImgOps.Lum(r, g, b);
        }

        public static int GetHdrMinMax(int w, int h, PBuffer buf, long offset, float[] minMaxAvg)
        {
            byte* p = Ptr(buf, offset);
            float min = float.MaxValue, max = 0;
            double sum = 0;
            long n = (long)w * h;
            for (long i = 0; i < n; i++)
            {
                float l = RgbeLuma(p + 4 * i);
                if (l > 0 && l < min) min = l;
                if (l > max) max = l;
                sum += l;
            }
            minMaxAvg[0] = min == float.MaxValue ? 0 : min;
            minMaxAvg[1] = max;
            minMaxAvg[2] = n > 0 ? (float)(sum / n) : 0;
            return 0;
        }

        /// <summary>Histogram of log2 luminance, from pixDim[0] (bin 0) to pixDim[1] (the last bin); black goes to bin 0.</summary>
        public static int GetHdrHistogram(int w, int h, PBuffer buf, float[] pixDim, int[] histo)
        {
            byte* p = Ptr(buf);
            int bins = histo.Length;
            double lo = Math.Log(Math.Max(pixDim[0], 1e-30f), 2), span = Math.Log(Math.Max(pixDim[1], 1e-30f), 2) - lo;
            Array.Clear(histo, 0, bins);
            for (long i = 0; i < (long)w * h; i++)
            {
                float l = RgbeLuma(p + 4 * i);
                int k = l <= 0 || span <= 0 ? 0 : (int)((Math.Log(l, 2) - lo) / span * bins);
                histo[Math.Max(0, Math.Min(bins - 1, k))]++;
            }
            return 0;
        }

        /// <summary>
        /// From the histogram: [0..2] the maximum, [3..5] the minimum, [6] the 0.2% and [8] the 99.5%
        /// luminance, [7] the average, [9] the dynamic range (their ratio), [10] that range in EV.
        /// </summary>
        public static int GetInfoHdrHisto(float[] pixDim, int bps, int[] histo, float[] info)
        {
            double lo = Math.Log(Math.Max(pixDim[0], 1e-30f), 2), span = Math.Log(Math.Max(pixDim[1], 1e-30f), 2) - lo;
            long total = 0;
            foreach (int c in histo) total += c;
            float low = Percentile(histo, total, 0.002, lo, span), high = Percentile(histo, total, 0.995, lo, span);
            info[0] = info[1] = info[2] = pixDim[1];
            info[3] = info[4] = info[5] = pixDim[0];
            info[6] = low;
            info[7] = pixDim[2];
            info[8] = high;
            info[9] = low > 0 ? Math.Max(1f, high / low) : 1f;
            info[10] = (float)Math.Log(info[9], 2);
            return 0;
        }

        private static float Percentile(int[] histo, long total, double fraction, double lo, double span)
        {
            long sum = 0;
            int k = 0;
            while (k < histo.Length - 1 && (sum += histo[k]) < total * fraction) k++;
            return (float)Math.Pow(2, lo + (k + 0.5) / histo.Length * span);
        }

        // ---- Display renderings ----

        /// <summary>lut[e] = 2^(e - 128 + exponent), the factor of an RGBE mantissa (lut[0] = 0).</summary>
        public static int exp_lut(float[] lut, int exponent)
        {
            for (int i = 0; i < lut.Length; i++) lut[i] = i == 0 ? 0 : (float)Math.Pow(2, i - 128 + exponent);
            return 1;
        }

        /// <summary>A display value: scaled, compressed by v / (1 + v), gamma 2.2.</summary>
        private static byte DisplayValue(float v, float k)
        {
            v *= k;
            v = v > 0 ? v / (1 + v) : 0;
            return (byte)(Math.Pow(v, 1 / 2.2) * 255 + 0.5);
        }

        /// <summary>8-bit BGR rendering (rows of rowStride bytes) of an RGBE image whose average luminance is average.</summary>
        public static int ReproduceRgbe(int w, int h, int rowStride, float average, PBuffer bufIn, PBuffer bufOut)
        {
            float k = average > 0 ? 0.18f / average : 1f, r, g, b;
            byte* src = Ptr(bufIn), dst = Ptr(bufOut);
            for (long y = 0; y < h; y++)
                for (long x = 0; x < w; x++)
                {
                    RgbeToFloat(src + (y * w + x) * 4, out r, out g, out b);
                    byte* d = dst + y * rowStride + x * 3;
                    d[0] = DisplayValue(b, k);
                    d[1] = DisplayValue(g, k);
                    d[2] = DisplayValue(r, k);
                }
            return 1;
        }

        /// <summary>8-bit BGR rendering of an RGBE image (mantissas scaled by expLut), rows of w*3 + pad bytes.</summary>
        public static int applyGammaToHDR(int w, int h, float[] expLut, int pad, PBuffer bufIn, PBuffer bufOut)
        {
            byte* src = Ptr(bufIn), dst = Ptr(bufOut);
            long n = (long)w * h;
            double sum = 0;
            for (long i = 0; i < n; i++)
            {
                byte* p = src + 4 * i;
                sum += expLut[p[3]] * (0.2126 * p[0] + 0.7152 * p[1] + 0.0722 * p[2]);
            }
            float k = sum > 0 ? (float)(0.18 * n / sum) : 1f;
            for (long y = 0; y < h; y++)
                for (long x = 0; x < w; x++)
                {
                    byte* p = src + (y * w + x) * 4, d = dst + y * (w * 3 + pad) + x * 3;
                    float f = expLut[p[3]];
                    d[0] = DisplayValue(p[2] * f, k);
                    d[1] = DisplayValue(p[1] * f, k);
                    d[2] = DisplayValue(p[0] * f, k);
                }
            return 1;
        }
    }
}
