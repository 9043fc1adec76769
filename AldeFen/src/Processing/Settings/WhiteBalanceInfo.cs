/*
 * Builds one white balance record per loaded photo of a bracket, placing each photo by its
 * exposure relative to the middle shot. The constructor ranks the processor's per-photo deltas and
 * converts each to EV as a base-2 log ratio to the delta at the middle rank. It then labels each
 * photo under, normal or over. Records can be looked up by rank or by load position, and
 * ApplyWhiteBalance sets one balance on every photo of the chosen exposure sides.
 */
using System;
using System.Collections.Generic;
using Photomatix.Misc;

namespace AldeFen.Processing.Settings
{
    public class WhiteBalanceInfoPerPhoto
    {
        public int IndexOrderByIncreasingEV { get; set; }
        public EEXposureSide ExposureSide { get; set; }
        public float ValueEV { get; set; }
        public WhiteBalanceValue WhiteBalance { get; set; }

        public override string ToString()
        {
            return WhiteBalanceHelper.GetHumanReadableEV(this.ValueEV);
        }

        public object[] GetAsDataRow()
        {
            // The temperature column is left blank when the balance is unchanged or NONE.
            object temperature = WhiteBalance.Temperature;
            if (WhiteBalance.WhiteBalance == EWhiteBalance.Unchanged || WhiteBalance.WhiteBalance == EWhiteBalance.NONE)
                temperature = "";

            return new object[] { WhiteBalanceHelper.GetHumanReadableEV(this.ValueEV), this.WhiteBalance, temperature };
        }
    }

    /// <summary>
    /// Handles white balance settings for the photos
    /// </summary>
    public class WhiteBalanceInfos
    {
        /// <summary>
        /// List of white balance info per photo
        /// </summary>
        public List<WhiteBalanceInfoPerPhoto> photosWB;

        public int Count { get { return photosWB.Count; } }
        
        /// <summary>
        /// Gets the WB info associated to the photo of a given index
        /// </summary>
        /// <param name="orderedIndex">order from the lowest to the highest EV</param>
        /// <returns></returns>
        public WhiteBalanceInfoPerPhoto this[int orderedIndex]
        {
            get
            {
                // Linear search over the ranks set by the constructor; returns null when no photo
                // has that rank.
                foreach (var wbInfo in photosWB)
                {
                    if (wbInfo.IndexOrderByIncreasingEV == orderedIndex)
                        return wbInfo;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the WB info associated to the physical loaded photo of a given index
        /// </summary>
        /// <param name="photoIndex">index of the loaded photo</param>
        /// <returns></returns>
        public WhiteBalanceInfoPerPhoto GetWhiteBalanceForPhoto(int photoIndex)
        {
            // Records are added in load order, so the list position equals the photo index; an
            // index out of range gives null.
            if (photoIndex >= 0 && photoIndex < photosWB.Count)
                return photosWB[photoIndex];
            return null;
        }

        public WhiteBalanceInfos(PhotoProcessor srcProcessor)
        {
            float[] delta = srcProcessor.GetDelta();
            int nShots = delta.Length;
            int[] deltaOrder = new int[nShots];

            // deltaOrder is used below as photo indices listed by rank: its middle entry names the
            // middle photo, and a photo's position in it is its rank.
            InteropPM.fClassementCroissant(nShots, delta, deltaOrder);
            // Takes rank nShots/2: the second of 3 shots, or the third of 4, the upper of the two
            // middle ones; an empty delta array fails here.
            int middleOfEVRange = deltaOrder[nShots / 2];
            float middleEV = delta[middleOfEVRange];

            this.photosWB = new List<WhiteBalanceInfoPerPhoto>(nShots);
            for (int iPhoto = 0; iPhoto < nShots; iPhoto++)
            {
                // Deltas 0.25, 1 and 4 with a middle of 1 give -2, 0 and +2 EV; only a delta equal
                // to the middle one counts as Normal.
                float deltaEV = (float)Math.Log(delta[iPhoto] / middleEV, 2);

                EEXposureSide exposureSide = EEXposureSide.Normal;
                if (deltaEV < 0)
                    exposureSide = EEXposureSide.Under;
                else if (deltaEV > 0)
                    exposureSide = EEXposureSide.Over;

                WhiteBalanceInfoPerPhoto wbInfo = new WhiteBalanceInfoPerPhoto
                {
                    ValueEV = deltaEV,
                    ExposureSide = exposureSide,
                    IndexOrderByIncreasingEV = Array.IndexOf(deltaOrder, iPhoto),
                    WhiteBalance = new WhiteBalanceValue()
                };

                this.photosWB.Add(wbInfo);
            }
        }

        public void ApplyWhiteBalance(EWhiteBalance newWB, int newTemp, bool applyToUnder, bool applyToNormal, bool applyToOver)
        {
            foreach (var wbInfo in this.photosWB)
            {
                // The flags combine, so all three true updates every photo and all false updates
                // none.
                if ((applyToUnder && wbInfo.ExposureSide == EEXposureSide.Under) || 
                    (applyToNormal && wbInfo.ExposureSide == EEXposureSide.Normal) || 
                    (applyToOver && wbInfo.ExposureSide == EEXposureSide.Over))
                {
                    wbInfo.WhiteBalance.SetBalance(newWB, newTemp);
                }
            }
        }
    }
}
