/*
 * Integration tests of EvroNoApi against a running server. ClientApiFixture starts one server for
 * the test class, opens the API and logs in as Admin, and every test uses that session. The Check
 * helpers turn an unsuccessful Result into a failed assertion that carries the server's message,
 * and they unwrap a Result<T>'s value, so each call reads as one expression. Tests that add users,
 * groups, tags or documents remove them in finally blocks, and most then assert the server's
 * not-found message for the removed item.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using EvroNo.Client.Api;
using EvroNo.Common;
using EvroNo.Common.Model;
using Xunit;

namespace EvroNo.Tests
{
    /// <summary>
    /// One server started by run-server.sh for all the client API tests, and an Admin session on it.
    /// </summary>
    public sealed class ClientApiFixture : IDisposable
    {
        /// <summary>
        /// Starts the server and logs in as Admin through the client API.
        /// </summary>
        public ClientApiFixture()
        {
            // StartedServer supplies the port that the API connects to on localhost.
            Server = new StartedServer();
            Api = new EvroNoApi("localhost", Server.Port);
            // The connection is opened before LogIn, and the session LogIn returns is then shared
            // by every test in the class.
            StartedServer.OnOwnThread(Api.Open);
            // Admin logs in with an empty password and Guid.Empty as the third argument. If the
            // server refuses, Check fails the fixture with its message.
            Session = ClientApiTests.Check(Api.LogIn("Admin", string.Empty, Guid.Empty));
        }

        /// <summary>The started server.</summary>
        public StartedServer Server { get; }

        /// <summary>The client API on the server.</summary>
        public EvroNoApi Api { get; }

        /// <summary>The Admin session.</summary>
        public Session Session { get; }

        /// <summary>
        /// Logs out and stops the server.
        /// </summary>
        public void Dispose()
        {
            // Log out first, while the connection is still up, then abort the API connection, then
            // stop the server.
            Api.LogOut(Session.SessionId);
            Api.Abort();
            Server.Dispose();
        }
    }

    /// <summary>
    /// EvroNo.Client.Api's EvroNoApi against the server started the README's way, one test per API
    /// area. Each test removes what it adds.
    /// </summary>
    [Collection("Product folder")]
    public class ClientApiTests : IClassFixture<ClientApiFixture>
    {
        private readonly ClientApiFixture _fixture;
        private readonly EvroNoApi _api;
        private readonly Guid _session;

        public ClientApiTests(ClientApiFixture fixture)
        {
            _fixture = fixture;
            _api = fixture.Api;
            // Only the session id is kept for the calls. Tests that need Admin's user id read it
            // from the fixture's Session.
            _session = fixture.Session.SessionId;
        }

        [Fact]
        public void LogInWithAWrongPasswordGivesTheServersMessage()
        {
            // A separate LogIn call, so the fixture's session is not touched.
            var result = _api.LogIn("Admin", "wrong", Guid.Empty);
            Assert.False(result.WasSuccessful);
            // The client passes the server's message through unchanged, so it equals the shared
            // ErrorMessages constant.
            Assert.Equal(ErrorMessages.InvalidUserIdAndPassword, result.Message);
        }

        [Fact]
        public void UsersAreSavedReadAndDeletedAndPasswordsHashedAsTheServerStoresThem()
        {
            // As the client's user editor stores a password: its hash.
            var user = new User { LoginId = "clientapitest", FirstNames = "Client", LastName = "Api Test", IsActive = true, LoginPasswordHash = Helper.CreateMd5Hash("first") };
            // The save is checked before the try, so the finally block only deletes a user that
            // really exists.
            Check(_api.SaveUser(_session, user));
            try
            {
                Assert.Equal("Api Test", Check(_api.GetUser(_session, user.UserId)).LastName);
                Assert.Contains(Check(_api.GetAllUsers(_session)), u => u.LoginId == "clientapitest");
                // ChangePassword takes the old password in plain text. Because "first" succeeds
                // against the stored MD5 hash of "first", the client's hash and the server's check
                // agree.
                Assert.Equal(ErrorMessages.InvalidPassword, _api.ChangePassword(_session, user.UserId, "wrong", "second").Message);
                Check(_api.ChangePassword(_session, user.UserId, "first", "second"));
                // Logging in as the user with "second" proves the change took effect, and that
                // session is logged out straight away.
                Check(_api.LogOut(Check(_api.LogIn("clientapitest", "second", Guid.Empty)).SessionId));
            }
            finally
            {
                // The user is deleted even when an assertion above fails.
                Check(_api.DeleteUser(_session, user.UserId));
            }
            // After the delete, GetUser is unsuccessful and reports UserNotFound.
            Assert.Equal(ErrorMessages.UserNotFound, _api.GetUser(_session, user.UserId).Message);
        }

        [Fact]
        public void GroupsAreSavedAndAssignedToUsers()
        {
            var group = new Group { GroupName = "Client Api Test" };
            Check(_api.SaveGroup(_session, group));
            var adminId = _fixture.Session.UserId;
            // Admin's current groups are read before any change, so the finally block can restore
            // them exactly.
            var adminGroups = Check(_api.GetUserGroups(_session, adminId));
            try
            {
                Assert.Equal("Client Api Test", Check(_api.GetGroup(_session, group.GroupId)).GroupName);
                Assert.Contains(Check(_api.GetAllGroups(_session)), g => g.GroupId == group.GroupId);
                // Concat adds the new group to Admin's existing groups rather than replacing them,
                // so Administrators stays assigned.
                Check(_api.SetUserGroups(_session, adminId, adminGroups.Concat(new[] { group }).ToList()));
                Assert.Contains(Check(_api.GetUserGroups(_session, adminId)), g => g.GroupId == group.GroupId);
                // A list that holds only the new group would take Administrators away from Admin's
                // own account, and the server refuses it with CantUnassignOwnAdministratorsGroup.
                Assert.Equal(ErrorMessages.CantUnassignOwnAdministratorsGroup, _api.SetUserGroups(_session, adminId, new List<Group> { group }).Message);
            }
            finally
            {
                // Admin's groups are restored first, and the group is deleted afterwards.
                Check(_api.SetUserGroups(_session, adminId, adminGroups));
                Check(_api.DeleteGroup(_session, group.GroupId));
            }
            Assert.Equal(ErrorMessages.GroupNotFound, _api.GetGroup(_session, group.GroupId).Message);
        }

        [Fact]
        public void CabinetsAreReadAndTheExpressLicenceRefusesAnother()
        {
            // The server holds exactly the Default and Samples cabinets. The names are sorted, so
            // the order they come back in does not matter.
            Assert.Equal(new[] { "Default", "Samples" }, Check(_api.GetAllCabinets(_session)).Select(c => c.CabinetName).OrderBy(n => n));
            Assert.Equal("Samples", Check(_api.GetCabinet(_session, Constants.SampleCabinetId)).CabinetName);
            var cabinet = new Cabinet { CabinetName = "ClientApiTest", RootPath = Path.GetTempPath() };
            // A third cabinet is refused with MaximumCabinetsReached. Nothing is added, so this
            // test needs no cleanup.
            Assert.Equal(ErrorMessages.MaximumCabinetsReached, _api.SaveCabinet(_session, cabinet).Message);
        }

        [Fact]
        public void TagsAreSavedWithTheirChoices()
        {
            // RestrictToChoices is set to true so that reading it back shows the flag survives the
            // round trip.
            var field = new MetadataField { MetadataFieldName = "ClientApiTest", FieldTypeEnum = MetadataFieldTypes.String, IsActive = true, RestrictToChoices = true };
            Check(_api.SaveMetadataField(_session, field));
            try
            {
                Assert.True(Check(_api.GetMetadataField(_session, field.MetadataFieldId)).RestrictToChoices);
                Assert.Contains(Check(_api.GetAllMetadataFields(_session)), f => f.MetadataFieldName == "ClientApiTest");
                var choices = new List<MetadataFieldChoice> { new MetadataFieldChoice { Choice = "Red" }, new MetadataFieldChoice { Choice = "Blue" } };
                Check(_api.SetMetadataFieldChoices(_session, field.MetadataFieldId, choices));
                // The choices were sent without Sequence values. Ordering the read-back list by
                // Sequence gives Red then Blue, so they are numbered in the order they were sent.
                Assert.Equal(new[] { "Red", "Blue" }, Check(_api.GetMetadataFieldChoices(_session, field.MetadataFieldId)).OrderBy(c => c.Sequence).Select(c => c.Choice));
            }
            finally
            {
                Check(_api.DeleteMetadataField(_session, field.MetadataFieldId));
            }
            Assert.Equal(ErrorMessages.MetadataFieldNotFound, _api.GetMetadataField(_session, field.MetadataFieldId).Message);
        }

        [Fact]
        public void DocumentIsUploadedDescribedPermittedDownloadedAndDeleted()
        {
            var content = Encoding.UTF8.GetBytes("Client API test document.");
            var documentId = Upload("Client Api Document", content);
            try
            {
                var information = Check(_api.GetDocumentInformation(_session, documentId));
                Assert.Equal("Client Api Document", information.Document.Title);
                // Size is the 25 bytes of the UTF-8 text that Upload sent.
                Assert.Equal(content.Length, information.Document.Size);

                // Grants the Users group Read only; Write and the other rights stay unset.
                var permission = new DocumentPermission { DocumentId = documentId, GroupId = Group.UsersGroup.GroupId, Read = true };
                Check(_api.SetDocumentPermissions(_session, documentId, new List<DocumentPermission> { permission }));
                // Assert.Single fails if the server stored anything besides the one row sent.
                // Write comes back false because it was never set.
                var stored = Assert.Single(Check(_api.GetDocumentPermissions(_session, documentId)));
                Assert.True(stored.GroupId == Group.UsersGroup.GroupId && stored.Read && !stored.Write);
                var mine = Check(_api.GetUserPermissionsForDocuments(_session, _fixture.Session.UserId, new[] { documentId }));
                // Admin's own permissions on the document come back with read, write and delete,
                // more than the Users row grants.
                Assert.True(mine.Read && mine.Write && mine.Delete);

                // Download takes three calls in order: begin on the document, one data call, then
                // end. The 25-byte content comes back whole from a single data call given 0 and
                // Constants.FileTransferBlockSize.
                Check(_api.DocumentDownloadBegin(_session, documentId));
                Assert.Equal(content, Check(_api.DocumentDownloadData(_session, 0, Constants.FileTransferBlockSize)));
                Check(_api.DocumentDownloadEnd(_session));
            }
            finally
            {
                Check(_api.DeleteDocument(_session, documentId));
            }
            // After DeleteDocument, GetDocument reports DocumentNotFound.
            Assert.Equal(ErrorMessages.DocumentNotFound, _api.GetDocument(_session, documentId).Message);
        }

        [Fact]
        public void SearchGivesAPageThenTheNextPage()
        {
            // One more document than the server's PageSize (10).
            var token = DateTime.Now.Ticks.ToString();
            // ToList makes all 11 uploads happen here, before the search. A deferred Select would
            // upload only when enumerated, inside the assertion. Each title carries the ticks
            // token, so only these documents match.
            var documentIds = Enumerable.Range(0, 11).Select(i => Upload("Paging " + token, new byte[] { (byte) i })).ToList();
            try
            {
                var first = Check(_api.SearchDocuments(_session, "Title:" + token));
                // TotalMatches counts all 11 matches, while the first page holds 10 rows.
                Assert.Equal(11, first.TotalMatches);
                Assert.Equal(10, first.Rows.Count);
                // Called with only the session, GetSearchResults returns the next page of that
                // session's last search, which here is the one remaining row.
                var next = Check(_api.GetSearchResults(_session));
                // Each row's document id sits at Constants.ColumnIndexDocumentId and is cast to
                // Guid.
                var found = first.Rows.Concat(next.Rows).Select(r => (Guid) r.Values[Constants.ColumnIndexDocumentId]);
                // Both sides are sorted, so the order within and across pages does not matter.
                // Every uploaded id must appear exactly once.
                Assert.Equal(documentIds.OrderBy(id => id), found.OrderBy(id => id));
            }
            finally
            {
                documentIds.ForEach(id => Check(_api.DeleteDocument(_session, id)));
            }
        }

        [Fact]
        public void TaskIsStartedAndItsStatusFollowed()
        {
            var cabinet = Check(_api.GetAllCabinets(_session)).Single(c => c.CabinetName == "Default");
            // TaskStart returns the task as the server created it, with a description made from
            // the task type and the cabinet's name.
            var task = Check(_api.TaskStart(_session, new Task { TaskTypeEnum = TaskTypes.CountCabinetSize, ObjectId = cabinet.CabinetId }));
            Assert.Equal("Count size of Default cabinet", task.TaskDescription);
            // Polls every 100 ms, for at most 100 rounds or about 10 seconds, until DateFinished
            // is set. A task still running after that fails the outcome assertion.
            for (var i = 0; i < 100 && task.DateFinished == null; i++)
            {
                System.Threading.Thread.Sleep(100);
                task = Check(_api.TaskStatus(_session, task.TaskId));
            }
            Assert.Equal(TaskOutcomes.Success, task.OutcomeEnum);
            // A random id matches no task, so TaskStatus reports TaskNotFound.
            Assert.Equal(ErrorMessages.TaskNotFound, _api.TaskStatus(_session, Guid.NewGuid()).Message);
        }

        [Fact]
        public void SessionsAreListedPolledAndEnded()
        {
            // A second Admin session, so that ending it leaves the fixture's session alive.
            var other = Check(_api.LogIn("Admin", string.Empty, Guid.Empty));
            Assert.Contains(Check(_api.GetAllSessions(_session)), s => s.SessionId == other.SessionId);
            Check(_api.Poll(other.SessionId));
            // The fixture's session ends the other session.
            Check(_api.EndSession(_session, other.SessionId));
            // Once ended, Poll on that session is refused with SessionTerminated.
            Assert.Equal(ErrorMessages.SessionTerminated, _api.Poll(other.SessionId).Message);
        }

        [Fact]
        public void FindServersReturnsThisServer()
        {
            // FindServers returns "host:port" strings, and the started server shows up as
            // localhost with the fixture's port.
            Assert.Contains("localhost:" + _fixture.Server.Port, EvroNoApi.FindServers());
        }

        /// <summary>
        /// Uploads one document as the client does and returns its id. The id is read from the
        /// Document object after the upload finishes.
        /// </summary>
        private Guid Upload(string title, byte[] content)
        {
            var now = DateTime.Now;
            var document = new Document
            {
                Title = title,
                OriginalFileName = "test.txt",
                ClientName = Environment.MachineName,
                OwnerId = _fixture.Session.UserId,
                Size = content.Length,
                SizeOnDisk = content.Length,
                DateCreated = now,
                DateModified = now,
                DateAccessed = now,
                DateUploaded = now
            };
            // Upload is three calls in order: begin with the document wrapped in
            // DocumentInformation, all the bytes in one data call, then end.
            Check(_api.DocumentUploadBegin(_session, new DocumentInformation { Document = document }));
            Check(_api.DocumentUploadData(_session, content));
            Check(_api.DocumentUploadEnd(_session));
            return document.DocumentId;
        }

        internal static void Check(Result result)
        {
            // An unsuccessful Result fails the assertion with the server's message as its text.
            Assert.True(result.WasSuccessful, result.Message);
        }

        internal static T Check<T>(Result<T> result)
        {
            // The cast sends the call to the non-generic overload. Without it, overload resolution
            // would pick Check<T> again and recurse forever.
            Check((Result) result);
            return result.ReturnValue;
        }
    }
}
