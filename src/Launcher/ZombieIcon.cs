using System;
using System.Collections.Generic;
using System.Drawing;

namespace Launcher
{
    /// <summary>
    /// Utility methods for dealing with zombie notification icons in the System Tray and the notification area.
    /// </summary>
    /// <remarks>
    /// <para>
    /// A 'Zombie' notification icon is an icon that <strong>appears</strong> to be in the notification area, but when you try to hover over it with the mouse, a tooltip
    /// doesn't appear. Similarly, when you click on the icon, nothing will happen. A zombie icon can be as a result of an application crashing, but keeps the notification icon
    /// visible in the notification area.
    /// </para>
    /// </remarks>
    public static class ZombieIcon
    {
        /// <summary>
        /// Sends fake mouse moves over every tray toolbar, the overflow one included, so the shell
        /// looks at each icon and drops those whose owner is gone.
        /// </summary>
        public static void Clear()
        {
            IntPtr hWndOverflow = PINVOKE.FindWindow("NotifyIconOverflowWindow", null); // Get overflow notification area toolbar
            if (hWndOverflow != IntPtr.Zero)
            {
                hWndOverflow = PINVOKE.FindWindowEx(hWndOverflow, IntPtr.Zero, "ToolbarWindow32", "Overflow Notification Area");
                Stroke(hWndOverflow);
            }

            IntPtr hwnd = PINVOKE.FindWindow("Shell_TrayWnd", null);
            if (hwnd == IntPtr.Zero ) return;

            hwnd = PINVOKE.FindWindowEx(hwnd, IntPtr.Zero, "TrayNotifyWnd", null);
            if (hwnd == IntPtr.Zero ) return;

            // The callback returns true to keep going through every descendant of the tray area,
            // stroking each ToolbarWindow32 it meets.
            PINVOKE.EnumChildWindows (hwnd, new PINVOKE.EnumWindowsProc((hWndChild, lParam) =>
                {
                    if (hWndChild != IntPtr.Zero && "ToolbarWindow32".Equals(PINVOKE.GetClassName(hWndChild), StringComparison.OrdinalIgnoreCase))
                    {
                        ZombieIcon.Stroke(hWndChild);
                    }
                  
                    return true;
                }), IntPtr.Zero);
        }

        private static PINVOKE.EnumWindowsProc de;

        private static void Stroke(IntPtr hWnd)
        {
            if (hWnd == IntPtr.Zero) return;

            Rectangle rect = PINVOKE.GetClientRect( hWnd );

            foreach (var point in EnumPoints(rect))
            {
                // Packs client coordinates as y in the high word and x in the low: (24, 10) gives
                // (10 << 16) + 24 = 655384. Posted messages are queued without waiting.
                PINVOKE.PostMessage(hWnd, 512u /* WM_MOUSEMOVE */, IntPtr.Zero, new IntPtr((point.Y << 16) + point.X));
            }
            
        }

        /// <summary>
        /// Steps 5 px from bottom-right back to 0, edges included. A rectangle 24 wide and 10 high
        /// gives y = 10, 5, 0 times x = 24, 19, 14, 9, 4, so 15 points. An empty rectangle gives
        /// none.
        /// </summary>
        private static IEnumerable<Point> EnumPoints(Rectangle rect)
        {
            if (rect.Width > 0 && rect.Height > 0)
            {
                for (int yy = rect.Bottom; yy >= 0; yy -= 5)
                {
                    for (int xx = rect.Right; xx >= 0; xx -= 5)
                    {
                        yield return new Point(xx, yy);
                    }
                }
            }
        }
    }
}
