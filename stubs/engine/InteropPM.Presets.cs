// Stand-in for the native engine's preset functions. A preset is a small XMP file holding one
// settings block (the method number and its 60 parameters, see InteropPM.Metadata.cs); the
// defaults of each method are the neutral positions of its sliders.
using System;
using System.IO;
using System.Text;

namespace AldeFen
{
    public static unsafe partial class InteropPM
    {
        /// <summary>Writes a preset file; &lt;0 on error.</summary>
        public static int WriteXmp(string fileName, int method, float[] prm)
        {
            try
            {
                byte[] packet = SettingsPacket(method, prm, null);
                if (packet == null) return -2;
                File.WriteAllBytes(fileName, packet);
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// With method -1, returns the preset file's method; otherwise fills prm with its parameters
        /// and returns the method. -1 when the file can't be read, -2 when it holds no settings, -5
        /// when they are of another method.
        /// </summary>
        public static int ParseXmp(string fileName, int method, float[] prm)
        {
            string text;
            try
            {
                text = Encoding.UTF8.GetString(File.ReadAllBytes(fileName));
            }
            catch (Exception)
            {
                return -1;
            }
            int found = ReadSettings(text, -1, null, null);
            if (found <= 0) return -2;
            if (method == -1) return found;
            if (found != method) return -5;
            return ReadSettings(text, method, prm, null);
        }

        /// <summary>
        /// The defaults of a method in the 60 parameters: every slider at its neutral position (0 on
        /// the -10..10 sliders); strengths 70 (60 for the tone balancer) and the lighting effect 50 on
        /// their 0..100 sliders; white point 0.25, black point 0 (percent clipped); light smoothing 2.
        /// Blending methods keep the values that BlendingSettings.SetDefault sets as well (intensive
        /// radius 70, two-images indexes 0 and 1, natural-boost radius factor 5 and influence 10).
        /// </summary>
        public static int SetDefaultXmp(int method, float[] prm)
        {
            Array.Clear(prm, 0, prm.Length);
            switch (method)
            {
                case 1: // Details Enhancer
                    prm[1] = 70;
                    prm[3] = 0.25f;
                    prm[5] = 2;
                    break;
                case 2: // Tone Compressor
                    prm[3] = 0.25f;
                    break;
                case 3: // Contrast Optimizer
                    prm[0] = 70;
                    prm[2] = 50;
                    prm[3] = 0.25f;
                    break;
                case 4: // Tone Balancer
                    prm[0] = 60;
                    prm[3] = 0.25f;
                    break;
                case 11: // Intensive
                    prm[2] = 70;
                    break;
                case 13: // Two images
                    prm[1] = 1;
                    break;
                case 15: // Natural boost
                    prm[9] = 5;
                    prm[10] = 10;
                    break;
            }
            return method > 0 ? 1 : -1;
        }

        /// <summary>Slider position (-100..100) of a parameter value, along the curve of the given power.</summary>
        public static int ParamToSlider(int value, double power)
        {
            return (int)Math.Round(Math.Sign(value) * 100 * Math.Pow(Math.Min(1, Math.Abs(value) / 100.0), 1 / power));
        }

        /// <summary>Parameter value of a slider position, the inverse of ParamToSlider.</summary>
        public static int SliderToParam(int value, double power)
        {
            return (int)Math.Round(Math.Sign(value) * 100 * Math.Pow(Math.Min(1, Math.Abs(value) / 100.0), power));
        }
    }
}
