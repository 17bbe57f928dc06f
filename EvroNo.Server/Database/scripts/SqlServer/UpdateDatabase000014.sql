CREATE TABLE [DatabaseUpdate] (
    DatabaseUpdateId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    DateRun DATETIME NOT NULL,
    UpdateNumber INT NOT NULL,
    RunById UNIQUEIDENTIFIER NOT NULL,
    WasSuccessful BIT NOT NULL,
    OutcomeDescription NVARCHAR(4000)
);

CREATE TABLE [User] (
    UserId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    LoginId NVARCHAR(100) NOT NULL,
    LoginPasswordHash NVARCHAR(100),
    IsActive BIT NOT NULL,
    FirstNames NVARCHAR(100),
    LastName NVARCHAR(100),
    DocumentColumns NTEXT,
    EnableAutomaticLogin BIT,
    MinimizeToSystemTray BIT,
    MinimizeOnOpen BIT,
    AnimateScreenChanges BIT,
    PdfPrinter NVARCHAR(255)
);

CREATE TABLE [Group] (
    GroupId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    GroupName NVARCHAR(100) NOT NULL
);

CREATE TABLE [UserGroup] (
    UserId UNIQUEIDENTIFIER NOT NULL,
    GroupId UNIQUEIDENTIFIER NOT NULL,
    PRIMARY KEY (UserId, GroupId)
);

CREATE TABLE [Cabinet] (
    CabinetId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    CabinetName NVARCHAR(100) NOT NULL,
    CanSearch BIT,
    CanAddDocuments BIT,
    RootPath NVARCHAR(300),
    MaximumSize BIGINT NOT NULL,
    ConditionValueA NVARCHAR(100),
    ConditionOperator INT,
    ConditionValueB NVARCHAR(100),
    SubPathPattern NVARCHAR(1000)
);

CREATE TABLE [CabinetStatistic] (
    CabinetStatisticId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    CabinetId UNIQUEIDENTIFIER NOT NULL,
    MaximumSize BIGINT NOT NULL,
    DocumentCount INT NOT NULL,
    CurrentSize BIGINT NOT NULL,
    PercentageFull FLOAT NOT NULL,
    DateCalculated DATETIME NOT NULL,
    PhysicalSpaceRemaining BIGINT NOT NULL
);

CREATE TABLE [MetadataField] (
    MetadataFieldId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    MetadataFieldName NVARCHAR(100) NOT NULL,
    IsActive BIT NOT NULL,
    FieldType INT NOT NULL,
    EmptyValue NVARCHAR(4000),
    RestrictToChoices BIT NOT NULL,
    ParentMetadataFieldId UNIQUEIDENTIFIER NOT NULL,
    MultipleChoice BIT,
    DecimalPlaces INT,
    Minimum NVARCHAR(100),
    Maximum NVARCHAR(100),
    DefaultValue NVARCHAR(4000),
    MaximumLength INT,
    IsRequired BIT
);

CREATE TABLE [MetadataFieldChoice] (
    MetadataFieldId UNIQUEIDENTIFIER NOT NULL,
    [Sequence] INT NOT NULL,
    Choice NVARCHAR(1000),
    PRIMARY KEY (MetadataFieldId, [Sequence])
);

CREATE TABLE [Document] (
    DocumentId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    OwnerId UNIQUEIDENTIFIER NOT NULL,
    Title NVARCHAR(500),
    Size BIGINT NOT NULL,
    SizeOnDisk BIGINT NOT NULL,
    ClientName NVARCHAR(255),
    OriginalFileName NVARCHAR(500),
    DateCreated DATETIME NOT NULL,
    DateModified DATETIME NOT NULL,
    DateAccessed DATETIME NOT NULL,
    DateUploaded DATETIME NOT NULL,
    CabinetId UNIQUEIDENTIFIER NOT NULL,
    CabinetSubPath NVARCHAR(1000),
    ServerFileName NVARCHAR(500)
);

CREATE TABLE [DocumentMetadata] (
    DocumentMetadataId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    DocumentId UNIQUEIDENTIFIER NOT NULL,
    MetadataFieldId UNIQUEIDENTIFIER NOT NULL,
    StringValue NVARCHAR(4000),
    IntegerValue BIGINT,
    DateTimeValue DATETIME,
    BooleanValue BIT,
    FloatValue FLOAT
);

