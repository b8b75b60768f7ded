// Stands in for WPF's PresentationCore.dll: System.Windows.Input.Keyboard.IsKeyDown, which asks the
// X server (XQueryKeymap) whether the key is down now; false where there is no display.
using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows.Input {
    public static class Keyboard {
        const string X11 = "libX11.so.6";
        [DllImport(X11)] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport(X11)] static extern byte XKeysymToKeycode(IntPtr display, UIntPtr keysym);
        [DllImport(X11)] static extern int XQueryKeymap(IntPtr display, byte[] keys);

        static readonly object gate = new object();
        static IntPtr display;
        static bool opened;

        // The X keysym of a key, 0 for a key this stand-in does not know.
        static uint Keysym(Key key) {
            switch (key) {
                case Key.LeftShift: return 0xffe1;
                case Key.RightShift: return 0xffe2;
                case Key.LeftCtrl: return 0xffe3;
                case Key.RightCtrl: return 0xffe4;
                default: return 0;
            }
        }

        public static bool IsKeyDown(Key key) {
            lock (gate) {
                if (!opened) {
                    opened = true;
                    try { display = XOpenDisplay(IntPtr.Zero); } catch (DllNotFoundException) { }
                }
                uint sym = Keysym(key);
                if (display == IntPtr.Zero || sym == 0) return false;
                int code = XKeysymToKeycode(display, new UIntPtr(sym));
                var keys = new byte[32];
                XQueryKeymap(display, keys);
                return code != 0 && (keys[code / 8] & (1 << (code % 8))) != 0;
            }
        }
    }
}
