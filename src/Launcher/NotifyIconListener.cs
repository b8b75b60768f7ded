/*
 * Subclasses the hidden window behind a NotifyIcon, found by reflection, to filter its messages
 * before they reach it. WM_CLOSE is swallowed. While Enabled is false, double-clicks and
 * right-button releases on the tray icon beep and are dropped. Right releases are also dropped
 * while the main form reports that its launch menu is updating. All other messages pass on to the
 * base WndProc. If no handle is found, the instance stays unattached and filters nothing.
 */
using System;
using System.Windows.Forms;
using ExtensionMethods;
using System.ComponentModel;
using System.Media;

namespace Launcher
{
    public class NotifyIconListener : NativeWindow
    {
        public NotifyIconListener(NotifyIcon notifyIcon)
        {
            if (notifyIcon == null)
                return;

            var notifyIconWindowHandle = GetNotifyIconWindowHandle(notifyIcon);

            if (notifyIconWindowHandle == IntPtr.Zero)
            {
                return; // Could not find Window handle to subclass
            }
            AssignHandle(notifyIconWindowHandle);
            // Releases the subclass when the icon is disposed, so the window's procedure no longer
            // routes through this object.
            notifyIcon.Disposed += (s, e) => ReleaseHandle();
        }

        private bool enabled;
        [DefaultValue(false)]
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
            }
        }

        public static IntPtr GetNotifyIconWindowHandle(NotifyIcon notifyIcon)
        {
            // Find internal window
            try
            {
                // Reads the non-public instance field "window". A missing field, a null value or a
                // reflection exception all yield IntPtr.Zero.
                var field = typeof(NotifyIcon).GetField("window", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                if (field == null)
                {
                    return IntPtr.Zero; // internal member couldn't be found
                }
                var window = field.GetValue(notifyIcon) as NativeWindow;
                if (window == null)
                {
                    return IntPtr.Zero; // window handle hasn't been initialized
                }
                return window.Handle;
            }
            catch (Exception ex)
            {
                ExtensionMethods.MyExtensions.debugLogging("Exception " + ex.ToString());
                return IntPtr.Zero;
            }
        }

        bool _mouseDown = false;

        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                // Returning without calling base keeps the hidden window from acting on WM_CLOSE.
                case 16: // WM_CLOSE 0x0010
                    return;
                case 2048: // tray icon callback message 0x0800
                    // For the tray callback message, LParam carries the mouse message that
                    // happened on the icon.
                    switch ((int)m.LParam)
                    {
                        case 515: // WM_LBUTTONDBLCLK 0x0203
                            if (!enabled) // ignore click
                            {
                                SystemSounds.Beep.Play();
                                return;
                            }
                            break;
                        case 516: // WM_RBUTTONDOWN 0x0204
                            _mouseDown = true;
                            break;
                        case 517: // WM_RBUTTONUP 0x0205
                            // Returning here means the NotifyIcon never receives the right-button
                            // release.
                            if (!enabled || (Form1._mainForm != null && Form1._mainForm._isUpdatingLaunchMenu))
                            {
                                SystemSounds.Beep.Play(); // ignore click
                                return;
                            }
                            _mouseDown = false;
                            break;
                        default:
                            _mouseDown = false;
                            break;

                    }
                    break;
            }
            base.WndProc(ref m);
        }
    }

}
