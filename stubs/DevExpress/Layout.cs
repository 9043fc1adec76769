// Stand-in for the DevExpress layout control (namespaces DevExpress.XtraLayout and
// DevExpress.XtraLayout.Utils), on a plain Windows Forms container. Its layout is a plain one: the
// items of a group keep the order and the x of their designer places and drop upward, below the
// items before them that they overlap, so hidden items leave no gap and resized items push the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout.Utils;

namespace DevExpress.XtraLayout.Utils
{
    /// <summary>Inner margins of a layout item, given in the order left, right, top, bottom.</summary>
    public struct Padding
    {
        public static readonly Padding Empty = new Padding(0, 0, 0, 0);

        public Padding(int left, int right, int top, int bottom) : this()
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }

        internal Rectangle Deflate(Rectangle r)
        {
            return new Rectangle(r.X + Left, r.Y + Top, r.Width - Left - Right, r.Height - Top - Bottom);
        }
    }

    /// <summary>
    /// Only two values exist here, while DevExpress also has OnlyInCustomization and OnlyInRuntime.
    /// </summary>
    public enum LayoutVisibility { Always, Never }
    /// <summary>
    /// DevExpress also has Left and Right, so Move here can only put an item above or below its
    /// target, never beside it.
    /// </summary>
    public enum InsertType { Top, Bottom }
}

namespace DevExpress.XtraLayout
{
    public enum SizeConstraintsType { Default, Custom, SupportHorzAlignment }
    public enum TextAlignModeItem { UseParentOptions, CustomSize }

    public class OptionsToolTip
    {
        /// <summary>
        /// Only stored here, and nothing shows it, while DevExpress shows this text as a hint when
        /// the mouse rests on the item.
        /// </summary>
        public string ToolTip { get; set; }
    }

    public class OptionsCustomizationForm
    {
        public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
    }

    public class OptionsView
    {
        public bool AlwaysScrollActiveControlIntoView { get; set; }
    }

    public class AppearanceTabPage
    {
        private readonly AppearanceObject pageClient = new AppearanceObject();

        public AppearanceObject PageClient { get { return pageClient; } }
    }

    public class GroupPaintAppearance
    {
        internal GroupPaintAppearance(AppearanceObject appearanceGroup)
        {
            AppearanceGroup = appearanceGroup;
        }

        /// <summary>The group's own AppearanceGroup; its back colour fills the group.</summary>
        public AppearanceObject AppearanceGroup { get; private set; }
    }

    /// <summary>
    /// An item of a layout: a place (Location, relative to its group's inner area) and a Size that
    /// include its Spacing and Padding. Changes are laid out at once unless the LayoutControl is
    /// initializing or between BeginUpdate and EndUpdate.
    /// </summary>
    public abstract class BaseLayoutItem : Component, ISupportInitialize
    {
        private readonly AppearanceObject appearanceItemCaption = new AppearanceObject();
        private readonly OptionsToolTip optionsToolTip = new OptionsToolTip();
        private string text;
        private Point location;
        private Size size, minSize, maxSize;
        private Utils.Padding padding = new Utils.Padding(5, 5, 5, 5), spacing;
        private LayoutVisibility visibility;
        private bool textVisible = true;
        internal LayoutControlGroup parent;
        internal Rectangle bounds;
        internal bool? shown;

        protected BaseLayoutItem()
        {
            appearanceItemCaption.Changed += delegate { Invalidate(); };
        }

        public string Name { get; set; }
        public string CustomizationFormText { get; set; }
        public bool ShowInCustomizationForm { get; set; }
        public AppearanceObject AppearanceItemCaption { get { return appearanceItemCaption; } }
        public OptionsToolTip OptionsToolTip { get { return optionsToolTip; } }

        public virtual string Text { get { return text; } set { text = value; Changed(); } }
        public bool TextVisible { get { return textVisible; } set { textVisible = value; Changed(); } }
        public LayoutVisibility Visibility { get { return visibility; } set { visibility = value; Changed(); } }

