// Stand-in for the native engine's Photoshop file reader: the header, the image resources (ICC,
// IPTC, EXIF, XMP) and the merged image (gray or RGB; 8, 16 or 32 bits; plain or RLE).
using System;
using System.Collections.Generic;
using System.IO;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        private static int BE16(byte[] b, int p)
        {
            return b[p] << 8 | b[p + 1];
        }

        /// <summary>Image resources ("8BIM" blocks) between start and end: id to {data position, length}.</summary>
        private static Dictionary<int, int[]> PsdResources(byte[] b, int start, int end)
        {
            var d = new Dictionary<int, int[]>();
            int p = start;
            while (p + 12 <= end && StartsWith(b, p, "8BIM"))
            {
                int q = p + 6 + ((b[p + 6] + 2) & ~1), size = BE32(b, q);
                d[BE16(b, p + 4)] = new[] { q + 4, size };
                p = q + 4 + ((size + 1) & ~1);
            }
            return d;
        }

        private static Dictionary<int, int[]> PsdResourceMap(byte[] b)
        {
            int start = 30 + BE32(b, 26) + 4;
            return PsdResources(b, start, start + BE32(b, start - 4));
        }

        /// <summary>Position of the merged image data (its compression word).</summary>
        private static int PsdDataStart(byte[] b)
        {
            int p = 26;
            for (int i = 0; i < 3; i++) p += 4 + BE32(b, p);
            return p;
        }

        /// <summary>
        /// Fills info ([0] width, [1] height, [2] bits, [3] channels, [6] ICC length, [7] data
        /// position) and returns the bits per sample; -3 when the file is not a Photoshop file.
        /// </summary>
        public static int GetPsdInfo(string fileName, int[] info)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                if (!StartsWith(b, 0, "8BPS") || BE16(b, 4) != 1) return -3;
                int depth = BE16(b, 22), mode = BE16(b, 24);
                if ((mode != 1 && mode != 3) || (depth != 8 && depth != 16 && depth != 32)) return -2;
                info[0] = BE32(b, 18);
                info[1] = BE32(b, 14);
                info[2] = depth;
                info[3] = BE16(b, 12);
                int[] r;
                info[6] = PsdResourceMap(b).TryGetValue(1039, out r) ? r[1] : 0;
                info[7] = PsdDataStart(b);
                return depth;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public static int GetPsdIccProfile(string fileName, byte* profile)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                int[] r;
                if (!PsdResourceMap(b).TryGetValue(1039, out r)) return 0;
                for (int i = 0; i < r[1]; i++) profile[i] = b[r[0] + i];
                return r[1];
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Reads the merged image: 32 bits as RGBE (w*4 bytes a row), else 3 samples a pixel (1 for
        /// gray with alpha, as PhotoImage counts them), RGB when rgb is 1 and BGR when 0, in rows of
        /// rowStride samples (packed at w*3 when rowStride is w*channels).
        /// </summary>
        public static int ReadPsdFile(int rgb, string fileName, int[] info, int rowStride, PBuffer buf, long offset)
        {
            try
            {
                byte[] b = File.ReadAllBytes(fileName);
                int w = BE32(b, 18), h = BE32(b, 14), channels = BE16(b, 12), depth = BE16(b, 22), mode = BE16(b, 24);
                int p = PsdDataStart(b), comp = BE16(b, p), bytes = depth >> 3, planeRow = w * bytes;
                int outSpp = channels == 2 ? 1 : 3, used = mode == 3 ? Math.Min(3, channels) : 1;
                if (comp > 1) return -2;
                int counts = p + 2;
                p = counts + (comp == 1 ? 2 * channels * h : 0);
                byte[][] planes = new byte[used][];
                for (int c = 0; c < used; c++)
                {
                    planes[c] = new byte[planeRow * h];
                    for (int y = 0; y < h; y++)
                    {
                        int n = comp == 1 ? BE16(b, counts + 2 * (c * h + y)) : planeRow;
                        if (comp == 1) PackBits(b, p, n, planes[c], (long)y * planeRow, planeRow);
                        else Array.Copy(b, p, planes[c], (long)y * planeRow, planeRow);
                        p += n;
                    }
                }
                byte* dst = Ptr(buf, offset);
                long outRow = depth == 32 ? (long)w * 4 : (rowStride == w * channels ? (long)w * outSpp : rowStride) * bytes;
                float[] v = new float[3];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        for (int c = 0; c < 3; c++)
                        {
                            byte[] pl = planes[Math.Min(c, used - 1)];
                            int q = y * planeRow + x * bytes;
                            v[c] = depth == 8 ? pl[q] / 255f : depth == 16 ? BE16(pl, q) / 65535f : BitConverter.ToSingle(BitConverter.GetBytes(BE32(pl, q)), 0);
                        }
                        if (depth == 32) FloatToRgbe(v[0], v[1], v[2], dst + y * outRow + x * 4);
                        else
                            for (int c = 0; c < outSpp; c++)
                                WriteSample(dst + y * outRow, x * outSpp + c, depth, v[rgb == 0 && outSpp == 3 ? 2 - c : c]);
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
