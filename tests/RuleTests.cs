/*
 * Exercises the launcher's command groups, path and message-name helpers and collection and string
 * extensions against real temporary files, one xUnit test per rule. Each test instance gets its
 * own empty temporary folder, which Dispose deletes with everything in it. The helpers NewFile and
 * Group create real files so that path resolution and existence checks see them. Names turns a
 * group into a comma list of file names, so a whole ordering is checked in one assertion.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExtensionMethods;
using WindowsMessage;
using Xunit;

namespace Launcher.Tests {
    public class RuleTests : IDisposable {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a fresh folder, and the
        /// Guid keeps parallel runs apart.
        /// </summary>
        readonly string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "launcher-rules-" + Guid.NewGuid().ToString("N"))).FullName;

        public void Dispose() {
            // Recursive delete, because tests leave files behind in the folder.
            Directory.Delete(temp, true);
        }

        string NewFile(string name) {
            var path = Path.Combine(temp, name);
            // An empty file is enough: the code under test only needs the path to exist.
            File.WriteAllText(path, "");
            return path;
        }

        GroupInfo Group(params string[] names) {
            var group = new GroupInfo();
            foreach (var name in names) {
                // Asserting each add makes the fixture fail loudly if setup names ever collide as
                // duplicate keys.
                Assert.True(group.addCommand(NewFile(name)));
            }
            return group;
        }

        static string Names(GroupInfo group) {
            return string.Join(",", group.commandList.Select(c => c.filename));
        }

        [Fact]
        public void AddCommandRefusesDuplicatesAndInsertsAtIndex() {
            var group = Group("a", "b");
            var a = group.commandList[0].fullpath;
            Assert.False(group.addCommand(a));
            // An upper-cased path is still refused, so duplicates are compared without regard to
            // path case.
            Assert.False(group.addCommand(a.ToUpper()));
            // The same path with different arguments is a new key, so it is accepted.
            Assert.True(group.addCommand(a, "-x"));
            Assert.False(group.addCommand(a, "-x"));
            // Index 0 puts c first, and index 9 lies past the end of the five-item list, so d is
            // appended.
            Assert.True(group.addCommand(NewFile("c"), "", "", "", null, 0));
            Assert.True(group.addCommand(NewFile("d"), "", "", "", null, 9));
            Assert.Equal("c,a,b,a,d", Names(group));
        }

        [Fact]
        public void FindByReferenceOrByKey() {
            var group = Group("a", "b");
            var b = group.commandList[1];
            Assert.Equal(1, group.find(b));
            // A clone is a different object with the same key, and it is still found at index 1.
            Assert.Equal(1, group.find(b.Clone()));
            Assert.Equal(1, group.find(b.fullpath, ""));
            // Arguments are part of the key, so b's path with "-x" finds nothing.
            Assert.Equal(-1, group.find(b.fullpath, "-x"));
            Assert.Equal(-1, group.find(new Command(Path.Combine(temp, "z"), "", "", "")));
        }

        [Fact]
        public void MoveCommandInsertsBeforeTheTargetIndex() {
            var group = Group("a", "b", "c", "d");
            var a = group.commandList[0];
            // The target index is where the command lands before the item at that index, so moving
            // a in front of b, its own successor, leaves the order unchanged.
            Assert.True(group.moveCommand(a, 1));
            Assert.Equal("a,b,c,d", Names(group));
            Assert.True(group.moveCommand(a, 3));
            Assert.Equal("b,c,a,d", Names(group));
            // d moves from index 3 to 0, giving d,b,c,a; then target -1 and a null target both
            // send the command to the end.
            Assert.True(group.moveCommand(group.commandList[3], 0));
            Assert.Equal("d,b,c,a", Names(group));
            Assert.True(group.moveCommand(group.commandList[0], -1));
            Assert.Equal("b,c,a,d", Names(group));
            Assert.True(group.moveCommand(group.commandList[0], (Command)null));
            Assert.Equal("c,a,d,b", Names(group));
            Assert.False(group.moveCommand(new Command(Path.Combine(temp, "z"), "", "", ""), 0));
        }

        [Fact]
        public void RemoveCommandByKey() {
            var group = Group("a", "b");
            Assert.True(group.removeCommand(group.commandList[0].Clone()));
            Assert.Equal("b", Names(group));
            Assert.False(group.removeCommand(new Command(Path.Combine(temp, "a"), "", "", "")));
        }

        [Fact]
        public void FilterDropFilesDropsBlanksAndRegisteredFiles() {
            var empty = new GroupInfo();
            var paths = new[] { "x" };
            // An empty group hands back the very same array instance without filtering it.
            Assert.Same(paths, empty.filterDropFiles(paths));
            var group = Group("a");
            var b = NewFile("b");
            Assert.Empty(group.filterDropFiles(null));
            // Blank and whitespace entries and paths already in the group are dropped, and only
            // the new file b survives.
            Assert.Equal(new[] { b }, group.filterDropFiles(new[] { "", " ", group.commandList[0].fullpath, b }));
        }

        [Theory]
        [InlineData("Tools", true)]
        [InlineData("日本語 1", true)]
        [InlineData("a/b", false)]
        [InlineData("a\\b", false)]
        [InlineData("a:b", false)]
        public void CheckGroupName(string name, bool valid) {
            // Names containing slash, backslash or colon are rejected, while spaces and non-ASCII
            // letters are allowed.
            Assert.Equal(valid, GroupInfo.checkGroupName(name));
        }

        [Fact]
        public void GroupPathsJoinAndSplit() {
            Assert.Equal("a", GroupInfo.joinGroupPath("", "a"));
            Assert.Equal("a", GroupInfo.joinGroupPath(null, "a"));
            // The colon is the separator, which is why checkGroupName refuses it in a single name.
            Assert.Equal("(Root):a:b", GroupInfo.joinGroupPath(GroupInfo.joinGroupPath("(Root)", "a"), "b"));
            Assert.Equal(new[] { "(Root)", "a", "b" }, GroupInfo.splitGroupPath("(Root):a:b"));
        }

        [Fact]
        public void IsEmptyWithoutChildrenOrCommands() {
            var node = new TreeNode();
            Assert.True(GroupInfo.isEmpty(node));
            node.Tag = new GroupInfo();
            // A node whose Tag is a group with no commands still counts as empty; a child node or
            // a command makes it non-empty.
            Assert.True(GroupInfo.isEmpty(node));
            node.Nodes.Add("child");
            Assert.False(GroupInfo.isEmpty(node));
            Assert.False(GroupInfo.isEmpty(new TreeNode { Tag = Group("a") }));
        }

        [Fact]
        public void GetFullPathOfRootedRelativeAndSearchedNames() {
            // A rooted path is returned as given, even when nothing exists there.
            Assert.Equal("/no/such/file", Command.getFullPath("/no/such/file"));
            var file = NewFile("rel");
            var cwd = Environment.CurrentDirectory;
            try {
                Environment.CurrentDirectory = temp;
                Assert.Equal(file, Command.getFullPath("rel"));
            } finally {
                Environment.CurrentDirectory = cwd;
            }
            // A bare name is searched for outside the current folder; this relies on an sh
            // executable being reachable.
            var sh = Command.getFullPath("sh");
            Assert.Equal("sh", Path.GetFileName(sh));
            Assert.True(Path.IsPathRooted(sh) && File.Exists(sh));
            Assert.Equal("", Command.getFullPath("no-such-program-4711"));
            // getFullPath gives "" for an unknown name, but the constructor then keeps the name
            // itself as fullpath.
            Assert.Equal("no-such-program-4711", new Command("no-such-program-4711", "", "", "").fullpath);
        }

        [Fact]
        public void CheckFindsFilesAndFoldersAndSkipsNetworkPaths() {
            Assert.True(Command.check(NewFile("a")));
            Assert.True(Command.check(temp));
            Assert.False(Command.check(Path.Combine(temp, "z")));
            Assert.False(Command.check(""));
            // With the flag true, a UNC path counts as present without being looked up; with false
            // it is checked and fails.
            Assert.True(Command.check(@"\\server\share\a.exe", true));
            Assert.False(Command.check(@"\\server\share\a.exe", false));
        }

        [Fact]
        public void UniqueKeyFoldsThePathCaseOnly() {
            // Only the path is lower-cased, while arguments keep their case and follow after one
            // space; empty arguments add no trailing space.
            Assert.Equal("/dir/a.exe -X", Command.getUniqueKey("/Dir/A.exe", "-X"));
            Assert.Equal("/dir/a.exe", Command.getUniqueKey("/Dir/A.exe", ""));
            var command = new Command("/Dir/A.exe", "-X", "", "");
            Assert.True(command.isSameUniqueKey("/dir/a.EXE", "-X"));
            Assert.False(command.isSameUniqueKey("/dir/a.exe", "-x"));
            Assert.True(command.isSameUniqueKey(new Command("/DIR/a.exe", "-X", "/", "alias")));
        }

        [Fact]
        public void DisplayNameIsAliasElseFileName() {
            Assert.Equal("Alias", new Command("/dir/a.exe", "", "", "Alias").getDisplayName());
            Assert.Equal("a.exe", new Command("/dir/a.exe", "", "", "").getDisplayName());
            // An alias made only of whitespace falls back to the file name.
            Assert.Equal("a.exe", new Command("/dir/a.exe", "", "", "  ").getDisplayName());
        }

        [Theory]
        [InlineData(0x0112u, "WM_SYSCOMMAND")]
        [InlineData(0x0405u, "WM_USER + 5")]
        [InlineData(0x8003u, "WM_APP + 3")]
        [InlineData(0x2112u, "WM_REFLECT + WM_SYSCOMMAND")]
        [InlineData(0xBFFFu, "WM_APP + 16383")]
        [InlineData(0x0001u, "(Unknown)")]
        [InlineData(0x10000u, "(Reserved by the system)")]
        public void MessageNames(uint msg, string name) {
            Assert.Equal(name, MessageName.GetName(msg));
        }

        [Fact]
        public void DebugStringOfAWindowPositionMessageShowsTheWholePointer() {
            var pos = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(MessageName.WINDOWPOS)));
            try {
                System.Runtime.InteropServices.Marshal.StructureToPtr(new MessageName.WINDOWPOS(), pos, false);
                var text = MessageName.GetDebugString(Message.Create(IntPtr.Zero, (int)WMS.WM_WINDOWPOSCHANGED, IntPtr.Zero, pos));
                // The lParam is printed in decimal and then in hex from the full 64-bit value, not
                // a truncated int.
                Assert.EndsWith(" " + pos.ToInt64() + "(0x" + pos.ToInt64().ToString("x") + ")", text);
            } finally {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pos);
            }
        }

        [Fact]
        public void RegisteredMessagesAreNamedByTheClipboardFormat() {
            // Both ends of the range are checked, and the general lookup must agree with the
            // registered-name lookup.
            foreach (var msg in new[] { 0xC000u, 0xFFFFu }) {
                Assert.Equal(MessageName.GetRegisteredMessageName(msg), MessageName.GetName(msg));
            }
        }

        [Fact]
        public void FirstIndexAndFirstNotIndex() {
            var list = new[] { 1, 2, 3 };
            Assert.Equal(1, list.firstIndex(x => x > 1));
            Assert.Equal(-1, list.firstIndex(x => x > 3));
            // x < 3 first fails at the value 3, index 2; when the predicate holds for every item
            // the result is -1.
            Assert.Equal(2, list.firstNotIndex(x => x < 3));
            Assert.Equal(-1, list.firstNotIndex(x => x < 4));
            Assert.Equal(-1, new int[0].firstIndex(x => true));
        }

        [Fact]
        public void RemoveAllRemovesMatchingItemsOfTheType() {
            IList list = new ArrayList { "a", 1, "bb", 2, "c" };
            // Only strings of length 1 are removed; the ints are skipped because they are not
            // strings. The next call shows that a null list is ignored rather than throwing.
            list.removeAll<string>(s => s.Length == 1);
            Assert.Equal(new object[] { 1, "bb", 2 }, list.Cast<object>());
            ((IList)null).removeAll<string>(s => true);
        }

        [Fact]
        public void IsInsideCollection() {
            var list = new List<int> { 1, 2 };
            // Only indices from 0 to Count - 1 count as inside, so -1 and 2 fail for a two-item
            // list.
            Assert.Equal(new[] { false, true, true, false }, new[] { -1, 0, 1, 2 }.Select(i => i.isInsideCollection(list)));
            Assert.False(0.isInsideCollection(new List<int>()));
        }

        [Fact]
        public void EllipsisCutsToTheWidth() {
            var font = SystemFonts.MenuFont;
            // A zero width yields an empty string, while text that already fits comes back
            // unchanged.
            Assert.Equal("", "abc".ellipsis(font, 0));
            Assert.Equal("abc", "abc".ellipsis(font, 1000));
            var cut = new string('w', 100).ellipsis(font, 80);
            Assert.EndsWith("...", cut);
            Assert.True(cut.Length > 3);
            Assert.True(TextRenderer.MeasureText(cut, font).Width <= 80);
            // One more character would exceed 80 pixels, so the cut is the longest prefix plus
            // "..." that fits.
            Assert.True(TextRenderer.MeasureText("w" + cut, font).Width > 80);
        }
    }
}
