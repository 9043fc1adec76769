// Stand-in for the DevExpress track bar (DevExpress.XtraEditors.TrackBarControl and its view info in
// DevExpress.XtraEditors.ViewInfo): a slider painted on a plain Windows Forms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    /// <summary>
    /// A horizontal slider from Properties.Minimum to Properties.Maximum. A press on the track or
    /// the thumb, and a drag, set the value from the pointer (ShouldUpdateValueFromPoint,
    /// UpdateValueFromPoint). ValueChanged follows every change; EditValueChanged waits for the
    /// end of a drag in Buffered mode.
    /// </summary>
    public class TrackBarControl : Control, ISupportInitialize
    {
        internal const int ThumbWidth = 11, ThumbHeight = 21;
        private readonly RepositoryItemTrackBar properties;
        private readonly TrackBarViewInfo viewInfo;
        private ToolTip valueTip;
        private int value, valueAtPress;
        private bool dragging;

        public TrackBarControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            properties = new RepositoryItemTrackBar(this);
            viewInfo = new TrackBarViewInfo(this);
        }

        public event EventHandler ValueChanged;
        public event EventHandler EditValueChanged;

        public RepositoryItemTrackBar Properties { get { return properties; } }
        /// <summary>
        /// In this stub StyleController is only stored, and nothing reads it. In DevExpress, a
        /// style controller assigned to an editor supplies its appearance, look-and-feel and border
        /// settings.
        /// </summary>
        public IStyleController StyleController { get; set; }

        public int Value
        {
            get { return value; }
            set
            {
                int v = Math.Max(properties.Minimum, Math.Min(properties.Maximum, value));
                if (v == this.value) return;
                this.value = v;
                Invalidate();
                if (ValueChanged != null) ValueChanged(this, EventArgs.Empty);
                if ((!dragging || properties.EditValueChangedFiringMode != EditValueChangedFiringMode.Buffered) && EditValueChanged != null)
                    EditValueChanged(this, EventArgs.Empty);
            }
        }

        public object EditValue { get { return value; } set { Value = Convert.ToInt32(value); } }

        protected TrackBarViewInfo ViewInfo { get { return viewInfo; } }

        protected override Size DefaultSize { get { return new Size(100, 45); } }

        internal void RangeChanged()
        {
            value = Math.Max(properties.Minimum, Math.Min(properties.Maximum, value));
            Invalidate();
        }

        protected virtual bool ShouldUpdateValueFromPoint(Point pt)
        {
            return viewInfo.TrackLineRect.Contains(pt);
        }

        protected virtual void UpdateValueFromPoint(Point pt)
        {
            Value = viewInfo.ValueFromPoint(pt);
        }

        /// <summary>Shows the value next to the thumb when Properties.ShowValueToolTip is set.</summary>
        protected void ShowValue()
        {
            if (!properties.ShowValueToolTip) return;
            if (valueTip == null) valueTip = new ToolTip();
            valueTip.Show(value.ToString(), this, viewInfo.ThumbRect.Left, -ThumbHeight, 1000);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                viewInfo.PressedInfo.HitTest = EditHitTest.None;
                valueAtPress = value;
                if (viewInfo.ThumbRect.Contains(e.Location) || ShouldUpdateValueFromPoint(e.Location))
                {
                    dragging = true;
                    UpdateValueFromPoint(e.Location);
                    ShowValue();
                }
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (dragging && e.Button == MouseButtons.Left)
            {
                UpdateValueFromPoint(e.Location);
                ShowValue();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (dragging)
            {
                dragging = false;
                if (value != valueAtPress && properties.EditValueChangedFiringMode == EditValueChangedFiringMode.Buffered && EditValueChanged != null)
                    EditValueChanged(this, EventArgs.Empty);
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            Rectangle track = viewInfo.TrackLineRect;
            int mid = track.Top + track.Height / 2;
            using (Brush b = new SolidBrush(Enabled ? SystemColors.ControlDark : SystemColors.ControlLight))
                g.FillRectangle(b, track.Left, mid - 2, track.Width, 4);
            int range = properties.Maximum - properties.Minimum;
            if (properties.TickStyle != TickStyle.None && properties.TickFrequency > 0 && range > 0)
                using (Pen p = new Pen(ForeColor))
                    for (int v = properties.Minimum; v <= properties.Maximum; v += properties.TickFrequency)
                    {
                        int x = track.Left + (int)((long)track.Width * (v - properties.Minimum) / range);
                        if (properties.TickStyle != TickStyle.TopLeft) g.DrawLine(p, x, track.Bottom + 2, x, track.Bottom + 6);
                        if (properties.TickStyle != TickStyle.BottomRight) g.DrawLine(p, x, track.Top - 6, x, track.Top - 2);
                    }
            Rectangle thumb = viewInfo.ThumbRect;
            using (Brush b = new SolidBrush(Enabled ? SystemColors.ControlLightLight : SystemColors.Control))
                g.FillRectangle(b, thumb);
            using (Pen p = new Pen(SystemColors.ControlDarkDark))
                g.DrawRectangle(p, thumb.X, thumb.Y, thumb.Width - 1, thumb.Height - 1);
        }

        /// <summary>
        /// BeginInit and EndInit do nothing in this stub, so every property set between them takes
        /// effect at once. In DevExpress editors the pair defers the editor's updates until
        /// EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    public enum EditHitTest { None, MaskBox }

    public class EditHitInfo
    {
        public EditHitTest HitTest { get; set; }
    }

    /// <summary>Where the parts of a TrackBarControl lie, in its client coordinates.</summary>
    public class TrackBarViewInfo
    {
        private readonly TrackBarControl owner;
        private readonly EditHitInfo pressedInfo = new EditHitInfo();

        internal TrackBarViewInfo(TrackBarControl owner)
        {
            this.owner = owner;
        }

        /// <summary>What was under the pointer when the left button went down.</summary>
        public EditHitInfo PressedInfo { get { return pressedInfo; } }

        /// <summary>The band the thumb travels along, as tall as the thumb.</summary>
        public Rectangle TrackLineRect
        {
            get
            {
                int h = TrackBarControl.ThumbHeight, w = TrackBarControl.ThumbWidth;
                // The track always runs across the control's width, so the slider is horizontal
                // only in this stub. The DevExpress RepositoryItemTrackBar also has an Orientation
                // property that lays the track out vertically, and this stub doesn't read it.
                return new Rectangle(w / 2 + 2, (owner.Height - h) / 2, Math.Max(1, owner.Width - w - 4), h);
            }
        }

        internal Rectangle ThumbRect
        {
            get
            {
                Rectangle track = TrackLineRect;
                var p = owner.Properties;
                int range = p.Maximum - p.Minimum;
                int x = track.Left + (range > 0 ? (int)((long)track.Width * (owner.Value - p.Minimum) / range) : 0);
                return new Rectangle(x - TrackBarControl.ThumbWidth / 2, track.Top, TrackBarControl.ThumbWidth, track.Height);
            }
        }

        public int ValueFromPoint(Point pt)
        {
            Rectangle track = TrackLineRect;
            var p = owner.Properties;
            double v = p.Minimum + (double)(pt.X - track.Left) * (p.Maximum - p.Minimum) / track.Width;
            return Math.Max(p.Minimum, Math.Min(p.Maximum, (int)Math.Round(v)));
        }

        public Point ControlToClient(Point pt)
        {
            return pt;
        }
    }
}
