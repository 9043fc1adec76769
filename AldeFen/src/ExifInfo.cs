/*
 * Reads photo metadata from a flat int array at fixed slot positions. Numbers come from single
 * slots or from slot pairs divided as fractions. Text fields are rebuilt by copying runs of slots
 * into bytes in platform byte order. ExposureValue and Log2ExposureValue are derived from
 * Exposure, ISO and Aperture. Timestamp falls back to MissingDateTime whenever its text is empty
 * or cannot be parsed.
 */
#region

using System;
using System.Globalization;
using System.Text;
using AldeFen;

#endregion


namespace AldeFen
{
    public class ExifInfo
    {
        public const int IndexTime = 39;
        public const int IndexLens = 44;
        private const int IndexModel = 23;

        /// <summary>
        /// The array is held by reference, and every property reads it again on each call.
        /// </summary>
        private int[] buffer;

        public ExifInfo(int[] buffer)
        {
            this.buffer = buffer;
        }

        public double Exposure
        {
            get { return ((double)buffer[0]) / (double)buffer[1]; }
        }

        public double ExposureValue
        {
            get
            {
                int isoval = ISO;
                if (isoval == 0)
                    isoval = 100;
                // An ISO of 0 is treated as 100. Example: exposure 0.01, ISO 100 and aperture 8
                // give 0.01 * 100 / 64 = 0.015625, whose log2 is -6.
                return Exposure * isoval / (Aperture * Aperture);
            }
        }

        public double Log2ExposureValue
        {
            get
            {
                return Math.Log(ExposureValue, 2d);
            }
        }

        public double Aperture
        {
            // A zero denominator returns 0 instead of dividing; BracketedSetFinder only uses
            // images whose Aperture is above 0.
            get { return buffer[3] == 0 ? 0 : ((double)buffer[2]) / ((double)buffer[3]); }
        }

        public int ISO
        {
            get { return buffer[5]; }
        }

        public double FocalLength
        {
            get { return buffer[11] == 0 ? 0 :((double)buffer[10] / (double)buffer[11]); }
        }

        public int EmbeddedXmpOffset
        {
            get { return buffer[21]; }
        }

        public int EmbeddedXmpLength
        {
            get { return buffer[22]; }
        }


        public DateTime Timestamp
        {
            get
            {
                byte[] b = new byte[20];

                // Slots 39 to 43 fill 20 bytes; only the first 19 are parsed, which is the length
                // of the date pattern.
                for (int i = ExifInfo.IndexTime; i < ExifInfo.IndexLens; i++)
                {
                    Array.Copy(BitConverter.GetBytes(buffer[i]), 0, b, (i - ExifInfo.IndexTime) * 4, 4);
                }

                if (b[0] == 0) return MissingDateTime;
                var s = Encoding.ASCII.GetString(b, 0, 19);
                if (s.Trim() == "") return MissingDateTime;
                try
                {
                    return DateTime.ParseExact(s, "yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces);
                }
                catch (FormatException)
                {
                    return MissingDateTime;
                }
            }
        }

        public string Model
        {
            get
            {
                byte[] b = new byte[64];

                // Slots 23 to 38 give 64 bytes; the text ends at the first zero byte, or after all
                // 64 bytes if there is none.
                for (int i = ExifInfo.IndexModel; i < ExifInfo.IndexTime; i++)
                {
                    Array.Copy(BitConverter.GetBytes(buffer[i]), 0, b, (i - ExifInfo.IndexModel) * 4, 4);
                }

                int endIndex = Array.IndexOf(b, (byte)0);
                if (endIndex == -1)
                    endIndex = b.Length;
                string str = Encoding.ASCII.GetString(b, 0, endIndex);
                return str;
            }
        }

        // holds the lens info extracted from the exif information

        public byte[] LensInfo
        {
            get
            {
                if (buffer != null)
                {
                    byte[] b = new byte[64];

                    // 16 slots starting at IndexLens give 64 raw bytes, returned unchanged unless
                    // the first byte is zero.
                    for (int intCounter = ExifInfo.IndexLens; intCounter < ExifInfo.IndexLens + 16; intCounter++)
                    {
                        Array.Copy(BitConverter.GetBytes(buffer[intCounter]), 0, b, (intCounter - ExifInfo.IndexLens) * 4, 4);
                    }

                    if(b[0] == 0) //No lensinfo, return null
                    return null;

                    return b;
                }

                return null;
            }
        }

        public override string ToString()
        {
            return string.Format("Exposure={0:F4} Aperture={1:F2} ISO={2:D} Log2Exposure={5:F4} Model={3} TimeStamp={4}",
                Exposure, Aperture, ISO, Model, Timestamp, Log2ExposureValue);
        }

        /// <summary>
        /// Zero-tick sentinel returned by Timestamp; GetSets compares against it to drop undated
        /// images.
        /// </summary>
        public static readonly DateTime MissingDateTime = new DateTime(0);
    }
}
