using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using EvroNo.Common.Model;

namespace EvroNo.Common
{
    /// <summary>
    /// Common routines shared by the server, the client and the utilities.
    /// </summary>
    public static class Helper
    {
        #region Text

        /// <summary>
        /// Creates the MD5 hash of a text, as 32 lower case hexadecimal digits.
        /// </summary>
        /// <param name="text">The text to hash.</param>
        /// <returns>The hash.</returns>
        public static string CreateMd5Hash(string text)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
                return string.Concat(hash.Select(b => b.ToString("x2")).ToArray());
            }
        }

        /// <summary>
        /// Gets the upper case first letter of each word; "Ann marie Smith" gives "AMS".
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The initials.</returns>
        public static string GetInitials(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            return string.Concat(text.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries)
                                     .Select(w => char.ToUpper(w[0]).ToString()).ToArray());
        }

        /// <summary>
        /// Gets the first word of a text; empty when there is none.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The first word.</returns>
        public static string GetFirstWord(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return string.Empty;

            return text.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries)[0];
        }

        /// <summary>
        /// Removes every white space character from a text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The text without white space.</returns>
        public static string RemoveWhitespace(string text)
        {
            if (text == null)
                return null;

            return new string(text.Where(c => !char.IsWhiteSpace(c)).ToArray());
        }

        /// <summary>
        /// Checks that a name holds only letters, digits, '_' and '-', and spaces when allowed.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="allowSpaces">If <c>true</c>, spaces are allowed.</param>
        /// <returns><c>true</c> if the name is valid.</returns>
        public static bool IsValidName(string name, bool allowSpaces)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            return name.All(c => char.IsLetterOrDigit(c) || c == '_' || c == '-' || (allowSpaces && c == ' '));
        }

        /// <summary>
        /// Turns a text into the value it holds: a Guid, Boolean, Int32, Double or DateTime, or
        /// else the text itself.
        /// </summary>
        /// <param name="value">The text.</param>
        /// <returns>The value.</returns>
        public static object Parse(string value)
        {
            Guid guidValue;
            bool boolValue;
            int intValue;
            double doubleValue;
            DateTime dateValue;

            if (Guid.TryParse(value, out guidValue))
                return guidValue;
            if (bool.TryParse(value, out boolValue))
                return boolValue;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue))
                return intValue;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                return doubleValue;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue))
                return dateValue;

            return value;
        }

        /// <summary>
        /// Checks that a text holds a value of a tag's type.
        /// </summary>
        /// <param name="type">The tag's type.</param>
        /// <param name="value">The text.</param>
        /// <returns><c>true</c> if the text holds a value of that type.</returns>
        public static bool IsValidType(MetadataFieldTypes type, string value)
        {
            long longValue;
            double doubleValue;
            DateTime dateValue;
            bool boolValue;

            switch (type)
            {
                case MetadataFieldTypes.Integer:
                    return long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue);
                case MetadataFieldTypes.Float:
                    return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue);
                case MetadataFieldTypes.DateTime:
                    return DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateValue);
                case MetadataFieldTypes.Boolean:
                    return bool.TryParse(value, out boolValue);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Splits several tag values held in one text on the value separator; a value wrapped in
        /// quotes may hold the separator. "a, 'b, c'" gives "a" and "b, c".
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The values, trimmed, without empty ones.</returns>
        public static string[] SplitMetadataValues(string text)
        {
            var values = new List<string>();
            if (string.IsNullOrEmpty(text))
                return values.ToArray();

            var current = new StringBuilder();
            char? delimiter = null;
            foreach (var c in text)
            {
                if (delimiter == null && (c == Constants.MetadataDelimiter1 || c == Constants.MetadataDelimiter2))
                    delimiter = c;
                else if (delimiter == c)
                    delimiter = null;
                else if (delimiter == null && c == Constants.MetadataValueSeparator)
                {
                    values.Add(current.ToString().Trim());
                    current.Length = 0;
                }
                else
                    current.Append(c);
            }
            values.Add(current.ToString().Trim());

            return values.Where(v => v.Length > 0).ToArray();
        }

        #endregion

        #region Folders and addresses

        /// <summary>
        /// Gets the folder that holds the product's shared data (database, index, cabinets).
        /// </summary>
        /// <returns>The product folder.</returns>
        public static string GetProductFolder()
        {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), Constants.ShortCompanyName), Constants.ProductName);
        }

        /// <summary>
        /// Gets the folder that holds the product's data for the current user.
        /// </summary>
        /// <returns>The product user folder.</returns>
        public static string GetProductUserFolder()
        {
            return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Constants.ShortCompanyName), Constants.ProductName);
        }

        /// <summary>
        /// Gets the folder the running program was installed in.
        /// </summary>
        /// <returns>The install folder.</returns>
        public static string GetInstallFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        /// <summary>
        /// Gets the server of an address such as "server:4409".
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>The server.</returns>
        public static string GetServerFromAddress(string address)
        {
            var separator = address.LastIndexOf(':');
            return (separator < 0 ? address : address.Substring(0, separator)).Trim();
        }

        /// <summary>
        /// Gets the port of an address such as "server:4409"; the default port when it has none.
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>The port.</returns>
        public static int GetPortFromAddress(string address)
        {
            int port;
            var separator = address.LastIndexOf(':');
            if (separator < 0 || !int.TryParse(address.Substring(separator + 1), out port))
                return Constants.DefaultPort;

            return port;
        }

        #endregion

        #region Document columns

        /// <summary>
        /// Reads a column string: column specifications separated by
        /// <see cref="Constants.ColumnSpecificationColumnSeparator"/>, each a name optionally
        /// followed by <see cref="Constants.ColumnSpecificationPropertySeparator"/> and the id of
        /// the tag it shows.
        /// </summary>
        /// <param name="columns">The column string.</param>
        /// <returns>The columns, in order.</returns>
        public static List<GridColumn> GetColumnsFromString(string columns)
        {
            var result = new List<GridColumn>();
            if (string.IsNullOrEmpty(columns))
                return result;

            foreach (var specification in columns.Split(new[] { Constants.ColumnSpecificationColumnSeparator }, StringSplitOptions.RemoveEmptyEntries))
            {
                var properties = specification.Split(new[] { Constants.ColumnSpecificationPropertySeparator }, StringSplitOptions.None);
                var column = CreateColumn(properties[0].Trim());
                Guid metadataFieldId;
                if (properties.Length > 1 && Guid.TryParse(properties[1], out metadataFieldId))
                    column.MetadataFieldId = metadataFieldId;
                result.Add(column);
            }

            return result;
        }

        /// <summary>
        /// Writes columns as a column string that <see cref="GetColumnsFromString"/> reads.
        /// </summary>
        /// <param name="columns">The columns.</param>
        /// <returns>The column string.</returns>
        public static string GetStringFromColumns(IEnumerable<GridColumn> columns)
        {
            return string.Join(Constants.ColumnSpecificationColumnSeparator,
                               columns.Select(c => c.MetadataFieldId == Guid.Empty
                                                       ? c.Name
                                                       : c.Name + Constants.ColumnSpecificationPropertySeparator + c.MetadataFieldId).ToArray());
        }

        /// <summary>
        /// Gets the columns the document grid always shows before the user's columns.
        /// </summary>
        /// <returns>The fixed columns.</returns>
        public static IEnumerable<GridColumn> GetFixedColumns()
        {
            var image = CreateColumn(Constants.ColumnNameFileTypeImage);
            image.ColumnType = Constants.ColumnTypeImage;
            image.Resizable = false;
            image.Sortable = false;
            return new[] { image };
        }

        /// <summary>
        /// Gets the column string of a new user: the file name, title, dates and size, then each
        /// active tag.
        /// </summary>
        /// <param name="metadataFields">The tags.</param>
        /// <returns>The column string.</returns>
        public static string GetDefaultDocumentColumns(IEnumerable<MetadataField> metadataFields)
        {
            var columns = new List<GridColumn>
                              {
                                  CreateColumn(Constants.ColumnNameServerFilename),
                                  CreateColumn(Constants.ColumnNameTitle),
                                  CreateColumn(Constants.ColumnNameDateModified),
                                  CreateColumn(Constants.ColumnNameSize)
                              };
            foreach (var field in metadataFields.Where(f => f.IsActive))
            {
                var column = CreateColumn(field.MetadataFieldName);
                column.MetadataFieldId = field.MetadataFieldId;
                columns.Add(column);
            }

            return GetStringFromColumns(columns);
        }

        private static readonly Dictionary<string, string> ColumnHeadings = new Dictionary<string, string>
            {
                { Constants.ColumnNameFileTypeImage, Constants.ColumnHeadingFileTypeImage },
                { Constants.ColumnNameDocumentId, Constants.ColumnHeadingDocumentId },
                { "DocumentId", Constants.ColumnHeadingDocumentId },
                { Constants.ColumnNameTitle, Constants.ColumnHeadingTitle },
                { Constants.ColumnNameCabinetName, Constants.ColumnHeadingCabinetName },
                { Constants.ColumnNameCabinetSubPath, Constants.ColumnHeadingCabinetSubPath },
                { Constants.ColumnNameSize, Constants.ColumnHeadingSize },
                { Constants.ColumnNameSizeOnDisk, Constants.ColumnHeadingSizeOnDisk },
                { Constants.ColumnNameDateAccessed, Constants.ColumnHeadingDateAccessed },
                { Constants.ColumnNameDateCreated, Constants.ColumnHeadingDateCreated },
                { Constants.ColumnNameDateModified, Constants.ColumnHeadingDateModified },
                { Constants.ColumnNameDateUploaded, Constants.ColumnHeadingDateUploaded },
                { Constants.ColumnNameOwnerName, Constants.ColumnHeadingOwnerName },
                { Constants.ColumnNameOriginalFilename, Constants.ColumnHeadingOriginalFilename },
                { Constants.ColumnNameServerFilename, Constants.ColumnHeadingServerFilename }
            };

        private static GridColumn CreateColumn(string name)
        {
            string heading;
            return new GridColumn
                       {
                           Name = name,
                           HeaderText = ColumnHeadings.TryGetValue(name, out heading) ? heading : name,
                           DataField = RemoveWhitespace(name),
                           Alignment = Alignment.Left,
                           Visible = true,
                           Resizable = true,
                           Sortable = true
                       };
        }

        #endregion

        #region Permissions

        /// <summary>
        /// Gets the rights a user has on a document: all of them for its owner and for
        /// administrators, else those its permissions grant the user or one of the user's groups.
        /// </summary>
        /// <param name="userId">The user.</param>
        /// <param name="groups">The user's groups.</param>
        /// <param name="document">The document.</param>
        /// <param name="permissions">The document's permissions.</param>
        /// <returns>The rights.</returns>
        public static DocumentFlags GetDocumentFlags(Guid userId, IEnumerable<Group> groups, Document document, IEnumerable<DocumentPermission> permissions)
        {
            var flags = (DocumentFlags) 0;
            if (UserHasDocumentPermission(userId, groups, document, permissions, DocumentPermissionTypes.Read))
                flags |= DocumentFlags.Read;
            if (UserHasDocumentPermission(userId, groups, document, permissions, DocumentPermissionTypes.Write))
                flags |= DocumentFlags.Write;
            if (UserHasDocumentPermission(userId, groups, document, permissions, DocumentPermissionTypes.Delete))
                flags |= DocumentFlags.Delete;

            return flags;
        }

        /// <summary>
        /// Checks one right of a user on a document, by the rule of <see cref="GetDocumentFlags"/>.
        /// </summary>
        /// <param name="userId">The user.</param>
        /// <param name="groups">The user's groups.</param>
        /// <param name="document">The document.</param>
        /// <param name="permissions">The document's permissions.</param>
        /// <param name="permission">The right.</param>
        /// <returns><c>true</c> if the user has the right.</returns>
        public static bool UserHasDocumentPermission(Guid userId, IEnumerable<Group> groups, Document document, IEnumerable<DocumentPermission> permissions, DocumentPermissionTypes permission)
        {
            var groupList = (groups ?? Enumerable.Empty<Group>()).ToList();
            if (document.OwnerId == userId || groupList.Any(g => g.GroupId == Group.AdministratorsGroup.GroupId))
                return true;

            return (permissions ?? Enumerable.Empty<DocumentPermission>())
                .Any(dp => (permission == DocumentPermissionTypes.Read && dp.Read ||
                            permission == DocumentPermissionTypes.Write && dp.Write ||
                            permission == DocumentPermissionTypes.Delete && dp.Delete) &&
                           (dp.UserId == userId || groupList.Any(g => g.GroupId == dp.GroupId)));
        }

        #endregion

        #region Dates and files

        /// <summary>
        /// Gets the Monday that starts the week of a date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The start of the week.</returns>
        public static DateTime WeekStart(DateTime date)
        {
            return date.Date.AddDays(-(((int) date.DayOfWeek + 6) % 7));
        }

        /// <summary>
        /// Gets the Sunday that ends the week of a date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The end of the week.</returns>
        public static DateTime WeekEnd(DateTime date)
        {
            return WeekStart(date).AddDays(6);
        }

        /// <summary>
        /// Gets the first day of the month of a date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The start of the month.</returns>
        public static DateTime MonthStart(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1);
        }

        /// <summary>
        /// Gets the last day of the month of a date.
        /// </summary>
        /// <param name="date">The date.</param>
        /// <returns>The end of the month.</returns>
        public static DateTime MonthEnd(DateTime date)
        {
            return MonthStart(date).AddMonths(1).AddDays(-1);
        }

        /// <summary>
        /// Checks if a local copy was last written before the server's copy was modified, beyond
        /// <see cref="Constants.LatestFileTolerance"/> seconds.
        /// </summary>
        /// <param name="path">The local file.</param>
        /// <param name="serverDateModified">When the server's copy was modified.</param>
        /// <returns><c>true</c> if the local copy is out of date.</returns>
        public static bool LocalFileIsOutOfDate(string path, DateTime serverDateModified)
        {
            return File.GetLastWriteTime(path) < serverDateModified.AddSeconds(-Constants.LatestFileTolerance);
        }

        /// <summary>
        /// Checks if a local file was written after the date stored for it, beyond
        /// <see cref="Constants.LatestFileTolerance"/> seconds.
        /// </summary>
        /// <param name="path">The local file.</param>
        /// <param name="storedDateModified">The date stored for it.</param>
        /// <returns><c>true</c> if the local file has been modified.</returns>
        public static bool LocalFileHasBeenModified(string path, DateTime storedDateModified)
        {
            return File.GetLastWriteTime(path) > storedDateModified.AddSeconds(Constants.LatestFileTolerance);
        }

        #endregion
    }
}
