/*
 * Holds the fixed values the rest of the code reads. These cover byte size units, the indexes,
 * names and display headings of search result columns, length and range limits for fields, and
 * default settings and naming patterns. They also cover folder and file names and feature labels.
 * Nothing here runs logic: const fields are copied into callers at compile time, while static
 * readonly fields are set once when the class is first used. Several values depend on each other:
 * the fixed column list must line up with the column indexes, cabinet size limits are built from
 * the byte units, and ErrorMessages formats many of the length limits into its text.
 */
using System;

namespace EvroNo.Common
{
    /// <summary>
    /// Common product constants
    /// </summary>
    public static class Constants
    {

        #region Sizes
        /// <summary>
        /// Byte value of a megabyte
        /// </summary>
        public const long MegaByte = 1048576L;

        /// <summary>
        /// Byte value of a gigabtye
        /// </summary>
        public const long GigaByte = 1073741824L;

        /// <summary>
        /// Byte value of a Tb
        /// </summary>
        public const long TeraByte = 1099511627776L;
        #endregion

        #region Settings
        /// <summary>
        /// These are server-level defaults, separate from DefaultEnableAutomaticLogin further down,
        /// which starts true; the fields are independent, so changing one does not change the
        /// other.
        /// </summary>
        public const bool DefaultAllowAutomaticLogin = false;
        public const bool DefaultCreateAutomaticUserAccounts = false;
        #endregion

        public const string ServiceNamespace = "http://Vallerio.EvroNo.ServiceModel";

        #region Search Result Column Indexes
        /// <summary>
        /// These are the positions of the fixed columns in a search result row, from 0 to 6. They
        /// follow the order of the names in FixedColumns, so reordering that list or these numbers
        /// alone would make a row be read from the wrong column. The seven positions match
        /// FixedDocumentColumns.
        /// </summary>
        public const int ColumnIndexDocumentId = 0;
        public const int ColumnIndexServerFilename = 1;
        public const int ColumnIndexOriginalFilename = 2;
        public const int ColumnIndexDateModified = 3;
        public const int ColumnIndexIsOwner = 4;
        public const int ColumnIndexSize = 5;
        /// <summary>
        /// Index 6 lines up with the literal "Flags" entry in FixedColumns; no ColumnName constant
        /// exists for it.
        /// </summary>
        public const int ColumnIndexFlags = 6;
        #endregion

        #region Search Result Column Names
        /// <summary>
        /// The same text is joined into StandardColumns and FixedColumns, so renaming a column here
        /// changes those lists too.
        /// </summary>
        public const string ColumnNameFileTypeImage = "FileTypeImage";
        /// <summary>
        /// This value contains a space, unlike the literal "DocumentId" that starts both
        /// StandardColumns and FixedColumns, so the two strings do not compare equal.
        /// </summary>
        public const string ColumnNameDocumentId = "Document Id";
        public const string ColumnNameServerFilename = "ServerFilename";
        public const string ColumnNameOriginalFilename = "OriginalFilename";
        public const string ColumnNameDateModified = "DateModified";
        /// <summary>
        /// IsOwner appears in FixedColumns but not in StandardColumns, and it has no matching
        /// heading below.
        /// </summary>
        public const string ColumnNameIsOwner = "IsOwner";
        public const string ColumnNameTitle = "Title";
        public const string ColumnNameCabinetName = "CabinetName";
        public const string ColumnNameCabinetSubPath = "CabinetSubPath";
        public const string ColumnNameSize = "Size";
        public const string ColumnNameSizeOnDisk = "SizeOnDisk";
        public const string ColumnNameDateAccessed = "DateAccessed";
        public const string ColumnNameDateCreated = "DateCreated";
        public const string ColumnNameDateUploaded = "DateUploaded";
        public const string ColumnNameOwnerName = "OwnerName";
        #endregion

        #region Search Result Column Headings
        /// <summary>
        /// These are the display text for the columns named above. The fourteen headings cover
        /// every column name except IsOwner. ServerFilename is shown simply as "Filename", apart
        /// from the "Original Filename" heading.
        /// </summary>
        public const string ColumnHeadingFileTypeImage = "Type";
        public const string ColumnHeadingDocumentId = "Id";
        public const string ColumnHeadingTitle = "Title";
        public const string ColumnHeadingCabinetName = "Cabinet";
        public const string ColumnHeadingCabinetSubPath = "Cabinet Path";
        public const string ColumnHeadingSize = "Size";
        public const string ColumnHeadingSizeOnDisk = "Size on Disk";
        public const string ColumnHeadingDateAccessed = "Accessed";
        public const string ColumnHeadingDateCreated = "Created";
        public const string ColumnHeadingDateModified = "Modified";
        public const string ColumnHeadingDateUploaded = "Uploaded";
        public const string ColumnHeadingOwnerName = "Owner";
        public const string ColumnHeadingOriginalFilename = "Original Filename";
        public const string ColumnHeadingServerFilename = "Filename";
        #endregion

