/*
 * Finds the shell preview handler registered for a file's extension, creates it as a COM object,
 * hands it the file by path or as a stream, and draws it into a given window. ShowPreview calls
 * CloseStreamPreview first, and the handler and stream sit in static fields until the next close,
 * so only one preview exists at a time and every caller shares it. ResizePreview has an effect
 * only between a successful ShowPreview and the next close.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Microsoft.Win32;

namespace EvroNo.Client.Controls
{
    /// <summary>
    /// Shows a file in a window through the preview handler the shell has registered for its type
    /// (those of Explorer's preview pane); one preview at a time.
    /// </summary>
    public static class PreviewersManager
    {
        /// <summary>
        /// The braced id is the same as the Guid of the IPreviewHandler interface below; the key's
        /// default value holds the handler's class id.
        /// </summary>
        private const string PreviewHandlerKey = @"\shellex\{8895b1c6-b41f-4c1c-a562-0d564250836f}";
        private const uint ReadShareAll = 0x40; // STGM_READ | STGM_SHARE_DENY_NONE

        /// <summary>
        /// Both are released together by CloseStreamPreview; the stream is kept so it outlives the
        /// call that initialised the handler.
        /// </summary>
        private static IPreviewHandler _previewHandler;
        private static IStream _stream;

        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        private static extern int SHCreateStreamOnFileEx(string file, uint mode, uint attributes, bool create, IStream template, out IStream stream);

        /// <summary>
        /// Preview handlers came with Windows Vista.
        /// </summary>
        public static bool PreviewAvailable
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
        }

        /// <summary>
        /// Closes the current preview and shows the file in the window; false when no handler
        /// can show it.
        /// </summary>
        public static bool ShowPreview(string path, IntPtr window, Rectangle bounds)
        {
            CloseStreamPreview();
            // A missing file or an extension without a registered handler gives null, so nothing
            // is created and false is returned.
            var handlerId = string.IsNullOrEmpty(path) || !File.Exists(path) ? null : FindPreviewHandler(Path.GetExtension(path));
            if (handlerId == null)
                return false;

            try
            {
                // Creating the handler or initialising it can throw; the catch below then closes
                // whatever was kept and returns false.
                var handler = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(handlerId)));
                if (handler is IInitializeWithFile)
                {
                    ((IInitializeWithFile)handler).Initialize(path, ReadShareAll);
                }
                else if (handler is IInitializeWithStream)
                {
                    // Stream handlers get a read stream opened here; a failing HRESULT is turned
                    // into an exception.
                    Marshal.ThrowExceptionForHR(SHCreateStreamOnFileEx(path, ReadShareAll, 0, false, null, out _stream));
                    ((IInitializeWithStream)handler).Initialize(_stream, ReadShareAll);
                }
                _previewHandler = (IPreviewHandler)handler;
                // Rectangle keeps width and height while RECT keeps edges: bounds at (10, 20) of
                // size 300 x 200 give Left 10, Top 20, Right 310, Bottom 220.
                var rect = new RECT(bounds);
                _previewHandler.SetWindow(window, ref rect);
                _previewHandler.DoPreview();
                return true;
            }
            catch (Exception)
            {
                CloseStreamPreview();
                return false;
            }
        }

        public static void ResizePreview(Rectangle bounds)
        {
            // Does nothing when no preview is shown.
            if (_previewHandler == null)
                return;
            var rect = new RECT(bounds);
            _previewHandler.SetRect(ref rect);
        }

        /// <summary>
        /// Unloads the preview and releases the file it held.
        /// </summary>
        public static void CloseStreamPreview()
        {
            if (_previewHandler != null)
            {
                try
                {
                    // Errors from Unload are ignored so the handler is still released.
                    _previewHandler.Unload();
                }
                catch (Exception)
                {
                }
                // FinalReleaseComObject releases all of the runtime's references to the COM object
                // at once, not at a later collection.
                Marshal.FinalReleaseComObject(_previewHandler);
                _previewHandler = null;
            }
            if (_stream != null)
            {
                Marshal.FinalReleaseComObject(_stream);
                _stream = null;
            }
        }

        /// <summary>
        /// The class id of the handler, registered under the extension or under its file type.
        /// </summary>
        private static string FindPreviewHandler(string extension)
        {
            if (string.IsNullOrEmpty(extension))
                return null;

            // First look, e.g. for ".pdf": the key ".pdf" plus the shellex path, whose default
            // value is the handler's class id.
            using (var key = Registry.ClassesRoot.OpenSubKey(extension + PreviewHandlerKey))
            {
                if (key != null)
                    return key.GetValue(null) as string;
            }
            // Otherwise the extension's default value names its file type, and the same shellex
            // path is tried under that type; an empty or missing type gives null.
            using (var key = Registry.ClassesRoot.OpenSubKey(extension))
            {
                var fileType = key == null ? null : key.GetValue(null) as string;
                if (string.IsNullOrEmpty(fileType))
                    return null;
                using (var handlerKey = Registry.ClassesRoot.OpenSubKey(fileType + PreviewHandlerKey))
                {
                    return handlerKey == null ? null : handlerKey.GetValue(null) as string;
                }
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;

            public RECT(Rectangle bounds)
            {
                Left = bounds.Left;
                Top = bounds.Top;
                Right = bounds.Right;
                Bottom = bounds.Bottom;
            }
        }

        /// <summary>
        /// The first methods of IPreviewHandler, in their order; the others are not called.
        /// </summary>
        [ComImport, Guid("8895b1c6-b41f-4c1c-a562-0d564250836f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IPreviewHandler
        {
            void SetWindow(IntPtr window, ref RECT rect);
            void SetRect(ref RECT rect);
            void DoPreview();
            void Unload();
        }

        [ComImport, Guid("b7d14566-0509-4cce-a71f-0a554233bd9b"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IInitializeWithFile
        {
            void Initialize([MarshalAs(UnmanagedType.LPWStr)] string path, uint mode);
        }

        [ComImport, Guid("b824b49d-22ac-4161-ac8a-9916e8fa3f7f"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IInitializeWithStream
        {
            void Initialize(IStream stream, uint mode);
        }
    }
}
