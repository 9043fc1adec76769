using System.Drawing;
using System.Resources;

namespace DorveDex.Properties
{
    /// <summary>
    /// The program's own resources (Properties/Resources.resx), by name.
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("DorveDex.Properties.Resources", typeof(Resources).Assembly);
                return resourceMan;
            }
        }

        /// <summary>
        /// The window icon of the real-estate edition.
        /// </summary>
        internal static Icon IconPMERE
        {
            get { return (Icon)ResourceManager.GetObject("IconPMERE"); }
        }
    }
}
