/*
 * Keeps one instance running by using a loopback TCP port as both lock and doorbell: a successful
 * connect means another instance is listening, so this one exits once it has rung it. Otherwise
 * this process listens, and a background thread wakes Form1 for each later attempt.
 */
namespace Launcher {
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using System.Windows.Forms;

    static class Program {
        // 二重起動の検出に使うポート (127.0.0.1)
        private const int wakeupPort = 52718;

        [STAThread]
        static void Main() {
            // 既に起動しているときは、それを起こして終了
            try {
                using (var client = new TcpClient()) {
                    client.Connect(IPAddress.Loopback, wakeupPort);
                    return;
                }
            } catch (SocketException) {
            }
            var listener = new TcpListener(IPAddress.Loopback, wakeupPort);
            listener.Start();
            var thread = new Thread(() => {
                while (true) {
                    // The connection carries no data; accepting and closing it is the whole
                    // signal.
                    listener.AcceptTcpClient().Close();
                    Form1.WakeupDoubleExecute();
                }
            });
            thread.IsBackground = true;
            thread.Start();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            ZombieIcon.Clear();
            Application.Run(new Form1());
        }
    }
}
