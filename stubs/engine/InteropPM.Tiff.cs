// Stand-in for the native engine's TIFF and DNG code: a plain reader of TIFF structures (TIFF and DNG
// files, and the EXIF blocks of JPEG and PSD files; strips stored plain, LZW or PackBits) and a
// writer of uncompressed little-endian TIFF, DNG and EXIF blocks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        /// <summary>A TIFF structure read from bytes that start at Base (0 for a TIFF file).</summary>
        private sealed class Tif
        {
            internal readonly byte[] B;
            internal readonly int Base;
            internal readonly bool LE;
            private static readonly int[] TypeSize = { 0, 1, 1, 2, 4, 8, 1, 1, 2, 4, 8, 4, 8 };

            private Tif(byte[] b, int start, bool le)
            {
                B = b;
                Base = start;
                LE = le;
            }

            internal static Tif Open(byte[] b, int start)
            {
                if (b == null || start < 0 || b.Length < start + 8) return null;
                if (b[start] == 'I' && b[start + 1] == 'I' && b[start + 2] == 42 && b[start + 3] == 0) return new Tif(b, start, true);
                if (b[start] == 'M' && b[start + 1] == 'M' && b[start + 2] == 0 && b[start + 3] == 42) return new Tif(b, start, false);
                return null;
            }

            internal int U16(long p) { return LE ? B[p] | B[p + 1] << 8 : B[p] << 8 | B[p + 1]; }

            internal long U32(long p) { return LE ? (uint)(U16(p) | U16(p + 2) << 16) : (uint)(U16(p) << 16 | U16(p + 2)); }

            /// <summary>The entries of the directory at offset: tag to position of its 12-byte entry.</summary>
            internal Dictionary<int, long> Ifd(long offset)
            {
                long p = Base + offset;
                if (offset <= 0 || p + 2 > B.Length) return null;
                var d = new Dictionary<int, long>();
                int n = U16(p);
                for (int i = 0; i < n && p + 14 + 12 * i <= B.Length; i++) d[U16(p + 2 + 12 * i)] = p + 2 + 12 * i;
                return d;
            }

            internal long FirstOffset { get { return U32(Base + 4); } }

            internal long NextOffset(long offset)
            {
                long p = Base + offset;
                return U32(p + 2 + 12 * U16(p));
            }

            internal int Count(long e) { return (int)U32(e + 4); }

            internal long ValuePos(long e)
            {
                int t = U16(e + 2);
                long n = (long)Count(e) * (t < TypeSize.Length ? TypeSize[t] : 1);
                return n <= 4 ? e + 8 : Base + U32(e + 8);
            }

            internal bool Has(Dictionary<int, long> d, int tag) { return d != null && d.ContainsKey(tag); }

            /// <summary>Value i of an integer tag (a rational gives its whole part).</summary>
            internal long Num(Dictionary<int, long> d, int tag, int i = 0, long def = 0)
            {
                long e;
                if (d == null || !d.TryGetValue(tag, out e) || i >= Count(e)) return def;
                long p = ValuePos(e);
                switch (U16(e + 2))
                {
                    case 1: case 7: return B[p + i];
                    case 3: return U16(p + 2 * i);
                    case 4: return U32(p + 4 * i);
                    case 5: long den = U32(p + 8 * i + 4); return den == 0 ? 0 : U32(p + 8 * i) / den;
                    default: return def;
                }
            }

            internal bool Rational(Dictionary<int, long> d, int tag, out long num, out long den)
            {
                long e;
                num = den = 0;
                if (d == null || !d.TryGetValue(tag, out e) || (U16(e + 2) != 5 && U16(e + 2) != 10)) return false;
                num = U32(ValuePos(e));
                den = U32(ValuePos(e) + 4);
                return true;
            }

            internal string Str(Dictionary<int, long> d, int tag)
            {
                long e;
                if (d == null || !d.TryGetValue(tag, out e)) return "";
                long p = ValuePos(e);
                int n = 0;
                while (n < Count(e) && B[p + n] != 0) n++;
                return Encoding.ASCII.GetString(B, (int)p, n).Trim();
            }

            /// <summary>Position and length in bytes of a tag's value, or false.</summary>
            internal bool Blob(Dictionary<int, long> d, int tag, out int pos, out int len)
            {
                long e;
                pos = len = 0;
                if (d == null || !d.TryGetValue(tag, out e)) return false;
                int t = U16(e + 2);
                pos = (int)ValuePos(e);
                len = Count(e) * (t < TypeSize.Length ? TypeSize[t] : 1);
                return true;
            }

            internal Dictionary<int, long> Sub(Dictionary<int, long> d, int tag)
            {
                return Has(d, tag) ? Ifd(Num(d, tag)) : null;
            }
        }

        /// <summary>
        /// Samples of the image of directory d, rows packed at w*spp samples, in the machine's byte
        /// order, with the horizontal predictor undone.
        /// </summary>
        private static byte[] TifPixels(Tif t, Dictionary<int, long> d, out int w, out int h, out int spp, out int bps)
        {
            w = (int)t.Num(d, 256);
            h = (int)t.Num(d, 257);
            spp = (int)t.Num(d, 277, 0, 1);
            bps = (int)t.Num(d, 258, 0, 1);
            int comp = (int)t.Num(d, 259, 0, 1), pred = (int)t.Num(d, 317, 0, 1);
            if (t.Num(d, 284, 0, 1) != 1 || t.Has(d, 322) || !t.Has(d, 273) || (bps != 8 && bps != 16 && bps != 32))
                throw new NotSupportedException("TIFF layout");
            int bytes = bps >> 3;
            long row = (long)w * spp * bytes;
            byte[] img = new byte[row * h];
            long rowsPerStrip = Math.Min(h, t.Num(d, 278, 0, h)), pos = 0;
            int strips = t.Count(d[273]);
            for (int s = 0; s < strips && pos < img.Length; s++)
            {
                long off = t.Base + t.Num(d, 273, s), len = t.Num(d, 279, s);
                int want = (int)Math.Min(img.Length - pos, row * rowsPerStrip);
                if (comp == 1) Array.Copy(t.B, off, img, pos, Math.Min(want, Math.Min(len, t.B.Length - off)));
                else if (comp == 5) Lzw(t.B, (int)off, (int)Math.Min(len, t.B.Length - off), img, pos, want);
                else if (comp == 32773) PackBits(t.B, (int)off, (int)Math.Min(len, t.B.Length - off), img, pos, want);
                else throw new NotSupportedException("TIFF compression " + comp);
                pos += want;
            }
            if (bytes > 1 && !t.LE)
                for (long i = 0; i < img.Length; i += bytes) Array.Reverse(img, (int)i, bytes);
            if (pred == 2 && comp == 5)
                fixed (byte* p = img)
                    for (long y = 0; y < h; y++)
                        for (int i = spp; i < w * spp; i++)
                        {
                            if (bytes == 1) p[y * row + i] += p[y * row + i - spp];
                            else if (bytes == 2) ((ushort*)(p + y * row))[i] += ((ushort*)(p + y * row))[i - spp];
                        }
            return img;
        }

        /// <summary>TIFF LZW (codes most significant bit first, the code width grows one code early).</summary>
        private static void Lzw(byte[] s, int off, int len, byte[] d, long start, int want)
        {
            int[] pos = new int[4096], ln = new int[4096];
            int next = 258, width = 9, prevPos = 0, prevLen = 0, nbits = 0, ip = off, end = off + len;
            bool havePrev = false;
            long acc = 0, o = 0;
            while (o < want)
            {
                while (nbits < width)
                {
                    acc = acc << 8 | (ip < end ? s[ip] : (byte)0);
                    ip++;
                    nbits += 8;
                }
                if (ip > end + 2) break;
                int code = (int)(acc >> (nbits - width)) & ((1 << width) - 1);
                nbits -= width;
                if (code == 257) break;
                if (code == 256)
                {
                    next = 258;
                    width = 9;
                    havePrev = false;
                    continue;
                }
                int p, n;
                if (code < 256) { d[start + o] = (byte)code; p = (int)o; n = 1; }
                else if (code < next) { p = pos[code]; n = ln[code]; }
                else { p = prevPos; n = prevLen + 1; }
                for (int i = 0; i < n && o + i < want; i++) d[start + o + i] = d[start + p + i];
                if (havePrev && next < 4096)
                {
                    pos[next] = prevPos;
                    ln[next] = prevLen + 1;
                    next++;
                }
                havePrev = true;
                prevPos = (int)o;
                prevLen = n;
                o += n;
                width = next >= 2047 ? 12 : next >= 1023 ? 11 : next >= 511 ? 10 : 9;
            }
        }

        private static void PackBits(byte[] s, int off, int len, byte[] d, long start, int want)
        {
            int ip = off, end = off + len;
            long o = 0;
            while (o < want && ip < end)
            {
                int n = (sbyte)s[ip++];
                if (n >= 0)
                    for (int i = 0; i <= n && ip < end; i++, ip++) { if (o < want) d[start + o] = s[ip]; o++; }
                else if (n != -128)
                {
                    for (int i = 0; i < 1 - n; i++) { if (o < want) d[start + o] = s[ip]; o++; }
                    ip++;
                }
            }
        }

        private static Tif OpenTiffFile(string fileName, out Dictionary<int, long> d, int dir = 0)
        {
            Tif t = Tif.Open(File.ReadAllBytes(fileName), 0);
            if (t == null) throw new InvalidDataException("not a TIFF file");
            long off = t.FirstOffset;
            for (int i = 0; i < dir && off > 0; i++) off = t.NextOffset(off);
            d = t.Ifd(off);
            if (d == null) throw new InvalidDataException("no such TIFF directory");
            return t;
        }

        /// <summary>
        /// Fills info ([0] width, [1] height, [2] samples, [3] bits, [4]/[5] dpi, [6] ICC length,
        /// [7] compression, [10] orientation, [12] sample format) and returns the bits per sample.
        /// </summary>
        public static int GetTiffInfo(string fileName, int dir, int[] info)
        {
            try
            {
                Dictionary<int, long> d;
                Tif t = OpenTiffFile(fileName, out d, dir);
                int pos, len;
                info[0] = (int)t.Num(d, 256);
                info[1] = (int)t.Num(d, 257);
                info[2] = (int)t.Num(d, 277, 0, 1);
                info[3] = (int)t.Num(d, 258, 0, 1);
                double cm = t.Num(d, 296, 0, 2) == 3 ? 2.54 : 1.0;
                info[4] = (int)(t.Num(d, 282, 0, 72) * cm + 0.5);
                info[5] = (int)(t.Num(d, 283, 0, 72) * cm + 0.5);
                info[6] = t.Blob(d, 34675, out pos, out len) ? len : 0;
                info[7] = (int)t.Num(d, 259, 0, 1);
                info[10] = (int)t.Num(d, 274, 0, 1);
                info[12] = (int)t.Num(d, 339, 0, 1);
                return info[3];
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Fills offsets with [0] width, [1] height, [2] samples, [3] bits of a floating-point TIFF.</summary>
        public static int GetTiffInfoMac(string fileName, int[] offsets)
        {
            int[] info = new int[72];
            int r = GetTiffInfo(fileName, 0, info);
            Array.Copy(info, offsets, Math.Min(4, offsets.Length));
            return r;
        }

        public static int GetTiffIccProfile(string fileName, int dir, byte* profile)
        {
            try
            {
                Dictionary<int, long> d;
                Tif t = OpenTiffFile(fileName, out d, dir);
                int pos, len;
                if (!t.Blob(d, 34675, out pos, out len)) return 0;
                for (int i = 0; i < len; i++) profile[i] = t.B[pos + i];
                return len;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Writes decoded samples (packed rows of fileSpp samples) as spp samples per pixel at the given
        /// depth: gray is repeated into RGB, bgr swaps the first and third, whiteIsZero inverts.
        /// </summary>
        private static void PutPixels(byte[] img, int w, int h, int fileSpp, int fileBps, bool whiteIsZero,
            int spp, int bits, long rowBytes, bool bgr, byte* dst)
        {
            fixed (byte* src = img)
                for (long y = 0; y < h; y++)
                {
                    byte* s = src + y * w * fileSpp * (fileBps >> 3), o = dst + y * rowBytes;
                    for (int x = 0; x < w; x++)
                        for (int c = 0; c < spp; c++)
                        {
                            int k = fileSpp < 3 ? 0 : (bgr && c < 3 ? 2 - c : c);
                            float v = ReadSample(s, x * fileSpp + Math.Min(k, fileSpp - 1), fileBps);
                            WriteSample(o, x * spp + c, bits, whiteIsZero ? 1f - v : v);
                        }
                }
        }

        private static int ReadTiff(string fileName, int dir, int w, int h, int spp, int bits, long rowBytes, bool bgr, PBuffer buf, long offset)
        {
            try
            {
                Dictionary<int, long> d;
                Tif t = OpenTiffFile(fileName, out d, dir);
                int fw, fh, fspp, fbps;
                byte[] img = TifPixels(t, d, out fw, out fh, out fspp, out fbps);
                if (fbps == 32) return -2;
                PutPixels(img, Math.Min(w, fw), Math.Min(h, fh), fspp, fbps, t.Num(d, 262, 0, 2) == 0, spp, bits, rowBytes, bgr, Ptr(buf, offset));
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Reads an 8- or 16-bit TIFF as RGB rows packed at w*spp samples.</summary>
        public static int ReadTiffFile(string fileName, int dir, int w, int h, int spp, int bits, PBuffer buf, long offset)
        {
            return ReadTiff(fileName, dir, w, h, spp, bits, (long)w * spp * (bits >> 3), false, buf, offset);
        }

        /// <summary>Reads an 8- or 16-bit TIFF as BGR rows of rowStride samples.</summary>
        public static int ReadTiffFileAsDib(string fileName, int dir, int w, int h, int rowStride, int spp, int bits, PBuffer buf, long offset)
        {
            return ReadTiff(fileName, dir, w, h, spp, bits, (long)rowStride * (bits >> 3), true, buf, offset);
        }

        /// <summary>Reads a 32-bit floating-point TIFF into RGBE and gives its minimum, maximum and average luminance.</summary>
        public static int FloatingPointTiff2Rgbe(string fileName, int[] offsets, float[] min, float[] max, float[] avg, PBuffer buf)
        {
            try
            {
                Dictionary<int, long> d;
                Tif t = OpenTiffFile(fileName, out d);
                int w, h, spp, bps;
                byte[] img = TifPixels(t, d, out w, out h, out spp, out bps);
                if (bps != 32 || t.Num(d, 339, 0, 1) != 3) return -2;
                fixed (byte* p = img)
                    FloatsToRgbe((float*)p, w, h, spp, 1f, Ptr(buf));
                float[] mma = new float[3];
                GetHdrMinMax(w, h, buf, 0, mma);
                min[0] = mma[0];
                max[0] = mma[1];
                avg[0] = mma[2];
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private static void FloatsToRgbe(float* f, int w, int h, int spp, float scale, byte* dst)
        {
            for (long i = 0; i < (long)w * h; i++)
            {
                float* q = f + i * spp;
                if (spp < 3) FloatToRgbe(q[0] * scale, q[0] * scale, q[0] * scale, dst + i * 4);
                else FloatToRgbe(q[0] * scale, q[1] * scale, q[2] * scale, dst + i * 4);
            }
        }

        // ---- Writing ----

        private sealed class Tag
        {
            internal int Id, Type, Count;
            internal byte[] Data;
        }

        private static void Put(byte[] b, long p, long v, int n)
        {
            for (int i = 0; i < n; i++) b[p + i] = (byte)(v >> (8 * i));
        }

        private static Tag NewTag(int id, int type, int count, byte[] data)
        {
            return new Tag { Id = id, Type = type, Count = count, Data = data };
        }

        private static Tag Shorts(int id, params int[] v)
        {
            byte[] b = new byte[2 * v.Length];
            for (int i = 0; i < v.Length; i++) Put(b, 2 * i, v[i], 2);
            return NewTag(id, 3, v.Length, b);
        }

        private static Tag Longs(int id, params long[] v)
        {
            byte[] b = new byte[4 * v.Length];
            for (int i = 0; i < v.Length; i++) Put(b, 4 * i, v[i], 4);
            return NewTag(id, 4, v.Length, b);
        }

        /// <summary>RATIONAL (type 5) or SRATIONAL (10) values given as numerator, denominator pairs.</summary>
        private static Tag Rationals(int id, int type, params long[] v)
        {
            byte[] b = new byte[4 * v.Length];
            for (int i = 0; i < v.Length; i++) Put(b, 4 * i, v[i], 4);
            return NewTag(id, type, v.Length / 2, b);
        }

        private static Tag Ascii(int id, string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s + "\0");
            return NewTag(id, 2, b.Length, b);
        }

        private static Tag Find(List<Tag> tags, int id)
        {
            return tags.Find(t => t.Id == id);
        }

        private static int IfdSize(List<Tag> tags)
        {
            int n = 2 + 12 * tags.Count + 4;
            foreach (Tag t in tags)
                if (t.Data.Length > 4) n += (t.Data.Length + 1) & ~1;
            return n;
        }

        private static void WriteIfd(byte[] b, int pos, List<Tag> tags)
        {
            tags.Sort((x, y) => x.Id.CompareTo(y.Id));
            Put(b, pos, tags.Count, 2);
            int data = pos + 2 + 12 * tags.Count + 4;
            for (int i = 0; i < tags.Count; i++)
            {
                Tag t = tags[i];
                int e = pos + 2 + 12 * i;
                Put(b, e, t.Id, 2);
                Put(b, e + 2, t.Type, 2);
                Put(b, e + 4, t.Count, 4);
                if (t.Data.Length <= 4) Array.Copy(t.Data, 0, b, e + 8, t.Data.Length);
                else
                {
                    Put(b, e + 8, data, 4);
                    Array.Copy(t.Data, 0, b, data, t.Data.Length);
                    data += (t.Data.Length + 1) & ~1;
                }
            }
        }

        /// <summary>
        /// Lays out a little-endian TIFF structure: header, IFD0, then the Exif IFD (linked from IFD0)
        /// when there are Exif tags. A StripOffsets tag is pointed at dataStart, where pixels follow.
        /// </summary>
        private static byte[] LayoutTiff(List<Tag> ifd0, List<Tag> exif, out int dataStart)
        {
            if (exif.Count > 0) ifd0.Add(Longs(34665, 0));
            int pe = 8 + IfdSize(ifd0);
            dataStart = pe + (exif.Count > 0 ? IfdSize(exif) : 0);
            if (exif.Count > 0) Put(Find(ifd0, 34665).Data, 0, pe, 4);
            Tag strip = Find(ifd0, 273);
            if (strip != null) Put(strip.Data, 0, dataStart, 4);
            byte[] b = new byte[dataStart];
            b[0] = b[1] = (byte)'I';
            b[2] = 42;
            Put(b, 4, 8, 4);
            WriteIfd(b, 8, ifd0);
            if (exif.Count > 0) WriteIfd(b, pe, exif);
            return b;
        }

        /// <summary>
        /// Writes a single-strip uncompressed image file; rowWriter(y, rowBuffer) fills the bytes of row y.
        /// </summary>
        private static void WriteTiffFile(string fileName, List<Tag> ifd0, List<Tag> exif, int w, int h, int spp, int bps,
            int rowBytes, Action<int, byte[]> rowWriter)
        {
            ifd0.Add(Longs(256, w));
            ifd0.Add(Longs(257, h));
            int[] bits = new int[spp];
            for (int i = 0; i < spp; i++) bits[i] = bps;
            ifd0.Add(Shorts(258, bits));
            ifd0.Add(Shorts(259, 1));
            ifd0.Add(Longs(273, 0));
            ifd0.Add(Shorts(277, spp));
            ifd0.Add(Longs(278, h));
            ifd0.Add(Longs(279, (long)rowBytes * h));
            ifd0.Add(Shorts(284, 1));
            int dataStart;
            byte[] head = LayoutTiff(ifd0, exif, out dataStart);
            byte[] row = new byte[rowBytes];
            using (var f = new BufferedStream(new FileStream(fileName, FileMode.Create, FileAccess.Write), 1 << 20))
            {
                f.Write(head, 0, head.Length);
                for (int y = 0; y < h; y++)
                {
                    rowWriter(y, row);
                    f.Write(row, 0, rowBytes);
                }
            }
        }

        /// <summary>Image tags for a file: resolution, orientation (when valid) and model.</summary>
        private static List<Tag> MainTags(int dpi, int orientation, int[] exif)
        {
            var tags = new List<Tag>();
            if (dpi > 0)
            {
                tags.Add(Rationals(282, 5, dpi, 1));
                tags.Add(Rationals(283, 5, dpi, 1));
                tags.Add(Shorts(296, 2));
            }
            if (orientation >= 1 && orientation <= 8) tags.Add(Shorts(274, orientation));
            string model = exif != null && exif.Length >= 60 ? GetAscii(exif, 23, 16) : "";
            if (model.Length > 0) tags.Add(Ascii(272, model));
            return tags;
        }

        /// <summary>
        /// True when a buffer said to hold 8-bit rows (forced 8-bit save, info[7] = 1) really holds
        /// 16-bit ones, which the callers pass for a 16-bit image saved as 8 bits.
        /// </summary>
        private static bool HoldsWords(int[] info, PBuffer buf, long rowSamples)
        {
            return info[3] == 16 || (info[7] == 1 && buf.Length >= rowSamples * info[1] * 2);
        }

        /// <summary>
        /// Writes an RGB (or gray) 8- or 16-bit buffer as an uncompressed TIFF with its profile, EXIF,
        /// IPTC and XMP (or, with no XMP, the settings of method tmMethod). &gt;0 on success.
        /// </summary>
        public static int Buf2Tif(PBuffer buf, int[] info, int rowBytes, byte[] profile, int[] exif, int[] gps, int iptcLen,
            byte[] iptc, int tmMethod, float[] tmParams, int xmpLen, byte[] xmp, string fileName)
        {
            try
            {
                int w = info[0], h = info[1], spp = info[2], bits = info[3];
                int inBits = HoldsWords(info, buf, rowBytes / (bits >> 3)) ? 16 : 8;
                long inRow = (long)rowBytes / (bits >> 3) * (inBits >> 3);
                List<Tag> tags = MainTags(info[4], info[10], exif);
                tags.Add(Shorts(262, spp >= 3 ? 2 : 1));
                if (profile != null && info[6] > 0) tags.Add(NewTag(34675, 7, info[6], Slice(profile, info[6])));
                if (iptc != null && iptcLen > 0) tags.Add(NewTag(33723, 7, iptcLen, Slice(iptc, iptcLen)));
                int xmpEnd = xmp == null ? 0 : Array.IndexOf(xmp, (byte)0, 0, Math.Min(xmpLen, xmp.Length));
                byte[] packet = xmpLen > 0 && xmp != null ? Slice(xmp, xmpEnd < 0 ? xmpLen : xmpEnd) : SettingsPacket(tmMethod, tmParams, null);
                if (packet != null) tags.Add(NewTag(700, 1, packet.Length, packet));
                byte* src = Ptr(buf);
                WriteTiffFile(fileName, tags, ExifTags(exif), w, h, spp, bits, w * spp * (bits >> 3), (y, row) =>
                {
                    fixed (byte* o = row)
                        for (int i = 0; i < w * spp; i++) WriteSample(o, i, bits, ReadSample(src + y * inRow, i, inBits));
                });
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private static byte[] Slice(byte[] b, int n)
        {
            byte[] r = new byte[Math.Min(n, b.Length)];
            Array.Copy(b, r, r.Length);
            return r;
        }

        /// <summary>Writes an RGBE image as a 32-bit floating-point RGB TIFF; normalise scales the maximum to 1.</summary>
        public static int WriteFloatingPointTiff(string fileName, int w, int h, int normalise, PBuffer buf)
        {
            try
            {
                byte* src = Ptr(buf);
                float k = normalise != 0 ? NormaliseFactor(w, h, src) : 1f;
                var tags = new List<Tag> { Shorts(262, 2), Shorts(339, 3, 3, 3) };
                WriteTiffFile(fileName, tags, new List<Tag>(), w, h, 3, 32, w * 12, (y, row) =>
                {
                    fixed (byte* o = row)
                        RgbeRowToFloats(src + (long)y * w * 4, w, k, (float*)o);
                });
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>The factor that brings the largest sample of an RGBE image to 1 (1 for a black image).</summary>
        private static float NormaliseFactor(int w, int h, byte* rgbe)
        {
            float m = 0, r, g, b;
            for (long i = 0; i < (long)w * h; i++)
            {
                RgbeToFloat(rgbe + i * 4, out r, out g, out b);
                m = Math.Max(m, Math.Max(r, Math.Max(g, b)));
            }
            return m > 0 ? 1f / m : 1f;
        }

        private static void RgbeRowToFloats(byte* rgbe, int w, float k, float* dst)
        {
            float r, g, b;
            for (int x = 0; x < w; x++)
            {
                RgbeToFloat(rgbe + x * 4, out r, out g, out b);
                dst[3 * x] = r * k;
                dst[3 * x + 1] = g * k;
                dst[3 * x + 2] = b * k;
            }
        }

        /// <summary>
        /// RGBE to floats (rows of rowStride floats); scale &gt; 0 brings the largest sample to scale.
        /// </summary>
        public static int rgbe2fp(int w, int h, int rowStride, int flag, float scale, int flag2, PBuffer bufIn, PBuffer bufOut)
        {
            byte* src = Ptr(bufIn);
            float k = scale > 0 ? scale * NormaliseFactor(w, h, src) : 1f;
            for (long y = 0; y < h; y++)
                RgbeRowToFloats(src + y * w * 4, w, k, (float*)Ptr(bufOut) + y * rowStride);
            return 1;
        }

        // DNG: a linear RGB image (PhotometricInterpretation LinearRaw) with sRGB primaries, D65.
        private static readonly long[] SrgbColorMatrix =
        { 32406, 10000, -15372, 10000, -4986, 10000, -9689, 10000, 18758, 10000, 415, 10000, 557, 10000, -2040, 10000, 10570, 10000 };

        private static List<Tag> DngTags(int bits, bool isFloat)
        {
            var tags = new List<Tag>
            {
                Longs(254, 0), Shorts(262, 34892), Shorts(274, 1),
                NewTag(50706, 1, 4, new byte[] { 1, 4, 0, 0 }), NewTag(50707, 1, 4, new byte[] { 1, isFloat ? (byte)4 : (byte)1, 0, 0 }),
                Ascii(50708, "DorveDex linear RGB"), Rationals(50721, 10, SrgbColorMatrix), Shorts(50778, 21),
                Rationals(50728, 5, 1, 1, 1, 1, 1, 1)
            };
            if (isFloat) tags.Add(Shorts(339, 3, 3, 3));
            else
            {
                // Samples stay sRGB-encoded; the table gives their linear values.
                int n = 1 << bits;
                int[] table = new int[n];
                for (int i = 0; i < n; i++) table[i] = (int)(SrgbToLinear(i / (float)(n - 1)) * 65535f + 0.5f);
                tags.Add(Shorts(50712, table));
                tags.Add(Longs(50717, 65535));
            }
            return tags;
        }

        internal static float SrgbToLinear(float v)
        {
            return v <= 0.04045f ? v / 12.92f : (float)Math.Pow((v + 0.055f) / 1.055f, 2.4);
        }

        internal static float LinearToSrgb(float v)
        {
            return v <= 0.0031308f ? v * 12.92f : 1.055f * (float)Math.Pow(v, 1 / 2.4) - 0.055f;
        }

        /// <summary>Writes floats (rows of rowStride floats) as a 32-bit or 16-bit (half) floating-point DNG.</summary>
        public static int pm_write_float_dng(string fileName, int w, int h, int spp, int bps, int rowStride, int flag, PBuffer buf)
        {
            try
            {
                float* src = (float*)Ptr(buf);
                WriteTiffFile(fileName, DngTags(bps, true), new List<Tag>(), w, h, spp, bps, w * spp * (bps >> 3), (y, row) =>
                {
                    fixed (byte* o = row)
                        for (int i = 0; i < w * spp; i++)
                        {
                            float v = src[(long)y * rowStride + i];
                            if (bps == 32) ((float*)o)[i] = v;
                            else ((ushort*)o)[i] = FloatToHalf(v);
                        }
                });
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private static int WriteIntDng(string fileName, int w, int h, int spp, int bits, int rowStride, PBuffer buf)
        {
            try
            {
                byte* src = Ptr(buf);
                int rowBytes = w * spp * (bits >> 3);
                WriteTiffFile(fileName, DngTags(bits, false), new List<Tag>(), w, h, spp, bits, rowBytes, (y, row) =>
                {
                    fixed (byte* o = row)
                        Buffer.MemoryCopy(src + (long)y * rowStride * (bits >> 3), o, rowBytes, rowBytes);
                });
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Writes an 8-bit RGB buffer (rows of rowStride samples) as a DNG.</summary>
        public static int pm_write_int8_dng(string fileName, int w, int h, int spp, int rowStride, int flag, PBuffer buf)
        {
            return WriteIntDng(fileName, w, h, spp, 8, rowStride, buf);
        }

        public static int pm_write_int16_dng(string fileName, int w, int h, int spp, int rowStride, int flag, PBuffer buf)
        {
            return WriteIntDng(fileName, w, h, spp, 16, rowStride, buf);
        }

        internal static ushort FloatToHalf(float f)
        {
            uint x = *(uint*)&f;
            uint sign = (x >> 16) & 0x8000;
            int e = (int)((x >> 23) & 0xFF) - 127 + 15;
            uint m = x & 0x7FFFFF;
            if (e >= 31) return (ushort)(sign | 0x7C00);
            if (e <= 0) return e < -10 ? (ushort)sign : (ushort)(sign | ((m | 0x800000) >> (14 - e)));
            return (ushort)(sign | (uint)(e << 10) | (m >> 13));
        }

        internal static float HalfToFloat(ushort hf)
        {
            int e = (hf >> 10) & 0x1F, m = hf & 0x3FF;
            float v = e == 0 ? m / 16777216f : e == 31 ? float.PositiveInfinity : (float)((1024 + m) * Math.Pow(2, e - 25));
            return (hf & 0x8000) != 0 ? -v : v;
        }
    }
}