        public Point Location
        {
            get { return location; }
            set { location = value; if (parent != null) parent.ordered = false; Changed(); }
        }

        public Size Size { get { return size; } set { size = value; Changed(); } }
        public int Width { get { return size.Width; } set { Size = new Size(value, size.Height); } }
        public int Height { get { return size.Height; } set { Size = new Size(size.Width, value); } }
        public Size MinSize { get { return minSize; } set { minSize = value; Changed(); } }
        public Size MaxSize { get { return maxSize; } set { maxSize = value; Changed(); } }
        public Utils.Padding Padding { get { return padding; } set { padding = value; Changed(); } }
        public Utils.Padding Spacing { get { return spacing; } set { spacing = value; Changed(); } }

        /// <summary>The LayoutControl that shows this item, if any.</summary>
        internal LayoutControl Owner
        {
            get { return parent != null ? parent.Owner : RootOwner; }
        }

        internal virtual LayoutControl RootOwner { get { return null; } }

        /// <summary>Puts this item just above or below another item, in that item's group.</summary>
        public void Move(BaseLayoutItem target, InsertType insertType)
        {
            LayoutControlGroup group = target.parent;
            if (group == null || target == this) return;
            group.SortItems();
            if (parent != null)
            {
                parent.SortItems();
                parent.items.Remove(this);
            }
            parent = group;
            int i = group.items.IndexOf(target);
            group.items.Insert(insertType == InsertType.Top ? i : i + 1, this);
            location = new Point(target.Location.X, location.Y);
            Changed();
        }

        public virtual void BeginInit() { }
        public virtual void EndInit() { Changed(); }

        protected void Changed()
        {
            LayoutControl owner = Owner;
            if (owner != null) owner.ArrangeItems();
        }

        protected void Invalidate()
        {
            LayoutControl owner = Owner;
            if (owner != null) owner.Invalidate();
        }

        /// <summary>The item's Size held within MinSize and MaxSize (a 0 there sets no bound).</summary>
        internal virtual Size Constrain(Size s)
        {
            if (minSize.Width > 0) s.Width = Math.Max(s.Width, minSize.Width);
            if (minSize.Height > 0) s.Height = Math.Max(s.Height, minSize.Height);
            if (maxSize.Width > 0) s.Width = Math.Min(s.Width, maxSize.Width);
            if (maxSize.Height > 0) s.Height = Math.Min(s.Height, maxSize.Height);
            return s;
        }

        /// <summary>Works out the item's size; a group lays out its own items here.</summary>
        internal abstract Size Measure();

        /// <summary>Places the item at bounds (in the LayoutControl's coordinates), shown or not.</summary>
        internal abstract void Place(LayoutControl owner, Point offset, bool visible);

        internal void SetPlace(Point p, Size s)
        {
            location = p;
            size = s;
        }

        internal Font CaptionFont(LayoutControl owner)
        {
            Font f = parent != null ? parent.AppearanceItemCaption.GetFont(parent.CaptionFont(owner)) : owner.Font;
            return appearanceItemCaption.GetFont(f);
        }

        internal Color CaptionColor(LayoutControl owner)
        {
            Color c = parent != null ? parent.AppearanceItemCaption.GetForeColor(parent.CaptionColor(owner)) : owner.ForeColor;
            return appearanceItemCaption.GetForeColor(c);
        }
    }

    /// <summary>
    /// An item that shows a control in its area (Size less Spacing and Padding), with its
    /// caption (Text) beside it, at TextLocation, when TextVisible.
    /// </summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        private Control control;
        private Size textSize;
        private Locations textLocation;
        private int textToControlDistance = 5;
        private bool fillControlToClientArea = true;
        private ContentAlignment controlAlignment = ContentAlignment.TopLeft;
        private SizeConstraintsType sizeConstraintsType;
        internal Rectangle CaptionBounds { get; private set; }

