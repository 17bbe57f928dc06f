/*
 * Watches a folder, and optionally its subfolders, with a FileSystemWatcher, and turns create,
 * change and rename notifications into FileEvent entries pushed onto the FileEvents queue given to
 * Start. Every notification first passes through IgnoreEvent, and the event is dropped if
 * IgnoreEvent returns true. Renames are reported as modifications of the new path, and deletions
 * are not watched at all. Start must run before Stop, because the watcher only exists once Start
 * has created it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using EvroNo.Client.General;
using EvroNo.Client.Interfaces;
using EvroNo.Common;

namespace EvroNo.Client.Services
{
    using Constants = EvroNo.Common.Constants;

    public class FolderMonitor : IFolderMonitor
    {
        #region Public

        /// <summary>
        /// Throws EvroNoException when the folder does not exist. The information-file
        /// extension is always added to the ignore list, so the client never reacts to its own
        /// information files.
        /// </summary>
        public void Start(string folder, bool includeSubFolders, FileEvents eventQueue, string[] ignoreExtensions)
        {
            // The folder is checked before any field is assigned, so a failed Start leaves the
            // monitor's state unchanged.
            if (!Directory.Exists(folder))
            {
                throw new EvroNoException("Folder not found: " + folder);
            }

            _folder = folder;
            _eventQueue = eventQueue;
            // The caller's array is copied, so adding the information-file extension below does
            // not alter it. Matching is an exact string comparison against Path.GetExtension
            // output, leading dot included, such as ".tmp".
            _ignoreExtensions = new List<string>(ignoreExtensions);
            if (!_ignoreExtensions.Contains(Constants.InformationFileExtension))
            {
                _ignoreExtensions.Add(Constants.InformationFileExtension);
            }

            // The handlers and options are set before EnableRaisingEvents, and setting that to
            // true is the step that starts watching.
            _fileSystemWatcher = new FileSystemWatcher();
            _fileSystemWatcher.Created += FileSystemWatcherCreated;
            _fileSystemWatcher.Changed += FileSystemWatcherChanged;
            _fileSystemWatcher.Renamed += FileSystemWatcherRenamed;
            _fileSystemWatcher.Path = folder;
            _fileSystemWatcher.IncludeSubdirectories = includeSubFolders;
            _fileSystemWatcher.EnableRaisingEvents = true;
        }

        public void Stop()
        {
            // Start must have run, since the watcher field is only assigned there.
            _fileSystemWatcher.EnableRaisingEvents = false;
        }

        #endregion

        #region Private

        private string _folder;
        private FileEvents _eventQueue;
        private List<string> _ignoreExtensions;
        private FileSystemWatcher _fileSystemWatcher;

        /// <summary>
        /// e.Name is relative to the watched folder, so with subfolders included it carries the
        /// subfolder part as well.
        /// </summary>
        private void FileSystemWatcherCreated(object sender, FileSystemEventArgs e)
        {
            if (IgnoreEvent(e.FullPath))
            {
                return;
            }

            _eventQueue.Push(new FileEvent
            {
                EventType = FileEvent.FileEventTypes.Created,
                Filename = e.Name,
                FullPath = e.FullPath
            });
        }

        private void FileSystemWatcherChanged(object sender, FileSystemEventArgs e)
        {
            if (IgnoreEvent(e.FullPath))
            {
                return;
            }

            _eventQueue.Push(new FileEvent
            {
                EventType = FileEvent.FileEventTypes.Modified,
                Filename = e.Name,
                FullPath = e.FullPath
            });
        }

        /// <summary>
        /// Only the new name and path are reported; the old name is not passed on.
        /// </summary>
        private void FileSystemWatcherRenamed(object sender, RenamedEventArgs e)
        {
            if (IgnoreEvent(e.FullPath))
            {
                return;
            }

            _eventQueue.Push(new FileEvent
            {
                EventType = FileEvent.FileEventTypes.Modified,
                Filename = e.Name,
                FullPath = e.FullPath
            });
        }

        private bool IgnoreEvent(string path)
        {
            var filename = Path.GetFileName(path);
            // File.Exists is false for directories and for files already removed, so both are
            // dropped here before any further checks.
            if (!File.Exists(path))
            {
                return true;
            }

            if (_ignoreExtensions.Contains(Path.GetExtension(filename)))
            {
                return true;
            }

            // The attributes are read inside the try, as the file can still go after the check
            // above and reading them then throws.
            FileAttributes attributes;
            // Ignoring on any exception means a file that cannot be inspected produces no event.
            try
            {
                attributes = new FileInfo(path).Attributes;
            }
            catch (Exception)
            {
                return true;
            }

            // Any one of these four flags is enough to drop the event.
            if ((attributes & FileAttributes.Temporary) > 0
                || (attributes & FileAttributes.System) > 0
                || (attributes & FileAttributes.Hidden) > 0
                || (attributes & FileAttributes.Directory) > 0)
            {
                return true;
            }

            // For example, "~draft.txt" is ignored.
            if (filename.StartsWith("~"))
            {
                return true;
            }

            // All three conditions must hold: "A1B20000" is ignored, while "A1B20000.txt" (has an
            // extension) and "AB0000" (six characters) are kept.
            if (Path.GetExtension(filename) == string.Empty &&
                filename.Length == 8 &&
                filename.EndsWith("0000"))
            {
                return true;
            }

            return false;
        }

        #endregion
    }
}
