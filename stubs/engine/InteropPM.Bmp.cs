// Stand-in for the native engine's Windows bitmap functions: the header of a .bmp file, and 24-bit
// .bmp writing.
using System;
using System.IO;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        /// <summary>Fills info ([0] width, [1] height, [2] samples, [3] 8, [4]/[5] dpi) and returns 8.</summary>
        public static int GetBmpInfo(string fileName, int[] info)
        {
            try
            {
                byte[] b = new byte[54];
                using (var f = File.OpenRead(fileName)) f.Read(b, 0, 54);
                if (b[0] != 'B' || b[1] != 'M') return -1;
                info[0] = BitConverter.ToInt32(b, 18);
                info[1] = Math.Abs(BitConverter.ToInt32(b, 22));
                info[2] = Math.Max(1, BitConverter.ToUInt16(b, 28) / 8);
                info[3] = 8;
                info[4] = (int)(BitConverter.ToInt32(b, 38) * 0.0254 + 0.5);
                info[5] = (int)(BitConverter.ToInt32(b, 42) * 0.0254 + 0.5);
                return 8;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Writes an RGB (or gray) 8- or 16-bit buffer, rows of rowStride samples, as a 24-bit .bmp.</summary>
        public static int WriteBmp(string fileName, int w, int h, int rowStride, int spp, int bps, PBuffer buf)
        {
            try
            {
                int row = (w * 3 + 3) & ~3;
                byte[] head = new byte[54], line = new byte[row];
                head[0] = (byte)'B';
                head[1] = (byte)'M';
                Put(head, 2, 54L + (long)row * h, 4);
                Put(head, 10, 54, 4);
                Put(head, 14, 40, 4);
                Put(head, 18, w, 4);
                Put(head, 22, h, 4);
                Put(head, 26, 1, 2);
                Put(head, 28, 24, 2);
                Put(head, 34, (long)row * h, 4);
                using (var f = new BufferedStream(new FileStream(fileName, FileMode.Create, FileAccess.Write), 1 << 20))
                {
                    f.Write(head, 0, 54);
                    for (long y = h - 1; y >= 0; y--)
                    {
                        byte* s = Ptr(buf, y * rowStride * (bps >> 3));
                        for (int x = 0; x < w; x++)
                            for (int c = 0; c < 3; c++)
                                line[3 * x + c] = (byte)(ReadSample(s, x * spp + (spp >= 3 ? 2 - c : 0), bps) * 255f + 0.5f);
                        f.Write(line, 0, row);
                    }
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
