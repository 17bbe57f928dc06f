/*
 * Implements IFileManager on the local file system with System.IO: existence checks, sizes, dates,
 * attributes, copying, appending and partial reads. Document information and the server
 * configuration are stored as XML through the private Save and Load helpers, which turn any
 * exception into false or null. The server configuration always sits at one path under the product
 * folder, built by GetServerConfigurationPath. The class keeps no state beyond the cluster size
 * constant, so its methods may be called in any order.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Common
{
    /// <summary>
    /// The file manager of a desktop or server machine: plain files and folders, with document
    /// information and the server configuration kept as XML files.
    /// </summary>
    public class DesktopFileManager : IFileManager
    {
        /// <summary>
        /// The allocation unit that sizes on disk are rounded up to.
        /// </summary>
        private const long ClusterSize = 4096;

        public bool FolderExists(string path)
        {
            return Directory.Exists(path);
        }

        public bool FileExists(string path)
        {
            return File.Exists(path);
        }

        public long GetFileSize(string path)
        {
            return new FileInfo(path).Length;
        }

        public long GetFileSizeOnDisk(string path)
        {
            // Rounds up to whole 4096-byte clusters: 1 byte gives 4096, 4096 gives 4096 and 4097
            // gives 8192, while an empty file gives 0.
            return (GetFileSize(path) + ClusterSize - 1) / ClusterSize * ClusterSize;
        }

        public DateTime GetDateCreated(string path)
        {
            return File.GetCreationTime(path);
        }

        public void SetDateCreated(string path, DateTime created)
        {
            File.SetCreationTime(path, created);
        }

        public DateTime GetDateModified(string path)
        {
            return File.GetLastWriteTime(path);
        }

        public void SetDateModified(string path, DateTime modified)
        {
            File.SetLastWriteTime(path, modified);
        }

        public long GetFreeSpace(string path)
        {
            // The path is made absolute first, so a relative path still yields the root of its
            // drive; AvailableFreeSpace is the space open to the current user.
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path))).AvailableFreeSpace;
        }

        public bool CreateFolder(string path)
        {
            try
            {
                // CreateDirectory also creates missing parent folders and does nothing when the
                // folder already exists, so true does not mean a folder was made.
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    // Attributes are reset first because File.Delete throws on a read-only file; a
                    // file that does not exist counts as deleted.
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool SaveDocument(string path, DocumentInformation documentInformation)
        {
            return Save(path, documentInformation);
        }

        public DocumentInformation LoadDocument(string path)
        {
            return Load<DocumentInformation>(path);
        }

        /// <summary>
        /// Saves the server configuration in the product folder.
        /// </summary>
        public bool SaveServer(ServerConfiguration server)
        {
            return Save(GetServerConfigurationPath(), server);
        }

        /// <summary>
        /// Loads the server configuration from the product folder: the defaults when none has been
        /// saved yet, null when it can not be read.
        /// </summary>
        public ServerConfiguration LoadServer()
        {
            var path = GetServerConfigurationPath();
            return File.Exists(path) ? Load<ServerConfiguration>(path) : new ServerConfiguration();
        }

        public bool AppendFile(string path, byte[] data)
        {
            try
            {
                // FileMode.Append creates the file when it is missing and writes at its end.
                using (var stream = new FileStream(path, FileMode.Append, FileAccess.Write))
                {
                    stream.Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads up to length bytes from offset; fewer at the end of the file.
        /// </summary>
        public byte[] ReadFile(string path, int offset, int length)
        {
            // FileShare.ReadWrite lets the read go ahead while another handle, such as one from
            // AppendFile, is writing the file.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // The length is clamped to what lies past the offset: for a 100-byte file, offset
                // 90 and length 50 give 10 bytes, and an offset past the end gives an empty array.
                var buffer = new byte[Math.Max(0, Math.Min(length, stream.Length - offset))];
                stream.Seek(offset, SeekOrigin.Begin);
                var read = 0;
                // Stream.Read may return fewer bytes than asked, so the loop repeats; a count of
                // zero means the file ended early and the rest of the buffer stays zero.
                while (read < buffer.Length)
                {
                    var count = stream.Read(buffer, read, buffer.Length - read);
                    if (count == 0)
                        break;
                    read += count;
                }
                return buffer;
            }
        }

        public bool CopyFile(string source, string target)
        {
            try
            {
                // An existing target is overwritten; any failure, such as a missing source,
                // returns false.
                File.Copy(source, target, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string GetTempFilename()
        {
            // Path.GetTempFileName creates an empty file on disk and returns its full path.
            return Path.GetTempFileName();
        }

        public void SetReadOnly(string path, bool isReadOnly)
        {
            SetAttribute(path, FileAttributes.ReadOnly, isReadOnly);
        }

        public void SetHidden(string path, bool isHidden)
        {
            SetAttribute(path, FileAttributes.Hidden, isHidden);
        }

        public string[] GetFilesInFolder(string path)
        {
            // Only files directly in the folder are returned, not those in subfolders.
            return Directory.GetFiles(path);
        }

        private static void SetAttribute(string path, FileAttributes attribute, bool isSet)
        {
            var attributes = File.GetAttributes(path);
            // OR sets the flag and AND with the complement clears it, leaving every other
            // attribute as it was.
            File.SetAttributes(path, isSet ? attributes | attribute : attributes & ~attribute);
        }

        private static string GetServerConfigurationPath()
        {
            return Path.Combine(Helper.GetProductFolder(), Constants.ServerConfigFileName);
        }

        private static bool Save<T>(string path, T value)
        {
            try
            {
                // The folder is created first so a first save into a missing folder succeeds; a
                // bare file name has an empty folder and skips this.
                var folder = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(folder))
                    Directory.CreateDirectory(folder);

                // FileMode.Create truncates an existing file, so a shorter document leaves no
                // stale XML behind it.
                using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    new XmlSerializer(typeof(T)).Serialize(stream, value);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static T Load<T>(string path) where T : class
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // Any failure, whether a missing file or XML that does not match T, ends in
                    // the catch below and gives null.
                    return (T) new XmlSerializer(typeof(T)).Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
