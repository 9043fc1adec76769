// Stand-in for the native engine's JPEG code: pixels are decoded and encoded through System.Drawing
// (GDI+, libgdiplus under Mono); the marker segments (JFIF density, EXIF, XMP, ICC, IPTC) are read
// and written here.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        private const string PsHeader = "Photoshop 3.0\0";
        private const string IccHeader = "ICC_PROFILE\0";

        /// <summary>
        /// The marker segments of a JPEG up to its scan: {marker, data position, data length, marker
        /// position}; the last one is the SOS (or EOI) marker.
        /// </summary>
        private static List<int[]> JpegSegments(byte[] b)
        {
            var l = new List<int[]>();
            if (b.Length < 4 || b[0] != 0xFF || b[1] != 0xD8) throw new InvalidDataException("not a JPEG file");
            int p = 2;
            while (p + 4 <= b.Length && b[p] == 0xFF)
            {
                int m = b[p + 1];
                if (m == 0xFF) { p++; continue; }
                if (m == 0xDA || m == 0xD9)
                {
                    l.Add(new[] { m, p + 2, 0, p });
                    break;
                }
                int len = BE16(b, p + 2);
                l.Add(new[] { m, p + 4, len - 2, p });
                p += 2 + len;
            }
            return l;
        }

        private static bool IsSof(int m)
        {
            return m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC;
        }

        /// <summary>
        /// Fills info ([0] width, [1] height, [2] components, [3] 8, [4]/[5] dpi, [6] ICC length,
        /// [10] orientation) and returns the bits per sample.
        /// </summary>
        public static int GetJpegInfo(string fileName, int[] info)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                int bits = -1;
                foreach (int[] s in JpegSegments(b))
                {
                    int p = s[1];
                    if (IsSof(s[0]))
                    {
                        bits = b[p];
                        info[1] = BE16(b, p + 1);
                        info[0] = BE16(b, p + 3);
                        info[2] = b[p + 5];
                        info[3] = bits;
                    }
                    else if (s[0] == 0xE0 && StartsWith(b, p, "JFIF\0") && (b[p + 7] == 1 || b[p + 7] == 2))
                    {
                        double k = b[p + 7] == 2 ? 2.54 : 1.0;
                        info[4] = (int)(BE16(b, p + 8) * k + 0.5);
                        info[5] = (int)(BE16(b, p + 10) * k + 0.5);
                    }
                    else if (s[0] == 0xE1 && StartsWith(b, p, "Exif\0\0"))
                    {
                        Tif t = Tif.Open(b, p + 6);
                        var d0 = t == null ? null : t.Ifd(t.FirstOffset);
                        if (t != null) info[10] = (int)t.Num(d0, 274);
                        if (t != null && info[4] == 0) info[4] = info[5] = (int)t.Num(d0, 282);
                    }
                    else if (s[0] == 0xE2 && StartsWith(b, p, IccHeader))
                        info[6] += s[2] - IccHeader.Length - 2;
                }
                return bits;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static int GetJpegIccProfile(string fileName, byte* profile)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                var chunks = new SortedDictionary<int, int[]>();
                foreach (int[] s in JpegSegments(b))
                    if (s[0] == 0xE2 && StartsWith(b, s[1], IccHeader))
                        chunks[b[s[1] + IccHeader.Length]] = new[] { s[1] + IccHeader.Length + 2, s[2] - IccHeader.Length - 2 };
                int n = 0;
                foreach (int[] c in chunks.Values)
                    for (int i = 0; i < c[1]; i++) profile[n++] = b[c[0] + i];
                return n;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Decodes a JPEG into rows of rowBytes bytes (packed when 0) of spp samples (1: gray, 3: colour,
        /// BGR when bgr). Returns 1, or -1 on error.
        /// </summary>
        private static int DecodeJpeg(byte[] data, int spp, long rowBytes, bool bgr, byte* dst, out int w, out int h)
        {
            w = h = 0;
            try
            {
                using (var ms = new MemoryStream(data))
                using (var bmp = new Bitmap(ms))
                {
                    w = bmp.Width;
                    h = bmp.Height;
                    if (dst == null) return 1;
                    if (rowBytes == 0) rowBytes = (long)w * spp;
                    BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    try
                    {
                        for (long y = 0; y < h; y++)
                        {
                            byte* s = (byte*)bd.Scan0 + y * bd.Stride, d = dst + y * rowBytes;
                            for (int x = 0; x < w; x++)
                                if (spp == 1) d[x] = s[3 * x + 1];
                                else
                                    for (int c = 0; c < 3; c++) d[x * spp + c] = s[3 * x + (bgr ? c : 2 - c)];
                        }
                    }
                    finally
                    {
                        bmp.UnlockBits(bd);
                    }
                }
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        private static int ReadJpeg(string fileName, long rowBytes, bool bgr, PBuffer buf, long offset)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                int spp = 3, w, h;
                foreach (int[] s in JpegSegments(b))
                    if (IsSof(s[0])) spp = b[s[1] + 5] == 1 ? 1 : 3;
                return DecodeJpeg(b, spp, rowBytes, bgr, Ptr(buf, offset), out w, out h);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Reads a JPEG as RGB (or gray) rows packed at w*spp bytes.</summary>
        public static int ReadJpegFile(string fileName, PBuffer buf, long offset)
        {
            return ReadJpeg(fileName, 0, false, buf, offset);
        }

        /// <summary>Reads a JPEG as BGR (or gray) rows of rowStride bytes.</summary>
        public static int ReadJpegFileAsDib(string fileName, int rowStride, PBuffer buf, long offset)
        {
            return ReadJpeg(fileName, rowStride, true, buf, offset);
        }

        /// <summary>
        /// The JPEG thumbnail in the first length bytes of jpeg: mode 1 gives its size (bits 8), mode 2
        /// also decodes it into image as BGR rows of stride[0] bytes. &gt;0 on success.
        /// </summary>
        public static int ReadJpgThumbnail(PBuffer jpeg, int length, int mode, int[] w, int[] h, int[] bps, int[] stride, PBuffer image)
        {
            byte[] b = new byte[length];
            System.Runtime.InteropServices.Marshal.Copy(jpeg.Address, b, 0, length);
            int r = DecodeJpeg(b, 3, mode == 2 ? stride[0] : 0, true, mode == 2 ? Ptr(image) : null, out w[0], out h[0]);
            bps[0] = 8;
            return r;
        }

        private static void WriteSegment(Stream f, int marker, byte[] head, byte[] data, int offset, int length)
        {
            int n = head.Length + length + 2;
            f.Write(new byte[] { 0xFF, (byte)marker, (byte)(n >> 8), (byte)n }, 0, 4);
            f.Write(head, 0, head.Length);
            f.Write(data, offset, length);
        }

        private static byte[] Latin(string s)
        {
            return Encoding.GetEncoding(28591).GetBytes(s);
        }

        /// <summary>
        /// Writes an RGB (or gray) buffer of rows of rowStride samples as a JPEG of the given quality,
        /// with density, EXIF, the settings of method, the ICC profile and the IPTC data. &gt;0 on success.
        /// </summary>
        public static int WriteJpeg(string fileName, int quality, int[] info, int rowStride, byte[] profile, int[] exif, int[] gps,
            int iptcLen, byte[] iptc, int method, float[] tmParams, PBuffer buf)
        {
            try
            {
                int w = info[0], h = info[1], spp = info[2], inBits = HoldsWords(info, buf, rowStride) ? 16 : 8;
                byte[] jpeg;
                using (var bmp = new Bitmap(w, h, PixelFormat.Format24bppRgb))
                {
                    BitmapData bd = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    for (long y = 0; y < h; y++)
                    {
                        byte* s = Ptr(buf, y * rowStride * (inBits >> 3)), d = (byte*)bd.Scan0 + y * bd.Stride;
                        for (int x = 0; x < w; x++)
                            for (int c = 0; c < 3; c++)
                                d[3 * x + c] = (byte)(ReadSample(s, x * spp + (spp >= 3 ? 2 - c : 0), inBits) * 255f + 0.5f);
                    }
                    bmp.UnlockBits(bd);
                    ImageCodecInfo codec = Array.Find(ImageCodecInfo.GetImageEncoders(), e => e.FormatID == ImageFormat.Jpeg.Guid);
                    var ep = new EncoderParameters(1);
                    ep.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, (long)quality);
                    using (var ms = new MemoryStream())
                    {
                        bmp.Save(ms, codec, ep);
                        jpeg = ms.ToArray();
                    }
                }
                int body = 2;
                foreach (int[] s in JpegSegments(jpeg))
                    if (s[0] >= 0xE0 && s[0] <= 0xEF || s[0] == 0xFE) body = s[3] + 4 + s[2];
                    else break;
                int dpi = info[4] > 0 ? info[4] : 72;
                using (var f = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    f.Write(jpeg, 0, 2);
                    byte[] jfif = { (byte)'J', (byte)'F', (byte)'I', (byte)'F', 0, 1, 1, 1, (byte)(dpi >> 8), (byte)dpi, (byte)(info[5] > 0 ? info[5] >> 8 : dpi >> 8), (byte)(info[5] > 0 ? info[5] : dpi), 0, 0 };
                    WriteSegment(f, 0xE0, jfif, jfif, 0, 0);
                    List<Tag> ifd0 = MainTags(0, info[10], exif), exifTags = ExifTags(exif);
                    if (ifd0.Count + exifTags.Count > 0)
                    {
                        int end;
                        byte[] tiff = LayoutTiff(ifd0, exifTags, out end);
                        WriteSegment(f, 0xE1, Latin("Exif\0\0"), tiff, 0, tiff.Length);
                    }
                    byte[] packet = SettingsPacket(method, tmParams, null);
                    if (packet != null) WriteSegment(f, 0xE1, Latin(XmpHeader), packet, 0, packet.Length);
                    int iccLen = profile == null ? 0 : Math.Min(info[6], profile.Length);
                    for (int i = 0, n = (iccLen + 65518) / 65519; i < n; i++)
                    {
                        byte[] head = Latin(IccHeader + (char)(i + 1) + (char)n);
                        WriteSegment(f, 0xE2, head, profile, i * 65519, Math.Min(65519, iccLen - i * 65519));
                    }
                    if (iptc != null && iptcLen > 0)
                    {
                        byte[] head = Latin(PsHeader + "8BIM\x04\x04\0\0" + (char)(iptcLen >> 24) + (char)((iptcLen >> 16) & 255)
                            + (char)((iptcLen >> 8) & 255) + (char)(iptcLen & 255));
                        byte[] data = new byte[(iptcLen + 1) & ~1];
                        Array.Copy(iptc, data, Math.Min(iptcLen, iptc.Length));
                        WriteSegment(f, 0xED, head, data, 0, data.Length);
                    }
                    f.Write(jpeg, body, jpeg.Length - body);
                }
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
