using System.Windows.Forms;

namespace Photomatix.Controls
{
    /// <summary>
    /// A plain double-buffered panel for the preview area.
    /// </summary>
    public class XtraPanel : Panel
    {
        public XtraPanel()
        {
            DoubleBuffered = true;
        }
    }
}
