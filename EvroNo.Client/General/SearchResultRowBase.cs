/*
 * Abstract base for search result rows, carrying the document id, server and original filenames,
 * modification date, size, ownership, flags and a file-type image. FileExtension comes from
 * ServerFilename, including the dot: report.pdf gives .pdf, and a blank name gives an empty
 * string.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using EvroNo.Common;

namespace EvroNo.Client.General
{
    public abstract class SearchResultRowBase
    {
        public BitmapSource FileTypeImage { get; set; }
        public Guid DocumentId { get; set; }
        public string ServerFilename { get; set; }
        public string OriginalFilename { get; set; }

        public string FileExtension
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(ServerFilename))
                    return Path.GetExtension(ServerFilename);
                
                return string.Empty;
            }
        }

        public DateTime DateModified { get; set; }
        public bool IsOwner { get; set; }
        public long Size { get; set; }
        public DocumentFlags Flags { get; set; }
    }
}
