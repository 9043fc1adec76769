// Stand-in for the Windows Media Player ActiveX control (AxWMPLib.AxWindowsMediaPlayer): a plain,
// empty Windows Forms control that plays nothing, with the members the program calls.
using System;
using System.Windows.Forms;

namespace AxWMPLib
{
    public class AxWindowsMediaPlayer : Control
    {
        private readonly PlayerControls controls = new PlayerControls();

        /// <summary>The playback commands; this stand-in has nothing to play.</summary>
        public PlayerControls Ctlcontrols { get { return controls; } }

        public bool fullScreen { get; set; }

        public class PlayerControls
        {
            public void stop() { }
        }
    }

    /// <summary>Arguments of the player's DoubleClick event.</summary>
    public class _WMPOCXEvents_DoubleClickEvent : EventArgs
    {
    }
}
