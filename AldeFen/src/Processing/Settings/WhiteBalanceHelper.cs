/*
 * Display helpers: two parallel arrays pair each white-balance setting with its localized text by
 * index. GetHumanReadableEV turns an exposure value into a signed whole-and-fraction string, and
 * GetHumanReadableEVs applies it to each element.
 */
using System;
using Photomatix.Misc;
using Photomatix.Utils;

namespace AldeFen.Processing.Settings
{
    public class WhiteBalanceHelper
    {
        /// <summary>
        /// Parallel to WhiteBalanceTexts, so index i of each array describes the same setting.
        /// WhiteBalanceValue.ToString throws if their lengths differ.
        /// </summary>
        public static readonly EWhiteBalance[] WhiteBalanceValues =
            {
                   EWhiteBalance.AsShot,
                   EWhiteBalance.Auto, // Actually AWC
                   EWhiteBalance.Daylight,
                   EWhiteBalance.Cloudy,
                   EWhiteBalance.Shade,
                   EWhiteBalance.Tungsten,
                   EWhiteBalance.Fluorescent,
                   EWhiteBalance.Custom
            };

        public static readonly string[] WhiteBalanceTexts =
            {
                    LocalText.TextCmbWbAsshot,
                    LocalText.TextCmbWbAuto,
                    LocalText.TextCmbWbDaylight,
                    LocalText.TextCmbWbCloudy,
                    LocalText.TextCmbWbShade,
                    LocalText.TextCmbWbTungsten,
                    LocalText.TextCmbWbFluo,
                    LocalText.TextCmbWbCustom
            };

        public static String GetHumanReadableEV(float ev)
        {
            // Bands for the fractional part: [0, 0.30) rounds to 0, [0.30, 0.41) to 1/3, [0.41,
            // 0.58) to 1/2, [0.58, 0.70) to 2/3, and [0.70, 1) up to a whole 1.
            var evThreshold = new[] {
				0f,
				0.30f,
				0.41f,
				0.58f,
				0.70f,
				 1f
			};
            var evFractions = new[]{
				0f,
				(float)1/3,
				(float)1/2,
				(float)2/3,
				1f
			};
            string result = null;
            var fraction = 0f;

            var f = ev;
            float absF;
            if (f >= 0f) absF = f; else absF = -f;
            var intPart = (int)absF;
            var fractPart = absF - intPart;
            if (fractPart < 0) fractPart = -fractPart;

            int i, index = 0;
            for (index = 0, i = 0; i < 5; i++)
            {
                if ((fractPart >= evThreshold[i]) && (fractPart < evThreshold[i + 1]))
                { index = i; break; }
            }
            // Reached only if no band matched. The last index, a whole 1, is then used.
            if (i == 5) index = 4;

            fraction = evFractions[index];
            // For example, 1.5 gives index 2, so ii is 1.5 and the result is "+1 1/2". For 0.8, ii
            // becomes 1 and the result is "+1".
            float ii = intPart + fraction;
            if (ev < 0)
                ii = -ii;
            intPart = (int)ii;

            // A plus is added for any positive result. For negatives the minus comes from intPart
            // itself, so -1.5 gives "-1 1/2". It is added here only when the whole part is 0, as
            // for -0.33.
            var sign = "";
            if (ii > 0)
                sign = "+";
            else if (ii < 0 && intPart == 0)
                sign = "-";
            var wholeString = String.Format("{0}", intPart);
            if ((intPart == 0) && (index > 0) && (index < 4))
                wholeString = " ";

            var fracString = "";
            if (index == 1)
                fracString = " 1/3"; else
            if (index == 2)
                fracString = " 1/2"; else
            if (index == 3)
                fracString = " 2/3";
            result = String.Format("{0}{1}{2}", sign, wholeString, fracString);
            return result;
        }

        public static String[] GetHumanReadableEVs(float[] exposures)
        {
            var result = new string[exposures.Length];
            for (var i = 0; i < exposures.Length; i++)
            {
                var f = exposures[i];
                result[i] = WhiteBalanceHelper.GetHumanReadableEV(f);
            }

            return result;
        }


    }
}
