// Stand-in for the native engine's licence functions and watermark. No key is made or accepted
// here: every key check refuses, so the program is the unregistered edition; pmgj stamps a visible
// mark into each result and RemoveWatermark refuses, so no result loses its mark.
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        // Key checks: 0 is never the value their callers accept (1, or 3 and above).
        public static int clef20(int productCode, string key) { return 0; }

        public static int gjcheck_psplugin(string key, string userId, int userIdLength) { return 0; }

        public static int ser_pml(string key) { return 0; }

        public static int ser_pmp32(string key) { return 0; }

        public static int pm_check_v4(string key) { return 0; }

        public static int pm_check_old(string userId, string key) { return 0; }

        /// <summary>The value BatchProcessor hands the batch program with -Z: the calling process's id. It unlocks nothing.</summary>
        public static uint bk()
        {
            return (uint)Process.GetCurrentProcess().Id;
        }

        // The mark: "TRIAL" in 5x7 cells, light grey with a dark shadow, at the lower right.
        private static readonly byte[] MarkFont =
        {
            0x1F, 4, 4, 4, 4, 4, 4, 0x1E, 0x11, 0x11, 0x1E, 0x14, 0x12, 0x11, 0x0E, 4, 4, 4, 4, 4, 0x0E,
            0x0E, 0x11, 0x11, 0x1F, 0x11, 0x11, 0x11, 0x10, 0x10, 0x10, 0x10, 0x10, 0x10, 0x1F
        };

        /// <summary>Whether the pixel dx, dy from the mark's corner falls in a letter, with cells of the given size.</summary>
        private static bool MarkAt(int dx, int dy, int cell)
        {
            int cx = dx / cell, cy = dy / cell;
            if (dx < 0 || dy < 0 || cy > 6 || cx >= 30 || cx % 6 == 5) return false;
            return (MarkFont[cx / 6 * 7 + cy] >> (4 - cx % 6) & 1) != 0;
        }

        /// <summary>
        /// Stamps the mark into an image (8 or 16 bits in rows of rowStride samples, or RGBE at 32
        /// bits). The .dat file named by the callers is not needed.
        /// </summary>
        public static int pmgj(int w, int h, int rowStride, int spp, int bps, string datFile, PBuffer image)
        {
            int cell = Math.Max(1, Math.Min(Math.Min(w, h) / 60, w / 40));
            int x0 = w - 31 * cell, y0 = h - 9 * cell, shadow = Math.Max(1, cell / 3);
            byte* p = Ptr(image);
            for (int y = Math.Max(0, y0); y < h; y++)
                for (int x = Math.Max(0, x0); x < w; x++)
                {
                    float v;
                    if (MarkAt(x - x0, y - y0, cell)) v = 0.9f;
                    else if (MarkAt(x - x0 - shadow, y - y0 - shadow, cell)) v = 0.1f;
                    else continue;
                    if (bps == 32) FloatToRgbe(v, v, v, p + ((long)y * w + x) * 4);
                    else
                        for (int c = 0; c < spp; c++) WriteSample(p + (long)y * rowStride * (bps >> 3), x * spp + c, bps, v);
                }
            return 1;
        }

        /// <summary>Refuses: the watermark stays. Returns -1, the error code.</summary>
        public static int RemoveWatermark(int w, int h, int rowStride, int spp, int bps, string datFile, PBuffer image)
        {
            return -1;
        }

        /// <summary>
        /// The display colour-profile calls. There is no Windows display device context here: CreateDC
        /// gives none, so the callers find no display profile.
        /// </summary>
        public static class Cms
        {
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct DISPLAY_DEVICE
            {
                public int cb;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string DeviceName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceString;
                public int StateFlags;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceID;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string DeviceKey;
            }

            public static int CreateDC(string driver, string device, int output, int initData) { return 0; }

            public static int SetICMMode(int hdc, int mode) { return 0; }

            public static int GetProfileForDC(int hdc, int* size, byte* name) { return 0; }
        }
    }
}
