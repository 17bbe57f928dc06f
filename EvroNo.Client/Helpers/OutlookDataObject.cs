using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using STATSTG = System.Runtime.InteropServices.ComTypes.STATSTG;
using System.Text;
using System.Windows;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using IDataObject = System.Windows.IDataObject;

namespace EvroNo.Client.Helpers
{
    /// <summary>
    /// Reads virtual files dropped from Outlook (or any source offering them): the names from
    /// FileGroupDescriptorW and each file's contents from FileContents, which the WPF data object
    /// only gives for the first file.
    /// </summary>
    public class OutlookDataObject
    {
        private const int FileDescriptorSize = 592;
        private const int FileNameOffset = 72;

        private readonly IDataObject _dataObject;

        [DllImport("ole32.dll")]
        private static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        [DllImport("kernel32.dll")]
        private static extern IntPtr GlobalLock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern bool GlobalUnlock(IntPtr handle);

        [DllImport("kernel32.dll")]
        private static extern UIntPtr GlobalSize(IntPtr handle);

        public OutlookDataObject(IDataObject dataObject)
        {
            _dataObject = dataObject;
        }

        /// <summary>
        /// For FileGroupDescriptorW, the names of the files; any other format as the WPF data
        /// object gives it.
        /// </summary>
        public object GetData(string format)
        {
            if (format != "FileGroupDescriptorW")
                return _dataObject.GetData(format);

            var stream = (MemoryStream)_dataObject.GetData(format);
            var bytes = stream.ToArray();
            var names = new string[BitConverter.ToInt32(bytes, 0)];
            for (var i = 0; i < names.Length; i++)
            {
                var name = Encoding.Unicode.GetString(bytes, 4 + i * FileDescriptorSize + FileNameOffset, 520);
                names[i] = name.Substring(0, name.IndexOf('\0') < 0 ? name.Length : name.IndexOf('\0'));
            }
            return names;
        }

        /// <summary>
        /// The contents of file number index of a FileContents format, or null when the source
        /// does not give them as memory or a stream.
        /// </summary>
        public MemoryStream GetData(string format, int index)
        {
            var formatEtc = new FORMATETC
                                {
                                    cfFormat = (short)DataFormats.GetDataFormat(format).Id,
                                    dwAspect = DVASPECT.DVASPECT_CONTENT,
                                    lindex = index,
                                    tymed = TYMED.TYMED_HGLOBAL | TYMED.TYMED_ISTREAM
                                };
            STGMEDIUM medium;
            ((ComDataObject)_dataObject).GetData(ref formatEtc, out medium);
            try
            {
                if (medium.tymed == TYMED.TYMED_HGLOBAL)
                {
                    var data = new byte[(int)GlobalSize(medium.unionmember)];
                    Marshal.Copy(GlobalLock(medium.unionmember), data, 0, data.Length);
                    GlobalUnlock(medium.unionmember);
                    return new MemoryStream(data);
                }
                if (medium.tymed == TYMED.TYMED_ISTREAM)
                {
                    var stream = (IStream)Marshal.GetObjectForIUnknown(medium.unionmember);
                    STATSTG statistics;
                    stream.Stat(out statistics, 1); // STATFLAG_NONAME
                    var data = new byte[statistics.cbSize];
                    stream.Read(data, data.Length, IntPtr.Zero);
                    Marshal.ReleaseComObject(stream);
                    return new MemoryStream(data);
                }
                return null;
            }
            finally
            {
                ReleaseStgMedium(ref medium);
            }
        }
    }
}
