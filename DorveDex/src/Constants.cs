using System.Drawing;

namespace DorveDex
{
    /// <summary>
    /// The program's fixed sizes, limits, fonts, colours, name and version strings.
    /// </summary>
    public static class Constants
    {
        public const string ApplicationName = "DorveDex";
        public const string Version = "4.2";
        public const string VersionLorleDex = "4.2 LorleDex";
        public const string VersionZALRAVIK = "4.2 ZALRAVIK";
        public const string VersionFDK = "4.2 FDK";

        /// <summary>
        /// Most photos the input screen takes at once.
        /// </summary>
        public const int MaxPreviewItems = 5;

        /// <summary>
        /// Width of the input screen's thumbnail column.
        /// </summary>
        public const int ThumbnailPanelWidth = 300;

        /// <summary>
        /// Size of the input screen's quick preview before a result is shown.
        /// </summary>
        public static readonly Size PreviewResizedSize = new Size(480, 320);

        /// <summary>
        /// Size of the preview window's image area at 96 dpi.
        /// </summary>
        public static readonly Size DefaultPreviewSize = new Size(800, 600);

        private const string FontName = "Segoe UI";

        public static readonly Font FontRE08 = new Font(FontName, 8F);
        public static readonly Font FontRE09 = new Font(FontName, 9F);
        public static readonly Font FontRE10 = new Font(FontName, 10F);
        public static readonly Font FontRE12 = new Font(FontName, 12F);
        public static readonly Font FontRE13 = new Font(FontName, 13F);
        public static readonly Font FontRE14 = new Font(FontName, 14F);
        public static readonly Font FontRE20 = new Font(FontName, 20F);
        public static readonly Font FontRE32 = new Font(FontName, 32F);
        public static readonly Font FontGreenButton = new Font(FontName, 14F, FontStyle.Bold);
        public static readonly Font FontPresetsRE = new Font(FontName, 10F);
        public static readonly Font FontMethodNameRE = new Font(FontName, 12F, FontStyle.Bold);

        public static readonly Color ForeColorStep2LeftPanel = Color.FromArgb(216, 216, 216);
        public static readonly Color BackColorStep2LeftPanel = Color.FromArgb(67, 67, 67);
        public static readonly Color BackColorStep2MiddlePanel = Color.FromArgb(62, 62, 62);
        public static readonly Color ForeColorStep3SectionLabels = Color.FromArgb(231, 231, 231);
        public static readonly Color BorderColorComboBoxes = Color.FromArgb(104, 104, 104);
    }
}
