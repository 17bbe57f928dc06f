/*
 * Gathers the text shown for failed operations and validation errors. Every field is static
 * readonly, so the formatted ones are built once, when the class is first used, from limits and
 * names read out of Constants. Reading those fields makes Constants initialise first. Messages
 * that still contain {0} or {1} are templates: callers fill them with string.Format, and each
 * argument replaces its matching number. The fields fall roughly into blocks by area: login and
 * sessions, users and groups, cabinets, tags, documents, transfers, licensing and tasks.
 */
namespace EvroNo.Common
{
    public static class ErrorMessages
    {
        /// <summary>
        /// This message names both parts together rather than saying which one was wrong;
        /// InvalidPassword below covers a password on its own.
        /// </summary>
        public static readonly string InvalidUserIdAndPassword = "Invalid UserId / Password.";
        public static readonly string InvalidPassword = "Invalid Password.";
        public static readonly string DatabaseOperationFailed = "Unexpected database error. Operation failed.";
        public static readonly string DiskOperationFailed = "Unexpected disk error. Operation failed.";
        public static readonly string SessionTerminated = "Session has been terminated.";
        public static readonly string LoginIdRequired = "Login Id is required.";
        public static readonly string UserAccountRequired = "User Account is required.";
        public static readonly string NotAuthorized = "You are not authorized to perform this operation.";
        public static readonly string InvalidArguments = "Invalid arguments.";

        public static readonly string UserNameRequired = "User name is required.";
        public static readonly string UserNotFound = "User not found.";
        public static readonly string GroupNotFound = "Group not found.";
        public static readonly string GroupNameRequired = "Group Name is required.";
        /// <summary>
        /// This text is built once at initialisation. With GroupNameMaxLength at 100 it reads
        /// "Group Name exceeds maximum length of 100 characters.", and every later read returns
        /// that same text.
        /// </summary>
        public static readonly string GroupNameTooLong = string.Format("Group Name exceeds maximum length of {0} characters.", Constants.GroupNameMaxLength);
        public static readonly string DuplicateUserName = "A User with that name already exists.";
        public static readonly string DuplicateGroupName = "A Group with that name already exists.";
        /// <summary>
        /// These two messages refer to the built-in groups named by Constants.Administrators and
        /// Constants.Users.
        /// </summary>
        public static readonly string CantDeleteAdministratorsGroup = "The administrators group can not be deleted.";
        public static readonly string CantDeleteUsersGroup = "The users group can not be deleted.";
        public static readonly string CantDeleteOwnAccount = "Can not delete own account.";
        public static readonly string CantUnassignOwnAdministratorsGroup = "Can not unassign self from administrators group.";
        public static readonly string CantDeleteUserWhoOwnsDocuments = "Can not delete user as they currently own one or more documents.";


        public static readonly string FileNamingPatternRequired = "File Naming Pattern is required.";
        /// <summary>
        /// This is formatted with FileNamingPatternMaxLength, 500, at initialisation.
        /// </summary>
        public static readonly string FileNamingPatternTooLong = string.Format("File Naming Pattern is exceeds maximum length of {0} characters.", Constants.FileNamingPatternMaxLength);
        public static readonly string CabinetNameRequired = "Cabinet Name is required.";
        public static readonly string RootPathRequired = "Root Path is required";
        public static readonly string SubPathPatternRequired = "Sub Path Pattern is required.";
        public static readonly string DuplicateCabinetName = "A Cabinet with that name already exists.";
        public static readonly string CabinetNotFound = "Cabinet not found.";
        public static readonly string CantDeletePopulatedCabinet = "Unable to delete cabinet that is not empty.";
        public static readonly string InvalidRootPath = "Invalid Root Path. Folder or network share not found.";
        /// <summary>
        /// MinimumCabinetSize is a long byte count, so the message shows the raw number 1048576
        /// rather than a size unit.
        /// </summary>
        public static readonly string InvalidMaximumSize = string.Format("Invalid maximum size. Must be greater or equal to {0}.", Constants.MinimumCabinetSize);
        public static readonly string DuplicateRootPath = "A Cabinet exists with that root path. Root paths must be unique.";

        public static readonly string InvalidStartDate = "Invalid start date. Must be later or equal 1st Jan 2000.";
        public static readonly string InvalidEndDate = "Invalid end date. Must be equal or later than start date.";
        public static readonly string InvalidDefaultValue = "Invalid Default Value.";
        public static readonly string MetadataFieldNotFound = "Tag not found.";
        public static readonly string DuplicateMetadataFieldName = "A Tag with that name already exists.";
        public static readonly string MetadataFieldNameRequired = "Tag name is required.";
        public static readonly string CantRestrictToChoicesIfNoChoicesExist = "Can not restrict to choices, if no choices have been specified.";
        public static readonly string InvalidEmptyValue = "Invalid empty value.";

