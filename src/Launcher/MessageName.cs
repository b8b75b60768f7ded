using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows.Forms;
using ExtensionMethods;
using System.Text;
using System.Linq;

namespace WindowsMessage  // System Tray Messenger
{
    /// <summary>
    /// Immediate callers must hold unmanaged-code permission. The demand is checked when the caller
    /// is linked, not on every call.
    /// </summary>
    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
    public class MessageWatcher : IMessageFilter, IDisposable
    {
        // Implement IMessageFilter
        public bool PreFilterMessage(ref Message m)
        {
            // Returning false never consumes a message, so every message still reaches its window.
            // The filter only observes.
            return false;
        }

        /// <summary>
        /// Registering in the constructor keeps the filter live until Dispose. An instance that is
        /// never disposed stays in the application's filter list.
        /// </summary>
        public MessageWatcher()
        {
            Application.AddMessageFilter(this);
        }
        public void Dispose()
        {
            Application.RemoveMessageFilter(this);
        }
    }

    public static class MessageName
    {
        /// <summary>
        /// Maps WMS names to their values. It is built once, on the first GetName call that reaches
        /// the enum lookup.
        /// </summary>
        private static Dictionary<string, WMS> _wms = null;
        private static Dictionary<uint, string> _cacheWM = new Dictionary<uint, string>();

        #region Windows Messages codes

        // Microsoft has conveniently provided [lists of Windows Messages]. 
        //[lists of Windows Messages]: http://msdn.microsoft.com/library/en-us/winui/winui/windowsuserinterface/userinput/windowmessages/aboutwindowmessages.asp

        // Unfortunately, they didn't provide a means of mapping message codes to human-readable names, so this maps them by name lookup in the WMS enum.

        #endregion

        public static string GetName(uint msg, string prefix = "")
        {
            // Ranges are tested in this order: above 0xFFFF is reserved, 0xC000-0xFFFF is
            // registered, then an exact enum name, then the reflect, user and app offsets. Any
            // exception gives "(Unknown)". An empty or blank prefix matches every name.
            try
            {
                if (msg > ushort.MaxValue)
                {
                    return "(Reserved by the system)";
                }
                else if (msg.isInside(0xC000u, 0xFFFFu))
                {
                    return GetRegisteredMessageName(msg); // A registered message
                }

                // Objects needed to determine the name of a message
                if (_wms == null)
                {
                    // An enum value with several names keeps every name here. findWM returns the
                    // first one that passes its filters.
                    _wms = new Dictionary<string, WMS>();             // Dictionary for caching reverse lookup
                    var names = Enum.GetNames(typeof(WMS));             // Fetch list of all possible names
                    foreach (var name in names)
                    {
                        var value = Enum.Parse(typeof(WMS), name);      // Get value
                        _wms.Add(name, (WMS)value);
                    }
                }

                // Names ending in FIRST or LAST mark ranges and share a value with a real message,
                // so they are skipped. When nothing matches, FirstOrDefault yields a default pair
                // whose Key is null.
                Func<uint, KeyValuePair<string, WMS>> findWM = m => _wms.FirstOrDefault(p => (uint)p.Value == m && !p.Key.EndsWith("FIRST") && !p.Key.EndsWith("LAST")
                                                                                                   && (string.IsNullOrWhiteSpace(prefix) || p.Key.StartsWith(prefix)));
                var x = findWM(msg); // Find matching code
                if (x.Equals(default(KeyValuePair<string, WMS>)) || x.Key.IsNullOrWhiteSpace())
                {
                    // This range overlaps the WM_USER range, so the reflected base message is
                    // tried first. For example, 0x2111 is looked up as 0x0111 and, if named,
                    // returned with a "WM_REFLECT + " prefix.
                    if (msg.isInside(0x2000u, 0x7FFFu)) // WM_REFLECT range
                    {
                        x = findWM((msg - 0x2000u));
                        if (!x.Equals(default(KeyValuePair<string, WMS>)) && !x.Key.IsNullOrWhiteSpace())
                        {
                            return "WM_REFLECT + " + x.Key;
                        }
                    }
                    if (msg.isInside(0x400u, 0x7FFFu))
                    {
                        // Example: 0x0401 gives "WM_USER + 1".
                        return "WM_USER + " + (msg - 0x400);
                    }
                    else if (msg.isInside(0x8000u, 0xBFFFu))
                    {
                        // Example: 0x8005 gives "WM_APP + 5".
                        return "WM_APP + " + (msg - 0x8000);
                    }
                    else
                    {
                        return "(Unknown)";
                    }
                }

                return x.Key;
            }
            catch (Exception)
            {
                return "(Unknown)";
            }
        }

        // [Registered Messages](http://msdn.microsoft.com/library/en-us/winui/winui/windowsuserinterface/windowing/windows/aboutwindows.asp)
        // At run time, an application can obtain a message value in the range 0xC000 through 0xFFFF for use in interprocess communications. 
        // To obtain a message in this range, an application uses the RegisterWindowMessage function. 
        // The system assures that no two window classes register the same private window message value. 
        // RegisterWindowMessage returns a message value within the range. This value can then be used by all threads that need to send or receive the message.
        // Because these values are allocated dynamically, an application must never encode them as constants.

