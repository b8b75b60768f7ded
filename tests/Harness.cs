/*
 * Runs every WinForms test step on one background STA thread fed by a queue, and supplies the
 * FormTests base that prepares files and reaches into Form1 by reflection. Ui.Run posts an action,
 * blocks until it finishes, and rethrows any exception with its original stack. FormTests deletes
 * the save files and the backup and Log folders before and after each test and gives each test its
 * own temp folder. With builds a Form1, creates every handle, runs the body, then stops its timers
 * and restores cultures. Test parallelization is turned off for the assembly, so only one test
 * uses the shared thread and files at a time.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Launcher.Tests {
    // WinForms under Mono is thread-affine: every form is made and driven on this one thread.
    static class Ui {
        /// <summary>
        /// Unbounded; the one thread started below is its only consumer, so queued actions run one
        /// at a time in order.
        /// </summary>
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        static Ui() {
            // No sound card here: Mono's SystemSounds.Beep then holds a pool thread for half a second, starving LoadSettings' Parallel.ForEach.
            var alsa = Path.Combine(Path.GetTempPath(), "launcher-tests-alsa.conf");
            // Routes ALSA's default device to the null output, so a beep returns at once.
            File.WriteAllText(alsa, "pcm.!default { type null }\n");
            Environment.SetEnvironmentVariable("ALSA_CONFIG_PATH", alsa);
            var thread = new Thread(() => {
                foreach (var action in queue.GetConsumingEnumerable()) {
                    action();
                }
            });
            // A background thread lets the test process exit while the thread waits forever on the
            // empty queue.
            thread.IsBackground = true;
            // WinForms clipboard and drag-and-drop need an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action) {
            Exception error = null;
            using (var done = new ManualResetEventSlim()) {
                // done is set in finally, so the caller is released even when the action throws.
                queue.Add(() => {
                    try {
                        action();
                    } catch (Exception e) {
                        error = e;
                    } finally {
                        done.Set();
                    }
                });
                // Calling Run from the UI thread itself would wait here forever, because the
                // queued action could never start.
                done.Wait();
            }
            if (error != null) {
                // Keeps the original stack trace, so xUnit reports the failure where it happened.
                ExceptionDispatchInfo.Capture(error).Throw();
            }
        }
    }

    public abstract class FormTests : IDisposable {
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder.
        /// </summary>
        protected readonly string temp = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Guid.NewGuid().ToString("N"));

        protected FormTests() {
            // Cleaning first also removes files left by an earlier run that stopped before
            // Dispose.
            Clean();
            Directory.CreateDirectory(temp);
        }

        public void Dispose() {
            Clean();
            Directory.Delete(temp, true);
        }

        // Form1 keeps its files beside Application.ExecutablePath: inside `dotnet test` that is the SDK's testhost.
        static void Clean() {
            var dir = Path.GetDirectoryName(Application.ExecutablePath);
            foreach (var file in new[] { LauncherSerializeInfo.getSaveFilename(), LauncherConfig.getSaveFilename() }) {
                File.Delete(file);
            }
            foreach (var sub in new[] { "backup", "Log" }) {
                if (Directory.Exists(Path.Combine(dir, sub))) {
                    Directory.Delete(Path.Combine(dir, sub), true);
                }
            }
        }

        protected static void With(Action<Form1> body) {
            Ui.Run(() => {
                // Tests change the thread's cultures, and the thread is shared, so they are saved
                // here and restored in finally.
                var culture = Thread.CurrentThread.CurrentCulture;
                var uiCulture = Thread.CurrentThread.CurrentUICulture;
                var form = new Form1();
                try {
                    // Creates every control's handle without showing the form, so handlers that
                    // need handles work.
                    Touch(form);
                    body(form);
                } finally {
                    // Turns off background work and disposes the monitor timer, which fires on
                    // pool threads, before the form is disposed, so nothing touches the dead form.
                    Set(form, "_EnableBackground", false);
                    Field<System.Timers.Timer>(form, "__timerMonitor")?.Dispose();
                    form.Dispose();
                    // Drains messages the disposal posted before the next action runs on this
                    // thread.
                    Pump();
                    Thread.CurrentThread.CurrentCulture = culture;
                    Thread.CurrentThread.CurrentUICulture = uiCulture;
                }
            });
        }

        static void Touch(Control control) {
            // Reading Handle forces it to be created; ToInt64 only uses the value.
            control.Handle.ToInt64();
            foreach (Control child in control.Controls) {
                Touch(child);
            }
        }

        protected static void Pump() {
            // A fixed five passes let messages that were posted while earlier messages were
            // handled be processed as well.
            for (var i = 0; i < 5; i++) {
                Application.DoEvents();
            }
        }

        protected static T Field<T>(object target, string name) {
            // GetField returns null for an unknown name, so a wrong name fails with a
            // NullReferenceException.
            return (T)target.GetType().GetField(name, All).GetValue(target);
        }

        protected static void Set(object target, string name, object value) {
            target.GetType().GetField(name, All).SetValue(target, value);
        }

        protected static object Call(object target, string name, params object[] args) {
            // Single throws when no method, or more than one method, has this name and fits the
            // arguments.
            var method = target.GetType().GetMethods(All).Single(m => m.Name == name && Fits(m.GetParameters(), args));
            try {
                return method.Invoke(target, args);
            } catch (TargetInvocationException e) {
                // Rethrows the handler's own exception; the bare throw after it never runs but
                // lets the catch block end in a throw.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        static bool Fits(ParameterInfo[] parameters, object[] args) {
            // A null argument fits any reference-type parameter, so ("postUpdate", false, null)
            // matches a bool then a reference parameter; other arguments must be assignable.
            return parameters.Length == args.Length && parameters.Zip(args, (p, a) =>
                a == null ? !p.ParameterType.IsValueType : p.ParameterType.IsAssignableFrom(a.GetType())).All(fits => fits);
        }

        protected static string Status(Form1 form) {
            // Pumps first so status updates that were posted to the message loop are shown.
            Pump();
            return Field<ToolStripStatusLabel>(form, "toolStripStatusLabel1").Text;
        }

        protected static TreeNode Root(Form1 form) {
            return Field<TreeView>(form, "treeViewGroup").Nodes[0];
        }

        protected static GroupInfo Info(TreeNode node) {
            return (GroupInfo)node.Tag;
        }

        // The tree as text: "path[command argument|alias,...]" for every group.
        protected static string Dump(TreeNodeCollection nodes, string parent = "") {
            // Each path is the parent path joined with the node text; Trim drops the trailing
            // space a group with no children leaves.
            return string.Join(" ", nodes.Cast<TreeNode>().Select(node => {
                var path = GroupInfo.joinGroupPath(parent, node.Text);
                var commands = Info(node).commandList.Select(c => c.fullpath + " " + c.argument + "|" + c.alias);
                return (path + "[" + string.Join(",", commands) + "] " + Dump(node.Nodes, path)).Trim();
            }));
        }

        protected string NewFile(string name, string text = "") {
            var path = Path.Combine(temp, name);
            File.WriteAllText(path, text);
            return path;
        }

        protected static bool AddCommand(Form1 form, string path, string argument = "", string alias = "", TreeNode group = null) {
            // Returns entryCommand's bool result; the group defaults to the root node.
            return (bool)Call(form, "entryCommand", path, argument, "", alias, null, true, group ?? Root(form), -1);
        }

        protected static TreeNode AddGroup(Form1 form, TreeNode parent) {
            return (TreeNode)Call(form, "entryGroup", parent, false, true);
        }

        // Answers the modal InputDlg from its own message loop; cancels it if OK did not close it.
        protected static void Answer(Action<Form> fill) {
            // Started before the click that opens the dialog, the timer runs inside the dialog's
            // modal loop. The first tick that finds a visible InputDlg fills it and clicks OK, and
            // the next tick closes it if OK left it open. With no dialog it gives up after 100
            // ticks, about 5 seconds.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            var ticks = 0;
            Form answered = null;
            timer.Tick += (s, e) => {
                if (answered != null) {
                    if (answered.Visible) {
                        answered.Close();
                    }
                    timer.Dispose();
                    return;
                }
                answered = Application.OpenForms.OfType<InputDlg>().FirstOrDefault(f => f.Visible);
                if (answered != null) {
                    fill(answered);
                    ((Button)answered.Controls["buttonOK"]).PerformClick();
                } else if (++ticks > 100) {
                    timer.Dispose();
                }
            };
            timer.Start();
        }
    }
}
