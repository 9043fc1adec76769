// Stand-in for the native imaging engine (see InteropPM.cs): alignment of bracketed frames, the HDR
// merge, ghost detection and removal, ghost mask files, and conversions to and from RGBE. Plain
// versions computed from the caller's buffers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        private static partial class ImgOps
        {
            /// <summary>Averages s x s blocks of a w x h plane.</summary>
            private static float[] Down(float[] a, int w, int h, int s, out int lw, out int lh)
            {
                lw = w / s;
                lh = h / s;
                var o = new float[lw * lh];
                for (int y = 0; y < lh * s; y++)
                    for (int x = 0; x < lw * s; x++) o[(y / s) * lw + x / s] += a[y * w + x];
                for (int i = 0; i < o.Length; i++) o[i] /= s * s;
                return o;
            }

            private static float[] Columns(float[] a, int w, int h, int x0, int x1)
            {
                x1 = Math.Min(x1, w);
                var o = new float[Math.Max(1, (x1 - x0) * h)];
                for (int y = 0, i = 0; y < h; y++)
                    for (int x = x0; x < x1; x++) o[i++] = a[y * w + x];
                return o;
            }

            /// <summary>
            /// The shift (sx, sy) for which frame f at (x + sx, y + sy) matches reference r at (x, y),
            /// found by comparing median threshold bitmaps (which don't depend on the exposure) on a
            /// pyramid: every shift within maxShift of (ix, iy) on the coarsest level, then one pixel
            /// either way on each finer one. Only columns x0..x1 of the reference count.
            /// </summary>
            public static void MtbShift(float[] r, float[] f, int w, int h, int ix, int iy, int maxShift, int x0, int x1,
                                        out int sx, out int sy)
            {
                int levels = 0;
                while ((2 << levels) <= maxShift && Math.Min(w, h) >> (levels + 1) >= 32) levels++;
                sx = (int)Math.Round(ix / (2.0 * (1 << levels)));
                sy = (int)Math.Round(iy / (2.0 * (1 << levels)));
                for (int lv = levels; lv >= 0; lv--)
                {
                    int s = 1 << lv, lw, lh, rad = lv == levels ? (maxShift >> lv) + 1 : 1;
                    float[] a = Down(r, w, h, s, out lw, out lh), b = Down(f, w, h, s, out lw, out lh);
                    float ma = Percentile(Columns(a, lw, lh, x0 / s, x1 / s), 50f), mb = Percentile(Columns(b, lw, lh, x0 / s, x1 / s), 50f);
                    int bx = 0, by = 0, bd = int.MaxValue;
                    double best = double.MaxValue;
                    for (int dy = -rad; dy <= rad; dy++)
                        for (int dx = -rad; dx <= rad; dx++)
                        {
                            int cx = sx * 2 + dx, cy = sy * 2 + dy;
                            long err = 0, cnt = 0;
                            for (int y = Math.Max(0, -cy); y < Math.Min(lh, lh - cy); y++)
                                for (int x = Math.Max(x0 / s, -cx); x < Math.Min(x1 / s, lw - cx); x++)
                                {
                                    float va = a[y * lw + x], vb = b[(y + cy) * lw + x + cx];
                                    if (Math.Abs(va - ma) < 0.015f || Math.Abs(vb - mb) < 0.015f) continue;
                                    cnt++;
                                    if ((va > ma) != (vb > mb)) err++;
                                }
                            double e = cnt > 0 ? (double)err / cnt : 1.0;
                            // Equal scores (as where one frame is clipped) keep the shift nearest the estimate.
                            if (e < best - 1e-9 || (e < best + 1e-9 && dx * dx + dy * dy < bd))
                            {
                                best = e;
                                bx = cx;
                                by = cy;
                                bd = dx * dx + dy * dy;
                            }
                        }
                    sx = bx;
                    sy = by;
                }
            }

            /// <summary>Bilinear sample (clamped at the edges) of 3-value pixels into o[oi..oi+2].</summary>
            public static void Bilinear(float[] c, int w, int h, float x, float y, float[] o, int oi)
            {
                x = Math.Max(0f, Math.Min(w - 1, x));
                y = Math.Max(0f, Math.Min(h - 1, y));
                int ix = (int)x, iy = (int)y, jx = Math.Min(ix + 1, w - 1), jy = Math.Min(iy + 1, h - 1);
                float fx = x - ix, fy = y - iy;
                for (int j = 0; j < 3; j++)
                    o[oi + j] = (c[3 * (iy * w + ix) + j] * (1 - fx) + c[3 * (iy * w + jx) + j] * fx) * (1 - fy)
                              + (c[3 * (jy * w + ix) + j] * (1 - fx) + c[3 * (jy * w + jx) + j] * fx) * fy;
            }

            /// <summary>
            /// Frame f (w x h) resampled to nw x nh: output pixel (x, y) takes the frame at
            /// R(a)((x, y) + (ox, oy) - c) + c + t, c being the frame's centre.
            /// </summary>
            public static float[] Warp(float[] f, int w, int h, int nw, int nh, int ox, int oy, float tx, float ty, float a)
            {
                float cs = (float)Math.Cos(a), sn = (float)Math.Sin(a), cx = w / 2f, cy = h / 2f;
                var o = new float[nw * nh * 3];
                for (int y = 0; y < nh; y++)
                    for (int x = 0; x < nw; x++)
                    {
                        float qx = x + ox - cx, qy = y + oy - cy;
                        Bilinear(f, w, h, cs * qx - sn * qy + cx + tx, sn * qx + cs * qy + cy + ty, o, 3 * (y * nw + x));
                    }
                return o;
            }

            /// <summary>
            /// Relative exposures of the n frames: deltaT when every value is given, otherwise measured
            /// between frames ordered by brightness from the pixels well exposed in both (the frames'
            /// luminance, which frameLums gives, is only asked for then).
            /// </summary>
            public static float[] Exposures(int n, float[] deltaT, float gamma, Func<float[][]> frameLums)
            {
                var e = new float[n];
                bool ok = deltaT != null && deltaT.Length >= n;
                for (int k = 0; ok && k < n; k++) ok = deltaT[k] > 0 && !float.IsInfinity(deltaT[k]);
                if (ok)
                {
                    Array.Copy(deltaT, e, n);
                    return e;
                }
                float[][] lum = frameLums();
                var mean = new float[n];
                var order = new int[n];
                for (int k = 0; k < n; k++)
                {
                    order[k] = k;
                    foreach (float v in lum[k]) mean[k] += v;
                }
                Array.Sort((float[])mean.Clone(), order);
                e[order[0]] = 1f;
                for (int i = 1; i < n; i++)
                {
                    float[] a = lum[order[i - 1]], b = lum[order[i]];
                    double sa = 0, sb = 0;
                    for (int p = 0; p < a.Length; p++)
                        if (a[p] > 0.1f && a[p] < 0.9f && b[p] > 0.1f && b[p] < 0.9f)
                        {
                            sa += Pow(a[p], gamma);
                            sb += Pow(b[p], gamma);
                        }
                    e[order[i]] = e[order[i - 1]] * (sa > 0 && sb > sa ? (float)(sb / sa) : 2f);
                }
                return e;
            }

            public static float Median(float[] v)
            {
                var s = (float[])v.Clone();
                Array.Sort(s);
                return s[s.Length / 2];
            }

            /// <summary>Minimum (of positive values), maximum and average luminance of linear pixels.</summary>
            public static void MinMaxAvg(float[] c, float[] mmm)
            {
                float mn = float.MaxValue, mx = 0f;
                double sum = 0;
                for (int i = 0; i < c.Length; i += 3)
                {
                    float l = Lum(c[i], c[i + 1], c[i + 2]);
                    if (l > 0 && l < mn) mn = l;
                    if (l > mx) mx = l;
                    sum += l;
                }
                mmm[0] = mn == float.MaxValue ? 0f : mn;
                mmm[1] = mx;
                mmm[2] = (float)(sum / Math.Max(1, c.Length / 3));
            }

            public static bool MaskBit(byte* m, long i)
            {
                return (m[i >> 3] & (0x80 >> (int)(i & 7))) != 0;
            }
        }

        #region Alignment

        /// <summary>Aligns the frames of the big buffer on the middle one by translation; see Align.</summary>
        public static int tr_align(float maxShift, int nb, int w, int h, int spp, int bps, int[] dims, PBuffer big,
                                   PhotomatixCallbacks.ProgressCallback cb)
        {
            int m = (int)(maxShift * Math.Min(w, h));
            return Align(false, m, nb, w, h, spp, bps, dims, big, cb);
        }

        /// <summary>
        /// Aligns by translation and rotation: the rotation comes from the different vertical shifts of
        /// the left and right quarters. The perspective flag is not used.
        /// </summary>
        public static int rt_align(int nProc, int sx, int sy, int persp, int nb, int w, int h, int spp, int bps, int[] dims,
                                   PBuffer big, PhotomatixCallbacks.ProgressCallback cb)
        {
            return Align(true, Math.Max(sx, sy), nb, w, h, spp, bps, dims, big, cb);
        }

        /// <summary>
        /// Finds each frame's shift against the middle frame by luminance, then rewrites the frames in
        /// place: with dims[0] == 0 cropped to the area all frames cover (frames repacked at the new
        /// size, which dims returns), otherwise at the same size with the edges repeated.
        /// </summary>
        private static int Align(bool rotate, int maxShift, int nb, int w, int h, int spp, int bps, int[] dims, PBuffer big,
                                 PhotomatixCallbacks.ProgressCallback cb)
        {
            bool noCrop = dims[0] != 0;
            int refIndex = nb / 2;
            float[][] lum = ImgOps.FrameLums(big, nb, w, h, spp, bps);
            var tx = new float[nb];
            var ty = new float[nb];
            var an = new float[nb];
            int l = 0, t = 0, r = w, b = h;
            for (int k = 0; k < nb; k++)
            {
                if (k != refIndex)
                {
                    int x, y, lx, ly, rx, ry;
                    ImgOps.MtbShift(lum[refIndex], lum[k], w, h, 0, 0, Math.Max(1, maxShift), 0, w, out x, out y);
                    tx[k] = x;
                    ty[k] = y;
                    if (rotate)
                    {
                        int m = Math.Max(2, w / 64);
                        ImgOps.MtbShift(lum[refIndex], lum[k], w, h, x, y, m, 0, w / 4, out lx, out ly);
                        ImgOps.MtbShift(lum[refIndex], lum[k], w, h, x, y, m, w - w / 4, w, out rx, out ry);
                        an[k] = (float)Math.Asin((ry - ly) / (w * 0.75));
                    }
                }
                int mx = (int)Math.Ceiling(Math.Abs(Math.Sin(an[k])) * h / 2), my = (int)Math.Ceiling(Math.Abs(Math.Sin(an[k])) * w / 2);
                l = Math.Max(l, (int)Math.Max(0, -tx[k]) + mx);
                t = Math.Max(t, (int)Math.Max(0, -ty[k]) + my);
                r = Math.Min(r, (int)Math.Min(w, w - tx[k]) - mx);
                b = Math.Min(b, (int)Math.Min(h, h - ty[k]) - my);
                ImgOps.Progress(cb, 0.8f * (k + 1) / nb);
            }
            if (noCrop || r - l < 8 || b - t < 8)
            {
                l = t = 0;
                r = w;
                b = h;
            }
            long oldFrame = (long)w * h * spp * (bps >> 3), newFrame = (long)(r - l) * (b - t) * spp * (bps >> 3);
            for (int k = 0; k < nb; k++)
            {
                // Frame k's new slot never reaches past its old one, so later frames are still intact.
                float[] f = ImgOps.Read(big, k * oldFrame, w, h, w * spp, spp, bps);
                ImgOps.Write(ImgOps.Warp(f, w, h, r - l, b - t, l, t, tx[k], ty[k], an[k]), big, k * newFrame, r - l, b - t,
                             (r - l) * spp, spp, bps, false);
            }
            dims[0] = r - l;
            dims[1] = b - t;
            ImgOps.Progress(cb, 1f);
            return 1;
        }

        #endregion

        #region HDR merge and ghosts

        /// <summary>
        /// Merges the frames of the big buffer into one RGBE image at result + resOff: each pixel is
        /// the average of the frames' linearised values (gamma curve[0], else 2.2) brought to the
        /// middle exposure by their exposure ratios, weighted by how well exposed the frame is there.
        /// mmm gets the minimum, maximum and average luminance.
        /// </summary>
        public static int pm_hdr_merge(PhotomatixCallbacks.ProgressCallback cb, int a, int n, int w, int h, int spp, int bps,
                                       int b, float[] curve, int c, float[] deltaT, PBuffer big, float[] mmm,
                                       PBuffer result, long resOff)
        {
            float gamma = curve != null && curve.Length > 0 && curve[0] > 0.99f && curve[0] < 2.9f ? curve[0] : 2.2f;
            long frame = (long)w * h * spp * (bps >> 3);
            float[] e = ImgOps.Exposures(n, deltaT, gamma, () => ImgOps.FrameLums(big, n, w, h, spp, bps));
            float med = ImgOps.Median(e);
            int dark = 0, bright = 0;
            for (int k = 1; k < n; k++)
            {
                if (e[k] < e[dark]) dark = k;
                if (e[k] > e[bright]) bright = k;
            }
            var acc = new float[w * h * 3];
            var ws = new float[w * h];
            for (int k = 0; k < n; k++)
            {
                float[] f = ImgOps.Read(big, k * frame, w, h, w * spp, spp, bps);
                float s = med / e[k];
                for (int i = 0; i < ws.Length; i++)
                {
                    float m = Math.Max(f[3 * i], Math.Max(f[3 * i + 1], f[3 * i + 2]));
                    float wt = m > 0.98f ? 0f : 1f - Math.Abs(2f * m - 1f);
                    if ((k == dark && m > 0.5f) || (k == bright && m <= 0.5f)) wt = Math.Max(wt, 1e-4f);
                    for (int j = 0; j < 3; j++) acc[3 * i + j] += wt * ImgOps.Pow(f[3 * i + j], gamma) * s;
                    ws[i] += wt;
                }
                ImgOps.Progress(cb, 0.9f * (k + 1) / n);
            }
            for (int i = 0; i < ws.Length; i++)
                for (int j = 0; j < 3; j++) acc[3 * i + j] = ws[i] > 0 ? acc[3 * i + j] / ws[i] : 0f;
            ImgOps.MinMaxAvg(acc, mmm);
            ImgOps.Write(acc, result, resOff, w, h, 0, 3, 32, false);
            ImgOps.Progress(cb, 1f);
            return 1;
        }

        /// <summary>
        /// Marks (one bit per pixel, first pixel in the high bit) where the frames disagree once
        /// brought to one exposure: two well-exposed frames whose values differ by more than a ratio
        /// that falls as the strength p[0] rises. The mask is widened by two pixels.
        /// </summary>
        public static int pm_ghost_detect(float[] p, int n, int w, int h, int spp, int bps, int useMask, int maskVal,
                                          float[] deltaT, PBuffer big, PBuffer ghostMask)
        {
            float[][] lum = ImgOps.FrameLums(big, n, w, h, spp, bps);
            float[] e = ImgOps.Exposures(n, deltaT, 2.2f, () => lum);
            for (int k = 0; k < n; k++) lum[k] = ImgOps.Blur(lum[k], w, h, 1);
            float thr = 1f + 0.6f / (1f + Math.Max(0f, p[0]));
            var g = new float[w * h];
            for (int i = 0; i < g.Length; i++)
            {
                float lo = float.MaxValue, hi = 0f;
                for (int k = 0; k < n; k++)
                {
                    float v = lum[k][i];
                    if (v < 0.06f || v > 0.94f) continue;
                    float rad = ImgOps.Pow(v, 2.2f) / e[k];
                    lo = Math.Min(lo, rad);
                    hi = Math.Max(hi, rad);
                }
                g[i] = hi > lo * thr ? 1f : 0f;
            }
            g = ImgOps.Blur(g, w, h, 2);
            byte* m = Ptr(ghostMask);
            int count = 0;
            for (long i = 0; i < g.Length; i++)
                if (g[i] > 0.01f)
                {
                    m[i >> 3] |= (byte)(0x80 >> (int)(i & 7));
                    count++;
                }
            return count;
        }

        /// <summary>
        /// Puts the base frames' pixels back where the ghost mask marks them. group holds the
        /// nLayers - 1 base frames (8-bit, packed) followed by the merged RGBE image; mask plane k
        /// (w x h bits) belongs to base frame k, whose values are brought to the merged image's scale
        /// by comparing the two where the frame is well exposed. The result is written as RGBE to out.
        /// </summary>
        public static int pm_deghost(InteropPMStructs.optim_param_struct o, PhotomatixCallbacks.ProgressCallback cb, float[] p,
                                     int nLayers, int w, int h, int a, int b, int spp, int c, int d, int e, int f, long lenPyr,
                                     int g, int hh, float[] deltaTG, PBuffer group, int[] fixedExpo, PBuffer ghostMask,
                                     float[] mmm, PBuffer outBuf)
        {
            int dg = nLayers - 1;
            long plane = (long)w * h;
            float[] hdr = ImgOps.Read(group, dg * plane * spp, w, h, 0, 3, 32);
            byte* m = ghostMask == null ? null : Ptr(ghostMask);
            for (int k = 0; k < dg && m != null; k++)
            {
                float[] lin = ImgOps.Read(group, k * plane * spp, w, h, w * spp, spp, 8);
                double sh = 0, sl = 0;
                for (int i = 0; i < plane; i++)
                {
                    float v = ImgOps.Lum(lin[3 * i], lin[3 * i + 1], lin[3 * i + 2]);
                    if (v < 0.1f || v > 0.9f || ImgOps.MaskBit(m, k * plane + i)) continue;
                    sh += ImgOps.Lum(hdr[3 * i], hdr[3 * i + 1], hdr[3 * i + 2]);
                    sl += ImgOps.Pow(v, 2.2f);
                }
                float s = sl > 0 ? (float)(sh / sl) : 1f;
                for (int i = 0; i < plane; i++)
                    if (ImgOps.MaskBit(m, k * plane + i))
                        for (int j = 0; j < 3; j++) hdr[3 * i + j] = ImgOps.Pow(lin[3 * i + j], 2.2f) * s;
                ImgOps.Progress(cb, (k + 1f) / dg);
            }
            ImgOps.MinMaxAvg(hdr, mmm);
            ImgOps.Write(hdr, outBuf, 0, w, h, 0, 3, 32, false);
            return 1;
        }

        // Ghost mask files are plain text: the first line holds "<width> <height>" of the image,
        // every further line one contour "<image index> x1 y1 x2 y2 ...", in pixels with y measured
        // up from the bottom edge. Empty lines and lines starting with '#' are skipped.
        private static List<int[]> ReadMaskFile(string file, out int w, out int h)
        {
            w = h = 0;
            var contours = new List<int[]>();
            try
            {
                foreach (string line in File.ReadAllLines(file))
                {
                    string s = line.Trim();
                    if (s.Length == 0 || s[0] == '#') continue;
                    string[] f = s.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    var v = new int[f.Length];
                    for (int i = 0; i < f.Length; i++) v[i] = int.Parse(f[i], CultureInfo.InvariantCulture);
                    if (w == 0 && v.Length == 2) { w = v[0]; h = v[1]; }
                    else if (v.Length >= 3 && v.Length % 2 == 1) contours.Add(v);
                    else return null;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is FormatException || ex is OverflowException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return null;
            }
            return w > 0 && h > 0 ? contours : null;
        }

        /// <summary>The mask file's image size and contour count; returns the number of points, or -1.</summary>
        public static int get_mask_info(string file, int[] w, int[] h, int[] nContours)
        {
            int mw, mh, points = 0;
            List<int[]> c = ReadMaskFile(file, out mw, out mh);
            if (c == null) return -1;
            foreach (int[] v in c) points += v.Length / 2;
            w[0] = mw;
            h[0] = mh;
            nContours[0] = c.Count;
            return points;
        }

        /// <summary>Each contour's image index and point count, and all points as x, y pairs.</summary>
        public static int get_mask_data(string file, int[] idx, int[] sizes, int[] coords)
        {
            int mw, mh, k = 0;
            List<int[]> c = ReadMaskFile(file, out mw, out mh);
            if (c == null) return -1;
            for (int i = 0; i < c.Count && i < idx.Length; i++)
            {
                idx[i] = c[i][0];
                sizes[i] = c[i].Length / 2;
                for (int j = 1; j < c[i].Length && k < coords.Length; j++) coords[k++] = c[i][j];
            }
            return c.Count;
        }

        #endregion

        #region RGBE conversions

        /// <summary>
        /// An 8-bit rendering of an RGBE image (rows of strideInPixels samples): each value scaled so
        /// that the brightest half percent reaches factor, then raised to gamma.
        /// </summary>
        public static int generateOriginalFromHDR(int w, int h, int strideInPixels, int spp, float[] lut, float gamma,
                                                  float whitePoint, float factor, PBuffer src, PBuffer dst)
        {
            float[] c = ImgOps.Read(src, 0, w, h, 0, 3, 32);
            float white = Math.Max(1e-9f, ImgOps.Percentile(ImgOps.Lum(c), 99.5f));
            for (int i = 0; i < c.Length; i++) c[i] = ImgOps.Pow(c[i] / white * factor, gamma);
            ImgOps.Write(c, dst, 0, w, h, strideInPixels, spp, 8, false);
            return 1;
        }

        /// <summary>An 8/16-bit image (rows of rowIn samples) to RGBE through the camera curve.</summary>
        public static int convert_to_rgbe(int bps, int w, int h, int spp, int rowIn, int x, float[] camCurve, PBuffer src,
                                          long srcOff, PBuffer dst)
        {
            float[] c = ImgOps.Read(src, srcOff, w, h, rowIn, spp, bps);
            ImgOps.Linearise(c, camCurve);
            ImgOps.Write(c, dst, 0, w, h, 0, 3, 32, false);
            return 1;
        }

        #endregion
    }
}
