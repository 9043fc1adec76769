// Stand-in for the DevExpress data editors (namespace DevExpress.XtraEditors): check box, combo box,
// list box, picture, progress bar and radio group, built on plain Windows Forms controls.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    /// <summary>A check box whose caption is Properties.Caption (the same as Text).</summary>
    public class CheckEdit : CheckBox
    {
        private readonly RepositoryItemCheckEdit properties;
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();

        public CheckEdit()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            properties = new RepositoryItemCheckEdit(this);
        }

        public RepositoryItemCheckEdit Properties { get { return properties; } }
        /// <summary>
        /// Nothing here reads this object, so the check box keeps the plain Windows Forms look,
        /// while the DevExpress CheckEdit is painted by its LookAndFeel skin.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }
        /// <summary>
        /// Only stored here, and nothing reads it; in DevExpress, assigning a style controller
        /// gives the editor that controller's appearance settings.
        /// </summary>
        public IStyleController StyleController { get; set; }
        public bool AutoSizeInLayoutControl { get; set; }

        /// <summary>Shown by the default ToolTipController.</summary>
        public string ToolTip
        {
            get { return ToolTipController.DefaultController.GetToolTip(this); }
            set { ToolTipController.DefaultController.SetToolTip(this, value); }
        }
    }

    /// <summary>
    /// A combo box drawn item by item: DrawItem gets each item's appearance to change before it is
    /// drawn. Opening the list raises ButtonClick for the first editor button; ShowPopup called
    /// from there does nothing, as the list is already opening.
    /// </summary>
    public class ComboBoxEdit : ComboBox
    {
        private readonly RepositoryItemComboBox properties;
        private readonly UserLookAndFeel lookAndFeel = new UserLookAndFeel();
        private bool droppingDown;

        public ComboBoxEdit()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            properties = new RepositoryItemComboBox(this);
        }

        public new event ListBoxDrawItemEventHandler DrawItem;
        public event ButtonPressedEventHandler ButtonClick;

        public RepositoryItemComboBox Properties { get { return properties; } }
        public UserLookAndFeel LookAndFeel { get { return lookAndFeel; } }

        public object EditValue
        {
            get { return SelectedIndex >= 0 ? SelectedItem : Text; }
            // Here this only selects an item equal to the value, while the DevExpress ComboBoxEdit
            // keeps any EditValue and shows its text even when no item matches.
            set { SelectedItem = value; }
        }

        public void ShowPopup()
        {
            if (!DroppedDown && !droppingDown) DroppedDown = true;
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            droppingDown = true;
            if (ButtonClick != null && properties.Buttons.Count > 0)
                ButtonClick(this, new ButtonPressedEventArgs());
            droppingDown = false;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
            {
                e.DrawBackground();
                return;
            }
            bool selected = (e.State & DrawItemState.Selected) != 0;
            AppearanceObject app = new AppearanceObject();
            app.BackColor = selected ? SystemColors.Highlight : BackColor;
            app.ForeColor = selected ? SystemColors.HighlightText : ForeColor;
            app.Font = Font;
            object item = Items[e.Index];
            ListBoxDrawItemEventArgs args = new ListBoxDrawItemEventArgs(e.Graphics, app, e.Bounds, item, e.State);
            if (DrawItem != null) DrawItem(this, args);
            if (args.Handled) return;
            using (Brush b = new SolidBrush(app.BackColor))
                e.Graphics.FillRectangle(b, e.Bounds);
            TextRenderer.DrawText(e.Graphics, GetItemText(item), app.Font, e.Bounds, app.ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
        }
    }

    public class ListBoxControl : ListBox, ISupportInitialize
    {
        private readonly AppearanceObject appearance = new AppearanceObject();

        public ListBoxControl()
        {
            appearance.Changed += delegate { appearance.ApplyTo(this); };
        }

        public AppearanceObject Appearance { get { return appearance; } }

        /// <summary>
        /// Both do nothing here, while the DevExpress ListBoxControl holds back updates from
        /// BeginInit until EndInit.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>
    /// Shows the image in EditValue: in Clip mode at Properties.ZoomPercent, centred; in Stretch
    /// mode filling the control.
    /// </summary>
    public class PictureEdit : Control
    {
        private readonly RepositoryItemPictureEdit properties;
        private object editValue;

        public PictureEdit()
        {
            // Not double-buffered: Mono draws nothing of a 24-bit bitmap through a double buffer.
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.ResizeRedraw
                | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            properties = new RepositoryItemPictureEdit(this);
        }

        public RepositoryItemPictureEdit Properties { get { return properties; } }
        public object EditValue { get { return editValue; } set { editValue = value; Invalidate(); } }
        public Image Image { get { return editValue as Image; } set { EditValue = value; } }
        public BorderStyles BorderStyle { get { return properties.BorderStyle; } set { properties.BorderStyle = value; } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Image img = Image;
            if (img != null)
            {
                Rectangle r = ClientRectangle;
                if (properties.SizeMode == PictureSizeMode.Clip)
                {
                    Size s = new Size((int)(img.Width * properties.ZoomPercent / 100), (int)(img.Height * properties.ZoomPercent / 100));
                    r = new Rectangle((Width - s.Width) / 2, (Height - s.Height) / 2, s.Width, s.Height);
                }
                e.Graphics.DrawImage(img, r);
            }
            if (properties.BorderStyle != BorderStyles.NoBorder)
            {
                AppearanceObject app = properties.Appearance;
                using (Pen p = new Pen(app.Options.UseBorderColor ? app.BorderColor : SystemColors.ControlDark))
                    e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
            }
        }
    }

    public class ProgressBarControl : Control
    {
        private readonly RepositoryItemProgressBar properties;
        private int position;

        public ProgressBarControl()
        {
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Selectable, false);
            properties = new RepositoryItemProgressBar(this);
        }

        public RepositoryItemProgressBar Properties { get { return properties; } }

        public int Position
        {
            get { return position; }
            set { position = Math.Max(properties.Minimum, Math.Min(properties.Maximum, value)); Invalidate(); }
        }

        public object EditValue { get { return position; } set { Position = Convert.ToInt32(value); } }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int range = properties.Maximum - properties.Minimum;
            int w = range > 0 ? (int)((long)(Width - 2) * (position - properties.Minimum) / range) : 0;
            using (Brush b = new SolidBrush(SystemColors.Highlight))
                e.Graphics.FillRectangle(b, 1, 1, w, Height - 2);
            using (Pen p = new Pen(SystemColors.ControlDark))
                e.Graphics.DrawRectangle(p, 0, 0, Width - 1, Height - 1);
        }
    }

    /// <summary>A group of choices, one row per item of Properties.Items.</summary>
    public class RadioGroup : Control
    {
        private readonly RepositoryItemRadioGroup properties;

        /// <summary>
        /// This control paints nothing and has no selection, unlike the DevExpress RadioGroup,
        /// which draws a radio button for each item and keeps the chosen item's value in EditValue.
        /// </summary>
        public RadioGroup()
        {
            properties = new RepositoryItemRadioGroup(this);
        }

        public RepositoryItemRadioGroup Properties { get { return properties; } }

        public Rectangle GetItemRectangle(int index)
        {
            int n = Math.Max(1, properties.Items.Count);
            return new Rectangle(0, Height * index / n, Width, Height / n);
        }
    }
}