        public virtual Control Control { get { return control; } set { control = value; shown = null; Changed(); } }
        public Size TextSize { get { return textSize; } set { textSize = value; Changed(); } }
        public Locations TextLocation { get { return textLocation; } set { textLocation = value; Changed(); } }
        /// <summary>
        /// Only stored here, since Place uses a non-empty TextSize whatever this is; DevExpress
        /// applies an item's TextSize only when this is CustomSize.
        /// </summary>
        public TextAlignModeItem TextAlignMode { get; set; }
        public int TextToControlDistance { get { return textToControlDistance; } set { textToControlDistance = value; Changed(); } }

        /// <summary>False keeps the control's own size, placed by ControlAlignment.</summary>
        public bool FillControlToClientArea { get { return fillControlToClientArea; } set { fillControlToClientArea = value; Changed(); } }
        public ContentAlignment ControlAlignment { get { return controlAlignment; } set { controlAlignment = value; Changed(); } }

        /// <summary>Custom makes MinSize and MaxSize bind the item's size.</summary>
        public SizeConstraintsType SizeConstraintsType { get { return sizeConstraintsType; } set { sizeConstraintsType = value; Changed(); } }

        internal override Size Constrain(Size s)
        {
            return sizeConstraintsType == SizeConstraintsType.Custom ? base.Constrain(s) : s;
        }

        internal override Size Measure()
        {
            return Constrain(Size);
        }

