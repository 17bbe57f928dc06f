/*
 * Acts as the OLE data source for dragging or copying files that exist only as generated data. A
 * target first asks for the file list, built from the FileDescriptor entries given to SetData,
 * then for each file's contents by its index in that list, and only then is the file's
 * StreamContents called to write it into memory. GetData checks every request with QueryGetData,
 * answers in global memory only, and also reports the preferred drop effect; the IAsyncOperation
 * members just store the flags a target sets or reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;
using System.Windows;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace EvroNo.Client.Helpers
{
    /// <summary>
    /// Virtual files for a drag or the clipboard: the target reads the list of files
    /// (FileGroupDescriptorW) and then asks for each file's contents (FileContents), which are
    /// only produced then, through the file's StreamContents.
    /// </summary>
    public class VirtualFileDataObject : ComDataObject, IAsyncOperation
    {
        /// <summary>
        /// HRESULTs returned to OLE or thrown through ThrowExceptionForHR; the FD_ values are flags
        /// of a FILEDESCRIPTORW saying which of its fields hold data.
        /// </summary>
        private const int DV_E_FORMATETC = unchecked((int)0x80040064);
        private const int DV_E_LINDEX = unchecked((int)0x80040068);
        private const int DV_E_TYMED = unchecked((int)0x80040069);
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int OLE_E_ADVISENOTSUPPORTED = unchecked((int)0x80040003);
        private const int DATA_S_SAMEFORMATETC = 0x00040130;
        private const uint FD_WRITESTIME = 0x20;
        private const uint FD_FILESIZE = 0x40;
        private const uint FD_PROGRESSUI = 0x4000;
        private const uint FD_UNICODE = 0x80000000;

        /// <summary>
        /// Clipboard format ids, looked up once by name and narrowed to short to compare with
        /// FORMATETC.cfFormat.
        /// </summary>
        private static readonly short FileDescriptorFormat = (short)DataFormats.GetDataFormat("FileGroupDescriptorW").Id;
        private static readonly short FileContentsFormat = (short)DataFormats.GetDataFormat("FileContents").Id;
        private static readonly short PreferredDropEffectFormat = (short)DataFormats.GetDataFormat("Preferred DropEffect").Id;

        /// <summary>
        /// A file's place in this list is the lindex a target gives when it asks for its contents.
        /// </summary>
        private List<FileDescriptor> _files = new List<FileDescriptor>();
        private bool _inOperation;

        [DllImport("ole32.dll", EntryPoint = "DoDragDrop")]
        private static extern int OleDoDragDrop(ComDataObject dataObject, IDropSource dropSource, int okEffects, out int effect);

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("shell32.dll")]
        private static extern int SHCreateStdEnumFmtEtc(uint count, FORMATETC[] formats, out IEnumFORMATETC enumerator);

        /// <summary>
        /// One virtual file. StreamContents writes the file to the stream it is given, with the
        /// file's ExtraInfo.
        /// </summary>
        public class FileDescriptor
        {
            public string Name { get; set; }
            public long? Length { get; set; }
            public DateTime? ChangeTimeUtc { get; set; }
            public string ExtraInfo { get; set; }
            public Action<Tuple<Stream, string>> StreamContents { get; set; }
        }

        /// <summary>
        /// If true, a target that can reads the contents on a thread of its own.
        /// </summary>
        public bool IsAsynchronous { get; set; }

        public DragDropEffects PreferredDropEffect { get; set; }

        public void SetData(IEnumerable<FileDescriptor> fileDescriptors)
        {
            // The list is replaced, not added to, so indexes refer to the latest call.
            _files = fileDescriptors.ToList();
        }

        /// <summary>
        /// Drags the files until they are dropped or the drag is cancelled; returns the effect the
        /// target performed.
        /// </summary>
        public static DragDropEffects DoDragDrop(object dragSource, VirtualFileDataObject dataObject, DragDropEffects allowedEffects)
        {
            int effect;
            // The call blocks, pumping messages, until DropSource ends the drag; effect is what
            // the target reports.
            OleDoDragDrop(dataObject, new DropSource(), (int)allowedEffects, out effect);
            return (DragDropEffects)effect;
        }

        #region IDataObject

        public void GetData(ref FORMATETC format, out STGMEDIUM medium)
        {
            // An unsupported format, medium or index throws here, before _files is indexed.
            Marshal.ThrowExceptionForHR(QueryGetData(ref format));

            byte[] data;
            if (format.cfFormat == FileDescriptorFormat)
                data = CreateFileGroupDescriptor();
            else if (format.cfFormat == PreferredDropEffectFormat)
                data = BitConverter.GetBytes((int)PreferredDropEffect);
            else
                data = GetFileContents(_files[format.lindex]);

            // Math.Max keeps the allocation non-empty for a zero-length file; the copy writes only
            // the real bytes.
            medium = new STGMEDIUM { tymed = TYMED.TYMED_HGLOBAL, unionmember = Marshal.AllocHGlobal(Math.Max(data.Length, 1)) };
            Marshal.Copy(data, 0, medium.unionmember, data.Length);
        }

        public void GetDataHere(ref FORMATETC format, ref STGMEDIUM medium)
        {
            Marshal.ThrowExceptionForHR(E_NOTIMPL);
        }

        public int QueryGetData(ref FORMATETC format)
        {
            // Checks run in this order: unknown format, then a medium other than global memory,
            // then a FileContents index outside the list, e.g. lindex 3 with three files.
            if (format.cfFormat != FileDescriptorFormat && format.cfFormat != FileContentsFormat && format.cfFormat != PreferredDropEffectFormat)
                return DV_E_FORMATETC;
            if ((format.tymed & TYMED.TYMED_HGLOBAL) == 0)
                return DV_E_TYMED;
            if (format.cfFormat == FileContentsFormat && (format.lindex < 0 || format.lindex >= _files.Count))
                return DV_E_LINDEX;
            return 0;
        }

        public int GetCanonicalFormatEtc(ref FORMATETC formatIn, out FORMATETC formatOut)
        {
            // Returns the same format with no target device.
            formatOut = formatIn;
            formatOut.ptd = IntPtr.Zero;
            return DATA_S_SAMEFORMATETC;
        }

        /// <summary>
        /// Targets report here what they did (e.g. "Performed DropEffect"); nothing is kept.
        /// </summary>
        public void SetData(ref FORMATETC formatIn, ref STGMEDIUM medium, bool release)
        {
            // When release is true this object owns the medium and must free it even though it
            // keeps nothing.
            if (release)
                ReleaseStgMedium(ref medium);
        }

        public IEnumFORMATETC EnumFormatEtc(DATADIR direction)
        {
            if (direction != DATADIR.DATADIR_GET)
                Marshal.ThrowExceptionForHR(E_NOTIMPL);

            // Each format is offered in global memory with lindex -1; FileContents requests then
            // name a file index.
            var formats = new[] { FileDescriptorFormat, FileContentsFormat, PreferredDropEffectFormat }
                .Select(f => new FORMATETC { cfFormat = f, dwAspect = DVASPECT.DVASPECT_CONTENT, lindex = -1, tymed = TYMED.TYMED_HGLOBAL })
                .ToArray();
            IEnumFORMATETC enumerator;
            Marshal.ThrowExceptionForHR(SHCreateStdEnumFmtEtc((uint)formats.Length, formats, out enumerator));
            return enumerator;
        }

        public int DAdvise(ref FORMATETC format, ADVF advf, IAdviseSink adviseSink, out int connection)
        {
            connection = 0;
            // Change notifications are not offered.
            return OLE_E_ADVISENOTSUPPORTED;
        }

        public void DUnadvise(int connection)
        {
            Marshal.ThrowExceptionForHR(OLE_E_ADVISENOTSUPPORTED);
        }

        public int EnumDAdvise(out IEnumSTATDATA enumAdvise)
        {
            enumAdvise = null;
            return OLE_E_ADVISENOTSUPPORTED;
        }

        #endregion

        #region IAsyncOperation

        void IAsyncOperation.SetAsyncMode(bool doOpAsync)
        {
            IsAsynchronous = doOpAsync;
        }

        void IAsyncOperation.GetAsyncMode(out bool isOpAsync)
        {
            isOpAsync = IsAsynchronous;
        }

        void IAsyncOperation.StartOperation(IBindCtx reserved)
        {
            // _inOperation is only a flag that InOperation reports back; nothing else here reads
            // it.
            _inOperation = true;
        }

        void IAsyncOperation.InOperation(out bool inAsyncOp)
        {
            inAsyncOp = _inOperation;
        }

        void IAsyncOperation.EndOperation(int result, IBindCtx reserved, uint effects)
        {
            _inOperation = false;
        }

        #endregion

        /// <summary>
        /// FILEGROUPDESCRIPTORW: the count, then a 592 byte FILEDESCRIPTORW for each file.
        /// </summary>
        private byte[] CreateFileGroupDescriptor()
        {
            using (var stream = new MemoryStream())
            using (var writer = new BinaryWriter(stream, Encoding.Unicode))
            {
                // The layout is a 4 byte count, then per file 4 flag bytes + 52 zeroed + 8 write
                // time + 8 size + 520 name bytes = 592.
                writer.Write(_files.Count);
                foreach (var file in _files)
                {
                    // A file with a length but no time gets FD_UNICODE | FD_PROGRESSUI |
                    // FD_FILESIZE = 0x80004040.
                    writer.Write(FD_UNICODE | FD_PROGRESSUI | (file.Length.HasValue ? FD_FILESIZE : 0) | (file.ChangeTimeUtc.HasValue ? FD_WRITESTIME : 0));
                    // clsid, sizel, pointl, attributes, creation and last access times
                    writer.Write(new byte[16 + 8 + 8 + 4 + 8 + 8]);
                    writer.Write(file.ChangeTimeUtc.HasValue ? file.ChangeTimeUtc.Value.ToFileTimeUtc() : 0L);
                    var length = file.Length ?? 0;
                    // High half first: 5 GiB (0x140000000) gives 1 then 0x40000000.
                    writer.Write((uint)(length >> 32));
                    writer.Write((uint)(length & 0xFFFFFFFF));
                    var name = new char[260];
                    // At most 259 characters are copied, so the name is always zero-terminated;
                    // longer names are cut.
                    file.Name.CopyTo(0, name, 0, Math.Min(file.Name.Length, name.Length - 1));
                    // The writer's Unicode encoding writes the 260 chars as 520 bytes.
                    writer.Write(name);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        private static byte[] GetFileContents(FileDescriptor file)
        {
            using (var stream = new MemoryStream())
            {
                // With no StreamContents the file is empty.
                if (file.StreamContents != null)
                    file.StreamContents(Tuple.Create<Stream, string>(stream, file.ExtraInfo));
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Ends the drag when the left button is let go, cancels it on Escape.
        /// </summary>
        private class DropSource : IDropSource
        {
            public int QueryContinueDrag(int escapePressed, uint keyState)
            {
                if (escapePressed != 0)
                    return 0x00040101; // DRAGDROP_S_CANCEL
                // 0 (S_OK) keeps the drag going while the button is held.
                return (keyState & 1) == 0 ? 0x00040100 : 0; // DRAGDROP_S_DROP when MK_LBUTTON is up
            }

            public int GiveFeedback(uint effect)
            {
                // The system's own drag cursors are used.
                return 0x00040102; // DRAGDROP_S_USEDEFAULTCURSORS
            }
        }
    }

    [ComImport, Guid("00000121-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IDropSource
    {
        /// <summary>
        /// PreserveSig lets these methods hand their HRESULTs, including the DRAGDROP_S_ success
        /// codes, straight back to OLE.
        /// </summary>
        [PreserveSig]
        int QueryContinueDrag(int escapePressed, uint keyState);

        [PreserveSig]
        int GiveFeedback(uint effect);
    }

    [ComImport, Guid("3D8B0590-F691-11d2-8EA9-006097DF5BD4"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IAsyncOperation
    {
        /// <summary>
        /// With InterfaceIsIUnknown the methods must keep this order to match the COM interface's
        /// vtable.
        /// </summary>
        void SetAsyncMode([MarshalAs(UnmanagedType.Bool)] bool doOpAsync);
        void GetAsyncMode([MarshalAs(UnmanagedType.Bool)] out bool isOpAsync);
        void StartOperation(IBindCtx reserved);
        void InOperation([MarshalAs(UnmanagedType.Bool)] out bool inAsyncOp);
        void EndOperation(int result, IBindCtx reserved, uint effects);
    }
}
