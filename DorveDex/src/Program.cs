using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DorveDex
{
    /// <summary>
    /// The program's start.
    /// </summary>
    public static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(CreateMainWindow(args));
        }

        /// <summary>
        /// Makes the input window on the photos named on the command line. When the image editor's
        /// plug-in starts the program, it adds "-host &lt;port&gt;", and the window gets the link
        /// to the editor.
        /// </summary>
        public static ImageInputForm CreateMainWindow(string[] args)
        {
            List<string> files = new List<string>(args);
            AutomationClientHandler handler = null;
            int hostIndex = files.IndexOf(AutomationClientHandler.HostSwitch);
            if (hostIndex >= 0 && hostIndex + 1 < files.Count)
            {
                handler = new AutomationClientHandler(Int32.Parse(files[hostIndex + 1]));
                files.RemoveRange(hostIndex, 2);
            }

            ImageInputForm form = new ImageInputForm(files.Count > 0 ? files.ToArray() : null, handler);
            // The window's handle is made now, on this thread. Otherwise Mono makes it while first
            // showing the window, and until that ends (OnLoad and the trial window in it), Invoke
            // from the loading worker that OnLoad starts runs on the worker's own thread, which
            // then creates the thumbnails.
            IntPtr handle = form.Handle;
            return form;
        }
    }
}
