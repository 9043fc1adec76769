using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Photomatix.Utils
{
    /// <summary>Screen scaling, and masks scaled to an image's size.</summary>
    public static class GraphicsUtils
    {
        private static readonly SizeF dpi = ReadScreenDpi();

        /// <summary>The screen's resolution, or 96 dpi when there is no screen to ask.</summary>
        private static SizeF ReadScreenDpi()
        {
            try
            {
                using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                    return new SizeF(g.DpiX, g.DpiY);
            }
            catch (Exception)
            {
                return new SizeF(96f, 96f);
            }
        }

        /// <summary>Horizontal screen resolution against 96 dpi.</summary>
        public static float DpiRatioX
        {
            get { return dpi.Width / 96f; }
        }

        /// <summary>Vertical screen resolution against 96 dpi.</summary>
        public static float DpiRatioY
        {
            get { return dpi.Height / 96f; }
        }

        /// <summary>How much fonts grow on this screen: they follow the vertical resolution.</summary>
        public static float DpiFontRatio
        {
            get { return DpiRatioY; }
        }

        public static Size GetScaledSize(Size size)
        {
            return new Size((int)(size.Width * DpiRatioX), (int)(size.Height * DpiRatioY));
        }

        /// <summary>
        /// Scales a mask of one bit per pixel (rows packed one after the other, the first pixel in
        /// the high bit) from the preview's size to the target size, keeping only what lies inside
        /// the path, which is in preview coordinates.
        /// </summary>
        public static byte[] UpscalePreviewMaskFromBezierPath(GraphicsPath path, byte[] previewMask, Size previewSize, Size targetSize)
        {
            byte[] result = new byte[((long)targetSize.Width * targetSize.Height + 7) / 8];
            using (GraphicsPath scaled = (GraphicsPath)path.Clone())
            using (Matrix scale = new Matrix())
            using (Matrix identity = new Matrix())
            {
                scale.Scale((float)targetSize.Width / previewSize.Width, (float)targetSize.Height / previewSize.Height);
                scaled.Transform(scale);
                using (Region region = new Region(scaled))
                {
                    foreach (RectangleF r in region.GetRegionScans(identity))
                    {
                        int top = Math.Max(0, (int)r.Top), bottom = Math.Min(targetSize.Height, (int)Math.Ceiling(r.Bottom));
                        int left = Math.Max(0, (int)r.Left), right = Math.Min(targetSize.Width, (int)Math.Ceiling(r.Right));
                        for (int y = top; y < bottom; y++)
                        {
                            long sourceRow = (long)(y * (long)previewSize.Height / targetSize.Height) * previewSize.Width;
                            for (int x = left; x < right; x++)
                            {
                                long s = sourceRow + (long)x * previewSize.Width / targetSize.Width;
                                if ((previewMask[s >> 3] & (0x80 >> (int)(s & 7))) != 0)
                                {
                                    long t = (long)y * targetSize.Width + x;
                                    result[t >> 3] |= (byte)(0x80 >> (int)(t & 7));
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }
    }
}
