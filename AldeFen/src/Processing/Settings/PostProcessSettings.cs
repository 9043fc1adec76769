/*
 * Holds post-processing settings (sharpening, tone, per-color saturation, perspective and
 * rotation) as keyed entries in the inherited table and turns them into parameter arrays.
 * SetParams fills the keys from a positional array, SetDefault resets them, and the Get...Params
 * methods read them back. The eight color settings become a per-degree saturation table: each
 * non-zero color adds a bell-shaped hue weight table, scaled by its value. Those weight tables are
 * built once from the paired min/max hue arrays and shared by every instance. Copying, sticky
 * settings and saving to XMP are not supported by this type.
 */
using System;
using System.Drawing;

using Photomatix.Misc;

namespace AldeFen.Processing.Settings
{
    public class PostProcessSettings : XmpSettings
    {

        /// <summary>
        /// Hue ranges in degrees, one pair per color in ColorStrings order; a max above 359, as
        /// with Red's 380, lets a range cross 0, which CalculateBaseHueLUT wraps.
        /// </summary>
        private static readonly int[] hueMinArr = { 330, 10, 20, 50, 150, 170, 250, 310 };
        private static readonly int[] hueMaxArr = { 380, 30, 80, 180, 190, 250, 310, 350 };
        private const string ColorStrings = "Red:Orange:Yellow:Green:Aqua:Blue:Purple:Magenta";

        /// <summary>
        /// Split lazily from ColorStrings by ColorKeys; this order sets the color index used by
        /// SetParams and the saturation code.
        /// </summary>
        private static string[] colorKeys;

        /// <summary>
        /// One 360-entry weight table per color, built lazily by BaseHueWeights.
        /// </summary>
        private static float[][] baseHueWeights;

        public float SharpenAmount { get { return GetPropertyFloat("SharpenAmount"); } set { this["SharpenAmount"] = value; } }
        public float SharpenThreshold { get { return GetPropertyFloat("SharpenThreshold"); } set { this["SharpenThreshold"] = value; } }
        public float SharpenRadius { get { return GetPropertyFloat("SharpenRadius"); } set { this["SharpenRadius"] = value; } }
        /// <summary>
        /// Kept as a plain property rather than a key-table entry, so ApplySettings,
        /// CompareSettings and GetDebugDump do not see it.
        /// </summary>
        public ushort[] Lut16 { get; set; }
        public int Contrast { get { return GetPropertyInt("Contrast"); } set { this["Contrast"] = value; } }
        public int Brightness { get { return GetPropertyInt("Brightness"); } set { this["Brightness"] = value; } }
        public int Darks { get { return GetPropertyInt("Darks"); } set { this["Darks"] = value; } }
        public int Shadows { get { return GetPropertyInt("Shadows"); } set { this["Shadows"] = value; } }
        public int Red { get { return GetPropertyInt("Red"); } set { this["Red"] = value; } }
        public int Orange { get { return GetPropertyInt("Orange"); } set { this["Orange"] = value; } }
        public int Yellow { get { return GetPropertyInt("Yellow"); } set { this["Yellow"] = value; } }
        public int Green { get { return GetPropertyInt("Green"); } set { this["Green"] = value; } }
        public int Aqua { get { return GetPropertyInt("Aqua"); } set { this["Aqua"] = value; } }
        public int Blue { get { return GetPropertyInt("Blue"); } set { this["Blue"] = value; } }
        public int Purple { get { return GetPropertyInt("Purple"); } set { this["Purple"] = value; } }
        public int Magenta { get { return GetPropertyInt("Magenta"); } set { this["Magenta"] = value; } }
        public int VerticalPerspective { get { return GetPropertyInt("VerticalPerspective"); } set { this["VerticalPerspective"] = value; } }
        public int HorizontalPerspective { get { return GetPropertyInt("HorizontalPerspective"); } set { this["HorizontalPerspective"] = value; } }
        public float Rotation { get { return GetPropertyFloat("Rotation"); } set { this["Rotation"] = value; } }

        /// <summary>
        /// The getter always reports false; the setter still stores "Align" through the base, but
        /// reading here never returns it.
        /// </summary>
        public override bool AlignImages { get { return false; } set { base.AlignImages = value; } }

        private static string[] ColorKeys
        {
            get
            {
                if (colorKeys == null)
                    colorKeys = ColorStrings.Split(":".ToCharArray());
                return colorKeys;
            }
        }

        private int GetColorValueByIndex(int colorIndex)
        {
            // Unlike the named color getters, which return 0 for a missing or non-int key, this
            // cast requires the key to hold a boxed int.
            return (int)this[ColorKeys[colorIndex]];
        }

        private void SetColorValueByIndex(int colorIndex, int val)
        {
            this[ColorKeys[colorIndex]] = val;
        }

        const int HueLutSize = 360;
        const int HueLutHalf = 180;


        /// <summary>
        /// Builds a bell-shaped weight per hue degree: 1 at the range center, exp(-2(d/w)²) at
        /// distance d where w is half the range width, and cut to 0 below 1%, which happens beyond
        /// about 1.52w. For Red (330–380), w=25 and the center is 355. Hue 5 is 10 away across 0,
        /// giving exp(-0.32)≈0.73. Hue 30 gives about 0.02, and hue 40 drops to 0.
        /// </summary>
        private static float[] CalculateBaseHueLUT(PointF hueMinMax)
        {
            float hueMin = hueMinMax.X;
            float hueMax = hueMinMax.Y;
            float hueHalfWidth = (hueMax - hueMin) / 2;
            int hueCenter = (int)((hueMin + hueMax) / 2);
            // Wraps a center past 359 back into the table, so range pairs may run beyond 360.
            if (hueCenter >= HueLutSize)
                hueCenter -= HueLutSize;
            
            float[] hueLUT = new float[HueLutSize];
            int i = 0;
            int diff = 0;
            float x = 0.0f;
            float y = 0.0f;
            for (i = 0; i < HueLutSize; i++)
            {
                diff = (i - hueCenter);
                if (diff < 0)
                    diff = -diff;
                // Folds the distance to the short way round the circle; it may go negative, which
                // the squaring below makes harmless. For center 355 and i=5, 350 becomes -10.
                if (diff > HueLutHalf)
                    diff -= HueLutSize;
                x = diff / hueHalfWidth;
                x = x * x * 2;
                y = (float)Math.Exp(-x);
                if (y < 0.01) // ignore colors that are less than 1% of the max color
                    y = 0.0f;
                hueLUT[i] = y;
            }
            return hueLUT;
        }

