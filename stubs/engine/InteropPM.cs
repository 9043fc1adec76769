// Stand-in for the native imaging engine that the library calls through InteropPM.
// The engine itself can't be had; this C# class, compiled into AldeFen.dll, does a plain version of
// each function's work on the caller's buffers (reading and writing files, merging, tone mapping,
// fusing, corrections). Key checks always refuse, so every copy runs as the unregistered edition.
using System;
using Photomatix.Misc;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        // 32-bit (HDR) images are held as RGBE: 4 bytes per pixel, rows packed at w * 4 bytes.

        /// <summary>The factor of an RGBE pixel's mantissas by its exponent byte e: 2^(e - 128 - 8), 0 (black) for e = 0.</summary>
        private static readonly float[] RgbeFactor = RgbeFactors();

        private static float[] RgbeFactors()
        {
            var f = new float[256];
            exp_lut(f, -8);
            return f;
        }

        /// <summary>Decodes one RGBE pixel into linear floats.</summary>
        internal static void RgbeToFloat(byte* p, out float r, out float g, out float b)
        {
            float f = RgbeFactor[p[3]];
            r = (p[0] + 0.5f) * f;
            g = (p[1] + 0.5f) * f;
            b = (p[2] + 0.5f) * f;
        }

        /// <summary>Encodes linear floats as one RGBE pixel.</summary>
        internal static void FloatToRgbe(float r, float g, float b, byte* p)
        {
            float v = Math.Max(r, Math.Max(g, b));
            if (!(v > 1e-32f))
            {
                p[0] = p[1] = p[2] = p[3] = 0;
                return;
            }
            int e = (int)Math.Ceiling(Math.Log(v, 2.0) + 1e-9);
            double scale = Math.Pow(2.0, 8 - e);
            if (v * scale >= 256.0)
            {
                e++;
                scale *= 0.5;
            }
            p[0] = (byte)Math.Min(255.0, Math.Max(0.0, r * scale));
            p[1] = (byte)Math.Min(255.0, Math.Max(0.0, g * scale));
            p[2] = (byte)Math.Min(255.0, Math.Max(0.0, b * scale));
            p[3] = (byte)Math.Max(0, Math.Min(255, e + 128));
        }

        /// <summary>Reads sample i of a row of 8- or 16-bit samples, scaled to 0..1.</summary>
        internal static float ReadSample(byte* row, int i, int bps)
        {
            return bps == 16 ? ((ushort*)row)[i] / 65535f : row[i] / 255f;
        }

        /// <summary>Writes a 0..1 value as sample i of a row of 8- or 16-bit samples.</summary>
        internal static void WriteSample(byte* row, int i, int bps, float v)
        {
            if (v < 0f) v = 0f;
            if (v > 1f) v = 1f;
            if (bps == 16) ((ushort*)row)[i] = (ushort)(v * 65535f + 0.5f);
            else row[i] = (byte)(v * 255f + 0.5f);
        }

        internal static byte* Ptr(PBuffer buffer, long offset = 0)
        {
            return (byte*)buffer.Address + offset;
        }
    }
}
