/*
 * A DevExpress trackbar that also takes touch input. Window messages go first to TouchSupport, and
 * only unconsumed ones reach the base trackbar. Points used to set the value are nudged vertically
 * onto the track line, which makes presses slightly off the line still count. A left-button drag
 * sets the value directly from the cursor. HandlePan turns a pan gesture into mouse down, move and
 * up calls, and touchPanning tracks whether a gesture is in progress.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using System.Drawing;
using Photomatix.Controls.Win32;
using DevExpress.XtraEditors.ViewInfo;

namespace DorveDex.Controls
{
    public class TouchAwareTrackBarControl : TrackBarControl
    {
        Photomatix.Controls.Win32.TouchSupport touchSupport;
        bool touchPanning = false;

        public TouchAwareTrackBarControl()
        {
            // A delegate made from base.WndProc is bound to the base implementation, so
            // TouchSupport can forward messages without re-entering this override.
            touchSupport = new TouchSupport(this, base.WndProc);
        }

        protected override void WndProc(ref Message m)
        {
            // A true result means the touch handler consumed the message, so the base trackbar
            // never sees it.
            if (touchSupport.HandleEvent(ref m))
            {
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Tries the point itself, then half a track height above, then half a height below. For
        /// example, with a height of 10 and y of 30, it tries 30, 25 and 35. If none lies on the
        /// line, it returns the last tried point, not the original.
        /// </summary>
        public Point UpdatePoint(Point pt)
        {
            Rectangle rc = base.ViewInfo.TrackLineRect;
            if (rc.Contains(pt))
            {
                Console.WriteLine("POINT OK");
                return pt;
            }

            // Let's look right above the trackbar for a point
            pt.Offset(0, -rc.Height/2);
            if (rc.Contains(pt))
            {
                Console.WriteLine("POINT BELOW OK");
                return pt;
            }

            // Maybe the original point was higher than rc by more than rc.Height/2
            pt.Offset(0, rc.Height);
            if (rc.Contains(pt))
            {
                Console.WriteLine("POINT ABOVE OK");
                return pt;
            }
            Console.WriteLine("NO POINT OK");
            return pt;
        }

        protected override bool ShouldUpdateValueFromPoint(Point pt)
        {
            return base.ShouldUpdateValueFromPoint(this.UpdatePoint(pt));
        }

        protected override void UpdateValueFromPoint(Point pt)
        {
            base.UpdateValueFromPoint(this.UpdatePoint(pt));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            Console.WriteLine("MOUSE MOVE: HitTest={0} Button={1}", ViewInfo.PressedInfo.HitTest, e.Button);
            base.OnMouseMove(e);

            // While the left button drags anywhere but the text box, the value follows the cursor
            // directly rather than through UpdatePoint.
            if (this.ViewInfo.PressedInfo.HitTest != EditHitTest.MaskBox && e.Button == MouseButtons.Left)
            {
                
                this.Value = this.ViewInfo.ValueFromPoint(this.ViewInfo.ControlToClient(e.Location));
                this.ShowValue();
            }
        }

        private void HandlePan(object sender, Photomatix.Controls.Win32.TouchPanEventArgs args)
        {
            const MouseButtons light = MouseButtons.Left;
            const int clicks = 0;
            var mouseEventArgs = new MouseEventArgs(light, clicks, args.NewPosition.X, args.NewPosition.Y, 0);
            //Check if this gestures finishes or if it just started in order to simulate a click.
            if (!touchPanning)
            {
                        touchPanning = true;  
                        OnMouseDown(mouseEventArgs);
            }
            OnMouseMove(mouseEventArgs);

            if (args.GestureFinished)
            {
                touchPanning = false;
                OnMouseUp(mouseEventArgs);
            }
        }

    }
}
