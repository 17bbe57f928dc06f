/*
 * Integration tests that drive the server API end to end on a SQL Server CE database, which
 * ServerApiFixture builds from the update script in a temp folder. The fixture sets up the
 * database, starts the API through Ninject's DefaultModule, logs in as Admin and moves every
 * cabinet under the temp folder. It hands one API and one session to every test in ServerApiTests,
 * so tests make their own users, tags and documents, and put back any shared setting they change
 * in a finally block. Upload, DocumentFile, Search and Finish wrap the multi-call API sequences.
 * Dispose waits for unfinished tasks before removing only what the run created.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Helpers;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;
using EvroNo.Server;
using EvroNo.Server.Api;
using Ninject;
using Xunit;
using Task = EvroNo.Common.Model.Task;

namespace EvroNo.Tests
{
    /// <summary>
    /// The classes that touch the product folder (and |DataDirectory|, which is process-wide) run
    /// one at a time and apart from every other collection.
    /// </summary>
    [CollectionDefinition("Product folder", DisableParallelization = true)]
    public class ProductFolderCollection
    {
    }

    /// <summary>
    /// The server API as the server builds and starts it, on a database made from the update
    /// script in a temp folder, with the cabinets moved to temp folders. The product folder is
    /// left as it was found.
    /// </summary>
    public sealed class ServerApiFixture : IDisposable
    {
        /// <summary>
        /// Each fixture gets a new folder, holding the database, the moved cabinet roots and any
        /// scratch files. It is deleted in Dispose.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        /// <summary>
        /// This is the password hash the Admin account made by the update script accepts. Tests
        /// reuse it to open extra Admin sessions.
        /// </summary>
        public static readonly string AdminHash = Helper.CreateMd5Hash(string.Empty);
        public readonly EvroNoApi Api;
        public readonly Guid Session;
        private readonly string _configPath = Path.Combine(Helper.GetProductFolder(), Constants.ServerConfigFileName);
        /// <summary>
        /// The bytes hold the configuration file as found, or null when none existed, so that
        /// Dispose can either write it back or delete it.
        /// </summary>
        private readonly byte[] _config;
        /// <summary>
        /// These are only the folders missing before the run, so Dispose never removes a folder
        /// that was already there.
        /// </summary>
        private readonly string[] _newFolders;
        /// <summary>
        /// This stays null if the constructor fails before the store is made, and Dispose checks
        /// for that before querying.
        /// </summary>
        private readonly IDataStore _dataStore;

        public ServerApiFixture()
        {
            var cabinets = Path.Combine(Helper.GetProductFolder(), Constants.CabinetsFolder);
            _newFolders = new[] { Path.Combine(cabinets, "Default"), Path.Combine(cabinets, "Samples"), cabinets, new ServerConfiguration().TempFolder, Helper.GetProductFolder() }
                .Where(f => !Directory.Exists(f)).ToArray();
            // The configuration is read before Startup or any test can write it.
            _config = File.Exists(_configPath) ? File.ReadAllBytes(_configPath) : null;
            try
            {
                Directory.CreateDirectory(Folder);
                // DataDirectory is set before the store is created and the database made, so the
                // store's database ends up in Folder.
                AppDomain.CurrentDomain.SetData("DataDirectory", Folder);
                _dataStore = new EvroNo.Data.EF.SqlServerCe.DataStore();
                MakeDatabase(_dataStore);

                Api = new StandardKernel(new DefaultModule()).Get<EvroNoApi>();
                Api.Startup();
                // This session is shared by every test and has to stay open for the whole class.
                Session = Api.LogIn("Admin", AdminHash, Guid.Empty).ReturnValue.SessionId;
                foreach (var cabinet in Api.GetAllCabinets(Session).ReturnValue)
                {
                    // Each cabinet's root moves to a subfolder of Folder named after it. The move
                    // goes through SaveCabinet, so the API's own checks apply, and documents then
                    // land under the temp folder.
                    cabinet.RootPath = Directory.CreateDirectory(Path.Combine(Folder, cabinet.CabinetName)).FullName;
                    var result = Api.SaveCabinet(Session, cabinet);
                    Assert.True(result.WasSuccessful, result.Message);
                }
            }
            catch
            {
                // A constructor that throws leaves no object for xUnit to dispose, so partial
                // setup is cleaned up here before the exception is rethrown.
                Dispose();
                throw;
            }
        }

        /// <summary>
        /// Runs the update script that ships beside the test assembly, then records update 14 as
        /// run in DatabaseUpdate. Another test also uses it to build a database for a different
        /// store.
        /// </summary>
        public static void MakeDatabase(IDataStore dataStore)
        {
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateDatabase000014.sql"));
            DatabaseHelper.ExecuteNonQuery(dataStore.GetProviderFactory(), dataStore.GetConnectionString(), script);
            DatabaseHelper.ExecuteNonQuery(dataStore.GetProviderFactory(), dataStore.GetConnectionString(),
                "INSERT INTO DatabaseUpdate VALUES (@updateId, @dateRun, @updateNumber, @runById, @wasSuccessful, @outcomeDescription)",
                Guid.NewGuid(), DateTime.Now, 14, Guid.Empty, true, "Success");
        }

        /// <summary>
        /// Waits at most 100 polls of 100 ms, about ten seconds, for Task rows with no
        /// DateFinished. Once those are done, it restores the configuration and removes the folders
        /// and files the run created.
        /// </summary>
        public void Dispose()
        {
            // The sample index rebuild that Startup may have started writes in the product folder.
            for (var i = 0; i < 100 && _dataStore != null && (int) DatabaseHelper.ExecuteScalar(_dataStore.GetProviderFactory(), _dataStore.GetConnectionString(),
                     "SELECT COUNT(*) FROM Task WHERE DateFinished IS NULL") > 0; i++)
                Thread.Sleep(100);
            if (_config == null)
                File.Delete(_configPath);
            else
                File.WriteAllBytes(_configPath, _config);
            // The Where is checked as each folder is reached, so a folder already removed along
            // with its parent is skipped.
            foreach (var folder in _newFolders.Where(Directory.Exists))
                Directory.Delete(folder, true);
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }
    }

    [Collection("Product folder")]
    public class ServerApiTests : IClassFixture<ServerApiFixture>
    {
        // The Default cabinet and the sample document that the update script makes.
        private static readonly Guid DefaultCabinetId = new Guid("0c3f6d1e-7a52-4b8e-9d41-2f6a8b3c5e10");
        private static readonly Guid SampleDocumentId = new Guid("7d2e9c4a-1b3f-4e6d-8a5c-9f0b2d4e6a11");
        private readonly ServerApiFixture _fixture;
        private readonly EvroNoApi _api;
        private readonly Guid _session;

        /// <summary>
        /// xUnit creates the fixture once and passes the same instance to every test in this class,
        /// which is why the tests share the API, the session and the database.
        /// </summary>
        public ServerApiTests(ServerApiFixture fixture)
        {
            _fixture = fixture;
            _api = fixture.Api;
            _session = fixture.Session;
        }

        [Fact]
        public void LogInPollVersionAndLogOut()
        {
            Assert.Equal(ErrorMessages.InvalidUserIdAndPassword, _api.LogIn("Admin", "wrong", Guid.Empty).Message);
            var session = _api.LogIn("Admin", ServerApiFixture.AdminHash, Guid.Empty).ReturnValue.SessionId;
            // A fresh session has no pending data-set changes to report.
            Assert.Equal((DataSets) 0, _api.Poll(session).ReturnValue.DataSetChanges);
            var version = _api.GetVersion().ReturnValue;
            Assert.Equal("Express Edition", version.Edition);
            // The Express edition allows three concurrent sessions and lists no features. Several
            // tests log their extra sessions out so that later logins still fit under that limit.
            Assert.Equal(3, version.MaximumConcurrentSessions);
            Assert.Empty(version.Features);

            Assert.True(_api.LogOut(session).WasSuccessful);
            // After LogOut, polling the old session reports that it was terminated instead of
            // failing silently.
            Assert.Equal(ErrorMessages.SessionTerminated, _api.Poll(session).Message);
            Assert.True(_api.Poll(Guid.Empty).WasSuccessful);
        }

        [Fact]
        public void AutomaticLogInIsRefusedWhileTheServerSettingIsOff()
        {
            Assert.Equal(ErrorMessages.AutomaticLoginNotEnabled, _api.AutomaticLogIn(@"OFFICE\Admin", "Administrator").Message);
        }

        [Fact]
        public void SessionsAreListedAndEnded()
        {
            var other = _api.LogIn("Admin", ServerApiFixture.AdminHash, Guid.Empty).ReturnValue.SessionId;
            // Any session can list the others, and EndSession lets one session close another.
            Assert.Contains(_api.GetAllSessions(_session).ReturnValue, s => s.SessionId == other);

            Assert.True(_api.EndSession(_session, other).WasSuccessful);
            Assert.DoesNotContain(_api.GetAllSessions(_session).ReturnValue, s => s.SessionId == other);
            Assert.Equal(ErrorMessages.SessionTerminated, _api.Poll(other).Message);
        }

        [Fact]
        public void UsersAreSavedOnceByNameAndTheOwnAccountIsKept()
        {
            var user = new User { LoginId = "ann", FirstNames = "Ann", LastName = "Lee", LoginPasswordHash = "one" };
            Assert.True(_api.SaveUser(_session, user).WasSuccessful);
            Assert.Equal("Ann Lee", _api.GetUser(_session, user.UserId).ReturnValue.FullName);

            var twin = new User { LoginId = "ann2", FirstNames = "Ann", LastName = "Lee" };
            // Duplicates are judged by the full name, so a second "Ann Lee" is refused even with a
            // different LoginId.
            Assert.Equal(ErrorMessages.DuplicateUserName, _api.SaveUser(_session, twin).Message);
            // The Admin's user id is read from the listing of its own session and used to show
            // that an account cannot delete itself.
            var admin = _api.GetAllSessions(_session).ReturnValue.Single(s => s.SessionId == _session).UserId;
            Assert.Equal(ErrorMessages.CantDeleteOwnAccount, _api.DeleteUser(_session, admin).Message);
        }

        [Fact]
        public void PasswordsAreChangedAndUserGroupsSet()
        {
            var user = new User { LoginId = "bob", FirstNames = "Bob", LastName = "Ray", LoginPasswordHash = "one" };
            Assert.True(_api.SaveUser(_session, user).WasSuccessful);

            // ChangePassword checks the current hash first. After the change, only the new hash
            // logs in.
            Assert.Equal(ErrorMessages.InvalidPassword, _api.ChangePassword(_session, user.UserId, "wrong", "two").Message);
            Assert.True(_api.ChangePassword(_session, user.UserId, "one", "two").WasSuccessful);
            var session = _api.LogIn("bob", "two", Guid.Empty).ReturnValue.SessionId;
            Assert.True(_api.LogOut(session).WasSuccessful);

            Assert.True(_api.SetUserGroups(_session, user.UserId, new List<Group> { Group.UsersGroup }).WasSuccessful);
            // Afterwards the user has exactly one group, the one just set.
            Assert.Equal(Group.UsersGroup.GroupId, _api.GetUserGroups(_session, user.UserId).ReturnValue.Single().GroupId);
        }

        [Fact]
        public void GroupsAreSavedOnceByNameAndDeletedAndOtherSessionsTold()
        {
            // A second session is opened to watch for the change notices that this session's edits
            // cause.
            var other = _api.LogIn("Admin", ServerApiFixture.AdminHash, Guid.Empty).ReturnValue.SessionId;
            var group = new Group { GroupName = "Staff" };
            Assert.True(_api.SaveGroup(_session, group).WasSuccessful);
            Assert.Contains(_api.GetAllGroups(_session).ReturnValue, g => g.GroupName == "Staff");
            Assert.Equal(ErrorMessages.DuplicateGroupName, _api.SaveGroup(_session, new Group { GroupName = "Staff" }).Message);
            // The first poll reports the Groups change and the second reports nothing, so polling
            // clears the pending changes of that session.
            Assert.Equal(DataSets.Groups, _api.Poll(other).ReturnValue.DataSetChanges);
            Assert.Equal((DataSets) 0, _api.Poll(other).ReturnValue.DataSetChanges);

            Assert.True(_api.DeleteGroup(_session, group.GroupId).WasSuccessful);
            Assert.Equal(ErrorMessages.GroupNotFound, _api.GetGroup(_session, group.GroupId).Message);
            // Deleting a group removes it, but the Administrators group can not be deleted.
            Assert.Equal(ErrorMessages.CantDeleteAdministratorsGroup, _api.DeleteGroup(_session, Group.AdministratorsGroup.GroupId).Message);
            _api.LogOut(other);
        }

        [Fact]
        public void ServerConfigurationIsSetAndABadTempFolderRefused()
        {
            var configuration = _api.GetServerConfiguration(_session).ReturnValue;
            var tempFolder = configuration.TempFolder;

            configuration.ServerName = "Filing";
            Assert.True(_api.SetServerConfiguration(_session, configuration).WasSuccessful);
            Assert.Equal("Filing", _api.GetServerConfiguration(_session).ReturnValue.ServerName);
            // The new name is written through to the configuration file that DesktopFileManager
            // loads, which is why the fixture saves and restores that file.
            Assert.Equal("Filing", new DesktopFileManager().LoadServer().ServerName);

            configuration.TempFolder = Path.Combine(_fixture.Folder, "missing");
            // A temp folder that does not exist is refused, and the stored value stays as it was.
            Assert.Equal(ErrorMessages.InvalidTempFolder, _api.SetServerConfiguration(_session, configuration).Message);
            Assert.Equal(tempFolder, _api.GetServerConfiguration(_session).ReturnValue.TempFolder);
        }

        [Fact]
        public void CabinetChangesAreSavedAndADuplicateNameRefused()
        {
            var cabinet = _api.GetCabinet(_session, Constants.SampleCabinetId).ReturnValue;
            cabinet.MaximumSize = 2 * Constants.GigaByte;
            Assert.True(_api.SaveCabinet(_session, cabinet).WasSuccessful);
            // The new size is stored and read back.
            Assert.Equal(2 * Constants.GigaByte, _api.GetCabinet(_session, Constants.SampleCabinetId).ReturnValue.MaximumSize);

            cabinet.CabinetName = "Default";
            // Renaming Samples to the existing name "Default" is refused, and the stored name is
            // unchanged.
            Assert.Equal(ErrorMessages.DuplicateCabinetName, _api.SaveCabinet(_session, cabinet).Message);
            Assert.Equal("Samples", _api.GetCabinet(_session, Constants.SampleCabinetId).ReturnValue.CabinetName);

            // A cabinet moved to another root path gets its folders there.
            var rootPath = cabinet.RootPath;
            // The local object still holds "Default" from the refused rename, so the name is put
            // back before the move.
            cabinet.CabinetName = "Samples";
            cabinet.RootPath = Directory.CreateDirectory(Path.Combine(_fixture.Folder, "Moved samples")).FullName;
            try
            {
                Assert.True(_api.SaveCabinet(_session, cabinet).WasSuccessful);
                // Saving under a new root path creates the Index and Documents folders there.
                Assert.True(Directory.Exists(Path.Combine(cabinet.RootPath, Constants.IndexFolder)));
                Assert.True(Directory.Exists(Path.Combine(cabinet.RootPath, Constants.DocumentsFolder)));
            }
            finally
            {
                // The original root is restored so that later tests find the sample document's
                // file where the fixture put it.
                cabinet.RootPath = rootPath;
                Assert.True(_api.SaveCabinet(_session, cabinet).WasSuccessful);
            }
        }

        [Fact]
        public void APopulatedCabinetIsNotDeleted()
        {
            // Samples holds the sample document, so deleting it is refused and the cabinet
            // remains.
            Assert.Equal(ErrorMessages.CantDeletePopulatedCabinet, _api.DeleteCabinet(_session, Constants.SampleCabinetId).Message);
            Assert.True(_api.GetCabinet(_session, Constants.SampleCabinetId).WasSuccessful);
        }

        [Fact]
        public void CabinetStatisticsAreTakenAndFoundByDate()
        {
            var statistic = _api.GetCabinetStatistics(_session, Constants.SampleCabinetId).ReturnValue;
            Assert.Equal(1, statistic.DocumentCount);
            Assert.True(statistic.PhysicalSpaceRemaining > 0);

            var start = DateTime.Now.AddMinutes(-1);
            Assert.True(_api.TakeCabinetStatisticalSnapshot(_session, Constants.SampleCabinetId).WasSuccessful);
            // The window runs from a minute before to a minute after the snapshot, so exactly the
            // one snapshot just taken falls inside it. A window two days back holds none.
            var snapshot = _api.GetCabinetStatisticalSnapshots(_session, Constants.SampleCabinetId, start, DateTime.Now.AddMinutes(1)).ReturnValue.Single();
            Assert.Equal(1, snapshot.DocumentCount);
            Assert.Empty(_api.GetCabinetStatisticalSnapshots(_session, Constants.SampleCabinetId, start.AddDays(-2), start.AddDays(-1)).ReturnValue);
        }

        [Fact]
        public void TagsTheirChoicesAndUniqueValues()
        {
            var field = new MetadataField { MetadataFieldName = "Colour" };
            Assert.True(_api.SaveMetadataField(_session, field).WasSuccessful);
            Assert.Contains(_api.GetAllMetadataFields(_session).ReturnValue, f => f.MetadataFieldName == "Colour");

            var choices = new List<MetadataFieldChoice> { new MetadataFieldChoice { Choice = "Red" }, new MetadataFieldChoice { Choice = "Green" } };
            Assert.True(_api.SetMetadataFieldChoices(_session, field.MetadataFieldId, choices).WasSuccessful);
            // Each choice gets a Sequence from its place in the list, so ordering by Sequence
            // gives back Red, Green.
            Assert.Equal(new[] { "Red", "Green" }, _api.GetMetadataFieldChoices(_session, field.MetadataFieldId).ReturnValue.OrderBy(c => c.Sequence).Select(c => c.Choice));

            var sample = new DocumentMetadata { DocumentId = SampleDocumentId, MetadataFieldId = field.MetadataFieldId, StringValue = "Red" };
            Assert.True(_api.SetDocumentMetadata(_session, sample.DocumentId, new List<DocumentMetadata> { sample }).WasSuccessful);
            Assert.Equal("Red", _api.GetMetadataFieldUniqueValues(_session, field.MetadataFieldId).ReturnValue.Single().StringValue);
            Upload("Red letter", new byte[] { 1 }, field.MetadataFieldId, "Red");
            // A second document tagged Red still leaves one unique value, so repeated values are
            // merged.
            Assert.Equal("Red", _api.GetMetadataFieldUniqueValues(_session, field.MetadataFieldId).ReturnValue.Single().StringValue);
        }

        [Fact]
        public void ADocumentUploadedInChunksIsFiledWithItsInformationMetadataAndPermissions()
        {
            var field = new MetadataField { MetadataFieldName = "Reference" };
            Assert.True(_api.SaveMetadataField(_session, field).WasSuccessful);
            // Five bytes go up as two chunks of 2 and 3 bytes, and the checks below show they are
            // joined in order.
            var documentId = Upload("Chunked letter", new byte[] { 1, 2, 3, 4, 5 }, field.MetadataFieldId, "R-17");

            var information = _api.GetDocumentInformation(_session, documentId).ReturnValue;
            Assert.Equal(5, information.Document.Size);
            // With no cabinet chosen, the upload lands in the Default cabinet.
            Assert.Equal("Default", information.Document.Cabinet.CabinetName);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 5 }, File.ReadAllBytes(DocumentFile(information.Document)));
            Assert.Equal("R-17", _api.GetDocumentMetadata(_session, documentId).ReturnValue.Single().StringValue);
            var permission = _api.GetDocumentPermissions(_session, documentId).ReturnValue.Single();
            // The only permission is the one Upload sends: Users may read.
            Assert.Equal(Group.UsersGroup.GroupId, permission.GroupId);
            Assert.True(permission.Read);
        }

        [Fact]
        public void ADocumentIsDownloadedInPiecesTouchedAndDeleted()
        {
            var documentId = Upload("Piecework", new byte[] { 9, 8, 7, 6, 5, 4 }, Guid.Empty, null);

            Assert.True(_api.DocumentDownloadBegin(_session, documentId).WasSuccessful);
            // The second request asks for 4 bytes from offset 4, but only 2 remain. It returns
            // just those 2, so the two pieces join to the 6 bytes uploaded.
            var data = _api.DocumentDownloadData(_session, 0, 4).ReturnValue.Concat(_api.DocumentDownloadData(_session, 4, 4).ReturnValue);
            Assert.Equal(new byte[] { 9, 8, 7, 6, 5, 4 }, data);
            Assert.True(_api.DocumentDownloadEnd(_session).WasSuccessful);

            var accessed = _api.GetDocument(_session, documentId).ReturnValue.DateAccessed;
            // The short pause gives the touched DateAccessed room to come out later than the value
            // read before it.
            Thread.Sleep(20);
            Assert.True(_api.TouchDocument(_session, documentId).WasSuccessful);
            Assert.True(_api.GetDocument(_session, documentId).ReturnValue.DateAccessed > accessed);

            Assert.True(_api.DeleteDocument(_session, documentId).WasSuccessful);
            Assert.Equal(ErrorMessages.DocumentNotFound, _api.GetDocument(_session, documentId).Message);
            // The deleted document is gone from the search index too. The lower-case title term
            // shows that the match ignores case.
            Assert.Equal(0, Search("Title:piecework").TotalMatches);
        }

        [Fact]
        public void DocumentsAreFoundByTitleWordAndTagValueAndPaged()
        {
            var field = new MetadataField { MetadataFieldName = "Region" };
            Assert.True(_api.SaveMetadataField(_session, field).WasSuccessful);
            var tagged = Upload("Quarterly report", new byte[] { 1 }, field.MetadataFieldId, "Zanzibar");
            for (var i = 0; i < 10; i++)
                Upload("Quarterly figures " + i, new byte[] { 2 }, Guid.Empty, null);

            var firstPage = Search("Title:quarterly");
            Assert.Equal(11, firstPage.TotalMatches);
            // Eleven titles contain "quarterly". SearchDocuments returns the first ten rows, and
            // the next GetSearchResults call returns the one row that remains.
            Assert.Equal(10, firstPage.Rows.Count);
            Assert.Single(_api.GetSearchResults(_session).ReturnValue.Rows);
            // A tag is searched by its name, and the first value of each row is the document id.
            Assert.Equal(tagged, Search("Region:Zanzibar").Rows.Single().Values[0]);
            Assert.Equal(0, Search("Title:nowhere").TotalMatches);
        }

        [Fact]
        public void AWriterChangesADocumentButNotItsPermissionsNorAnotherDocumentsFile()
        {
            var writer = new User { LoginId = "wendy", FirstNames = "Wendy", LastName = "Writer", LoginPasswordHash = "one" };
            Assert.True(_api.SaveUser(_session, writer).WasSuccessful);
            Assert.True(_api.SetUserGroups(_session, writer.UserId, new List<Group> { Group.UsersGroup }).WasSuccessful);
            // The Admin uploads both documents, and then only the first is granted to the writer
            // for reading and writing.
            var mine = Upload("Wendy's draft", new byte[] { 1, 1 }, Guid.Empty, null);
            var other = Upload("Another draft", new byte[] { 2, 2 }, Guid.Empty, null);
            var granted = new List<DocumentPermission> { new DocumentPermission { DocumentId = mine, UserId = writer.UserId, Read = true, Write = true } };
            Assert.True(_api.SetDocumentPermissions(_session, mine, granted).WasSuccessful);
            var session = _api.LogIn("wendy", "one", Guid.Empty).ReturnValue.SessionId;
            try
            {
                var information = _api.GetDocumentInformation(session, mine).ReturnValue;
                information.Document.Title = "Wendy's letter";
                information.Permissions = new List<DocumentPermission> { new DocumentPermission { DocumentId = mine, GroupId = Group.UsersGroup.GroupId, Read = true, Write = true, Delete = true } };
                // The writer may save the title change, but the permission list sent with it is
                // ignored. Only the grant the Admin set remains.
                Assert.True(_api.SaveDocument(session, information).WasSuccessful);
                Assert.Equal("Wendy's letter", _api.GetDocument(_session, mine).ReturnValue.Title);
                Assert.Equal(writer.UserId, _api.GetDocumentPermissions(_session, mine).ReturnValue.Single().UserId);

                // A new version names the other document's file: its own file is written.
                var otherDocument = _api.GetDocument(_session, other).ReturnValue;
                // This new version points at the other document's cabinet, sub path and server
                // file name. The checks below show the bytes go to the first document's own file
                // instead.
                var version = new Document { DocumentId = mine, Title = "Wendy's letter", OriginalFileName = "letter.bin", Size = 3, SizeOnDisk = 3,
                                             CabinetId = otherDocument.CabinetId, CabinetSubPath = otherDocument.CabinetSubPath, ServerFileName = otherDocument.ServerFileName };
                Assert.True(_api.DocumentUploadBegin(session, new DocumentInformation { Document = version }).WasSuccessful);
                Assert.True(_api.DocumentUploadData(session, new byte[] { 3, 3, 3 }).WasSuccessful);
                var end = _api.DocumentUploadEnd(session);
                Assert.True(end.WasSuccessful, end.Message);
                Assert.Equal(new byte[] { 3, 3, 3 }, File.ReadAllBytes(DocumentFile(_api.GetDocument(_session, mine).ReturnValue)));
                Assert.Equal(new byte[] { 2, 2 }, File.ReadAllBytes(DocumentFile(otherDocument)));
            }
            finally
            {
                // Logging out frees the session slot, so the three-session limit does not block
                // later tests.
                _api.LogOut(session);
            }
        }

        [Fact]
        public void ADocumentWhoseFileLiesOutsideItsCabinetIsNotDeleted()
        {
            var outside = Path.Combine(_fixture.Folder, "outside.txt");
            File.WriteAllText(outside, "keep");
            // The Default root is Folder/Default, so Documents/../.. resolves to Folder, where
            // outside.txt was just written.
            var document = new Document { CabinetId = DefaultCabinetId, Title = "Escapee", OriginalFileName = "outside.txt", CabinetSubPath = Path.Combine("..", ".."), ServerFileName = "outside.txt" };
            Assert.True(_api.SaveDocument(_session, new DocumentInformation { Document = document }).WasSuccessful);

            // The record can be saved, but deleting a document whose file resolves outside its
            // cabinet is refused, and the file is kept.
            Assert.Equal(ErrorMessages.InvalidArguments, _api.DeleteDocument(_session, document.DocumentId).Message);
            Assert.Equal("keep", File.ReadAllText(outside));
        }

        [Fact]
        public void ACabinetConditionOnTheClientNameIsMetOnlyByThatClient()
        {
            var cabinet = _api.GetCabinet(_session, DefaultCabinetId).ReturnValue;
            // The cabinet condition compares a document's ClientName with "Scanner".
            cabinet.ConditionValueA = "ClientName";
            cabinet.ConditionValueB = "Scanner";
            Assert.True(_api.SaveCabinet(_session, cabinet).WasSuccessful);
            try
            {
                var scanned = Upload("Scanned page", new byte[] { 4 }, Guid.Empty, null, "Scanner");
                Assert.Equal(DefaultCabinetId, _api.GetDocument(_session, scanned).ReturnValue.CabinetId);
                var unnamed = new Document { Title = "Unnamed page", OriginalFileName = "page.bin", Size = 1, SizeOnDisk = 1 };
                // A document with no client name meets no cabinet's condition, so the upload is
                // refused at the start.
                Assert.Equal(ErrorMessages.NoCabinetAvailable, _api.DocumentUploadBegin(_session, new DocumentInformation { Document = unnamed }).Message);
            }
            finally
            {
                // Clearing the condition lets later uploads reach Default again.
                cabinet.ConditionValueA = null;
                cabinet.ConditionValueB = null;
                Assert.True(_api.SaveCabinet(_session, cabinet).WasSuccessful);
            }
        }

        [Fact]
        public void TheFileNamingSequenceIsTakenOnlyWhereThePatternHasIt()
        {
            var configuration = _api.GetServerConfiguration(_session).ReturnValue;
            var pattern = configuration.FileNamingPattern;
            configuration.FileNamingPattern = "<Sequence>_<Title>";
            Assert.True(_api.SetServerConfiguration(_session, configuration).WasSuccessful);
            try
            {
                // With the pattern "<Sequence>_<Title>", the server file name begins with a number
                // before the first underscore. Two uploads in a row get n and n+1.
                var numbers = new[] { "First in sequence", "Second in sequence" }
                    .Select(title => int.Parse(_api.GetDocument(_session, Upload(title, new byte[] { 5 }, Guid.Empty, null)).ReturnValue.ServerFileName.Split('_')[0]))
                    .ToArray();
                Assert.Equal(numbers[0] + 1, numbers[1]);
            }
            finally
            {
                // The pattern is restored so that other tests get the default file names.
                configuration.FileNamingPattern = pattern;
                Assert.True(_api.SetServerConfiguration(_session, configuration).WasSuccessful);
            }
        }

        [Fact]
        public void ShutdownStopsEveryWorkerWithoutALoggerWhileWorkersEnd()
        {
            // This is a separate API with its own memory storage and a null fourth argument, so it
            // shares no workers with the fixture's API.
            var storage = new ServerMemoryStorage();
            var workers = new[] { new EndingWorker(storage), new EndingWorker(storage) };
            lock (storage.TaskWorkerLock)
                storage.TaskWorkers.AddRange(workers);
            var api = new EvroNoApi(new EvroNo.Data.EF.SqlServerCe.DataStore(), new DesktopFileManager(), new LuceneIndexManager(), null, storage);

            api.Shutdown();
            // Each worker takes itself off the list during its own Shutdown. Both still being
            // reached shows that Shutdown gets to every worker while the list shrinks.
            Assert.All(workers, w => Assert.True(w.IsShuttingDown));
        }

        /// <summary>
        /// A worker that ends as soon as it is told to shut down, taking itself off the list the
        /// way TaskStart's TaskFinished handler does.
        /// </summary>
        private sealed class EndingWorker : ITaskWorker
        {
            /// <summary>
            /// This is the storage whose TaskWorkers list the worker removes itself from.
            /// </summary>
            private readonly ServerMemoryStorage _storage;

            public EndingWorker(ServerMemoryStorage storage)
            {
                _storage = storage;
            }

            public bool HasBeenCancelled { get; private set; }
            public bool IsShuttingDown { get; private set; }
            public Task Task { get; } = new Task { TaskDescription = "Ending" };
            public event EventHandler TaskFinished;

            public void StartTask()
            {
            }

            public void Cancel(bool wait)
            {
                HasBeenCancelled = true;
            }

            /// <summary>
            /// Marks the worker, removes it from the list under the same lock that guards the
            /// list's other users, and only then raises TaskFinished.
            /// </summary>
            public void Shutdown(bool wait)
            {
                IsShuttingDown = true;
                lock (_storage.TaskWorkerLock)
                    _storage.TaskWorkers.Remove(this);
                TaskFinished?.Invoke(this, EventArgs.Empty);
            }
        }

        [Fact]
        public void TheRebuildIndexTaskRefillsTheCabinetIndex()
        {
            // Before the rebuild, the sample document's title is not found in the index.
            Assert.Equal(0, Search("Title:welcome").TotalMatches);

            var task = Finish(_api.TaskStart(_session, new Task { TaskTypeEnum = TaskTypes.RebuildIndex, ObjectId = Constants.SampleCabinetId }).ReturnValue);
            Assert.Equal(TaskOutcomes.Success, task.OutcomeEnum);
            // The rebuild processes one item, the sample document in Samples, after which its
            // title is found.
            Assert.Equal(1, task.ItemsProcessed);
            Assert.Equal(1, Search("Title:welcome").TotalMatches);
        }

        [Fact]
        public void ARebuildIndexTaskIsCancelled()
        {
            Task task;
            // The worker logs its start before its work, so while the log is held the task runs
            // and can not end before the cancel reaches it.
            lock (typeof(Logger).GetField("LogLock", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))
            {
                task = _api.TaskStart(_session, new Task { TaskTypeEnum = TaskTypes.RebuildIndex, ObjectId = Constants.SampleCabinetId }).ReturnValue;
                Assert.True(_api.TaskCancel(_session, task.TaskId).WasSuccessful);
            }
            // The log lock is released once the cancel is sent, so the worker can go on. It ends
            // with the Cancelled outcome.
            Assert.Equal(TaskOutcomes.Cancelled, Finish(task).OutcomeEnum);
        }

        [Fact]
        public void TheCountCabinetSizeTaskTakesASnapshot()
        {
            // A new cabinet starts this task; Express Edition refuses new cabinets, so it is
            // started here on an existing one.
            var start = DateTime.Now.AddMinutes(-1);
            var task = Finish(_api.TaskStart(_session, new Task { TaskTypeEnum = TaskTypes.CountCabinetSize, ObjectId = DefaultCabinetId }).ReturnValue);
            Assert.Equal(TaskOutcomes.Success, task.OutcomeEnum);
            // The task leaves exactly one snapshot inside the minute-wide window around it.
            Assert.Single(_api.GetCabinetStatisticalSnapshots(_session, DefaultCabinetId, start, DateTime.Now.AddMinutes(1)).ReturnValue);
        }

        [Fact]
        public void TheFourthConcurrentSessionAndASecondCabinetAreRefused()
        {
            // With the fixture's session, these two make three, which is the Express limit, so a
            // fourth is refused.
            var sessions = new[] { _api.LogIn("Admin", ServerApiFixture.AdminHash, Guid.Empty), _api.LogIn("Admin", ServerApiFixture.AdminHash, Guid.Empty) };
            Assert.Equal(ErrorMessages.MaximumConcurrentUsersReached, _api.LogIn("Admin", ServerApiFixture.AdminHash, Guid.Empty).Message);
            // The extra sessions are closed so that later logins are not refused.
            foreach (var session in sessions)
                Assert.True(_api.LogOut(session.ReturnValue.SessionId).WasSuccessful);

            var cabinet = new Cabinet { CabinetName = "Second", RootPath = Path.Combine(_fixture.Folder, "Second") };
            Directory.CreateDirectory(cabinet.RootPath);
            // A second cabinet is refused even though its root folder exists.
            Assert.Equal(ErrorMessages.MaximumCabinetsReached, _api.SaveCabinet(_session, cabinet).Message);
        }

        [Fact]
        public void TheSqlServerStoreIsRefusedAtStartup()
        {
            var kernel = new StandardKernel(new DefaultModule());
            // The data store binding is swapped for the SQL Server one, while the rest of the
            // module stays as the server builds it.
            kernel.Unbind<IDataStore>();
            kernel.Bind<IDataStore>().To<EvroNo.Data.EF.SqlServer.DataStore>();
            var api = kernel.Get<EvroNoApi>();
            ServerApiFixture.MakeDatabase(new EvroNo.Data.EF.SqlServer.DataStore());

            // Startup throws instead of returning a failed result when the store is not licensed.
            Assert.Equal(ErrorMessages.NotLicensedForSqlServer, Assert.Throws<EvroNoException>(() => api.Startup()).Message);
        }

        private Guid Upload(string title, byte[] data, Guid fieldId, string value, string clientName = null)
        {
            // Size and SizeOnDisk are taken from the data, and the document's id already exists
            // before upload, so it can be returned at the end.
            var document = new Document { Title = title, OriginalFileName = title + ".bin", ClientName = clientName, Size = data.Length, SizeOnDisk = data.Length };
            var metadata = new List<DocumentMetadata>();
            // A fieldId equal to Guid.Empty adds no metadata row.
            if (fieldId != Guid.Empty)
                metadata.Add(new DocumentMetadata { DocumentId = document.DocumentId, MetadataFieldId = fieldId, StringValue = value });
            // As the client's permission editor gives them: the Users group may read.
            var permissions = new List<DocumentPermission> { new DocumentPermission { DocumentId = document.DocumentId, GroupId = Group.UsersGroup.GroupId, Read = true } };
            Assert.True(_api.DocumentUploadBegin(_session, new DocumentInformation { Document = document, Metadata = metadata, Permissions = permissions }).WasSuccessful);
            // The data is sent in two chunks: the first Length/2 bytes, then the rest. Six bytes
            // go as 3 and 3, five as 2 and 3, and one byte as an empty chunk followed by 1 byte.
            foreach (var chunk in new[] { data.Take(data.Length / 2), data.Skip(data.Length / 2) })
                Assert.True(_api.DocumentUploadData(_session, chunk.ToArray()).WasSuccessful);
            var end = _api.DocumentUploadEnd(_session);
            Assert.True(end.WasSuccessful, end.Message);
            return document.DocumentId;
        }

        private string DocumentFile(Document document)
        {
            var cabinet = _api.GetCabinet(_session, document.CabinetId).ReturnValue;
            // The file lives at root/Documents/sub path/server name. Backslashes are replaced so
            // that stored paths also resolve where the separator is '/'.
            return Path.Combine(cabinet.RootPath, Constants.DocumentsFolder, document.CabinetSubPath, document.ServerFileName).Replace('\\', Path.DirectorySeparatorChar);
        }

        private SearchResult Search(string terms)
        {
            // A failed search stops the test here, with the server's message shown.
            var result = _api.SearchDocuments(_session, terms);
            Assert.True(result.WasSuccessful, result.Message);
            return result.ReturnValue;
        }

        private Task Finish(Task task)
        {
            // Polls up to 100 times at 100 ms, about ten seconds, and returns the last status even
            // if it is still unfinished. The caller's outcome check then fails.
            for (var i = 0; i < 100 && task.DateFinished == null; i++)
            {
                Thread.Sleep(100);
                task = _api.TaskStatus(_session, task.TaskId).ReturnValue;
            }
            return task;
        }
    }
}
