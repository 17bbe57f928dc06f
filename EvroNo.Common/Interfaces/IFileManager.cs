/*
 * Wraps path-based file system work: existence checks, sizes, timestamps, free space, folders,
 * deletion, appending, ranged reads, copying, temporary names and attributes, plus saving and
 * loading DocumentInformation and the ServerConfiguration. Most operations that change something
 * report success as bool, while the timestamp and attribute setters return nothing.
 */
using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Interfaces {
    public interface IFileManager {
        bool FolderExists(string path);
        bool FileExists(string path);

        long GetFileSize(string path);
        long GetFileSizeOnDisk(string path);

        DateTime GetDateCreated(string path);
        void SetDateCreated(string path, DateTime created);

        DateTime GetDateModified(string path);
        void SetDateModified(string path, DateTime modified);

        long GetFreeSpace(string path);

        bool CreateFolder(string path);

        bool DeleteFile(string path);

        bool SaveDocument(string path, DocumentInformation documentInformation);
        DocumentInformation LoadDocument(string path);

        /// <summary>
        /// Takes no path, so where the server configuration is stored is left to the
        /// implementation.
        /// </summary>
        bool SaveServer(ServerConfiguration server);
        ServerConfiguration LoadServer();

        bool AppendFile(string path, byte[] data);

        byte[] ReadFile(string path, int offset, int length);
        bool CopyFile(string source, string target);
        string GetTempFilename();

        void SetReadOnly(string path, bool isReadOnly);
        void SetHidden(string path, bool isHidden);
        string[] GetFilesInFolder(string path);
    }
}
