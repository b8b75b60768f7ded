using ExtensionMethods;

using System;
using System.Drawing;
using System.IO;
using System.Linq.Expressions;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace Launcher {
  public static partial class Utils {
    #region ワイルドな便利メソッド

    /// <summary>
    /// scSleepする
    /// </summary>
    /// <param name="wait">ms</param>
    public static bool
    DoEventsSleep(int wait, Func<bool> func = null) {
      DateTime now = DateTime.Now;
      do {
        if(func != null && func.Invoke()) {
          return true;
        }
        Application.DoEvents();
        System.Threading.Thread.Sleep(10);
      } while((DateTime.Now - now).TotalMilliseconds < wait);
      return false;
    }

    #endregion

    /// <summary>
    /// ComboBoxの項目を文字とか乗っけて盛りつける奴
    /// ドロップダウンリストの各要素のサイズ指定とかしないといけない
    /// </summary>
    public static void
    ComboBoxDrawItem(ComboBox cb, DrawItemEventArgs e) {
      //項目の背景を描く
      e.DrawBackground();
      //項目の文字列を取得
      string itemText = (e.Index.isInsideCollection(cb.Items)) ?
        cb.Items[e.Index].ToString() : cb.Text;
      //文字列を描画する色の決定した。Brushでないとダメ
      using(Brush fntBrush = new SolidBrush(e.ForeColor)) {
        //文字表示がちょっと下がるようにオフセット計算
        float offset = (e.Bounds.Height -
                        e.Graphics.MeasureString(itemText, cb.Font).Height) / 2.0f;
        //文字列を描画
        e.Graphics.DrawString(itemText, cb.Font, fntBrush,
                              e.Bounds.X, e.Bounds.Y + offset);
      }
      //フォーカスされた項目を表す四角を描く
      e.DrawFocusRectangle();
    }

    public static void
    InvalidateWindow(IntPtr hWnd) {
      PINVOKE.RedrawWindow(
                           PINVOKE.HR(hWnd), IntPtr.Zero, IntPtr.Zero,
                           PINVOKE.RedrawWindowFlags.Invalidate |
                           PINVOKE.RedrawWindowFlags.Erase |
                           PINVOKE.RedrawWindowFlags.NoInternalPaint |
                           PINVOKE.RedrawWindowFlags.AllChildren |
                           PINVOKE.RedrawWindowFlags.UpdateNow |
                           PINVOKE.RedrawWindowFlags.Frame
                          );
      PINVOKE.UpdateWindow(hWnd);
    }

    ///ユーザーが最小化している時は最小化解除
    public static void
    RestoreMinimizedWindow(Form form) {
      if(form is null) {
        return;
      }
      if(form.WindowState != FormWindowState.Minimized) {
        return;
      }
      //最小化を元に戻すメッセージを送信する
      PINVOKE.PostMessage(
                          form.Handle,
                          PINVOKE.WINMSG.WM_SYSCOMMAND,
                          (IntPtr)PINVOKE.SC_RESTORE // = 0xF120
                                  ,
                          IntPtr.Zero
                         );
    }

    /// <summary>
    /// パスの妥当性のチェック
    /// typeof(System.IO.PathTooLongException).FullName
    ///  System.IO.PathTooLongException + { 名前は、259 文字を超えることはできません。}
    /// Path.GetFullPath
    /// </summary>
    public static string
    CheckFileName(String path) {
      try {
        System.IO.Path.GetFullPath(path);
        return "";
      } catch(Exception e) {
        return e.Message;
      }
    }

    /// <summary>
    /// pathは.exeを追加するので、.exe以外を指定してはいけない。
    /// pathの拡張子が抜けていても、動く。
    /// pathの.exeが抜けているのは、動く。パス、重要。
    /// path は null でもよく、その場合は現在のディレクトリが使用されます。
    /// 検索対象を見つけた場合は、そのパス名を返します。見つけることができなかった場合は、空の文字列を返します。
    ///
    /// Searches for files and subdirectories in the specified path,
    /// * ファイル名にはWindowsがサポート可能な拡張子を付けます
    ///
    /// nSearch.ExeTool.SearchExePath
    /// </summary>
    public static string
    SearchExePath(string path) {
      IntPtr lpPath     = IntPtr.Zero;
      StringBuilder b = new StringBuilder(PINVOKE.MAX_PATH);
      string dname      = Path.GetDirectoryName(path);
      string name       = Path.GetFileNameWithoutExtension(path);
      PINVOKE.SearchPath(
                         (dname.IsNullOrWhiteSpace()) ? null : dname,
                         name, ".exe", b.Capacity, b, out lpPath
                        );
      return b.ToString();
    }

    /// <summary>
    /// 現在アクティブなウィンドウのプロセスIDを返す
    /// </summary>
    /// <returns>現在のild ウィンドウ ハンドルに関連付けられているプロセス ID</returns>
    public static int
    GetForegroundWindowProcessId() {
      return GetWindowProcessId(IntPtr.Zero);
    }
    public static int
    GetWindowProcessId(IntPtr hWnd) {
      try {
        if(hWnd == IntPtr.Zero) {
          hWnd = PINVOKE.GetForegroundWindow();
          if(!PINVOKE.IsWindowVisible(hWnd)) {
            return -1;
          }
        }
        uint pProcessId;
        PINVOKE.GetWindowThreadProcessId(hWnd, out pProcessId);
        return (int)pProcessId;
      } catch(Exception e) {
        ("Exception " + e).debugLogging();
      }
      return -1;
    }

    /// <summary>
    /// チラツキ防止
    /// </summary>
    public static void
    SuspendRedraw(Control ctrl) {
      PINVOKE.SendMessage(
                          ctrl.Handle,
                          PINVOKE.WINMSG.WM_SETREDRAW,
                          (IntPtr)0,
                          (IntPtr)0
                         ); //描画停止
    }
    public static void
    ResumeRedraw(Control ctrl) {
      PINVOKE.SendMessage(
                          ctrl.Handle,
                          PINVOKE.WINMSG.WM_SETREDRAW,
                          (IntPtr)1,
                          (IntPtr)0
                         ); //描画再開
      ctrl.Invalidate();
    }

    /// <summary>
    /// デバッグ用のコードを簡潔に書くためのデリゲートで、コードを直接渡そうとすると何も作動しない
    /// </summary>
    public static Action<string, IntPtr> DebugHwnd = (text, hwnd) => {
#if DEBUG
      if(hwnd != IntPtr.Zero) {
        text.debugLogging();
        try {
          StringBuilder className = new StringBuilder(256);
          PINVOKE.GetClassName(hwnd, className, className.Capacity);
          ("hwnd " + hwnd + " title " + Utils.getHwndText(hwnd) +
           " class " + className +
           " parent " + PINVOKE.GetParent(
                                          PINVOKE.HRE(
                                                      PINVOKE.FindWindowEx(
                                                                           hwnd, IntPtr
                                                                               .Zero, null, null
                                                                          )
                                                     )
                                         )).debugLogging();
        } catch(Exception e) {
          ("Error getting One of the 下位window attributes from hwnd " + hwnd +
           "\r\nError message " + e.Message).debugLogging();
        }
      } else {
        text.debugLogging();
      }
#endif //DEBUG
    };
  }
}
