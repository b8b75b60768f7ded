/*
 * Checks Form1's group tree, command list, tray menu, backups, launching, monitoring and saved
 * configuration by calling its private handlers by name through the FormTests helpers. Each test
 * opens one or more forms with With, all on the single UI thread. State passes between two With
 * blocks only through the settings and config files beside the executable, which the harness
 * deletes before and after every test. Results are read back as text: Dump for the tree, item
 * texts for the list and menus, and the status label. Some tests need /bin/sh, chmod, xmessage and
 * xdotool, plus a running X display.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace Launcher.Tests {
    /// <summary>
    /// Gets a fresh temp folder and clean save files for each test from FormTests.
    /// </summary>
    public class FormJobTests : FormTests {
        /// <summary>
        /// The first form saves a tree of a root command, a group holding b and a nested empty
        /// group; a second form reloads it, then loads a hand-written older file whose root path is
        /// "/".
        /// </summary>
        [Fact]
        public void SavedTreeLoadsBackAndSlashRootLoadsUnderRoot() {
            var a = NewFile("a.sh");
            var b = NewFile("b.sh");
            string saved = null;
            With(form => {
                var group = AddGroup(form, Root(form));
                AddGroup(form, group);
                AddCommand(form, a);
                AddCommand(form, b, "-x", "Bee", group);
                saved = Dump(Root(form).TreeView.Nodes);
                // a has an empty argument and alias, so it renders as "a |"; group paths are built
                // with ':' by joinGroupPath.
                Assert.Equal("(Root)[" + a + " |] (Root):NewGroup[" + b + " -x|Bee] (Root):NewGroup:NewGroup[]", saved);
                Assert.True((bool)Call(form, "SaveSettings"));
            });
            // Built directly with XmlSerializer so the file uses "/" and "/:Old" as group paths;
            // the test expects them to load as (Root) and (Root):Old.
            var old = new LauncherSerializeInfo();
            old.list.Add(new GroupInfo { groupPath = "/" });
            old.list[0].commandList.Add(new Command(a, "", "", ""));
            old.list.Add(new GroupInfo { groupPath = "/:Old" });
            var oldFile = Path.Combine(temp, "old.xml");
            using (var writer = new StreamWriter(oldFile)) {
                new XmlSerializer(typeof(LauncherSerializeInfo)).Serialize(writer, old);
            }
            With(form => {
                // An empty name reads the file the first form saved, as the comparison with saved
                // shows.
                Call(form, "LoadSettings", "");
                Assert.Equal(saved, Dump(Root(form).TreeView.Nodes));
                Call(form, "LoadSettings", oldFile);
                Assert.Equal("(Root)[" + a + " |] (Root):Old[]", Dump(Root(form).TreeView.Nodes));
            });
        }

        [Fact]
        public void GroupsAreAddedRenamedAndDeleted() {
            With(form => {
                var tree = Root(form).TreeView;
                for (var i = 0; i < 3; i++) {
                    tree.SelectedNode = Root(form);
                    Call(form, "addGroupMenuItem_Click", null, EventArgs.Empty);
                }
                // When a name is already taken, a numeric suffix is added, starting at 0.
                Assert.Equal(new[] { "NewGroup", "NewGroup0", "NewGroup1" }, Root(form).Nodes.Cast<TreeNode>().Select(n => n.Name));
                var node = Root(form).Nodes[1];
                // An empty label, a blank label, one containing '/', '\' or ':', or one equal to
                // an existing sibling name is each rejected, and the node keeps its name.
                foreach (var label in new[] { "", " ", "a/b", "a\\b", "a:b", "NewGroup" }) {
                    var e = new NodeLabelEditEventArgs(node, label);
                    Call(form, "treeViewGroup_AfterLabelEdit", tree, e);
                    Assert.True(e.CancelEdit, label);
                    Assert.Equal("NewGroup0", node.Name);
                }
                var ok = new NodeLabelEditEventArgs(node, "Tools");
                Call(form, "treeViewGroup_AfterLabelEdit", tree, ok);
                Assert.False(ok.CancelEdit);
                Assert.Equal("Tools", node.Name);
                tree.SelectedNode = node;
                Call(form, "deleteGroupMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal(new[] { "NewGroup", "NewGroup1" }, Root(form).Nodes.Cast<TreeNode>().Select(n => n.Name));
                // After the selected group is deleted, the selection and the list view's Tag both
                // fall back to the root node.
                tree.SelectedNode = Root(form).Nodes[1];
                Call(form, "deleteGroupMenuItem_Click", null, EventArgs.Empty);
                Assert.Same(Root(form), tree.SelectedNode);
                Assert.Same(Root(form), Field<ListView>(form, "listViewCmd").Tag);
            });
        }

        /// <summary>
        /// With nothing changed, exit closes without cancelling; after a change, a Yes answer to
        /// the modal prompt plus an exclusively locked save file must cancel the close and still
        /// leave a backup folder.
        /// </summary>
        [Fact]
        public void ExitHidesTheTrayIcon() {
            With(form => {
                var cancelled = true;
                form.FormClosing += (s, e) => cancelled = e.Cancel;
                Call(form, "exitToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.False(cancelled);
                Assert.False(Field<NotifyIcon>(form, "notifyIcon1").Visible);
            });
            With(form => {
                AddGroup(form, Root(form));
                var cancelled = false;
                form.FormClosing += (s, e) => cancelled = e.Cancel;
                // The modal prompt runs its own message loop, which still fires this timer; it
                // disposes itself before answering so it answers only once.
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) => {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (box != null) {
                        timer.Dispose();
                        box.DialogResult = DialogResult.Yes;
                    }
                };
                timer.Start();
                // FileShare.None keeps the form from opening the save file while exit runs.
                using (File.Open(LauncherSerializeInfo.getSaveFilename(), FileMode.Create, FileAccess.Write, FileShare.None)) {
                    Call(form, "exitToolStripMenuItem_Click", null, EventArgs.Empty);
                }
                Assert.True(cancelled);
                Assert.True(Directory.Exists(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "backup")));
            });
        }

        /// <summary>
        /// Dropping a group onto its own subgroup is refused with a status message and changes
        /// nothing; dropping the child onto the root moves it.
        /// </summary>
        [Fact]
        public void GroupDroppedIntoItsSubgroupIsRefused() {
            With(form => {
                var tree = Root(form).TreeView;
                var parent = AddGroup(form, Root(form));
                var child = AddGroup(form, parent);
                child.Name = child.Text = "Child";
                Action<TreeNode, TreeNode> drop = (src, dst) => {
                    var bounds = dst.Bounds;
                    // DragEventArgs carries screen coordinates, so the point 2 pixels in from the
                    // left edge of the target, at half its height, is converted from tree
                    // coordinates.
                    var pt = tree.PointToScreen(new Point(bounds.Left + 2, bounds.Top + bounds.Height / 2));
                    var e = new DragEventArgs(new DataObject(src), 0, pt.X, pt.Y, DragDropEffects.All, DragDropEffects.Move);
                    Call(form, "treeViewGroup_DragDrop", tree, e);
                };
                drop(parent, child);
                Assert.Equal(Resource1.ErrorMoveToSubGroup, Status(form));
                Assert.Same(parent, child.Parent);
                Assert.Same(Root(form), parent.Parent);
                drop(child, Root(form));
                Assert.Same(Root(form), child.Parent);
            });
        }

        /// <summary>
        /// New commands go to the top of the list; the same path with the same argument is rejected
        /// as a duplicate, but a different argument is accepted.
        /// </summary>
        [Fact]
        public void CommandsAreAddedEditedMovedAndRemoved() {
            var files = new[] { NewFile("a.sh"), NewFile("b.sh"), NewFile("c.sh") };
            With(form => {
                var list = Field<ListView>(form, "listViewCmd");
                // Answer must be set up before the click, because the click blocks in the modal
                // InputDlg until the timer fills it in.
                Action<string, string> add = (path, argument) => {
                    Answer(dlg => {
                        dlg.Controls["textBoxFullpath"].Text = path;
                        dlg.Controls["textBoxArgument"].Text = argument;
                    });
                    Call(form, "addCommandMenuItem_Click", null, EventArgs.Empty);
                };
                Func<string> names = () => string.Join(",", list.Items.Cast<ListViewItem>().Select(i => i.Text));
                Action<int> select = index => {
                    list.SelectedItems.Clear();
                    list.Items[index].Selected = true;
                };
                foreach (var file in files) {
                    add(file, "1");
                }
                Assert.Equal("c.sh,b.sh,a.sh", names());
                add(files[1], "1");
                Assert.Equal(Resource1.ErrorDuplicateCommand, Status(form));
                add(files[1], "2");
                Assert.Equal("b.sh,c.sh,b.sh,a.sh", names());
                select(3);
                Answer(dlg => dlg.Controls["textBoxAlias"].Text = "Alpha");
                Call(form, "editCommandMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal("b.sh,c.sh,b.sh,Alpha", names());
                Call(form, "topToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal("Alpha,b.sh,c.sh,b.sh", names());
                select(2);
                Call(form, "bottomToolStripMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal("Alpha,b.sh,b.sh,c.sh", names());
                select(0);
                Call(form, "deleteCommandMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal("b.sh,b.sh,c.sh", names());
                // The group's commandList must follow the list view order after the moves and the
                // delete.
                Assert.Equal(new[] { "2", "1", "1" }, Info(Root(form)).commandList.Select(c => c.argument));
            });
        }

        /// <summary>
        /// The script creates the marker file named by its argument, so its existence proves the
        /// launch passed the argument through.
        /// </summary>
        [Fact]
        public void LaunchingAScriptRunsIt() {
            var marker = Path.Combine(temp, "marker");
            var script = NewFile("run.sh", "#!/bin/sh\ntouch \"$1\"\n");
            Process.Start("chmod", "+x " + script).WaitForExit();
            With(form => {
                Call(form, "launchCommand", new Command(script, marker, "", ""), true);
                Assert.Equal(Resource1.MsgInvokedCommand, Status(form));
            });
            // The launched process runs on its own, so the test polls for up to 10 seconds instead
            // of checking once.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(marker), 10000));
        }

        /// <summary>
        /// After the file is deleted, two monitor ticks must switch the command's icon to
        /// SystemIcons.Error in both the list view image and the tray menu item.
        /// </summary>
        [Fact]
        public void MonitorShowsMissingCommandWithErrorIcon() {
            var file = NewFile("gone.sh");
            With(form => {
                AddCommand(form, file);
                Call(form, "postUpdate", false, null);
                var command = Info(Root(form)).commandList[0];
                Assert.NotSame(SystemIcons.Error, command.icon);
                File.Delete(file);
                Call(form, "timerMonitor_Tick", null, null);
                Call(form, "timerMonitor_Tick", null, null);
                Assert.Same(SystemIcons.Error, command.icon);
                var item = Field<ListView>(form, "listViewCmd").Items[0];
                var resize = Field<Func<Icon, Size, Image>>(form, "resizeIcon");
                var images = Field<ImageList>(form, "imageListLV");
                // The expected list image goes through the form's own resizeIcon, so both sides
                // are scaled the same way before the pixels are compared.
                Assert.True(SamePixels(resize(SystemIcons.Error, images.ImageSize), images.Images[item.ImageKey]));
                var menuItem = Field<ContextMenuStrip>(form, "contextMenuStripMain").Items.OfType<ToolStripMenuItem>().Single(i => i.Tag == command);
                Assert.True(SamePixels(SystemIcons.Error.ToBitmap(), menuItem.Image));
            });
        }

        /// <summary>
        /// Pixels are visited in row-major order through one index: with width 16, i=35 is x=3,
        /// y=2. A summed ARGB difference of up to 8 per pixel is allowed for rounding, and a size
        /// mismatch returns false before any pixel is read.
        /// </summary>
        static bool SamePixels(Image expected, Image actual) {
            var a = new Bitmap(expected);
            var b = new Bitmap(actual);
            return a.Size == b.Size && Enumerable.Range(0, a.Width * a.Height).All(i => {
                Color p = a.GetPixel(i % a.Width, i / a.Width), q = b.GetPixel(i % a.Width, i / a.Width);
                return Math.Abs(p.A - q.A) + Math.Abs(p.R - q.R) + Math.Abs(p.G - q.G) + Math.Abs(p.B - q.B) <= 8;
            });
        }

        /// <summary>
        /// The tray menu lists root commands, a separator, then each group as a submenu; removing
        /// the only group removes the separator too.
        /// </summary>
        [Fact]
        public void TrayMenuFollowsGroupsAndCommands() {
            var a = NewFile("a.sh");
            var b = NewFile("b.sh");
            With(form => {
                var menu = Field<ContextMenuStrip>(form, "contextMenuStripMain");
                // Skips items whose Tag is a string, and writes submenus recursively as
                // Text(children) and separators as "-".
                string texts(ToolStripItemCollection items) => string.Join(",", items.Cast<ToolStripItem>().Where(i => !(i.Tag is string)).Select(i =>
                    i is ToolStripMenuItem m && m.HasDropDownItems ? m.Text + "(" + texts(m.DropDownItems) + ")" : i is ToolStripSeparator ? "-" : i.Text));
                var group = AddGroup(form, Root(form));
                AddCommand(form, a);
                AddCommand(form, b, "", "Bee", group);
                Call(form, "postUpdate", false, null);
                Assert.Equal("a.sh,-,NewGroup(Bee)", texts(menu.Items));
                AddCommand(form, a, "", "", group);
                Call(form, "postUpdate", true, Info(group));
                Assert.Equal("a.sh,-,NewGroup(Bee,a.sh)", texts(menu.Items));
                Root(form).TreeView.SelectedNode = group;
                Call(form, "deleteGroupMenuItem_Click", null, EventArgs.Empty);
                Assert.Equal("a.sh", texts(menu.Items));
            });
        }

        /// <summary>
        /// Opening the backup menu lists one entry for the append-group operation; clicking it
        /// restores the tree from before that group was added and marks the form as changed.
        /// </summary>
        [Fact]
        public void BackupOfAnOperationIsListedAndLoads() {
            var a = NewFile("a.sh");
            With(form => {
                AddCommand(form, a);
                AddGroup(form, Root(form));
                var menu = Field<ContextMenuStrip>(form, "contextMenuStripLoadBackup");
                Call(form, "contextMenuStripLoadBackup_Opening", menu, new CancelEventArgs());
                var item = menu.Items.OfType<ToolStripMenuItem>().Single(i => !(i.Tag is string));
                Assert.StartsWith(Resource1.OpeAppendGroup + " ", item.Text);
                Call(form, "postUpdate", false, null);
                Call(form, "contextMenuStripLoadBackup_Click", item, EventArgs.Empty);
                Assert.Equal("(Root)[" + a + " |]", Dump(Root(form).TreeView.Nodes));
                Assert.True((bool)Call(form, "isUpdated"));
            });
        }

        /// <summary>
        /// Focuses an xmessage window, lets the form detect it as the active process, and checks
        /// that its link adds the program once and reports a duplicate the second time.
        /// </summary>
        [Fact]
        public void ActiveProgramLinkIsAddedOnce() {
            var title = "launcher-test-" + Guid.NewGuid().ToString("N");
            var xmessage = Process.Start("xmessage", "-title " + title + " hello");
            try {
                Func<string, string> xdotool = args => {
                    // timeout caps each xdotool run at 10 seconds; the first output line of
                    // "search" is the window id passed to "windowfocus".
                    var p = Process.Start(new ProcessStartInfo("timeout", "10 xdotool " + args) { RedirectStandardOutput = true, UseShellExecute = false });
                    var output = p.StandardOutput.ReadLine();
                    p.WaitForExit();
                    return output;
                };
                // --sync makes both commands wait until the window exists and has focus before
                // detectActiveProcess runs.
                xdotool("windowfocus --sync " + xdotool("search --sync --name " + title));
                With(form => {
                    Call(form, "detectActiveProcess");
                    Pump();
                    var link = Field<LinkLabel>(form, "linkLabel1");
                    var command = Assert.IsType<Command>(link.Tag);
                    Assert.Equal(xmessage.Id, command.processid);
                    Call(form, "linkLabel1_LinkClicked", link, new LinkLabelLinkClickedEventArgs(null));
                    Assert.Equal(Resource1.MsgAppendCommandOK, Status(form));
                    Call(form, "linkLabel1_LinkClicked", link, new LinkLabelLinkClickedEventArgs(null));
                    Assert.Equal(Resource1.ErrorDuplicateCommand, Status(form));
                    Assert.Equal(command.fullpath, Info(Root(form)).commandList.Single().fullpath);
                });
            } finally {
                // Kills the xmessage window even when an assertion fails.
                xmessage.Kill();
            }
        }

        /// <summary>
        /// Size, column widths 101 to 103, topmost and a Japanese culture saved by one form must
        /// come back in the next one; a config file holding just "&lt;" must leave the next form at
        /// its defaults.
        /// </summary>
        [Fact]
        public void ConfigIsReadBackByTheNextForm() {
            With(form => {
                form.Size = new Size(700, 500);
                var columns = Field<ListView>(form, "listViewCmd").Columns;
                for (var i = 0; i < columns.Count; i++) {
                    columns[i].Width = 101 + i;
                }
                Field<CheckBox>(form, "checkBoxTopmost").Checked = true;
                // With restores both cultures after the block, so this change reaches the second
                // form only through the saved config.
                Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo("ja");
                Assert.True((bool)Call(form, "saveConfig"));
            });
            With(form => {
                Assert.Equal(new Size(700, 500), form.Size);
                Assert.Equal(new[] { 101, 102, 103 }, Field<ListView>(form, "listViewCmd").Columns.Cast<ColumnHeader>().Select(c => c.Width));
                Assert.True(Field<CheckBox>(form, "checkBoxTopmost").Checked);
                Assert.True(form.TopMost);
                Assert.Equal("保存", Field<Button>(form, "buttonSave").Text);
            });
            File.WriteAllText(LauncherConfig.getSaveFilename(), "<");
            With(form => Assert.False(form.TopMost));
        }

        /// <summary>
        /// The combo's Tag is a culture list that runs in step with its Items, so the Japanese
        /// entry is added to both at index 1.
        /// </summary>
        [Fact]
        public void SelectingJapaneseChangesTheTexts() {
            With(form => {
                var combo = Field<ComboBox>(form, "comboBoxLang");
                var save = Field<Button>(form, "buttonSave");
                Assert.Equal("Save", save.Text);
                ((System.Collections.Generic.List<CultureInfo>)combo.Tag).Add(CultureInfo.GetCultureInfo("ja"));
                combo.Items.Add("Japanese");
                combo.SelectedIndex = 1;
                Assert.Equal("保存", save.Text);
                Assert.Equal("ja", Thread.CurrentThread.CurrentUICulture.Name);
                combo.SelectedIndex = 0;
                Assert.Equal("Save", save.Text);
            });
        }
    }
}
