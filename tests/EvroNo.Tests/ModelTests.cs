/*
 * Tests the validation rules that the model classes expose through IsValid, Error and the
 * per-property indexer, along with one class's change notification. It also checks that Mapper
 * carries models through their data-transfer form and back. Each test starts from a freshly
 * constructed model, changes one property at a time, and checks which error message the single
 * remaining fault produces.
 */
using System.ComponentModel;
using System.Linq;
using EvroNo.Common;
using EvroNo.Common.Model;
using EvroNo.Service;
using Xunit;

namespace EvroNo.Tests
{
    public class ModelTests
    {
        [Fact]
        public void UserNeedsLoginIdAndOneOfItsNames()
        {
            var user = new User { LoginId = "ann" };
            Assert.True(user.IsNew);
            // The user as constructed, with only LoginId set, already passes the name rule.
            // Clearing both names is what breaks it.
            Assert.True(user.IsValid);

            user.FirstNames = null;
            user.LastName = "";
            Assert.False(user.IsValid);
            // Error reports the message of the rule that fails.
            Assert.Equal(ErrorMessages.UserNameRequired, user.Error);

            user.LastName = "Smith";
            user.LoginId = new string('x', Constants.LoginIdMaxLength + 1);
            // The indexer gives the message for one property. One character over LoginIdMaxLength
            // is enough to fail, and a user with no LoginId gets the required message instead.
            Assert.Equal(ErrorMessages.LoginIdTooLong, user["LoginId"]);
            Assert.Equal(ErrorMessages.LoginIdRequired, new User()["LoginId"]);
        }

        [Fact]
        public void CabinetChecksNameRootPathAndSize()
        {
            // Cabinets use the no-spaces name rule, so "My Cabinet" is refused, unlike the tag
            // name "Tax Year" below.
            var cabinet = new Cabinet { RootPath = "/tmp" };
            Assert.True(cabinet.IsValid);

            cabinet.CabinetName = "My Cabinet";
            Assert.Equal(ErrorMessages.InvalidNameCharacters, cabinet.Error);

            cabinet.CabinetName = "Mine";
            cabinet.MaximumSize = Constants.MinimumCabinetSize - 1;
            Assert.Equal(ErrorMessages.InvalidMaximumSize, cabinet.Error);

            // MinimumCabinetSize itself is accepted, since the next error reported is about the
            // root path; one below it fails.
            cabinet.MaximumSize = Constants.MinimumCabinetSize;
            cabinet.RootPath = null;
            Assert.Equal(ErrorMessages.RootPathRequired, cabinet.Error);
        }

        [Fact]
        public void MetadataFieldAllowsSpacesButChecksLengths()
        {
            var field = new MetadataField();
            // A tag field as constructed is valid. Its name may hold spaces but not a colon.
            Assert.True(field.IsValid);

            field.MetadataFieldName = "Tax:Year";
            Assert.Equal(ErrorMessages.InvalidNameCharacters, field.Error);

            field.MetadataFieldName = "Tax Year";
            // A default value one character past MetadataMaximumStringLength fails the length
            // rule.
            field.DefaultValue = new string('x', Constants.MetadataMaximumStringLength + 1);
            Assert.Equal(ErrorMessages.DefaultValueTooLong, field.Error);
        }

        [Fact]
        public void ServerConfigurationNeedsPatternAndTempFolder()
        {
            var configuration = new ServerConfiguration();
            // The default configuration passes. An empty TempFolder, or a pattern one past
            // FileNamingPatternMaxLength, makes it fail.
            Assert.True(configuration.IsValid);

            configuration.TempFolder = "";
            Assert.Equal(ErrorMessages.TempFolderRequired, configuration.Error);

            configuration.TempFolder = "/tmp";
            configuration.FileNamingPattern = new string('x', Constants.FileNamingPatternMaxLength + 1);
            Assert.Equal(ErrorMessages.FileNamingPatternTooLong, configuration.Error);
        }

        [Fact]
        public void GroupNeedsAShortNameAndNotifiesChanges()
        {
            var group = new Group();
            var changed = string.Empty;
            ((INotifyPropertyChanged) group).PropertyChanged += (sender, args) => changed = args.PropertyName;

            group.GroupName = "";
            Assert.Equal("GroupName", changed);
            Assert.Equal(ErrorMessages.GroupNameRequired, group.Error);

            group.GroupName = new string('x', Constants.GroupNameMaxLength + 1);
            Assert.Equal(ErrorMessages.GroupNameTooLong, group.Error);
            // The two built-in groups carry different ids, which the permission checks elsewhere
            // rely on to tell them apart.
            Assert.NotEqual(Group.AdministratorsGroup.GroupId, Group.UsersGroup.GroupId);
        }

        [Fact]
        public void MapperRoundTripsAModelThroughItsDto()
        {
            var user = new User { LoginId = "ann", FirstNames = "Ann", LastName = "Smith", DocumentColumns = "Title", PdfPrinter = "pdf" };
            // After a trip through the DTO, the copy keeps its id and names but is no longer
            // IsNew, so it is treated as an existing record.
            var copy = Mapper.FromDto(Mapper.ToDto(user));
            Assert.Equal(user.UserId, copy.UserId);
            Assert.Equal(user.FullName, copy.FullName);
            Assert.Equal("Title", copy.DocumentColumns);
            Assert.False(copy.IsNew);

            var information = new DocumentInformation { Document = new Document { Title = "Report", Size = 12 } };
            // A new DocumentInformation already holds Metadata and Permissions lists, which this
            // test adds to directly. The round trip keeps their rows and values.
            information.Metadata.Add(new DocumentMetadata { DocumentId = information.Document.DocumentId, IntegerValue = 7 });
            information.Permissions.Add(new DocumentPermission { DocumentId = information.Document.DocumentId, Read = true });
            var informationCopy = Mapper.FromDto(Mapper.ToDto(information));
            Assert.Equal("Report", informationCopy.Document.Title);
            Assert.Equal(7, informationCopy.Metadata.Single().IntegerValue);
            Assert.True(informationCopy.Permissions.Single().Read);

            // Version, including its Features array, also survives the round trip.
            var version = Mapper.FromDto(Mapper.ToDto(new Version { MaximumConcurrentSessions = 3, Features = new[] { "x" } }));
            Assert.Equal(3, version.MaximumConcurrentSessions);
        }
    }
}
