/*
 * Tests of the SQL Server CE DataStore against a fresh database for each test. The constructor
 * points |DataDirectory| at a new temp folder, runs update script 14, records that update as
 * successful and creates the context, and Dispose destroys the context and removes the folder.
 * Tests add, change and delete through the repositories, then call Renew, which replaces the
 * context so that later reads come from the database and not from tracked objects. Rows are
 * checked through the repositories or through raw SQL via the Scalar helper. Two tests open a
 * second DataStore on the same database to see how two contexts interact.
 */
using System;
using System.IO;
using System.Linq;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Helpers;
using EvroNo.Common.Model;
using Xunit;
using DataStore = EvroNo.Data.EF.SqlServerCe.DataStore;

namespace EvroNo.Tests
{
    /// <summary>
    /// The data store on a database made from the update script, as the maintenance utility makes
    /// it, in a temp folder that |DataDirectory| names.
    /// </summary>
    public class DataStoreTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own Guid-named folder
        /// and database.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        private readonly IDataStore _dataStore;

        public DataStoreTests()
        {
            Directory.CreateDirectory(_folder);
            // Set before the data store is made and used, so the |DataDirectory| in its connection
            // string resolves into this folder.
            AppDomain.CurrentDomain.SetData("DataDirectory", _folder);
            _dataStore = new DataStore();
            // The script is read from the test's output folder.
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateDatabase000014.sql"));
            Execute(script);
            // The six values fill the parameters in the order they appear, recording update number
            // 14 as successful and run by Guid.Empty.
            Execute("INSERT INTO DatabaseUpdate VALUES (@updateId, @dateRun, @updateNumber, @runById, @wasSuccessful, @outcomeDescription)",
                Guid.NewGuid(), DateTime.Now, 14, Guid.Empty, true, "Success");
            // The context is created only after the script has built the schema.
            _dataStore.CreateContext();
        }

        public void Dispose()
        {
            // The folder holds the database file, so the context is destroyed before the folder is
            // deleted.
            _dataStore.DestroyContext();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ScriptMakesTheFirstDataAndScalarsComeBackAsTheServerCastsThem()
        {
            // The scalar is cast straight to int, which only works if MAX(UpdateNumber) comes back
            // as an int. It reads 14, as the constructor recorded.
            Assert.Equal(14, (int) Scalar("SELECT MAX(UpdateNumber) FROM DatabaseUpdate WHERE WasSuccessful = @wasSuccessful", true));
            // The script creates exactly two groups, Administrators and Users.
            Assert.Equal(new[] { "Administrators", "Users" }, _dataStore.Groups.GetAll().Select(g => g.GroupName).OrderBy(n => n));
            Assert.NotNull(_dataStore.Groups.GetOne(new GroupByIdQuery(Group.UsersGroup.GroupId)));
            // Exactly one cabinet named Default exists after the script.
            Assert.Single(_dataStore.Cabinets.GetAll().Where(c => c.CabinetName == "Default"));
            var samples = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(Constants.SampleCabinetId));
            Assert.Equal("Samples", samples.CabinetName);
            // RepositoryPopulator takes the latest date of the documents, so there is one.
            Assert.Equal(new DateTime(2012, 1, 1), _dataStore.Documents.GetAll().Max(d => d.DateCreated));

            // As RebuildIndexTask counts and lists a cabinet's documents.
            var factory = _dataStore.GetProviderFactory();
            // A connection of its own, built from the store's provider factory and connection
            // string, and so outside the context.
            using (var connection = factory.CreateConnection())
            {
                connection.ConnectionString = _dataStore.GetConnectionString();
                connection.Open();
                using (var command = factory.CreateCommand())
                {
                    // The @cabinetId parameter is added once and serves both command texts below.
                    var parameter = factory.CreateParameter();
                    parameter.ParameterName = "@cabinetId";
                    parameter.Value = samples.CabinetId;
                    command.Parameters.Add(parameter);
                    command.Connection = connection;
                    command.CommandText = "SELECT Count(*) FROM Document WHERE CabinetId = @cabinetId";
                    // COUNT(*) comes back as an int here, and the Samples cabinet holds exactly
                    // one document.
                    Assert.Equal(1, (int) command.ExecuteScalar());

                    // Only the text changes, so the same parameter is reused.
                    command.CommandText = "SELECT DocumentId FROM Document WHERE CabinetId = @cabinetId";
                    using (var reader = command.ExecuteReader())
                    {
                        Assert.True(reader.Read());
                        // The document is looked up through the repository while the raw reader is
                        // still open.
                        var document = _dataStore.Documents.GetOne(new DocumentByIdQuery(reader.GetGuid(0)));
                        // Permissions are loaded explicitly with LoadProperty before they are
                        // read.
                        _dataStore.Documents.LoadProperty(document, d => d.Permissions);
                        // Assert.Same shows that the context hands out one instance per row: the
                        // document's cabinet is the object fetched earlier.
                        Assert.Same(samples, document.Cabinet);
                        Assert.True(document.Permissions.Single().Read);
                    }
                }
            }
        }