        public static readonly string InvalidMetadataValue = "Invalid Tag value.";

        public static readonly string DocumentNotFound = "Document not found.";
        public static readonly string FileNotFound = "File not found.";

        public static readonly string InvalidInformationFile = "Invalid information file. File doees not exist or is invalid format.";

        public static readonly string NotEnoughTempSpace = "Not enough disk space in temporary folder.";
        public static readonly string NoCabinetAvailable = "No cabinet is available.";
        public static readonly string NoFileManagerAvailable = "No file manager is available.";
        public static readonly string NoCabinetsAbleToSaveDocumentsTo = "No cabinets are available to save new documents to.";

        public static readonly string InvalidNameCharacters = "Invalid characters in name.";
        public static readonly string InvalidNameLength = "Invalid name length.";

        /// <summary>
        /// Upload and download each have a pair of messages: one for starting a transfer while one
        /// is already running, and one for an action that needs a transfer that was never started.
        /// Upload also has two failure texts, one general and one for missing data.
        /// </summary>
        public static readonly string SessionUploadInProgress = "Session upload already in progress.";
        public static readonly string SessionUploadNotInProgress = "Session upload has not been started.";
        public static readonly string SessionUploadFailed = "Session upload failed unexpectedly.";
        public static readonly string SessionUploadMissingData = "Session upload failed due to missing data.";

        public static readonly string SessionDownloadInProgress = "Session download already in progress.";
        public static readonly string SessionDownloadNotInProgress = "Session download has not been started.";

        /// <summary>
        /// These are templates with {0} for the exception detail. The third takes two arguments,
        /// the function name as {0} and the detail as {1}, so a call name and a message give
        /// "...when calling Name: message".
        /// </summary>
        public static readonly string UnexpectedLocalException = "Unexpected client api exception: {0}";
        public static readonly string UnexpectedServerException = "Unexpected server api exception: {0}";
        public static readonly string UnexpectedServerFunctionException = "Unexpected server api exception when calling {0}: {1}";

        /// <summary>
        /// There is one message for each list that can fail to load. Each is complete text with no
        /// placeholder.
        /// </summary>
        public static readonly string FailedToPopulateGroups = "Failed to populate groups.";
        public static readonly string FailedToPopulateUsers = "Failed to populate users.";
        public static readonly string FailedToPopulateUserGroups = "Failed to populate user groups.";
        public static readonly string FailedToPopulateCabinets = "Failed to populate cabinets.";
        public static readonly string FailedToPopulateMetadataFields = "Failed to populate Tags.";
        public static readonly string FailedToPopulateDocuments = "Failed to populate documents.";
        public static readonly string FailedToPopulateDocumentPermissions = "Failed to populate document permissions.";
        public static readonly string FailedToPopulateDocumentMetadata = "Failed to populate document metadata.";

        public static readonly string TempFolderRequired = "Temp Folder is required.";
        /// <summary>
        /// Each "TooLong" text from here on embeds its Constants limit at initialisation. It stays
        /// in step with the actual check only while that check uses the same constant.
        /// </summary>
        public static readonly string TempFolderTooLong = string.Format("Temp Folder exceeds maximum length of {0} characters.", Constants.TempFolderMaxLength);
        public static readonly string InvalidTempFolder = "Invalid Temp Folder. Location does not exist.";
        public static readonly string CabinetNameTooLong = string.Format("Cabinet Name exceeds maximum length of {0} characters.", Constants.CabinetNameMaxLength);
        public static readonly string RootPathTooLong = string.Format("Root Path exceeds maximum length of {0} characters.", Constants.RootPathMaxLength);
        public static readonly string SubPathPatternTooLong = string.Format("Sub Path Pattern exceeds maximum length of {0} characters.", Constants.SubPathPatternMaxLength);
        public static readonly string ConditionValueTooLong = string.Format("Condition value exceeds maximum length of {0} characters.", Constants.ConditionValueMaxLength);
        public static readonly string LoginIdTooLong = string.Format("Login Id value exceeds maximum length of {0} characters.", Constants.LoginIdMaxLength);
        public static readonly string LoginPasswordHashTooLong = string.Format("Login Password Hash value exceeds maximum length of {0} characters.", Constants.LoginPasswordHashMaxLength);
        public static readonly string FirstNamesTooLong = string.Format("First Names value exceeds maximum length of {0} characters.", Constants.FirstNamesMaxLength);
        public static readonly string LastNameTooLong = string.Format("Last Name value exceeds maximum length of {0} characters.", Constants.LastNameMaxLength);
        public static readonly string MetadataFieldNameTooLong = string.Format("Tag Name value exceeds maximum length of {0} characters.", Constants.MetadataFieldNameMaxLength);
        /// <summary>
        /// All three of these use MetadataMaximumStringLength, 4000, not
        /// MaximumStringMetadataLength, 255.
        /// </summary>
        public static readonly string EmptyValueTooLong = string.Format("Empty Value exceeds maximum length of {0} characters.", Constants.MetadataMaximumStringLength);
        public static readonly string DefaultValueTooLong = string.Format("Default Value exceeds maximum length of {0} characters.", Constants.MetadataMaximumStringLength);
        public static readonly string ChoiceTooLong = string.Format("Choice Value exceeds maximum length of {0} characters.", Constants.MetadataMaximumStringLength);
        public static readonly string ChoiceRequired = "Choice is required.";
        public static readonly string PasswordMismatch = "Passwords do not match";

