using System;
using System.Drawing;
using System.Windows.Forms;

namespace Photomatix.Controls.Win32
{
    /// <summary>
    /// A window procedure that a TouchSupport passes the messages on to.
    /// </summary>
    public delegate void WndProcHandler(ref Message m);

    public enum TouchConfigurationType
    {
        KeyboardMode,
        TabletMode
    }

    public class TouchConfigurationEventArgs : EventArgs
    {
        public TouchConfigurationEventArgs(TouchConfigurationType configType)
        {
            ConfigType = configType;
        }

        public TouchConfigurationType ConfigType { get; private set; }
    }

    public class TouchPanEventArgs : EventArgs
    {
        public TouchPanEventArgs(Point newPosition, bool gestureFinished)
        {
            NewPosition = newPosition;
            GestureFinished = gestureFinished;
        }

        /// <summary>
        /// The finger's position, in the owner's client coordinates.
        /// </summary>
        public Point NewPosition { get; private set; }

        public bool GestureFinished { get; private set; }
    }

    /// <summary>
    /// Touch and tablet-mode support of a control. Where there is no touch screen and no tablet
    /// mode, as here, it reports keyboard mode, consumes no message and raises no event: every
    /// message goes on to the owner's own window procedure.
    /// </summary>
    public class TouchSupport
    {
        /// <summary>
        /// Raised when the system switches between tablet and keyboard mode.
        /// </summary>
        public event EventHandler<TouchConfigurationEventArgs> TouchConfigurationChanged;

        public TouchSupport(Control owner, WndProcHandler wndProc)
        {
        }

        /// <summary>
        /// True while the system is in tablet mode.
        /// </summary>
        public static bool InTabletMode
        {
            get { return false; }
        }

        /// <summary>
        /// Returns true when the message was a touch message and has been handled; the caller then
        /// doesn't pass it on.
        /// </summary>
        public bool HandleEvent(ref Message m)
        {
            return false;
        }
    }
}