        [Fact]
        public void UsersSessionsAndTasksRoundTrip()
        {
            // EnableAutomaticLogin is null so the read-back can show that the nullable column
            // keeps null.
            var user = new User { LoginId = "ann", FirstNames = "Ann", LastName = "Lee", LoginPasswordHash = "hash", EnableAutomaticLogin = null };
            var session = new Session { SessionId = Guid.NewGuid(), UserId = user.UserId, SessionStart = DateTime.Now, LastActivity = DateTime.Now };
            // PercentageComplete has a fraction, 12.5, and TotalItems reads back as a long, 3L.
            var task = new Task { TaskTypeEnum = TaskTypes.RebuildIndex, ObjectId = Constants.SampleCabinetId, PercentageComplete = 12.5, TotalItems = 3 };
            _dataStore.Users.Add(user);
            _dataStore.Sessions.Add(session);
            _dataStore.Tasks.Add(task);
            // As with EF, what is added is not read back before it is saved.
            Assert.Empty(_dataStore.Users.GetAll().Where(u => u.LoginId == "ann"));
            // One SaveChanges saves what was added through every repository.
            Assert.Equal(3, _dataStore.Sessions.SaveChanges());

            // Replacing the context makes every read below come from the database.
            Renew();
            // The user is found by login id "ann" and password hash "hash", exactly as stored.
            var readUser = _dataStore.Users.GetOne(new UserByLoginIdAndPasswordHashQuery("ann", "hash"));
            var readSession = _dataStore.Sessions.GetOne(new SessionByIdQuery(session.SessionId));
            var readTask = _dataStore.Tasks.GetOne(new TaskByIdQuery(task.TaskId));
            Assert.Null(readUser.EnableAutomaticLogin);
            // AnimateScreenChanges was never set here, yet it reads back true.
            Assert.True(readUser.AnimateScreenChanges);
            // The session's User navigation is the same instance the user query returned, because
            // one context tracks one instance per row.
            Assert.Same(readUser, readSession.User);
            // The fresh database holds this one session only, and GetAll returns the instance
            // already tracked.
            Assert.Same(readSession, _dataStore.Sessions.GetAll().Single());
            Assert.Equal(session.LastActivity, readSession.LastActivity);
            // DataSetChanges was never set, so it stays null, as DateStarted does below.
            Assert.Null(readSession.DataSetChanges);
            Assert.Equal(Constants.SampleCabinetId, readTask.ObjectId);
            Assert.Null(readTask.DateStarted);
            Assert.Equal(12.5, readTask.PercentageComplete);
            Assert.Equal(3L, readTask.TotalItems);

            readUser.LastName = "Low";
            // The flag is ORed into the enum view of DataSetChanges. Starting from null, the
            // result is Users alone, as checked below.
            readSession.DataSetChangesEnum |= DataSets.Users;
            readTask.DateFinished = new DateTime(2024, 5, 6, 7, 8, 9);
            // One save through the Tasks repository writes the changes made through Users,
            // Sessions and Tasks alike.
            _dataStore.Tasks.SaveChanges();

            Renew();
            // FullName joins FirstNames and LastName, so "Ann" and "Low" give "Ann Low".
            Assert.Equal("Ann Low", _dataStore.Users.GetOne(new UserByIdQuery(user.UserId)).FullName);
            Assert.Equal(DataSets.Users, _dataStore.Sessions.GetOne(new SessionByIdQuery(session.SessionId)).DataSetChangesEnum);
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9), _dataStore.Tasks.GetOne(new TaskByIdQuery(task.TaskId)).DateFinished);

            // The task and the session are deleted before the user, and a single save then removes
            // all three.
            _dataStore.Tasks.Delete(_dataStore.Tasks.GetAll().Single());
            _dataStore.Sessions.Delete(_dataStore.Sessions.GetAll().Single());
            _dataStore.Users.Delete(_dataStore.Users.GetOne(new UserByIdQuery(user.UserId)));
            _dataStore.Users.SaveChanges();

            Renew();
            Assert.Empty(_dataStore.Tasks.GetAll());
            Assert.Empty(_dataStore.Sessions.GetAll());
            // GetOne gives null for a missing row.
            Assert.Null(_dataStore.Users.GetOne(new UserByIdQuery(user.UserId)));
        }

        [Fact]
        public void DocumentsWithTheirMetadataPermissionsFieldsAndCabinetsRoundTrip()
        {
            // The cabinet, the field and the document are built before anything is added, so the
            // document's CabinetId and the later rows can refer to their ids.
            var cabinet = new Cabinet { CabinetName = "Letters", RootPath = "/tmp/letters" };
            var field = new MetadataField { MetadataFieldName = "Year", FieldTypeEnum = MetadataFieldTypes.Integer };
            var document = new Document { Title = "Letter", CabinetId = cabinet.CabinetId, DateCreated = new DateTime(2020, 2, 3) };
            // As SaveDocument: look the document up, then add it.
            Assert.Null(_dataStore.Documents.GetOne(new DocumentByIdQuery(document.DocumentId)));
            // The cabinet and the field are added before the rows that refer to them, and all six
            // are then saved together.
            _dataStore.Cabinets.Add(cabinet);
            _dataStore.MetadataFields.Add(field);
            _dataStore.MetadataFieldChoices.Add(new MetadataFieldChoice { MetadataFieldId = field.MetadataFieldId, Sequence = 1, Choice = "2020" });
            _dataStore.Documents.Add(document);
            _dataStore.DocumentMetadata.Add(new DocumentMetadata { DocumentId = document.DocumentId, MetadataFieldId = field.MetadataFieldId, IntegerValue = 2020 });
            _dataStore.DocumentPermissions.Add(new DocumentPermission { DocumentId = document.DocumentId, GroupId = Group.UsersGroup.GroupId, Read = true });
            // After this save the document's Metadata, Permissions and Cabinet are filled in on
            // the same object, without a reload.
            _dataStore.Documents.SaveChanges();
            // A document added in this unit of work is wired once saved, as the server indexes it then.
            Assert.Equal(2020L, document.Metadata.Single().IntegerValue);
            Assert.Single(document.Permissions);
            Assert.Same(cabinet, document.Cabinet);

            Renew();
            var read = _dataStore.Documents.GetOne(new DocumentByIdQuery(document.DocumentId));
            Assert.Equal(new DateTime(2020, 2, 3), read.DateCreated);
            Assert.Equal("Letters", read.Cabinet.CabinetName);
            // Only IntegerValue was set, so StringValue reads back null.
            Assert.Null(read.Metadata.Single().StringValue);
            // The field's Choices collection holds the choice saved with it.
            Assert.Equal("2020", _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(field.MetadataFieldId)).Choices.Single().Choice);
            // A query by cabinet returns the instance already tracked from the query by id.
            Assert.Same(read, _dataStore.Documents.GetAll(new DocumentByCabinetIdQuery(cabinet.CabinetId)).Single());
            Assert.True(_dataStore.DocumentPermissions.GetAll(new DocumentPermissionsByIdQuery(document.DocumentId)).Single().Read);

            // As UpdateDocumentMetadata and DeleteGroup do: replace a row under the same key, and
            // delete rows while going through GetAll.
            read.Title = "Reply";
            var metadata = read.Metadata.Single();
            // Deleting the row and then adding a new one with the same DocumentMetadataId in one
            // save replaces it, and the value reads back as 2021.
            _dataStore.DocumentMetadata.Delete(metadata);
            _dataStore.DocumentMetadata.Add(new DocumentMetadata { DocumentMetadataId = metadata.DocumentMetadataId, DocumentId = read.DocumentId, MetadataFieldId = field.MetadataFieldId, IntegerValue = 2021 });
            // Rows are deleted while GetAll is being enumerated, so the loop relies on deleting
            // not disturbing that enumeration.
            foreach (var permission in _dataStore.DocumentPermissions.GetAll().Where(p => p.DocumentId == read.DocumentId))
                _dataStore.DocumentPermissions.Delete(permission);
            // Saved through Cabinets, although none of these changes involve a cabinet: any
            // repository's SaveChanges saves the whole unit of work.
            _dataStore.Cabinets.SaveChanges();

            Renew();
            read = _dataStore.Documents.GetOne(new DocumentByIdQuery(document.DocumentId));
            Assert.Equal("Reply", read.Title);
            Assert.Equal(2021L, read.Metadata.Single().IntegerValue);
            // Both the Title change and the permission deletes reached the database.
            Assert.Empty(read.Permissions);

            // Children go before parents: metadata and document, then the choice and its field,
            // then the cabinet, all in one save.
            _dataStore.DocumentMetadata.Delete(read.Metadata.Single());
            _dataStore.Documents.Delete(read);
            var readField = _dataStore.MetadataFields.GetOne(new MetadataFieldByIdQuery(field.MetadataFieldId));
            _dataStore.MetadataFieldChoices.Delete(readField.Choices.Single());
            _dataStore.MetadataFields.Delete(readField);
            // The cabinet is still reached through the deleted document's navigation before the
            // save.
            _dataStore.Cabinets.Delete(read.Cabinet);
            _dataStore.Documents.SaveChanges();

            Renew();
            Assert.Null(_dataStore.Documents.GetOne(new DocumentByIdQuery(document.DocumentId)));
            // The fresh database has no other metadata, fields or choices, so these tables must
            // end up empty.
            Assert.Empty(_dataStore.DocumentMetadata.GetAll());
            Assert.Empty(_dataStore.MetadataFields.GetAll());
            Assert.Empty(_dataStore.MetadataFieldChoices.GetAll());
            Assert.Null(_dataStore.Cabinets.GetOne(new CabinetByIdQuery(cabinet.CabinetId)));
        }

        [Fact]
        public void GroupsOfAUserAreSavedAsUserGroupRows()
        {
            // The group is taken from the store, so the user is linked to a tracked Administrators
            // row.
            var administrators = _dataStore.Groups.GetOne(new GroupByIdQuery(Group.AdministratorsGroup.GroupId));
            var user = new User { LoginId = "bob", FirstNames = "Bob" };
            // The group is added to the user before the user is added, and the save writes a
            // UserGroup row for it.
            user.Groups.Add(administrators);
            _dataStore.Users.Add(user);
            _dataStore.Users.SaveChanges();
            // The link table is counted with raw SQL, outside the context.
            Assert.Equal(1, LinkCount(user.UserId, administrators.GroupId));

            Renew();
            var read = _dataStore.Users.GetOne(new UserByIdQuery(user.UserId));
            Assert.Equal(administrators.GroupId, read.Groups.Single().GroupId);
            // The link shows from both sides: the group's Users holds the user.
            Assert.Contains(read, read.Groups.Single().Users);
            // As SetUserGroups: clear the list and fill it again; a group added in the same save.
            var staff = new Group { GroupName = "Staff" };
            _dataStore.Groups.Add(staff);
            // As SetUserGroups does: clear the list, then fill it again with Users and with Staff,
            // which is added in the same save. Administrators' link row goes away.
            read.Groups.Clear();
            read.Groups.Add(_dataStore.Groups.GetOne(new GroupByIdQuery(Group.UsersGroup.GroupId)));
            read.Groups.Add(staff);
            _dataStore.Users.SaveChanges();
            Assert.Equal(0, LinkCount(user.UserId, administrators.GroupId));
            Assert.Equal(1, LinkCount(user.UserId, Group.UsersGroup.GroupId));
            Assert.Equal(1, LinkCount(user.UserId, staff.GroupId));

            // As DeleteGroup: clear its users and delete it.
            Renew();
            var readStaff = _dataStore.Groups.GetOne(new GroupByIdQuery(staff.GroupId));
            Assert.Equal("bob", readStaff.Users.Single().LoginId);
            // The group's users are cleared before it is deleted, and the count below shows the
            // link row removed.
            readStaff.Users.Clear();
            _dataStore.Groups.Delete(readStaff);
            _dataStore.Groups.SaveChanges();
            Assert.Equal(0, LinkCount(user.UserId, staff.GroupId));
            // Bob keeps only the Users link.
            Assert.Equal(Group.UsersGroup.GroupId, _dataStore.Users.GetOne(new UserByIdQuery(user.UserId)).Groups.Single().GroupId);
        }

        [Fact]
        public void SequenceNumbersAreTakenInTheDatabase()
        {
            // The system sequence row starts at 0.
            _dataStore.Sequences.Add(new Sequence { SequenceId = Constants.SystemSequenceId, SequenceNumber = 0 });
            _dataStore.Sequences.SaveChanges();

            // Each call returns the next number, first 1 and then 2.
            Assert.Equal(1, _dataStore.Sequences.GetNextSequenceNumber());
            Assert.Equal(2, _dataStore.Sequences.GetNextSequenceNumber());
            // The tracked row already shows 2 before any save, so the numbers are taken in the
            // database and reflected in the entity.
            Assert.Equal(2, _dataStore.Sequences.GetAll().Single().SequenceNumber);
            _dataStore.Sequences.SaveChanges();

            var other = new DataStore();
            other.CreateContext();
            // A second data store on the same database continues at 3. Saving the first context
            // did not put back an older number.
            Assert.Equal(3, other.Sequences.GetNextSequenceNumber());
        }

        [Fact]
        public void EachContextUpdatesOnlyTheColumnsItChanged()
        {
            // Saved with a random UserId, not linked to any user row.
            var session = new Session { SessionId = Guid.NewGuid(), UserId = Guid.NewGuid(), SessionStart = DateTime.Now, LastActivity = DateTime.Now };
            _dataStore.Sessions.Add(session);
            _dataStore.Sessions.SaveChanges();
            Renew();

            var other = new DataStore();
            other.CreateContext();
            // The two contexts change different columns of the same row and save one after the
            // other.
            _dataStore.Sessions.GetAll().Single().IsUploading = true;
            other.Sessions.GetAll().Single().DataSetChanges = 4;
            _dataStore.Sessions.SaveChanges();
            other.Sessions.SaveChanges();

            Renew();
            var read = _dataStore.Sessions.GetAll().Single();
            Assert.True(read.IsUploading);
            // Both changes survive. The second save did not write back the stale IsUploading it
            // had read, so each update sets only its changed columns.
            Assert.Equal(4, read.DataSetChanges);
        }

        /// <summary>
        /// Destroying and recreating the context drops every tracked object, so later reads go to
        /// the database and return new instances.
        /// </summary>
        private void Renew()
        {
            _dataStore.DestroyContext();
            _dataStore.CreateContext();
        }

        private int LinkCount(Guid userId, Guid groupId)
        {
            // COUNT(*) of the link rows for one user and group, cast to int: 0 or 1 in these
            // tests.
            return (int) Scalar("SELECT COUNT(*) FROM [UserGroup] WHERE UserId = @userId AND GroupId = @groupId", userId, groupId);
        }

        private void Execute(string sql, params object[] values)
        {
            // Execute and Scalar hand DatabaseHelper the store's provider factory and connection
            // string, not its context, so they see only what has been saved.
            DatabaseHelper.ExecuteNonQuery(_dataStore.GetProviderFactory(), _dataStore.GetConnectionString(), sql, values);
        }

        private object Scalar(string sql, params object[] values)
        {
            return DatabaseHelper.ExecuteScalar(_dataStore.GetProviderFactory(), _dataStore.GetConnectionString(), sql, values);
        }
    }
}
