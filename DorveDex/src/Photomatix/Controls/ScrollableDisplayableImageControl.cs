using System;
using System.Drawing;
using System.Windows.Forms;

namespace Photomatix.Controls
{
    /// <summary>
    /// A DisplayableImageControl with scroll bars that appear when the zoomed image is larger than
    /// the control.
    /// </summary>
    public class ScrollableDisplayableImageControl : DisplayableImageControl
    {
        private readonly HScrollBar hBar = new HScrollBar();
        private readonly VScrollBar vBar = new VScrollBar();
        private int border;

        public ScrollableDisplayableImageControl()
        {
            hBar.Dock = DockStyle.Bottom;
            vBar.Dock = DockStyle.Right;
            hBar.Visible = vBar.Visible = false;
            hBar.Scroll += delegate { Invalidate(); };
            vBar.Scroll += delegate { Invalidate(); };
            Controls.Add(hBar);
            Controls.Add(vBar);
        }

        public HScrollBar HorizontalScrollbar
        {
            get { return hBar; }
        }

        public VScrollBar VerticalScrollbar
        {
            get { return vBar; }
        }

        public bool HasHorizontalScrollbar
        {
            get { return hBar.Visible; }
        }

        public bool HasVerticalScrollbar
        {
            get { return vBar.Visible; }
        }

        /// <summary>
        /// Repaints, after fitting the scroll bars to the control's size when updateScrolls is set.
        /// </summary>
        public void Refresh(bool updateScrolls)
        {
            if (updateScrolls) UpdateScrollsWithBorder(border > 0);
            Refresh();
        }

        /// <summary>
        /// Fits the scroll bars to the zoomed image, with a one-pixel border around it when
        /// withBorder is set; a bar shows only where the image does not fit.
        /// </summary>
        public void UpdateScrollsWithBorder(bool withBorder)
        {
            border = withBorder ? 1 : 0;
            Size content = ZoomedImageSize;
            content = new Size(content.Width + 2 * border, content.Height + 2 * border);

            bool needH = content.Width > Width;
            bool needV = content.Height > Height - (needH ? hBar.Height : 0);
            needH = content.Width > Width - (needV ? vBar.Width : 0);

            SetBar(hBar, needH, content.Width, Width - (needV ? vBar.Width : 0));
            SetBar(vBar, needV, content.Height, Height - (needH ? hBar.Height : 0));
            Invalidate();
        }

        private static void SetBar(ScrollBar bar, bool visible, int content, int view)
        {
            bar.Visible = visible;
            bar.Minimum = 0;
            bar.Maximum = Math.Max(0, content);
            bar.LargeChange = Math.Max(1, view);
            bar.SmallChange = Math.Max(1, view / 10);
            // The last reachable value is Maximum - LargeChange + 1.
            bar.Value = visible ? Math.Min(bar.Value, Math.Max(0, content - view)) : 0;
        }

        protected override Point ImageOrigin
        {
            get { return new Point(border - hBar.Value, border - vBar.Value); }
        }

        protected override void OnImageChanged()
        {
            UpdateScrollsWithBorder(border > 0);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateScrollsWithBorder(border > 0);
        }
    }
}
