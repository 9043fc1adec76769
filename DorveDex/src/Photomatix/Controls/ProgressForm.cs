/*
 * Hosts one ProgressControl in a borderless 300 px wide window centred on its parent, with the
 * height taken from the control.
 */
using System.Windows.Forms;

namespace Photomatix.Controls
{
    /// <summary>
    /// A small borderless window holding a ProgressControl.
    /// </summary>
    public class ProgressForm : Form
    {
        public ProgressForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ProgressControl progress = new ProgressControl();
            progress.Dock = DockStyle.Fill;
            // The height is read before the control is added and docked, while it still has its
            // own size.
            ClientSize = new System.Drawing.Size(300, progress.Height);
            Controls.Add(progress);
        }
    }
}
