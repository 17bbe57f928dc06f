/*
 * Copies dropped content into a working folder from two kinds of source. Outlook items arrive as a
 * list of names plus one content stream per index. Each stream is written to a temp file, then
 * copied in under a name made unique within that drop. Explorer file drops and plain path lists
 * follow the same steps: GetAllFiles expands folders recursively, the list is sorted, a large
 * batch asks for confirmation, and each visible file is copied under a name from
 * CreateUniqueNameInBatch. For multi-file batches, localData.BatchImportFiles is refilled with
 * "destination/source folder" entries before any copy runs.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using EvroNo.Client.General;
using EvroNo.Common.Interfaces;
using EvroNo.Client.Interfaces;
using EvroNo.Common;

namespace EvroNo.Client.Helpers
{
    public class DragDropHelper
    {
        /// <summary>
        /// The two format checks are independent, so a data object that carries both Outlook
        /// descriptors and a file drop goes through both branches. windowService is used only for
        /// the large-batch prompt.
        /// </summary>
        public static void ExtractFiles(IFileManager fileManager, string workingFolder, IDataObject dataObject, ILocalData localData, IWindowService windowService)
        {
            #region Outlook Drag
            if (dataObject.GetDataPresent("FileGroupDescriptorW")) //Outlook Drag
            {
                OutlookDataObject dobj = new OutlookDataObject(dataObject);
                // The descriptor yields one name per attachment, and each name's position is also
                // the index passed to GetData for its contents.
                string[] filenames = (string[])dobj.GetData("FileGroupDescriptorW");
                // Holds only destination paths used in this drop, so files already in
                // workingFolder from earlier drops are not in the set.
                var outlookFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                for (int i = 0; i < filenames.Length; i++)
                {
                    using (MemoryStream filestream = dobj.GetData("FileContents", i))
                    {
                        // An attachment with no content stream is skipped, and its name is never
                        // added to outlookFiles.
                        if (filestream == null)
                            continue;                        
                        // The content is staged in a temp file before the copy.
                        string tempFilename = fileManager.GetTempFilename();

                        //Write the file to a temporary location
                        using (FileStream outstream = new FileStream(tempFilename, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
                        {
                            // One MegaByte buffer (1048576 bytes) is reused, so memory stays fixed
                            // whatever the attachment size.
                            byte[] buf = new byte[EvroNo.Common.Constants.MegaByte];
                            // Read returns 0 only at end of stream, which ends the loop; a short
                            // read just writes fewer bytes that round.
                            int written = filestream.Read(buf, 0, buf.Length);
                            while (written > 0)
                            {
                                outstream.Write(buf, 0, written);
                                written = filestream.Read(buf, 0, buf.Length);
                            }
                        }
                        //Copy the file to the expected location
                        string outfilename = Path.Combine(workingFolder, filenames[i]);
                        // The Outlook file name is used as given unless an earlier attachment of
                        // this drag took it (ignoring case); then the attachment's index is put in
                        // front, e.g. "1_report.pdf", so the second does not overwrite the first.
                        for (int n = i; !outlookFiles.Add(outfilename); n++)
                        {
                            // n starts at the attachment's own index and counts up until Add
                            // succeeds. For example, for the third attachment (i = 2) named
                            // "a.pdf" when "a.pdf" and "2_a.pdf" are both taken, the loop tries
                            // "2_a.pdf" and then settles on "3_a.pdf".
                            outfilename = Path.Combine(workingFolder, string.Format("{0}_{1}", n, filenames[i]));
                        }
                        fileManager.CopyFile(tempFilename, outfilename);
                    }
                }
            }
            #endregion

            #region FileDrop
            if (dataObject.GetDataPresent(DataFormats.FileDrop))
            {
                string[] allFiles = (string[])dataObject.GetData(DataFormats.FileDrop);
                // BatchImportFiles is replaced before the prompt, so answering No leaves it empty
                // rather than holding the previous batch.
                localData.BatchImportFiles = new List<string>();
                List<string> filesToBeImported = new List<string>();
                // GetAllFiles appends to filesToBeImported, replacing every folder in the drop
                // with the files beneath it.
                GetAllFiles(fileManager, filesToBeImported, allFiles);
                // Sorting fixes the order in which names are handed out: among files sharing a
                // name, the first in sorted order keeps the plain name and later ones get folder
                // prefixes.
                filesToBeImported.Sort();


                // More than 100 files after expansion needs a Yes before anything is recorded or
                // copied; exactly 100 goes ahead without asking.
                if(filesToBeImported.Count > 100)
                {
                    if (windowService.ShowMessage(string.Format("Are you sure you want to import {0} files into EvroNo?", filesToBeImported.Count), "EvroNo Warning", GenericMessageBoxButton.YesNo) == GenericMessageBoxResult.No)
                        return;
                }

                var start = DateTime.Now;
                // This first pass only records where each file will go, filling BatchImportFiles
                // with "destination/source folder" entries; nothing is copied here.
                foreach (string fileName in filesToBeImported)
                {
                    bool isHidden = (File.GetAttributes(fileName) & FileAttributes.Hidden) == FileAttributes.Hidden;
                    bool isSystem = (File.GetAttributes(fileName) & FileAttributes.System) == FileAttributes.System;
                    // Hidden and system files are left out, here and in the second pass, so both
                    // passes see the same set of files.
                    if (!isHidden && !isSystem && fileManager.FileExists(fileName))
                    {
                        // The name is checked against the entries added so far, which is why each
                        // entry must be added before the next file is named.
                        string destFile = Path.Combine(workingFolder, CreateUniqueNameInBatch(localData.BatchImportFiles, fileName, 0));
                        try
                        {
                            // A single-file batch records nothing, so BatchImportFiles stays empty
                            // and the name is never prefixed.
                            if (filesToBeImported.Count > 1)
                            {
                                int filenameIndex = fileName.LastIndexOf('\\');
                                // For "C:\a\b\x.txt" this gives "C:\a\b". A path with no backslash
                                // makes Substring throw, and the catch below swallows it, so that
                                // file gets no entry.
                                string sourceFolder = fileName.Substring(0, filenameIndex);
                                localData.BatchImportFiles.Add(string.Format("{0}/{1}", destFile, sourceFolder));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    
                }
                var duration1 = DateTime.Now - start;

                start = DateTime.Now;
                var batchFiles = new List<string>();
                // This second pass rebuilds the names in a local list with the same order and
                // filters, so they match those recorded in the first pass, and then copies each
                // file.
                foreach (string fileName in filesToBeImported)
                {
                    bool isHidden = (File.GetAttributes(fileName) & FileAttributes.Hidden) == FileAttributes.Hidden;
                    bool isSystem = (File.GetAttributes(fileName) & FileAttributes.System) == FileAttributes.System;
                    if (!isHidden && !isSystem && fileManager.FileExists(fileName))
                    {
                        string destFile = Path.Combine(workingFolder, CreateUniqueNameInBatch(batchFiles, fileName, 0));
                        try
                        {
                            if (filesToBeImported.Count > 1)
                            {
                                int filenameIndex = fileName.LastIndexOf('\\');
                                string sourceFolder = fileName.Substring(0, filenameIndex);
                                batchFiles.Add(string.Format("{0}/{1}", destFile, sourceFolder));
                            }

                            // A failure while copying or setting the date skips only this file,
                            // and the loop goes on with the next.
                            fileManager.CopyFile(fileName, destFile);
                            // The copy takes the source's creation time instead of the time of the
                            // copy.
                            fileManager.SetDateCreated(destFile, fileManager.GetDateCreated(fileName));
                        }
                        catch (Exception)
                        {//These exceptions will be handled later when we attempt to retrieve the meta-data for the file.
                        }
                    }

                }
                var duration2 = DateTime.Now - start;
            }
            #endregion
        }

        /// <summary>
        /// Runs the same steps as the FileDrop branch for paths passed in directly; an empty array
        /// returns at once without resetting BatchImportFiles.
        /// </summary>
        public static void ExtractFilesFromList(IFileManager fileManager, string workingFolder, String[] pathList, ILocalData localData, IWindowService windowService)
        {
            if (pathList.Length > 0)
            {
                String[] allFiles = pathList;
                localData.BatchImportFiles = new List<string>();
                List<String> filesToBeImported = new List<String>();
                GetAllFiles(fileManager, filesToBeImported, allFiles);
                filesToBeImported.Sort();

                if (filesToBeImported.Count > 100)
                {
                    if (windowService.ShowMessage(string.Format("Are you sure you want to import {0} files into EvroNo?", filesToBeImported.Count), "EvroNo Warning", GenericMessageBoxButton.YesNo) == GenericMessageBoxResult.No)
                        return;
                }


                var start = DateTime.Now;
                foreach (string fileName in filesToBeImported)
                {
                    bool isHidden = (File.GetAttributes(fileName) & FileAttributes.Hidden) == FileAttributes.Hidden;
                    bool isSystem = (File.GetAttributes(fileName) & FileAttributes.System) == FileAttributes.System;
                    if (!isHidden && !isSystem && fileManager.FileExists(fileName))
                    {
                        string destFile = Path.Combine(workingFolder, CreateUniqueNameInBatch(localData.BatchImportFiles, fileName, 0));
                        try
                        {
                            if (filesToBeImported.Count > 1)
                            {
                                int filenameIndex = fileName.LastIndexOf('\\');
                                string sourceFolder = fileName.Substring(0, filenameIndex);
                                localData.BatchImportFiles.Add(string.Format("{0}/{1}", destFile, sourceFolder));
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                }
                var duration1 = DateTime.Now - start;

                start = DateTime.Now;
                var batchFiles = new List<string>();
                foreach (string fileName in filesToBeImported)
                {
                    bool isHidden = (File.GetAttributes(fileName) & FileAttributes.Hidden) == FileAttributes.Hidden;
                    bool isSystem = (File.GetAttributes(fileName) & FileAttributes.System) == FileAttributes.System;
                    if (!isHidden && !isSystem && fileManager.FileExists(fileName))
                    {
                        string destFile = Path.Combine(workingFolder, CreateUniqueNameInBatch(batchFiles, fileName, 0));
                        try
                        {
                            if (filesToBeImported.Count > 1)
                            {
                                int filenameIndex = fileName.LastIndexOf('\\');
                                string sourceFolder = fileName.Substring(0, filenameIndex);
                                batchFiles.Add(string.Format("{0}/{1}", destFile, sourceFolder));
                            }

                            fileManager.CopyFile(fileName, destFile);
                            fileManager.SetDateCreated(destFile, fileManager.GetDateCreated(fileName));
                        }
                        catch (Exception)
                        {//These exceptions will be handled later when we attempt to retrieve the meta-data for the file.
                        }
                    }

                }
                var duration2 = DateTime.Now - start;
            }
        }

        /// <summary>
        /// Appends every file under files to allFiles. Entries for which FileExists is false are
        /// treated as folders and expanded through GetFilesInFolder, after the plain files of the
        /// same level.
        /// </summary>
        private static void GetAllFiles(IFileManager fileManager, List<string> allFiles, string[] files)
        {
            List<string> innerDirs = new List<string>();

            foreach (string fileName in files)
            {
                if (!fileManager.FileExists(fileName))
                {
                    innerDirs.Add(fileName);
                }
                else
                {
                    allFiles.Add(fileName);
                }
            }
            foreach (string fileName in innerDirs)
            {
                GetAllFiles(fileManager, allFiles, fileManager.GetFilesInFolder(fileName));
            }
        }

        /// <summary>
        /// Returns the bare file name of sourcePath, prefixed with parent folder names while it
        /// clashes (ignoring case) with a name in allFiles, whose entries have the form
        /// "destination path/source folder".
        /// </summary>
        private static string CreateUniqueNameInBatch(List<string> allFiles, string sourcePath, int index)
        {
            string[] directories = sourcePath.Split('\\');
            string fileName = sourcePath.Substring(sourcePath.LastIndexOf('\\') + 1);
            string newFileName = fileName;
            // Walks the folders from the nearest parent outwards and stops before the first
            // segment (e.g. the drive "C:"). For "C:\a\b\x.txt" with "x.txt" and "b_x.txt" taken,
            // i = 2 gives "b_x.txt" and i = 1 gives "a_b_x.txt".
            for (int i = directories.Length - 2; i > 0; i--)
            {
                for (int j = 0; j < allFiles.Count; j++)
                {

                    // The part before the first '/' is the destination path, and the text after
                    // its last backslash is the name to compare.
                    String tempName = allFiles[j].Split('/')[0];
                    string existingFilePath = tempName.Substring(allFiles[j].Split('/')[0].LastIndexOf('\\') + 1);
                    // Names are compared ignoring case, as the file system does.
                    if (string.Equals(existingFilePath, newFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        newFileName = string.Format("{0}_{1}", directories[i], newFileName);
                        // After a rename, the next folder level rescans the list from the start
                        // against the new name; when no level is left, the last name built is
                        // returned.
                        break;
                    }
                }
            }

            return newFileName;
        }
    }
}
