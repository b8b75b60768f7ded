/*
 * Forwards Windows Forms drag events to the shell's IDropTargetHelper COM object so the shell's
 * drag image is drawn over the target window. DragEnter records in _available whether the data
 * carries "DragImageBits", and DragOver, DragDrop and DragLeave do nothing when it does not. Each
 * handler creates its own DragDropHelper object, casts it to IDropTargetHelper, and swallows any
 * exception, so a COM failure leaves the drop itself working without an image. GetDragImage reads
 * the same "DragImageBits" stream into an SHDRAGIMAGE header followed by 32-bit pixels to build a
 * Bitmap.
 */
namespace Launcher {
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using System.Runtime.InteropServices;
    using System.IO;
    using System.Drawing;
    using System.Drawing.Imaging;

    internal static partial class DropTargetWrappaer {

        static bool _debugPrint = false;
        /// <summary>
        /// Shared across handlers and set only by DragEnter; it starts true, so handlers called
        /// before any DragEnter still try the helper.
        /// </summary>
        static bool _available = true;

        /// <summary>
        /// For an IUnknown-based ComImport interface the methods are bound by declaration order, so
        /// they must stay in the shell interface's vtable order.
        /// </summary>
        [ComImport()]
        [ComVisible(true)]
        [Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDropTargetHelper {
            void DragEnter(
                [In] IntPtr hwndTarget,
                [In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject, 
                [In] ref PINVOKE.POINT pt, 
                [In] int effect);

            void DragLeave();

            void DragOver(
                [In] ref PINVOKE.POINT pt,
                [In] int effect);

            void Drop(
                [In, MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject, 
                [In] ref PINVOKE.POINT pt,
                [In] int effect);

            void Show([In] bool show);
        }

        /// <summary>
        /// Mirrors the native SHDRAGIMAGE header at the start of "DragImageBits"; GetDragImage
        /// reads exactly Marshal.SizeOf of this struct, so the field order, types and Pack=4 must
        /// match the native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ShDragImage {
            public PINVOKE.SIZE ImageSize;
            public PINVOKE.POINT Offset;
            public IntPtr hBitmap;
            public PINVOKE.COLORREF ColorKey;
        }
        
        public static void DragEnter(object sender, DragEventArgs e) {
            if (e == null) {
                return;
            }

            // Because of using COM interface, control must on PC that is installed windows2000 or above.
            _available = e.Data.GetDataPresent("DragImageBits");
            if (_available == false) {
                return;
            }

            try {
                PINVOKE.POINT pnt = new PINVOKE.POINT(e.X, e.Y);
                // Casting a COM object with "as" queries for the interface and gives null when it
                // is not supported, rather than throwing.
                var helper = new DragDropHelper() as IDropTargetHelper;
                if (helper == null) {
                    return;
                }

                // DragEventArgs.X and Y are screen coordinates and go to the helper unchanged;
                // e.Data is passed as null if it does not implement the COM IDataObject interface.
                helper.DragEnter(
                    IntPtr.Zero,
                    e.Data as System.Runtime.InteropServices.ComTypes.IDataObject,
                    ref pnt,
                    (int)e.Effect
                    );

                releaseObject(helper);
            } catch (Exception) { }
        }

        public static void DragOver(object sender, DragEventArgs e) {
            if (_available == false) {
                return;
            }
            if (e == null) {
                return;
            }
            try {
                PINVOKE.POINT pnt = new PINVOKE.POINT(e.X, e.Y);
                var helper = new DragDropHelper() as IDropTargetHelper;
                if (helper == null) {
                    return;
                }

                // Only the position and the current effect are reported while hovering.
                helper.DragOver(ref pnt, (int)e.Effect);
                releaseObject(helper);
            } catch (Exception) { }
        }

        public static void DragDrop(object sender, DragEventArgs e) {
            if (_available == false) {
                return;
            }
            if (e == null) {
                return;
            }
            try {
                PINVOKE.POINT pnt = new PINVOKE.POINT(e.X, e.Y);
                var helper = new DragDropHelper() as IDropTargetHelper;
                if (helper == null) {
                    return;
                }

                // The drop is forwarded with the data so the helper can finish its drag image; the
                // caller's own drop handling is separate.
                helper.Drop(
                    e.Data as System.Runtime.InteropServices.ComTypes.IDataObject,
                    ref pnt,
                    (int)e.Effect
                    );

                releaseObject(helper);
            } catch (Exception) { }
        }

        /// <summary>
        /// EventArgs carries nothing the helper needs, so unlike the other handlers there is no
        /// null check.
        /// </summary>
        public static void DragLeave(object sender, EventArgs e) {
            if (_available == false) {
                return;
            }
            try {
                var helper = new DragDropHelper() as IDropTargetHelper;
                if (helper == null) {
                    return;
                }

                helper.DragLeave();

                releaseObject(helper);
            } catch (Exception) { }
        }

        private static void releaseObject(object obj) {
            try {
            } finally {
                obj = null;
                GC.Collect();
            }
        }

        public static void DebugPrintFormats(System.Windows.Forms.IDataObject data) {
            Action<string> loopTask = null;

            try {
                if (data == null) {
                    return;
                }

                var items = data.GetFormats().ToList();
                if (loopTask == null) {
                    loopTask = (string fmt) =>
                    {
                        object o = data.GetData(fmt, true);
                        if (o == null) {
                            return;

                        } else if (o is string[]) {
                            ((string[])o).ToList().ForEach(str =>
                            {
                            });
                            return;
                        }
                        return;
                    };
                }

                items.ForEach(loopTask);
            } catch (Exception) { }
        }

        /// <summary>
        /// Returns null on missing data, a non-MemoryStream payload, or any read or marshalling
        /// error.
        /// </summary>
        public static Bitmap GetDragImage(IDataObject data) {
            try {
                if (data == null) {
                    return null;
                }

                var stream = data.GetData("DragImageBits") as MemoryStream;
                if (stream == null) {
                    return null;
                }

                using (BinaryReader reader = new BinaryReader(stream)) {
                    // Rewinds in case the stream was read before; the header is always at offset
                    // 0.
                    reader.BaseStream.Position = 0;
                    byte[] buffer = reader.ReadBytes(Marshal.SizeOf(typeof(ShDragImage)));

                    // The byte buffer is pinned so PtrToStructure can read it as an SHDRAGIMAGE;
                    // the handle is freed right after.
                    GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
                    ShDragImage shDragImage = (ShDragImage)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(ShDragImage));
                    int w = shDragImage.ImageSize.cx;
                    int h = shDragImage.ImageSize.cy;
                    Color backgroundColor = (Color)shDragImage.ColorKey;
                    handle.Free();

                    // Four bytes per pixel for 32bpp ARGB; e.g. a 96×96 image gives stride 384 and
                    // reads 36864 pixel bytes.
                    int stride = w * 4;
                    buffer = reader.ReadBytes(stride * h);
                    handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);

                    // Rows are stored bottom-up, so scan0 points at the last row (offset 384 × 95
                    // = 36480 for the example) and the negative stride walks upward to keep the
                    // image upright.
                    IntPtr scan0 = Marshal.UnsafeAddrOfPinnedArrayElement(buffer, (stride * (h - 1)));
                    Bitmap bmap = new Bitmap(w, h, -stride, PixelFormat.Format32bppArgb, scan0);
                    // Pixels matching the header's color key become transparent.
                    bmap.MakeTransparent(backgroundColor);
                    handle.Free();

                    buffer = null;
                    return bmap;
                }
            } catch (Exception) { }
            finally {
                GC.Collect();
            }

            return null;
        }
    }
}
