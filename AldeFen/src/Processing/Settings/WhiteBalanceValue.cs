/*
 * Pairs a white-balance setting with a temperature that can be chosen freely only for Custom. For
 * any other setting, Temperature is the setting's own integer value. The WhiteBalance setter
 * resets Custom to 6500 and the Temperature setter checks the current setting, so SetBalance
 * assigns the setting first and the temperature second.
 */
using System;
using System.Resources;
using Photomatix.Misc;

namespace AldeFen.Processing.Settings
{
    public class WhiteBalanceValue
    {
        private EWhiteBalance internalWB = EWhiteBalance.AsShot;
        private int internalTemp;

        public EWhiteBalance WhiteBalance
        {
            get
            {
                return internalWB;
            }
            set
            {
                internalWB = value;
                // Choosing Custom resets the temperature to 6500, even when Custom was already
                // selected.
                if (value == EWhiteBalance.Custom)
                    Temperature = 6500;
            }
        }

        public int Temperature
        {
            get
            {
                if (WhiteBalance != EWhiteBalance.Custom)
                    return (int) WhiteBalance;
                else
                    return internalTemp;
            }
            set
            {
                // Outside Custom the given value is ignored and the enum's integer is stored
                // instead.
                if (WhiteBalance != EWhiteBalance.Custom)
                    internalTemp = (int) WhiteBalance;
                else
                    internalTemp = value;
            }
        }

        public WhiteBalanceValue(EWhiteBalance wb, int temp)
        {
            SetBalance(wb, temp);
        }

        public WhiteBalanceValue(EWhiteBalance wb)
        {
            SetBalance(wb);
        }

        public WhiteBalanceValue()
        {
            SetBalance(EWhiteBalance.AsShot);
        }

        public void SetBalance(EWhiteBalance newWB, int newTemp)
        {
            WhiteBalance = newWB;
            if (newWB == EWhiteBalance.Custom)
                Temperature = newTemp;
        }

        public void SetBalance(EWhiteBalance newWB)
        {
            // The one-argument form passes 6500, which only matters for Custom.
            SetBalance(newWB, 6500);
        }

        public override string ToString()
        {
            if (WhiteBalanceHelper.WhiteBalanceValues.Length != WhiteBalanceHelper.WhiteBalanceTexts.Length)
                throw new Exception("Assertion failure White Balance texts and values");
            // Linear search through the parallel arrays. A setting missing from them falls back to
            // the As Shot text at index 0.
            for (var i = 0; i < WhiteBalanceHelper.WhiteBalanceTexts.Length; ++i)
            {
                if (this.WhiteBalance == WhiteBalanceHelper.WhiteBalanceValues[i])
                    return WhiteBalanceHelper.WhiteBalanceTexts[i];
            }
            // Default is: As Shot
            return WhiteBalanceHelper.WhiteBalanceTexts[0];
        }

        public override bool Equals(object obj)
        {
            var other = obj as WhiteBalanceValue;
            // Temperatures are compared only when both sides are Custom. A null or differently
            // typed object is never equal.
            return other != null && this.WhiteBalance == other.WhiteBalance &&
                (this.WhiteBalance != EWhiteBalance.Custom || this.Temperature == other.Temperature);
        }
    }
}