        public static string GetRegisteredMessageName(uint msg)
        {
            // Registered window messages and clipboard formats share one name table, so this call
            // returns the registered name. The count it returns is ignored, and the result is
            // whatever the call wrote into the 1000-character buffer.
            StringBuilder sb = new StringBuilder(1000);
            Launcher.PINVOKE.GetClipboardFormatName(msg, sb, sb.Capacity);
            return sb.ToString();
        }

        /// <summary>
        /// Gets the debug string.
        /// </summary>
        /// <param name="m">The message.</param>
        /// <returns></returns>
        public static string GetDebugString(Message m)
        {
            // Symbolic names that are printed in front of the numeric WParam and LParam.
            var extra1 = "";
            var extra2 = "";

            switch (m.Msg)
            {
                case (int)WMS.WM_SYSCOMMAND:
                    // An undefined SC_ value makes Enum.GetName return null, which prints as "?".
                    extra1 = Enum.GetName(typeof(SYSCOMMAND), (SYSCOMMAND)(int)m.WParam) ?? "?";
                    break;
                case 2048: // tray icon callback message 0x0800
                    // For this message LParam is looked up as a WMS value.
                    extra2 = Enum.GetName(typeof(WMS), (WMS)(int)m.LParam) ?? "?";
                    break;
                case (int)WMS.WM_WINDOWPOSCHANGING:
                case (int)WMS.WM_WINDOWPOSCHANGED:
                    extra2 = GetWinPosString(m);
                    break;
            }


            // Casting through long and then ulong prints negative pointer values as their bit
            // pattern. For example, -1 prints as 18446744073709551615 (0xffffffffffffffff).
            return GetName((uint)m.Msg)
                     + " "
                     + m.Msg + " (0x" + m.Msg.ToString("x") + ")"
                     + " WParam=" + extra1 + " " + ((ulong)(long)m.WParam) + "(0x" + ((ulong)(long)m.WParam).ToString("x") + ")"
                     + " LParam=" + extra2 + " " + ((ulong)(long)m.LParam) + "(0x" + ((ulong)(long)m.LParam).ToString("x") + ")";
        }

        /// <summary>
        /// PtrToStructure fills the fields in declaration order, so the field order must stay as
        /// the native WINDOWPOS layout.
        /// </summary>
        public struct WINDOWPOS
        {
            public IntPtr hwnd;
            public IntPtr hwndInsertAfter;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public uint flags;

            public override string ToString()
            {
                string hwndInsertAfterString = "";
                // The special insert-after handles are matched first, and any other handle is
                // shown by its class name. HWND_TOP is zero, so a null handle prints as HWND_TOP.
                if (hwndInsertAfter == Launcher.PINVOKE.HWND_TOPMOST)
                {
                    hwndInsertAfterString = "HWND_TOPMOST";
                }
                else if (hwndInsertAfter == Launcher.PINVOKE.HWND_NOTOPMOST)
                {
                    hwndInsertAfterString = "HWND_NOTOPMOST";
                }
                else if (hwndInsertAfter == Launcher.PINVOKE.HWND_TOP)
                {
                    hwndInsertAfterString = "HWND_TOP";
                }
                else if (hwndInsertAfter == Launcher.PINVOKE.HWND_BOTTOM)
                {
                    hwndInsertAfterString = "HWND_BOTTOM";
                }
                else
                {
                    hwndInsertAfterString = Launcher.PINVOKE.GetClassName(hwndInsertAfter);
                }

                var flagsString = ((Launcher.PINVOKE.SWP)flags).FlagsToString();
                return string.Format("WINDOWPOS{{ hwnd={0} hwndInsertAfter={1} flags={2} }}",
                    Launcher.PINVOKE.GetClassName(hwnd), hwndInsertAfterString, flagsString);
            }
        }
        /// <summary>
        /// Gets the WINDOWPOS info.
        /// </summary>
        /// <param name="m">The m.</param>
        /// <returns></returns>
        public static WINDOWPOS? GetWINDOWPOS(Message m)
        {
            // LParam points to a WINDOWPOS only for these two messages. Both checks must pass
            // before the pointer is read.
            if (m.LParam == IntPtr.Zero) return null;
            if (m.Msg != (int)WMS.WM_WINDOWPOSCHANGING && m.Msg != (int)WMS.WM_WINDOWPOSCHANGED) return null;
            return (WINDOWPOS)Marshal.PtrToStructure(m.LParam, typeof(WINDOWPOS));
        }



        public static string GetWinPosString(Message m)
        {
            var wp = GetWINDOWPOS(m);
            if (!wp.HasValue) return "(null)";
            // ToString on the nullable value calls the struct's own override.
            return wp.ToString();
        }
    }
}
