// Stand-in for the native engine's metadata functions: EXIF read into and written from the int
// buffers the library keeps (slots as ExifInfo and PhotomatixLib.SetExif read them), IPTC keywords,
// ICC profile names and matrices, and tone-mapping settings kept in XMP packets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        // EXIF int buffer: [0]/[1] exposure time, [2]/[3] f-number, [4] resolution unit, [5] ISO,
        // [6] start of the TIFF structure in the file, [7] colour space (Radiance), [10]/[11] focal
        // length, [16]/[17] thumbnail position and length, [18]/[19] IPTC, [20] orientation,
        // [21]/[22] XMP, [23..38] model, [39..43] date, [44..59] lens (ASCII, four bytes per int).

        internal static void PutAscii(int[] dst, int at, int ints, string s)
        {
            byte[] b = Encoding.ASCII.GetBytes(s ?? "");
            for (int i = 0; i < ints; i++)
            {
                int v = 0;
                for (int k = 3; k >= 0; k--)
                {
                    int j = 4 * i + k;
                    v = v << 8 | (j < b.Length && j < 4 * ints - 1 ? b[j] : 0);
                }
                dst[at + i] = v;
            }
        }

        internal static string GetAscii(int[] src, int at, int ints)
        {
            var sb = new StringBuilder();
            for (int j = 0; j < 4 * ints; j++)
            {
                int c = (src[at + j / 4] >> (8 * (j % 4))) & 0xFF;
                if (c == 0) break;
                sb.Append((char)c);
            }
            return sb.ToString();
        }

        /// <summary>Fills the EXIF buffer from a TIFF structure (IFD0, its Exif IFD and the thumbnail IFD).</summary>
        private static void ReadExif(Tif t, int[] exif)
        {
            var d0 = t.Ifd(t.FirstOffset);
            if (d0 == null) return;
            long n, d;
            exif[4] = (int)t.Num(d0, 296);
            exif[6] = t.Base;
            exif[20] = (int)t.Num(d0, 274);
            PutAscii(exif, 23, 16, t.Str(d0, 272));
            var de = t.Sub(d0, 34665);
            if (t.Rational(de, 33434, out n, out d)) { exif[0] = (int)n; exif[1] = (int)d; }
            if (t.Rational(de, 33437, out n, out d)) { exif[2] = (int)n; exif[3] = (int)d; }
            exif[5] = (int)t.Num(de, 34855);
            if (t.Rational(de, 37386, out n, out d)) { exif[10] = (int)n; exif[11] = (int)d; }
            string date = t.Str(de, 36867);
            PutAscii(exif, 39, 5, date.Length > 0 ? date : t.Str(d0, 306));
            PutAscii(exif, 44, 16, t.Str(de, 42036));
            long next = t.NextOffset(t.FirstOffset);
            var d1 = next > 0 ? t.Ifd(next) : null;
            if (t.Has(d1, 513))
            {
                exif[16] = t.Base + (int)t.Num(d1, 513);
                exif[17] = (int)t.Num(d1, 514);
            }
        }

        /// <summary>The Exif IFD tags written from an EXIF buffer.</summary>
        private static List<Tag> ExifTags(int[] exif)
        {
            var t = new List<Tag>();
            if (exif == null || exif.Length < 60) return t;
            if (exif[1] != 0) t.Add(Rationals(33434, 5, (uint)exif[0], (uint)exif[1]));
            if (exif[3] != 0) t.Add(Rationals(33437, 5, (uint)exif[2], (uint)exif[3]));
            if (exif[5] > 0) t.Add(Shorts(34855, Math.Min(65535, exif[5])));
            string date = GetAscii(exif, 39, 5), lens = GetAscii(exif, 44, 16);
            if (date.Length > 0) t.Add(Ascii(36867, date));
            if (exif[11] != 0) t.Add(Rationals(37386, 5, (uint)exif[10], (uint)exif[11]));
            if (lens.Length > 0) t.Add(Ascii(42036, lens));
            return t;
        }

        /// <summary>
        /// Reads EXIF (and the positions of the thumbnail, IPTC and XMP) of a TIFF or DNG (imageType 0),
        /// JPEG (1) or PSD (2) file into exif. GPS is not read: gps stays as it is.
        /// </summary>
        public static int GetExifData(string fileName, int imageType, int[] exif, int[] gps)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                Tif t = null;
                int[] r;
                if (imageType == 1)
                {
                    foreach (int[] s in JpegSegments(b))
                    {
                        if (s[0] == 0xE1 && StartsWith(b, s[1], "Exif\0\0")) t = Tif.Open(b, s[1] + 6);
                        else if (s[0] == 0xE1 && StartsWith(b, s[1], XmpHeader)) { exif[21] = s[1] + XmpHeader.Length; exif[22] = s[2] - XmpHeader.Length; }
                        else if (s[0] == 0xED && StartsWith(b, s[1], PsHeader)
                            && PsdResources(b, s[1] + PsHeader.Length, s[1] + s[2]).TryGetValue(0x0404, out r)) { exif[18] = r[0]; exif[19] = r[1]; }
                    }
                }
                else if (imageType == 2)
                {
                    var res = PsdResourceMap(b);
                    if (res.TryGetValue(1058, out r)) t = Tif.Open(b, r[0]);
                    if (res.TryGetValue(1028, out r)) { exif[18] = r[0]; exif[19] = r[1]; }
                    if (res.TryGetValue(1060, out r)) { exif[21] = r[0]; exif[22] = r[1]; }
                }
                else
                {
                    t = Tif.Open(b, 0);
                    var d0 = t == null ? null : t.Ifd(t.FirstOffset);
                    int pos, len;
                    if (t != null && t.Blob(d0, 33723, out pos, out len)) { exif[18] = pos; exif[19] = len; }
                    if (t != null && t.Blob(d0, 700, out pos, out len)) { exif[21] = pos; exif[22] = len; }
                }
                if (t != null) ReadExif(t, exif);
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private static bool StartsWith(byte[] b, int pos, string s)
        {
            if (pos + s.Length > b.Length) return false;
            for (int i = 0; i < s.Length; i++)
                if (b[pos + i] != s[i]) return false;
            return true;
        }

        /// <summary>
        /// Sizes of the EXIF block that write_exif_buf makes: an IFD0 with the orientation and the
        /// Exif IFD pointer, then the Exif IFD. Returns the block's length.
        /// </summary>
        public static int get_exif_count(int[] exif, int[] exifIfdCount, int[] exifIfdLen, int[] gps, int[] gpsIfdCount,
            int[] gpsIfdLen, int[] unknownPbLen, int[] unknownExifLen, int[] xresRatio, int[] yresRatio, int[] apvRatio,
            byte[] uniqueId)
        {
            List<Tag> t = ExifTags(exif);
            exifIfdCount[0] = t.Count;
            exifIfdLen[0] = IfdSize(t) - (2 + 12 * t.Count + 4);
            gpsIfdCount[0] = gpsIfdLen[0] = unknownPbLen[0] = unknownExifLen[0] = 0;
            xresRatio[0] = yresRatio[0] = apvRatio[0] = 0;
            return 8 + 18 + (t.Count > 0 ? 12 + IfdSize(t) : 0);
        }

        public static int write_exif_buf(int exifIfdCount, int exifIfdLen, int gpsIfdCount, int gpsIfdLen, int unknownPbLen,
            int unknownExifLen, int xresRatio, int yresRatio, int orientation, int[] exif, int[] gps, byte[] uniqueId, byte[] buf)
        {
            int end;
            byte[] b = LayoutTiff(new List<Tag> { Shorts(274, orientation >= 1 && orientation <= 8 ? orientation : 1) }, ExifTags(exif), out end);
            Array.Copy(b, buf, Math.Min(b.Length, buf.Length));
            return end;
        }

        public static int GetIptcData(string fileName, int length, int offset, byte* data)
        {
            try
            {
                using (var f = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                {
                    f.Seek(offset, SeekOrigin.Begin);
                    byte[] b = new byte[length];
                    int n = f.Read(b, 0, length);
                    for (int i = 0; i < n; i++) data[i] = b[i];
                    return n;
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Appends an IPTC keyword record (2:25) to the IPTC data; empty data first gets the record
        /// version (2:00). Returns the new length.
        /// </summary>
        public static int AddIptcKeyword(int lengthIn, byte[] iptcIn, int keywordLength, string keyword, byte[] iptcOut)
        {
            int p = 7;
            if (lengthIn > 0)
            {
                Array.Copy(iptcIn, iptcOut, lengthIn);
                p = lengthIn;
            }
            else
                new byte[] { 0x1C, 2, 0, 0, 2, 0, 4 }.CopyTo(iptcOut, 0);
            iptcOut[p] = 0x1C;
            iptcOut[p + 1] = 2;
            iptcOut[p + 2] = 25;
            iptcOut[p + 3] = (byte)(keywordLength >> 8);
            iptcOut[p + 4] = (byte)keywordLength;
            for (int i = 0; i < keywordLength; i++) iptcOut[p + 5 + i] = (byte)keyword[i];
            return p + 5 + keywordLength;
        }

        /// <summary>Copies an ICC profile file into profile; returns the file's length (-1 when it is missing).</summary>
        public static int ExtractColorProfile(string iccFileName, byte[] profile)
        {
            if (!File.Exists(iccFileName)) return -1;
            byte[] b = File.ReadAllBytes(iccFileName);
            Array.Copy(b, profile, Math.Min(b.Length, profile.Length));
            return b.Length;
        }

        /// <summary>
        /// Writes the profile's description (NUL-terminated ASCII) into name and returns 9 for an sRGB
        /// profile, 12 for Adobe RGB (the values its callers test), 1 for another named profile, 0 for none.
        /// </summary>
        public static int GetProfileName(int length, byte[] profile, byte[] name)
        {
            string desc = "";
            int n = length >= 132 ? BE32(profile, 128) : 0;
            for (int i = 0; i < n && 144 + 12 * i <= length; i++)
            {
                int e = 132 + 12 * i, off = BE32(profile, e + 4);
                if (BE32(profile, e) != 0x64657363 || off + 16 > length) continue; // 'desc'
                if (BE32(profile, off) == 0x64657363)
                    desc = Encoding.ASCII.GetString(profile, off + 12, Math.Max(0, Math.Min(BE32(profile, off + 8), length - off - 12)));
                else if (BE32(profile, off) == 0x6D6C7563 && off + 28 <= length) // 'mluc'
                    desc = Encoding.BigEndianUnicode.GetString(profile, off + BE32(profile, off + 24),
                        Math.Max(0, Math.Min(BE32(profile, off + 20), length - off - BE32(profile, off + 24))));
            }
            desc = desc.TrimEnd('\0').Trim();
            byte[] a = Encoding.ASCII.GetBytes(desc);
            Array.Clear(name, 0, name.Length);
            Array.Copy(a, name, Math.Min(a.Length, name.Length - 1));
            string flat = desc.Replace(" ", "").ToLowerInvariant();
            if (flat.Contains("srgb")) return 9;
            if (flat.Contains("adobergb")) return 12;
            return desc.Length > 0 ? 1 : 0;
        }

        internal static int BE32(byte[] b, int p)
        {
            return b[p] << 24 | b[p + 1] << 16 | b[p + 2] << 8 | b[p + 3];
        }

        /// <summary>The stand-in has no colour engine: the pixels pass through unchanged.</summary>
        public static int transformThruColorProfile(int w, int h, int spp, int rowStride, PBuffer bufOut, PBuffer bufIn,
            byte[] profile, int profileLength, string profileName)
        {
            if (bufOut.Address != bufIn.Address) CopyMem(bufIn, 0, Math.Min(bufIn.Length, bufOut.Length), bufOut, 0);
            return 0;
        }

        /// <summary>
        /// RGB to XYZ matrix (row-major in [1..9], [0] = 1) from the chromaticities
        /// rx, ry, gx, gy, bx, by, wx, wy in rgbw[0..7].
        /// </summary>
        public static int GetRgbwToMatrix(float[] rgbw, float[] matrix)
        {
            double[] p = new double[9];
            for (int c = 0; c < 3; c++)
            {
                double x = rgbw[2 * c], y = rgbw[2 * c + 1];
                if (y <= 0) return -1;
                p[c] = x / y;
                p[3 + c] = 1;
                p[6 + c] = (1 - x - y) / y;
            }
            if (rgbw[7] <= 0) return -1;
            double[] wp = { rgbw[6] / rgbw[7], 1, (1 - rgbw[6] - rgbw[7]) / rgbw[7] };
            double[] inv = Invert3(p), s = new double[3];
            for (int i = 0; i < 3; i++) s[i] = inv[3 * i] * wp[0] + inv[3 * i + 1] * wp[1] + inv[3 * i + 2] * wp[2];
            matrix[0] = 1;
            for (int i = 0; i < 9; i++) matrix[1 + i] = (float)(p[i] * s[i % 3]);
            return 1;
        }

        /// <summary>The file's RGB to linear sRGB: XYZ-to-sRGB (D65) times the RGB-to-XYZ matrix in [1..9].</summary>
        public static int GetInToOutMatrix(float[] rgbToXyz, float[] inToOut)
        {
            double[] m = { 3.2406, -1.5372, -0.4986, -0.9689, 1.8758, 0.0415, 0.0557, -0.2040, 1.0570 };
            inToOut[0] = 1;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    inToOut[1 + 3 * i + j] = (float)(m[3 * i] * rgbToXyz[1 + j] + m[3 * i + 1] * rgbToXyz[4 + j] + m[3 * i + 2] * rgbToXyz[7 + j]);
            return 1;
        }

        private static double[] Invert3(double[] a)
        {
            double det = a[0] * (a[4] * a[8] - a[5] * a[7]) - a[1] * (a[3] * a[8] - a[5] * a[6]) + a[2] * (a[3] * a[7] - a[4] * a[6]);
            return new[]
            {
                (a[4] * a[8] - a[5] * a[7]) / det, (a[2] * a[7] - a[1] * a[8]) / det, (a[1] * a[5] - a[2] * a[4]) / det,
                (a[5] * a[6] - a[3] * a[8]) / det, (a[0] * a[8] - a[2] * a[6]) / det, (a[2] * a[3] - a[0] * a[5]) / det,
                (a[3] * a[7] - a[4] * a[6]) / det, (a[1] * a[6] - a[0] * a[7]) / det, (a[0] * a[4] - a[1] * a[3]) / det
            };
        }

        // ---- Settings in XMP ----
        // An XMP packet holds numbered settings blocks: pmsettingsN:Method (the method number),
        // pmsettingsN:Params (the 60 parameters, invariant culture, round-trip precision) and, when
        // known, pmsettingsN:Lens. Presets are files holding one such packet.

        private const string XmpHeader = "http://ns.adobe.com/xap/1.0/\0";
        private const string PmNamespace = "urn:dorvedex:pmsettings";

        private static string SettingsBlock(int n, int method, float[] prm, byte[] lens)
        {
            var sb = new StringBuilder();
            string p = "pmsettings" + n;
            sb.AppendFormat("<rdf:Description rdf:about=\"\" xmlns:{0}=\"{1}\" {0}:Method=\"{2}\" {0}:Params=\"", p, PmNamespace, method);
            for (int i = 0; i < prm.Length; i++)
                sb.Append(i > 0 ? " " : "").Append(prm[i].ToString("R", CultureInfo.InvariantCulture));
            sb.Append('"');
            string lensName = lens == null ? "" : Encoding.ASCII.GetString(lens, 0, Array.IndexOf(lens, (byte)0) < 0 ? lens.Length : Array.IndexOf(lens, (byte)0));
            if (lensName.Length > 0) sb.AppendFormat(" {0}:Lens=\"{1}\"", p, SecurityElement.Escape(lensName));
            return sb.Append("/>\n").ToString();
        }

        /// <summary>An XMP packet with one settings block, or null when there is no method.</summary>
        private static byte[] SettingsPacket(int method, float[] prm, byte[] lens)
        {
            if (method <= 0 || prm == null) return null;
            return Encoding.UTF8.GetBytes("<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">\n"
                + "<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n" + SettingsBlock(1, method, prm, lens)
                + "</rdf:RDF>\n</x:xmpmeta>\n<?xpacket end=\"w\"?>");
        }

        private static string XmpText(byte[] xmp, int length)
        {
            return Encoding.UTF8.GetString(xmp, 0, Math.Min(length, xmp.Length));
        }

        /// <summary>
        /// Method of the last settings block whose method is wanted (any block for -1), with its
        /// parameters and lens copied out; 0 when there is none.
        /// </summary>
        private static int ReadSettings(string text, int wanted, float[] prm, byte[] lens)
        {
            Match found = null;
            foreach (Match m in Regex.Matches(text, "pmsettings(\\d+):Method=\"(-?\\d+)\""))
                if (wanted < 0 || int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) == wanted) found = m;
            if (found == null) return 0;
            string p = "pmsettings" + found.Groups[1].Value;
            Match pm = Regex.Match(text, p + ":Params=\"([^\"]*)\"");
            if (prm != null && pm.Success)
            {
                string[] v = pm.Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < Math.Min(v.Length, prm.Length); i++) prm[i] = float.Parse(v[i], CultureInfo.InvariantCulture);
            }
            Match lm = Regex.Match(text, p + ":Lens=\"([^\"]*)\"");
            if (lens != null && lm.Success) CopyLens(lm.Groups[1].Value, lens);
            return int.Parse(found.Groups[2].Value, CultureInfo.InvariantCulture);
        }

        private static void CopyLens(string escaped, byte[] lens)
        {
            byte[] a = Encoding.ASCII.GetBytes(WebUtility.HtmlDecode(escaped));
            Array.Clear(lens, 0, lens.Length);
            Array.Copy(a, lens, Math.Min(a.Length, lens.Length - 1));
        }

        /// <summary>Reads the XMP packet at offset into xmp; returns the method of its last settings block, 0 if none.</summary>
        public static int ExtractXmp(string fileName, int length, int offset, byte[] xmp)
        {
            fixed (byte* p = xmp)
                if (GetIptcData(fileName, length, offset, p) < 0) return -1;
            return ReadSettings(XmpText(xmp, length), -1, null, null);
        }

        /// <summary>Mode 0: the size of a packet holding the settings; mode 1: writes it into xmp and returns its length.</summary>
        public static int EmbedXmp(int mode, int method, float[] prm, int hasLens, byte[] lens, byte[] xmp)
        {
            byte[] packet = SettingsPacket(method, prm, hasLens != 0 ? lens : null);
            if (packet == null) return 0;
            if (mode != 0) Array.Copy(packet, xmp, packet.Length);
            return packet.Length;
        }

        /// <summary>
        /// occurNo 0: the room one more settings block needs. Otherwise inserts block occurNo before the
        /// end of the RDF in the oldLength bytes of xmp (with extra free bytes after them) and returns
        /// the new length.
        /// </summary>
        public static int InsertXmp(int occurNo, int method, float[] prm, int oldLength, int extra, byte[] xmp)
        {
            if (occurNo == 0) return Encoding.UTF8.GetByteCount(SettingsBlock(20, method, prm, null));
            byte[] block = Encoding.UTF8.GetBytes(SettingsBlock(occurNo, method, prm, null));
            string text = XmpText(xmp, oldLength);
            int at = text.IndexOf("</rdf:RDF>", StringComparison.Ordinal);
            if (at < 0 || block.Length > extra) return -1;
            at = Encoding.UTF8.GetByteCount(text.Substring(0, at));
            Array.Copy(xmp, at, xmp, at + block.Length, oldLength - at);
            Array.Copy(block, 0, xmp, at, block.Length);
            return oldLength + block.Length;
        }

        public static int pmsettings_occurences_in_xmp(int length, byte[] xmp)
        {
            return Regex.Matches(XmpText(xmp, length), "pmsettings\\d+:Method=\"").Count;
        }

        /// <summary>
        /// Reads the last settings block of the method from an XMP packet into prm and its lens into
        /// lens (method 100: the last lens only). &gt;0 when found.
        /// </summary>
        public static int GetSettingsFromXmp(int method, int length, byte[] xmp, byte[] lens, float[] prm)
        {
            string text = XmpText(xmp, length);
            if (method != 100) return ReadSettings(text, method, prm, lens) > 0 ? 1 : 0;
            MatchCollection all = Regex.Matches(text, "pmsettings\\d+:Lens=\"([^\"]*)\"");
            if (all.Count == 0) return 0;
            CopyLens(all[all.Count - 1].Groups[1].Value, lens);
            return 1;
        }
    }
}
