/****************************************
/*  DorveDex API          	*
 * *************************************/

using System;
using AldeFen.Processing.Settings;

namespace DorveDex
{
    /// <summary>
    /// Holds tone mapping or blending preset
    /// </summary>
    public class PresetsComboBoxItem
    {
        #region -- Properties --
        /// <summary>
        /// Gets the file name.
        /// </summary>
        /// <value>The file name.</value>
        public string Name { get; set; }


        /// <summary>
        /// Gets the file path. Empty if equal to "Custom" preset in drop-down
        /// </summary>
        /// <value>The file path.</value>
        public string Path { get; set; }


        /// <summary>
        /// Gets the method number. Used to get default settings from C++ code
        /// </summary>
        /// <value>The method number.</value>
        public int Method { get; set; }


        /// <summary>
        /// Gets or sets the files XMP settings in XmpSettings format for further processing.
        /// </summary>
        /// <value>The settings.</value>
        public XmpSettings Settings { get; set; }

        #endregion


        /// <summary>
        /// Initializes a new instance of the <see cref="PresetsComboBoxItem"/> class.
        /// </summary>
        /// <param name="name">Preset Name.</param>
        /// <param name="path">Preset path name.</param>
        /// <param name="method">Preset method number.</param>
        public PresetsComboBoxItem(string name, string path, int method)
        {
            Name = name;
            Path = path;
            Method = method;


            // Path must not be null. An empty path leaves Settings null, so callers must check it
            // before use.
            if (path.Length > 0) // Preset stored in an XMP file
            {
                // Methods below 10 are tone mapping and the rest are blending, so the settings
                // type follows from the method number alone.
                if (Method < 10)   // Tone mapping methods
                    Settings = new ToneMappingSettings();
                else
                    Settings = new BlendingSettings();

                // Settings carries the same method number as the item, so both stay in step after
                // construction.
                Settings.MethodNumber = Method;
            }
        }


        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance. Used for ComboBox text.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Name.Contains also matches ".xmp" in mid-name, and the cut is at the last dot.
            // "Night.xmp" shows as "Night", but "a.xmpx.b" shows as "a.xmpx". A name with no
            // ".xmp" is shown whole.
            if (Name.Contains(@".xmp"))
                return Name.Substring(0, Name.LastIndexOf('.'));
            else
                return Name;
        }
    }
}
