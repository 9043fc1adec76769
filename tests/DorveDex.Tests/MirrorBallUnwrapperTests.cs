/*
 * Builds a ball photo in memory whose four quarters have four colours, unwraps it, and checks
 * three things: the panorama replaces the ball in the same object, it is twice as wide, and each
 * quarter's colour turns up at the centre of its quarter of the panorama.
 */
using System.Drawing;
using AldeFen;
using AldeFen.Processing;
using Photomatix.Misc;
using Xunit;

namespace DorveDex.Tests
{
    public class MirrorBallUnwrapperTests
    {
        [Fact]
        public void MirrorBallPhoto_IsUnwrappedInPlace_IntoAPanoramaTwiceAsWide()
        {
            // A ball of four coloured quarters: the panorama's left half looks left, its upper half up.
            const int w = BatchTestFiles.W, h = BatchTestFiles.H;
            byte[][] quarters = { new byte[] { 200, 30, 30 }, new byte[] { 30, 200, 30 }, new byte[] { 30, 30, 200 }, new byte[] { 220, 220, 220 } };
            var ball = new PhotoImage(w, h, 3, 8);
            var pixels = MemoryManager.AllocOptimal((long)ball.RowStride * h, false);
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < 3; c++)
                        pixels.SetByte((long)y * ball.RowStride + x * 3 + 2 - c, quarters[(y < h / 2 ? 0 : 2) + (x < w / 2 ? 0 : 1)][c]);
            ball.ImageBuffer = pixels;
            var unwrapper = new MirrorBallUnwrapper(EInterpolationMethod.DirectFunction);
            unwrapper.InputPhoto = ball;

            Assert.True(unwrapper.ExecuteProcess());

            Assert.Same(ball, unwrapper.OutputPhoto);
            Assert.Equal(new Size(2 * w, h), ball.Size);
            // The centres of the four quarters of the 2w by h panorama, in the same order as the
            // ball's quarters.
            Point[] lands = { new Point(w / 2, h / 4), new Point(3 * w / 2, h / 4), new Point(w / 2, 3 * h / 4), new Point(3 * w / 2, 3 * h / 4) };
            for (int q = 0; q < 4; q++)
                for (int c = 0; c < 3; c++)
                    Assert.Equal(quarters[q][c], TestImages.Sample(ball, lands[q].X, lands[q].Y, c), 0);
        }
    }
}