        internal override void Place(LayoutControl owner, Point offset, bool visible)
        {
            CaptionBounds = Rectangle.Empty;
            Rectangle r = Padding.Deflate(Spacing.Deflate(new Rectangle(offset.X + bounds.X, offset.Y + bounds.Y, bounds.Width, bounds.Height)));
            if (visible && TextVisible)
            {
                Size ts = textSize;
                if (ts.IsEmpty && !string.IsNullOrEmpty(Text)) ts = TextRenderer.MeasureText(Text, CaptionFont(owner));
                int gap = textToControlDistance;
                switch (TextLocation)
                {
                    case Locations.Top:
                        CaptionBounds = new Rectangle(r.X, r.Y, r.Width, ts.Height);
                        r = new Rectangle(r.X, r.Y + ts.Height + gap, r.Width, r.Height - ts.Height - gap);
                        break;
                    case Locations.Bottom:
                        CaptionBounds = new Rectangle(r.X, r.Bottom - ts.Height, r.Width, ts.Height);
                        r.Height -= ts.Height + gap;
                        break;
                    case Locations.Right:
                        CaptionBounds = new Rectangle(r.Right - ts.Width, r.Y, ts.Width, r.Height);
                        r.Width -= ts.Width + gap;
                        break;
                    default:
                        CaptionBounds = new Rectangle(r.X, r.Y, ts.Width, r.Height);
                        r = new Rectangle(r.X + ts.Width + gap, r.Y, r.Width - ts.Width - gap, r.Height);
                        break;
                }
            }
            if (control == null) return;
            if (control.Parent == null) owner.Controls.Add(control);
            if (shown != visible && (shown != null || !visible)) control.Visible = visible;
            shown = visible;
            if (!visible) return;
            if (fillControlToClientArea)
            {
                // A label keeps the height of its text, reaching into the padding below it if need be.
                LabelControl label = control as LabelControl;
                int h = label != null ? Math.Max(r.Height, Math.Min(label.TextHeight, r.Height + Padding.Bottom)) : r.Height;
                control.Size = new Size(Math.Max(0, r.Width), Math.Max(0, h));
            }
            Size cs = control.Size;
            int x = r.X, y = r.Y;
            int a = (int)controlAlignment;
            if ((a & 0x222) != 0) x += (r.Width - cs.Width) / 2;
            else if ((a & 0x444) != 0) x += r.Width - cs.Width;
            if ((a & 0x070) != 0) y += (r.Height - cs.Height) / 2;
            else if ((a & 0x700) != 0) y += r.Height - cs.Height;
            control.Location = new Point(x, y);
        }
    }

    /// <summary>A blank item that only takes up room.</summary>
    public class EmptySpaceItem : LayoutControlItem
    {
        public EmptySpaceItem()
        {
            TextVisible = false;
        }

        public bool AllowHotTrack { get; set; }
    }

    public class LayoutGroupItemCollection : IEnumerable<BaseLayoutItem>
    {
        private readonly LayoutControlGroup group;

        internal LayoutGroupItemCollection(LayoutControlGroup group)
        {
            this.group = group;
        }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (BaseLayoutItem item in items)
                group.Add(item);
        }

        public IEnumerator<BaseLayoutItem> GetEnumerator()
        {
            return group.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// A group of items with an optional frame and caption (GroupBordersVisible, TextVisible).
    /// Its items are laid out inside its Padding and Spacing; its height follows them.
    /// </summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        private const int Border = 2;
        private readonly AppearanceObject appearanceGroup = new AppearanceObject();
        private readonly AppearanceTabPage appearanceTabPage = new AppearanceTabPage();
        private readonly LayoutGroupItemCollection itemCollection;
        private readonly GroupPaintAppearance paintAppearanceGroup;
        private bool groupBordersVisible = true, enabled = true;
        private DefaultBoolean enableIndentsWithoutBorders = DefaultBoolean.Default;
        internal readonly List<BaseLayoutItem> items = new List<BaseLayoutItem>();
        internal bool ordered;
        internal LayoutControl rootOwner;

        public LayoutControlGroup()
        {
            itemCollection = new LayoutGroupItemCollection(this);
            paintAppearanceGroup = new GroupPaintAppearance(appearanceGroup);
            appearanceGroup.Changed += delegate { Invalidate(); };
        }

        public LayoutGroupItemCollection Items { get { return itemCollection; } }
        public AppearanceObject AppearanceGroup { get { return appearanceGroup; } }
        public AppearanceTabPage AppearanceTabPage { get { return appearanceTabPage; } }
        public GroupPaintAppearance PaintAppearanceGroup { get { return paintAppearanceGroup; } }
        public bool GroupBordersVisible { get { return groupBordersVisible; } set { groupBordersVisible = value; Changed(); } }

        /// <summary>True applies Padding and Spacing also when the group shows no frame.</summary>
        public DefaultBoolean EnableIndentsWithoutBorders { get { return enableIndentsWithoutBorders; } set { enableIndentsWithoutBorders = value; Changed(); } }

        /// <summary>Enables or disables every control in the group.</summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                foreach (BaseLayoutItem item in items)
                {
                    LayoutControlItem lci = item as LayoutControlItem;
                    if (lci != null && lci.Control != null) lci.Control.Enabled = value;
                    LayoutControlGroup g = item as LayoutControlGroup;
                    if (g != null) g.Enabled = value;
                }
            }
        }

        public void Remove(BaseLayoutItem item)
        {
            if (!items.Remove(item)) return;
            item.parent = null;
            LayoutControlItem lci = item as LayoutControlItem;
            if (lci != null && lci.Control != null) lci.Control.Visible = false;
            Changed();
        }

        internal void Add(BaseLayoutItem item)
        {
            if (item.parent != null) item.parent.items.Remove(item);
            item.parent = this;
            items.Add(item);
            ordered = false;
            Changed();
        }

        internal override LayoutControl RootOwner { get { return rootOwner; } }

        private bool IsRoot { get { return parent == null; } }
        private bool Framed { get { return groupBordersVisible && !IsRoot; } }
        private bool Indented { get { return Framed || enableIndentsWithoutBorders == DefaultBoolean.True || (IsRoot && enableIndentsWithoutBorders == DefaultBoolean.Default); } }

        private int CaptionHeight
        {
            get { return Framed && TextVisible ? appearanceGroup.GetFont(Control.DefaultFont).Height + 14 : 0; }
        }

        /// <summary>Room taken around the items: frame, caption, Spacing and Padding.</summary>
        private Utils.Padding Insets
        {
            get
            {
                int b = Framed ? Border : 0;
                Utils.Padding p = Indented ? Padding : Utils.Padding.Empty, s = Indented ? Spacing : Utils.Padding.Empty;
                return new Utils.Padding(b + p.Left + s.Left, b + p.Right + s.Right, b + CaptionHeight + p.Top + s.Top, b + p.Bottom + s.Bottom);
            }
        }

        /// <summary>Puts the items in the order of their places (top to bottom, left to right), once.</summary>
        internal void SortItems()
        {
            if (ordered) return;
            ordered = true;
            BaseLayoutItem[] sorted = items.ToArray();
            int[] keys = new int[sorted.Length];
            for (int i = 0; i < sorted.Length; i++) keys[i] = i;
            Array.Sort(keys, (a, b) =>
            {
                Point pa = sorted[a].Location, pb = sorted[b].Location;
                return pa.Y != pb.Y ? pa.Y.CompareTo(pb.Y) : pa.X != pb.X ? pa.X.CompareTo(pb.X) : a.CompareTo(b);
            });
            items.Clear();
            foreach (int k in keys) items.Add(sorted[k]);
        }

        internal override Size Measure()
        {
            SortItems();
            Utils.Padding ins = Insets;
            List<Rectangle> placed = new List<Rectangle>();
            int bottom = 0;
            foreach (BaseLayoutItem item in items)
            {
                if (item.Visibility != LayoutVisibility.Always) continue;
                // Each item keeps its own width and x, so nothing stretches when the control is
                // resized, while the DevExpress layout resizes items so that each row fills the
                // group's width.
                Size s = item.Measure();
                int x = item.Location.X, y = 0;
                foreach (Rectangle p in placed)
                    if (x < p.Right && p.X < x + s.Width) y = Math.Max(y, p.Bottom);
                Rectangle r = new Rectangle(x, y, s.Width, s.Height);
                placed.Add(r);
                item.SetPlace(r.Location, s);
                item.bounds = new Rectangle(ins.Left + x, ins.Top + y, s.Width, s.Height);
                bottom = Math.Max(bottom, r.Bottom);
            }
            return new Size(Width, ins.Top + bottom + ins.Bottom);
        }

        internal override void Place(LayoutControl owner, Point offset, bool visible)
        {
            Point inner = new Point(offset.X + bounds.X, offset.Y + bounds.Y);
            foreach (BaseLayoutItem item in items)
                item.Place(owner, inner, visible && item.Visibility == LayoutVisibility.Always);
        }

        /// <summary>The caption colour: the group's own, else that of the groups around it.</summary>
        private Color GroupCaptionColor(LayoutControl owner)
        {
            return appearanceGroup.GetForeColor(parent != null ? parent.GroupCaptionColor(owner) : owner.ForeColor);
        }

        internal void Paint(Graphics g, LayoutControl owner, Point offset)
        {
            Rectangle r = new Rectangle(offset.X + bounds.X, offset.Y + bounds.Y, bounds.Width, bounds.Height);
            if (Indented) r = Spacing.Deflate(r);
            if (appearanceGroup.Options.UseBackColor)
                using (Brush b = new SolidBrush(appearanceGroup.BackColor))
                    g.FillRectangle(b, r);
            if (Framed)
            {
                using (Pen p = new Pen(appearanceGroup.Options.UseBorderColor ? appearanceGroup.BorderColor : SystemColors.ControlDark))
                    g.DrawRectangle(p, r.X, r.Y, r.Width - 1, r.Height - 1);
                if (TextVisible)
                {
                    Rectangle cap = new Rectangle(r.X + Border + 4, r.Y + Border, r.Width - 2 * Border - 8, CaptionHeight);
                    TextRenderer.DrawText(g, Text, appearanceGroup.GetFont(owner.Font), cap, GroupCaptionColor(owner),
                        appearanceGroup.TextOptions.ToFlags(HorzAlignment.Near, VertAlignment.Center, false));
                }
            }
            Point inner = new Point(offset.X + bounds.X, offset.Y + bounds.Y);
            foreach (BaseLayoutItem item in items)
            {
                if (item.Visibility != LayoutVisibility.Always) continue;
                LayoutControlGroup group = item as LayoutControlGroup;
                LayoutControlItem lci = item as LayoutControlItem;
                if (group != null) group.Paint(g, owner, inner);
                else if (lci != null && !lci.CaptionBounds.IsEmpty && !string.IsNullOrEmpty(lci.Text))
                    TextRenderer.DrawText(g, lci.Text, lci.CaptionFont(owner), lci.CaptionBounds, lci.CaptionColor(owner),
                        lci.AppearanceItemCaption.TextOptions.ToFlags(HorzAlignment.Near, VertAlignment.Center, false));
            }
        }
    }

    /// <summary>
    /// Shows the items of its Root group: each item's control is placed in the item's area and
    /// the captions and group frames are painted. The root takes the whole client area, or more,
    /// with scrolling, when its items need it.
    /// </summary>
    public class LayoutControl : ContainerControl, ISupportInitialize, IStyleController
    {
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private readonly OptionsCustomizationForm optionsCustomizationForm = new OptionsCustomizationForm();
        private readonly OptionsView optionsView = new OptionsView();
        private LayoutControlGroup root;
        private int initCount, updateCount;
        private bool arranging;

        public LayoutControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.SupportsTransparentBackColor, true);
            AutoScroll = true;
            AllowCustomization = true;
            AllowCustomizationMenu = true;
        }

        public LayoutControlGroup Root
        {
            get { return root; }
            set
            {
                if (root != null) root.rootOwner = null;
                root = value;
                if (root != null) root.rootOwner = this;
                ArrangeItems();
            }
        }

        /// <summary>Every item of the layout: the root group and all it holds.</summary>
        public IEnumerable<BaseLayoutItem> Items
        {
            get
            {
                List<BaseLayoutItem> all = new List<BaseLayoutItem>();
                if (root != null) Collect(root, all);
                return all;
            }
        }

        private static void Collect(BaseLayoutItem item, List<BaseLayoutItem> all)
        {
            all.Add(item);
            LayoutControlGroup group = item as LayoutControlGroup;
            if (group != null)
                foreach (BaseLayoutItem child in group.items) Collect(child, all);
        }

        /// <summary>
        /// Both settings are only stored here, with no customization form or context menu behind
        /// them, while DevExpress lets the user rearrange the layout at run time when they are
        /// true.
        /// </summary>
        public bool AllowCustomization { get; set; }
        public bool AllowCustomizationMenu { get; set; }
        /// <summary>
        /// Nothing here reads this object, so frames and captions are drawn in system colours
        /// whatever it holds, while DevExpress paints the layout with the skin it names.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        public OptionsCustomizationForm OptionsCustomizationForm { get { return optionsCustomizationForm; } }
        public OptionsView OptionsView { get { return optionsView; } }

        public void BeginInit() { initCount++; }
        public void EndInit() { initCount--; ArrangeItems(); }
        public void BeginUpdate() { updateCount++; }
        public void EndUpdate() { updateCount--; ArrangeItems(); }

        /// <summary>Lays out all items and places their controls.</summary>
        internal void ArrangeItems()
        {
            if (root == null || initCount > 0 || updateCount > 0 || arranging) return;
            arranging = true;
            try
            {
                Size content = root.Measure();
                Size s = new Size(ClientSize.Width, Math.Max(ClientSize.Height, content.Height));
                root.SetPlace(Point.Empty, s);
                root.bounds = new Rectangle(Point.Empty, s);
                // Setting AutoScrollMinSize turns AutoScroll on, so a layout that doesn't scroll leaves it alone.
                if (AutoScroll) AutoScrollMinSize = content.Height > ClientSize.Height ? new Size(0, content.Height) : Size.Empty;
                root.Place(this, AutoScrollPosition, true);
            }
            finally
            {
                arranging = false;
            }
            Invalidate();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            ArrangeItems();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            Invalidate();
        }

        protected override Point ScrollToControl(Control activeControl)
        {
            return optionsView.AlwaysScrollActiveControlIntoView ? base.ScrollToControl(activeControl) : DisplayRectangle.Location;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (root != null && !arranging) root.Paint(e.Graphics, this, AutoScrollPosition);
        }
    }
}
