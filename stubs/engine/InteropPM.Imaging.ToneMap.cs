// Stand-in for the native imaging engine (see InteropPM.cs): the tone mappers (Details Enhancer,
// Contrast Optimizer, Tone Balancer, Tone Compressor) and the blending of a result with its source
// frames. Each maps HDR values to display values with a plain operator of its own, steered by the
// slots of the 60-float parameter block that its method's settings write. The local adjustment map
// is not read (no caller sets one).
using System;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        private static partial class ImgOps
        {
            /// <summary>The input of a tone mapper as linear values: RGBE, or 8/16-bit through the curve.</summary>
            public static float[] TmSource(bool rgbe, InteropPMStructs.dim_param_struct d, float[] camCurve, PBuffer src, long off)
            {
                if (rgbe) return Read(src, off, d.wImage, d.hImage, 0, 3, 32);
                float[] c = Read(src, off, d.wImage, d.hImage, d.rowIn, d.spp, d.bpsIn);
                Linearise(c, camCurve);
                return c;
            }

            public static void TmWrite(float[] c, InteropPMStructs.dim_param_struct d, PBuffer dst, long off)
            {
                if (d.bpsOut >= 8) Write(c, dst, off, d.wImage, d.hImage, d.rowOut, d.spp, d.bpsOut, d.isBGR != 0);
            }

            public static float[] Log2(float[] l)
            {
                var o = new float[l.Length];
                for (int i = 0; i < l.Length; i++) o[i] = Log2(l[i]);
                return o;
            }

            public static float Mean(float[] a)
            {
                double s = 0;
                foreach (float v in a) s += v;
                return (float)(s / Math.Max(1, a.Length));
            }

            /// <summary>
            /// Display colours from linear colours c (luminance l) and display luminance dl: the
            /// colour ratios are kept in display (gamma 2.2) space. c is overwritten.
            /// </summary>
            public static void ColourFromLum(float[] c, float[] l, float[] dl)
            {
                for (int i = 0; i < l.Length; i++)
                    for (int j = 0; j < 3; j++)
                        c[3 * i + j] = l[i] > 1e-9f ? dl[i] * Pow(c[3 * i + j] / l[i], 1f / 2.2f) : 0f;
            }

            /// <summary>
            /// Luminance statistics: minimum, maximum, log average, average, the 0.5th and 99.5th
            /// percentiles and (slot 6) the percentile white point, the 99.5th percentile.
            /// </summary>
            public static void LumStats(float[] l, float[] lum)
            {
                float mn = float.MaxValue, mx = 0f;
                foreach (float v in l)
                {
                    mn = Math.Min(mn, v);
                    mx = Math.Max(mx, v);
                }
                lum[0] = mn;
                lum[1] = mx;
                lum[2] = (float)Math.Pow(2.0, Mean(Log2(l)));
                lum[3] = Mean(l);
                lum[4] = Percentile(l, 0.5f);
                lum[5] = lum[6] = Percentile(l, 99.5f);
            }

            public static void WriteFloats(float[] a, PBuffer b, long off)
            {
                if (b != null) System.Runtime.InteropServices.Marshal.Copy(a, 0, new IntPtr(Ptr(b, off)), a.Length);
            }

            public static float[] ReadFloats(PBuffer b, long off, int n)
            {
                var a = new float[n];
                System.Runtime.InteropServices.Marshal.Copy(new IntPtr(Ptr(b, off)), a, 0, n);
                return a;
            }
        }

        #region Details Enhancer

        /// <summary>
        /// The result buffer of the Details Enhancer: the image (rowOut x hImage samples at bpsOut),
        /// then its map (one float per pixel) at the offset returned in hdrInfo[0].
        /// </summary>
        public static int mem4enhancer(int docType, InteropPMStructs.dim_param_struct d, float[] tm, IntPtr[] hdrInfo, IntPtr[] len)
        {
            long img = EnhancerMapOffset(d);
            hdrInfo[0] = new IntPtr(img);
            len[0] = new IntPtr(img + (long)d.wImage * d.hImage * 4);
            return 1;
        }

        /// <summary>Where the map starts in the Details Enhancer's result: after the image, on a 4-byte boundary.</summary>
        private static long EnhancerMapOffset(InteropPMStructs.dim_param_struct d)
        {
            return ((long)d.rowOut * d.hImage * (d.bpsOut >> 3) + 3) / 4 * 4;
        }

        /// <summary>
        /// Details Enhancer: the log luminance is split into a smooth base (blur radius from the light
        /// smoothing [5], or smoothing [17] when [16] != 0) and details. Strength [1] (0..100)
        /// compresses the base, micro-contrast [6] (less micro-smoothing [7]) scales the details,
        /// luminosity [0] lifts or deepens the shadows; then saturation [2], gamma [8], temperature
        /// [12], white and black points [3], [4]. The base is the map: tm[19] = 1 reads it at the
        /// map offset of result, 2 writes it there, 0 writes it over the (scratch) source. lum gets
        /// the luminance statistics, [6] the percentile white point.
        /// </summary>
        public static int pm_tm_enhancer(int docType, InteropPMStructs.dim_param_struct d, InteropPMStructs.optim_param_struct o,
                                         float[] tm, PBuffer localMap, long mapOff, float[] lum, float[] expLut, float[] camCurve,
                                         PhotomatixCallbacks.ProgressCallback cb, PBuffer src, long srcOff, PBuffer result, long resOff)
        {
            int w = d.wImage, h = d.hImage;
            float[] c = ImgOps.TmSource(docType == 0 || d.bpsIn == 32, d, camCurve, src, srcOff);
            float[] l = ImgOps.Lum(c), lg = ImgOps.Log2(l);
            ImgOps.LumStats(l, lum);
            long map = resOff + EnhancerMapOffset(d);
            int mode = (int)tm[19];
            float sm = tm[16] == 0 ? tm[5] : (tm[17] + 10f) / 5f;
            float[] bl = mode == 1 ? ImgOps.ReadFloats(result, map, w * h)
                                   : ImgOps.Blur(lg, w, h, Math.Max(2, (int)(Math.Min(w, h) * 0.02f * (1 + Math.Max(0f, sm)))));
            if (mode == 2) ImgOps.WriteFloats(bl, result, map);
            else if (mode == 0) ImgOps.WriteFloats(bl, src, 0);
            ImgOps.Progress(cb, 0.5f);
            float mid = ImgOps.Mean(bl), k = 1f - 0.85f * Math.Max(0f, Math.Min(100f, tm[1])) / 100f;
            float micro = Math.Max(0f, 1f + tm[6] / 10f) / (1f + Math.Max(0f, tm[7]) / 10f);
            var ol = new float[l.Length];
            for (int i = 0; i < l.Length; i++)
                ol[i] = mid + (bl[i] - mid) * k + (lg[i] - bl[i]) * micro + tm[0] / 10f * 0.4f * Math.Max(0f, mid - bl[i]);
            float white = ImgOps.Percentile(ol, 99.5f);
            for (int i = 0; i < ol.Length; i++) ol[i] = ImgOps.Pow((float)Math.Pow(2.0, ol[i] - white), 1f / 2.2f);
            ImgOps.ColourFromLum(c, l, ol);
            ImgOps.Finish(c, ImgOps.SatOf(tm[2]), tm[12], ImgOps.GammaOf(tm[8]), tm[3], tm[4]);
            ImgOps.TmWrite(c, d, result, resOff);
            ImgOps.Progress(cb, 1f);
            return 1;
        }

        #endregion

        #region Contrast Optimizer

        /// <summary>The Contrast Optimizer needs no room beyond the image in its result buffer.</summary>
        public static int mem4contrast_optimizer(int nbProc, InteropPMStructs.dim_param_struct d, IntPtr[] len)
        {
            len[0] = IntPtr.Zero;
            return 1;
        }

        /// <summary>
        /// Contrast Optimizer: each pixel is compressed against an adaptation level L^p / (L^p + a^p),
        /// where a mixes the local level (log luminance blurred over a radius set by the lighting
        /// effect [2], 0..100) and the global one by the strength [0] (0..100), p follows compression
        /// [1] and the dynamic range, and luminosity [9] moves a. Then saturation [13], midtone gamma
        /// [8], temperature [12], white and black points [3], [4]. The local level is the map, kept in
        /// gammaMap at workOff (read back when alreadyMapped). The dynamic range in EV is written to
        /// tm[14] (a cached run keeps the one it is given).
        /// </summary>
        public static int pm_tm_optimizer(InteropPMStructs.dim_param_struct d, InteropPMStructs.optim_param_struct o,
                                          PhotomatixCallbacks.ProgressCallback cb, float[] tm, PBuffer localMap, long mapOff,
                                          int alreadyMapped, PBuffer gammaMap, long workOff, PBuffer src, long srcOff,
                                          long lenGammaResult, PBuffer work, long resOff)
        {
            int w = d.wImage, h = d.hImage;
            const int dr = (int)InteropPMStructs.TM.TM_CONTRAST_OPTIMIZER_DYNAMIC_RANGE;
            float[] c = ImgOps.TmSource(d.bpsIn == 32, d, null, src, srcOff);
            float[] l = ImgOps.Lum(c), lg = ImgOps.Log2(l);
            float[] a;
            if (alreadyMapped != 0) a = ImgOps.ReadFloats(gammaMap, workOff, w * h);
            else
            {
                a = ImgOps.Blur(lg, w, h, Math.Max(2, (int)(Math.Min(w, h) * (0.01f + 0.0015f * Math.Max(0f, tm[2])))));
                ImgOps.WriteFloats(a, gammaMap, workOff);
            }
            if (alreadyMapped == 0 || !(tm[dr] > 0)) tm[dr] = ImgOps.Percentile(lg, 99.5f) - ImgOps.Percentile(lg, 0.5f);
            ImgOps.Progress(cb, 0.5f);
            float s = Math.Max(0f, Math.Min(100f, tm[0])) / 100f, g = ImgOps.Mean(lg);
            float p = Math.Max(0.2f, 1f - 0.04f * tm[1]) * Math.Max(0.6f, Math.Min(1f, 8f / Math.Max(1f, tm[dr])));
            var dl = new float[l.Length];
            for (int i = 0; i < l.Length; i++)
            {
                float lp = ImgOps.Pow(l[i], p), ap = (float)Math.Pow(2.0, p * (s * a[i] + (1 - s) * g - tm[9] / 5f));
                dl[i] = lp / (lp + ap);
            }
            ImgOps.ColourFromLum(c, l, dl);
            ImgOps.Finish(c, ImgOps.SatOf(tm[13]), tm[12], ImgOps.GammaOf(tm[8]), tm[3], tm[4]);
            ImgOps.TmWrite(c, d, work, resOff);
            ImgOps.Progress(cb, 1f);
            return 1;
        }

        #endregion

        #region Tone Balancer

        /// <summary>
        /// Tone Balancer: the log luminance is scaled between its 0.5th and 99.5th percentiles (written
        /// to tm[17] and tm[18]); the strength [0] (0..100) pulls each area's level towards the middle,
        /// micro-contrast [5] adds detail, lighting [1] keeps more or less of the global contrast and
        /// the brightness boost [2] (0..100) lifts the midtones. That definition step is kept as an
        /// 8-bit RGB map in coreMap (rows of rowOut samples); tm[11] = 1 (or no src) starts from the
        /// map. Then saturation [13], brightness [8], temperature [12], white and black points [3], [4].
        /// </summary>
        public static int pm_tm_balancer(InteropPMStructs.dim_param_struct d, InteropPMStructs.optim_param_struct o, int x,
                                         float[] tm, PBuffer localMap, PBuffer coreMap, PBuffer src, PBuffer work)
        {
            int w = d.wImage, h = d.hImage;
            float[] c;
            if ((int)tm[(int)InteropPMStructs.TM.TM_BALANCER_NEED_DEFINITION_STEP] == 1 || src == null)
                c = ImgOps.Read(coreMap, 0, w, h, d.rowOut, 3, 8);
            else
            {
                c = ImgOps.TmSource(d.bpsIn == 32, d, null, src, 0);
                float[] l = ImgOps.Lum(c), lg = ImgOps.Log2(l);
                float lo = ImgOps.Percentile(lg, 0.5f), hi = Math.Max(lo + 0.1f, ImgOps.Percentile(lg, 99.5f));
                tm[(int)InteropPMStructs.TM.TM_BALANCER_SCALING_FLOOR] = lo;
                tm[(int)InteropPMStructs.TM.TM_BALANCER_SCALING_CEIL] = hi;
                var t = new float[l.Length];
                for (int i = 0; i < t.Length; i++) t[i] = (lg[i] - lo) / (hi - lo);
                float[] b = ImgOps.Blur(t, w, h, Math.Max(2, Math.Min(w, h) / 25));
                float s = Math.Max(0f, Math.Min(100f, tm[0])) / 100f, boost = Math.Max(0f, Math.Min(100f, tm[2])) / 100f;
                for (int i = 0; i < t.Length; i++)
                {
                    float v = t[i] + (0.5f - b[i]) * 0.7f * s + (t[i] - b[i]) * tm[5] / 20f + (b[i] - 0.5f) * tm[1] * 0.03f;
                    v = Math.Max(0f, Math.Min(1f, v));
                    t[i] = v + boost * v * (1f - v);
                }
                ImgOps.ColourFromLum(c, l, t);
                for (int i = 0; i < c.Length; i++) c[i] = Math.Min(1f, c[i]);
                if (coreMap != null) ImgOps.Write(c, coreMap, 0, w, h, d.rowOut, 3, 8, false);
            }
            ImgOps.Finish(c, ImgOps.SatOf(tm[13]), tm[12], ImgOps.GammaOf(tm[8]), tm[3], tm[4]);
            ImgOps.TmWrite(c, d, work, 0);
            return 1;
        }

        #endregion

        #region Tone Compressor

        /// <summary>Luminance statistics of an RGBE image (see LumStats), for ToneMapSimple.</summary>
        public static int TM2init(int w, int h, float[] expLut, PBuffer rgbe, float[] lum)
        {
            ImgOps.LumStats(ImgOps.Lum(ImgOps.Read(rgbe, 0, w, h, 0, 3, 32)), lum);
            return 1;
        }

        /// <summary>
        /// Tone Compressor, a global operator on each channel C: C / (C + (f·Ia)^m), where the
        /// adaptation Ia mixes the channel itself and the log-average luminance lum[2] by the contrast
        /// [2] (-10..10), f falls as the brightness [0] rises and m falls as the compression [1] rises;
        /// then scaled to the 99.9th percentile, saturation [13], temperature [12], white and black
        /// points [3], [4]. src is RGBE.
        /// </summary>
        public static int ToneMapSimple(InteropPMStructs.dim_param_struct d, float[] tm, PBuffer localMap, long mapOff, float[] lum,
                                        float[] expLut, InteropPMStructs.optim_param_struct o, PBuffer src, long srcOff,
                                        PBuffer dst, long dstOff)
        {
            int w = d.wImage, h = d.hImage;
            float[] c = ImgOps.Read(src, srcOff, w, h, 0, 3, 32);
            float[] l = ImgOps.Lum(c);
            float lav = lum != null && lum[2] > 0 ? lum[2] : (float)Math.Pow(2.0, ImgOps.Mean(ImgOps.Log2(l)));
            float f = (float)Math.Pow(2.0, -tm[(int)InteropPMStructs.TM.TM_COMPRESSOR_BRIGHTNESS] / 4.0);
            float m = Math.Max(0.2f, Math.Min(1.2f, 0.65f - 0.035f * tm[1])), a = Math.Max(0f, Math.Min(1f, (tm[2] + 10f) / 20f));
            for (int i = 0; i < c.Length; i++)
            {
                float ia = ImgOps.Pow(f * (a * c[i] + (1 - a) * lav), m);
                c[i] = c[i] / (c[i] + ia + 1e-12f);
            }
            float top = Math.Max(1e-6f, ImgOps.Percentile(ImgOps.Lum(c), 99.9f));
            for (int i = 0; i < c.Length; i++) c[i] /= top;
            ImgOps.Finish(c, ImgOps.SatOf(tm[13]), tm[12], 1f, tm[3], tm[4]);
            ImgOps.TmWrite(c, d, dst, dstOff);
            return 1;
        }

        #endregion

        #region Blending with the source frames

        /// <summary>
        /// Blends inOut (rowOut samples at bpsOut) with a source: with several frames (packed, rowIn
        /// samples at bpsIn) the one whose relative EV is nearest to prm[52], with one the RGBE image
        /// shown at 2^prm[52], gamma 2.2. The opacity is prm[51] (0..100). isBGR says the sources are
        /// in BGR order, as results are; RGB sources (0: photos loaded for a merge, or an RGBE image)
        /// have their channels reversed. Returns 0 when there is nothing to blend.
        /// </summary>
        public static int pm_blend(int nbProc, InteropPMStructs.dim_param_struct d, int nEV, float[] prm, float[] relEV,
                                   PBuffer localMap, PBuffer sources, PBuffer inOut)
        {
            float alpha = Math.Min(1f, prm[51] / 100f);
            if (!(alpha > 0f) || sources == null) return 0;
            int w = d.wImage, h = d.hImage;
            float[] o = ImgOps.Read(inOut, 0, w, h, d.rowOut, d.spp, d.bpsOut), s;
            if (nEV > 1)
            {
                int k = 0;
                for (int i = 1; i < nEV; i++)
                    if (Math.Abs(relEV[i] - prm[52]) < Math.Abs(relEV[k] - prm[52])) k = i;
                s = ImgOps.Read(sources, k * (long)d.rowIn * h * (d.bpsIn >> 3), w, h, d.rowIn, d.spp, d.bpsIn);
            }
            else
            {
                s = ImgOps.Read(sources, 0, w, h, 0, 3, 32);
                float e = (float)Math.Pow(2.0, prm[52]);
                for (int i = 0; i < s.Length; i++) s[i] = Math.Min(1f, ImgOps.Pow(s[i] * e, 1f / 2.2f));
            }
            for (int i = 0; i < o.Length; i++)
                o[i] += alpha * (s[d.isBGR != 0 ? i : i - i % 3 + 2 - i % 3] - o[i]);
            ImgOps.Write(o, inOut, 0, w, h, d.rowOut, d.spp, d.bpsOut, false);
            return 1;
        }

        #endregion
    }
}
