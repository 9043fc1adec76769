// Stand-in for the DevExpress forms, buttons, labels and panels (namespace DevExpress.XtraEditors),
// built on the plain Windows Forms controls; appearances become the controls' colours and font.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    public enum ImageAlignToText { Default, TopLeft, LeftTop, LeftCenter }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum LineLocation { Default, Bottom }
    public enum ImageLocation { Default, MiddleCenter }
    public enum HighlightStyle { Default, Standard }

    /// <summary>Something that lends its look to editors, such as a LayoutControl.</summary>
    public interface IStyleController
    {
    }

    public class XtraForm : Form
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

        public XtraForm()
        {
            appearance.Changed += delegate { appearance.ApplyTo(this); };
        }

        public AppearanceObject Appearance { get { return appearance; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        /// <summary>
        /// This value is only stored. In DevExpress it decides whether the skin paints the form's
        /// title bar and borders.
        /// </summary>
        public bool AllowFormSkin { get; set; }
    }

    public class XtraUserControl : UserControl
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

        public XtraUserControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            appearance.Changed += delegate { appearance.ApplyTo(this); };
        }

        public AppearanceObject Appearance { get { return appearance; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
    }

    /// <summary>
    /// A push button; as an IButtonControl its DialogResult closes a modal form. It paints its
    /// own face, so that its caption shows even where the button is barely taller than the text.
    /// </summary>
    public class SimpleButton : Button
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private bool pressed;

        public SimpleButton()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer, true);
            appearance.Changed += delegate { appearance.ApplyTo(this); Invalidate(); };
        }

        public AppearanceObject Appearance { get { return appearance; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        /// <summary>
        /// This value is only stored and lends the button nothing. In DevExpress the style
        /// controller's appearance and look and feel apply to the editors that name it.
        /// </summary>
        public IStyleController StyleController { get; set; }

        /// <summary>False keeps the button from taking the focus.</summary>
        public bool AllowFocus
        {
            get { return GetStyle(ControlStyles.Selectable); }
            set { SetStyle(ControlStyles.Selectable, value); }
        }

        /// <summary>True while the face is drawn pressed in.</summary>
        internal virtual bool Down { get { return pressed; } }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left) { pressed = true; Invalidate(); }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // With no colour of its own the face takes one that its text stands out on (the
            // skins the program names are dark ones under light text).
            Color back = BackColor.A == 0 ? SystemColors.Control : BackColor;
            if (ForeColor.GetBrightness() > 0.6f && back.GetBrightness() > 0.6f) back = Color.FromArgb(72, 72, 72);
            Color hi = SystemColors.Highlight;
            if (Down) back = Color.FromArgb((back.R + hi.R) / 2, (back.G + hi.G) / 2, (back.B + hi.B) / 2);
            using (Brush b = new SolidBrush(back))
                g.FillRectangle(b, ClientRectangle);
            using (Pen p = new Pen(Down ? hi : SystemColors.ControlDark))
                g.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            TextFormatFlags flags = appearance.TextOptions.ToFlags(HorzAlignment.Center, VertAlignment.Center, false) & ~TextFormatFlags.NoPrefix;
            Rectangle r = new Rectangle(3, 1, Width - 6, Height - 2);
            TextRenderer.DrawText(g, Text, Font, r, Enabled ? ForeColor : SystemColors.GrayText, flags);
        }
    }

    /// <summary>
    /// A button that stays pressed: a click toggles it. Buttons with the same GroupIndex (0 or
    /// more) under one parent check one at a time; unless AllowAllUnchecked, the checked one of
    /// such a group can't be unchecked by itself.
    /// </summary>
    public class CheckButton : SimpleButton
    {
        private bool isChecked;

        public CheckButton()
        {
            GroupIndex = -1;
        }

        public event EventHandler CheckedChanged;

        public int GroupIndex { get; set; }
        public bool AllowAllUnchecked { get; set; }

        public bool Checked
        {
            get { return isChecked; }
            set
            {
                if (value == isChecked || (!value && GroupIndex >= 0 && !AllowAllUnchecked)) return;
                SetChecked(value);
            }
        }

        private void SetChecked(bool value)
        {
            if (value && GroupIndex >= 0 && Parent != null)
                foreach (Control c in Parent.Controls)
                {
                    CheckButton other = c as CheckButton;
                    if (other != null && other != this && other.GroupIndex == GroupIndex && other.isChecked)
                        other.SetChecked(false);
                }
            isChecked = value;
            Invalidate();
            if (CheckedChanged != null) CheckedChanged(this, EventArgs.Empty);
        }

        protected override void OnClick(EventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }

        internal override bool Down { get { return isChecked || base.Down; } }
    }

    /// <summary>
    /// A text label painted with its appearance's text options. It sizes itself to its text
    /// (AutoSizeMode), except inside a LayoutControl, which sizes it. With AllowHtmlString the
    /// tags are dropped and &lt;br&gt; breaks the line.
    /// </summary>
    public class LabelControl : Control
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private LabelAutoSizeMode autoSizeMode;
        private bool allowHtmlString, lineVisible;

        public LabelControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            appearance.Changed += delegate { appearance.ApplyTo(this); FitToText(); Invalidate(); };
        }

        public AppearanceObject Appearance { get { return appearance; } }
        public IStyleController StyleController { get; set; }
        public ImageAlignToText ImageAlignToText { get; set; }
        public LineLocation LineLocation { get; set; }
        public bool LineVisible { get { return lineVisible; } set { lineVisible = value; Invalidate(); } }
        public bool AllowHtmlString { get { return allowHtmlString; } set { allowHtmlString = value; FitToText(); Invalidate(); } }
        public LabelAutoSizeMode AutoSizeMode { get { return autoSizeMode; } set { autoSizeMode = value; FitToText(); } }

        private string DisplayText
        {
            get
            {
                string text = Text ?? string.Empty;
                if (!allowHtmlString) return text;
                text = Regex.Replace(text, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
                // Every tag except <br> is dropped, so bold, italic, colour and size tags give
                // plain text here. DevExpress draws the text with the formatting those tags ask
                // for.
                return Regex.Replace(text, "<[^>]*>", string.Empty).Replace("&lt;", "<").Replace("&gt;", ">").Replace("&amp;", "&");
            }
        }

        private bool WrapsText
        {
            get { return appearance.TextOptions.WordWrap == WordWrap.Wrap; }
        }

        /// <summary>Horizontal, Vertical or None, as the label sizes itself now.</summary>
        private LabelAutoSizeMode FitMode
        {
            get
            {
                if (Parent is XtraLayout.LayoutControl) return LabelAutoSizeMode.None;
                if (autoSizeMode == LabelAutoSizeMode.Default) return WrapsText ? LabelAutoSizeMode.Vertical : LabelAutoSizeMode.Horizontal;
                return autoSizeMode;
            }
        }

        private TextFormatFlags Flags
        {
            get { return appearance.TextOptions.ToFlags(HorzAlignment.Near, VertAlignment.Top, false); }
        }

        /// <summary>The height its text takes at its present width.</summary>
        internal int TextHeight
        {
            get { return MeasureText(Math.Max(1, Width - Padding.Horizontal), Flags).Height + Padding.Vertical; }
        }

        /// <summary>The size of its text (of one blank line when it has none) in the given width.</summary>
        private Size MeasureText(int width, TextFormatFlags flags)
        {
            return TextRenderer.MeasureText(DisplayText.Length == 0 ? " " : DisplayText, Font, new Size(width, int.MaxValue), flags);
        }

        private void FitToText()
        {
            if (FitMode != LabelAutoSizeMode.None) Size = Size;
        }

        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            LabelAutoSizeMode mode = FitMode;
            if (mode != LabelAutoSizeMode.None)
            {
                bool horizontal = mode == LabelAutoSizeMode.Horizontal;
                int room = horizontal ? int.MaxValue : Math.Max(1, width - Padding.Horizontal);
                TextFormatFlags flags = horizontal ? TextFormatFlags.NoPrefix : Flags | TextFormatFlags.WordBreak;
                Size text = MeasureText(room, flags);
                if (horizontal) width = text.Width + Padding.Horizontal;
                height = text.Height + Padding.Vertical;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            FitToText();
            Invalidate();
            base.OnTextChanged(e);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            FitToText();
            base.OnFontChanged(e);
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            FitToText();
            base.OnPaddingChanged(e);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            FitToText();
            base.OnParentChanged(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle r = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            TextFormatFlags flags = Flags;
            if (FitMode == LabelAutoSizeMode.Vertical) flags |= TextFormatFlags.WordBreak;
            TextRenderer.DrawText(e.Graphics, DisplayText, Font, r, Enabled ? ForeColor : SystemColors.GrayText, flags);
            if (lineVisible && LineLocation == LineLocation.Bottom)
                using (Pen p = new Pen(ForeColor))
                    e.Graphics.DrawLine(p, 0, Height - 1, Width, Height - 1);
        }
    }

    /// <summary>A panel with an appearance and a one-pixel border unless BorderStyle is NoBorder.</summary>
    public class PanelControl : Panel, ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private BorderStyles borderStyle;

        public PanelControl()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw, true);
            appearance.Changed += delegate { appearance.ApplyTo(this); Invalidate(); };
        }

        public AppearanceObject Appearance { get { return appearance; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        public new BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; Invalidate(); } }

        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (borderStyle == BorderStyles.NoBorder) return;
            Color c = appearance.Options.UseBorderColor ? appearance.BorderColor : SystemColors.ControlDark;
            using (Pen p = new Pen(c))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>A panel with a caption bar (ShowCaption) that scrolls its contents.</summary>
    public class GroupControl : PanelControl
    {
        private bool showCaption = true;

        public GroupControl()
        {
            AlwaysScrollActiveControlIntoView = true;
        }

        public bool ShowCaption { get { return showCaption; } set { showCaption = value; Invalidate(); } }

        /// <summary>False keeps the scroll position when a child gets the focus.</summary>
        public bool AlwaysScrollActiveControlIntoView { get; set; }

        protected override Point ScrollToControl(Control activeControl)
        {
            return AlwaysScrollActiveControlIntoView ? base.ScrollToControl(activeControl) : DisplayRectangle.Location;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!showCaption) return;
            // The bar is only painted over the top of the panel, and the display rectangle is not
            // made smaller. Children placed or docked at the top can therefore cover the caption,
            // whereas a DevExpress GroupControl lays its children out below the caption.
            Rectangle bar = new Rectangle(0, 0, Width, Font.Height + 6);
            using (Brush b = new SolidBrush(SystemColors.ControlDark))
                e.Graphics.FillRectangle(b, bar);
            bar.Inflate(-4, 0);
            TextRenderer.DrawText(e.Graphics, Text, Font, bar, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
        }
    }

    public static class XtraMessageBox
    {
        /// <summary>
        /// This shows the standard Windows Forms message box, not the skinned DevExpress dialog
        /// that XtraMessageBox shows.
        /// </summary>
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }
    }

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(Graphics graphics, AppearanceObject appearance, Rectangle bounds, object item, DrawItemState state)
        {
            Graphics = graphics;
            Appearance = appearance;
            Bounds = bounds;
            Item = item;
            State = state;
            AllowDrawSkinBackground = true;
        }

        public Graphics Graphics { get; private set; }
        /// <summary>The colours and font the item is drawn with; a handler may change them.</summary>
        public AppearanceObject Appearance { get; private set; }
        public Rectangle Bounds { get; private set; }
        public object Item { get; private set; }
        public DrawItemState State { get; private set; }
        public bool AllowDrawSkinBackground { get; set; }
        /// <summary>True when the handler has drawn the item itself.</summary>
        public bool Handled { get; set; }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);
}
