using System.Windows.Forms;

namespace Photomatix.Controls
{
    /// <summary>
    /// A progress bar with a line of text above it.
    /// </summary>
    public class ProgressControl : UserControl
    {
        private readonly Label lblMessage = new Label();
        private readonly ProgressBar prgBar = new ProgressBar();

        public ProgressControl()
        {
            lblMessage.Dock = DockStyle.Top;
            prgBar.Dock = DockStyle.Bottom;
            Controls.Add(lblMessage);
            Controls.Add(prgBar);
            Height = lblMessage.Height + prgBar.Height;
        }
    }
}