        #region Search Columen Type Values
        public const string ColumnTypeImage = "Image";
        #endregion

        #region Tag Maximums
        /// <summary>
        /// Default minimum for a Numeric field
        /// </summary>
        public const double DefaultNumericMinimum = 0;

        /// <summary>
        /// Default maximum for a Numeric field
        /// </summary>
        public static readonly double DefaultNumericMaximum = int.MaxValue;


        /// <summary>
        /// The maximum length for large location field
        /// </summary>
        public const int MaximumLocationLength = 255;

        /// <summary>
        /// The maximum length for single line text fields
        /// </summary>
        public const int MaximumSingleLineTextBoxLength = 100;

        /// <summary>
        /// The minimum number of lines for the Text box's visible vertical space
        ///  when used in a multi-line style
        /// </summary>
        public const int MinimumVisibleTextLines = 5;

        /// <summary>
        /// The maximum number of lines for the Text box's visible vertical space
        ///  when used in a multi-line style
        /// </summary>
        public const int MaximumVisibleTextLines = 10;

        /// <summary>
        /// Number of seconds before a filed document, is determined to be a new document rather than a revised document.
        /// <p><b>Typically networks rely on timestamps to be synchronised to nearest second. However this is not always the
        /// case where virtual servers are employed. In such as case we give a 5 second tolerance. This will result in a
        /// revsision of 0 where the real revision should be 1, which is preferred scenario for what is less likely scenario.</b></p>
        /// </summary>
        public const int LatestFileTolerance = 5;

        #endregion

        #region Default Values for User Settings
        /// <summary>
        /// These are defaults for each user's own preferences, grouped apart from the server-level
        /// settings near the top.
        /// </summary>
        public const bool DefaultEnableAutomaticLogin = true;
        public const bool DefaultMinimizeToSystemTray = false;
        public const bool DefaultMinimizeOnOpen = false;
        public const bool DefaultAnimateScreenChanges = true;
        public const string DefaultPdfPrinter = "";
        #endregion

        public const string DefaultAutomaticUserLoginPasswordHash = "d4703f297aedf447c7dd85db46a3d075"; // MD5 Hash of ""
        public const string SqlGetLatestDatabaseUpdate = "SELECT MAX(UpdateNumber) FROM DatabaseUpdate WHERE WasSuccessful = @wasSuccessful";
        /// <summary>
        /// ErrorMessages.ConnectionFailed also embeds this value when that class initialises, so
        /// the current number appears in the message text.
        /// </summary>
        public static readonly int MinimumDatabaseUpdateRequired = 14;
        /// <summary>
        /// Both range bounds are eight-digit values in the IndexDateFormat pattern (yyyyMMdd), so
        /// changing that format would mean rewriting these bounds to match.
        /// </summary>
        public static readonly string DefaultSearch = "DateAccessed:[19000101 TO 20991231]";
        /// <summary>
        /// With DefaultPageSize at 10, the 100-document cap fills at most 100 / 10 = 10 pages.
        /// </summary>
        public static readonly int MaximumReturnedDocuments = 100;
        public static readonly int DefaultPageSize = 10;
        /// <summary>
        /// These are the two built-in group names that ErrorMessages says can not be deleted.
        /// </summary>
        public static readonly string Administrators = "Administrators";
        public static readonly string Users = "Users";
        /// <summary>
        /// Each &lt;...&gt; part is a token bounded by TokenStart and TokenEnd, and the underscores
        /// between tokens are plain text. Three tokens therefore give a name of three parts joined
        /// by underscores.
        /// </summary>
        public static readonly string DefaultFileNamingPattern = @"<UserInitials>_<NowYYMMDD>_<Title>";

