using System;
using System.Drawing;
using System.Windows.Forms;
using Photomatix.Misc;

namespace Photomatix.Controls
{
    /// <summary>
    /// The vertical scroll bar of a KScrollablePanel. Its skin choices are kept for the panel's
    /// look; CustomControlSize sets its thickness.
    /// </summary>
    public class KScrollBar : VScrollBar
    {
        private ECustomControlSize customControlSize = ECustomControlSize.Normal;

        public bool PmeSlider { get; set; }
        public bool UseFlatSkin { get; set; }
        public ECustomControlColorScheme ColorScheme { get; set; }

        public ECustomControlSize CustomControlSize
        {
            get { return customControlSize; }
            set
            {
                customControlSize = value;
                Width = KScrollablePanel.Thickness(value);
            }
        }
    }

    /// <summary>
    /// A panel whose children sit on an inner content panel that its own scroll bars move, so a
    /// child's Location stays in content coordinates (VerticalScrollbar.Value is the content's
    /// top shown).
    /// </summary>
    public class KScrollablePanel : Panel
    {
        private readonly Panel content = new Panel();
        private readonly KScrollBar vBar = new KScrollBar();
        private readonly HScrollBar hBar = new HScrollBar();
        private bool verticalScrollEnabled = true, horizontalScrollEnabled, flipped, updating;
        private ECustomControlSize horizontalScrollSize = ECustomControlSize.Normal;

        /// <summary>
        /// Thickness in pixels of a scroll bar of the given size.
        /// </summary>
        internal static int Thickness(ECustomControlSize size)
        {
            int normal = SystemInformation.VerticalScrollBarWidth;
            return size == ECustomControlSize.Small ? normal * 2 / 3 : normal;
        }

        public KScrollablePanel()
        {
            content.Location = Point.Empty;
            content.BackColor = Color.Transparent;
            vBar.Dock = DockStyle.Right;
            hBar.Dock = DockStyle.Bottom;
            vBar.Visible = hBar.Visible = false;
            vBar.SmallChange = hBar.SmallChange = 20;
            vBar.ValueChanged += delegate { PlaceContent(); };
            hBar.ValueChanged += delegate { PlaceContent(); };
            content.Layout += delegate { UpdateScrolls(); };

            ControlCollection own = (ControlCollection)Controls;
            own.AddOwn(content);
            own.AddOwn(vBar);
            own.AddOwn(hBar);
        }

        protected override Control.ControlCollection CreateControlsInstance()
        {
            return new ControlCollection(this);
        }

        /// <summary>
        /// Sends the children that callers add to the content panel.
        /// </summary>
        private new class ControlCollection : Control.ControlCollection
        {
            private readonly KScrollablePanel panel;

            public ControlCollection(KScrollablePanel owner) : base(owner)
            {
                panel = owner;
            }

            internal void AddOwn(Control value)
            {
                base.Add(value);
            }

            public override void Add(Control value)
            {
                panel.content.Controls.Add(value);
            }

            public override void Remove(Control value)
            {
                if (value != null && value.Parent == panel.content)
                    panel.content.Controls.Remove(value);
                else
                    base.Remove(value);
            }
        }

        public KScrollBar VerticalScrollbar
        {
            get { return vBar; }
        }

        public int VerticalScrollThickness
        {
            get { return vBar.Width; }
        }

        /// <summary>
        /// Puts the vertical bar on the left side instead of the right.
        /// </summary>
        public bool Flipped
        {
            get { return flipped; }
            set
            {
                flipped = value;
                vBar.Dock = value ? DockStyle.Left : DockStyle.Right;
                UpdateScrolls();
            }
        }

        public bool VerticalScrollEnabled
        {
            get { return verticalScrollEnabled; }
            set { verticalScrollEnabled = value; UpdateScrolls(); }
        }

        /// <summary>
        /// Off unless set: the panel scrolls a column of content up and down, and what sticks out at
        /// the side is cut off.
        /// </summary>
        public bool HorizontalScrollEnabled
        {
            get { return horizontalScrollEnabled; }
            set { horizontalScrollEnabled = value; UpdateScrolls(); }
        }

        public ECustomControlSize VerticalScrollSize
        {
            get { return vBar.CustomControlSize; }
            set { vBar.CustomControlSize = value; }
        }

        public ECustomControlSize HorizontalScrollSize
        {
            get { return horizontalScrollSize; }
            set
            {
                horizontalScrollSize = value;
                hBar.Height = Thickness(value);
            }
        }

        /// <summary>
        /// Whether the bar shows now; the panel sets it again whenever its content or size changes.
        /// </summary>
        public bool VerticalScrollVisible
        {
            get { return vBar.Visible; }
            set { vBar.Visible = value; PlaceContent(); }
        }

        public bool HorizontalScrollVisible
        {
            get { return hBar.Visible; }
            set { hBar.Visible = value; PlaceContent(); }
        }

        /// <summary>
        /// Scrolls by a mouse wheel delta: one SmallChange per notch of 120, up for a positive delta.
        /// </summary>
        public void ScrollToStep(int wheelDelta)
        {
            if (!vBar.Visible) return;
            int value = vBar.Value - wheelDelta * vBar.SmallChange / 120;
            vBar.Value = Math.Max(0, Math.Min(MaxValue(vBar), value));
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            ScrollToStep(e.Delta);
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            UpdateScrolls();
        }

        private static int MaxValue(ScrollBar bar)
        {
            return Math.Max(0, bar.Maximum - bar.LargeChange + 1);
        }

        /// <summary>
        /// Sizes the content to its children and shows each enabled bar where the content does not
        /// fit.
        /// </summary>
        private void UpdateScrolls()
        {
            if (updating) return;
            updating = true;
            try
            {
                Size extent = Size.Empty;
                foreach (Control c in content.Controls)
                {
                    if (!c.Visible) continue;
                    extent.Width = Math.Max(extent.Width, c.Right);
                    extent.Height = Math.Max(extent.Height, c.Bottom);
                }

                Size client = ClientSize;
                bool needV = verticalScrollEnabled && extent.Height > client.Height;
                bool needH = horizontalScrollEnabled && extent.Width > client.Width - (needV ? vBar.Width : 0);
                needV = verticalScrollEnabled && extent.Height > client.Height - (needH ? hBar.Height : 0);
                Size view = new Size(client.Width - (needV ? vBar.Width : 0), client.Height - (needH ? hBar.Height : 0));

                SetBar(vBar, needV, extent.Height, view.Height);
                SetBar(hBar, needH, extent.Width, view.Width);
                content.Size = new Size(Math.Max(extent.Width, view.Width), Math.Max(extent.Height, view.Height));
                PlaceContent();
            }
            finally
            {
                updating = false;
            }
        }

        private static void SetBar(ScrollBar bar, bool visible, int extent, int view)
        {
            bar.Maximum = Math.Max(0, extent - 1);
            bar.LargeChange = Math.Max(1, view);
            bar.Value = visible ? Math.Min(bar.Value, MaxValue(bar)) : 0;
            bar.Visible = visible;
        }

        private void PlaceContent()
        {
            int left = flipped && vBar.Visible ? vBar.Width : 0;
            content.Location = new Point(left - (hBar.Visible ? hBar.Value : 0), -(vBar.Visible ? vBar.Value : 0));
            content.SendToBack();
        }
    }
}
