/*
 * Holds one group of launcher commands together with the group's place in a colon-separated
 * hierarchy path; XmlSerializer writes them as GroupPath and CommandList. Duplicates are detected
 * by resolving paths with Command.getFullPath and comparing Command unique keys. addCommand,
 * removeCommand, moveCommand and filterDropFiles all rely on that same lookup. isEmpty reads a
 * TreeNode whose Tag holds a GroupInfo.
 */
namespace Launcher {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;
    using System.Xml.Serialization;
    using System.Diagnostics;
    using System.Drawing;
    using ExtensionMethods;

    [DebuggerDisplay("GroupPath={groupPath}  CommandList={commandList.Count}")]
    public class GroupInfo : IDisposable {

        [XmlIgnore]
        public const int groupNameMaxlen = 20;

        /// <summary>
        /// Group names from the root joined by ":", e.g. "Tools:Editors"; a top-level group has no
        /// separator.
        /// </summary>
        [XmlElement(ElementName = "GroupPath")]
        public string groupPath = "";

        [XmlElement(ElementName = "CommandList")]
        public List<Command> commandList = new List<Command>();

        private const string GroupPathSeparator = ":";

        /// <summary>
        /// Names containing any of these are rejected by checkGroupName; ":" must stay in the list
        /// because it separates path levels.
        /// </summary>
        public const string invalidchars = @"/\:";

        public GroupInfo() {
        }

        /// <summary>
        /// Each command is deep-copied through Command.Clone, but groupPath keeps its default "".
        /// </summary>
        public GroupInfo Clone() {
            GroupInfo gi = new GroupInfo();
            foreach (Command cm in this.commandList) {
                gi.commandList.Add(cm.Clone());
            }
            return gi;
        }

        public static string[] splitGroupPath(string groupPath) {
            // "A:B:C" gives ["A","B","C"]; an empty path gives one empty element.
            return groupPath.Split(GroupPathSeparator.ToCharArray());
        }

        public static string joinGroupPath(string groupPathParent, string groupNameChild) {
            // An empty parent yields the child name alone, so joinGroupPath("", "A") is "A" and
            // joinGroupPath("A", "B") is "A:B".
            if (groupPathParent.IsNullOrEmpty()) {
                return groupNameChild;
            }

            return groupPathParent + GroupPathSeparator + groupNameChild;
        }

        public static string getinvalidchars() {
            return GroupInfo.invalidchars;
        }

        public static bool checkGroupName(string groupname) {
            return groupname.IndexOfAny(GroupInfo.invalidchars.ToCharArray()) < 0;
        }

        public int find(Command command) {
            // Matches by reference first, then falls back to an equal path and argument key.
            int idx = commandList.FindIndex(command2 => command2 == command);
            if (idx >= 0) {
                return idx;
            }

            return find(command.fullpath, command.argument);
        }

        public int find(string path, string argument) {
            // getFullPath returns "" for an unresolvable path, so the key becomes just the trimmed
            // argument.
            path = Command.getFullPath(path);

            return commandList.FindIndex(command => command.isSameUniqueKey(path, argument));
        }

        public string[] filterDropFiles(string[] paths) {
            // With no commands the input is returned as is, including null or blank entries.
            if (commandList.Count <= 0) {
                return paths;
            }

            if (paths == null || paths.Length <= 0) {
                return new string[0];
            }

            return paths.OfType<string>().Where(path =>
            {
                if (path.IsNullOrWhiteSpace()) {
                    return false;
                }

                // A file counts as already registered only when it is registered with an empty
                // argument.
                if (this.find(path, "") >= 0) {
                    return false;
                }

                return true;

            }).ToArray();
        }

        public void Dispose() {

            // The list is set to null afterwards, so a second call does nothing.
            if (commandList != null) {

                foreach (Command cm in commandList) {
                    cm.Dispose();
                }

                commandList.Clear();
                commandList = null;

                GC.Collect();
            }
        }

        ~GroupInfo() {
            this.Dispose();
        }

        public bool addCommand(string path, string argument = "", string directory = "", string alias = "", Icon icon = null, int index = -1) {

            // Rejects an entry whose resolved path and argument are already present.
            if (find(path, argument) >= 0) {
                // 登録済み
                return false;
            }

            Command cm = new Command(path, argument, directory, alias, icon, 0);
            // Only an empty or whitespace path is rejected here, since Set keeps the raw input
            // when it cannot resolve it.
            if (cm == null ||
                cm.fullpath.IsNullOrWhiteSpace()) {
                return false;
            }

            // A negative index or one past Count appends; e.g. index 2 in a three-item list
            // inserts before the third item.
            if (index < 0 ||
                index > this.commandList.Count) {

                commandList.Add(cm);
            } else {
                commandList.Insert(index, cm);
            }

            return true;
        }

        public bool removeCommand(Command command) {
            int idx = this.commandList.FindIndex(command2 => command.isSameUniqueKey(command2));
            if (idx < 0) {
                return false;
            }

            // The removed Command is not disposed.
            this.commandList.RemoveAt(idx);

            return true;
        }

        public bool moveCommand(Command command, Command commandTo) {
            // A null or unknown target gives -1, which moves the command to the end.
            int idx = commandTo == null ? -1 : this.commandList.FindIndex(command2 => commandTo.isSameUniqueKey(command2));

            return this.moveCommand(command, idx);
        }

        public bool moveCommand(Command command, int indexTo) {
            int indexFrom = this.commandList.FindIndex(command2 => command.isSameUniqueKey(command2));
            if (indexFrom < 0) {
                return false;
            }

            // An index the extension rejects becomes Count, meaning "after the last item".
            if (indexTo.isInsideCollection(commandList) == false) {
                indexTo = this.commandList.Count;
            }

            if (indexFrom == indexTo) {
                return true;
            }

            // Removing first shifts later items left: moving A from 0 to before D at 3 in
            // [A,B,C,D] removes A, inserts at 2 and gives [B,C,A,D].
            if (indexFrom < indexTo) {
                indexTo--;
            }

            commandList.RemoveAt(indexFrom);
            // The instance passed in is inserted, not the one found by key.
            commandList.Insert(indexTo, command);

            return true;
        }

        public static bool isEmpty(TreeNode groupNode) {

            // Any child group makes the node non-empty, and a node without a GroupInfo tag counts
            // as empty.
            if (groupNode.Nodes.Count > 0) {
                return false;
            }

            GroupInfo gi = groupNode.Tag as GroupInfo;
            if (gi == null) {
                return true;
            }

            return gi.commandList.Count <= 0;
        }
    }
}