        /// <summary>
        /// This is a verbatim string, so each backslash is a literal path separator. The three
        /// tokens give three nested folder levels, one per token.
        /// </summary>
        public static readonly string DefaultSubPathPattern = @"<CreatedYYYY>\<CreatedMMMM>\<CreatedDD>";
        /// <summary>
        /// MegaByte is 1024 × 1024 = 1048576 bytes and GigaByte is 1024 times that, so the default
        /// cabinet size is 1024 times the minimum. ErrorMessages.InvalidMaximumSize prints the
        /// minimum as the raw number 1048576.
        /// </summary>
        public static readonly long MinimumCabinetSize = Constants.MegaByte;
        public static readonly long DefaultCabinetSize = Constants.GigaByte;
        public static readonly DateTime MinimumSystemDate = new DateTime(1900, 1, 1);
        /// <summary>
        /// This bound is midnight at the start of the last day DateTime can represent, so it is a
        /// fraction of a day below DateTime.MaxValue.
        /// </summary>
        public static readonly DateTime MaximumSystemDate = new DateTime(9999, 12, 31);
        /// <summary>
        /// This is distinct from MetadataMaximumStringLength (4000) further down; ErrorMessages
        /// uses that other limit for its choice, default value and empty value messages.
        /// </summary>
        public static readonly int MaximumStringMetadataLength = 255;
        /// <summary>
        /// These are bare names with no path separators or leading paths.
        /// </summary>
        public static readonly string DatabaseFolder = "Database";
        public static readonly string TempFolder = "temp";
        public static readonly string IndexFolder = "index";
        public static readonly string DocumentsFolder = "documents";
        public static readonly string CabinetsFolder = "cabinets";
        public static readonly string DatabaseScriptsFolder = "scripts";
        /// <summary>
        /// The pattern gives year, month and day zero-padded to eight digits, so text order matches
        /// date order.
        /// </summary>
        public static readonly string IndexDateFormat = "yyyyMMdd";
        public static readonly string ServerConfigFileName = "server.config";
        public static readonly string LocalDataFileName = "local.config";
        /// <summary>
        /// Each extension includes its leading dot, so it can be appended to a file name as it is.
        /// </summary>
        public static readonly string InformationFileExtension = ".ncinfo";
        public static readonly string UploadExtension = ".upl";
        public static readonly string DownloadExtension = ".dnl";
        public static readonly int DefaultPort = 4409;
        public static readonly string ShortCompanyName = "Vallerio";
        public static readonly string ProductName = "EvroNo";
        public static readonly string EventLog = "Application";
        /// <summary>
        /// These two strings enclose the tokens in DefaultFileNamingPattern and
        /// DefaultSubPathPattern.
        /// </summary>
        public static readonly string TokenStart = "<";
        public static readonly string TokenEnd = ">";
        public static readonly string ListSeparator = ";";
        /// <summary>
        /// These are the separator and quote characters for metadata values; the double quote is
        /// the same character as FilterDelimiter.
        /// </summary>
        public static readonly char MetadataValueSeparator = ',';
        public static readonly char MetadataDelimiter1 = '\'';
        public static readonly char MetadataDelimiter2 = '"';
        public static readonly string TemporaryMarker = "|$^$|";
        /// <summary>
        /// ErrorMessages formats each length limit from here down into a matching message when that
        /// class initialises. For example, GroupNameMaxLength at 100 produces a message ending in
        /// "100 characters."
        /// </summary>
        public static readonly int GroupNameMaxLength = 100;
        public static readonly string NewGroupName = "New Group";
        public static readonly string NewCabinetName = "NewCabinet";
        public static readonly string NewUserFirstNames = "New";
        public static readonly string NewUserLastName = "User";
        public static readonly string NewMetadataFieldName = "New Tag";
        public static readonly string NewDocumentTitle = "New Document";
        public static readonly int FileNamingPatternMaxLength = 500;
        public static readonly int TempFolderMaxLength = 500;
        public static readonly int CabinetNameMaxLength = 100;
        public static readonly int RootPathMaxLength = 300;
        public static readonly int SubPathPatternMaxLength = 1000;
        public static readonly int ConditionValueMaxLength = 100;
        public static readonly int MetadataFieldNameMaxLength = 100;
        public static readonly int LoginIdMaxLength = 100;
        public static readonly int LoginPasswordHashMaxLength = 100;
        public static readonly int FirstNamesMaxLength = 100;
        public static readonly int LastNameMaxLength = 100;
        /// <summary>
        /// This 4000-character limit is the one ErrorMessages reports for empty values, default
        /// values and choices.
        /// </summary>
        public static readonly int MetadataMaximumStringLength = 4000;
        public static string[] DefaultExtensionsToIgnore = { ".tmp" };
        public static readonly string SearchResultStringSeparator = ", ";
        /// <summary>
        /// Both values are parsed from fixed GUID text, so every run gets the same identifiers. The
        /// braced form is one the Guid string constructor accepts.
        /// </summary>
        public static readonly Guid SystemSequenceId = new Guid("{1EB79B4C-0E99-4B0C-8046-BEF470022BC6}");
        public static readonly Guid SampleCabinetId = new Guid("{521B5E52-9AA3-4ED2-BD6B-D2A5542DED3F}");
        public static readonly string OpenFileDefaultExtension = ".*";
        /// <summary>
        /// The filter text alternates a display label and a pattern, separated by |, which gives
        /// two entries. The second entry's pattern lists two extensions joined by ;.
        /// </summary>
        public static readonly string OpenFileFilter = "All Files (*.*)|*.*|Microsoft Word Documents (*.doc;*.docx)|*.doc;*.docx";
        /// <summary>
        /// 0x100000 is 1048576 bytes, the same as MegaByte. MaximumBufferSize is a decimal five
        /// million, which is below five such blocks (5242880), so it holds four whole blocks.
        /// </summary>
        public static readonly int FileTransferBlockSize = 0x100000; // one meg
        public static readonly int MaximumBufferSize = 5000000; // five meg
        /// <summary>
        /// The format is day, abbreviated month name, four-digit year and 24-hour time; the month
        /// name comes from the formatting culture.
        /// </summary>
        public static readonly string SystemDateFormat = "dd MMM yyyy HH:mm:ss";
        /// <summary>
        /// Both column lists below join names with a literal comma that matches this separator, so
        /// changing the separator alone would leave them joined with the old character.
        /// </summary>
        public static readonly string ColumnSpecificationColumnSeparator = ",";
        public static readonly string ColumnSpecificationPropertySeparator = ":";
        /// <summary>
        /// This list has thirteen columns. Like FixedColumns, it starts with the literal
        /// "DocumentId" rather than ColumnNameDocumentId.
        /// </summary>
        public static readonly string StandardColumns = "DocumentId" + "," +
                                                        ColumnNameTitle + "," +
                                                        ColumnNameOwnerName + "," +
                                                        ColumnNameDateCreated + "," +
                                                        ColumnNameDateModified + "," +
                                                        ColumnNameDateUploaded + "," +
                                                        ColumnNameDateAccessed + "," +
                                                       ColumnNameSize + "," +
                                                        ColumnNameSizeOnDisk + "," +
                                                        ColumnNameCabinetName + "," +
                                                        ColumnNameCabinetSubPath + "," +
                                                        ColumnNameServerFilename + "," +
                                                        ColumnNameOriginalFilename;
        /// <summary>
        /// The seven entries run in the order of the ColumnIndex constants, from DocumentId at 0 to
        /// Flags at 6, which is why FixedDocumentColumns is 7. Adding or removing an entry means
        /// updating the indexes and that count as well.
        /// </summary>
        public static readonly string FixedColumns = "DocumentId" + "," +
                                                    ColumnNameServerFilename + "," +
                                                    ColumnNameOriginalFilename + "," +
                                                    ColumnNameDateModified + "," +
                                                    ColumnNameIsOwner + "," +
                                                    ColumnNameSize + "," +
                                                    "Flags";
        public static readonly int FixedDocumentColumns = 7;
        public static readonly string WorkingFolderName = "EvroNo";
        public static readonly int FileServiceInterval = 250;
        public static readonly int MaxFileEventLifetime = 10;
        public static readonly char FilterDelimiter = '"';
        public static readonly string SaveChangesCaption = "Save Changes";
        public static readonly string SaveChangesMessage = "Changes have been made, but not saved. Save changes and continue?";
        public static readonly string CopyrightText = "Copyright © Vallerio Software Ltd 2012. All rights reserved.";
        public static readonly string CopyrightWarningText = "Warning: This computer program is protected by copyright law and international treaties. Unauthorized reproduction or distribution of this program, or any portion of it, may result in servere civil and criminal penalties, and will be prosecuted to the maximum extent possible under the law.";
        public static readonly string FeatureAllowEmailFiling = "Email Filing";
        public static readonly string FeatureAllowFileEncryption = "File Encryption";
        public static readonly string FeatureAllowFullSqlServer = "SQL Server";
        public static readonly string FeatureAllowMoreThan10Tags = "More than 10 Tags";
        public static readonly string FeatureAllowMultipleCabinets = "Multiple Cabinets";
        public static readonly string FeatureAllowSearchByContents = "Search by Contents";
        public static readonly string FeatureAllowShredOnDelete = "Shred on Delete";
        public static readonly string FeatureConcurrentSessions = "Concurrent Sessions";
        public static readonly string FeatureMaximumDocuments = "Maximum Documents";
        public static readonly string UserGuideName = "EvroNo.chm";
        public static readonly string SearchCribSheetName = "EvroNo Search Crib Sheet.pdf";
        public static readonly int PollInterval = 30000; // thirty seconds
        /// <summary>
        /// TimeSpan takes hours, minutes and seconds here, so this is three seconds.
        /// </summary>
        public static readonly TimeSpan DefaultServerFindTimeout = new TimeSpan(0, 0, 3);


    }
}
