// Stand-in for the native imaging engine (see InteropPM.cs): exposure fusion. The frames are
// averaged pixel by pixel, each weighted by how well exposed it is there (and, for some types, by
// its local contrast); the weights are smoothed so that the blend has no seams. The work buffers and
// cached maps that the callers pass are not needed here.
using System;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        private static partial class ImgOps
        {
            /// <summary>
            /// The frames of a fusion (nb packed frames of rowIn samples at bpsIn) as 0..1 RGB values,
            /// for the hImage rows that the result at resOff starts with (a brush stroke renders a band).
            /// isBGR says the frames, and so the result, are in BGR order: they are read in reverse
            /// here and written back in reverse (FusionWrite), so a fusion keeps their order.
            /// </summary>
            public static float[][] Frames(PBuffer imgs, int nb, InteropPMStructs.dim_param_struct d, long resOff)
            {
                long rowOut = (long)d.rowOut * (d.bpsOut >> 3), row = (long)d.rowIn * (d.bpsIn >> 3);
                long top = rowOut > 0 ? resOff / rowOut : 0, frame = top > 0 ? imgs.Length / nb : row * d.hImage;
                var f = new float[nb][];
                for (int k = 0; k < nb; k++)
                {
                    f[k] = Read(imgs, k * frame + top * row, d.wImage, d.hImage, d.rowIn, d.spp, d.bpsIn);
                    if (d.isBGR != 0) SwapRB(f[k]);
                }
                return f;
            }

            /// <summary>
            /// Weighted average of frames: weight exp(-(l - mid)² / 2σ²), times local contrast to the
            /// power cExp, smoothed over radius r. Where the ghost mask is set, only the fixed frame counts.
            /// </summary>
            public static float[] Fuse(float[][] f, int[] use, int w, int h, float mid, float sigma, float cExp, int r,
                                       PBuffer ghost, int fixedFrame)
            {
                var acc = new float[w * h * 3];
                var ws = new float[w * h];
                byte* g = ghost != null && fixedFrame >= 0 ? Ptr(ghost) : null;
                foreach (int k in use)
                {
                    float[] l = Lum(f[k]), b = cExp > 0 ? Blur(l, w, h, 2) : null;
                    var wt = new float[ws.Length];
                    for (int i = 0; i < wt.Length; i++)
                    {
                        float e = (l[i] - mid) / sigma;
                        wt[i] = (float)Math.Exp(-0.5 * e * e) * (cExp > 0 ? Pow(Math.Abs(l[i] - b[i]) + 0.004f, cExp) : 1f) + 1e-6f;
                        if (g != null && MaskBit(g, i)) wt[i] = k == fixedFrame ? 1f : 0f;
                    }
                    wt = Blur(wt, w, h, r);
                    for (int i = 0; i < wt.Length; i++)
                    {
                        for (int j = 0; j < 3; j++) acc[3 * i + j] += wt[i] * f[k][3 * i + j];
                        ws[i] += wt[i];
                    }
                }
                for (int i = 0; i < ws.Length; i++)
                    for (int j = 0; j < 3; j++) acc[3 * i + j] = ws[i] > 0 ? acc[3 * i + j] / ws[i] : 0f;
                return acc;
            }

            public static int[] All(int nb)
            {
                var a = new int[nb];
                for (int i = 0; i < nb; i++) a[i] = i;
                return a;
            }

            public static void FusionWrite(float[] c, InteropPMStructs.dim_param_struct d, PBuffer res, long resOff)
            {
                Write(c, res, resOff, d.wImage, d.hImage, d.rowOut, d.spp, d.bpsOut, d.isBGR != 0);
            }
        }

        /// <summary>Plain average of the frames, then saturation [13], brightness [6], temperature [12].</summary>
        public static int Average(int nProc, float[] prm, PBuffer map, long mapOff, int nb, InteropPMStructs.dim_param_struct d,
                                  PBuffer imgs, PBuffer res, long resOff)
        {
            float[][] f = ImgOps.Frames(imgs, nb, d, resOff);
            var c = new float[f[0].Length];
            for (int k = 0; k < nb; k++)
                for (int i = 0; i < c.Length; i++) c[i] += f[k][i] / nb;
            ImgOps.Finish(c, ImgOps.SatOf(prm[13]), prm[12], ImgOps.GammaOf(prm[6]), 0f, 0f);
            ImgOps.FusionWrite(c, d, res, resOff);
            return 1;
        }

        /// <summary>Quick fusion with fixed weights (well exposed around the middle grey).</summary>
        public static int HSAuto(int nb, int w, int hR, int outStride, int bgr, int bpsIn, int bpsOut, int spp, PBuffer work,
                                 long workOff, PBuffer imgs, PBuffer res, long resOff)
        {
            var d = new InteropPMStructs.dim_param_struct
            {
                wImage = w, hImage = hR, rowIn = w * spp, rowOut = outStride, spp = spp, bpsIn = bpsIn, bpsOut = bpsOut, isBGR = bgr
            };
            float[] c = ImgOps.Fuse(ImgOps.Frames(imgs, nb, d, resOff), ImgOps.All(nb), w, hR, 0.5f, 0.2f, 0f,
                                    Math.Max(1, Math.Min(w, hR) / 40), null, -1);
            ImgOps.FusionWrite(c, d, res, resOff);
            return 1;
        }

        /// <summary>
        /// Fusion of two frames, indexes prm[0] and prm[1] (the first and last frames when these are
        /// equal or out of range), weighted by exposure and local contrast; then saturation [13],
        /// brightness [6], temperature [12].
        /// </summary>
        public static int HS2images(int nProc, float[] prm, PBuffer map, long mapOff, int nb, InteropPMStructs.dim_param_struct d,
                                    PBuffer imgs, PBuffer res, long resOff)
        {
            int a = (int)prm[0], b = (int)prm[1];
            if (a == b || a < 0 || b < 0 || a >= nb || b >= nb) { a = 0; b = nb - 1; }
            float[] c = ImgOps.Fuse(ImgOps.Frames(imgs, nb, d, resOff), a == b ? new[] { a } : new[] { a, b }, d.wImage, d.hImage,
                                    0.5f, 0.2f, 0.5f, Math.Max(1, Math.Min(d.wImage, d.hImage) / 40), null, -1);
            ImgOps.Finish(c, ImgOps.SatOf(prm[13]), prm[12], ImgOps.GammaOf(prm[6]), 0f, 0f);
            ImgOps.FusionWrite(c, d, res, resOff);
            return 1;
        }

        /// <summary>
        /// Intensive fusion: weights from local contrast to a power that rises with the strength [0]
        /// and [3], smoothed over the radius [2] in pixels; then saturation [1], brightness [6],
        /// temperature [12].
        /// </summary>
        public static int HSIntensive(int nProc, float[] prm, PBuffer map, long mapOff, int nb, InteropPMStructs.dim_param_struct d,
                                      PBuffer work, long workOff, PBuffer imgs, PBuffer res, long resOff)
        {
            float cExp = Math.Max(0.1f, (1f + prm[0] / 10f) * Math.Max(1f, prm[3]) / 5f);
            float[] c = ImgOps.Fuse(ImgOps.Frames(imgs, nb, d, resOff), ImgOps.All(nb), d.wImage, d.hImage, 0.5f, 0.25f, cExp,
                                    Math.Max(1, (int)prm[2]), null, -1);
            ImgOps.Finish(c, ImgOps.SatOf(prm[1]), prm[12], ImgOps.GammaOf(prm[6]), 0f, 0f);
            ImgOps.FusionWrite(c, d, res, resOff);
            return 1;
        }

        /// <summary>pm_fusion5 needs no memory beyond its result.</summary>
        public static int mem4fusion(int mode, int nb, InteropPMStructs.dim_param_struct d, int a, int b, IntPtr[] extraOut)
        {
            extraOut[0] = IntPtr.Zero;
            return 0;
        }

        /// <summary>
        /// Adjustable fusion: the well-exposed level moves with the blending point [1], the weights
        /// narrow and favour local contrast as the accentuation or strength [0] rises; where the ghost
        /// mask is set only fixedExpo[0] counts. Then shadows [2], white and black clipping [4], [5],
        /// midtone [6], saturation [3], temperature [12] and sharpness [8]. The result is written
        /// packed (rows of wImage x spp samples) and 0 is returned, so the caller compacts it.
        /// </summary>
        public static int pm_fusion5(InteropPMStructs.optim_param_struct o, PhotomatixCallbacks.ProgressCallback cb, float[] prm,
                                     PBuffer map, long mapOff, int nb, InteropPMStructs.dim_param_struct d, int a, int b, int dither,
                                     float f, PBuffer memInput, PBuffer work, long workOff, PBuffer imgs, int[] fixedExpo,
                                     PBuffer ghostMask, long extraMem, PBuffer res, long resOff)
        {
            int w = d.wImage, h = d.hImage;
            float[] c = ImgOps.Fuse(ImgOps.Frames(imgs, nb, d, resOff), ImgOps.All(nb), w, h, 0.5f + 0.025f * prm[1],
                                    0.2f * (float)Math.Pow(2.0, -prm[0] / 10.0), Math.Max(0f, prm[0]) / 10f,
                                    Math.Max(1, Math.Min(w, h) / 40), ghostMask, fixedExpo != null && fixedExpo.Length > 0 ? fixedExpo[0] : -1);
            ImgOps.Progress(cb, 0.7f);
            for (int i = 0; i < c.Length; i += 3)
            {
                float y = ImgOps.Lum(c[i], c[i + 1], c[i + 2]), k = Math.Max(0f, 1f + prm[2] / 10f * (1f - y) * (1f - y));
                for (int j = 0; j < 3; j++) c[i + j] *= k;
            }
            ImgOps.Finish(c, ImgOps.SatOf(prm[3]), prm[12], ImgOps.GammaOf(prm[6]), prm[4], prm[5]);
            ImgOps.Sharpen(c, w, h, prm[8] / 10f, 1, 0f);
            ImgOps.Write(c, res, resOff, w, h, w * d.spp, d.spp, d.bpsOut, d.isBGR != 0);
            ImgOps.Progress(cb, 1f);
            return 0;
        }

        /// <summary>
        /// Merges 8-bit layers by masks: nLayers - 1 layers (rows of rowIn samples) each with a w x h
        /// byte mask plane, then the base layer; each pixel comes from the first layer whose mask is
        /// set there, else from the base. The result has rows of rowOut samples.
        /// </summary>
        public static int brush_selection_preview(int mode, int nLayers, int w, int h, int rowIn, int rowOut, int spp, PBuffer layers,
                                                  PBuffer masks, PBuffer result)
        {
            byte* l = Ptr(layers), m = Ptr(masks), r = Ptr(result);
            long frame = (long)rowIn * h, plane = (long)w * h;
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    int k = 0;
                    while (k < nLayers - 1 && m[k * plane + (long)y * w + x] == 0) k++;
                    for (int s = 0; s < spp; s++) r[(long)y * rowOut + x * spp + s] = l[k * frame + (long)y * rowIn + x * spp + s];
                }
            return 1;
        }
    }
}