        private static float[][] BaseHueWeights
        {
            get {
                // Each table's index matches the color index in ColorKeys and in
                // GetSaturationAdjustments.
                if (baseHueWeights == null)
                {
                    baseHueWeights = new float[hueMinArr.Length][];
                    for (int i = 0; i < hueMinArr.Length; i++)
                    {
                        baseHueWeights[i] = PostProcessSettings.CalculateBaseHueLUT(new PointF(hueMinArr[i], hueMaxArr[i]));
                    }
                }
                return baseHueWeights;
            }
        }

        public override void SetParams(object[] ppParams)
        {
            // Reads 18 positional entries: sharpen amount, radius and threshold; the eight colors
            // in ColorStrings order; contrast, brightness, darks and shadows; then vertical
            // perspective, rotation and horizontal perspective. Each entry is unboxed, so it must
            // be a boxed float or int matching its property's type. Entries past the eighteenth
            // are ignored.
            int srcIndex = 0;
            this.SharpenAmount = (float)ppParams[srcIndex++];
            this.SharpenRadius = (float)ppParams[srcIndex++];
            this.SharpenThreshold = (float)ppParams[srcIndex++];
            for (int i = 0; i < ColorKeys.Length; i++)
            {
                this.SetColorValueByIndex(i, (int)ppParams[srcIndex++]);
            }

            this.Contrast = (int)ppParams[srcIndex++];
            this.Brightness = (int)ppParams[srcIndex++];
            this.Darks = (int)ppParams[srcIndex++];
            this.Shadows = (int)ppParams[srcIndex++];

            this.VerticalPerspective = (int)ppParams[srcIndex++];
            this.Rotation = (float)ppParams[srcIndex++];
            this.HorizontalPerspective = (int)ppParams[srcIndex++];
        }

        public PostProcessSettings() { }

        public float[] GetSharpenParams()
        {
            // An amount below 1 gives 0, turning sharpening off; otherwise it becomes a
            // multiplier, so 50 gives 1.5.
            return new float[] {
                this.SharpenAmount >= 1 ? (1 + this.SharpenAmount/100) : 0,
                this.SharpenRadius,
                this.SharpenThreshold};
        }

        public float[] GetColorSaturationParams()
        {
            // Values are returned in ColorStrings order.
            float[] res = new float[ColorKeys.Length];
            for (int i = 0; i < res.Length; i++)
            {
                res[i] = this.GetColorValueByIndex(i);
            }
            return res;
        }

        /// <summary>
        /// Computes the saturation adjustment for each hue from the color settings
        /// </summary>
        /// <returns>array indexed by hue (0-359)</returns>
        public float[] GetSaturationAdjustments()
        {
            float[] satAdjustArray = new float[HueLutSize];

            // With every color at 0 the all-zero table is returned without building
            // BaseHueWeights.
            if (this.Red == 0 && this.Orange == 0 && this.Yellow == 0 && this.Green == 0 && 
                this.Aqua == 0 && this.Blue == 0 && this.Purple == 0 && this.Magenta == 0) 
            {
                return satAdjustArray;
            }
            
            int[] colorSettings = { 
                this.Red, this.Orange, this.Yellow, this.Green, this.Aqua, this.Blue, this.Purple, this.Magenta
            };

            float weight;
            for (int i = 0; i < colorSettings.Length; i++)
            {
                int value = colorSettings[i];
                if (value == 0)
                    continue;

                float[] baseWeights = BaseHueWeights[i];
                for (int iHue = 0; iHue < HueLutSize; iHue++)
                {
                    weight = baseWeights[iHue];
                    if (weight > 0)
                        satAdjustArray[iHue] += weight * value / 100;
                }
            }
            return satAdjustArray;
        }

        /// <summary>
        /// Sets the settings default
        /// </summary>
        public override void SetDefault()
        {
            this.Brightness = this.Contrast = this.Red = this.Orange = this.Yellow = this.Green = this.Aqua =
                this.Blue = this.Purple = this.Magenta = this.Darks = this.Shadows = 0;
            this.SharpenAmount = 0;
            // Amount 0 keeps sharpening off through GetSharpenParams, while radius and threshold
            // get usable starting values.
            this.SharpenRadius = 1f;
            this.SharpenThreshold = 4;

            this.VerticalPerspective = this.HorizontalPerspective = 0;
            this.Rotation = 0;
        }

        /// <summary>
        /// Sticky settings are not supported for post-processing
        /// </summary>
        public override void SetSticky()
        {
            // XmpSettingsList.SetSticky therefore fails for this type.
            throw new NotSupportedException();
        }

        public override void SaveXmpParams(string xmpFileName)
        {
            throw new NotSupportedException();
        }

        public override XmpSettings GetCopy()
        {
            // Because copying throws, EqualsFile and XmpSettingsList's SetDefault and SetSticky
            // cannot be used with this type.
            throw new NotSupportedException();
        }
    }
}
