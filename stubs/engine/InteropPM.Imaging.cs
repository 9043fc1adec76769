// Stand-in for the native imaging engine, second half (see InteropPM.cs): the image helpers shared
// by the imaging functions, and the exposure and curve functions. Each function does a plain
// version of its work on the caller's buffers; the other InteropPM.Imaging.*.cs files hold the
// merge, tone mapping, fusion and correction functions.
using System;
using System.Collections.Generic;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        /// <summary>
        /// Helpers of the imaging functions. Images are handled as float arrays of 3 values per
        /// pixel: 0..1 for 8/16-bit samples, linear values for 32-bit RGBE. Row strides of 8/16-bit
        /// images count samples (bytes at 8 bits), as the callers pass them.
        /// </summary>
        private static partial class ImgOps
        {
            public static void Progress(PhotomatixCallbacks.ProgressCallback cb, float f)
            {
                int cancel = 0;
                if (cb != null) cb(f, ref cancel);
            }

            public static float[] Read(byte* p, int w, int h, int row, int spp, int bps)
            {
                var c = new float[w * h * 3];
                for (int y = 0, i = 0; y < h; y++)
                {
                    byte* r = bps == 32 ? p + (long)y * w * 4 : p + (long)y * row * (bps >> 3);
                    for (int x = 0; x < w; x++, i += 3)
                    {
                        if (bps == 32) RgbeToFloat(r + x * 4, out c[i], out c[i + 1], out c[i + 2]);
                        else
                            for (int k = 0; k < 3; k++)
                                c[i + k] = ReadSample(r, x * spp + (spp < 3 ? 0 : k), bps);
                    }
                }
                return c;
            }

            public static float[] Read(PBuffer b, long off, int w, int h, int row, int spp, int bps)
            {
                return Read(Ptr(b, off), w, h, row, spp, bps);
            }

            /// <summary>Writes 3 values per pixel; swap writes them in reverse (RGB to BGR).</summary>
            public static void Write(float[] c, byte* p, int w, int h, int row, int spp, int bps, bool swap)
            {
                for (int y = 0, i = 0; y < h; y++)
                {
                    byte* r = bps == 32 ? p + (long)y * w * 4 : p + (long)y * row * (bps >> 3);
                    for (int x = 0; x < w; x++, i += 3)
                    {
                        float a = c[i], g = c[i + 1], b = c[i + 2];
                        if (swap) { a = b; b = c[i]; }
                        if (bps == 32) { FloatToRgbe(a, g, b, r + x * 4); continue; }
                        if (spp < 3) { WriteSample(r, x * spp, bps, Lum(a, g, b)); continue; }
                        WriteSample(r, x * spp, bps, a);
                        WriteSample(r, x * spp + 1, bps, g);
                        WriteSample(r, x * spp + 2, bps, b);
                        for (int k = 3; k < spp; k++) WriteSample(r, x * spp + k, bps, 1f);
                    }
                }
            }

            public static void Write(float[] c, PBuffer b, long off, int w, int h, int row, int spp, int bps, bool swap)
            {
                Write(c, Ptr(b, off), w, h, row, spp, bps, swap);
            }

            /// <summary>Swaps the first and third of the 3 values of each pixel (RGB to BGR and back).</summary>
            public static void SwapRB(float[] c)
            {
                for (int i = 0; i < c.Length; i += 3)
                {
                    float r = c[i + 2];
                    c[i + 2] = c[i];
                    c[i] = r;
                }
            }

            public static float Lum(float r, float g, float b)
            {
                return 0.2126f * r + 0.7152f * g + 0.0722f * b;
            }

            public static float[] Lum(float[] c)
            {
                var l = new float[c.Length / 3];
                for (int i = 0; i < l.Length; i++) l[i] = Lum(c[3 * i], c[3 * i + 1], c[3 * i + 2]);
                return l;
            }

            public static float Log2(float v)
            {
                return (float)Math.Log(Math.Max(v, 1e-9f), 2.0);
            }

            public static float Pow(float v, float e)
            {
                return v <= 0f ? 0f : (float)Math.Pow(v, e);
            }

            /// <summary>The value below which pct percent of a (sub-sampled) array lies.</summary>
            public static float Percentile(float[] a, float pct)
            {
                int step = Math.Max(1, a.Length / 65536);
                var s = new float[(a.Length + step - 1) / step];
                for (int i = 0, j = 0; j < s.Length; i += step, j++) s[j] = a[i];
                Array.Sort(s);
                int k = (int)(pct / 100f * (s.Length - 1) + 0.5f);
                return s[Math.Max(0, Math.Min(s.Length - 1, k))];
            }

            /// <summary>Three box-blur passes with edge clamping, close to a Gaussian of radius r.</summary>
            public static float[] Blur(float[] a, int w, int h, int r)
            {
                var o = (float[])a.Clone();
                if (r < 1) return o;
                var t = new float[Math.Max(w, h)];
                for (int pass = 0; pass < 3; pass++)
                {
                    for (int y = 0; y < h; y++) BoxLine(o, y * w, 1, w, r, t);
                    for (int x = 0; x < w; x++) BoxLine(o, x, w, h, r, t);
                }
                return o;
            }

            private static void BoxLine(float[] a, int start, int step, int n, int r, float[] t)
            {
                for (int i = 0; i < n; i++) t[i] = a[start + i * step];
                float sum = 0f;
                for (int i = -r; i <= r; i++) sum += t[Math.Max(0, Math.Min(n - 1, i))];
                for (int i = 0; i < n; i++)
                {
                    a[start + i * step] = sum / (2 * r + 1);
                    sum += t[Math.Min(n - 1, i + r + 1)] - t[Math.Max(0, i - r)];
                }
            }

            /// <summary>
            /// The finishing steps of the tone mappers and fusions, on display values 0..1: black and
            /// white points as percentages of clipped pixels, a gamma exponent on luminance, a
            /// saturation factor and a colour temperature shift (slider -10..10), then clipping.
            /// </summary>
            public static void Finish(float[] c, float sat, float temperature, float gamma, float whitePct, float blackPct)
            {
                float[] l = Lum(c);
                float lo = 0f, hi = 1f;
                if (blackPct > 0f) lo = Percentile(l, Math.Min(blackPct, 50f));
                if (whitePct > 0f) hi = Percentile(l, 100f - Math.Min(whitePct, 50f));
                if (hi <= lo + 1e-4f) { lo = 0f; hi = 1f; }
                for (int i = 0; i < l.Length; i++)
                {
                    float ny = Pow(Math.Max(0f, Math.Min(1f, (l[i] - lo) / (hi - lo))), gamma);
                    float k = l[i] > 1e-6f ? ny / l[i] : 0f;
                    for (int j = 0; j < 3; j++)
                    {
                        float v = c[3 * i + j] * k;
                        v = ny + sat * (v - ny);
                        if (j == 0) v *= 1f + 0.03f * temperature;
                        if (j == 2) v *= 1f - 0.03f * temperature;
                        c[3 * i + j] = Math.Max(0f, Math.Min(1f, v));
                    }
                }
            }

            /// <summary>Gamma exponent of a brightness slider (-10..10): positive values brighten.</summary>
            public static float GammaOf(float slider)
            {
                return (float)Math.Pow(2.0, -slider / 10.0);
            }

            /// <summary>Saturation factor of a saturation slider (-10..10): 0 keeps the colours.</summary>
            public static float SatOf(float slider)
            {
                return Math.Max(0f, 1f + slider / 10f);
            }

            /// <summary>Unsharp mask on luminance: detail (value minus blur) scaled by amount.</summary>
            public static void Sharpen(float[] c, int w, int h, float amount, int radius, float threshold)
            {
                if (amount <= 0f) return;
                float[] l = Lum(c), b = Blur(l, w, h, Math.Max(1, radius));
                for (int i = 0; i < l.Length; i++)
                {
                    float d = l[i] - b[i];
                    if (Math.Abs(d) < threshold) continue;
                    for (int j = 0; j < 3; j++) c[3 * i + j] = Math.Max(0f, Math.Min(1f, c[3 * i + j] + amount * d));
                }
            }

            /// <summary>0..1 values to linear ones through a camera curve (gamma 2.2 without one).</summary>
            public static void Linearise(float[] c, float[] camCurve)
            {
                int n = camCurve == null ? 0 : camCurve.Length;
                for (int i = 0; i < c.Length; i++)
                    c[i] = n >= 256 ? camCurve[(int)(Math.Max(0f, Math.Min(1f, c[i])) * (n - 1) + 0.5f)] : Pow(c[i], 2.2f);
            }

            /// <summary>Luminance of each of the nb frames of a packed big buffer, as 0..1 values.</summary>
            public static float[][] FrameLums(PBuffer big, int nb, int w, int h, int spp, int bps)
            {
                long frame = (long)w * h * spp * (bps >> 3);
                var lum = new float[nb][];
                for (int k = 0; k < nb; k++) lum[k] = Lum(Read(big, k * frame, w, h, w * spp, spp, bps));
                return lum;
            }
        }

        #region Exposures and curves

        /// <summary>
        /// Seven EXIF values per image (exposure time and aperture as rationals, ISO at 5) in; the
        /// exposure of each image (time x ISO/100 / aperture², or 0 when the time is missing) out in
        /// the first nb slots. Aperture and ISO count only when every image has them.
        /// </summary>
        public static int GetEV(int nb, float[] exif)
        {
            bool allN = true, allIso = true;
            for (int i = 0; i < nb; i++)
            {
                allN &= exif[i * 7 + 2] > 0 && exif[i * 7 + 3] > 0;
                allIso &= exif[i * 7 + 5] > 0;
            }
            var ev = new float[nb];
            for (int i = 0; i < nb; i++)
            {
                float[] e = { exif[i * 7], exif[i * 7 + 1], exif[i * 7 + 2], exif[i * 7 + 3], exif[i * 7 + 5] };
                if (e[0] <= 0 || e[1] <= 0) continue;
                float n = allN ? e[2] / e[3] : 1f;
                ev[i] = e[0] / e[1] * (allIso ? e[4] / 100f : 1f) / (n * n);
            }
            Array.Copy(ev, exif, nb);
            return nb;
        }

        /// <summary>
        /// Exposures guessed from the image medians: with an EV spacing, the images ordered by median
        /// are that many EV apart; without one, each exposure follows its linearised median.
        /// </summary>
        public static int GuessEV(int isThumb, int n, float evSpacing, int[] medians, float[] deltaT)
        {
            int max = 1;
            for (int i = 0; i < n; i++) max = Math.Max(max, medians[i]);
            for (int i = 0; i < n; i++)
            {
                if (evSpacing > 0)
                {
                    int rank = 0;
                    for (int j = 0; j < n; j++)
                        if (medians[j] < medians[i] || (medians[j] == medians[i] && j < i)) rank++;
                    deltaT[i] = (float)Math.Pow(2.0, evSpacing * rank);
                }
                else deltaT[i] = ImgOps.Pow(Math.Max(medians[i], 1) / (float)max, 2.2f);
            }
            return n;
        }

        /// <summary>
        /// The camera's response gamma, measured from pairs of frames of known exposure ratio over
        /// pixels well exposed in both; returns it in thousandths (0 when it can't be measured) and
        /// fills curve[1..] with that gamma.
        /// </summary>
        public static int CalculateCurve(int nb, int w, int h, int bps, int spp, float[] deltaT, PBuffer big, float[] curve)
        {
            var est = new List<float>();
            float[][] lum = ImgOps.FrameLums(big, nb, w, h, spp, bps);
            int step = Math.Max(1, w * h / 20000);
            for (int a = 0; a < nb; a++)
                for (int b = 0; b < nb; b++)
                {
                    if (!(deltaT[a] > 0) || !(deltaT[b] > deltaT[a] * 1.2f)) continue;
                    double lr = Math.Log(deltaT[b] / deltaT[a]);
                    for (int i = 0; i < w * h; i += step)
                    {
                        float va = lum[a][i], vb = lum[b][i];
                        if (va > 0.05f && vb < 0.95f && vb > va * 1.05f) est.Add((float)(lr / Math.Log(vb / va)));
                    }
                }
            if (est.Count == 0) return 0;
            est.Sort();
            float g = est[est.Count / 2];
            if (g < 0.5f || g > 4f) return 0;
            for (int i = 1; i < curve.Length; i++) curve[i] = ImgOps.Pow(i / (float)(curve.Length - 1), g);
            return (int)(g * 1000f + 0.5f);
        }

        /// <summary>The camera curve: code value i of n to a linear value (gamma 2.2 unless linear).</summary>
        public static int CamCurve(int linear, int n, float[] curve)
        {
            for (int i = 0; i < n; i++)
                curve[i] = linear != 0 ? i / (float)(n - 1) : ImgOps.Pow(i / (float)(n - 1), 2.2f);
            return n;
        }

        /// <summary>
        /// Reads the gamma of an ICC profile's red tone curve ('rTRC': 'curv' with one gamma or a table,
        /// or 'para'). Returns 1 and gamma[0] when found, 0 otherwise.
        /// </summary>
        public static int trc_from_profile(byte[] icc, int len, float[] gamma)
        {
            if (icc == null || len < 132 || len > icc.Length) return 0;
            uint count = (uint)BE32(icc, 128);
            for (int t = 0; t < count && 144 + t * 12 <= len; t++)
            {
                int e = 132 + t * 12;
                if (BE32(icc, e) != 0x72545243) continue; // 'rTRC'
                int o = BE32(icc, e + 4);
                if (o + 16 > len) return 0;
                int type = BE32(icc, o);
                if (type == 0x63757276) // 'curv'
                {
                    int n = BE32(icc, o + 8);
                    if (n == 0) gamma[0] = 1f;
                    else if (n == 1) gamma[0] = BE16(icc, o + 12) / 256f;
                    else
                    {
                        int m = o + 12 + (n / 2) * 2;
                        if (m + 2 > len) return 0;
                        float y = BE16(icc, m) / 65535f, x = (n / 2) / (float)(n - 1);
                        gamma[0] = (float)(Math.Log(Math.Max(y, 1e-6f)) / Math.Log(x));
                    }
                    return 1;
                }
                if (type == 0x70617261) // 'para'
                {
                    gamma[0] = BE32(icc, o + 12) / 65536f;
                    return 1;
                }
                return 0;
            }
            return 0;
        }

        /// <summary>
        /// A 16-bit contrast curve from four amounts: lp[0] and lp[3] give an S-curve around the
        /// midtones, lp[1] deepens the shadows and lp[2] lifts the highlights. All zero is the identity.
        /// </summary>
        public static int get_contrast_lut(float[] lp, int[] lut)
        {
            float c = Math.Min(1f, (lp[0] + lp[3]) / 2f);
            for (int i = 0; i < lut.Length; i++)
            {
                double x = i / (double)(lut.Length - 1);
                double s = x - Math.Sin(2 * Math.PI * x) / (2 * Math.PI);
                double y = x + c * (s - x) + 0.5 * x * (1 - x) * (lp[2] * x - lp[1] * (1 - x));
                lut[i] = (int)(Math.Max(0, Math.Min(1, y)) * 65535 + 0.5);
            }
            return 1;
        }

        #endregion
    }
}
