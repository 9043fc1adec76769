/*
 * Builds three lookup tables lazily and caches them in one shared instance: a 256x256 byte table
 * of products scaled down by 256, a table of powers of two, and a float table filled by
 * InteropWrapper.GetExpLut. Each table is built on the first read of its property and reused after
 * that. The properties hand out the cached arrays themselves, so a write by one caller is seen by
 * all. The Get methods return copies that callers can change freely.
 */
using System;

namespace AldeFen.Utils
{
    public class PreCalculated
    {
        byte[,] ratios;
        float[] exps2;
        float[] expLut;
        /// <summary>
        /// Created on the first read of Instance and shared by every caller after that.
        /// </summary>
        static PreCalculated instance;
        public static PreCalculated Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PreCalculated();
                }

                return instance;
            }
        }

        public byte[,] ScalingRatios
        {
            get 
            { 
                if (ratios == null) 
                {
                    ratios = new byte[256, 256];
                    for (int i = 0; i < 256; i++)
                    {
                        for (int k = 0; k < 256; k++)
                        {
                            // Product of the two indices divided by 256, rounding down. For
                            // example, ratios[128, 200] = 25600 >> 8 = 100, and a factor of 255
                            // gives slightly less than the original value.
                            ratios[i, k] = (byte)((i * k) >> 8);
                        }
                    }
                }
                return ratios; 
            }
        }
  
        public float[] ExponentsOfTwo
        {
            get 
            { 
                if (exps2 == null) 
                {
                    exps2 = new float[256];
                    for (int i = 0; i < 256; i++)
                    {
                        // Index i holds 2^(i-128). Index 128 gives 1, 130 gives 4, and 0 gives
                        // 2^-128.
                        exps2[i] = (float)Math.Pow(2, i - 128);
                    }
                }
                return exps2; 
            }
        }

        public float[] ExpLut
        {
            get 
            { 
                if (expLut == null) 
                {
                    expLut = new float[256];
                    // The array must already have 256 elements when it is passed to be filled.
                    AldeFen.InteropWrapper.GetExpLut(expLut);
                }
                return expLut; 
            }
        }

        public float[] GetExponentsOfTwo()
        {
            // Clone is shallow, but float elements are values, so the copy is independent of the
            // cache.
            float[] res = (float[])ExponentsOfTwo.Clone();
            return res;
        }

        public float[] GetExpLut()
        {
            float[] res = (float[])ExpLut.Clone();
            return res;
        }
    }
}
