/*
 * Handles clicks on the help panel's links. The constructor hooks every LinkLabel among the
 * control's direct children to one handler, which maps the clicked label to a help page name. That
 * name becomes a local HTML path shown through the parent form's Navigate, while the video label
 * instead opens its address in the browser.
 */
using System;
using System.Windows.Forms;
using Photomatix.Misc;
using Photomatix.Utils;

namespace DorveDex.Controls
{
    public partial class HelpLinksControl : UserControl
    {
        public HelpLinksControl()
        {
            InitializeComponent();

            // Runs after InitializeComponent, because the labels exist only once it has run;
            // labels inside nested containers are not reached.
            foreach (Control c in Controls)
            {
                var link = c as LinkLabel;
                if (link != null) link.Click += HandleLinkClicked;
            }
        }

        private ImageInputForm HelpControllerParent
        {
            // Null whenever the control sits in a parent of any other type.
            get { return Parent as ImageInputForm; }
        }

        private void HandleLinkClicked(object sender, EventArgs e)
        {
            string pageName = null, url = null;
            if (sender == lnkHelpBracketed) pageName = "bracketed-photos";
            else if (sender == lnkSinglePhoto) pageName = "use-single-photo";
            else if (sender == lnkEquipment) pageName = "equipment";
            else if (sender == lnkExposures) pageName = "exposure-bracketing-simple-technique";
            else if (sender == lnkChecklist) pageName = "photo-session-checklist";
            else if (sender == lnkRawOrJpg) pageName = "use-raw-or-jpeg";
            else if (sender == lnkVideos) url = "http://www.vendor-site.example/real-estate/videos.php?filter=pmere";

            if (!String.IsNullOrEmpty(pageName))
            {
                // For "equipment" this gives MainApplicationPath followed by doc\equipment.html;
                // no separator is inserted, so the path must already end with one.
                url = String.Format(@"{0}doc\{1}.html", RegistryAccess.MainApplicationPath, pageName);
                HelpControllerParent.Navigate(url);
            }
            else
            {
                MiscUtils.OpenUrlInBrowser(url);
            }
        }
    }
}
