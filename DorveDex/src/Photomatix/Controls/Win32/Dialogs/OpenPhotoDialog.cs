using System;
using System.Windows.Forms;

namespace Photomatix.Controls.Win32.Dialogs
{
    /// <summary>
    /// The dialog for choosing one or more photos, over the Windows Forms open-file dialog.
    /// </summary>
    public class OpenPhotoDialog : IDisposable
    {
        private readonly OpenFileDialog dialog = new OpenFileDialog();

        /// <param name="title">Dialog title; empty for the system's own.</param>
        /// <param name="fileName">File name shown at first; may be empty.</param>
        /// <param name="filter">Filter string such as "JPEG|*.jpg;*.jpeg|TIFF|*.tif".</param>
        public OpenPhotoDialog(string title, string fileName, string filter)
        {
            dialog.Multiselect = true;
            dialog.CheckFileExists = true;
            dialog.Title = title;
            dialog.FileName = fileName;
            dialog.Filter = filter;
        }

        /// <summary>
        /// The folder the dialog opens in.
        /// </summary>
        public string InitialPath
        {
            get { return dialog.InitialDirectory; }
            set { dialog.InitialDirectory = value; }
        }

        public string[] FileNames
        {
            get { return dialog.FileNames; }
        }

        /// <summary>
        /// Shows the dialog; true when the user chose files.
        /// </summary>
        public bool Show(IWin32Window owner)
        {
            return dialog.ShowDialog(owner) == DialogResult.OK;
        }

        public void Dispose()
        {
            dialog.Dispose();
        }
    }
}
