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
            // A grey ball: the panorama seen in it is as grey.
            var ball = new PhotoImage(BatchTestFiles.W, BatchTestFiles.H, 3, 8);
            var pixels = MemoryManager.AllocOptimal((long)ball.RowStride * ball.Height, false);
            for (long i = 0; i < pixels.Length; i++)
                pixels.SetByte(i, 100);
            ball.ImageBuffer = pixels;
            var unwrapper = new MirrorBallUnwrapper(EInterpolationMethod.DirectFunction);
            unwrapper.InputPhoto = ball;

            Assert.True(unwrapper.ExecuteProcess());

            Assert.Same(ball, unwrapper.OutputPhoto);
            Assert.Equal(new Size(2 * BatchTestFiles.W, BatchTestFiles.H), ball.Size);
            Assert.Equal(100, BatchTestFiles.Mean(ball, new Rectangle(Point.Empty, ball.Size)), 0);
        }
    }
}
