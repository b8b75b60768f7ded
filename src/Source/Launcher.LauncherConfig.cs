/*
 * Holds window and display settings (topmost flag, language, window size and column widths) that
 * XmlSerializer stores in a file named after the executable.
 */
namespace Launcher {
    using System;
    using System.Xml.Serialization;
    using System.IO;
    using System.Drawing;
    using System.Windows.Forms;

    public class LauncherConfig {

        [XmlElement(ElementName = "Topmost")]
        public bool topmost = false;

        [XmlElement(ElementName = "Version")]
        public string version = "1.0";

        [XmlElement(ElementName = "Language")]
        public string language = "";

        [XmlElement(ElementName = "WindowSize")]
        public Size size = new Size(0, 0);

        /// <summary>
        /// Five widths that all start at zero.
        /// </summary>
        [XmlElement(ElementName = "ColumnWidth")]
        public int[] columnWidth = new int[5];

        public LauncherConfig() {
        }

        /// <summary>
        /// E.g. an executable "C:\App\Launcher.exe" gives "C:\App\Launcher.Config.xml" in the same
        /// folder.
        /// </summary>
        public static string getSaveFilename() {
            // Same as the name of the EXE.
            return Path.Combine(
                Path.GetDirectoryName(Application.ExecutablePath),
                Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".Config.xml"
                );
        }
    }
}