        /// <summary>
        /// These are the licensing limit messages. MaximumCabinetsReached speaks of multiple
        /// cabinets rather than a count, unlike the others.
        /// </summary>
        public static readonly string MaximumConcurrentUsersReached = "The licensed maximum number of concurrent users has been reached.";
        public static readonly string MaximumDocumentsReached = "Unable to add document as licensed maximum number of documents has been reached.";
        public static readonly string OnlineActivationFailed = "Attempt to activate via Internet failed.";
        public static readonly string MaximumCabinetsReached = "The current license does not allow multiple cabinets.";
        public static readonly string MaximumTagsReached = "The licensed maximum number of tags has been reached.";
        /// <summary>
        /// This is formatted with three arguments. {0} is Constants.ProductName and appears twice,
        /// {1} is Constants.ShortCompanyName, and {2} is MinimumDatabaseUpdateRequired, so the text
        /// currently asks for update number 14. Each \n\n ends a paragraph and leaves a blank line.
        /// </summary>
        public static readonly string ConnectionFailed = string.Format("Failed to contact {0} Server. Please check the server is started.\n\nIf you have recently upgraded {0}, please run the maintenance utility and update the database to at least update number {2}.\n\nFor more help please see the user guide or visit the {1} web site.",
            Constants.ProductName, Constants.ShortCompanyName, Constants.MinimumDatabaseUpdateRequired);
        public static readonly string AutomaticLoginNotEnabled = "Automatic Login has not been enabled on the Server.";
        public static readonly string InvalidUserAccount = "Invalid user account.";
        public static readonly string LocationRequired = "Location is required.";
        public static readonly string LocationTooLong = string.Format("Location value exceeds maximum length of {0} characters.", Constants.MaximumLocationLength);
        /// <summary>
        /// These are templates for tag validation, with {0} taking the tag name and {1} the limit.
        /// MetadataFieldTooLong with a tag named Notes and a limit of 100 gives "Notes is too long.
        /// It must be 100 characters or less." MetadataFieldRequired uses only {0}.
        /// </summary>
        public static readonly string MetadataFieldRequired = "{0} is required.";
        public static readonly string MetadataFieldTooEarly = "{0} is too early. It must be {1} or later.";
        public static readonly string MetadataFieldTooLate = "{0} is too late. It must be {1} or earlier.";
        public static readonly string MetadataFieldTooLow = "{0} is too low. It must be {1} or higher.";
        public static readonly string MetadataFieldTooHigh = "{0} is too high. It must be {1} or lower.";
        public static readonly string MetadataFieldTooLong = "{0} is too long. It must be {1} characters or less.";

        public static readonly string InvalidTaskObjectId = "Invalid object identifiers for task.";
        public static readonly string UnrecognizedTask = "Unrecognized Task";
        public static readonly string TaskNotFound = "Task not found";
        /// <summary>
        /// This is formatted once with Constants.ProductName and leaves no placeholder for callers.
        /// </summary>
        public static readonly string NotLicensedForSqlServer = string.Format("{0} Server is not licensed for use with Microsoft SQL Server.", Constants.ProductName);
        public static readonly string TaskAlreadyInProgress = "The requested task is already in progress.";
        public static readonly string FailedToDeleteIndex = "Failed to delete existing index.";
        public static readonly string FailedToCreateIndex = "Failed to create new index";
        public static readonly string IndexRebuildingOperationAborted = "Operation can not be performed due to an index being rebuilt. Please try again later.";
        /// <summary>
        /// Unlike ConnectionFailed, this message leaves {0} open, so the caller supplies the update
        /// number.
        /// </summary>
        public static readonly string DatabaseOutOfDate = "The database is out of date. Please run the maintenance utility and update the database to at least update number {0}.";
        /// <summary>
        /// Two separate texts cover a cabinet that lacks physical space or access rights and one
        /// that lacks logical space. NoCabinetAvailable is the shorter message that gives no
        /// reason.
        /// </summary>
        public static readonly string NoCabinetWithPhysicalSpace = "No cabinet is available. Check that is enough physical space and user has access rights.";
        public static readonly string NoCabinetWithLogicalSpace = "No cabinet is available that has enough logical space.";
    }
}
