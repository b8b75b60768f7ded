/*
 * Represents one launcher entry: a resolved path, argument, working directory and alias, which
 * XmlSerializer writes as Path, Argument, Directory and Alias. It also keeps a filename, icon,
 * process id and set time that are not serialized. Set resolves the path with getFullPath, derives
 * the filename and picks an icon. The shared SystemIcons.Error instance is compared by reference
 * and is never disposed, a null icon means "load it from the path", and any other icon is cloned
 * so each Command owns and disposes its own copy. Identity comes from getUniqueKey, which combines
 * the lower-cased path with the argument.
 */
namespace Launcher {
    using ExtensionMethods;

    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Xml.Serialization;
    using System.IO;
    using System.Diagnostics;

    [DebuggerDisplay("Path={fullpath}  Argument={argument}  Directory={directory}  Alias={alias}")]
    public class Command : IDisposable {

        /// <summary>
        /// Holds the path resolved by getFullPath, or the raw input when resolution fails, so it
        /// may name something that does not exist.
        /// </summary>
        [XmlElement(ElementName = "Path")]
        public string fullpath { get; set; }
        
        [XmlElement(ElementName = "Argument")]
        public string argument { get; set; }
        
        [XmlElement(ElementName = "Directory")]
        public string directory { get; set; }
        
        [XmlElement(ElementName = "Alias")]
        public string alias { get; set; }
        
        /// <summary>
        /// Not restored by XmlSerializer: only Set and the copy paths fill it, and Dispose blanks
        /// it.
        /// </summary>
        [XmlIgnore]
        public string filename { get; set; }
        
        /// <summary>
        /// Starts as the shared error icon, but the parameterless constructor's Dispose leaves it
        /// null, so deserialized commands have no icon until one is loaded.
        /// </summary>
        [XmlIgnore]
        public Icon icon = SystemIcons.Error;

        [XmlIgnore]
        public int processid = 0;
        
        /// <summary>
        /// Stamped only by Set; the copy constructor and CopyTo leave the target's value as it was.
        /// </summary>
        [XmlIgnore]
        public DateTime setTime = new DateTime();

        // Debug

        [XmlIgnore]
        private static int counter = 0;
        [XmlIgnore]
        private static bool __debug_counter = false;

        public Command() {

            // Dispose acts as a reset: the icon becomes null and every string becomes "", so
            // XmlSerializer setters start from empty fields.
            this.Dispose();
        }

        /// <summary>
        /// Copies the fields but not setTime; a null source icon is reloaded from disk, the error
        /// icon is shared, and any other icon is cloned so both objects can dispose independently.
        /// </summary>
        public Command(Command command) {

            this.Dispose();

            this.fullpath = command.fullpath;
            this.filename = command.filename;
            this.argument = command.argument;
            this.directory = command.directory;
            this.alias = command.alias;
            this.processid = command.processid;

            if (command.icon == null) {

                if (this.check(true)) {
                    this.icon = getIcon(this.fullpath);
                } else {
                    this.icon = SystemIcons.Error;
                }

            } else if (command.icon == SystemIcons.Error) {
                this.icon = SystemIcons.Error;
            } else {
                this.icon = (Icon)command.icon.Clone();
            }
        }

        public Command(string path, string argument, string directory, string alias, Icon icon = null, int processid = 0) {

            this.Set(path, argument, directory, alias, icon, processid);
        }

        public void Set(string path, string argument, string directory, string alias, Icon icon = null, int processid = 0) {

            // Clears everything first, so fields the caller does not pass (filename, icon) never
            // carry over from the previous value.
            this.Dispose();

            this.setTime = DateTime.Now;
            this.argument = argument;
            this.directory = directory;
            this.alias = alias;
            this.processid = processid;

            // getFullPath returns "" when the file cannot be found, e.g. "missing.exe" keeps
            // "missing.exe" as its fullpath.
            this.fullpath = getFullPath(path);
            if (this.fullpath.IsNullOrWhiteSpace()) {
                this.fullpath = path;
            }

            // GetFileName returns "" for a path ending in a separator, e.g. "C:\Tools\"; the raw
            // input is then shown instead.
            this.filename = System.IO.Path.GetFileName(this.fullpath);
            if (this.filename.IsNullOrWhiteSpace()) {
                this.filename = path;
            }

            if (icon == SystemIcons.Error) {

                // Error icon.

            } else if (icon == null) {

                // Auto setting icon.

                if (this.check(true)) {
                    // check(true) reports network paths as present without touching them, so
                    // getIcon is still tried and falls back to the error icon if the cache returns
                    // null.
                    icon = getIcon(this.fullpath);
                } else {
                    icon = SystemIcons.Error;
                }

            } else {
                // Cloned so the caller keeps ownership of the icon it passed in.
                icon = (Icon)icon.Clone();
            }

            this.SetIcon(icon);
        }

        // Icon Cache

        [XmlIgnore]
        private static Dictionary<string, Icon> __iconDB = new Dictionary<string, Icon>();
        public static long __totalTimeGetIcon = 0;

        ~Command() {

            this.Dispose();
        }

        public void SetIcon(Icon icon = null) {

            // Without this early return, re-assigning the current icon would dispose it and then
            // store the disposed object.
            if (icon == this.icon) {
                return;
            }

            if (this.icon != null &&
                this.icon != SystemIcons.Error) {

                // Disposeするとリソースからの再生成が不可能になる
                this.icon.Dispose();
                this.icon = null;

                GC.Collect();
            }

            this.icon = icon;
        }
        
