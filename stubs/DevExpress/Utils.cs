// Stand-in for the DevExpress appearance, shortcut and tooltip helpers (namespace DevExpress.Utils),
// built on plain Windows Forms: appearances are applied to the owning control's colours and font.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    /// <summary>
    /// Only Default and Character exist in this stub, and Character is drawn with an end ellipsis
    /// (see ToFlags). The DevExpress Trimming enum also has None, Word, EllipsisCharacter,
    /// EllipsisWord and EllipsisPath. There, Character cuts the text at a character without an
    /// ellipsis, as the .NET StringTrimming.Character does.
    /// </summary>
    public enum Trimming { Default, Character }
    public enum DefaultBoolean { True, False, Default }
    public enum Locations { Default, Left, Top, Right, Bottom }

    /// <summary>Which values of an appearance are in use; setting a value turns its flag on.</summary>
    public class AppearanceOptions
    {
        private bool useBackColor, useBorderColor, useFont, useForeColor, useTextOptions;
        internal event EventHandler Changed;

        public bool UseBackColor { get { return useBackColor; } set { useBackColor = value; OnChanged(); } }
        public bool UseBorderColor { get { return useBorderColor; } set { useBorderColor = value; OnChanged(); } }
        public bool UseFont { get { return useFont; } set { useFont = value; OnChanged(); } }
        public bool UseForeColor { get { return useForeColor; } set { useForeColor = value; OnChanged(); } }
        public bool UseTextOptions { get { return useTextOptions; } set { useTextOptions = value; OnChanged(); } }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }
    }

    public class TextOptions
    {
        private HorzAlignment hAlignment;
        private VertAlignment vAlignment;
        private WordWrap wordWrap;
        private Trimming trimming;
        internal event EventHandler Changed;

        public HorzAlignment HAlignment { get { return hAlignment; } set { hAlignment = value; OnChanged(); } }
        public VertAlignment VAlignment { get { return vAlignment; } set { vAlignment = value; OnChanged(); } }
        public WordWrap WordWrap { get { return wordWrap; } set { wordWrap = value; OnChanged(); } }
        public Trimming Trimming { get { return trimming; } set { trimming = value; OnChanged(); } }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        /// <summary>Text drawing flags for these options, with the given defaults.</summary>
        internal TextFormatFlags ToFlags(HorzAlignment defH, VertAlignment defV, bool defWrap)
        {
            HorzAlignment h = hAlignment == HorzAlignment.Default ? defH : hAlignment;
            VertAlignment v = vAlignment == VertAlignment.Default ? defV : vAlignment;
            TextFormatFlags f = TextFormatFlags.NoPrefix;
            f |= h == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : h == HorzAlignment.Far ? TextFormatFlags.Right : TextFormatFlags.Left;
            f |= v == VertAlignment.Center ? TextFormatFlags.VerticalCenter : v == VertAlignment.Bottom ? TextFormatFlags.Bottom : TextFormatFlags.Top;
            if (wordWrap == WordWrap.Wrap || (wordWrap == WordWrap.Default && defWrap)) f |= TextFormatFlags.WordBreak;
            else f |= TextFormatFlags.SingleLine;
            if (trimming == Trimming.Character) f |= TextFormatFlags.EndEllipsis;
            return f;
        }
    }

    /// <summary>
    /// Colours, font and text options of an element. Setting a value also sets its Use flag, and
    /// every change raises Changed so that the owner can show it.
    /// </summary>
    public class AppearanceObject
    {
        private Color backColor, backColor2, borderColor, foreColor;
        private Font font;
        private readonly AppearanceOptions options = new AppearanceOptions();
        private readonly TextOptions textOptions = new TextOptions();

        public event EventHandler Changed;

        public AppearanceObject()
        {
            options.Changed += delegate { OnChanged(); };
            textOptions.Changed += delegate { OnChanged(); };
        }

        public Color BackColor { get { return backColor; } set { backColor = value; options.UseBackColor = true; } }
        public Color BackColor2 { get { return backColor2; } set { backColor2 = value; OnChanged(); } }
        public Color BorderColor { get { return borderColor; } set { borderColor = value; options.UseBorderColor = true; } }
        public Color ForeColor { get { return foreColor; } set { foreColor = value; options.UseForeColor = true; } }
        public Font Font { get { return font ?? Control.DefaultFont; } set { font = value; options.UseFont = value != null; } }
        public AppearanceOptions Options { get { return options; } }
        public TextOptions TextOptions { get { return textOptions; } }

        public void Assign(AppearanceObject source)
        {
            backColor = source.backColor;
            backColor2 = source.backColor2;
            borderColor = source.borderColor;
            foreColor = source.foreColor;
            font = source.font;
            options.UseBackColor = source.options.UseBackColor;
            options.UseBorderColor = source.options.UseBorderColor;
            options.UseFont = source.options.UseFont;
            options.UseForeColor = source.options.UseForeColor;
            options.UseTextOptions = source.options.UseTextOptions;
            textOptions.HAlignment = source.textOptions.HAlignment;
            textOptions.VAlignment = source.textOptions.VAlignment;
            textOptions.WordWrap = source.textOptions.WordWrap;
            textOptions.Trimming = source.textOptions.Trimming;
        }

        private void OnChanged()
        {
            if (Changed != null) Changed(this, EventArgs.Empty);
        }

        /// <summary>Copies the colours and font in use onto a control.</summary>
        internal void ApplyTo(Control c)
        {
            if (options.UseBackColor)
                try { c.BackColor = backColor; }
                catch (ArgumentException) { } // a control that can't be transparent keeps its colour
            if (options.UseForeColor) c.ForeColor = foreColor;
            if (options.UseFont && font != null) c.Font = font;
        }

        internal Color GetForeColor(Color fallback) { return options.UseForeColor ? foreColor : fallback; }
        internal Font GetFont(Font fallback) { return options.UseFont && font != null ? font : fallback; }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }

    /// <summary>A key combination bound to an editor button.</summary>
    public class KeyShortcut
    {
        /// <summary>
        /// This stub ignores the key, and the shortcut keeps nothing. The DevExpress KeyShortcut
        /// stores the combination and exposes it through its Key property.
        /// </summary>
        public KeyShortcut(Keys key)
        {
        }
    }

    /// <summary>A rich tooltip; resources may hold one for an editor button.</summary>
    [Serializable]
    public class SuperToolTip
    {
    }

    public class ToolTipControlInfo
    {
        public ToolTipControlInfo(object obj, string text)
        {
            Object = obj;
            Text = text;
        }

        public object Object { get; set; }
        public string Text { get; set; }
    }

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public ToolTipControllerShowEventArgs(string toolTip)
        {
            ToolTip = toolTip;
            Show = true;
        }

        public string ToolTip { get; set; }
        public bool Show { get; set; }
    }

    public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
    {
        public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point position)
        {
            SelectedControl = control;
            ControlMousePosition = position;
        }

        public Control SelectedControl { get; private set; }
        public Point ControlMousePosition { get; private set; }
        public ToolTipControlInfo Info { get; set; }
    }

    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);
    public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

    /// <summary>
    /// Shows tooltips for the controls given to SetToolTip. As the pointer moves over such a
    /// control, GetActiveObjectInfo may supply the object and text; BeforeShow may then cancel
    /// the popup.
    /// </summary>
    public class ToolTipController
    {
        private static readonly ToolTipController defaultController = new ToolTipController();
        private readonly Dictionary<Control, string> texts = new Dictionary<Control, string>();
        private readonly ToolTip tip = new ToolTip();
        private object activeObject;

        public static ToolTipController DefaultController { get { return defaultController; } }

        public event ToolTipControllerBeforeShowEventHandler BeforeShow;
        public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

        public void SetToolTip(Control control, string text)
        {
            if (control == null) return;
            if (!texts.ContainsKey(control))
            {
                control.MouseMove += delegate(object s, MouseEventArgs e) { PointerMoved(control, e.Location); };
                control.MouseLeave += delegate { activeObject = null; tip.Hide(control); };
            }
            texts[control] = text;
        }

        public string GetToolTip(Control control)
        {
            string text;
            return control != null && texts.TryGetValue(control, out text) ? text : string.Empty;
        }

        private void PointerMoved(Control control, Point pt)
        {
            var info = new ToolTipControllerGetActiveObjectInfoEventArgs(control, pt);
            if (GetActiveObjectInfo != null) GetActiveObjectInfo(this, info);
            object obj = info.Info != null ? info.Info.Object : control;
            if (Equals(obj, activeObject)) return;
            activeObject = obj;
            tip.Hide(control);
            string text = info.Info != null ? info.Info.Text : GetToolTip(control);
            if (string.IsNullOrEmpty(text)) return;
            var show = new ToolTipControllerShowEventArgs(text);
            if (BeforeShow != null) BeforeShow(this, show);
            if (show.Show) tip.Show(show.ToolTip, control, pt.X, pt.Y + 20, 5000);
        }
    }
}
