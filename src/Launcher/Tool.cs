/*
 * Supplies icons for the launcher's files, folders and drives, caching them by lowercase path,
 * file extension or shortcut target so that repeated lookups skip the shell call.
 * IconCache.Initialize fills a table of special folders and drive roots, which GetIconHandle
 * checks first for any directory, and it also loads the shared generic folder icon.
 * ProcessInfoCache maps a process id to its executable path and directory and reuses each entry
 * for up to sixty seconds. DebugTime counts open timing scopes and DelayTimer reports when a fixed
 * interval has passed, while the Shell32 and WindowsMessage declarations supply the COM shortcut
 * lookup and the window message constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Diagnostics;
using WindowsMessage;
using System.Threading;
using Microsoft.CSharp.RuntimeBinder;
using ExtensionMethods;

namespace Launcher
{
	public class IconCache 
	{
		public static void Initialize()
		{
			using (new DebugTime())
			{
				foreach (System.Environment.SpecialFolder f in System.Enum.GetValues(typeof(System.Environment.SpecialFolder)))
				{
					string path;
					try
					{
						path = System.Environment.GetFolderPath(f);
					}
					catch (Exception ex)
					{
						continue;
					}
					if (path.IsNullOrWhiteSpace())
						continue;
					// Keys are stored in lowercase because GetIconHandle lowercases the path
					// before it looks in this table.
					path = path.ToLower();
					if (path.IsNullOrWhiteSpace())
						continue;
					if (!System.IO.Directory.Exists(path))
						continue;
					// Several enum values can resolve to the same folder, so only the first one
					// adds an entry; a second Add with that key would throw.
					if (__cacheSpecialFolder.ContainsKey(path))
						continue;
					var icon = PINVOKE.GetSpecialFolderIcon(f, true);
					if (icon != null)
						__cacheSpecialFolder.Add(path , icon);

				}

				//取得色碟機icon

				foreach (string drive_ini in System.Environment.GetLogicalDrives())
				{
					var drive = drive_ini.ToLower();
					if (__cacheSpecialFolder.ContainsKey(drive))
						continue;

					var icon = PINVOKE.GetFolderIcon(drive, true, false);
					if (icon != null)
						__cacheSpecialFolder.Add(drive , icon);
				}

                // Called only to load and store the shared folder icon, so the clone it returns is
                // dropped.
                GetNormalFolderIcon();
			}
		}
        public static System.Drawing.Icon GetNormalFolderIcon()
        {
            // Each caller gets a clone, so a caller can dispose its copy without disposing the
            // cached icon.
            if (_cacheFolderIcon != null)
                return _cacheFolderIcon.Clone() as Icon;

            _cacheFolderIcon = PINVOKE.GetFolderIcon("", true, false);
            if (_cacheFolderIcon == null)
                _cacheFolderIcon = Resource1.IconFolder;
            return _cacheFolderIcon.Clone() as Icon;
        }

        /// <summary>
        /// Returns "" for a blank path, a path without the .lnk extension, a path with no directory
        /// or file name, or a shortcut that the shell cannot parse. Otherwise it returns the target
        /// path that the shell link reports.
        /// </summary>
        public static string GetShortCut(string path)
        {
            if (path.IsNullOrWhiteSpace()) return "";
            if (System.IO.Path.GetExtension(path).Equals(".lnk", StringComparison.OrdinalIgnoreCase) == false) return "";
            string pathDir = System.IO.Path.GetDirectoryName(path);
            if (pathDir.IsNullOrWhiteSpace())return "";
            string pathName = System.IO.Path.GetFileName(path);
            if (pathName.IsNullOrWhiteSpace()) return "";
            

            var shl = new Shell32.Shell();
            Shell32.Folder dir = shl.NameSpace(pathDir);
            Shell32.FolderItem itm = dir.ParseName(pathName);
            if (itm == null )return "";
            Shell32.ShellLinkObject lnk = (Shell32.ShellLinkObject)itm.GetLink;
            string target = lnk.Path;
            return target;
        }

        public static bool PathIsRoot(string fullpath)
        {
            if(fullpath.IsNullOrWhiteSpace())return false;
            var root = System.IO.Path.GetPathRoot(fullpath);
            // For example "c:\" equals its own root and counts as one, while "c:\windows" has root
            // "c:\" and does not.
            return fullpath.Equals(root, StringComparison.OrdinalIgnoreCase);
        }
        public static System.Drawing.Icon GetIconHandle(string fullpath)
        {
            if (fullpath.IsNullOrWhiteSpace()) return null;

            Func<string, System.Drawing.Icon> getFileIcon = (path) => PINVOKE.GetIcon(path, true);

            // Looks up key under a read lock and loads the icon outside any lock. It then adds the
            // icon under a write lock. The ContainsKey check stops a duplicate Add from throwing
            // when another thread stored the same key first. In that case the stored icon is kept
            // and the new one is still returned. A null result is never cached.
            Func<string, string, Func<string, Icon>, Icon> getIcon = (path, key, func) =>
            {
                Icon icon = null;


                //取icon
                __cacheLock.EnterReadLock();
                try
                {
                    if (__cache.TryGetValue(key, out icon))
                        return icon;

                }
                finally
                { __cacheLock.ExitReadLock(); }

                //取icon
                icon = func(path);
                if (icon == null) return null;
                //寫入cache


                __cacheLock.EnterWriteLock();
                try
                {
                    if (__cache.ContainsKey(key) == false)
                        __cache.Add(key, icon);
                }
                finally
                { __cacheLock.ExitWriteLock(); }

                return icon;
            };

			System.Drawing.Icon retIcon = null;
			fullpath = fullpath.ToLower();

			try
			{
				if (PINVOKE.PathIsNetworkPath(fullpath))
					return Resource1.IconNetwork;

				else if (File.Exists(fullpath))
				{
					string ext = Path.GetExtension(fullpath);
					if (ext.Equals(".exe", StringComparison.OrdinalIgnoreCase))
						retIcon = getIcon(fullpath , fullpath , getFileIcon);
					else if (ext.Equals(".lnk", StringComparison.OrdinalIgnoreCase))
					{
						var shortCut = GetShortCut(fullpath).ToLower();
						ext = Path.GetExtension(shortCut);
						if (ext.Equals(".exe", StringComparison.OrdinalIgnoreCase))
							retIcon = getIcon(fullpath , $"shortCut<{shortCut}>", getFileIcon);
						else if (System.IO.Directory.Exists(shortCut))
							retIcon = Icon.ExtractAssociatedIcon(fullpath);
						else if (ext.IsNullOrWhiteSpace() == false)
							retIcon = getIcon(fullpath , $"shortCut_extension<{ext}>", path =>
							PINVOKE.GetIcon(path, true)
						);
						else
							retIcon = Icon.ExtractAssociatedIcon(fullpath);
					}
					else if (ext.IsNullOrWhiteSpace() == false)
						retIcon = getIcon(fullpath , $"extension<{ext}>", path =>
							PINVOKE.GetIcon(path, true)
						);
					else
						retIcon = Icon.ExtractAssociatedIcon(fullpath);

					return retIcon;
				}
				else if (System.IO.Directory.Exists(fullpath))
				{
                    if (__cacheSpecialFolder.TryGetValue(fullpath, out retIcon))
                        return retIcon;
                    // Only roots missing from the special-folder table reach this branch. Each
                    // such root is cached under its own path.
                    if (PathIsRoot(fullpath))
                    {
                        retIcon = getIcon(fullpath, fullpath, path =>
                        PINVOKE.GetFolderIcon(path, true, false)
                        );
                    }
                    else
                        retIcon = GetNormalFolderIcon();

					return retIcon;
				}
			}
			catch (System.ArgumentException ex)
			{
				return retIcon;
			}
			catch (Exception ex)
			{
				MyExtensions.debugLogging($"Exception {ex}");
			}

			return null;
		}

		static private Dictionary<string, Icon> __cacheSpecialFolder = new Dictionary<string, Icon>();

		static private Icon _cacheFolderIcon = null;




		static private Dictionary<string, Icon> __cache = new Dictionary<string, Icon>();
		static private ReaderWriterLockSlim __cacheLock = new ReaderWriterLockSlim();
	}

	public class ProcessInfoCache
	{
		/// <summary>
		/// An entry older than this many milliseconds is rebuilt on the next lookup.
		/// </summary>
		private const int __validMillisecond = 60000;

		public string fullpath = "";
		public string argument = "";
		public string directory = "";
		public DateTime entrytime = DateTime.Now;
		public static ProcessInfoCache GetExeInfo(int pid)
		{
			ProcessInfoCache  ret = null;
			bool result = __cache.TryGetValue(pid, out ret);
			if (result)
			{
				// Example: an entry stored 59,999 ms ago is returned as is. At 60,001 ms it is
				// removed, then refreshed and added again.
				var ts = (int)(DateTime.Now - ret.entrytime).TotalMilliseconds;
				if (ts <= __validMillisecond)
					return ret;

				__cache.Remove(pid);
			}

			if (result == false)
				ret = new ProcessInfoCache();


			ret.fullpath = ProcessInfoCache.GetExePath(pid);
			// When no path can be found the method returns null, and an expired entry stays out of
			// the cache.
			if (ret.fullpath.IsNullOrWhiteSpace())
				return null;

			ret.argument =  GetExeArgument(pid);
			ret.directory = Path.GetDirectoryName(ret.fullpath);
			ret.entrytime = DateTime.Now;

			// __cache is read and written here without a lock.
			__cache.Add(pid, ret);
			return ret;
		}
		public static string GetExePath(int pid)
		{
			if (pid < 0)
				return "";

			IntPtr hProc =IntPtr.Zero;
			string ret = "";
			Process proc = null;
			
			try
			{
				// Returns "" for a negative pid, an exited process, or a process that cannot be
				// opened.
				proc = Process.GetProcessById(pid);
				if (proc == null) return ret;
				if (proc.HasExited)
				{
					proc.Dispose();
					return ret;
				}
			}
			catch(Exception ex)
			{
				MyExtensions.debugLogging("GetProcessById Exception " + ex.GetType().FullName + " " + ex.Message);
				MyExtensions.debugLogging("GetProcessById Exception MainWindowTitle " + (proc == null ? "(null)" : proc.MainWindowTitle));
				proc?.Dispose();
				return ret;
			}

			try
			{
				// If MainModule throws, for example because access is denied, the code falls back
				// to the process handle and GetModuleFileNameEx with no module handle, which names
				// the main executable.
				var mainMod = proc.MainModule;
				if (mainMod == null) return ret;
				ret = mainMod.FileName;
			}

			catch (Exception ex)
			{
				MyExtensions.debugLogging($"Exception {ex}");
				IntPtr hProcess = IntPtr.Zero;
				try
				{
					hProcess = proc.Handle;
				}
				catch (Exception)
				{
				}
				if (hProcess == IntPtr.Zero)
				{
					// Only a handle opened here is stored in hProc. The finally closes that
					// handle, while a handle from proc.Handle is left for proc.Dispose.
					hProcess = hProc = PINVOKE.OpenProcess((uint)(PROCESS_ACCESS.PROCESS_QUERY_INFORMATION | PROCESS_ACCESS.PROCESS_VM_READ),
						false,
						pid);

					if (hProcess == IntPtr.Zero)
						return ret;

				}
				// Holds up to 4000 characters; a call that copies nothing leaves ret at "".
				var sb = new StringBuilder(4000);
				if (PINVOKE.GetModuleFileNameEx(hProcess, IntPtr.Zero, sb, sb.Capacity) > 0)
				{
					ret = sb.ToString();
				}
			}
			finally
			{
				if (hProc != IntPtr.Zero) PINVOKE.CloseHandle(hProc);
				proc.Dispose();

			}

			return ret;
		}

		public static string GetExeArgument(int processId)
		{
			// Always returns "", so the argument field of every cache entry is "".
			return "";
		}
		private static Dictionary<int, ProcessInfoCache> __cache = new Dictionary<int, ProcessInfoCache>();
	}
	public class DebugTime : IDisposable
	{

		public bool enableDebugPrint = true;
		int minMilliseconds = 0;
		DateTime? t0 = null;
		string caption = "";
		/// <summary>
		/// Number of DebugTime scopes not yet disposed, changed with Interlocked so that threads
		/// can share it.
		/// </summary>
		static long Count = 0;
		public DebugTime(
			string caption = "", int minMilliseconds = 0, bool enableDebugPrint = true)
		{
			if (caption.IsNullOrWhiteSpace())
				caption = getcallername(2);

			this.caption = caption;
			this.minMilliseconds = minMilliseconds;
			this.enableDebugPrint = enableDebugPrint;

			Interlocked.Increment(ref DebugTime.Count);
			t0 = DateTime.Now;
		}
		public void Dispose()
		{
			// t0 is cleared below, so a second Dispose returns here and does not decrement Count
			// twice.
			if (t0 == null) return;

			Interlocked.Decrement(ref DebugTime.Count);

			t0 = null;
		}


		/// <summary>
		/// Whole milliseconds since construction, truncated. It needs t0 to be set, so call it
		/// before Dispose.
		/// </summary>
		public Int64 getTimeSpan()
		{

			var ts=(DateTime.Now - t0.Value).TotalMilliseconds;
			return (long)ts;
		}
		public static string getcallername(int stackdepth = 1)
		{
			var frame = new StackFrame(stackdepth);
			var method = frame.GetMethod();
			// With the default depth of 1 this returns the direct caller as "Type.Method()".
			return method.DeclaringType.Name + "." + method.Name + "()";
		}
		public static string getnowstring()
		{
			// 24-hour time with milliseconds, without the date.
			return DateTime.Now.ToString("HH:mm:ss.fff");
		}

		public static string getCurrentThreadId()
		{
			return "";
		}
		public static void debugPrintThreadId()
		{
		}


	}
	public class DelayTimer
	{
		readonly DateTime t0;
		readonly int timermsec = 0;

		public DelayTimer(int timermsec)
		{
			this.timermsec = timermsec;
			this.t0 = DateTime.Now;
		}
		/// <summary>
		/// The elapsed time is truncated to whole milliseconds before a strict comparison. With 500
		/// ms, 500.9 ms elapsed gives 500 and false, while 501 ms gives true.
		/// </summary>
		public bool IsExpire()
		{
			return (int)(DateTime.Now - t0).TotalMilliseconds > timermsec;
		}
	}
}
namespace Shell32
{
	/// <summary>Definition of <see cref = "Shell" /></summary>
	[ComImport]
	[Guid("286E6F1B-7113-4355-9562-96B7E9D64C54")]
	[CoClass(typeof(ShellClass))]
	public interface Shell
	{
		/// <summary>
		/// Reserves the interface slots before NameSpace so that the call reaches the right slot;
		/// the digits give the number of slots skipped.
		/// </summary>
		void _VtblGap1_2();
		[return :MarshalAs(UnmanagedType.Interface)]
		[DispId(1610743810)]
		Folder NameSpace([MarshalAs(UnmanagedType.Struct)][In] object vDir);
	}

	/// <summary>
	/// Named as the CoClass of Shell, so "new Shell32.Shell()" creates an instance of this COM
	/// class.
	/// </summary>
	[ComImport]
	[Guid("13709620-C279-11CE-A49E-444553540000")]
	public class ShellClass
	{
	}

	[ComImport]
	[Guid("88A05C00-F000-11CE-8350-444553540000")]
	public interface ShellLinkObject
	{
		string Path { [return :MarshalAs(UnmanagedType.BStr)]
			[DispId(1610743808)]
			get;}
	}

	/// <summary>Definition of <see cref = "Folder" /></summary>
	[ComImport]
	[DefaultMember("Title")]
	[TypeIdentifier]
	[Guid("BBCBDE60-C3FF-11CE-8350-444553540000")]
	public interface Folder
	{
		/// <summary>
		/// Reserves the five slots before ParseName in the Folder interface.
		/// </summary>
		void _VtblGap1_5();
		[return :MarshalAs(UnmanagedType.Interface)]
		[DispId(1610743813)]
		FolderItem ParseName([MarshalAs(UnmanagedType.BStr)][In] string bName);
	}

	[ComImport]
	[DefaultMember("Name")]
	[TypeIdentifier]
	[Guid("FAC32C80-CBE4-11CE-8350-444553540000")]
	public interface FolderItem
	{
		/// <summary>
		/// Reserves the five slots before GetLink in the FolderItem interface.
		/// </summary>
		void _VtblGap1_5();
		/// <summary>
		/// Cast to ShellLinkObject by GetShortCut to read the target Path.
		/// </summary>
		object GetLink { [return :MarshalAs(UnmanagedType.IDispatch)]
			[DispId(1610743813)]
			get;}
	}
}
namespace WindowsMessage
{
	/// <summary>
	/// window messages
	/// </summary>
	public enum WMS : uint
	{
		WM_WINDOWPOSCHANGING = 0x0046,
		WM_WINDOWPOSCHANGED = 0x0047,
		WM_SYSCOMMAND = 0x0112,
	}

	/// <summary>
	/// system command massages,for use with WM_SYSCOMMAND messages
	/// </summary>
	public enum SYSCOMMAND
	{
		/// <summary>
		/// The SC_ values identify the system command carried in the wParam of WM_SYSCOMMAND.
		/// </summary>
		SC_SIZE = 0xF000,
		SC_MOVE = 0xF010,
		SC_MINIMIZE = 0xF020,
		SC_MAXIMIZE = 0xF030,
		SC_NEXTWINDOW = 0xF040,
		SC_PREVWINDOW = 0xF050,
		SC_CLOSE = 0xF060,
		SC_VSCROLL = 0xF070,
		SC_HSCROLL = 0xF080,
		SC_MOUSEMENU = 0xF090,
		SC_KEYMENU = 0xF100,
		SC_RESTORE = 0xF120,
		SC_TASKLIST = 0xF130,
		SC_SCREENSAVE = 0xF140,
		SC_HOTKEY = 0xF150,
		SC_DEFAULT = 0xF160,
		SC_MONITORPOWER = 0xF170,
		SC_CONTEXTHELP = 0xF180,
		/// <summary>
		/// A flag bit rather than a command, unlike the SC_ values above.
		/// </summary>
		SCF_ISSECURE = 0x0001,

	}
}