        /// <summary>
        /// Setting the icon to null releases it through SetIcon; setTime is not reset.
        /// </summary>
        public void Dispose() {

            this.SetIcon(null);

            this.filename = "";
            this.fullpath = "";
            this.argument = "";
            this.directory = "";
            this.alias = "";
            this.processid = 0;
        }

        public Command Clone() {
            Command cm = new Command();
            // CopyTo mutates the object it is given; the ref never swaps in a different instance.
            this.CopyTo(ref cm);
            return cm;
        }

        public void CopyTo(ref Command command) {
            command.Dispose();

            command.fullpath = this.fullpath;
            command.filename = this.filename;
            command.argument = this.argument;
            command.directory = this.directory;
            command.alias = this.alias;

            // A null source icon leaves the target's icon null, because command.Dispose already
            // cleared it.
            if (this.icon == SystemIcons.Error) {
                command.SetIcon(SystemIcons.Error);
            } else if (this.icon != null) {
                command.SetIcon((Icon)this.icon.Clone());
            }

            command.processid = this.processid;
        }

        /// <summary>
        /// Resolution order: a rooted path is returned unchecked, an existing relative file or
        /// directory is made absolute against the current directory, and anything else is searched
        /// with Utils.SearchExePath, where only an existing file is accepted. Failure yields "".
        /// </summary>
        public static string getFullPath(string path) {

            if (Path.IsPathRooted(path)) {
                // Grobal path.
                return path;
            }

            if (File.Exists(path) ||
                Directory.Exists(path)) {
                // Local path.
                return Path.GetFullPath(path);
            }

            path = Utils.SearchExePath(path);
            if (path.IsNullOrWhiteSpace()) {
                return "";
            }

            if (File.Exists(path) == false) {
                return "";
            }

            return path;
        }

        /// <summary>
        /// Returns true only when the icon changed to match the file's presence, which tells
        /// callers the displayed icon needs refreshing; with skipnetwork, network paths are left
        /// alone and give false.
        /// </summary>
        public bool correctIcon(bool skipnetwork = true) {

            if (skipnetwork) {
                if (PINVOKE.PathIsNetworkPath(this.fullpath)) {
                    return false;
                }
            }

            var ret = this.check(skipnetwork);
            if (ret &&
                icon == SystemIcons.Error) {

                // 存在するのにアイコンがエラーアイコンのとき

                SetIcon(getIcon(this.fullpath));

                // 編集対象リストにあるアイコンを更新するか判定
                return (icon == SystemIcons.Error) == false;

            } else if (ret == false &&
                icon != SystemIcons.Error) {

                // 存在しないのにエラーアイコンでないとき

                SetIcon(SystemIcons.Error);
                return true;
            }

            return false;
        }

        public static Icon getIcon(string fullpath) {

            if (fullpath.IsNullOrWhiteSpace()) {
                return SystemIcons.Error;
            }

            // A clone is returned so SetIcon can later dispose it without destroying the cached
            // icon.
            Icon icon = IconCache.GetIconHandle(fullpath);
            if (icon == null) {
                // ネットワークにアクセスできないとき
                return SystemIcons.Error;
            }

            return (Icon)icon.Clone();
        }
        
        /// <summary>
        /// Only the path is lower-cased, so arguments stay case-sensitive; e.g. "C:\App.exe" with
        /// "" gives "c:\app.exe " and then "c:\app.exe" after Trim. fullpath must not be null.
        /// </summary>
        public static string getUniqueKey(string fullpath, string argument) {

            string key = fullpath.ToLower() + " " + argument;
            return key.Trim();
        }

        public string getUniqueKey() {
            return getUniqueKey(this.fullpath, this.argument);
        }

        /// <summary>
        /// The given path is compared as passed, without resolution; GroupInfo.find resolves it
        /// first.
        /// </summary>
        public bool isSameUniqueKey(string fullpath, string argument) {
            return this.getUniqueKey() == getUniqueKey(fullpath, argument);
        }

        public bool isSameUniqueKey(Command command) {
            return this.getUniqueKey() == command.getUniqueKey();
        }

        public string getDisplayName() {
            if (this.alias.IsNullOrWhiteSpace() == false) {
                return this.alias;
            }

            return this.filename;
        }

        public string getToolTip(bool alias = true) {
            return Resource1.StrFullpath + ":\t" + this.fullpath + Environment.NewLine +
                   Resource1.StrArgument + ":\t" + this.argument + Environment.NewLine +
                   Resource1.StrDirectory + ":\t" + this.directory + Environment.NewLine +
                   Resource1.StrAlias + ":\t" + this.alias;
        }

        // コマンドが存在するかチェック
        public bool check(bool skipnetwork = true) {

            return check(this.fullpath, skipnetwork);
        }

        /// <summary>
        /// Network paths count as present when skipnetwork is true, so no slow network lookup
        /// happens; both files and directories pass.
        /// </summary>
        public static bool check(string path, bool skipnetwork = true) {

            if (path.IsNullOrWhiteSpace()) {
                return false;
            }

            // ネットワークパスはスキップオプションがあり
            if (skipnetwork) {
                if (PINVOKE.PathIsNetworkPath(path)) {
                    return true;
                }
            }

            if (File.Exists(path) ||
                Directory.Exists(path)) {
                return true;
            }

            return false;
        }
    }
}
