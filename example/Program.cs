/*
 * Runs a client session against an EvroNo server from the console, with each API call's Result
 * passed through Check. The address comes from the first argument or from server discovery. The
 * version, login, reads, upload, search and download then run in order, all but the version call
 * using the session ID that LogIn returns. A failed call becomes an InvalidOperationException
 * carrying the server's message, which ends the run. The logout sits in a finally block, so an
 * opened session is closed even when a later step throws.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using EvroNo.Client.Api;
using EvroNo.Common;
using EvroNo.Common.Model;

namespace EvroNo.Example
{
    /// <summary>
    /// Does what the desktop client does when it starts, through EvroNo.Client.Api: finds the
    /// server, logs in as Admin, reads the user, groups, cabinets and tags, then files a small
    /// document, searches for it, downloads it and logs out.
    /// Usage: EvroNo.Example.exe [server[:port]]  (without it, the first server found).
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Returns 1 when no server address is available and 0 after the full round trip; failures
        /// leave as exceptions, not exit codes.
        /// </summary>
        public static int Main(string[] args)
        {
            // FirstOrDefault yields null when discovery finds no server, which the check below
            // turns into exit code 1.
            var address = args.Length > 0 ? args[0] : EvroNoApi.FindServers().FirstOrDefault();
            Console.WriteLine("Server: {0}", address ?? "none found");
            if (address == null)
                return 1;

            // Helper splits the address, e.g. "host:port" or just "host", into the server and the
            // port.
            var api = new EvroNoApi(Helper.GetServerFromAddress(address), Helper.GetPortFromAddress(address));
            var version = Check(api.GetVersion());
            Console.WriteLine("Version: {0} {1} {2}", version.ProductName, version.VersionNumber, version.Edition);

            // Logs in as Admin with an empty password and an empty Guid.
            var session = Check(api.LogIn("Admin", string.Empty, Guid.Empty));
            Console.WriteLine("Logged in, session {0}", session.SessionId);
            try
            {
                var user = Check(api.GetUser(session.SessionId, session.UserId));
                Console.WriteLine("User: {0} ({1})", user.FullName, user.LoginId);
                Console.WriteLine("Groups: {0}", string.Join(", ", Check(api.GetUserGroups(session.SessionId, user.UserId)).Select(g => g.GroupName)));
                Console.WriteLine("Cabinets: {0}", string.Join(", ", Check(api.GetAllCabinets(session.SessionId)).Select(c => c.CabinetName)));
                Console.WriteLine("Tags: {0}", string.Join(", ", Check(api.GetAllMetadataFields(session.SessionId)).Select(m => m.MetadataFieldName)));

                // Size and SizeOnDisk are set from this byte array, so they count UTF-8 bytes, not
                // characters.
                var content = Encoding.UTF8.GetBytes("Quarterly figures filed by the EvroNo example.");
                var now = DateTime.Now;
                var information = new DocumentInformation
                {
                    Document = new Document
                    {
                        Title = "Example Report " + now.Ticks,
                        OriginalFileName = "report.txt",
                        ClientName = Environment.MachineName,
                        OwnerId = user.UserId,
                        Size = content.Length,
                        SizeOnDisk = content.Length,
                        DateCreated = now,
                        DateModified = now,
                        DateAccessed = now,
                        DateUploaded = now
                    }
                };
                // The three upload calls run in this order on the same session: begin with the
                // metadata, send the bytes, then end.
                Check(api.DocumentUploadBegin(session.SessionId, information));
                Check(api.DocumentUploadData(session.SessionId, content));
                Check(api.DocumentUploadEnd(session.SessionId));
                Console.WriteLine("Uploaded: {0}", information.Document.Title);

                // The title ends in now.Ticks, so searching the title for that number finds the
                // document filed in this run.
                var found = Check(api.SearchDocuments(session.SessionId, "Title:" + now.Ticks));
                Console.WriteLine("Search found {0} document(s)", found.TotalMatches);
                // The document ID and the server file name are read from the first result row, at
                // the column positions given in Constants.
                var documentId = (Guid) found.Rows.First().Values[Constants.ColumnIndexDocumentId];
                Console.WriteLine("Found: {0}", found.Rows.First().Values[Constants.ColumnIndexServerFilename]);

                Check(api.DocumentDownloadBegin(session.SessionId, documentId));
                // A single call asks for data from position 0 with a length of
                // Constants.FileTransferBlockSize; no further blocks are requested.
                var downloaded = Check(api.DocumentDownloadData(session.SessionId, 0, Constants.FileTransferBlockSize));
                Check(api.DocumentDownloadEnd(session.SessionId));
                Console.WriteLine("Downloaded {0} bytes: {1}", downloaded.Length, Encoding.UTF8.GetString(downloaded));
            }
            finally
            {
                // If LogOut fails here while another exception is already leaving the try block,
                // this new exception replaces it.
                Check(api.LogOut(session.SessionId));
                Console.WriteLine("Logged out");
            }
            return 0;
        }

        private static void Check(Result result)
        {
            if (!result.WasSuccessful)
                throw new InvalidOperationException(result.Message);
        }

        /// <summary>
        /// Runs the non-generic check first, so ReturnValue is only read from a successful result.
        /// </summary>
        private static T Check<T>(Result<T> result)
        {
            Check((Result) result);
            return result.ReturnValue;
        }
    }
}
