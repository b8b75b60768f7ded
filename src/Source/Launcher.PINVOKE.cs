/*
 * Wraps the Win32 user32, kernel32, psapi, shlwapi and shell32 calls the launcher uses, with small
 * managed helpers that turn native results into .NET values. Each helper follows the same pattern:
 * fill a struct or a fixed-size StringBuilder through a private or public extern, then return a
 * Rectangle, string or Icon. GetIcon, GetFolderIcon and GetSpecialFolderIcon all end in
 * getShellIcon, which copies the shell's icon and then destroys the native handle, so callers own
 * only managed objects. Utils.getHwndText and the DragDropHelper COM class sit alongside these
 * declarations in the same file.
 */
namespace Launcher {
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Text;

    // Win32 API の宣言 (user32, kernel32, psapi, shlwapi, shell32)
    public static class PINVOKE {

        /// <summary>
        /// Also sets the inline size of SHFILEINFO.szDisplayName, so the struct matches the native
        /// layout that SHGetFileInfo fills.
        /// </summary>
        public const int MAX_PATH = 260;

        /// <summary>
        /// Passed as wParam with WM_SYSCOMMAND to ask a minimized or maximized window to return to
        /// its normal size.
        /// </summary>
        public const int SC_RESTORE = 0xF120;

        public enum WINMSG : uint {
            /// <summary>
            /// With wParam 0 the window stops repainting, and with 1 it repaints again; the repaint
            /// is usually forced afterwards with RedrawWindow.
            /// </summary>
            WM_SETREDRAW = 0x000B,
            WM_SYSCOMMAND = 0x0112,
        }

        /// <summary>
        /// These special handles stand in for a real window handle as the z-order target; TOPMOST
        /// (-1) and NOTOPMOST (-2) use negative values.
        /// </summary>
        public static readonly IntPtr HWND_TOP = new IntPtr(0);
        public static readonly IntPtr HWND_BOTTOM = new IntPtr(1);
        public static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        public static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

        /// <summary>
        /// Combined bitwise; for example Invalidate | Erase | AllChildren | UpdateNow = 0x0185
        /// repaints a window and all its children at once.
        /// </summary>
        [Flags]
        public enum RedrawWindowFlags : uint {
            Invalidate = 0x0001,
            Erase = 0x0004,
            NoInternalPaint = 0x0010,
            AllChildren = 0x0080,
            UpdateNow = 0x0100,
            Frame = 0x0400,
        }

