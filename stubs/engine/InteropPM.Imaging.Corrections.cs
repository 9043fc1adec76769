// Stand-in for the native imaging engine (see InteropPM.cs): corrections (chromatic aberration,
// noise, lens), post-processing (HSL map, contrast curve, saturation, sharpening, straightening),
// mirror-ball unwrapping and pseudo-exposures from one raw photo. Plain versions computed from the
// caller's buffers. There is no lens database here.
using System;
using System.Text;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        private static partial class ImgOps
        {
            /// <summary>
            /// Edge-keeping smoothing: each value moves by mix towards the average of the neighbours
            /// (radius r) that differ from it by less than t.
            /// </summary>
            public static float[] SigmaFilter(float[] c, int w, int h, int r, float t, float mix)
            {
                var o = new float[c.Length];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                        for (int j = 0; j < 3; j++)
                        {
                            float v = c[3 * (y * w + x) + j], s = 0f;
                            int n = 0;
                            for (int yy = Math.Max(0, y - r); yy <= Math.Min(h - 1, y + r); yy++)
                                for (int xx = Math.Max(0, x - r); xx <= Math.Min(w - 1, x + r); xx++)
                                {
                                    float u = c[3 * (yy * w + xx) + j];
                                    if (Math.Abs(u - v) < t) { s += u; n++; }
                                }
                            o[3 * (y * w + x) + j] = v + mix * (s / Math.Max(1, n) - v);
                        }
                return o;
            }

            /// <summary>Hue in degrees (0..359) of an RGB value.</summary>
            public static int Hue(float r, float g, float b)
            {
                float mx = Math.Max(r, Math.Max(g, b)), mn = Math.Min(r, Math.Min(g, b)), d = mx - mn;
                if (d <= 0f) return 0;
                float hue = mx == r ? (g - b) / d : mx == g ? 2f + (b - r) / d : 4f + (r - g) / d;
                return ((int)(hue * 60f) % 360 + 360) % 360;
            }
        }

        #region Chromatic aberration, noise and lens

        /// <summary>
        /// Lateral chromatic aberration: red and blue are each scaled about the centre by the factor
        /// (within ±0.3%) that best lines their edges up with green's, then resampled. Rows of bpr
        /// bytes, 3 samples per pixel (RGBE at 32 bits); the result goes to res.
        /// </summary>
        public static int ca_correct(int w, int h, int bpr, int bps, PBuffer work, PBuffer img, int debug, PBuffer res)
        {
            float[] c = ImgOps.Read(img, 0, w, h, bps == 32 ? w * 4 : bpr / (bps >> 3), 3, bps), o = (float[])c.Clone();
            float cx = w / 2f, cy = h / 2f, rr = Math.Max(cx, cy);
            var g = new float[w * h];
            for (int i = 0; i < g.Length; i++) g[i] = ImgOps.Log2(c[3 * i + 1] + 1e-4f);
            foreach (int ch in new[] { 0, 2 })
            {
                var v = new float[w * h];
                for (int i = 0; i < v.Length; i++) v[i] = ImgOps.Log2(c[3 * i + ch] + 1e-4f);
                float best = 1f;
                double bestErr = double.MaxValue;
                for (int si = -6; si <= 6; si++)
                {
                    float s = 1f + si * 0.0005f;
                    double err = 0;
                    for (int y = 1; y < h - 1; y += 3)
                        for (int x = 1; x < w - 1; x += 3)
                        {
                            float dx = x - cx, dy = y - cy;
                            if (dx * dx + dy * dy < 0.09f * rr * rr) continue;
                            int px = (int)(cx + dx * s + 0.5f), py = (int)(cy + dy * s + 0.5f);
                            if (px < 1 || py < 1 || px >= w - 1 || py >= h - 1) continue;
                            float ex = (g[y * w + x + 1] - g[y * w + x - 1]) - (v[py * w + px + 1] - v[py * w + px - 1]);
                            float ey = (g[(y + 1) * w + x] - g[(y - 1) * w + x]) - (v[(py + 1) * w + px] - v[(py - 1) * w + px]);
                            err += ex * ex + ey * ey;
                        }
                    if (err < bestErr - 1e-9) { bestErr = err; best = s; }
                }
                var t = new float[3];
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        ImgOps.Bilinear(c, w, h, cx + (x - cx) * best, cy + (y - cy) * best, t, 0);
                        o[3 * (y * w + x) + ch] = t[ch];
                    }
            }
            ImgOps.Write(o, res, 0, w, h, bps == 32 ? w * 4 : bpr / (bps >> 3), 3, bps, false);
            return 1;
        }

        /// <summary>Default noise reduction parameters: [0] strength 1, [1] radius 1, [2] threshold 0.06.</summary>
        public static int NR_def(float[] p)
        {
            Array.Clear(p, 0, p.Length);
            p[0] = 1f;
            p[1] = 1f;
            p[2] = 0.06f;
            return p.Length;
        }

        /// <summary>Denoise2 works from its input to its output and needs no work buffer.</summary>
        public static int mem4denoise(int w, int h, int maxMemMB, int nbProc)
        {
            return 0;
        }

        /// <summary>Plain smoothing of an 8/16-bit image (a sigma filter steered by p[0..2]) into dst.</summary>
        public static int Denoise2(int w, int h, int spp, int rowStride, int bps, int maxMem, int nbProc, float[] p, PBuffer work,
                                   PBuffer src, long srcOff, PBuffer dst)
        {
            float[] c = ImgOps.Read(src, srcOff, w, h, rowStride, spp, bps);
            c = ImgOps.SigmaFilter(c, w, h, Math.Max(1, (int)p[1]), p[2] * Math.Max(0.1f, p[0]), Math.Max(0f, Math.Min(1f, p[0])));
            ImgOps.Write(c, dst, 0, w, h, rowStride, spp, bps, false);
            return 1;
        }

        public static int Denoise2(int w, int h, int spp, int rowStride, int bps, int maxMem, int nbProc, float[] p, PBuffer work,
                                   PBuffer src, PBuffer dst)
        {
            return Denoise2(w, h, spp, rowStride, bps, maxMem, nbProc, p, work, src, 0, dst);
        }

        /// <summary>Plain smoothing of an RGBE image on log values; strength 0..100 in type.</summary>
        public static int Denoise1(int type, int w, int h, int rowStride, int spp, int bps, PBuffer img, PBuffer res)
        {
            float[] c = ImgOps.Read(img, 0, w, h, 0, 3, 32);
            for (int i = 0; i < c.Length; i++) c[i] = ImgOps.Log2(c[i] + 1e-9f);
            float s = Math.Max(0f, type) / 100f;
            c = ImgOps.SigmaFilter(c, w, h, 1, 0.3f * Math.Max(0.1f, s), Math.Min(1f, s));
            for (int i = 0; i < c.Length; i++) c[i] = (float)Math.Pow(2.0, c[i]);
            ImgOps.Write(c, res, 0, w, h, 0, 3, 32, false);
            return 1;
        }

        /// <summary>No lens database here: the correction answers -103 (no database).</summary>
        public static int lensCorrectionWithLens(string file, string model, string lens, float ap, float focal, int idx, int[] dim,
                                                 int alignStride, int spp, int bps, PBuffer img, long off, PBuffer res)
        {
            return -103;
        }

        /// <summary>
        /// No lens database here: the answer is the status field "ERR: -103 ..." (hex text, as the
        /// caller reads it) and an empty field ending the list.
        /// </summary>
        public static int getMatchingLenses(string file, string model, string lens, float ap, float focal, PBuffer outBuf, int[] len)
        {
            byte[] msg = Encoding.Default.GetBytes("ERR: -103 No lens correction database");
            byte* p = Ptr(outBuf);
            int n = 0;
            foreach (byte b in msg)
            {
                p[n++] = (byte)"0123456789abcdef"[b >> 4];
                p[n++] = (byte)"0123456789abcdef"[b & 15];
            }
            p[n++] = 0;
            p[n++] = 0;
            len[0] = n;
            return -103;
        }

        #endregion

        #region Post-processing

        /// <summary>
        /// Hue (0..255 for 0..360°), saturation and lightness of each pixel, 3 bytes per pixel; x != 0
        /// says the samples are in BGR order.
        /// </summary>
        public static int get_hsl(int nbProc, int w, int h, int spp, int x, int rowStride, int bps, PBuffer src, PBuffer hslMap)
        {
            float[] c = ImgOps.Read(src, 0, w, h, rowStride, spp, bps);
            byte* m = Ptr(hslMap);
            for (int i = 0; i < w * h; i++)
            {
                float r = c[3 * i + (x != 0 ? 2 : 0)], g = c[3 * i + 1], b = c[3 * i + (x != 0 ? 0 : 2)];
                float mx = Math.Max(r, Math.Max(g, b)), mn = Math.Min(r, Math.Min(g, b)), l = (mx + mn) / 2f;
                float s = mx - mn <= 0f ? 0f : (mx - mn) / (1f - Math.Abs(2f * l - 1f) + 1e-6f);
                m[3 * i] = (byte)(ImgOps.Hue(r, g, b) * 256 / 360);
                m[3 * i + 1] = (byte)(Math.Min(1f, s) * 255f + 0.5f);
                m[3 * i + 2] = (byte)(l * 255f + 0.5f);
            }
            return 1;
        }

        /// <summary>
        /// Post adjustments in place: the 16-bit contrast curve on each sample, saturation scaled by
        /// 1 + satAdj[hue] (hue from the HSL map when given), then sharpening: the detail (value minus
        /// its blur over radius sharpen[1]) multiplied by sharpen[0] where it exceeds sharpen[2] levels.
        /// x != 0 says the samples are in BGR order.
        /// </summary>
        public static int post_adj(int nbProc, int w, int h, int spp, int x, int rowStride, int bps, ushort[] lut16, float[] satAdj,
                                   float[] sharpen, PBuffer hslMap, PBuffer inOut)
        {
            float[] c = ImgOps.Read(inOut, 0, w, h, rowStride, spp, bps);
            if (x != 0) ImgOps.SwapRB(c);
            byte* m = hslMap == null ? null : Ptr(hslMap);
            for (int i = 0; i < w * h; i++)
            {
                if (lut16 != null)
                    for (int j = 0; j < 3; j++) c[3 * i + j] = lut16[(int)(c[3 * i + j] * 65535f + 0.5f)] / 65535f;
                if (satAdj == null) continue;
                int hue = m != null ? m[3 * i] * 360 / 256 : ImgOps.Hue(c[3 * i], c[3 * i + 1], c[3 * i + 2]);
                float f = 1f + satAdj[hue], y = ImgOps.Lum(c[3 * i], c[3 * i + 1], c[3 * i + 2]);
                for (int j = 0; j < 3; j++) c[3 * i + j] = Math.Max(0f, Math.Min(1f, y + f * (c[3 * i + j] - y)));
            }
            if (sharpen != null && sharpen[0] > 0f)
                ImgOps.Sharpen(c, w, h, sharpen[0] - 1f, Math.Max(1, (int)(sharpen[1] + 0.5f)), sharpen[2] / 255f);
            ImgOps.Write(c, inOut, 0, w, h, rowStride, spp, bps, x != 0);
            return 1;
        }

        /// <summary>
        /// Rotation by rot degrees and perspective (vPersp widens or narrows rows from top to bottom,
        /// hPersp columns from left to right), cropped to the largest centred rectangle of the same
        /// shape that stays inside the picture. The result is packed (rows of width x spp samples);
        /// newSize gets its width and height.
        /// </summary>
        public static int straightenImage(int nbProc, float vPersp, float hPersp, float rot, int w, int h, int rowStride, int spp,
                                          int bps, int[] newSize, PBuffer src, PBuffer dst)
        {
            double a = rot * Math.PI / 180.0, cs = Math.Abs(Math.Cos(a)), sn = Math.Abs(Math.Sin(a));
            double s = Math.Min(w / (w * cs + h * sn), h / (w * sn + h * cs)) * (1 - Math.Min(0.5, Math.Abs(vPersp) / 2))
                       * (1 - Math.Min(0.5, Math.Abs(hPersp) / 2));
            int nw = Math.Max(1, (int)(w * s)), nh = Math.Max(1, (int)(h * s));
            float[] c = ImgOps.Read(src, 0, w, h, rowStride, spp, bps), o = new float[nw * nh * 3];
            float ca = (float)Math.Cos(a), sa = (float)Math.Sin(a);
            for (int y = 0; y < nh; y++)
                for (int x = 0; x < nw; x++)
                {
                    float u = x + 0.5f - nw / 2f, v = y + 0.5f - nh / 2f, xr = u * ca - v * sa, yr = u * sa + v * ca;
                    ImgOps.Bilinear(c, w, h, w / 2f - 0.5f + xr * (1 + vPersp * yr / h), h / 2f - 0.5f + yr * (1 + hPersp * xr / w),
                                    o, 3 * (y * nw + x));
                }
            ImgOps.Write(o, dst, 0, nw, nh, nw * spp, spp, bps, false);
            newSize[0] = nw;
            newSize[1] = nh;
            return 1;
        }

        #endregion

        #region Mirror ball and pseudo-exposures

        /// <summary>
        /// Unwraps a mirror-ball photo (w x h) to a 2w x h longitude-latitude panorama, the middle of
        /// the panorama looking back at the camera; bilinear whatever the interpolation asked.
        /// </summary>
        private static void RemapBall(float[] c, int w, int h, float[] o)
        {
            for (int v = 0; v < h; v++)
                for (int u = 0; u < 2 * w; u++)
                {
                    double phi = (u + 0.5) / (2 * w) * 2 * Math.PI - Math.PI, th = (v + 0.5) / h * Math.PI;
                    double dx = Math.Sin(th) * Math.Sin(phi), dy = Math.Cos(th), dz = Math.Sin(th) * Math.Cos(phi) + 1;
                    double n = Math.Sqrt(dx * dx + dy * dy + dz * dz);
                    if (n < 1e-9) { dx = 1; n = 1; }
                    ImgOps.Bilinear(c, w, h, (float)((dx / n + 1) / 2 * w - 0.5), (float)((1 - dy / n) / 2 * h - 0.5), o, 3 * (v * 2 * w + u));
                }
        }

        public static int remap_ldr(int interp, int bps, int w, int h, int rowIn, int rowOut, int spp, PBuffer src, PBuffer dst)
        {
            var o = new float[2 * w * h * 3];
            RemapBall(ImgOps.Read(src, 0, w, h, rowIn, spp, bps), w, h, o);
            ImgOps.Write(o, dst, 0, 2 * w, h, rowOut, spp, bps, false);
            return 1;
        }

        public static int remap_hdr(int interp, int w, int h, PBuffer src, PBuffer dst)
        {
            var o = new float[2 * w * h * 3];
            RemapBall(ImgOps.Read(src, 0, w, h, 0, 3, 32), w, h, o);
            ImgOps.Write(o, dst, 0, 2 * w, h, 0, 3, 32, false);
            return 1;
        }

        /// <summary>
        /// Four exposures of one photo (rows of rowStride samples at bpsIn), at -2, -2/3, +2/3 and +2 EV
        /// (gamma 2.2), written packed one after the other at bpsOut.
        /// </summary>
        public static int createFakeExposures(int nbThr, int w, int h, int spp, int x, int rowStride, int bpsIn, int bpsOut,
                                              PBuffer src, PBuffer dst, PhotomatixCallbacks.ProgressCallback cb)
        {
            float[] c = ImgOps.Read(src, 0, w, h, rowStride, spp, bpsIn);
            for (int i = 0; i < c.Length; i++) c[i] = ImgOps.Pow(c[i], 2.2f);
            for (int k = 0; k < 4; k++)
            {
                float e = (float)Math.Pow(2.0, -2.0 + 4.0 * k / 3.0);
                var o = new float[c.Length];
                for (int i = 0; i < c.Length; i++) o[i] = Math.Min(1f, ImgOps.Pow(c[i] * e, 1f / 2.2f));
                ImgOps.Write(o, dst, k * (long)w * h * spp * (bpsOut >> 3), w, h, w * spp, spp, bpsOut, false);
                ImgOps.Progress(cb, (k + 1) / 4f);
            }
            return 1;
        }

        #endregion
    }
}
