using System.Drawing;
using System.Runtime.InteropServices;

namespace Photomatix.Controls.Win32
{
    /// <summary>
    /// The Win32 MINMAXINFO structure of WM_GETMINMAXINFO (five POINTs).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public Point ptReserved;
        public Point ptMaxSize;
        public Point ptMaxPosition;
        public Point ptMinTrackSize;
        public Point ptMaxTrackSize;
    }

    /// <summary>
    /// The Win32 WINDOWPOS structure of WM_WINDOWPOSCHANGING and WM_WINDOWPOSCHANGED.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPOS
    {
        public System.IntPtr hwnd;
        public System.IntPtr hwndInsertAfter;
        public int x;
        public int y;
        public int cx;
        public int cy;
        public uint flags;
    }
}
