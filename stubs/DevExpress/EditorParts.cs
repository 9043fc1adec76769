// Stand-in for the DevExpress editor settings and their parts (namespaces DevExpress.XtraEditors.Controls
// and DevExpress.XtraEditors.Repository): the Properties objects of the editors, editor buttons and
// item lists, built on plain Windows Forms.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, HotFlat }
    public enum PopupBorderStyles { Default, Simple }
    public enum TextEditStyles { Standard, DisableTextEditor }
    public enum EditValueChangedFiringMode { Default, Buffered }
    public enum ButtonPredefines { Glyph, Combo }
    public enum PictureSizeMode { Clip, Stretch }

    /// <summary>A button of a button editor such as the combo box.</summary>
    public class EditorButton
    {
        private readonly AppearanceObject appearance = new AppearanceObject();

        /// <summary>
        /// Only the caption and a copy of the appearance are kept. The kind, width, enabled and
        /// visible flags, side, image, shortcut, tooltip, tag and super tip are ignored, whereas
        /// the DevExpress EditorButton keeps each of them as a property.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip,
            object tag, SuperToolTip superTip, bool enableImageTransparency)
        {
            Caption = caption;
            if (appearance != null) this.appearance.Assign(appearance);
        }

        public string Caption { get; set; }
        public AppearanceObject Appearance { get { return appearance; } }
    }

    public class EditorButtonCollection
    {
        private readonly List<EditorButton> buttons = new List<EditorButton>();

        public EditorButton this[int index] { get { return buttons[index]; } }
        public int Count { get { return buttons.Count; } }

        public void AddRange(EditorButton[] items)
        {
            buttons.AddRange(items);
        }
    }

    /// <summary>The items of a ComboBoxEdit: the list of the combo box itself.</summary>
    public class ComboBoxItemCollection
    {
        private readonly ComboBox.ObjectCollection items;

        internal ComboBoxItemCollection(ComboBox.ObjectCollection items)
        {
            this.items = items;
        }

        public object this[int index] { get { return items[index]; } set { items[index] = value; } }
        public int Count { get { return items.Count; } }

        public int Add(object item)
        {
            return items.Add(item);
        }

        public void AddRange(object[] range)
        {
            items.AddRange(range);
        }

        public void Clear()
        {
            items.Clear();
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>
    /// The settings shared by the editors' Properties objects; the appearance is shown on the
    /// editor that owns them.
    /// </summary>
    public class RepositoryItem : ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private readonly Control owner;
        private BorderStyles borderStyle;
        private bool allowFocused = true;

        internal RepositoryItem(Control owner)
        {
            this.owner = owner;
            AutoHeight = true;
            appearance.Changed += delegate { appearance.ApplyTo(owner); owner.Invalidate(); };
        }

        internal Control Owner { get { return owner; } }
        public AppearanceObject Appearance { get { return appearance; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        public bool AutoHeight { get; set; }
        public BorderStyles BorderStyle { get { return borderStyle; } set { borderStyle = value; owner.Invalidate(); } }

        /// <summary>False keeps the editor out of the tab order.</summary>
        public bool AllowFocused { get { return allowFocused; } set { allowFocused = value; owner.TabStop = value; } }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private HorzAlignment glyphAlignment;

        internal RepositoryItemCheckEdit(CheckEdit owner) : base(owner)
        {
        }

        public string Caption { get { return Owner.Text; } set { Owner.Text = value; } }

        /// <summary>True sizes the check box to its caption.</summary>
        public bool AutoWidth { get { return Owner.AutoSize; } set { Owner.AutoSize = value; } }

        public HorzAlignment GlyphAlignment
        {
            get { return glyphAlignment; }
            set
            {
                glyphAlignment = value;
                ((CheckEdit)Owner).CheckAlign = value == HorzAlignment.Center ? ContentAlignment.MiddleCenter
                    : value == HorzAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
            }
        }
    }

    public class RepositoryItemComboBox : RepositoryItem
    {
        private readonly ComboBoxItemCollection items;
        private readonly EditorButtonCollection buttons = new EditorButtonCollection();
        private readonly AppearanceObject appearanceDropDown = new AppearanceObject();
        private TextEditStyles textEditStyle;

        internal RepositoryItemComboBox(ComboBoxEdit owner) : base(owner)
        {
            items = new ComboBoxItemCollection(owner.Items);
        }

        public ComboBoxItemCollection Items { get { return items; } }
        public EditorButtonCollection Buttons { get { return buttons; } }
        public AppearanceObject AppearanceDropDown { get { return appearanceDropDown; } }
        public PopupBorderStyles PopupBorderStyle { get; set; }
        public HighlightStyle HighlightedItemStyle { get; set; }
        public int DropDownRows { get { return ((ComboBox)Owner).MaxDropDownItems; } set { ((ComboBox)Owner).MaxDropDownItems = value; } }

        /// <summary>DisableTextEditor lets the user only pick from the list.</summary>
        public TextEditStyles TextEditStyle
        {
            get { return textEditStyle; }
            set
            {
                textEditStyle = value;
                ((ComboBox)Owner).DropDownStyle = value == TextEditStyles.DisableTextEditor ? ComboBoxStyle.DropDownList : ComboBoxStyle.DropDown;
            }
        }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        private PictureSizeMode sizeMode;
        private double zoomPercent = 100;

        internal RepositoryItemPictureEdit(PictureEdit owner) : base(owner)
        {
            ShowMenu = true;
        }

        /// <summary>The shortcut menu is not part of this stand-in, so this is only stored.</summary>
        public bool ShowMenu { get; set; }
        public PictureSizeMode SizeMode { get { return sizeMode; } set { sizeMode = value; Owner.Invalidate(); } }

        /// <summary>The scale of the picture in Clip mode, in percent.</summary>
        public double ZoomPercent { get { return zoomPercent; } set { zoomPercent = value; Owner.Invalidate(); } }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        private readonly AppearanceObject labelAppearance = new AppearanceObject();
        private int minimum, maximum = 10, tickFrequency = 1;
        private TickStyle tickStyle = TickStyle.BottomRight;

        internal RepositoryItemTrackBar(TrackBarControl owner) : base(owner)
        {
        }

        public int Minimum { get { return minimum; } set { minimum = value; Changed(); } }
        public int Maximum { get { return maximum; } set { maximum = value; Changed(); } }
        public int TickFrequency { get { return tickFrequency; } set { tickFrequency = value; Changed(); } }
        public TickStyle TickStyle { get { return tickStyle; } set { tickStyle = value; Changed(); } }
        public bool AutoSize { get; set; }

        /// <summary>Buffered raises EditValueChanged once a drag ends instead of at every step.</summary>
        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

        /// <summary>True lets ShowValue show the value in a tooltip.</summary>
        public bool ShowValueToolTip { get; set; }
        public AppearanceObject LabelAppearance { get { return labelAppearance; } }

        private void Changed()
        {
            ((TrackBarControl)Owner).RangeChanged();
        }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int minimum, maximum = 100;

        internal RepositoryItemProgressBar(ProgressBarControl owner) : base(owner)
        {
        }

        public int Minimum { get { return minimum; } set { minimum = value; Owner.Invalidate(); } }
        public int Maximum { get { return maximum; } set { maximum = value; Owner.Invalidate(); } }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        private readonly List<object> items = new List<object>();

        internal RepositoryItemRadioGroup(RadioGroup owner) : base(owner)
        {
        }

        public List<object> Items { get { return items; } }
    }
}