        // SetWindowPos のフラグ
        [Flags]
        public enum SWP : uint {
            NOSIZE = 0x0001,
            NOMOVE = 0x0002,
            NOZORDER = 0x0004,
            NOREDRAW = 0x0008,
            NOACTIVATE = 0x0010,
            FRAMECHANGED = 0x0020,
            SHOWWINDOW = 0x0040,
            HIDEWINDOW = 0x0080,
            NOCOPYBITS = 0x0100,
            NOOWNERZORDER = 0x0200,
            NOSENDCHANGING = 0x0400,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT {
            public int x;
            public int y;

            public POINT(int x, int y) {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SIZE {
            public int cx;
            public int cy;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct COLORREF {
            public uint ColorDWORD;

            /// <summary>
            /// COLORREF keeps red in the low byte, then green, then blue, and ignores the top byte;
            /// 0x00332211 gives R=0x11, G=0x22, B=0x33, and FromArgb fills alpha with 255.
            /// </summary>
            public static explicit operator Color(COLORREF c) {
                return Color.FromArgb((int)(c.ColorDWORD & 0xFF), (int)((c.ColorDWORD >> 8) & 0xFF), (int)((c.ColorDWORD >> 16) & 0xFF));
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        /// <summary>
        /// The ByValTStr fields are fixed-length inline character arrays, so Marshal.SizeOf
        /// includes them; CharSet.Auto here must match the SHGetFileInfo import, or the string
        /// widths would not match the entry point that gets called.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        /// <summary>
        /// Returning true continues EnumChildWindows and returning false stops it early.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        #region user32

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// This enum overload calls the same native function without a cast at each call site,
        /// because WINMSG has uint as its underlying type.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(IntPtr hWnd, WINMSG Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PostMessage(IntPtr hWnd, WINMSG Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", EntryPoint = "GetClientRect")]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// A failed call and a truly empty client area both come back as Rectangle.Empty, so
        /// callers cannot tell the two apart.
        /// </summary>
        public static Rectangle GetClientRect(IntPtr hWnd) {
            RECT rect;
            if (!GetClientRect(hWnd, out rect)) {
                return Rectangle.Empty;
            }
            return Rectangle.FromLTRB(rect.left, rect.top, rect.right, rect.bottom);
        }

        /// <summary>
        /// A HandleRef with a null wrapper keeps no managed object alive; it only carries the raw
        /// handle to the HandleRef-typed imports.
        /// </summary>
        public static HandleRef HR(IntPtr hWnd) {
            return new HandleRef(null, hWnd);
        }

        public static HandleRef HRE(IntPtr hWnd) {
            // Returns exactly what HR returns.
            return HR(hWnd);
        }

        [DllImport("user32.dll")]
        public static extern bool RedrawWindow(HandleRef hWnd, IntPtr lprcUpdate, IntPtr hrgnUpdate, RedrawWindowFlags flags);

        [DllImport("user32.dll")]
        public static extern bool UpdateWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        /// <summary>
        /// Names longer than 255 characters are cut to fit the buffer; the length result is
        /// ignored, so a failed call yields an empty string.
        /// </summary>
        public static string GetClassName(IntPtr hWnd) {
            var sb = new StringBuilder(256);
            GetClassName(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, string lpszWindow);

        /// <summary>
        /// The call is synchronous, so the callback delegate has to stay reachable only while it
        /// runs.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClipboardFormatName(uint format, StringBuilder lpszFormatName, int cchMaxCount);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(HandleRef hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        internal static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        #endregion

        #region kernel32, psapi, shlwapi

        /// <summary>
        /// Returns the number of characters copied, or the required size if nBufferLength is too
        /// small, or 0 when the file is not found.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern uint SearchPath(string lpPath, string lpFileName, string lpExtension, int nBufferLength, StringBuilder lpBuffer, out IntPtr lpFilePart);

        /// <summary>
        /// Returns IntPtr.Zero on failure; a non-zero handle must be released with CloseHandle.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, int dwProcessId);

        [DllImport("kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// With hModule set to IntPtr.Zero it returns the path of the process's main executable.
        /// </summary>
        [DllImport("psapi.dll", CharSet = CharSet.Auto)]
        public static extern uint GetModuleFileNameEx(IntPtr hProcess, IntPtr hModule, StringBuilder lpBaseName, int nSize);

        [DllImport("shlwapi.dll", CharSet = CharSet.Auto)]
        public static extern bool PathIsNetworkPath(string pszPath);

        #endregion

        #region shell32

        private const uint SHGFI_ICON = 0x000000100;
        private const uint SHGFI_DISPLAYNAME = 0x000000200;
        private const uint SHGFI_LARGEICON = 0x000000000;
        private const uint SHGFI_SMALLICON = 0x000000001;
        private const uint SHGFI_OPENICON = 0x000000002;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x000000010;
        private const uint FILE_ATTRIBUTE_DIRECTORY = 0x00000010;

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        // シェルの表示名
        public static string GetDisplayName(string path) {
            var shfi = new SHFILEINFO();
            // With SHGFI_DISPLAYNAME the function returns non-zero on success, so zero is treated
            // as failure and gives an empty string.
            if (SHGetFileInfo(path, 0, ref shfi, (uint)Marshal.SizeOf(shfi), SHGFI_DISPLAYNAME) == IntPtr.Zero) {
                return "";
            }
            return shfi.szDisplayName;
        }

        public static Icon GetIcon(string path, bool small) {
            // No attributes and no SHGFI_USEFILEATTRIBUTES are passed, so the shell reads the real
            // file; the result is null when the shell returns no icon.
            return getShellIcon(path, 0, SHGFI_ICON | (small ? SHGFI_SMALLICON : SHGFI_LARGEICON));
        }

        // path が空のときは通常のフォルダのアイコン
        public static Icon GetFolderIcon(string path, bool small, bool open) {
            // SHGFI_LARGEICON is 0, so "large" adds no bit; small and open gives 0x100 | 0x001 |
            // 0x002 = 0x103.
            var flags = SHGFI_ICON | (small ? SHGFI_SMALLICON : SHGFI_LARGEICON) | (open ? SHGFI_OPENICON : 0);
            if (String.IsNullOrEmpty(path)) {
                // SHGFI_USEFILEATTRIBUTES makes the shell skip the disk and use only the directory
                // attribute, so the name "folder" yields the generic folder icon.
                return getShellIcon("folder", FILE_ATTRIBUTE_DIRECTORY, flags | SHGFI_USEFILEATTRIBUTES);
            }
            return getShellIcon(path, FILE_ATTRIBUTE_DIRECTORY, flags);
        }

        public static Icon GetSpecialFolderIcon(Environment.SpecialFolder folder, bool small) {
            // GetFolderPath returns an empty string for a folder that does not exist on this
            // machine, which falls through to the generic folder icon.
            return GetFolderIcon(Environment.GetFolderPath(folder), small, false);
        }

        // シェルのアイコンを複製して、シェルのハンドルは解放する
        private static Icon getShellIcon(string path, uint attributes, uint flags) {
            var shfi = new SHFILEINFO();
            // The return value is not checked; a freshly built SHFILEINFO has a zero hIcon, so a
            // non-zero hIcon after the call means an icon was produced.
            SHGetFileInfo(path, attributes, ref shfi, (uint)Marshal.SizeOf(shfi), flags);
            if (shfi.hIcon == IntPtr.Zero) {
                return null;
            }
            try {
                // Icon.FromHandle does not take ownership of the handle, so Clone makes an
                // independent icon and the finally block can destroy the shell handle even if
                // Clone throws.
                using (var icon = Icon.FromHandle(shfi.hIcon)) {
                    return (Icon)icon.Clone();
                }
            } finally {
                DestroyIcon(shfi.hIcon);
            }
        }

        #endregion
    }

    /// <summary>
    /// Combined and cast to uint for OpenProcess; querying information together with reading memory
    /// is the pair of rights that GetModuleFileNameEx needs.
    /// </summary>
    [Flags]
    public enum PROCESS_ACCESS : uint {
        PROCESS_VM_READ = 0x0010,
        PROCESS_QUERY_INFORMATION = 0x0400,
    }

    public static partial class Utils {
        // ウィンドウのテキスト
        public static string getHwndText(IntPtr hWnd) {
            // Titles longer than 255 characters are cut, and a window with no title or a failed
            // call gives an empty string.
            var sb = new StringBuilder(256);
            PINVOKE.GetWindowText(hWnd, sb, sb.Capacity);
            return sb.ToString();
        }
    }

    internal static partial class DropTargetWrappaer {
        // シェルのドラッグイメージ ヘルパー (CLSID_DragDropHelper)
        [ComImport]
        [Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
        public class DragDropHelper {
        }
    }
}