CREATE TABLE [DocumentPermission] (
    DocumentId UNIQUEIDENTIFIER NOT NULL,
    UserId UNIQUEIDENTIFIER NOT NULL,
    GroupId UNIQUEIDENTIFIER NOT NULL,
    [Read] BIT NOT NULL,
    [Write] BIT NOT NULL,
    [Delete] BIT NOT NULL,
    PRIMARY KEY (DocumentId, UserId, GroupId)
);

CREATE TABLE [Session] (
    SessionId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    UserId UNIQUEIDENTIFIER NOT NULL,
    SessionStart DATETIME NOT NULL,
    LastActivity DATETIME NOT NULL,
    IsUploading BIT NOT NULL,
    IsDownloading BIT NOT NULL,
    DataSetChanges INT
);

CREATE TABLE [Sequence] (
    SequenceId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    SequenceNumber INT NOT NULL
);

CREATE TABLE [Task] (
    TaskId UNIQUEIDENTIFIER NOT NULL PRIMARY KEY,
    TaskType INT NOT NULL,
    TaskDescription NVARCHAR(500),
    InitiatorId UNIQUEIDENTIFIER,
    ObjectId UNIQUEIDENTIFIER,
    DateStarted DATETIME,
    DateFinished DATETIME,
    PercentageComplete FLOAT NOT NULL,
    Outcome INT NOT NULL,
    OutcomeDescription NVARCHAR(4000),
    TotalItems BIGINT NOT NULL,
    ItemsProcessed BIGINT NOT NULL,
    IsProgressIndeterminate BIT NOT NULL
);

INSERT INTO [Group] (GroupId, GroupName) VALUES ('6f0bfa05-3f63-4c4e-9b5e-0d2f1b7c2a01', 'Administrators');
INSERT INTO [Group] (GroupId, GroupName) VALUES ('b3e3d6a2-8c55-4f0e-a8d1-5e6c7f2b9a02', 'Users');

INSERT INTO [Cabinet] (CabinetId, CabinetName, CanSearch, CanAddDocuments, RootPath, MaximumSize, SubPathPattern)
    VALUES ('0c3f6d1e-7a52-4b8e-9d41-2f6a8b3c5e10', 'Default', 1, 1, '', 1073741824, '<CreatedYYYY>\<CreatedMMMM>\<CreatedDD>');
INSERT INTO [Cabinet] (CabinetId, CabinetName, CanSearch, CanAddDocuments, RootPath, MaximumSize, SubPathPattern)
    VALUES ('521b5e52-9aa3-4ed2-bd6b-d2a5542ded3f', 'Samples', 1, 0, '', 1073741824, '<CreatedYYYY>\<CreatedMMMM>\<CreatedDD>');

INSERT INTO [Document] (DocumentId, OwnerId, Title, Size, SizeOnDisk, ClientName, OriginalFileName, DateCreated, DateModified, DateAccessed, DateUploaded, CabinetId, CabinetSubPath, ServerFileName)
    VALUES ('7d2e9c4a-1b3f-4e6d-8a5c-9f0b2d4e6a11', 'a4b6484d-c2ee-4ae0-aba4-3293a0d267ce', 'Welcome to EvroNo', 0, 0, 'EvroNo', 'Welcome.txt',
        '2012-01-01 00:00:00.0000000', '2012-01-01 00:00:00.0000000', '2012-01-01 00:00:00.0000000', '2012-01-01 00:00:00.0000000',
        '521b5e52-9aa3-4ed2-bd6b-d2a5542ded3f', '', 'Welcome.txt');
INSERT INTO [DocumentPermission] (DocumentId, UserId, GroupId, [Read], [Write], [Delete])
    VALUES ('7d2e9c4a-1b3f-4e6d-8a5c-9f0b2d4e6a11', '00000000-0000-0000-0000-000000000000', 'b3e3d6a2-8c55-4f0e-a8d1-5e6c7f2b9a02', 1, 0, 0);
