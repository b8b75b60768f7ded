/*
 * Root object for XML serialization of the launcher's groups, with each GroupInfo written as a
 * repeated GroupInfo element beside a version string; the file sits next to the executable.
 */
namespace Launcher {
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    using System.IO;
    using System.Windows.Forms;

    public class LauncherSerializeInfo {

        [XmlElement(ElementName = "Version")]
        public string version = "1.0";

        [XmlElement(ElementName = "GroupInfo")]
        public List<GroupInfo> list = new List<GroupInfo>();

        public LauncherSerializeInfo() {
        }

        ~LauncherSerializeInfo() {
            this.Dispose();
        }

        /// <summary>
        /// The list is only cleared; the GroupInfo objects are not disposed here.
        /// </summary>
        public void Dispose() {

            this.list.Clear();

            GC.Collect();
        }

        /// <summary>
        /// E.g. "C:\App\Launcher.exe" gives "C:\App\Launcher.xml", separate from the Config.xml
        /// settings file.
        /// </summary>
        public static string getSaveFilename() {
            // Same as the name of the EXE.
            return Path.Combine(
                Path.GetDirectoryName(Application.ExecutablePath),
                Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml"
                );
        }
    }
}
