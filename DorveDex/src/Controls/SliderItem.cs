using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;

namespace DorveDex.Controls
{
    /// <summary>
    /// A layout item holding a track bar (its Control) whose value divided by DividingFactor is
    /// the item's Value. The value is shown as text beside the item's caption.
    /// </summary>
    public class SliderItem : LayoutControlItem
    {
        private readonly Label lblValue = new Label();
        private TrackBarControl slider;
        private float dividingFactor = 1f;
        private bool settingValue;
        private string sliderText;
        private Font labelFont;

        /// <summary>
        /// Raised with this item as sender when the user changes the value: while the thumb is
        /// dragged when IsRealTime is set, otherwise when the track bar reports its edited value
        /// (on release, for a buffered track bar).
        /// </summary>
        public event EventHandler SliderValueHasChanged;

        public SliderItem()
        {
            lblValue.AutoSize = false;
            lblValue.BackColor = Color.Transparent;
            lblValue.Visible = false;
        }

        public float DefaultValue { get; set; }

        /// <summary>
        /// True raises SliderValueHasChanged while the thumb moves; false when it is released.
        /// </summary>
        public bool IsRealTime { get; set; }

        /// <summary>
        /// Whether an update that this slider starts may wait for the one in progress.
        /// </summary>
        public bool CanWait { get; set; }

        /// <summary>
        /// Font of the value text; null uses the caption's font.
        /// </summary>
        public Font LabelFont
        {
            get { return labelFont; }
            set { labelFont = value; PlaceLabel(); }
        }

        public TrackBarControl SliderControl
        {
            get { return slider; }
        }

        /// <summary>
        /// The track bar's value is Value times this factor.
        /// </summary>
        public float DividingFactor
        {
            get { return dividingFactor; }
            set { dividingFactor = value; UpdateText(); }
        }

        /// <summary>
        /// Setting it moves the thumb without raising SliderValueHasChanged.
        /// </summary>
        public float Value
        {
            get { return slider == null ? 0f : slider.Value / dividingFactor; }
            set
            {
                if (slider == null) return;
                settingValue = true;
                try
                {
                    slider.Value = (int)Math.Round(value * dividingFactor);
                }
                finally
                {
                    settingValue = false;
                }
                UpdateText();
            }
        }

        /// <summary>
        /// Shows the given text in place of the value; null shows the value again (in the
        /// caption's current colour and font).
        /// </summary>
        public void SetSliderText(string text)
        {
            sliderText = text;
            UpdateText();
        }

        public override Control Control
        {
            get { return base.Control; }
            set
            {
                if (slider != null)
                {
                    slider.ValueChanged -= HandleValueChanged;
                    slider.EditValueChanged -= HandleEditValueChanged;
                    slider.LocationChanged -= HandleSliderMoved;
                    slider.SizeChanged -= HandleSliderMoved;
                    slider.VisibleChanged -= HandleSliderMoved;
                    slider.ParentChanged -= HandleSliderMoved;
                }
                slider = value as TrackBarControl;
                if (slider != null)
                {
                    slider.ValueChanged += HandleValueChanged;
                    slider.EditValueChanged += HandleEditValueChanged;
                    slider.LocationChanged += HandleSliderMoved;
                    slider.SizeChanged += HandleSliderMoved;
                    slider.VisibleChanged += HandleSliderMoved;
                    slider.ParentChanged += HandleSliderMoved;
                }
                base.Control = value;
                UpdateText();
            }
        }

        private void HandleValueChanged(object sender, EventArgs e)
        {
            UpdateText();
            if (IsRealTime) FireValueChanged();
        }

        private void HandleEditValueChanged(object sender, EventArgs e)
        {
            if (!IsRealTime) FireValueChanged();
        }

        private void FireValueChanged()
        {
            if (!settingValue && SliderValueHasChanged != null)
                SliderValueHasChanged(this, EventArgs.Empty);
        }

        private void HandleSliderMoved(object sender, EventArgs e)
        {
            PlaceLabel();
        }

        private void UpdateText()
        {
            if (slider == null) return;
            lblValue.Text = sliderText ?? Value.ToString(dividingFactor > 1f ? "0.0" : "0");
            AppearanceObject caption = AppearanceItemCaption;
            lblValue.ForeColor = caption.Options.UseForeColor ? caption.ForeColor : slider.ForeColor;
            PlaceLabel();
        }

        /// <summary>
        /// Puts the value text in the caption's place: at the far end of a caption row above or
        /// below the track bar, or under a caption beside it.
        /// </summary>
        private void PlaceLabel()
        {
            if (slider == null) return;
            if (lblValue.Parent != slider.Parent)
            {
                if (lblValue.Parent != null) lblValue.Parent.Controls.Remove(lblValue);
                if (slider.Parent != null) slider.Parent.Controls.Add(lblValue);
            }
            if (labelFont != null) lblValue.Font = labelFont;
            else if (AppearanceItemCaption.Options.UseFont) lblValue.Font = AppearanceItemCaption.Font;

            int height = lblValue.PreferredHeight;
            int width = TextSize.Width > 0 ? TextSize.Width : slider.Width / 3;
            int gap = TextToControlDistance;
            switch (TextLocation)
            {
                case Locations.Top:
                    lblValue.Bounds = new Rectangle(slider.Right - width, slider.Top - gap - height, width, height);
                    lblValue.TextAlign = ContentAlignment.MiddleRight;
                    break;
                case Locations.Bottom:
                    lblValue.Bounds = new Rectangle(slider.Right - width, slider.Bottom + gap, width, height);
                    lblValue.TextAlign = ContentAlignment.MiddleRight;
                    break;
                case Locations.Right:
                    lblValue.Bounds = new Rectangle(slider.Right + gap, slider.Top + (slider.Height + height) / 2, width, height);
                    lblValue.TextAlign = ContentAlignment.MiddleLeft;
                    break;
                default:
                    lblValue.Bounds = new Rectangle(slider.Left - gap - width, slider.Top + (slider.Height + height) / 2, width, height);
                    lblValue.TextAlign = ContentAlignment.MiddleLeft;
                    break;
            }
            lblValue.Visible = slider.Visible && TextVisible && slider.Parent != null;
            lblValue.BringToFront();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) lblValue.Dispose();
            base.Dispose(disposing);
        }
    }
}
