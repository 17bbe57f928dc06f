/*
 * Unit tests for the static Helper functions, each fed small literal inputs with known answers.
 * They cover hashing, word and address parsing, and the round trip between document column lists
 * and their string form. They also cover week and month bounds, name validation, value-kind
 * detection, splitting quoted metadata lists, and the access flags worked out from a document's
 * owner, the caller's groups and its permission rows. No test shares state with another.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroNo.Common;
using EvroNo.Common.Model;
using Xunit;

namespace EvroNo.Tests
{
    public class HelperTests
    {
        [Fact]
        public void Md5HashOfEmptyTextIsTheKnownDigest()
        {
            // The hash comes back as lowercase hex and is compared with a fixed digest.
            Assert.Equal("d41d8cd98f00b204e9800998ecf8427e", Helper.CreateMd5Hash(string.Empty));
            // Hashing is case-sensitive, so "a" and "A" differ.
            Assert.NotEqual(Helper.CreateMd5Hash("a"), Helper.CreateMd5Hash("A"));
        }

        [Fact]
        public void InitialsAndFirstWordComeFromTheWords()
        {
            // Each word gives its first letter in upper case. The double space adds nothing, so
            // three words give three letters.
            Assert.Equal("AMS", Helper.GetInitials("Ann marie  Smith"));
            // Null input gives an empty string rather than throwing.
            Assert.Equal(string.Empty, Helper.GetInitials(null));
            Assert.Equal("Ann", Helper.GetFirstWord("  Ann Marie"));
            // Every space is removed, including the trailing one. The same squeezing shows up as a
            // tag column's DataField below.
            Assert.Equal("TaxYear", Helper.RemoveWhitespace("Tax Year "));
        }

        [Fact]
        public void AddressGivesServerAndPortWithDefaultPort()
        {
            // The address is split at the colon into server and port.
            Assert.Equal("server", Helper.GetServerFromAddress("server:5000"));
            Assert.Equal(5000, Helper.GetPortFromAddress("server:5000"));
            Assert.Equal("server", Helper.GetServerFromAddress("server"));
            // With no colon, or with a port that is not a number, GetPortFromAddress falls back to
            // Constants.DefaultPort.
            Assert.Equal(Constants.DefaultPort, Helper.GetPortFromAddress("server"));
            Assert.Equal(Constants.DefaultPort, Helper.GetPortFromAddress("server:port"));
        }

        [Fact]
        public void ColumnStringRoundTripsNamesAndTagIds()
        {
            var tag = new MetadataField { MetadataFieldName = "Tax Year" };
            // Default columns are four fixed document fields followed by one per tag. This test
            // turns them into a string and back to check that both directions agree.
            var columns = Helper.GetColumnsFromString(Helper.GetDefaultDocumentColumns(new[] { tag }));

            Assert.Equal(new[] { "ServerFilename", "Title", "DateModified", "Size", "Tax Year" }, columns.Select(c => c.Name));
            // A tag column keeps its tag's id through the string form, and its DataField is the
            // tag name with whitespace removed.
            Assert.Equal(tag.MetadataFieldId, columns.Last().MetadataFieldId);
            Assert.Equal("TaxYear", columns.Last().DataField);
            Assert.Equal(Constants.ColumnHeadingServerFilename, columns[0].HeaderText);

            columns.RemoveAt(0);
            // In string form, columns are comma-separated names, and a tag column is written as
            // "Name:Id". With the first column removed, the list starts at Title.
            Assert.Equal("Title,DateModified,Size,Tax Year:" + tag.MetadataFieldId, Helper.GetStringFromColumns(columns));
            // Null column text gives an empty list.
            Assert.Empty(Helper.GetColumnsFromString(null));
            // The fixed columns are exactly one column, and it is of image type.
            Assert.Equal(Constants.ColumnTypeImage, Helper.GetFixedColumns().Single().ColumnType);
        }

        [Fact]
        public void WeekAndMonthRangesCoverTheDate()
        {
            // The time of day is dropped from the bounds. Weeks run Monday to Sunday: a Wednesday
            // afternoon maps to the Monday two days earlier and the Sunday four days later.
            var wednesday = new DateTime(2026, 12, 16, 15, 30, 0);

            Assert.Equal(new DateTime(2026, 12, 14), Helper.WeekStart(wednesday));
            Assert.Equal(new DateTime(2026, 12, 20), Helper.WeekEnd(wednesday));
            Assert.Equal(new DateTime(2026, 12, 14), Helper.WeekStart(new DateTime(2026, 12, 14)));
            // A Sunday belongs to the week that began six days before it, not to the next one.
            Assert.Equal(new DateTime(2026, 12, 14), Helper.WeekStart(new DateTime(2026, 12, 20)));
            Assert.Equal(new DateTime(2024, 2, 1), Helper.MonthStart(new DateTime(2024, 2, 17)));
            // Month end follows the calendar, so in a leap year February ends on the 29th.
            Assert.Equal(new DateTime(2024, 2, 29), Helper.MonthEnd(new DateTime(2024, 2, 17)));
        }

        [Fact]
        public void NameRulesDependOnWhetherSpacesAreAllowed()
        {
            // A space passes only when the second argument allows it. Letters, digits, underscore
            // and hyphen pass either way, while a colon and empty text fail either way.
            Assert.True(Helper.IsValidName("New Tag", true));
            Assert.False(Helper.IsValidName("New Tag", false));
            Assert.True(Helper.IsValidName("Cabinet_2-b", false));
            Assert.False(Helper.IsValidName("a:b", true));
            Assert.False(Helper.IsValidName(string.Empty, true));
        }

        [Fact]
        public void ParseAndTypeChecksTellValueKinds()
        {
            // Parse returns the most specific kind the text fits. "42" comes back as int even
            // though it would also parse as a double. Text that fits no kind comes back as the
            // string itself.
            Assert.IsType<int>(Helper.Parse("42"));
            Assert.IsType<double>(Helper.Parse("4.5"));
            Assert.IsType<bool>(Helper.Parse("true"));
            Assert.IsType<Guid>(Helper.Parse(Guid.NewGuid().ToString()));
            Assert.IsType<DateTime>(Helper.Parse("2012-05-01"));
            Assert.Equal("invoice", Helper.Parse("invoice"));

            // IsValidType checks text against a tag's declared type, and the String type accepts
            // any text.
            Assert.True(Helper.IsValidType(MetadataFieldTypes.Integer, "12"));
            Assert.False(Helper.IsValidType(MetadataFieldTypes.Integer, "twelve"));
            Assert.False(Helper.IsValidType(MetadataFieldTypes.DateTime, "later"));
            Assert.True(Helper.IsValidType(MetadataFieldTypes.String, "anything"));
        }

        [Fact]
        public void MetadataValuesSplitOutsideQuotes()
        {
            // Values are split only at commas outside single or double quotes. The quotes are
            // stripped and the surrounding spaces trimmed, so "'b, c'" stays one value.
            Assert.Equal(new[] { "a", "b, c", "d" }, Helper.SplitMetadataValues("a, 'b, c',\"d\""));
            // Null input gives an empty sequence.
            Assert.Empty(Helper.SplitMetadataValues(null));
        }

        [Fact]
        public void DocumentFlagsComeFromOwnerAdministratorsAndPermissions()
        {
            var userId = Guid.NewGuid();
            var group = new Group();
            var document = new Document { OwnerId = Guid.NewGuid() };
            // One row grants Read to the user directly and another grants Write to a group. The
            // result is the union of the rows whose UserId or GroupId match.
            var permissions = new List<DocumentPermission>
                                  {
                                      new DocumentPermission { DocumentId = document.DocumentId, UserId = userId, Read = true },
                                      new DocumentPermission { DocumentId = document.DocumentId, GroupId = group.GroupId, Write = true }
                                  };

            Assert.Equal(DocumentFlags.Read, Helper.GetDocumentFlags(userId, new List<Group>(), document, permissions));
            Assert.Equal(DocumentFlags.Read | DocumentFlags.Write, Helper.GetDocumentFlags(userId, new[] { group }, document, permissions));
            // The Users group gets nothing here because no row names it. Group membership counts
            // only through matching permission rows.
            Assert.Equal((DocumentFlags) 0, Helper.GetDocumentFlags(Guid.NewGuid(), new[] { Group.UsersGroup }, document, permissions));

            var all = DocumentFlags.Read | DocumentFlags.Write | DocumentFlags.Delete;
            Assert.Equal(all, Helper.GetDocumentFlags(document.OwnerId, new List<Group>(), document, permissions));
            // The owner, or any member of the Administrators group, gets all three flags even when
            // the permission list is null.
            Assert.Equal(all, Helper.GetDocumentFlags(Guid.NewGuid(), new[] { Group.AdministratorsGroup }, document, null));
        }
    }
}
