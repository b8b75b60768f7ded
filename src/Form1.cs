/*
 * Implements the launcher's main window, which keeps a tree of command groups (each TreeNode's Tag
 * is a GroupInfo holding Command objects), lists the selected group's commands in a list view, and
 * mirrors the whole tree into the notification-icon context menu for launching. Edits (drag and
 * drop, menu items, label edits, link clicks) call preUpdate first, which writes a timestamped
 * backup XML of the current tree, then change the tree or a group, redraw the list through
 * showlistViewCommand and selectlistViewCommand, and finish with postUpdate, which sets the
 * unsaved flag, refreshes the title and rebuilds or patches the launch menu. The group tree is
 * saved as XML through LauncherSerializeInfo, and window size, column widths, culture and topmost
 * state through LauncherConfig. A one-shot System.Timers.Timer that restarts itself refreshes
 * command icons and records the foreground process's executable as an addable link, passing UI
 * work to the UI thread with Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExtensionMethods;

namespace Launcher {
    /// <summary>
    /// The single main form; once it has been shown, the static _mainForm points at this instance
    /// so the static helpers below can reach it.
    /// </summary>
    public class Form1 : Form {
        /// <summary>
        /// Edit kinds recorded in auto-backup filenames. The member name, not its number, is
        /// written into the file name and later looked up as the resource "Ope" + name to label
        /// backup menu entries, so a renamed member needs a matching resource, and backups written
        /// under an old name are no longer listed.
        /// </summary>
        public enum Operation {
            /// <summary>
            /// Default for getAutoBackupFilename; it leaves the operation segment empty, and such
            /// names resolve to an empty label, so the backup menu skips them.
            /// </summary>
            Save = 0,
            // Command
            AppendCommand = 10,
            EditCommand = 11,
            RemoveCommand = 12,
            DropCommand = 13,
            TopCommand = 14,
            BottomCommand = 15,
            // Link panel
            DropFile = 20,
            AppendLink = 21,
            // Group panel
            AppendGroup = 30,
            RenameGroup = 31,
            DropGroup = 32,
            RemoveGroup = 33,
        }

        /// <summary>
        /// Height in pixels of the band at the bottom of the list view's client area where a drag
        /// scrolls downward; the top band uses the header height instead.
        /// </summary>
        private const int _scrollAreaHeight = 10;
        /// <summary>
        /// Pixel width passed to ellipsis when building launch-menu captions, so long command and
        /// group names are shortened to fit.
        /// </summary>
        private const int _contextMenuStripMainMaxWidth = 250;

        /// <summary>
        /// Created when a tree-view drag enters a scroll band and cleared after a scroll step or
        /// when the pointer leaves the band; scrollDragOverOnTV scrolls only once it has expired.
        /// </summary>
        private DelayTimer _timerScrollTV = null;
        /// <summary>
        /// The group node last hovered during a drag; when the hovered node changes,
        /// expandDragOverOnTV restarts the expand timer.
        /// </summary>
        private TreeNode _expandGroupNode = null;
        /// <summary>
        /// Timer started for _expandGroupNode; a collapsed group with children expands once it
        /// expires while the pointer stays on that node.
        /// </summary>
        private DelayTimer _timerExpandTV = null;
        /// <summary>
        /// The node currently painted with highlight colors during a drag, so highlightDragOverOnTV
        /// repaints only when the target changes and cancelHighlight can forget it.
        /// </summary>
        private TreeNode _highlightGroupNode = null;

        /// <summary>
        /// Set in Form1_Shown and cleared in Form1_FormClosing; WakeupDoubleExecute and
        /// HideAllContextMenu do nothing while it is null.
        /// </summary>
        public static Form1 _mainForm = null;

        /// <summary>
        /// detectActiveProcess does not re-read the same foreground process until this many
        /// milliseconds have passed since its Command was created.
        /// </summary>
        private const int __validMillisecond = 60000;   // 有効期間
        /// <summary>
        /// Interval of the monitor timer; AutoReset is false and the tick restarts the timer only
        /// after its work is done, so ticks cannot overlap.
        /// </summary>
        private const int __timerMonitorMillisec = 5000;    // backgraound timer period
        /// <summary>
        /// Minimum gap between auto-scroll steps while dragging over the list view.
        /// </summary>
        private static TimeSpan _delayTime = new TimeSpan(0, 0, 0, 0, 300);
        /// <summary>
        /// Starts one delay in the past so the first drag-over scroll is allowed at once.
        /// </summary>
        private static DateTime _lastScrollTime = DateTime.Now - _delayTime;
        /// <summary>
        /// Config loaded in the constructor before InitializeComponent and applied to the window
        /// afterwards; null when no config file exists or it failed to load.
        /// </summary>
        private LauncherConfig __config = null;
        /// <summary>
        /// Unsaved-changes flag read by isUpdated and set by postUpdate; while true the title ends
        /// in " *" and exiting or reloading asks for confirmation.
        /// </summary>
        public bool _updateFlag = false;
        /// <summary>
        /// Timestamp format of backup filenames; contextMenuStripLoadBackup_Opening reads back
        /// exactly this many characters after the executable name and parses them with the same
        /// format, so a change here makes existing backup names unreadable.
        /// </summary>
        private static string __dateFormatAutoBackupFilename = "yyyyMMdd HHmmss";
        /// <summary>
        /// Renders an icon at a given size: a sized Icon copy is turned into a bitmap and copied
        /// into a new Bitmap of that size, so the result stays usable after the intermediates are
        /// disposed; used when replacing an image in imageListLV.
        /// </summary>
        private static Func<Icon, Size, Image> resizeIcon = (Icon icon, Size size) => {
            using (var sizedIcon = new Icon(icon, size))
            using (var bitmap = sizedIcon.ToBitmap()) {
                return new Bitmap(bitmap, size);
            }
        };
        /// <summary>
        /// True when the selection is one contiguous block. SelectedIndices is in ascending order,
        /// so 3,4,5 gives 5 - 3 + 1 = 3, equal to the count, while 3,5 gives 3 against a count of
        /// 2. It reads SelectedIndices[0], so callers first make sure something is selected.
        /// </summary>
        private Func<ListView, bool> isContinuousSelecting = (ListView lv) => {
            return (lv.SelectedIndices.Count == 1)
                    || (lv.SelectedIndices[lv.SelectedIndices.Count - 1] - lv.SelectedIndices[0] + 1 == lv.SelectedIndices.Count);
        };
        /// <summary>
        /// Listener attached to notifyIcon1; it is enabled only at the end of Form1_Shown, after
        /// settings have loaded.
        /// </summary>
        private NotifyIconListener _notifyIconListener;
        /// <summary>
        /// True when Ctrl or Shift was held during construction; the window is then shown at
        /// startup instead of starting hidden in the tray.
        /// </summary>
        private bool _isShowDialog;
        /// <summary>
        /// Set only by the exit menu item and the exit button; without it Form1_FormClosing cancels
        /// the close and just hides the window.
        /// </summary>
        private bool _exit;
        /// <summary>
        /// Created by the first timerMonitor_Tick call, which Form1_Shown makes directly, and
        /// restarted from each later tick's finally block.
        /// </summary>
        private System.Timers.Timer __timerMonitor;
        /// <summary>
        /// Row under the cursor when the list context menu opened, or -1; addCommandMenuItem_Click
        /// inserts the new command at that position.
        /// </summary>
        private int _addCommandIndex;

        #region drag & drop
        #region launch
        /// <summary>
        /// Shows InputDlg filled from command (empty when null) and returns a new Command built
        /// from the dialog's values, or null when cancelled; the callers dispose the returned
        /// object in their finally blocks.
        /// </summary>
        private Command showCommandInputDlg(Command command = null) {
            StatusBar();
            using (InputDlg dlg = new InputDlg(command)) {
                if (dlg.ShowDialog(this) == DialogResult.Cancel) {
                    StatusBar(global::Launcher.Resource1.MsgCanceled);
                    return null;
                }
                return new Command(dlg.command.fullpath, dlg.command.argument, dlg.command.directory, dlg.command.alias);
            }
        }

        /// <summary>
        /// The form itself accepts only file drops, shown with the copy cursor; every drag handler
        /// also forwards the event to DropTargetWrappaer.
        /// </summary>
        private void Form1_DragEnter(object sender, DragEventArgs e) {
            e.Effect = e.Data.GetDataPresent(DataFormats.FileDrop) ? DragDropEffects.Copy : DragDropEffects.None;
            DropTargetWrappaer.DragEnter(sender, e);
            DebugTime.debugPrintThreadId();
        }

        private void Form1_DragOver(object sender, DragEventArgs e) {
            DropTargetWrappaer.DragOver(sender, e);
        }

        private void Form1_DragLeave(object sender, EventArgs e) {
            DropTargetWrappaer.DragLeave(sender, e);
        }

        /// <summary>
        /// Files dropped on the form outside the list view are appended to the group shown in the
        /// list view (listViewCmd.Tag). filterDropFiles removes files the group already has; if
        /// none remain a red error is shown, and if only some were removed a note is shown after
        /// the update. The new rows are then selected while keeping the previous scroll position.
        /// </summary>
        private void Form1_DragDrop(object sender, DragEventArgs e) {
            DropTargetWrappaer.DragDrop(sender, e);
            if (e.Data.GetDataPresent(DataFormats.FileDrop) == false) {
                return;
            }
            var files = (string[])e.Data.GetData(DataFormats.FileDrop);
            if (files.Length <= 0) {
                return;
            }
            StatusBar();
            var group = listViewCmd.Tag as TreeNode;
            if (group == null) {
                return;
            }
            var groupinfo = group.Tag as GroupInfo;
            if (groupinfo == null) {
                return;
            }
            // Count before filtering, compared afterwards to tell whether any duplicates were
            // dropped.
            var orifcount = files.Length;
            files = groupinfo.filterDropFiles(files);
            if (files.Length <= 0) {
                StatusBar(global::Launcher.Resource1.ErrorDuplicateCommand, Color.Red);
                return;
            }
            var duplicated = (orifcount != files.Length);

            // The backup is written before the first command is added, so it holds the state from
            // before the drop.
            preUpdate(Operation.DropFile);
            // New commands are appended, so their rows start at the current item count;
            // entryCommand gets index -1 here.
            var index = listViewCmd.Items.Count;
            var oldidx = index;
            foreach (var file in files) {
                // A display name equal to the bare file name is stored as an empty alias.
                var displayname = PINVOKE.GetDisplayName(file);
                if (displayname == Path.GetFileName(file)) {
                    displayname = "";
                }
                // showupdate is false so the list is redrawn once after the loop instead of once
                // per file; only successful entries advance index.
                if (entryCommand(file, "", "", displayname, null, false, group)) {
                    index++;
                }
            }
            // Example: 4 existing rows and 2 accepted files give oldidx 4, index 6 and count 2, so
            // rows 4 and 5 are selected.
            var count = index - oldidx;
            if (count <= 0) {
                return;
            }
            // The top row is read before showlistViewCommand clears the list, so the scroll
            // position can be restored afterwards.
            var topindex = listViewCmd.getTopIndexLV(0);
            showlistViewCommand(group, -1);
            selectlistViewCommand(Enumerable.Range(oldidx, count).ToArray(), topindex);
            postUpdate(true, groupinfo);
            if (duplicated) {
                StatusBar(global::Launcher.Resource1.MsgDuplicateCommand);
            }
        }

        /// <summary>
        /// Starts an internal drag whose data is the SelectedListViewItemCollection itself; drop
        /// targets recognise it by that type.
        /// </summary>
        private void listViewCmd_ItemDrag(object sender, ItemDragEventArgs e) {
            listViewCmd.DoDragDrop(listViewCmd.SelectedItems, DragDropEffects.Copy | DragDropEffects.Move);
        }

        /// <summary>
        /// Files get Copy and an internal row drag gets Move; anything else is refused. The finally
        /// block forwards the event after the effect is chosen, also on the early returns.
        /// </summary>
        private void listViewCmd_DragEnter(object sender, DragEventArgs e) {
            try {
                e.Effect = DragDropEffects.None;
                if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                    e.Effect = DragDropEffects.Copy;
                    return;
                }
                if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection))) {
                    e.Effect = DragDropEffects.Move;
                    return;
                }
            } finally {
                DropTargetWrappaer.DragEnter(sender, e);
            }
        }

        /// <summary>
        /// Works out where a drop would land and shows it with the red insertion mark, then scrolls
        /// when the pointer is near the top or bottom edge. The mark's Index and AppearsAfterItem
        /// are what listViewCmd_DragDrop reads, so they carry the drop position between the two
        /// handlers.
        /// </summary>
        private void listViewCmd_DragOver(object sender, DragEventArgs e) {
            try {
                listViewCmd.InsertionMark.Color = Color.Red;
                Point pt = listViewCmd.PointToClient(new Point(e.X, e.Y));
                var lvi = listViewCmd.HitTest(pt);
                var index = lvi.Item == null ? -1 : listViewCmd.Items.IndexOf(lvi.Item);
                // The pointer is not on a row: above the first row targets row 0, below the last
                // row targets the last one, otherwise the row whose vertical span contains the
                // pointer.
                if ((index < 0) && (0 < listViewCmd.Items.Count)) {
                    if (pt.Y < listViewCmd.Items[0].Bounds.Top) {
                        index = 0;
                    } else if (listViewCmd.Items[listViewCmd.Items.Count - 1].Bounds.Bottom < pt.Y) {
                        index = listViewCmd.Items.Count - 1;
                    } else {
                        index = listViewCmd.Items.OfType<ListViewItem>().First(item => pt.Y.isInside(item.Bounds.Top, item.Bounds.Bottom)).Index;
                    }
                }
                // With an empty list the mark goes at 0, before the position; otherwise it is
                // after the row when the pointer is in the row's lower half, e.g. a row from y=40
                // to y=56 with the pointer at y=50 gives 40 + 8 = 48 < 50, so after.
                if (listViewCmd.Items.Count <= 0) {
                    index = 0;
                    listViewCmd.InsertionMark.AppearsAfterItem = false;
                } else if (0 <= index) {
                    var lvib = listViewCmd.Items[index].Bounds;
                    listViewCmd.InsertionMark.AppearsAfterItem = (lvib.Top + (lvib.Height / 2)) < pt.Y;
                }
                // For an internal move of a contiguous selection, a mark that would leave the
                // block where it is gets hidden (index -1): on a selected row, after the row just
                // before the block, or before the row just after it. Example: rows 3-5 selected
                // and the pointer in the lower half of row 2 gives 2 + 1 == 3, so the mark is
                // hidden.
                if (0 <= index && 0 < listViewCmd.SelectedIndices.Count) {
                    if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection))) {
                        if (isContinuousSelecting(listViewCmd)) {
                            if (listViewCmd.SelectedIndices.Contains(index)) {
                                index = -1;
                            } else if (listViewCmd.InsertionMark.AppearsAfterItem) {
                                if (index + 1 == listViewCmd.SelectedIndices[0]) {
                                    index = -1;
                                }
                            } else if (index - 1 == listViewCmd.SelectedIndices[listViewCmd.SelectedIndices.Count - 1]) {
                                index = -1;
                            }
                        }
                    }
                }
                listViewCmd.InsertionMark.Index = index;
                // Scrolling happens only when the vertical scrollbar is shown and at least
                // _delayTime has passed since the last scroll step.
                if (listViewCmd.isShowScrollbarV() && (DateTime.Now - _lastScrollTime) > _delayTime) {
                    // When no header rectangle is returned, the first row's bounds give the height
                    // of the top scroll band.
                    var hr = listViewCmd.getListViewHeaderRect();
                    if (hr.IsEmpty) {
                        hr = listViewCmd.Items[0].Bounds;
                    }
                    var topIndex = -1;
                    // Within the header height of the top, the row above the current top is made
                    // visible; within _scrollAreaHeight of the bottom, the row just past the
                    // visible page. Example: a 200 px client, 20 px header and 18 px rows give
                    // count 180 / 18 = 10, so with TopItem 5 row 15 is made visible.
                    if (pt.Y < (listViewCmd.ClientRectangle.Top + hr.Height)) {
                        topIndex = listViewCmd.TopItem.Index - 1;
                    } else if (pt.Y > listViewCmd.ClientRectangle.Bottom - _scrollAreaHeight) {
                        var itemHeight = listViewCmd.ClientRectangle.Height - hr.Height;
                        var count = itemHeight / listViewCmd.Items[0].Bounds.Height;
                        topIndex = listViewCmd.TopItem.Index + count;
                    }
                    // Targets outside the list, such as -1 above row 0 or past the last row, are
                    // ignored, and the timestamp is left unchanged.
                    if (topIndex.isInsideCollection(listViewCmd.Items)) {
                        listViewCmd.EnsureVisible(topIndex);
                        _lastScrollTime = DateTime.Now;
                    }
                }
            } finally {
                DropTargetWrappaer.DragOver(sender, e);
            }
        }
        /// <summary>
        /// Hides the insertion mark so a later drop does not reuse a stale position.
        /// </summary>
        private void listViewCmd_DragLeave(object sender, EventArgs e) {
            DropTargetWrappaer.DragLeave(sender, e);
            listViewCmd.InsertionMark.Index = -1;
        }

        /// <summary>
        /// Drops at the position the insertion mark last showed; with the mark hidden (-1) the drop
        /// does nothing. AppearsAfterItem turns the marked row into an insertion index one higher,
        /// e.g. after row 2 means insert at 3. Files are inserted there into the shown group, and
        /// an internal row drag reorders the dragged commands within the group.
        /// </summary>
        private void listViewCmd_DragDrop(object sender, DragEventArgs e) {
            StatusBar();
            DropTargetWrappaer.DragDrop(sender, e);
            int index = listViewCmd.InsertionMark.Index;
            if (index < 0) {
                return;
            }
            if (listViewCmd.InsertionMark.AppearsAfterItem) {
                index++;
            }
            // Cleared before the branches so the mark disappears whatever the outcome.
            listViewCmd.InsertionMark.Index = -1;
            var group = listViewCmd.Tag as TreeNode;
            if (group == null) {
                return;
            }
            var groupinfo = group.Tag as GroupInfo;
            if (groupinfo == null) {
                return;
            }
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                var files = (string[])e.Data.GetData(DataFormats.FileDrop);
                var orifcount = files.Length;

                files = groupinfo.filterDropFiles(files);
                if (files.Length <= 0) {
                    StatusBar(global::Launcher.Resource1.ErrorDuplicateCommand, Color.Red);
                    return;
                }
                var duplicated = (orifcount != files.Length);

                preUpdate(Operation.DropFile);
                var oldidx = index;
                foreach (var file in files) {
                    var displayname = PINVOKE.GetDisplayName(file);
                    if (displayname == Path.GetFileName(file)) {
                        displayname = "";
                    }
                    // Each accepted file takes the next index, so the dropped files keep their
                    // drop order.
                    if (entryCommand(file, "", "", displayname, null, false, group, index)) {
                        if (0 <= index) {
                            index++;
                        }
                    }
                }
                var count = index - oldidx;
                if (count <= 0) {
                    return;
                }
                var topidx = listViewCmd.getTopIndexLV(0);
                showlistViewCommand(group, -1);
                selectlistViewCommand(Enumerable.Range(oldidx, count).ToArray(), topidx);
                postUpdate(true, groupinfo);
                if (duplicated) {
                    StatusBar(global::Launcher.Resource1.MsgDuplicateCommand);
                }
            } else if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection))) {
                var list = (ListView.SelectedListViewItemCollection)e.Data.GetData(typeof(ListView.SelectedListViewItemCollection));
                if (list.Count == 0) {
                    return;
                }
                // Moving every row cannot change the order, so nothing is done.
                if (list.Count == listViewCmd.Items.Count) {
                    return;
                }
                preUpdate(Operation.DropCommand);
                // The destination is the first row at or after the insertion index that is not
                // being dragged; each dragged command is moved relative to it, and null means the
                // end of the group. Dragged rows are skipped because one of them can sit at the
                // insertion index itself.
                var dst = listViewCmd.Items.OfType<ListViewItem>().Skip(index).FirstOrDefault(lvi => !list.Contains(lvi)); // dropped command or null (to last)
                var dstCommand = (dst == null) ? null : (dst.Tag as Command);
                list.OfType<ListViewItem>().Where(lvi => (lvi != null) && (lvi.Tag is Command)).ToList().ForEach(lvi => groupinfo.moveCommand(lvi.Tag as Command, dstCommand));
                // The new position of the first dragged command anchors the reselection of
                // list.Count consecutive rows.
                index = groupinfo.find(list[0].Tag as Command);

                int count = list.Count;
                var topindex = listViewCmd.getTopIndexLV(0);
                showlistViewCommand(group, -1);
                selectlistViewCommand(Enumerable.Range(index, count).ToArray(), topindex);
                postUpdate(true, groupinfo);
            }
            GC.Collect();
        }

        /// <summary>
        /// KeyState bit 2 is the right mouse button; pressing it during the drag cancels the drag.
        /// </summary>
        private void listViewCmd_QueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
            if ((e.KeyState & 2) == 2) {
                e.Action = DragAction.Cancel;
                return;
            }
        }
        #endregion
        #region group
        /// <summary>
        /// The root group (Nodes[0]) cannot be dragged; any other node is selected and then dragged
        /// as the TreeNode object itself, which DragOver and DragDrop read back by type.
        /// </summary>
        private void treeViewGroup_ItemDrag(object sender, ItemDragEventArgs e) {
            if (e.Item == treeViewGroup.Nodes[0]) {
                StatusBar(global::Launcher.Resource1.ErrorRootGroup, Color.Red);
                return;
            }
            treeViewGroup.SelectedNode = (TreeNode)e.Item;
            treeViewGroup.DoDragDrop(e.Item, DragDropEffects.Copy | DragDropEffects.Move);
        }

        /// <summary>
        /// Resets the expand, highlight and scroll-timer state left from an earlier drag.
        /// </summary>
        private void treeViewGroup_DragEnter(object sender, DragEventArgs e) {
            e.Effect = DragDropEffects.None;
            DropTargetWrappaer.DragEnter(sender, e);
            initDropTreeView();
        }

        /// <summary>
        /// Maps a screen point to the group node under it. When that node is scrolled partly out of
        /// view, so that less than one root-row height of it is visible, the neighbouring visible
        /// node is chosen instead if that neighbour is visible by at least that height, so drops do
        /// not land on a row that can barely be seen. Returns null when no node spans the pointer's
        /// Y.
        /// </summary>
        private TreeNode getDestinationNode(Point pt) {
            var mousePosition = treeViewGroup.PointToClient(pt);
            var dstGroupNode = treeViewGroup.findTreeNode(tn => mousePosition.Y.isInside(tn.Bounds.Top, tn.Bounds.Bottom));
            if (dstGroupNode == null) {
                return null;
            }
            // The root row's height is the unit row height for all visibility checks below.
            var roothight = treeViewGroup.Nodes[0].Bounds.Height;

            // Without a scrollbar every row is fully visible, and a client area shorter than one
            // row cannot show a whole row, so in both cases the hit node is used as it is.
            if (treeViewGroup.isShowScrollbarV() == false) {
                return dstGroupNode;
            }
            if (treeViewGroup.ClientRectangle.Height < roothight) {
                return dstGroupNode;
            }
            if (dstGroupNode.Bounds.intersectHeight(treeViewGroup.ClientRectangle) >= roothight) {
                return dstGroupNode;
            }

            // A node cut off at the top gives way to the next visible node below it; one cut off
            // at the bottom gives way to the previous visible node above it.
            if (dstGroupNode.Bounds.Top < treeViewGroup.ClientRectangle.Top) {
                if (dstGroupNode.NextVisibleNode == null) {
                    return dstGroupNode;
                }
                if (dstGroupNode.NextVisibleNode.Bounds.intersectHeight(treeViewGroup.ClientRectangle) >= roothight) {
                    return dstGroupNode.NextVisibleNode;
                }
            } else {
                if (dstGroupNode.PrevVisibleNode == null) {
                    return dstGroupNode;
                }
                if (dstGroupNode.PrevVisibleNode.Bounds.intersectHeight(treeViewGroup.ClientRectangle) >= roothight) {
                    return dstGroupNode.PrevVisibleNode;
                }
            }
            return dstGroupNode;
        }

        /// <summary>
        /// Sets the allowed effect for the hovered group, then runs auto-scroll, delayed expand and
        /// highlighting. Dropping a group on itself is refused; group and command drags become Copy
        /// when KeyState bit 8 (Ctrl) is set and Move otherwise. File drops are not accepted here,
        /// so their effect stays None.
        /// </summary>
        private void treeViewGroup_DragOver(object sender, DragEventArgs e) {
            e.Effect = DragDropEffects.None;
            var dstGroupNode = getDestinationNode(new Point(e.X, e.Y));
            if (dstGroupNode == null) {
                DropTargetWrappaer.DragOver(sender, e);
                return;
            }
            try {
                if (e.Data.GetDataPresent(DataFormats.FileDrop) == false) {
                    if (e.Data.GetDataPresent(typeof(TreeNode))) {
                        var srcGroupNode = (TreeNode)e.Data.GetData(typeof(TreeNode));
                        // These early returns still run the finally block, so the target is
                        // highlighted and the event forwarded even when the drop is refused.
                        if (srcGroupNode == null) {
                            return;
                        }
                        if (dstGroupNode == srcGroupNode) {
                            return;
                        }
                        e.Effect = ((e.KeyState & 8) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;
                    } else if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection))) {
                        e.Effect = ((e.KeyState & 8) != 0) ? DragDropEffects.Copy : DragDropEffects.Move;
                    }
                }
                scrollDragOverOnTV(new Point(e.X, e.Y));
                expandDragOverOnTV(dstGroupNode);
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
            } finally {
                highlightDragOverOnTV(dstGroupNode);
                DropTargetWrappaer.DragOver(sender, e);
            }
        }
        private void initDropTreeView() {
            _expandGroupNode = null;
            _highlightGroupNode = null;
            _timerScrollTV = null;
            return;
        }
        /// <summary>
        /// Scrolls the tree one row while the pointer stays in the top or bottom band (one root row
        /// tall) until a DelayTimer created with 300 reports IsExpire. Leaving both bands discards
        /// the timer, so the wait starts over on re-entry. Returns true only when it scrolled.
        /// </summary>
        private bool scrollDragOverOnTV(Point pos) {
            if (treeViewGroup.isShowScrollbarV() == false) {
                return false;
            }
            var roothight = treeViewGroup.Nodes[0].Bounds.Height;
            var tooShort = treeViewGroup.ClientRectangle.Height < roothight;
            if (tooShort) {
                return false;
            }
            var pt = treeViewGroup.PointToClient(pos);
            // The top band is measured from client Y 0 and the bottom band up from
            // ClientRectangle.Bottom by one row height.
            var scrollUp = pt.Y < roothight;
            if (scrollUp) {
                if (_timerScrollTV == null) {
                    _timerScrollTV = new DelayTimer(300);
                }
            } else {
                if (pt.Y > treeViewGroup.ClientRectangle.Bottom - roothight) {
                    if (_timerScrollTV == null) {
                        _timerScrollTV = new DelayTimer(300);
                    }
                } else {
                    _timerScrollTV = null;
                }
            }
            if (_timerScrollTV == null) {
                return false;
            }
            if (_timerScrollTV.IsExpire() == false) {
                return false;
            }
            var node = treeViewGroup.findTreeNode(tn => pt.Y.isInside(tn.Bounds.Top, tn.Bounds.Bottom));
            if (node == null) {
                return false;
            }
            // Scrolling up makes the row above the hovered one visible and scrolling down the row
            // below; afterwards the timer is dropped so the next step waits again.
            node = (scrollUp == true) ? node.PrevVisibleNode : node.NextVisibleNode;
            if (node == null) {
                return false;
            }
            node.EnsureVisible();
            _timerScrollTV = null;
            return true;
        }
        /// <summary>
        /// Expands a collapsed group with children once the pointer has stayed on it until a
        /// DelayTimer created with 1000 reports IsExpire. Moving to another node restarts the
        /// timer; after expanding, the timer is cleared so the node is not expanded again while
        /// still hovered. Returns true only when it expanded.
        /// </summary>
        private bool expandDragOverOnTV(TreeNode dstGroupNode) {
            if (dstGroupNode.IsExpanded || (0 >= dstGroupNode.Nodes.Count)) {
                return false;
            }
            if (_expandGroupNode != dstGroupNode) {
                _timerExpandTV = new DelayTimer(1000);
                _expandGroupNode = dstGroupNode;
                return false;
            }
            if (_timerExpandTV == null) {
                return false;
            }
            if (_timerExpandTV.IsExpire() == false) {
                return false;
            }
            dstGroupNode.Expand();
            _timerExpandTV = null;
            return true;
        }
        /// <summary>
        /// Paints only the current target with the system highlight colors; all nodes are reset
        /// first by cancelHighlight, and the target is scrolled into view.
        /// </summary>
        private void highlightDragOverOnTV(TreeNode dstGroupNode) {
            if (dstGroupNode == null || dstGroupNode == _highlightGroupNode) {
                return;
            }
            cancelHighlight();
            dstGroupNode.BackColor = SystemColors.Highlight;
            dstGroupNode.ForeColor = SystemColors.HighlightText;
            dstGroupNode.EnsureVisible();
            _highlightGroupNode = dstGroupNode;
            return;
        }

        private void treeViewGroup_DragLeave(object sender, EventArgs e) {
            DropTargetWrappaer.DragLeave(sender, e);
            cancelHighlight();
        }

        /// <summary>
        /// Resets every node's colors to Color.Empty, so each node uses the tree view's own colors
        /// again, and forgets the highlighted node.
        /// </summary>
        private void cancelHighlight() {
            treeViewGroup.parseTreeNode(node => {
                node.BackColor = Color.Empty;
                node.ForeColor = Color.Empty;
            });
            _highlightGroupNode = null;
        }

        /// <summary>
        /// Replaces each GroupInfo in the cloned subtree with its own Clone, so the copy does not
        /// hold the same GroupInfo instances as the original. Descent stops at a node whose Tag is
        /// not a GroupInfo.
        /// </summary>
        private void deepCloneTreeNodeRecursive(TreeNode node) {
            if (node == null) {
                return;
            }
            var groupinfo = node.Tag as GroupInfo;
            if (groupinfo == null) {
                return;
            }
            node.Tag = groupinfo.Clone();
            foreach (TreeNode n in node.Nodes) {
                deepCloneTreeNodeRecursive(n);
            }
        }
        /// <summary>
        /// Returns a copy of node and its descendants with separate GroupInfo objects; used for
        /// Ctrl-drag copies of groups.
        /// </summary>
        private TreeNode deepCloneTreeNode(TreeNode node) {
            if (node == null) {
                return null;
            }
            var newnode = (TreeNode)node.Clone();
            deepCloneTreeNodeRecursive(newnode);
            return newnode;
        }

        /// <summary>
        /// Handles two payloads. A dragged group is moved, or copied with Ctrl, to become the first
        /// child of the target group; a dragged row selection is moved, or copied with Ctrl, into
        /// the target group's command list. Name clashes, moves into the group's own subtree and
        /// duplicate commands are refused with a red status message before any backup is written,
        /// and the finally block clears the highlight on every path.
        /// </summary>
        private void treeViewGroup_DragDrop(object sender, DragEventArgs e) {
            StatusBar();
            DropTargetWrappaer.DragDrop(sender, e);
            var dstGroupNode = getDestinationNode(new Point(e.X, e.Y));
            if (dstGroupNode == null) {
                return;
            }
            var dstGroupInfo = dstGroupNode.Tag as GroupInfo;
            if (dstGroupInfo == null) {
                return;
            }
            try {
                if (e.Data.GetDataPresent(typeof(TreeNode))) {
                    var srcGroupNode = e.Data.GetData(typeof(TreeNode)) as TreeNode;
                    if (srcGroupNode == null) {
                        return;
                    }
                    var srcGroupInfo = srcGroupNode.Tag as GroupInfo;
                    if (srcGroupInfo == null) {
                        return;
                    }
                    // Group names act as keys among siblings, so a target that already has a child
                    // of that name is refused; this check is skipped when dropping back onto the
                    // current parent.
                    if (dstGroupNode != srcGroupNode.Parent) {
                        if (0 <= dstGroupNode.Nodes.IndexOfKey(srcGroupNode.Name)) {
                            StatusBar(global::Launcher.Resource1.ErrorDuplicateGroup, Color.Red);
                            return;
                        }
                    }
                    // Without Ctrl (KeyState bit 8) the node is moved rather than copied.
                    if ((e.KeyState & 8) == 0) {
                        var srcParentNode = srcGroupNode.Parent;
                        if (srcParentNode == null) {
                            return;
                        }
                        // Dropping onto the parent when the node is already its first child would
                        // change nothing.
                        if (dstGroupNode == srcParentNode && srcGroupNode.Index <= 0) {
                            return;
                        }
                        // Walks up the target's ancestors: if the dragged node is one of them, the
                        // target lies inside the dragged subtree and the move is refused.
                        for (var p = dstGroupNode.Parent; p != null; p = p.Parent) {
                            if (p == srcGroupNode) {
                                StatusBar(global::Launcher.Resource1.ErrorMoveToSubGroup, Color.Red);
                                return;
                            }
                        }
                        preUpdate(Operation.DropGroup);
                        // The node leaves its old parent before Insert, since a TreeNode cannot be
                        // added while it still belongs to another collection.
                        srcParentNode.Nodes.Remove(srcGroupNode);
                    } else {
                        // A copy into the same parent would create a sibling with the same name.
                        if (dstGroupNode == srcGroupNode.Parent) {
                            StatusBar(global::Launcher.Resource1.ErrorDuplicateGroup, Color.Red);
                            return;
                        }
                        srcGroupNode = deepCloneTreeNode(srcGroupNode);
                        if (srcGroupNode == null) {
                            return;
                        }
                        preUpdate(Operation.DropGroup);
                    }
                    // Moved or copied groups become the first child of the target; postUpdate with
                    // null rebuilds the whole launch menu because the tree's shape changed.
                    dstGroupNode.Nodes.Insert(0, srcGroupNode);
                    treeViewGroup.SelectedNode = srcGroupNode;
                    cancelHighlight();
                    showlistViewCommand(srcGroupNode);
                    postUpdate(true, null);
                    return;
                }
                if (e.Data.GetDataPresent(typeof(ListView.SelectedListViewItemCollection))) {
                    var selgroup = listViewCmd.Tag as TreeNode;
                    if (selgroup == null) {
                        return;
                    }
                    // Rows dropped on the group they came from are refused as duplicates.
                    if (dstGroupNode == selgroup) {
                        StatusBar(global::Launcher.Resource1.ErrorDuplicateCommand, Color.Red);
                        return;
                    }
                    var selgroupInfo = selgroup.Tag as GroupInfo;
                    if (selgroupInfo == null) {
                        return;
                    }
                    var list = (ListView.SelectedListViewItemCollection)e.Data.GetData(typeof(ListView.SelectedListViewItemCollection));
                    // Every dragged row must hold a Command the target group does not already
                    // have; a single failure rejects the whole drop, so no partial transfer
                    // happens.
                    if (list.Cast<ListViewItem>().All(item2 => {
                        var command2 = item2.Tag as Command;
                        return (command2 != null) && (dstGroupInfo.find(command2) < 0);
                    }) == false) {
                        StatusBar(global::Launcher.Resource1.ErrorDuplicateCommand, Color.Red);
                        return;
                    }
                    preUpdate(Operation.DropCommand);
                    var changed = false;
                    foreach (ListViewItem lvi in list) {
                        var command = lvi.Tag as Command;
                        // With Ctrl a clone is added and the source group keeps its command;
                        // otherwise the Command object itself moves from the source list to the
                        // target list.
                        if ((e.KeyState & 8) != 0) {// ctrl
                            dstGroupInfo.commandList.Add(command.Clone());
                            continue;
                        }
                        selgroupInfo.commandList.Remove(command);
                        changed = true;
                        dstGroupInfo.commandList.Add(command);
                    }
                    // Only a move changes the source group, so only then are the list view and the
                    // source group's launch submenu refreshed; the target group is refreshed by
                    // postUpdate.
                    if (changed != false) {
                        var topidx = listViewCmd.getTopIndexLV(0);
                        showlistViewCommand(selgroup);
                        selectlistViewCommand(null, topidx);
                        UpdateLaunchMenu(selgroupInfo);
                    }
                    postUpdate(true, dstGroupInfo);
                    return;
                } else {
                    // Other payloads are only logged.
                    DropTargetWrappaer.DebugPrintFormats(e.Data);
                    return;
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                return;
            } finally {
                cancelHighlight();
                GC.Collect();
            }
        }
        /// <summary>
        /// Pressing the right mouse button during a group drag cancels it, as in the list view.
        /// </summary>
        private void treeViewGroup_QueryContinueDrag(object sender, QueryContinueDragEventArgs e) {
            if ((e.KeyState & 2) != 0) {
                e.Action = DragAction.Cancel;
            }
        }
        #endregion
        #endregion
        #region config & settings
        /// <summary>
        /// Writes window size, list column widths, the current culture name and the topmost state
        /// as UTF-8 XML to LauncherConfig.getSaveFilename, creating its folder when needed; called
        /// from Form1_FormClosing. Returns false after showing the error on any failure.
        /// </summary>
        private bool saveConfig() {
            StatusBar();
            try {
                var config = new LauncherConfig();
                config.size = this.Bounds.Size;
                // The loop assumes columnWidth has at least as many slots as the list has columns.
                Array.Clear(config.columnWidth, 0, config.columnWidth.Length);
                for (var i = 0; i < listViewCmd.Columns.Count; i++) {
                    config.columnWidth[i] = listViewCmd.Columns[i].Width;
                }
                config.language = System.Threading.Thread.CurrentThread.CurrentCulture.Name;
                config.topmost = checkBoxTopmost.Checked;
                var file = LauncherConfig.getSaveFilename();
                var dir = Path.GetDirectoryName(file);
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
                using (var sw = new StreamWriter(file, false, System.Text.Encoding.UTF8)) {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(LauncherConfig));
                    serializer.Serialize(sw, config);
                    sw.Close();
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when the file is missing or cannot be read; the reader detects the encoding
        /// from a byte-order mark. Called from the constructor before the window handle exists,
        /// when StatusBar shows nothing.
        /// </summary>
        private LauncherConfig loadConfig() {
            LauncherConfig config = null;
            try {
                var file = LauncherConfig.getSaveFilename();
                if (!File.Exists(file)) {
                    return null;
                }
                using (var sw = new StreamReader(file, true)) {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(LauncherConfig));
                    config = (LauncherConfig)serializer.Deserialize(sw);
                    sw.Close();
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                return null;
            }
            return config;
        }

        /// <summary>
        /// Two-phase setup, called twice by the constructor. With true, before InitializeComponent,
        /// it loads the config, lists the available cultures and sets the thread culture so the
        /// form's localized resources load in the saved language. With false, after
        /// InitializeComponent, it restores size, column widths and topmost, fills the language box
        /// and selects the entry matching the current culture.
        /// </summary>
        private void SetConfig(bool BeforeInitializeComponent) {
            if (BeforeInitializeComponent) {
                __config = loadConfig();
                DetectValidLang();
                if (__config == null) {
                    return;
                }
                System.Globalization.CultureInfo ci = System.Globalization.CultureInfo.InvariantCulture;
                // An empty or unknown language name leaves the invariant culture, which selects
                // the default resources.
                if (!__config.language.IsNullOrWhiteSpace()) {
                    try {
                        ci = System.Globalization.CultureInfo.GetCultureInfo(__config.language);
                    } catch (Exception ex) {
                        ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                    }
                }
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
                System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
                return;
            } else {
                checkBoxTopmost.Checked = this.TopMost;
                if (__config != null) {
                    var bounds = this.Bounds;
                    // A saved dimension is used only when it differs and is at least the form's
                    // minimum, so a zero or corrupt size cannot shrink the window below it.
                    if (__config.size.Width != bounds.Width) {
                        if (__config.size.Width >= this.MinimumSize.Width) {
                            bounds.Width = __config.size.Width;
                        }
                    }
                    if (__config.size.Height != bounds.Height) {
                        if (__config.size.Height >= this.MinimumSize.Height) {
                            bounds.Height = __config.size.Height;
                        }
                    }
                    this.Bounds = bounds;
                    for (var i = 0; i < listViewCmd.Columns.Count; i++) {
                        // Saved widths of zero or less are ignored, keeping the width the form
                        // starts with.
                        if (__config.columnWidth != null && __config.columnWidth[i] > 0) {
                            listViewCmd.Columns[i].Width = __config.columnWidth[i];
                        }
                    }
                    checkBoxTopmost.Checked = __config.topmost;
                }
                SetComboBoxLang();
                var ci = comboBoxLang.Tag as List<System.Globalization.CultureInfo>;
                comboBoxLang.SelectedIndex = 0;
                var cu = System.Threading.Thread.CurrentThread.CurrentCulture;
                // Matches the current culture by exact name; failing that, a specific culture such
                // as "ja-JP" falls back to its first two letters, "ja". When nothing matches,
                // index 0, the invariant culture, stays selected.
                if (cu != System.Globalization.CultureInfo.InvariantCulture) {
                    var idx = ci.FindIndex(cu2 => (cu2.Name == cu.Name));
                    if (idx < 0 && !cu.IsNeutralCulture && 2 < cu.Name.Length) {
                        var neutralName = cu.Name.Substring(0, 2);
                        idx = ci.FindIndex(cu2 => (cu2.Name == neutralName));
                    }
                    if (0 <= idx) {
                        comboBoxLang.SelectedIndex = idx;
                    }
                }
                // The thread culture is set to the selected list entry so later resource lookups
                // agree with the combo box.
                System.Threading.Thread.CurrentThread.CurrentCulture = ci[comboBoxLang.SelectedIndex];
                System.Threading.Thread.CurrentThread.CurrentUICulture = ci[comboBoxLang.SelectedIndex];
            }
        }

        /// <summary>
        /// Cultures offered in the language box; index 0 is the invariant culture, added first by
        /// DetectValidLang.
        /// </summary>
        private List<System.Globalization.CultureInfo> __cultureList = new List<System.Globalization.CultureInfo>();

        /// <summary>
        /// Builds __cultureList from satellite resource assemblies beside the executable: each
        /// "&lt;exe name&gt;.resources.dll" found in a direct subfolder whose name is a known
        /// culture name (compared case-insensitively) adds that culture. If scanning the folder
        /// tree throws, only the "ja" and "ja-JP" subfolders are checked.
        /// </summary>
        private void DetectValidLang() {
            __cultureList.Clear();
            __cultureList.Add(System.Globalization.CultureInfo.InvariantCulture);

            var dir = Path.GetDirectoryName(Application.ExecutablePath);
            if (dir.IsNullOrWhiteSpace()) {
                return;
            }
            var filename = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".resources.dll";
            var files = new List<string>();
            try {
                files = Directory.GetFiles(dir, filename, SearchOption.AllDirectories).ToList();
            } catch(Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                var file = Path.Combine(dir, "ja", filename);
                if ( File.Exists(file) ) {
                    files.Add(file);
                }
                file = Path.Combine(dir, "ja-JP", filename);
                if (File.Exists(file)) {
                    files.Add(file);
                }
            }
            var cultureNames = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.AllCultures).OfType<System.Globalization.CultureInfo>().Select(cul => cul.Name.ToLower()).ToList();
            foreach (var fn in files) {
                var cultureDir = Path.GetDirectoryName(fn);
                if (cultureDir.IsNullOrWhiteSpace()) {
                    continue;
                }
                // Only direct subfolders of the executable's folder count; deeper matches are
                // skipped.
                if (dir != Path.GetDirectoryName(cultureDir)) {
                    continue;
                }
                var cultureName = Path.GetFileName(cultureDir);
                if (cultureName.IsNullOrWhiteSpace()) {
                    continue;
                }
                if (!cultureNames.Contains(cultureName.ToLower())) {
                    continue;
                }
                try {
                    var cu = System.Globalization.CultureInfo.GetCultureInfo(cultureName);
                    if (cu == null) {
                        continue;
                    }
                    __cultureList.Add(cu);
                } catch (Exception ex) {
                    ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                }
            }

            return;
        }

        /// <summary>
        /// Fills the box in __cultureList order so SelectedIndex indexes that list directly, and
        /// keeps the list in Tag for SetConfig and SelectLanguage.
        /// </summary>
        private void SetComboBoxLang() {
            comboBoxLang.Items.Clear();
            foreach (var item in __cultureList) {
                if (item == System.Globalization.CultureInfo.InvariantCulture) {
                    comboBoxLang.Items.Add("English(Default)");
                } else {
                    comboBoxLang.Items.Add(item.EnglishName);
                }
            }
            adjustComboBoxWidth(comboBoxLang);
            comboBoxLang.Tag = __cultureList;
        }

        /// <summary>
        /// Sizes the box to its widest item as measured in its font, plus a scrollbar width and 5
        /// pixels, and makes the drop-down just as wide; an empty box is left alone.
        /// </summary>
        private static void adjustComboBoxWidth(ComboBox cb) {
            if (cb.Items.Count <= 0) {
                return;
            }
            using (var gr = cb.CreateGraphics()) {
                var maxsize = cb.Items.OfType<string>().Max(item => gr.MeasureString(item.ToString(), cb.Font).Width);
                if (maxsize <= 0) {
                    return;
                }
                cb.Width = (int)maxsize + SystemInformation.VerticalScrollBarWidth + 5;
                cb.DropDownWidth = cb.Width;
            }
        }

        /// <summary>
        /// Saves the group tree to the main settings file; on success postUpdate(false) clears the
        /// unsaved flag and rebuilds the launch menu. The result lets Form1_FormClosing cancel the
        /// exit when saving fails.
        /// </summary>
        private bool SaveSettings() {
            ExtensionMethods.MyExtensions.debugLogging("SaveSettings start");
            StatusBar();
            var ret = saveInfo(LauncherSerializeInfo.getSaveFilename());
            if (ret) {
                StatusBar(global::Launcher.Resource1.MsgSaved);
                postUpdate(false);
            }
            ExtensionMethods.MyExtensions.debugLogging("SaveSettings end");
            return ret;
        }
        /// <summary>
        /// Flattens the tree into a LauncherSerializeInfo and writes it as UTF-8 XML, creating the
        /// folder when needed; used for the main file and for every auto-backup. Returns false
        /// after showing the error on failure.
        /// </summary>
        private bool saveInfo(string file) {
            try {
                var info = new LauncherSerializeInfo();
                saveSerializeInfoRecursive(treeViewGroup.Nodes, "", ref info);
                var dir = Path.GetDirectoryName(file);
                if (!Directory.Exists(dir)) {
                    Directory.CreateDirectory(dir);
                }
                using (var sw = new StreamWriter(file, false, System.Text.Encoding.UTF8)) {
                    var serializer = new System.Xml.Serialization.XmlSerializer(typeof(LauncherSerializeInfo));
                    serializer.Serialize(sw, info);
                    sw.Close();
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Depth-first walk: each group's path is rebuilt from its parent's path and its node Text
        /// and written into the live GroupInfo before the group is added, so parents come before
        /// children in the list. Every node's Tag must be a GroupInfo.
        /// </summary>
        private void saveSerializeInfoRecursive(TreeNodeCollection tnc, string groupKey, ref LauncherSerializeInfo info) {
            foreach (TreeNode child in tnc) {
                var childGroup = child.Tag as GroupInfo;
                childGroup.groupPath = GroupInfo.joinGroupPath(groupKey, child.Text);

                info.list.Add(childGroup);

                saveSerializeInfoRecursive(child.Nodes, childGroup.groupPath, ref info);
            }
        }
        /// <summary>
        /// Reads a LauncherSerializeInfo from file, timing the read for the debug log; returns null
        /// after showing the error when reading or parsing fails.
        /// </summary>
        private LauncherSerializeInfo loadInfo(string file) {
            ExtensionMethods.MyExtensions.debugLogging("loadInfo start");
            using (var debugTime = new DebugTime()) {
                LauncherSerializeInfo info = null;
                try {
                    using (var sr = new StreamReader(file, true)) {
                        var serializer = new System.Xml.Serialization.XmlSerializer(typeof(LauncherSerializeInfo));
                        info = (LauncherSerializeInfo)serializer.Deserialize(sr);
                        sr.Close();
                    }
                } catch (Exception ex) {
                    ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                    StatusBar(ex.Message, Color.Red);
                    return null;
                }
                ExtensionMethods.MyExtensions.debugLogging("loadInfo end " + debugTime.getTimeSpan() + "[msec]");
                return info;
            }
        }

        /// <summary>
        /// Walks or creates the node chain for a group path, matching each segment against node
        /// keys (Name), and returns the last node. The first segment is looked up among the
        /// top-level nodes, so stored paths begin with the root's name, and existing segments are
        /// reused, so a parent entry followed by its child builds a single branch. Returns null for
        /// a path with no segments.
        /// </summary>
        private TreeNode createGroup(string groupPath) {
            var groupNames = GroupInfo.splitGroupPath(groupPath);
            if (groupNames.Length <= 0) {
                return null;
            }
            TreeNode node = null;
            TreeNodeCollection curNodes = treeViewGroup.Nodes;
            foreach (var name in groupNames) {
                var index = curNodes.IndexOfKey(name);
                if (0 <= index) {
                    node = curNodes[index];
                } else {
                    node = curNodes.Add(name, name, "group.ico", "group.ico");
                }
                curNodes = node.Nodes;
            }
            return node;
        }
        /// <summary>
        /// True when the root has no child groups and no commands; Form1_Shown then opens the
        /// settings window.
        /// </summary>
        private bool IsEmptySettings() {
            if (this.treeViewGroup.Nodes == null) {
                return true;
            }
            if (treeViewGroup.Nodes.Count <= 0) {
                return true;
            }
            if (treeViewGroup.Nodes[0].Nodes == null) {
                return true;
            }
            if (0 < treeViewGroup.Nodes[0].Nodes.Count) {
                return false;
            }
            if (treeViewGroup.Nodes[0].Tag == null) {
                return true;
            }
            var groupinfo = treeViewGroup.Nodes[0].Tag as GroupInfo;
            if (groupinfo == null) {
                return true;
            }
            return !(0 < groupinfo.commandList.Count);
        }

        /// <summary>
        /// Replaces the tree with the contents of file, or of the main settings file when file is
        /// blank. Loading the main file over unsaved edits asks first; a backup load does not ask
        /// and leaves the tree marked unsaved, while loading the main file clears the flag. Child
        /// groups and list rows are cleared before reading, so a failed read leaves them removed.
        /// </summary>
        private void LoadSettings(string file = "") {
            Command.__totalTimeGetIcon = 0;
            try {
                using (new DebugTime()) {
                    StatusBar("Loading settings...");

                    var isBackupFile = !file.IsNullOrWhiteSpace();
                    if (!isBackupFile && isUpdated()) {
                        var res = MessageBox.Show(this, global::Launcher.Resource1.MsgDiscardConfirm, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + global::Launcher.Resource1.MsgBoxConfirm, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
                        if (res == DialogResult.Cancel) {
                            StatusBar(global::Launcher.Resource1.MsgCanceled);
                            return;
                        }
                    }

                    if (!isBackupFile) {
                        file = LauncherSerializeInfo.getSaveFilename();
                    }
                    treeViewGroup.Nodes[0].Nodes.Clear();
                    listViewCmd.Items.Clear();

                    var info = loadInfo(file);
                    if (info == null) {
                        return;
                    }
                    using (var debugTime = new DebugTime("load group")) {
                        foreach (var serializeGroup in info.list) {
                            if (serializeGroup.groupPath.IsNullOrEmpty()) {
                                continue;
                            }
                            // A stored path starting with '/' has its '/' characters replaced by
                            // "(Root)" before the group is created.
                            if (serializeGroup.groupPath[0] == '/') {
                                serializeGroup.groupPath = serializeGroup.groupPath.Replace("/", "(Root)");
                            }
                            var node = createGroup(serializeGroup.groupPath);
                            if (node == null) {
                                continue;
                            }
                            // Commands are built in parallel into a dictionary keyed by
                            // getUniqueKey under a lock, then added to the group one by one in the
                            // stored order by looking each key up again, which relies on the
                            // instance key matching the static key made from the same path and
                            // argument. Two stored commands with the same key make cache.Add
                            // throw, and the load ends in the outer catch.
                            var cache = new Dictionary<string, Command>();
                            System.Threading.Tasks.Parallel.ForEach(serializeGroup.commandList, command => {
                                var cmd = new Command(command.fullpath, command.argument, command.directory, command.alias);
                                lock (((System.Collections.ICollection)cache).SyncRoot) {
                                    cache.Add(cmd.getUniqueKey(), cmd);
                                }
                            });
                            var groupinfoNew = new GroupInfo();
                            serializeGroup.commandList.ForEach(command => {
                                groupinfoNew.commandList.Add(cache[Command.getUniqueKey(command.fullpath, command.argument)]);
                            });
                            // Setting Tag replaces any GroupInfo the node had, including the
                            // root's when the file has an entry for the root.
                            node.Tag = groupinfoNew;
                        }
                    }
                    using (var debugTime = new DebugTime("load other")) {
                        // After loading, the root is selected and expanded and its commands
                        // listed; postUpdate then rebuilds the whole launch menu.
                        treeViewGroup.SelectedNode = treeViewGroup.Nodes[0];
                        treeViewGroup.SelectedNode.Expand();
                        showlistViewCommand(treeViewGroup.Nodes[0], -1);
                        info.Dispose();
                        StatusBar(global::Launcher.Resource1.MsgLoaded);
                        GC.Collect();
                        postUpdate(isBackupFile);
                    }
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
            }
            return;
        }

        /// <summary>
        /// Turns an operation into its localized label through the resource "Ope" + member name,
        /// e.g. DropFile looks up "OpeDropFile". Returns "" when the name is blank or the resource
        /// is missing or blank, and the backup menu skips such files.
        /// </summary>
        public static string getOperation(Operation op) {
            var opstr = Enum.GetName(typeof(Operation), op);
            return getOperation(opstr);
        }
        public static string getOperation(string operation) {
            if (operation.IsNullOrWhiteSpace()) {
                return "";
            }
            var opstr = global::Launcher.Resource1.ResourceManager.GetString("Ope" + operation);
            if (opstr.IsNullOrWhiteSpace()) {
                return "";
            }
            return opstr;
        }
        #endregion
        #region update flag
        private bool isUpdated() {
            return _updateFlag;
        }
        /// <summary>
        /// Writes a backup of the current tree tagged with op before a change is made; its result
        /// is ignored, so a failed backup does not stop the edit.
        /// </summary>
        private void preUpdate(Operation op) {
            autoBackup(op);
        }
        /// <summary>
        /// Records whether unsaved changes exist, refreshes the form and tray titles, and updates
        /// the launch menu: only the submenu of groupinfo, or a full rebuild when it is null.
        /// </summary>
        private void postUpdate(bool flag, GroupInfo groupinfo = null) {
            _updateFlag = flag;
            notifyIcon1.Text = this.Text = getFormTittle();
            UpdateLaunchMenu(groupinfo);
        }
        #endregion
        #region backup
        /// <summary>
        /// The backup root is a "backup" folder beside the executable, returned with a trailing
        /// separator so StartsWith and Substring in the backup menu split cleanly after it.
        /// </summary>
        private static string getAutoBackupFolder() {
            var path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.ExecutablePath), "backup");
            if (path.EndsWith(Path.DirectorySeparatorChar.ToString()) == false) {
                path += Path.DirectorySeparatorChar;
            }
            return path;
        }

        /// <summary>
        /// Builds backup, year folder, month folder, then "&lt;exe name&gt;
        /// &lt;timestamp&gt;.&lt;operation&gt;.xml" from the current time. The operation sits
        /// between two dots so it reads back as the extension of the name without ".xml". Two
        /// backups of the same operation within one second get the same name, and the later one
        /// overwrites the earlier.
        /// </summary>
        private static string getAutoBackupFilename(Operation op = Operation.Save) {
            string[] path = {
                getAutoBackupFolder(),
                DateTime.Now.ToString("yyyy"),
                DateTime.Now.ToString("MM"),
                Path.GetFileNameWithoutExtension(Application.ExecutablePath) + " " + DateTime.Now.ToString(__dateFormatAutoBackupFilename) + "." + ((op != Operation.Save) ? op.ToString() : "") + ".xml", };
            return Path.Combine(path);
        }
        /// <summary>
        /// Matches every backup name; folder depth, timestamp and operation are checked separately
        /// by the menu builder.
        /// </summary>
        private static string getAutoBackupFilenameSearchPattern() {
            var filename = Path.GetFileNameWithoutExtension(Application.ExecutablePath) + " *.xml";
            return filename;
        }

        /// <summary>
        /// Deletes the whole backup folder tree; called on exit, so backups last for one session
        /// only. Failures are only logged.
        /// </summary>
        private void deleteAutoBackup() {
            try {
                using (new DebugTime()) {
                    var folder = getAutoBackupFolder();
                    if (Directory.Exists(folder)) {
                        Directory.Delete(folder, true);
                    }
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
            }
        }

        private bool autoBackup(Operation op) {
            var filename = getAutoBackupFilename(op);
            return saveInfo(filename);
        }
        /// <summary>
        /// Rebuilds the backup menu from disk each time it opens, newest first, keeping only items
        /// tagged with a string (the title). A file is listed only if it sits exactly two folder
        /// levels below the backup root, ends in .xml, has a parsable timestamp right after the
        /// executable name and a space, and names an operation with a localized label. Each item's
        /// Tag is a Command whose fullpath is the backup file. With no folder or no files, the menu
        /// is cancelled and an error shown.
        /// </summary>
        private void contextMenuStripLoadBackup_Opening(object sender, CancelEventArgs e) {
            try {
                StatusBar();
                // A backup name for the Save operation has an empty operation segment, so its
                // length is the shortest a listed backup path can have; shorter paths are skipped
                // before the substring steps below.
                var currentfile = getAutoBackupFilename();
                var currentFilenameLen = currentfile.Length;
                var folder = getAutoBackupFolder();
                if (!Directory.Exists(folder)) {
                    throw new Exception(global::Launcher.Resource1.ErrorAutoBackupNotFound);
                }
                var files = Directory.GetFiles(folder, getAutoBackupFilenameSearchPattern(), SearchOption.AllDirectories).ToList();
                if (files.Count <= 0) {
                    throw new Exception(global::Launcher.Resource1.ErrorAutoBackupNotFound);
                }
                // Paths share a prefix followed by year and month folders and a sortable
                // timestamp, so sorting and reversing puts the newest first.
                files.Sort();
                files.Reverse();
                contextMenuStripLoadBackup.Items.removeAll<ToolStripItem>(item => !(item.Tag is string));
                GC.Collect();

                foreach (var file in files) {
                    if (file.Length < currentFilenameLen) {
                        continue;
                    }
                    if (!file.StartsWith(folder)) {
                        continue;
                    }
                    if (!(Path.GetExtension(file) == ".xml")) {
                        continue;
                    }
                    var dirname = file.Substring(folder.Length);
                    var strs = dirname.Split(Path.DirectorySeparatorChar);
                    // The relative path must have three parts: year folder, month folder and file
                    // name.
                    if (strs.Length != 3) {
                        continue;
                    }
                    var dateA = Path.GetFileNameWithoutExtension(file);
                    // Takes exactly the timestamp format's length of characters after the
                    // executable name and one space.
                    dateA = dateA.Substring(Path.GetFileNameWithoutExtension(Application.ExecutablePath).Length + 1, __dateFormatAutoBackupFilename.Length);
                    if (dateA.IsNullOrWhiteSpace()) {
                        continue;
                    }
                    DateTime date;
                    if (!DateTime.TryParseExact(dateA, __dateFormatAutoBackupFilename, null, System.Globalization.DateTimeStyles.None, out date)) {
                        continue;
                    }
                    // The parsed time is shown in the current culture's general format.
                    var sdate = date.ToString("G");
                    var basename = Path.GetFileNameWithoutExtension(file);
                    // For "<exe name> <timestamp>.<operation>", the extension of the name without
                    // ".xml" is ".<operation>", which is trimmed to the operation name.
                    var opparam = Path.GetExtension(basename).Trim('.');
                    var op = getOperation(opparam);
                    if (op.IsNullOrWhiteSpace()) {
                        continue;
                    }
                    var menuname = op + " " + sdate;
                    // Items whose caption is already in the menu are skipped, so each caption
                    // appears once.
                    if (contextMenuStripLoadBackup.Items.ContainsKey(menuname)) {
                        continue;
                    }
                    var item = new ToolStripMenuItem(menuname, Launcher.Resource1.ImageData, contextMenuStripLoadBackup_Click);
                    item.Name = menuname;
                    item.Tag = new Command(file, "", "", "", System.Drawing.SystemIcons.Error);
                    contextMenuStripLoadBackup.Items.Add(item);
                    continue;
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                e.Cancel = true;
                return;
            }
        }

        /// <summary>
        /// Loads the backup whose path is in the item's Command; LoadSettings then leaves the tree
        /// marked unsaved.
        /// </summary>
        private void contextMenuStripLoadBackup_Click(object sender, EventArgs e) {
            var item = sender as ToolStripMenuItem;
            if (item == null) {
                return;
            }
            if (item.Tag == null) {
                return;
            }
            var command = item.Tag as Command;
            if (command == null) {
                return;
            }
            if (command.fullpath.IsNullOrWhiteSpace()) {
                return;
            }
            LoadSettings(command.fullpath);
            return;
        }
        #endregion

        #region Windows Form デザイナーで生成されたコード

        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合 true、破棄されない場合は false です。</param>
        protected override void Dispose(bool disposing) {
            // Disposes the components container, which owns the notify icon, the four context
            // menus, the tooltip and both image lists created with it.
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStripMain = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tittleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparatorAfter = new System.Windows.Forms.ToolStripSeparator();
            this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.buttonHide = new System.Windows.Forms.Button();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripStatusLabel1 = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolStripStatusLabelDebug = new System.Windows.Forms.ToolStripStatusLabel();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.buttonExit = new System.Windows.Forms.Button();
            this.checkBoxTopmost = new System.Windows.Forms.CheckBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.comboBoxLang = new System.Windows.Forms.ComboBox();
            this.buttonLoadBackup = new System.Windows.Forms.Button();
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.contextMenuStripLoadBackup = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.label2 = new System.Windows.Forms.Label();
            this.treeViewGroup = new System.Windows.Forms.TreeView();
            this.contextMenuStripTV = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.addGroupToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editGroupEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteGrroupRToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.expandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListTV = new System.Windows.Forms.ImageList(this.components);
            this.listViewCmd = new System.Windows.Forms.ListView();
            this.columnHeaderName = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderArgument = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderFullPath = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStripLV = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem3 = new System.Windows.Forms.ToolStripMenuItem();
            this.addItemAToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editItemEToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteItemToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.invokeCommandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.explorerToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyPathToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyArgToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.topToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.bottomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.selectAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.invertSelectionToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.imageListLV = new System.Windows.Forms.ImageList(this.components);
            this.label4 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.comboBox2 = new System.Windows.Forms.ComboBox();
            this.buttonTest = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.labelSelectingGroup = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.toolStripSeparatorBefore = new System.Windows.Forms.ToolStripSeparator();
            this.contextMenuStripMain.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.contextMenuStripLoadBackup.SuspendLayout();
            this.contextMenuStripTV.SuspendLayout();
            this.contextMenuStripLV.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStripMain;
            this.notifyIcon1.Click += new System.EventHandler(this.notifyIcon1_Click);
            this.notifyIcon1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseClick);
            this.notifyIcon1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.notifyIcon1_MouseDoubleClick);
            // 
            // contextMenuStripMain
            // 
            this.contextMenuStripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tittleToolStripMenuItem,
            this.toolStripSeparatorAfter,
            this.settingsToolStripMenuItem,
            this.exitToolStripMenuItem});
            this.contextMenuStripMain.Name = "contextMenuStripMainBase";
            resources.ApplyResources(this.contextMenuStripMain, "contextMenuStripMain");
            this.contextMenuStripMain.Closing += new System.Windows.Forms.ToolStripDropDownClosingEventHandler(this.contextMenuStripMain_Closing);
            this.contextMenuStripMain.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripMain_Opening);
            this.contextMenuStripMain.Opened += new System.EventHandler(this.contextMenuStripMain_Opened);
            this.contextMenuStripMain.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenuStripMain_ItemClicked);
            // 
            // tittleToolStripMenuItem
            // 
            resources.ApplyResources(this.tittleToolStripMenuItem, "tittleToolStripMenuItem");
            this.tittleToolStripMenuItem.Image = global::Launcher.Resource1.ImageLauncher;
            this.tittleToolStripMenuItem.Name = "tittleToolStripMenuItem";
            this.tittleToolStripMenuItem.Tag = "Tittle";
            // 
            // toolStripSeparatorAfter
            // 
            this.toolStripSeparatorAfter.Name = "toolStripSeparatorAfter";
            resources.ApplyResources(this.toolStripSeparatorAfter, "toolStripSeparatorAfter");
            this.toolStripSeparatorAfter.Tag = "After";
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.Image = global::Launcher.Resource1.ImageSettings;
            this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
            resources.ApplyResources(this.settingsToolStripMenuItem, "settingsToolStripMenuItem");
            this.settingsToolStripMenuItem.Tag = "After";
            this.settingsToolStripMenuItem.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Image = global::Launcher.Resource1.ImageClose;
            this.exitToolStripMenuItem.Name = "exitToolStripMenuItem";
            resources.ApplyResources(this.exitToolStripMenuItem, "exitToolStripMenuItem");
            this.exitToolStripMenuItem.Tag = "After";
            this.exitToolStripMenuItem.Click += new System.EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // buttonHide
            // 
            resources.ApplyResources(this.buttonHide, "buttonHide");
            this.buttonHide.Name = "buttonHide";
            this.toolTip1.SetToolTip(this.buttonHide, resources.GetString("buttonHide.ToolTip"));
            this.buttonHide.UseVisualStyleBackColor = true;
            this.buttonHide.Click += new System.EventHandler(this.buttonHide_Click);
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripStatusLabel1,
            this.toolStripStatusLabelDebug});
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.ShowItemToolTips = true;
            // 
            // toolStripStatusLabel1
            // 
            this.toolStripStatusLabel1.Name = "toolStripStatusLabel1";
            resources.ApplyResources(this.toolStripStatusLabel1, "toolStripStatusLabel1");
            this.toolStripStatusLabel1.Spring = true;
            // 
            // toolStripStatusLabelDebug
            // 
            this.toolStripStatusLabelDebug.Name = "toolStripStatusLabelDebug";
            resources.ApplyResources(this.toolStripStatusLabelDebug, "toolStripStatusLabelDebug");
            // 
            // toolTip1
            // 
            this.toolTip1.AutoPopDelay = 5000;
            this.toolTip1.InitialDelay = 500;
            this.toolTip1.ReshowDelay = 100;
            this.toolTip1.ShowAlways = true;
            // 
            // buttonExit
            // 
            resources.ApplyResources(this.buttonExit, "buttonExit");
            this.buttonExit.Name = "buttonExit";
            this.toolTip1.SetToolTip(this.buttonExit, resources.GetString("buttonExit.ToolTip"));
            this.buttonExit.UseVisualStyleBackColor = true;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // checkBoxTopmost
            // 
            resources.ApplyResources(this.checkBoxTopmost, "checkBoxTopmost");
            this.checkBoxTopmost.Name = "checkBoxTopmost";
            this.toolTip1.SetToolTip(this.checkBoxTopmost, resources.GetString("checkBoxTopmost.ToolTip"));
            this.checkBoxTopmost.UseVisualStyleBackColor = true;
            this.checkBoxTopmost.CheckedChanged += new System.EventHandler(this.checkBoxTopmost_CheckedChanged);
            // 
            // buttonSave
            // 
            resources.ApplyResources(this.buttonSave, "buttonSave");
            this.buttonSave.Name = "buttonSave";
            this.toolTip1.SetToolTip(this.buttonSave, resources.GetString("buttonSave.ToolTip"));
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonLoad
            // 
            resources.ApplyResources(this.buttonLoad, "buttonLoad");
            this.buttonLoad.Name = "buttonLoad";
            this.toolTip1.SetToolTip(this.buttonLoad, resources.GetString("buttonLoad.ToolTip"));
            this.buttonLoad.UseVisualStyleBackColor = true;
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // comboBoxLang
            // 
            this.comboBoxLang.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLang.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLang, "comboBoxLang");
            this.comboBoxLang.Name = "comboBoxLang";
            this.toolTip1.SetToolTip(this.comboBoxLang, resources.GetString("comboBoxLang.ToolTip"));
            this.comboBoxLang.SelectedIndexChanged += new System.EventHandler(this.comboBoxLang_SelectedIndexChanged);
            // 
            // buttonLoadBackup
            // 
            resources.ApplyResources(this.buttonLoadBackup, "buttonLoadBackup");
            this.buttonLoadBackup.Name = "buttonLoadBackup";
            this.toolTip1.SetToolTip(this.buttonLoadBackup, resources.GetString("buttonLoadBackup.ToolTip"));
            this.buttonLoadBackup.UseVisualStyleBackColor = true;
            this.buttonLoadBackup.Click += new System.EventHandler(this.buttonLoadBackup_Click);
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoEllipsis = true;
            resources.ApplyResources(this.linkLabel1, "linkLabel1");
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.TabStop = true;
            this.toolTip1.SetToolTip(this.linkLabel1, resources.GetString("linkLabel1.ToolTip"));
            this.linkLabel1.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // contextMenuStripLoadBackup
            // 
            this.contextMenuStripLoadBackup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1});
            this.contextMenuStripLoadBackup.Name = "contextMenuStripLoadBackup";
            resources.ApplyResources(this.contextMenuStripLoadBackup, "contextMenuStripLoadBackup");
            this.contextMenuStripLoadBackup.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripLoadBackup_Opening);
            // 
            // toolStripMenuItem1
            // 
            resources.ApplyResources(this.toolStripMenuItem1, "toolStripMenuItem1");
            this.toolStripMenuItem1.Image = global::Launcher.Resource1.ImageLauncher;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Tag = "Tittle";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // treeViewGroup
            // 
            this.treeViewGroup.AllowDrop = true;
            this.treeViewGroup.ContextMenuStrip = this.contextMenuStripTV;
            resources.ApplyResources(this.treeViewGroup, "treeViewGroup");
            this.treeViewGroup.HideSelection = false;
            this.treeViewGroup.ImageList = this.imageListTV;
            this.treeViewGroup.LabelEdit = true;
            this.treeViewGroup.Name = "treeViewGroup";
            this.treeViewGroup.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("treeViewGroup.Nodes")))});
            this.treeViewGroup.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewGroup_BeforeLabelEdit);
            this.treeViewGroup.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewGroup_AfterLabelEdit);
            this.treeViewGroup.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewGroup_ItemDrag);
            this.treeViewGroup.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeViewGroup_AfterSelect);
            this.treeViewGroup.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewGroup_DragDrop);
            this.treeViewGroup.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewGroup_DragEnter);
            this.treeViewGroup.DragOver += new System.Windows.Forms.DragEventHandler(this.treeViewGroup_DragOver);
            this.treeViewGroup.DragLeave += new System.EventHandler(this.treeViewGroup_DragLeave);
            this.treeViewGroup.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.treeViewGroup_QueryContinueDrag);
            this.treeViewGroup.MouseDown += new System.Windows.Forms.MouseEventHandler(this.treeViewGroup_MouseDown);
            this.treeViewGroup.Resize += new System.EventHandler(this.treeViewGroup_Resize);
            // 
            // contextMenuStripTV
            // 
            this.contextMenuStripTV.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem2,
            this.addGroupToolStripMenuItem,
            this.editGroupEToolStripMenuItem,
            this.deleteGrroupRToolStripMenuItem,
            this.expandToolStripMenuItem});
            this.contextMenuStripTV.Name = "contextMenuStripTV";
            resources.ApplyResources(this.contextMenuStripTV, "contextMenuStripTV");
            this.contextMenuStripTV.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripTV_Opening);
            // 
            // toolStripMenuItem2
            // 
            resources.ApplyResources(this.toolStripMenuItem2, "toolStripMenuItem2");
            this.toolStripMenuItem2.Image = global::Launcher.Resource1.ImageLauncher;
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Tag = "Tittle";
            // 
            // addGroupToolStripMenuItem
            // 
            this.addGroupToolStripMenuItem.Name = "addGroupToolStripMenuItem";
            resources.ApplyResources(this.addGroupToolStripMenuItem, "addGroupToolStripMenuItem");
            this.addGroupToolStripMenuItem.Click += new System.EventHandler(this.addGroupMenuItem_Click);
            // 
            // editGroupEToolStripMenuItem
            // 
            this.editGroupEToolStripMenuItem.Name = "editGroupEToolStripMenuItem";
            resources.ApplyResources(this.editGroupEToolStripMenuItem, "editGroupEToolStripMenuItem");
            this.editGroupEToolStripMenuItem.Click += new System.EventHandler(this.editGroupMenuItem_Click);
            // 
            // deleteGrroupRToolStripMenuItem
            // 
            this.deleteGrroupRToolStripMenuItem.Name = "deleteGrroupRToolStripMenuItem";
            resources.ApplyResources(this.deleteGrroupRToolStripMenuItem, "deleteGrroupRToolStripMenuItem");
            this.deleteGrroupRToolStripMenuItem.Click += new System.EventHandler(this.deleteGroupMenuItem_Click);
            // 
            // expandToolStripMenuItem
            // 
            this.expandToolStripMenuItem.Name = "expandToolStripMenuItem";
            resources.ApplyResources(this.expandToolStripMenuItem, "expandToolStripMenuItem");
            this.expandToolStripMenuItem.Click += new System.EventHandler(this.expandToolStripMenuItem_Click);
            // 
            // imageListTV
            // 
            this.imageListTV.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageListTV, "imageListTV");
            this.imageListTV.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // listViewCmd
            // 
            this.listViewCmd.AllowDrop = true;
            this.listViewCmd.CheckBoxes = true;
            this.listViewCmd.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderName,
            this.columnHeaderArgument,
            this.columnHeaderFullPath});
            this.listViewCmd.ContextMenuStrip = this.contextMenuStripLV;
            resources.ApplyResources(this.listViewCmd, "listViewCmd");
            this.listViewCmd.FullRowSelect = true;
            this.listViewCmd.GridLines = true;
            this.listViewCmd.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewCmd.HideSelection = false;
            this.listViewCmd.Name = "listViewCmd";
            this.listViewCmd.ShowItemToolTips = true;
            this.listViewCmd.SmallImageList = this.imageListLV;
            this.listViewCmd.UseCompatibleStateImageBehavior = false;
            this.listViewCmd.View = System.Windows.Forms.View.Details;
            this.listViewCmd.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.listViewCmd_ItemChecked);
            this.listViewCmd.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.listViewCmd_ItemDrag);
            this.listViewCmd.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.listViewCmd_ItemSelectionChanged);
            this.listViewCmd.DragDrop += new System.Windows.Forms.DragEventHandler(this.listViewCmd_DragDrop);
            this.listViewCmd.DragEnter += new System.Windows.Forms.DragEventHandler(this.listViewCmd_DragEnter);
            this.listViewCmd.DragOver += new System.Windows.Forms.DragEventHandler(this.listViewCmd_DragOver);
            this.listViewCmd.DragLeave += new System.EventHandler(this.listViewCmd_DragLeave);
            this.listViewCmd.QueryContinueDrag += new System.Windows.Forms.QueryContinueDragEventHandler(this.listViewCmd_QueryContinueDrag);
            this.listViewCmd.DoubleClick += new System.EventHandler(this.listViewCmd_DoubleClick);
            this.listViewCmd.MouseDown += new System.Windows.Forms.MouseEventHandler(this.listViewCmd_MouseDown);
            this.listViewCmd.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewCmd_MouseUp);
            // 
            // columnHeaderName
            // 
            this.columnHeaderName.Tag = "columnHeaderName";
            resources.ApplyResources(this.columnHeaderName, "columnHeaderName");
            // 
            // columnHeaderArgument
            // 
            this.columnHeaderArgument.Tag = "columnHeaderArgument";
            resources.ApplyResources(this.columnHeaderArgument, "columnHeaderArgument");
            // 
            // columnHeaderFullPath
            // 
            this.columnHeaderFullPath.Tag = "columnHeaderFullPath";
            resources.ApplyResources(this.columnHeaderFullPath, "columnHeaderFullPath");
            // 
            // contextMenuStripLV
            // 
            this.contextMenuStripLV.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem3,
            this.addItemAToolStripMenuItem,
            this.editItemEToolStripMenuItem,
            this.deleteItemToolStripMenuItem,
            this.toolStripSeparator1,
            this.invokeCommandToolStripMenuItem,
            this.explorerToolStripMenuItem,
            this.copyToolStripMenuItem,
            this.copyPathToolStripMenuItem,
            this.copyArgToolStripMenuItem,
            this.toolStripSeparator5,
            this.topToolStripMenuItem,
            this.bottomToolStripMenuItem,
            this.selectAllToolStripMenuItem,
            this.invertSelectionToolStripMenuItem});
            this.contextMenuStripLV.Name = "contextMenuStripLV";
            resources.ApplyResources(this.contextMenuStripLV, "contextMenuStripLV");
            this.contextMenuStripLV.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenuStripLV_Opening);
            // 
            // toolStripMenuItem3
            // 
            resources.ApplyResources(this.toolStripMenuItem3, "toolStripMenuItem3");
            this.toolStripMenuItem3.Image = global::Launcher.Resource1.ImageLauncher;
            this.toolStripMenuItem3.Name = "toolStripMenuItem3";
            this.toolStripMenuItem3.Tag = "Tittle";
            // 
            // addItemAToolStripMenuItem
            // 
            this.addItemAToolStripMenuItem.Name = "addItemAToolStripMenuItem";
            resources.ApplyResources(this.addItemAToolStripMenuItem, "addItemAToolStripMenuItem");
            this.addItemAToolStripMenuItem.Click += new System.EventHandler(this.addCommandMenuItem_Click);
            // 
            // editItemEToolStripMenuItem
            // 
            this.editItemEToolStripMenuItem.Name = "editItemEToolStripMenuItem";
            resources.ApplyResources(this.editItemEToolStripMenuItem, "editItemEToolStripMenuItem");
            this.editItemEToolStripMenuItem.Click += new System.EventHandler(this.editCommandMenuItem_Click);
            // 
            // deleteItemToolStripMenuItem
            // 
            this.deleteItemToolStripMenuItem.Name = "deleteItemToolStripMenuItem";
            resources.ApplyResources(this.deleteItemToolStripMenuItem, "deleteItemToolStripMenuItem");
            this.deleteItemToolStripMenuItem.Click += new System.EventHandler(this.deleteCommandMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // invokeCommandToolStripMenuItem
            // 
            this.invokeCommandToolStripMenuItem.Name = "invokeCommandToolStripMenuItem";
            resources.ApplyResources(this.invokeCommandToolStripMenuItem, "invokeCommandToolStripMenuItem");
            this.invokeCommandToolStripMenuItem.Click += new System.EventHandler(this.invokeCommandToolStripMenuItem_Click);
            // 
            // explorerToolStripMenuItem
            // 
            this.explorerToolStripMenuItem.Name = "explorerToolStripMenuItem";
            resources.ApplyResources(this.explorerToolStripMenuItem, "explorerToolStripMenuItem");
            this.explorerToolStripMenuItem.Click += new System.EventHandler(this.explorerToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // copyPathToolStripMenuItem
            // 
            this.copyPathToolStripMenuItem.Name = "copyPathToolStripMenuItem";
            resources.ApplyResources(this.copyPathToolStripMenuItem, "copyPathToolStripMenuItem");
            this.copyPathToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // copyArgToolStripMenuItem
            // 
            this.copyArgToolStripMenuItem.Name = "copyArgToolStripMenuItem";
            resources.ApplyResources(this.copyArgToolStripMenuItem, "copyArgToolStripMenuItem");
            this.copyArgToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // topToolStripMenuItem
            // 
            this.topToolStripMenuItem.Name = "topToolStripMenuItem";
            resources.ApplyResources(this.topToolStripMenuItem, "topToolStripMenuItem");
            this.topToolStripMenuItem.Click += new System.EventHandler(this.topToolStripMenuItem_Click);
            // 
            // bottomToolStripMenuItem
            // 
            this.bottomToolStripMenuItem.Name = "bottomToolStripMenuItem";
            resources.ApplyResources(this.bottomToolStripMenuItem, "bottomToolStripMenuItem");
            this.bottomToolStripMenuItem.Click += new System.EventHandler(this.bottomToolStripMenuItem_Click);
            // 
            // selectAllToolStripMenuItem
            // 
            this.selectAllToolStripMenuItem.Name = "selectAllToolStripMenuItem";
            resources.ApplyResources(this.selectAllToolStripMenuItem, "selectAllToolStripMenuItem");
            this.selectAllToolStripMenuItem.Click += new System.EventHandler(this.selectAllToolStripMenuItem_Click);
            // 
            // invertSelectionToolStripMenuItem
            // 
            this.invertSelectionToolStripMenuItem.Name = "invertSelectionToolStripMenuItem";
            resources.ApplyResources(this.invertSelectionToolStripMenuItem, "invertSelectionToolStripMenuItem");
            this.invertSelectionToolStripMenuItem.Click += new System.EventHandler(this.invertSelectionToolStripMenuItem_Click);
            // 
            // imageListLV
            // 
            this.imageListLV.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.imageListLV, "imageListLV");
            this.imageListLV.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // panel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.comboBoxLang);
            this.panel1.Controls.Add(this.buttonLoadBackup);
            this.panel1.Controls.Add(this.buttonExit);
            this.panel1.Controls.Add(this.buttonSave);
            this.panel1.Controls.Add(this.buttonLoad);
            this.panel1.Controls.Add(this.checkBoxTopmost);
            this.panel1.Controls.Add(this.buttonHide);
            this.panel1.Controls.Add(this.linkLabel1);
            this.panel1.Controls.Add(this.comboBox1);
            this.panel1.Controls.Add(this.comboBox2);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // comboBox1
            // 
            this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox1, "comboBox1");
            this.comboBox1.Name = "comboBox1";
            // 
            // comboBox2
            // 
            this.comboBox2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBox2.FormattingEnabled = true;
            resources.ApplyResources(this.comboBox2, "comboBox2");
            this.comboBox2.Name = "comboBox2";
            // 
            // buttonTest
            // 
            resources.ApplyResources(this.buttonTest, "buttonTest");
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // labelSelectingGroup
            // 
            resources.ApplyResources(this.labelSelectingGroup, "labelSelectingGroup");
            this.labelSelectingGroup.Name = "labelSelectingGroup";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label4, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.treeViewGroup, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.listViewCmd, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // toolStripSeparatorBefore
            // 
            this.toolStripSeparatorBefore.Name = "toolStripSeparatorBefore";
            resources.ApplyResources(this.toolStripSeparatorBefore, "toolStripSeparatorBefore");
            this.toolStripSeparatorBefore.Tag = "Before";
            // 
            // Form1
            // 
            this.AcceptButton = this.buttonHide;
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "Form1";
            this.Deactivate += new System.EventHandler(this.Form1_Deactivate);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Shown += new System.EventHandler(this.Form1_Shown);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.Form1_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.Form1_DragEnter);
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.Form1_DragOver);
            this.DragLeave += new System.EventHandler(this.Form1_DragLeave);
            this.contextMenuStripMain.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            this.contextMenuStripLoadBackup.ResumeLayout(false);
            this.contextMenuStripTV.ResumeLayout(false);
            this.contextMenuStripLV.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.NotifyIcon notifyIcon1;
        private System.Windows.Forms.Button buttonHide;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabel1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.TreeView treeViewGroup;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripTV;
        private System.Windows.Forms.ToolStripMenuItem addGroupToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editGroupEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteGrroupRToolStripMenuItem;
        private System.Windows.Forms.ListView listViewCmd;
        private System.Windows.Forms.ColumnHeader columnHeaderName;
        private System.Windows.Forms.ColumnHeader columnHeaderArgument;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripLV;
        private System.Windows.Forms.ToolStripMenuItem addItemAToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editItemEToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteItemToolStripMenuItem;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ImageList imageListLV;
        private System.Windows.Forms.ImageList imageListTV;
        private System.Windows.Forms.Button buttonSave;
        private System.Windows.Forms.Button buttonExit;
        private System.Windows.Forms.Button buttonLoad;
        private System.Windows.Forms.ToolStripStatusLabel toolStripStatusLabelDebug;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem invokeCommandToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label labelSelectingGroup;
        private System.Windows.Forms.ColumnHeader columnHeaderFullPath;
        private System.Windows.Forms.ToolStripMenuItem expandToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripMain;
        private System.Windows.Forms.ToolStripMenuItem tittleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitToolStripMenuItem;
        private System.Windows.Forms.Button buttonLoadBackup;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripLoadBackup;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem3;
        private System.Windows.Forms.ToolStripMenuItem topToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem bottomToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem selectAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem invertSelectionToolStripMenuItem;
        private System.Windows.Forms.CheckBox checkBoxTopmost;
        private System.Windows.Forms.ToolStripMenuItem copyPathToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyArgToolStripMenuItem;
        private System.Windows.Forms.ComboBox comboBoxLang;
        private System.Windows.Forms.Button buttonTest;
        private System.Windows.Forms.ToolStripMenuItem explorerToolStripMenuItem;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparatorBefore;
        private ToolStripSeparator toolStripSeparatorAfter;
        private ComboBox comboBox2;
        private ComboBox comboBox1;
        #endregion
        #region launchmenu
        /// <summary>
        /// True between the tray menu's Opening and Opened events.
        /// </summary>
        public bool _contextMenuStripMain_Opening = false;
        /// <summary>
        /// True while UpdateLaunchMenu runs; reset in its finally block.
        /// </summary>
        public bool _isUpdatingLaunchMenu = false;
        private DateTime _openContextMenuTime = DateTime.Now;

        /// <summary>
        /// A left double-click on the tray icon toggles the settings window.
        /// </summary>
        void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Left) {
                return;
            }
            if (this.Visible) {
                this.Hide();
            } else {
                showSettingsForm();
            }
        }

        /// <summary>
        /// Leaves Cancel false so the menu opens, and records when it started opening.
        /// </summary>
        void contextMenuStripMain_Opening(object sender, CancelEventArgs e) {
            StatusBar();
            e.Cancel = false;
            _openContextMenuTime = DateTime.Now;
            _contextMenuStripMain_Opening = true;
        }

        void contextMenuStripMain_Opened(object sender, EventArgs e) {
            _contextMenuStripMain_Opening = false;
        }

        void contextMenuStripMain_Closing(object sender, ToolStripDropDownClosingEventArgs e) {
        }

        private void notifyIcon1_Click(object sender, EventArgs e) {

        }
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e) {
        }

        /// <summary>
        /// Rebuilds the tray menu from the whole tree: items without a string Tag are removed,
        /// keeping the title, separator, settings and exit entries, then the root's commands and
        /// groups are inserted unless GroupInfo.isEmpty reports the root as empty.
        /// toolStripSeparatorBefore is shown only when the tree is not empty.
        /// </summary>
        private void CreateLaunchMenu() {
            using (var debugTime = new DebugTime("createLaunchMenu() " + DebugTime.getcallername(2))) {
                ExtensionMethods.MyExtensions.debugLogging("createLaunchMenu start");
                clearLaunchMenuItems(contextMenuStripMain.Items);
                var visible = GroupInfo.isEmpty(treeViewGroup.Nodes[0]) == false;
                toolStripSeparatorBefore.Visible = visible;
                if (visible) {
                    createLaunchMenuRecursive();
                }
                GC.Collect();
                ExtensionMethods.MyExtensions.debugLogging("createLaunchMenu end " + debugTime.getTimeSpan() + "[msec]");
            }
        }

        /// <summary>
        /// Finds the drop-down that owns the item collection tsic by searching the tray menu
        /// depth-first; returns null for the top-level collection itself or when nothing matches.
        /// </summary>
        private ToolStripDropDown searchMenuItemLaunchMenu(ToolStripItemCollection tsic, ToolStripItemCollection menuItems = null) {
            if (menuItems == null) {
                if (tsic == contextMenuStripMain.Items) {
                    return null;
                }
                menuItems = contextMenuStripMain.Items;
            }
            foreach (var item in menuItems) {
                var menuitem = item as ToolStripMenuItem;
                if (menuitem == null) {
                    continue;
                }
                if (tsic == menuitem.DropDownItems) {
                    return menuitem.DropDown;
                }
                if (menuitem.HasDropDownItems == false) {
                    continue;
                }
                var ret = searchMenuItemLaunchMenu(tsic, menuitem.DropDownItems);
                if (ret != null) {
                    return ret;
                }
                continue;
            }
            return null;
        }
        /// <summary>
        /// Adds one launch item whose caption is the command's display name shortened to
        /// _contextMenuStripMainMaxWidth and whose Tag is the Command, which
        /// commandLaunchMenu_Clicked launches. A non-negative index inserts there and advances, so
        /// successive commands keep their order; -1 appends.
        /// </summary>
        private void addCommandLaunchMenu(ToolStripItemCollection menuItems, Command command, ref int index) {
            var exists = true;
            var name = (exists == true) ? "" : global::Launcher.Resource1.StrNotFound;
            name += command.getDisplayName();
            var commandItem = new ToolStripMenuItem(ExtensionMethods.MyExtensions.ellipsis(name, contextMenuStripMain.Font, _contextMenuStripMainMaxWidth), exists ? command.icon.ToBitmap() : System.Drawing.SystemIcons.Error.ToBitmap(), commandLaunchMenu_Clicked);
            commandItem.Tag = command;
            commandItem.Enabled = exists;
            if (index < 0) {
                menuItems.Add(commandItem);
                return;
            }
            menuItems.Insert(index++, commandItem);
        }
        /// <summary>
        /// Fills one menu level from a group: its commands first, then a separator when it has both
        /// commands and subgroups, then one submenu per child group, filled recursively. At the top
        /// level items are inserted at getInsertIndexLaunchMenu's position, in submenus they are
        /// appended. The root's GroupInfo goes into the menu's Tag so searchGroupLaunchMenu can
        /// recognise the top level. Each stage has its own catch, so a failure is logged and the
        /// other stages still run.
        /// </summary>
        private void createLaunchMenuRecursive(ToolStripItemCollection menuItems = null, TreeNode parent = null) {
            if (menuItems == null) {
                menuItems = contextMenuStripMain.Items;
            }
            if (parent == null) {
                parent = treeViewGroup.Nodes[0];
                contextMenuStripMain.Tag = parent.Tag as GroupInfo;
            }

            var insindex = getInsertIndexLaunchMenu(menuItems);
            var groupInfo = parent.Tag as GroupInfo;
            try {
                foreach (var command in groupInfo.commandList) {
                    addCommandLaunchMenu(menuItems, command, ref insindex);
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception1 " + ex.GetType().FullName + " " + ex.Message);
            }
            try {
                if ((0 < groupInfo.commandList.Count) && (0 < parent.Nodes.Count)) {
                    var commandSep = new System.Windows.Forms.ToolStripSeparator();
                    if (insindex < 0) {
                        menuItems.Add(commandSep);
                    } else {
                        menuItems.Insert(insindex++, commandSep);
                    }
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception2 " + ex.GetType().FullName + " " + ex.Message);
            }
            try {
                foreach (TreeNode node in parent.Nodes) {
                    // Group submenus carry the node's GroupInfo as Tag, which lets
                    // UpdateLaunchMenu find and refill a single submenu later.
                    var groupItem = new ToolStripMenuItem(ExtensionMethods.MyExtensions.ellipsis(node.Name, contextMenuStripMain.Font, _contextMenuStripMainMaxWidth), System.Drawing.Bitmap.FromHicon(global::Launcher.Resource1.IconGroup.Handle));
                    groupItem.Tag = node.Tag;
                    groupItem.DropDown.Closing += new ToolStripDropDownClosingEventHandler(contextMenuStripMain_Closing);
                    groupItem.DropDownItemClicked += contextMenuStripMain_ItemClicked;
                    if (insindex < 0) {
                        menuItems.Add(groupItem);
                    } else {
                        menuItems.Insert(insindex++, groupItem);
                    }
                    createLaunchMenuRecursive(groupItem.DropDownItems, node);
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception3 " + ex.GetType().FullName + " " + ex.Message);
            }
        }
        /// <summary>
        /// Depth-first search for the item whose Command Tag compares equal to command; items
        /// tagged with a Command are not searched further down.
        /// </summary>
        private ToolStripMenuItem searchCommandLaunchMenu(Command command, ToolStripItemCollection menuItems = null) {
            if (menuItems == null) {
                menuItems = contextMenuStripMain.Items;
            }
            foreach (var item in menuItems) {
                var menuitem = item as ToolStripMenuItem;
                if (menuitem == null) {
                    continue;
                }
                if (menuitem.Tag is Command) {
                    if (command != (menuitem.Tag as Command)) {
                        continue;
                    }
                    return menuitem;
                }
                if (menuitem.HasDropDownItems == false) {
                    continue;
                }
                var ret = searchCommandLaunchMenu(command, menuitem.DropDownItems);
                if (ret != null) {
                    return ret;
                }
                continue;
            }
            return null;
        }
        private void updateLaunchMenu(List<Command> commands) {
            foreach (var command in commands) {
                updateLaunchMenu(command);
            }
        }
        private void updateLaunchMenu(Command command) {
            var menuitem = searchCommandLaunchMenu(command);
            updateLaunchMenu(command, menuitem);
        }
        /// <summary>
        /// Refreshes an existing launch item's caption and icon from the command; does nothing when
        /// either argument is null.
        /// </summary>
        private void updateLaunchMenu(Command command, ToolStripMenuItem menuitem) {
            if (command == null) {
                return;
            }
            if (menuitem == null) {
                return;
            }
            var exists = true;
            menuitem.Enabled = exists;
            var name = command.getDisplayName() + (menuitem.Enabled == true ? "" : global::Launcher.Resource1.StrNotFound);
            menuitem.Text = name;
            menuitem.Image = command.icon.ToBitmap();
        }
        /// <summary>
        /// Returns the item collection that lists groupinfo's commands: the top-level items for the
        /// root, recognised through contextMenuStripMain.Tag, or a submenu's DropDownItems found
        /// depth-first; null when the group has no submenu yet.
        /// </summary>
        private ToolStripItemCollection searchGroupLaunchMenu(GroupInfo groupinfo, ToolStripItemCollection menuItems = null) {
            if (menuItems == null) {
                menuItems = contextMenuStripMain.Items;
                if (groupinfo == (contextMenuStripMain.Tag as GroupInfo)) {
                    return menuItems;
                }
            }
            foreach (var item in menuItems) {
                var menuitem = item as ToolStripMenuItem;
                if (menuitem == null) {
                    continue;
                }
                var menugroupinfo = menuitem.Tag as GroupInfo;
                if (menugroupinfo == null) {
                    continue;
                }
                if (menugroupinfo == groupinfo) {
                    return menuitem.DropDownItems;
                }
                if (menuitem.HasDropDownItems == false) {
                    continue;
                }
                var result = searchGroupLaunchMenu(groupinfo, menuitem.DropDownItems);
                if (result != null) {
                    return result;
                }
                continue;
            }
            return null;
        }
        /// <summary>
        /// Refreshes the launch menu after an edit. With null, or when the group has no submenu
        /// yet, the whole menu is rebuilt. Otherwise only that level's command items and plain
        /// separators are removed and recreated in the group's current order above its subgroup
        /// submenus, with a separator added between them when subgroups exist.
        /// </summary>
        private void UpdateLaunchMenu(GroupInfo groupinfo) {
            _isUpdatingLaunchMenu = true;
            try {
                if (groupinfo == null) {
                    CreateLaunchMenu();
                    return;
                }
                var menuItems = searchGroupLaunchMenu(groupinfo);
                if (menuItems == null) {
                    CreateLaunchMenu();
                    return;
                }

                // With commandonly, subgroup submenus (Tag is GroupInfo) and string-tagged fixed
                // items stay, while command items and untagged separators are removed.
                clearLaunchMenuItems(menuItems, true);
                var needSep = menuItems.OfType<ToolStripItem>().Any(item => item.Tag is GroupInfo);
                var oldCount = menuItems.Count;

                int insindex = getInsertIndexLaunchMenu(menuItems);
                // In a submenu getInsertIndexLaunchMenu gives -1; if subgroups remain, insertion
                // starts at 0 so commands go above them, and an empty collection keeps -1 so the
                // commands are appended.
                if ((insindex < 0) && (0 < menuItems.Count)) {
                    insindex = 0;
                }
                foreach (var command in groupinfo.commandList) {
                    addCommandLaunchMenu(menuItems, command, ref insindex);
                }

                // The separator is added after the new commands only when at least one command was
                // added and subgroups follow.
                if (oldCount != menuItems.Count) {
                    if (needSep == true) {
                        menuItems.Insert(insindex++, new System.Windows.Forms.ToolStripSeparator());
                    }
                }
                GC.Collect();
            } finally {
                _isUpdatingLaunchMenu = false;
            }
        }

        /// <summary>
        /// For the top-level tray menu, firstNotIndex is applied with a predicate matching items
        /// tagged "Tittle" or "Before", and the result is where launch entries are inserted;
        /// submenus get -1, which callers treat as append.
        /// </summary>
        private int getInsertIndexLaunchMenu(ToolStripItemCollection menuItems) {
            if (menuItems != contextMenuStripMain.Items) {
                return -1;
            }
            return menuItems.OfType<ToolStripItem>().firstNotIndex(item => item.Tag is string && ((string)item.Tag).anyOf("Tittle", "Before"));
        }

        /// <summary>
        /// Removes every item without a string Tag; with commandonly, items tagged with a GroupInfo
        /// are kept as well.
        /// </summary>
        private void clearLaunchMenuItems(ToolStripItemCollection menuItems, bool commandonly = false) {
            menuItems.removeAll<ToolStripItem>(item => !(item.Tag is string) && ((commandonly == false) || !(item.Tag is GroupInfo)));
        }

        void contextMenuStripMain_ItemClicked(object sender, ToolStripItemClickedEventArgs e) {
        }


        /// <summary>
        /// Launches the Command in the clicked item's Tag; a missing Command makes launchCommand
        /// beep.
        /// </summary>
        private void commandLaunchMenu_Clicked(object sender, EventArgs e) {
            var menuitem = sender as ToolStripItem;
            if (menuitem == null) {
                return;
            }
            launchCommand(menuitem.Tag as Command);
        }
        /// <summary>
        /// Starts a command: a file runs with its arguments, a folder opens in explorer.exe,
        /// anything else reports not found. With check, when command.check fails the command's icon
        /// becomes the error icon, its list row and (unless the path is a network path) its launch
        /// item are refreshed, and an error box is shown without starting anything. The working
        /// directory is the command's directory, or the target's parent folder when that is blank.
        /// </summary>
        private void launchCommand(Command command, bool check = true) {
            StatusBar();
            if (command == null) {
                System.Media.SystemSounds.Beep.Play();
                return;
            }

            if (check && command.check(false) == false) {
                command.SetIcon(SystemIcons.Error);
                if (PINVOKE.PathIsNetworkPath(command.fullpath) == false) {
                    updateLaunchMenu(command);
                }
                updateListViewCommand(command);
                StatusBar(global::Launcher.Resource1.ErrorNotFound, Color.Red);
                MessageBox.Show(null, global::Launcher.Resource1.ErrorNotFound, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + " - Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            var p = new Process();
            p.StartInfo.WorkingDirectory = command.directory.IsNullOrWhiteSpace() ? Path.GetDirectoryName(command.fullpath) : command.directory;
            try {
                if (File.Exists(command.fullpath)) {
                    p.StartInfo.FileName = command.fullpath;
                    p.StartInfo.Arguments = command.argument;
                    p.Start();
                    StatusBar(global::Launcher.Resource1.MsgInvokedCommand);
                } else if (Directory.Exists(command.fullpath)) {
                    // Quotes and spaces are trimmed from both ends and the path is quoted again,
                    // so a path with spaces reaches Explorer as one argument.
                    var paramRemoved = command.fullpath.Trim("\" ".ToCharArray());
                    p.StartInfo.FileName = "explorer.exe";
                    p.StartInfo.Arguments = "\"" + paramRemoved + "\"";
                    p.Start();
                    StatusBar(global::Launcher.Resource1.MsgInvokedCommand);
                } else {
                    StatusBar(global::Launcher.Resource1.ErrorNotFound, Color.Red);
                }
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
            }
            GC.Collect();
        }

        /// <summary>
        /// Opens Explorer with the target selected when the path exists, or on its parent folder
        /// when only that exists; otherwise reports not found in the status bar.
        /// </summary>
        private void explorerFolder(string path) {
            StatusBar();
            try {
                var p = new Process();
                p.StartInfo.FileName = "explorer.exe";

                if (File.Exists(path) || Directory.Exists(path)) {
                    p.StartInfo.Arguments = "/select,\"" + path + "\"";
                } else {
                    var dir = Path.GetDirectoryName(path);
                    if (!Directory.Exists(dir)) {
                        throw new FileNotFoundException(global::Launcher.Resource1.ErrorNotFound);
                    }
                    p.StartInfo.Arguments = "\"" + dir + "\"";
                }
                p.Start();
                StatusBar(global::Launcher.Resource1.MsgInvokedExplorer);
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
            }
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e) {
            ExtensionMethods.MyExtensions.debugLogging("settingsToolStripMenuItem_Click");
            showSettingsForm();
        }

        /// <summary>
        /// Sets _exit so Form1_FormClosing really closes instead of hiding.
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e) {
            ExtensionMethods.MyExtensions.debugLogging("exitToolStripMenuItem_Click");
            _exit = true;
            Close();
        }

        #endregion
        #region form
        /// <summary>
        /// Order matters: config and culture are applied before InitializeComponent so the
        /// localized resources load in the saved language, and window state after it. The window
        /// then starts hidden, out of the taskbar and at opacity 0 unless Ctrl or Shift is held;
        /// the tray icon is visible, while the tray menu stays disabled until Form1_Shown has
        /// loaded settings.
        /// </summary>
        public Form1() {
            ExtensionMethods.MyExtensions.debugLogging("Form1() start");
            DebugTime.debugPrintThreadId();
            SetConfig(true);
            ExtensionMethods.MyExtensions.debugLogging("SystemFonts.MenuFont" + SystemFonts.MenuFont);
            ExtensionMethods.MyExtensions.debugLogging("SystemFonts.DefaultFont" + SystemFonts.DefaultFont);
            this.Font = SystemFonts.MenuFont;
            InitializeComponent();
            tableLayoutPanel1.SetColumnSpan(panel1, 2);
            // If panel1 does not hold its buttons after InitializeComponent, they are added here,
            // and the panel is docked to fill its table cell.
            if (!panel1.Controls.Contains(buttonSave)) {
                panel1.Controls.Add(comboBoxLang);
                panel1.Controls.Add(buttonLoadBackup);
                panel1.Controls.Add(buttonExit);
                panel1.Controls.Add(buttonSave);
                panel1.Controls.Add(buttonLoad);
                panel1.Controls.Add(checkBoxTopmost);
                panel1.Controls.Add(buttonHide);
                panel1.Controls.Add(linkLabel1);
                panel1.Controls.Add(comboBox1);
                panel1.Controls.Add(comboBox2);
            }
            if (panel1.Dock != DockStyle.Fill) {
                panel1.Dock = DockStyle.Fill;
            }
            Icon = new Icon(global::Launcher.Resource1.IconApp, 16, 16);
            notifyIcon1.Icon = new Icon(global::Launcher.Resource1.IconApp, 16, 16);
            notifyIcon1.Visible = true;
            _notifyIconListener = new NotifyIconListener(notifyIcon1);
            SetConfig(false);
            this.Text = getFormTittle();
            notifyIcon1.Text = getFormTittle();
            contextMenuStripMain.Enabled = false;
            toolStripStatusLabel1.Text = toolStripStatusLabelDebug.Text = "";
            labelSelectingGroup.Text = "";
            // The root gets an empty GroupInfo and a Name equal to its Text, because groups are
            // found by key (Name); the list view starts on the root.
            treeViewGroup.Nodes[0].Tag = new GroupInfo();
            treeViewGroup.Nodes[0].Name = treeViewGroup.Nodes[0].Text;
            listViewCmd.Tag = treeViewGroup.Nodes[0];
            contextMenuStripMain.Renderer = new ContextMenuRenderer(Color.Red);
            contextMenuStripTV.Renderer = new ContextMenuRenderer(Color.Purple);
            contextMenuStripLV.Renderer = new ContextMenuRenderer(Color.Green);
            contextMenuStripLoadBackup.Renderer = new ContextMenuRenderer(Color.Blue);
            // These keys are the image keys createGroup and entryGroup give to new nodes.
            imageListTV.Images.Add("root.ico", global::Launcher.Resource1.ImageRoot);
            imageListTV.Images.Add("group.ico", global::Launcher.Resource1.IconGroup);
            // The debug label, test button, both color boxes and the full-copy and argument-copy
            // menu items are hidden.
            toolStripStatusLabelDebug.Visible = false;
            buttonTest.Visible = false;
            comboBox1.Visible = comboBox2.Visible = false;
            var colorNames = new string[] { Color.Black.Name, Color.Aqua.Name };
            comboBox1.Items.AddRange(colorNames);
            comboBox2.Items.AddRange(colorNames);
            comboBox1.SelectedItem = Color.Black.Name;
            comboBox2.SelectedItem = Color.Aqua.Name;
            copyToolStripMenuItem.Visible = false;
            copyArgToolStripMenuItem.Visible = false;
            // Reads the live key state during construction, so holding Ctrl or Shift while the
            // program starts shows the window.
            _isShowDialog = System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl)
                || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl)
                || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift)
                || System.Windows.Input.Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift);
            if (!_isShowDialog) {
                ShowInTaskbar = false;
                Opacity = 0;
                this.Hide();
            }
            IconCache.Initialize();
            ExtensionMethods.MyExtensions.debugLogging("Form1() end");
        }

        private void Form1_Load(object sender, EventArgs e) {
            ExtensionMethods.MyExtensions.debugLogging("Form1_Load start");
            ExtensionMethods.MyExtensions.debugLogging("Form1_Load end");
        }

        /// <summary>
        /// Runs startup once; _mainForm guards against a second Shown. It hides the window again
        /// unless requested, loads settings between two balloon tips, enables the tray menu and
        /// calls timerMonitor_Tick directly, which creates and starts the monitor timer. The
        /// settings window opens when requested or when the loaded tree is empty.
        /// </summary>
        private void Form1_Shown(object sender, EventArgs e) {
            if (_mainForm == this) {
                return;
            }
            _mainForm = this;
            ExtensionMethods.MyExtensions.debugLogging("Form1_Shown start");
            treeViewGroup.SelectedNode = null;
            if (!_isShowDialog) {
                this.Hide();
            }
            notifyIcon1.ShowBalloonTip(30000, getFormTittle(), global::Launcher.Resource1.MsgInitializing, ToolTipIcon.Info);
            LoadSettings();
            notifyIcon1.ShowBalloonTip(5000, getFormTittle(), global::Launcher.Resource1.MsgInitialized, ToolTipIcon.Info);
            contextMenuStripMain.Enabled = true;
            timerMonitor_Tick(null, null);
            if (_isShowDialog || IsEmptySettings()) {
                showSettingsForm();
            }
            _notifyIconListener.Enabled = true;
            ExtensionMethods.MyExtensions.debugLogging("Form1_Shown end");
        }

        /// <summary>
        /// The title is the executable name plus the assembly's file version; the instance overload
        /// appends " *" while changes are unsaved.
        /// </summary>
        public static string GetFormTittle() {
            var ass = System.Reflection.Assembly.GetExecutingAssembly();
            var fvi = FileVersionInfo.GetVersionInfo(ass.Location);
            return Path.GetFileNameWithoutExtension(Application.ExecutablePath) + " Ver." + fvi.FileVersion;
        }
        private string getFormTittle() {
            return GetFormTittle() + (isUpdated() ? " *" : "");
        }
        /// <summary>
        /// Brings up the existing main window with a status note after a one-second pause; does
        /// nothing before the form has been shown. Both calls pass their work to the UI thread.
        /// </summary>
        public static void WakeupDoubleExecute() {
            if (_mainForm == null) {
                return;
            }
            System.Threading.Thread.Sleep(1000);
            _mainForm.StatusBar(global::Launcher.Resource1.MsgDuplicate);
            _mainForm.showSettingsForm();
        }
        /// <summary>
        /// Hides whichever of the tree, list and backup context menus is open, run on the UI thread
        /// with Invoke; the tray menu is left alone.
        /// </summary>
        public static void HideAllContextMenu() {
            if (_mainForm == null) {
                return;
            }
            _mainForm.Invoke(new MethodInvoker(() => {
                if (_mainForm.contextMenuStripLoadBackup.Visible) {
                    _mainForm.contextMenuStripLoadBackup.Hide();
                }
                if (_mainForm.contextMenuStripTV.Visible) {
                    _mainForm.contextMenuStripTV.Hide();
                }
                if (_mainForm.contextMenuStripLV.Visible) {
                    _mainForm.contextMenuStripLV.Hide();
                }
            }));
        }
        /// <summary>
        /// Restores full opacity and the taskbar button, restores a minimized window, then shows
        /// and activates it; wrapped in Invoke so it can be called from any thread once the handle
        /// exists.
        /// </summary>
        public void showSettingsForm() {
            Invoke(new MethodInvoker(() => {
                ExtensionMethods.MyExtensions.debugLogging("showSettingsForm");
                Opacity = 1;
                ShowInTaskbar = true;
                Utils.RestoreMinimizedWindow(this);
                this.Show();
                this.Focus();
                Activate();
            }));
        }

        /// <summary>
        /// A close without _exit, such as from the window's close box, becomes a hide. On a real
        /// exit, unsaved changes prompt Yes/No/Cancel; Cancel or a failed save stops the exit.
        /// Otherwise the tray icon is removed, the whole backup folder deleted and the window
        /// config saved.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e) {
            if (!_exit) {
                hideSettingsForm();
                e.Cancel = true;
                return;
            }
            if (isUpdated()) {
                var res = MessageBox.Show(this, global::Launcher.Resource1.MsgBoxConfirmSave, Path.GetFileNameWithoutExtension(Application.ExecutablePath) + global::Launcher.Resource1.MsgBoxConfirm, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (res == DialogResult.Cancel) {
                    StatusBar(global::Launcher.Resource1.MsgCanceled);
                    e.Cancel = true;
                    return;
                }
                if (res == DialogResult.Yes && !SaveSettings()) {
                    e.Cancel = true;
                    return;
                }
            }
            _mainForm = null;
            notifyIcon1.Visible = false;
            deleteAutoBackup();
            saveConfig();
            e.Cancel = false;
        }

        private void hideSettingsForm() {
            this.Hide();
        }

        private void buttonHide_Click(object sender, EventArgs e) {
            hideSettingsForm();
        }

        private void buttonExit_Click(object sender, EventArgs e) {
            _exit = true;
            Close();
        }

        private void buttonSave_Click(object sender, EventArgs e) {
            SaveSettings();
        }

        private void buttonLoad_Click(object sender, EventArgs e) {
            LoadSettings();
            return;
        }

        private void checkBoxTopmost_CheckedChanged(object sender, EventArgs e) {
            this.TopMost = ((CheckBox)sender).Checked;
        }

        /// <summary>
        /// Opens the backup menu at the cursor position relative to the button; its Opening handler
        /// fills it.
        /// </summary>
        private void buttonLoadBackup_Click(object sender, EventArgs e) {
            var button = sender as Button;
            contextMenuStripLoadBackup.Show(button, button.PointToClient(Cursor.Position));
        }

        /// <summary>
        /// Ignored while the form has no handle, as during construction when SetConfig sets
        /// SelectedIndex.
        /// </summary>
        private void comboBoxLang_SelectedIndexChanged(object sender, EventArgs e) {
            if (!this.IsHandleCreated) {
                return;
            }
            StatusBar();
            SelectLanguage();
            StatusBar(global::Launcher.Resource1.MsgSelectLanguage);
        }

        /// <summary>
        /// Switches the thread culture to the selected entry and applies the localized resources to
        /// the live form. Every string key ending in ".Text" or ".ToolTip", from the new culture's
        /// set merged with the invariant set, is mapped by its prefix to a field of the same name
        /// through reflection. A text or tooltip is replaced only when it still equals the previous
        /// culture's value or is null, so text set at run time stays. Bounds, visibility and column
        /// widths are saved around ApplyResources so the layout is kept.
        /// </summary>
        private void SelectLanguage() {
            var ciOld = System.Threading.Thread.CurrentThread.CurrentCulture;
            var cultureList = comboBoxLang.Tag as List<System.Globalization.CultureInfo>;
            if (!comboBoxLang.SelectedIndex.isInsideCollection(cultureList)) {
                return;
            }
            var ci = cultureList[comboBoxLang.SelectedIndex];
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            System.Threading.Thread.CurrentThread.CurrentUICulture = ci;

            var CRM = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            Func<object, string, object> GetVal = (src, name) => {
                var field = src.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.FlattenHierarchy);
                if (field == null) {
                    return null;
                }
                return field.GetValue(src);
            };
            Func<object, string> GetPropText = (src) => {
                var prop = src.GetType().GetProperty("Text");
                if (prop == null) {
                    return null;
                }
                var value = prop.GetValue(src, null);
                if (value == null) {
                    return null;
                }
                return value.ToString();
            };
            Action<object, string> SetVal = (obj, name) => {
                if (obj == null) {
                    return;
                }
                // A LinkLabel with a Tag is skipped, which keeps the detected process shown in
                // linkLabel1.
                if ((obj is LinkLabel) && ((LinkLabel)obj).Tag != null) {
                    return;
                }
                if (name.IsNullOrWhiteSpace()) {
                    return;
                }
                var width = -1;
                Rectangle rect = Rectangle.Empty;
                var visible = true;
                if (obj is Control) {
                    rect = ((Control)obj).Bounds;
                    visible = ((Control)obj).Visible;
                } else if (obj is ColumnHeader) {
                    width = ((ColumnHeader)obj).Width;
                }
                CRM.ApplyResources(obj, name);
                if (obj is Control) {
                    ((Control)obj).Bounds = rect;
                    ((Control)obj).Visible = visible;
                    return;
                }
                if (obj is ColumnHeader) {
                    ((ColumnHeader)obj).Width = width;
                    return;
                }
                return;
            };

            Func<System.Resources.ResourceSet, Dictionary<string, string>> GetDictionary = (resourceSet) => {
                // Keeps string entries whose keys do not start with ">>".
                return resourceSet.OfType<System.Collections.DictionaryEntry>().Where(ee => (ee.Value is string) && (ee.Key is string) && !((string)ee.Key).StartsWith(">>")).ToDictionary(ee => (string)ee.Key, ee => (string)ee.Value);
            };
            var rset = CRM.GetResourceSet(ci, true, true);
            if (rset == null) {
                return;
            }
            var dict1 = new HashSet<string>(GetDictionary(rset).Keys.OfType<string>());
            if (dict1 == null) {
                return;
            }
            // Merging with the invariant set adds the keys the selected culture's resources do not
            // list.
            if (ci != System.Globalization.CultureInfo.InvariantCulture) {
                rset = CRM.GetResourceSet(System.Globalization.CultureInfo.InvariantCulture, true, true);
                if (rset != null) {
                    var dict2 = new HashSet<string>(GetDictionary(rset).Keys.OfType<string>());
                    if (dict2 != null) {
                        if (dict2.Count > 0) {
                            dict1.UnionWith(dict2);
                        }
                    }
                }
            }
            Utils.SuspendRedraw(this);
            try {
                foreach (var key in dict1) {
                    if (key.EndsWith(".Text")) {
                        var baseName = key.Remove(key.Length - ".Text".Length);
                        var obj = GetVal(this, baseName);
                        if (obj != null) {
                            var text0 = GetPropText(obj);
                            var text1 = CRM.GetString(key, ciOld);
                            if (text0 == null || text0 == text1) {
                                SetVal(obj, baseName);
                            }
                        }
                        continue;
                    }
                    if (key.EndsWith(".ToolTip")) {
                        var obj = GetVal(this, key.Remove(key.Length - ".ToolTip".Length));
                        if (obj != null) {
                            if (obj is Control) {
                                var ctrl = (obj as Control);
                                var tip0 = toolTip1.GetToolTip(ctrl);
                                var tip1 = CRM.GetString(key, ciOld);
                                if (tip0 == null || tip0 == tip1) {
                                    toolTip1.SetToolTip(ctrl, CRM.GetString(key, ci));
                                }
                            }
                        }
                        continue;
                    }
                    continue;
                }
                // The form's own resources are applied last, then the title is rebuilt so the
                // unsaved mark stays and the application icon is set again.
                SetVal(this, "$this");
                this.Text = getFormTittle();
                Icon = global::Launcher.Resource1.IconApp;
            } finally {
                Utils.ResumeRedraw(this);
            }
            rset.Dispose();
            rset = null;
            CRM = null;
            GC.Collect();
        }

        private void Form1_Deactivate(object sender, EventArgs e) {
        }
        #endregion
        #region monitoring
        // for validation of link and auto create context menu
        private bool _EnableBackground = true;
        /// <summary>
        /// Runs on the monitor timer's thread. Shows this process's private memory in the debug
        /// label, then finds the foreground window's process; when it is another process and not
        /// the one already shown less than __validMillisecond ago, its executable path, arguments
        /// and directory from ProcessInfoCache become a new Command placed in linkLabel1's Tag and
        /// text. Control reads use Invoke and writes use BeginInvoke, since the controls belong to
        /// the UI thread.
        /// </summary>
        private void detectActiveProcess() {
            if (!_EnableBackground) {
                return;
            }
            try {
                try {
                    var self = System.Diagnostics.Process.GetCurrentProcess();
                    linkLabel1.BeginInvoke(new MethodInvoker(() => {
                        toolStripStatusLabelDebug.Text = self.PrivateMemorySize64.ToString(("0,0"));
                    }));
                    var processid = Utils.GetForegroundWindowProcessId();
                    if (processid < 0) {
                        return;
                    }
                    if (processid == self.Id) {
                        return;
                    }

                    Command commandLast = null;
                    linkLabel1.Invoke(new MethodInvoker(() => {
                        commandLast = linkLabel1.Tag as Command;
                    }));
                    // The same process is read again only after __validMillisecond since its
                    // Command was created; a different process is read at once.
                    if (commandLast != null) {
                        if (processid == commandLast.processid) {
                            if ((int)((DateTime.Now - commandLast.setTime).TotalMilliseconds) < __validMillisecond) {
                                return;
                            }
                        }
                    }
                    string path = "";
                    string argument = "";
                    string directory = "";
                    var cache = ProcessInfoCache.GetExeInfo(processid);
                    if (cache == null) {
                        return;
                    }
                    path = cache.fullpath;
                    argument = cache.argument;
                    directory = cache.directory;
                    if (commandLast != null) {
                        commandLast.Dispose();
                        commandLast = null;
                    }
                    var command = new Command(path, argument, directory, "", null, processid);
                    linkLabel1.BeginInvoke(new MethodInvoker(() => {
                        linkLabel1.Tag = command;
                        linkLabel1.Text = command.filename;
                        toolTip1.SetToolTip(linkLabel1, command.getToolTip(false));
                    }));
                } catch (System.ComponentModel.Win32Exception ex) {
                    ExtensionMethods.MyExtensions.debugLogging("detectActiveProcess() Win32Exception: " + ex.Message + " " + ex.ErrorCode + "(0x" + ex.ErrorCode.ToString("X") + ")");
                } catch (Exception ex) {
                    ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                }
            } finally {
                GC.Collect();
            }
        }

        /// <summary>
        /// Selection, top row and focused row saved by pushlistViewCmdStatus and restored by
        /// poplistViewCmdStatus around the icon refresh in timerMonitor_Tick.
        /// </summary>
        private List<int> _selectedIndices = new List<int>();
        private int _topIndex;
        private int _focusIndex;
        private void pushlistViewCmdStatus() {
            _selectedIndices.Clear();
            foreach (int index in listViewCmd.SelectedIndices) {
                _selectedIndices.Add(index);
            }
            _topIndex = listViewCmd.getTopIndexLV(-1);
            _focusIndex = listViewCmd.getFocusIndexLV(-1);
        }
        /// <summary>
        /// Restores by row index, so it expects the rows not to have moved in between; an
        /// out-of-range top row falls back to row 0 and an out-of-range focus to none.
        /// </summary>
        private void poplistViewCmdStatus() {
            foreach (ListViewItem lvi in listViewCmd.Items) {
                lvi.Selected = _selectedIndices.Contains(lvi.Index);
            }
            if (0 < listViewCmd.Items.Count && _topIndex != listViewCmd.getTopIndexLV(-1)) {
                listViewCmd.TopItem = listViewCmd.Items[(_topIndex.isInsideCollection(listViewCmd.Items)) ? _topIndex : 0];
            }
            if (_focusIndex != listViewCmd.getFocusIndexLV(-1)) {
                listViewCmd.FocusedItem = (_focusIndex.isInsideCollection(listViewCmd.Items)) ? listViewCmd.Items[_focusIndex] : null;
            }
        }

        /// <summary>
        /// Collects every command in the tree starting at parent or the root, parents before
        /// children. The body runs through treeViewGroup.Invoke so it can be called from the timer
        /// thread; the recursive calls are then already on the UI thread, where Invoke runs the
        /// delegate directly.
        /// </summary>
        private List<Command> getAllCommandList(TreeNode parent = null) {
            List<Command> commands = new List<Command>();
            treeViewGroup.Invoke(new MethodInvoker(() => {
                if (parent == null) {
                    parent = treeViewGroup.Nodes[0];
                }
                var groupinfo = parent.Tag as GroupInfo;
                foreach (var command in groupinfo.commandList) {
                    commands.Add(command);
                }
                foreach (TreeNode child in parent.Nodes) {
                    commands.AddRange(getAllCommandList(child));
                }
            }));
            return commands;
        }
        /// <summary>
        /// The first call, made from Form1_Shown, only creates and starts the one-shot timer. Later
        /// calls come from the timer: it is stopped, commands for which correctIcon(true) returns
        /// false are dropped, and the rest get their list rows and launch items refreshed on the UI
        /// thread with the list's selection and scroll kept. The foreground process is then checked
        /// and the timer restarted in finally, so the next tick comes one interval after this one
        /// ends.
        /// </summary>
        private void timerMonitor_Tick(Object source, System.Timers.ElapsedEventArgs e) {
            MethodInvoker mi = null;
            if (!_EnableBackground) {
                return;
            }
            this.Invoke(new MethodInvoker(() => {
                var disposed = this.IsDisposed;
            }));
            if (__timerMonitor == null) {
                __timerMonitor = new System.Timers.Timer(__timerMonitorMillisec);
                __timerMonitor.AutoReset = false;
                __timerMonitor.Elapsed += timerMonitor_Tick;
                __timerMonitor.Start();
                return;
            }
            __timerMonitor.Stop();
            {
                List<Command> commands = null;
                try {
                    commands = getAllCommandList();
                    commands.RemoveAll(command => !command.correctIcon(true));
                    if (0 < commands.Count) {
                        if (mi == null) {
                            mi = new MethodInvoker(() => {
                                pushlistViewCmdStatus();
                                updateListViewCommand(commands);
                                poplistViewCmdStatus();
                                updateLaunchMenu(commands);
                            });
                        }
                        this.Invoke(mi);
                    }
                    detectActiveProcess();
                } catch (Exception ex) {
                    ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                } finally {
                    commands = null;
                    GC.Collect();
                    __timerMonitor.Start();
                }
            }
            return;
        }

        // called validation of link
        private GroupInfo getCurrentGroupInfo() {
            // Uses the group selected in the tree, or the root when nothing is selected.
            var groupnode = treeViewGroup.SelectedNode;
            if (groupnode == null) {
                groupnode = treeViewGroup.Nodes[0];
            }
            return groupnode.Tag as GroupInfo;
        }
        /// <summary>
        /// Adds the detected foreground program to the selected group (the root when none),
        /// refusing a duplicate path and argument, and keeps the icon that came with it.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            StatusBar();
            var linklabel = sender as LinkLabel;
            if (linklabel == null) {
                return;
            }
            var command = linklabel.Tag as Command;
            if (command == null) {
                StatusBar(global::Launcher.Resource1.ErrorInvalidLink, Color.Red);
                return;
            }
            var groupinfo = getCurrentGroupInfo();
            if (0 <= groupinfo.find(command.fullpath, command.argument)) {
                StatusBar(global::Launcher.Resource1.ErrorDuplicateCommand, Color.Red);
                return;
            }
            preUpdate(Operation.AppendLink);
            entryCommand(command.fullpath, command.argument, command.directory, "", command.icon, true);
            postUpdate(true, groupinfo);
            StatusBar(global::Launcher.Resource1.MsgAppendCommandOK);
        }
        #endregion
        #region group

        /// <summary>
        /// Rename and delete are disabled for the root and when nothing is selected; expand-all
        /// needs a selected node with children.
        /// </summary>
        private void contextMenuStripTV_Opening(object sender, CancelEventArgs e) {
            StatusBar();
            var isGroupSelected = (treeViewGroup.SelectedNode != null) && (treeViewGroup.SelectedNode != treeViewGroup.Nodes[0]);
            addGroupToolStripMenuItem.Enabled = true;
            editGroupEToolStripMenuItem.Enabled = isGroupSelected;
            deleteGrroupRToolStripMenuItem.Enabled = isGroupSelected;
            expandToolStripMenuItem.Enabled = treeViewGroup.SelectedNode != null && (0 < treeViewGroup.SelectedNode.Nodes.Count);
            e.Cancel = false;
        }

        private void addGroupMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            entryGroup(treeViewGroup.SelectedNode);
        }
        private void editGroupMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            var groupnode = treeViewGroup.SelectedNode;
            if (groupnode != null) {
                groupnode.BeginEdit();
            }
        }

        /// <summary>
        /// Removes the selected group and its whole subtree after a backup, disposing its GroupInfo
        /// first; when no node is selected afterwards, the parent is selected. This handler does
        /// not check for the root; contextMenuStripTV_Opening disables the item then.
        /// </summary>
        private void deleteGroupMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            var groupnode = treeViewGroup.SelectedNode;
            if (groupnode == null) {
                return;
            }
            preUpdate(Operation.RemoveGroup);
            var groupinfo = groupnode.Tag as GroupInfo;
            if (groupinfo != null) {
                groupinfo.Dispose();
            }
            var parent = groupnode.Parent;
            groupnode.Remove();
            if (treeViewGroup.SelectedNode == null) {
                treeViewGroup.SelectedNode = parent;
            }
            postUpdate(true);
        }
        private void expandToolStripMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            var groupnode = treeViewGroup.SelectedNode;
            if (groupnode == null) {
                return;
            }
            groupnode.ExpandAll();
        }
        /// <summary>
        /// Limits the length of the tree's in-place label editor by getting its edit control with
        /// TVM_GETEDITCONTROL and sending it EM_SETLIMITTEXT; does nothing when no edit control is
        /// returned.
        /// </summary>
        public static void setTreeViewLabelMaxlen(TreeView tv, int len) {
            if (tv == null) {
                return;
            }
            const int TVM_GETEDITCONTROL = 0x110F;
            const int EM_SETLIMITTEXT = 0xC5;
            IntPtr h = PINVOKE.SendMessage(tv.Handle, TVM_GETEDITCONTROL, IntPtr.Zero, IntPtr.Zero);
            if (h == IntPtr.Zero) {
                return;
            }
            PINVOKE.SendMessage(h, EM_SETLIMITTEXT, (IntPtr)len, IntPtr.Zero);
        }
        /// <summary>
        /// The root cannot be renamed; for other nodes the editor is capped at
        /// GroupInfo.groupNameMaxlen and the node is selected.
        /// </summary>
        private void treeViewGroup_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e) {
            e.CancelEdit = (e.Node == null) || (e.Node == treeViewGroup.Nodes[0]);
            if (e.CancelEdit) {
                StatusBar(global::Launcher.Resource1.ErrorRootGroup, Color.Red);
                return;
            }
            setTreeViewLabelMaxlen(treeViewGroup, GroupInfo.groupNameMaxlen);
            treeViewGroup.SelectedNode = e.Node;
            return;
        }

        /// <summary>
        /// Checks a new group name: a null label means the edit ended without a new text and is
        /// ignored, while blank names, names failing checkGroupName and names already used as a
        /// sibling key are refused by cancelling the edit. On success the node's Name key is set to
        /// the label, and the tree view sets Text itself after the event. The reselection is posted
        /// with BeginInvoke so it runs after the edit has finished.
        /// </summary>
        private void treeViewGroup_AfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
            StatusBar();
            treeViewGroup.BeginInvoke(new MethodInvoker(() => {
                treeViewGroup.SelectedNode = e.Node;
            }));
            if (e.Node == null) {
                return;
            }
            var tv = sender as TreeView;
            if (tv == null) {
                return;
            }
            if (e.Label == null) {
                return;
            }
            if (e.Label.IsNullOrWhiteSpace()) {
                StatusBar(global::Launcher.Resource1.ErrorEmptyInput, Color.Red);
                e.CancelEdit = true;
                return;
            }
            if (!GroupInfo.checkGroupName(e.Label)) {
                StatusBar(global::Launcher.Resource1.ErrorInvalidCode + " (" + GroupInfo.getinvalidchars() + ")", Color.Red);
                e.CancelEdit = true;
                return;
            }
            var tnc = (e.Node.Parent == null) ? treeViewGroup.Nodes : e.Node.Parent.Nodes;
            if (tnc == null) {
                return;
            }
            if (tnc.ContainsKey(e.Label)) {
                StatusBar(global::Launcher.Resource1.ErrorDuplicateGroup, Color.Red);
                e.CancelEdit = true;
                return;
            }
            preUpdate(Operation.RenameGroup);
            e.Node.Name = e.Label;
            postUpdate(true, null);
        }

        /// <summary>
        /// A right-click selects the node under the pointer before the context menu opens, so the
        /// menu acts on it; clicking empty space clears the selection.
        /// </summary>
        private void treeViewGroup_MouseDown(object sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Right) {
                return;
            }
            var tv = sender as TreeView;
            if (tv == null) {
                return;
            }
            tv.SelectedNode = tv.GetNodeAt(e.X, e.Y);
        }

        /// <summary>
        /// Selecting a group lists its commands.
        /// </summary>
        private void treeViewGroup_AfterSelect(object sender, TreeViewEventArgs e) {
            showlistViewCommand(e.Node);
        }
        #endregion
        #region listview
        /// <summary>
        /// Records the clicked row as the insertion point and enables items by selection: edit, run
        /// and open folder need exactly one selected row, delete and copy at least one, top and
        /// bottom a selection that is not every row.
        /// </summary>
        private void contextMenuStripLV_Opening(object sender, CancelEventArgs e) {
            StatusBar();
            var pt = listViewCmd.PointToClient(Cursor.Position);
            var clv = listViewCmd.HitTest(pt);
            if (clv != null && clv.Item != null) {
                _addCommandIndex = clv.Item.Index;
            } else {
                _addCommandIndex = -1;
            }
            var zero = (listViewCmd.Items.Count <= 0);
            var one = (listViewCmd.SelectedItems.Count == 1);
            var mul = (0 < listViewCmd.SelectedItems.Count);
            var all = (listViewCmd.SelectedItems.Count == listViewCmd.Items.Count);
            addItemAToolStripMenuItem.Enabled = true;
            editItemEToolStripMenuItem.Enabled = one;
            deleteItemToolStripMenuItem.Enabled = mul;
            copyToolStripMenuItem.Enabled = mul;
            copyPathToolStripMenuItem.Enabled = mul;
            copyArgToolStripMenuItem.Enabled = mul;
            invokeCommandToolStripMenuItem.Enabled = one;
            explorerToolStripMenuItem.Enabled = one;
            topToolStripMenuItem.Enabled = mul && !all;
            bottomToolStripMenuItem.Enabled = mul && !all;
            selectAllToolStripMenuItem.Enabled = !zero;
            invertSelectionToolStripMenuItem.Enabled = !zero;
            e.Cancel = false;
        }
        /// <summary>
        /// Shows the input dialog and inserts the command into the shown group at the right-clicked
        /// row, or at the end, refusing a duplicate path and argument. The dialog's Command only
        /// carries the values to entryCommand and is disposed in finally.
        /// </summary>
        private void addCommandMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            var command = showCommandInputDlg();
            try {
                if ((command == null) || command.fullpath.IsNullOrWhiteSpace()) {
                    return;
                }
                var group = listViewCmd.Tag as TreeNode;
                if (group == null) {
                    return;
                }
                var groupinfo = group.Tag as GroupInfo;
                if (groupinfo == null) {
                    return;
                }
                var findIndex = groupinfo.find(command.fullpath, command.argument);
                if (0 <= findIndex) {
                    throw new Exception(global::Launcher.Resource1.ErrorDuplicateCommand);
                }

                preUpdate(Operation.AppendCommand);
                var topIndex = listViewCmd.getTopIndexLV(0);
                entryCommand(command.fullpath, command.argument, command.directory, command.alias, null, true, group, _addCommandIndex);
                postUpdate(true, groupinfo);
                selectlistViewCommand(new int[] { groupinfo.find(command.fullpath, command.argument) }, topIndex);
                return;
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                return;
            } finally {
                if (command != null) {
                    command.Dispose();
                    command = null;
                    GC.Collect();
                }
            }
        }
        /// <summary>
        /// Edits the single selected command in place with Set, so the list row, launch item and
        /// any other holder of that instance see the change. Unchanged input returns early; a
        /// changed path or argument that matches another command in the group is refused.
        /// </summary>
        private void editCommandMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            var items = listViewCmd.SelectedItems;
            if (items.Count != 1) {
                return;
            }
            var oldcommand = items[0].Tag as Command;

            var command = showCommandInputDlg(oldcommand);
            try {
                if (command == null) {
                    return;
                }
                if ((command.fullpath == oldcommand.fullpath)
                    && (command.argument == oldcommand.argument)
                    && (command.directory == oldcommand.directory)
                    && (command.alias == oldcommand.alias)) {
                    return;
                }
                var rename = (Command.getUniqueKey(command.fullpath, command.argument) != oldcommand.getUniqueKey());
                var group = listViewCmd.Tag as TreeNode;
                if (group == null) {
                    return;
                }
                var groupinfo = group.Tag as GroupInfo;
                if (groupinfo == null) {
                    return;
                }
                if (rename) {
                    var findIndex = groupinfo.find(command.fullpath, command.argument);
                    if (0 <= findIndex) {
                        throw new Exception(global::Launcher.Resource1.ErrorDuplicateCommand);
                    }
                }

                preUpdate(Operation.EditCommand);
                oldcommand.Set(command.fullpath, command.argument, command.directory, command.alias, null, 0);

                var topIndex = listViewCmd.getTopIndexLV(0);
                int index = items[0].Index;
                showlistViewCommand(group);
                selectlistViewCommand(new int[] { index }, topIndex);
                postUpdate(true, groupinfo);
                return;
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                return;
            } finally {
                if (command != null) {
                    command.Dispose();
                    command = null;
                    GC.Collect();
                }
            }
        }

        /// <summary>
        /// Removes and disposes every selected command, then redraws the list, clamping the
        /// previous top row to the new last row.
        /// </summary>
        private void deleteCommandMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            if (listViewCmd.SelectedItems.Count <= 0) {
                return;
            }
            try {
                var grtn = listViewCmd.Tag as TreeNode;
                var groupinfo = grtn.Tag as GroupInfo;
                preUpdate(Operation.RemoveCommand);

                foreach (ListViewItem item in listViewCmd.SelectedItems) {
                    var command = item.Tag as Command;
                    groupinfo.removeCommand(command);
                    command.Dispose();
                    item.Tag = null;
                }

                var topIndex = listViewCmd.getTopIndexLV(0);
                showlistViewCommand(grtn);
                if (listViewCmd.Items.Count <= topIndex) {
                    topIndex = listViewCmd.Items.Count - 1;
                }
                if (topIndex.isInsideCollection(listViewCmd.Items)) {
                    listViewCmd.TopItem = listViewCmd.Items[topIndex];
                }
                postUpdate(true, groupinfo);
                return;
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(ex.Message, Color.Red);
                return;
            } finally {
                GC.Collect();
            }
        }
        /// <summary>
        /// Moves the selected commands to the top and keeps their order: walking the selection from
        /// the bottom up and moving each to index 0 leaves the first selected row on top. A
        /// contiguous selection already at the top is left alone.
        /// </summary>
        private void topToolStripMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            if (listViewCmd.SelectedItems.Count <= 0) {
                return;
            }
            if ((listViewCmd.SelectedItems[0].Index == 0) && isContinuousSelecting(listViewCmd)) {
                return;
            }
            var group = listViewCmd.Tag as TreeNode;
            var groupinfo = group.Tag as GroupInfo;
            preUpdate(Operation.TopCommand);
            foreach (ListViewItem item in listViewCmd.SelectedItems.Cast<ListViewItem>().Reverse()) {
                var command = item.Tag as Command;
                groupinfo.moveCommand(command, 0);
            }
            var count = listViewCmd.SelectedItems.Count;
            showlistViewCommand(group);
            selectlistViewCommand(Enumerable.Range(0, count).ToArray(), 0);
            postUpdate(true, groupinfo);
        }

        /// <summary>
        /// Moves each selected command to the end in selection order, so selected A then B end up
        /// as ..., A, B; the moved rows are then the last count rows.
        /// </summary>
        private void bottomToolStripMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            if (listViewCmd.SelectedItems.Count <= 0) {
                return;
            }
            if ((listViewCmd.SelectedItems[listViewCmd.SelectedItems.Count - 1].Index == listViewCmd.Items.Count - 1) && isContinuousSelecting(listViewCmd)) {
                return;
            }
            var group = listViewCmd.Tag as TreeNode;
            var groupinfo = group.Tag as GroupInfo;
            preUpdate(Operation.BottomCommand);
            foreach (ListViewItem item in listViewCmd.SelectedItems) {
                var command = item.Tag as Command;
                groupinfo.moveCommand(command, -1);
            }
            var count = listViewCmd.SelectedItems.Count;
            showlistViewCommand(group);
            selectlistViewCommand(Enumerable.Range(listViewCmd.Items.Count - count, count).ToArray());
            listViewCmd.EnsureVisible(listViewCmd.Items.Count - 1);
            postUpdate(true, groupinfo);
        }
        private void selectAllToolStripMenuItem_Click(object sender, EventArgs e) {
            foreach (ListViewItem item in listViewCmd.Items) {
                item.Selected = true;
            }
            return;
        }

        private void invertSelectionToolStripMenuItem_Click(object sender, EventArgs e) {
            foreach (ListViewItem item in listViewCmd.Items) {
                item.Selected = !item.Selected;
            }
            return;
        }
        /// <summary>
        /// One handler for three items: the path item copies full paths, the argument item copies
        /// arguments, and the other copies each command's getToolTip(true) text separated by blank
        /// lines. Clipboard failures are reported in the status bar.
        /// </summary>
        void copyToolStripMenuItem_Click(object sender, EventArgs e) {
            StatusBar();
            var item = sender as ToolStripItem;
            if (item == null) {
                return;
            }
            if (item.Name.IsNullOrWhiteSpace()) {
                return;
            }
            var lvis = listViewCmd.SelectedItems;
            string texts = "";
            foreach (ListViewItem lvi in lvis) {
                var cmd = lvi.Tag as Command;
                if (item == copyPathToolStripMenuItem) {
                    texts += cmd.fullpath + Environment.NewLine;
                    continue;
                }
                if (item == copyArgToolStripMenuItem) {
                    texts += cmd.argument + Environment.NewLine;
                    continue;
                }
                texts += cmd.getToolTip(true) + Environment.NewLine + Environment.NewLine;
            }
            try {
                Clipboard.SetText(texts);
                StatusBar(global::Launcher.Resource1.MsgCopied);
            } catch (Exception ex) {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex);
                StatusBar(global::Launcher.Resource1.ErrorClipboardFailed + " " + ex.Message, Color.Red);
            }
            return;
        }

        private void invokeCommandToolStripMenuItem_Click(object sender, EventArgs e) {
            if (listViewCmd.SelectedItems.Count <= 0) {
                return;
            }
            launchCommand(listViewCmd.SelectedItems[0].Tag as Command);
        }
        private void explorerToolStripMenuItem_Click(object sender, EventArgs e) {
            if (listViewCmd.SelectedItems.Count <= 0) {
                return;
            }
            var command = listViewCmd.SelectedItems[0].Tag as Command;
            if (command == null) {
                return;
            }
            explorerFolder(command.fullpath);
        }

        private void listViewCmd_DoubleClick(object sender, EventArgs e) {
            if (listViewCmd.SelectedItems.Count <= 0) {
                return;
            }
            launchCommand(listViewCmd.SelectedItems[0].Tag as Command);
        }

        /// <summary>
        /// Checkboxes mirror the selection in both directions; _suspending keeps the two handlers
        /// from triggering each other. During a mouse press syncing is off, and MouseUp copies the
        /// selection into the checkboxes for all rows at once.
        /// </summary>
        private void listViewCmd_ItemChecked(object sender, ItemCheckedEventArgs e) {
            if (_suspending) {
                return;
            }
            _suspending = true;
            e.Item.Selected = e.Item.Checked;
            _suspending = false;
        }

        bool _suspending = false;
        private void listViewCmd_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e) {
            if (_suspending) {
                return;
            }
            _suspending = true;
            e.Item.Checked = e.Item.Selected;
            _suspending = false;
        }
        private void listViewCmd_MouseDown(object sender, MouseEventArgs e) {
            _suspending = true;
        }
        private void listViewCmd_MouseUp(object sender, MouseEventArgs e) {
            foreach (ListViewItem item in listViewCmd.Items) {
                item.Checked = item.Selected;
            }
            _suspending = false;
        }

        private void buttonTest_Click(object sender, EventArgs e) {
        }

        private void treeViewGroup_Resize(object sender, EventArgs e) {
        }
        #endregion
        #region entry & view
        /// <summary>
        /// Adds a child group named StrNewGroup, or the first free name of StrNewGroup0,
        /// StrNewGroup1 and so on among the siblings, gives it an empty GroupInfo, expands the
        /// parent and, with beginedit, starts renaming it.
        /// </summary>
        private TreeNode entryGroup(TreeNode parentNode = null, bool beginedit = true, bool saveData = true) {
            if (parentNode == null) {
                parentNode = treeViewGroup.Nodes[0];
            }
            var nodes = parentNode.Nodes;
            var name = global::Launcher.Resource1.StrNewGroup;
            var number = 0;
            // Example: with StrNewGroup and StrNewGroup0 taken, the loop tries StrNewGroup0, then
            // StrNewGroup1, and stops there.
            while (nodes.ContainsKey(name)) {
                name = global::Launcher.Resource1.StrNewGroup + number;
                number++;
            }
            preUpdate(Operation.AppendGroup);
            var node = nodes.Add(name, name, "group.ico", "group.ico");
            parentNode.Expand();
            node.Tag = new GroupInfo();
            if (beginedit) {
                node.BeginEdit();
            }
            postUpdate(true, null);
            return node;
        }

        /// <summary>
        /// Adds a command to group (default: the selected group, then the root) at index, or at the
        /// end for -1, refusing a duplicate path and argument with a status message. The group is
        /// then selected, which raises AfterSelect and relists it when the selection changes, and
        /// with showupdate the list is redrawn scrolled to the last row. Returns whether the
        /// command was added.
        /// </summary>
        private bool entryCommand(string path, string argument = "", string directory = "", string alias = "", Icon icon = null, bool showupdate = true, TreeNode group = null, int index = -1) {
            if (group == null) {
                group = treeViewGroup.SelectedNode;
            }
            if (group == null) {
                group = treeViewGroup.Nodes[0];
            }
            var groupinfo = group.Tag as GroupInfo;
            if (groupinfo == null) {
                return false;
            }
            if (0 <= groupinfo.find(path, argument)) {
                StatusBar(global::Launcher.Resource1.ErrorDuplicateCommand, Color.Red);
                return false;
            }
            groupinfo.addCommand(path, argument, directory, alias, icon, index);
            treeViewGroup.SelectedNode = group;
            treeViewGroup.Focus();
            if (showupdate) {
                showlistViewCommand(group, groupinfo.commandList.Count - 1);
            }
            return true;
        }

        /// <summary>
        /// Rebuilds the list and its image list from the group's commands (the selected node when
        /// group is null), keying each image by the command's unique key. Stores the group in
        /// listViewCmd.Tag, which the list operations use to find the current group, and shows its
        /// name in the label.
        /// </summary>
        private void showlistViewCommand(TreeNode group, int showindex = -1) {
            listViewCmd.BeginUpdate();
            try {
                listViewCmd.Items.Clear();
                imageListLV.Images.Clear();
                if (group == null) {
                    group = treeViewGroup.SelectedNode;
                }
                var groupinfo = group.Tag as GroupInfo;
                if (groupinfo == null) {
                    return;
                }
                foreach (var command in groupinfo.commandList) {
                    var key = command.getUniqueKey();
                    imageListLV.Images.Add(key, command.icon);
                    var item = new ListViewItem(new string[] { command.getDisplayName(), command.argument, command.fullpath }, key);
                    item.Tag = command;
                    listViewCmd.Items.Add(item);
                }
                if (0 <= showindex) {
                    listViewCmd.EnsureVisible(showindex);
                }
                group.Expand();
                group.EnsureVisible();
                listViewCmd.Tag = group;
                labelSelectingGroup.Text = group.Text;
            } finally {
                GC.Collect();
                listViewCmd.EndUpdate();
            }
        }

        private void updateListViewCommand(List<Command> commands) {
            foreach (var command in commands) {
                updateListViewCommand(command);
            }
        }

        /// <summary>
        /// Refreshes the row showing this command: sets its image, resized to the image list size
        /// when the key already exists, and its three columns. Returns false when no row holds the
        /// command.
        /// </summary>
        private bool updateListViewCommand(Command command) {
            foreach (ListViewItem item in listViewCmd.Items) {
                if (command != (item.Tag as Command)) {
                    continue;
                }
                item.ImageKey = command.getUniqueKey();
                var imageIndex = imageListLV.Images.IndexOfKey(item.ImageKey);
                if (imageIndex < 0) {
                    imageListLV.Images.Add(item.ImageKey, command.icon);
                } else {
                    imageListLV.Images[imageIndex] = resizeIcon(command.icon, imageListLV.ImageSize);
                }
                item.SubItems[0].Text = command.getDisplayName();
                item.SubItems[1].Text = command.argument;
                item.SubItems[2].Text = command.fullpath;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Selects the given rows, focuses the first, restores topindex as the top row, then makes
        /// the last and then the first selected row visible so the start of the block ends in view.
        /// Out-of-range indices are skipped; null or empty clears the selection and focus.
        /// </summary>
        private void selectlistViewCommand(int[] indexes, int topindex = -1) {
            if (listViewCmd.Items.Count <= 0) {
                return;
            }
            listViewCmd.SelectedItems.Clear();
            var first = (indexes != null && 0 < indexes.Length) ? indexes[0] : -1;
            var selectlast = -1;
            if (0 <= first) {
                indexes.ToList().ForEach(index => {
                    if (index.isInsideCollection(listViewCmd.Items)) {
                        listViewCmd.Items[index].Selected = true;
                        selectlast = index;
                    }
                });
                if (first.isInsideCollection(listViewCmd.Items)) {
                    listViewCmd.FocusedItem = listViewCmd.Items[first];
                }
            } else {
                listViewCmd.FocusedItem = null;
            }
            if (topindex.isInsideCollection(listViewCmd.Items)) {
                listViewCmd.TopItem = listViewCmd.Items[topindex];
            }
            if (first.isInsideCollection(listViewCmd.Items)) {
                if (first != selectlast && 0 <= selectlast) {
                    listViewCmd.EnsureVisible(selectlast);
                }
                listViewCmd.EnsureVisible(first);
            }
            listViewCmd.Focus();
        }

        /// <summary>
        /// Posts a status message to the UI thread, so it can be called from any thread; a color
        /// marks an error, tints the text and plays a beep, and calling it without arguments clears
        /// the bar. Does nothing before the window handle exists.
        /// </summary>
        public void StatusBar(string msg = "", Color? color = null) {
            if (!IsHandleCreated) {
                return;
            }
            this.BeginInvoke(new MethodInvoker(() => {
                if (color.HasValue) {
                    System.Media.SystemSounds.Beep.Play();
                }
                toolStripStatusLabel1.ForeColor = color ?? SystemColors.WindowText;
                toolStripStatusLabel1.Text = msg;
                toolStripStatusLabel1.AutoToolTip = true;
            }));
        }
        #endregion
    }
}
