using System.Linq;
using Models = EvroNo.Common.Model;

namespace EvroNo.Service
{
    /// <summary>
    /// Each record type has a FromDto/ToDto pair of overloads, picked by parameter type, so the
    /// same name works as a method group inside Select. Every overload returns null for a null
    /// argument, which lets nested records and list elements that are null pass through as null
    /// instead of throwing.
    /// </summary>
    public static class Mapper
    {
        #region [Cabinet transformations]

        /// <summary>
        /// Transforms a Cabinet DTO to a cabinet.
        /// </summary>
        /// <param name="cabinet">Cabinet DTO.</param>
        /// <returns>Cabinet information model.</returns>
        public static Models.Cabinet FromDto(this Dto.CabinetDto cabinet)
        {
            if (cabinet == null)
                return null;

			// All fields are copied directly. Nullable model fields take the DTO values as they
			// arrive.
			return new Models.Cabinet()
			{
				CabinetId = cabinet.CabinetId,
				CabinetName = cabinet.CabinetName,
				ConditionValueA = cabinet.ConditionValueA,
				ConditionValueB = cabinet.ConditionValueB,
				ConditionOperator = cabinet.ConditionOperator,
				CanSearch = cabinet.CanSearch,
				CanAddDocuments = cabinet.CanAddDocuments,
				MaximumSize = cabinet.MaximumSize,
				RootPath = cabinet.RootPath,
				SubPathPattern = cabinet.SubPathPattern
			};
        }

        /// <summary>
        /// Transforms a cabinet into a Cabinet DTO.
        /// </summary>
        /// <param name="cabinet">Cabinet information model.</param>
        /// <returns>Cabinet DTO.</returns>
        public static Dto.CabinetDto ToDto(this Models.Cabinet cabinet)
        {
            if (cabinet == null)
                return null;

			return new Dto.CabinetDto()
			{
				CabinetId = cabinet.CabinetId,
				CabinetName = cabinet.CabinetName,
				ConditionValueA = cabinet.ConditionValueA,
				ConditionValueB = cabinet.ConditionValueB,
				ConditionOperator = cabinet.ConditionOperator ?? 0,
				CanSearch = cabinet.CanSearch ?? false,
				CanAddDocuments = cabinet.CanAddDocuments ?? false,
				MaximumSize = cabinet.MaximumSize,
				RootPath = cabinet.RootPath,
				SubPathPattern = cabinet.SubPathPattern
			};
        }
        #endregion

        #region [Cabinet statistic transformations]
        /// <summary>
        /// Transforms a Cabinet statistic DTO to a cabinet statistic.
        /// </summary>
        /// <param name="statistic">Cabinet statistic DTO.</param>
        /// <returns>Cabinet statistic information model.</returns>
        public static Models.CabinetStatistic FromDto(this Dto.CabinetStatisticDto statistic)
        {
            if (statistic == null)
                return null;

            // The statistic figures, including PercentageFull and PhysicalSpaceRemaining, are
            // copied as stored. Nothing here recalculates them from CurrentSize or MaximumSize, so
            // they stay as of DateCalculated.
            return new Models.CabinetStatistic()
            {
                CabinetId = statistic.CabinetId,
                CabinetStatisticId = statistic.CabinetStatisticId,
                CurrentSize = statistic.CurrentSize,
                DateCalculated = statistic.DateCalculated,
                DocumentCount = statistic.DocumentCount,
                MaximumSize = statistic.MaximumSize,
                PercentageFull = statistic.PercentageFull,
                PhysicalSpaceRemaining = statistic.PhysicalSpaceRemaining
            };
        }

        /// <summary>
        /// Transforms a cabinet statistic into a Cabinet statistic DTO.
        /// </summary>
        /// <param name="statistic">Cabinet statistic information model.</param>
        /// <returns>Cabinet statistic DTO.</returns>
        public static Dto.CabinetStatisticDto ToDto(this Models.CabinetStatistic statistic)
        {
            if (statistic == null)
                return null;

            return new Dto.CabinetStatisticDto()
            {
                CabinetId = statistic.CabinetId,
                CabinetStatisticId = statistic.CabinetStatisticId,
                CurrentSize = statistic.CurrentSize,
                DateCalculated = statistic.DateCalculated,
                DocumentCount = statistic.DocumentCount,
                MaximumSize = statistic.MaximumSize,
                PercentageFull = statistic.PercentageFull,
                PhysicalSpaceRemaining = statistic.PhysicalSpaceRemaining
            };
        }
        #endregion

        #region [Document transformations]
        /// <summary>
        /// Transforms a Document DTO to a document.
        /// </summary>
        /// <param name="document">Document DTO.</param>
        /// <returns>Document information model.</returns>
        public static Models.Document FromDto(this Dto.DocumentDto document)
        {
            if (document == null)
                return null;

            return new Models.Document()
            {
                CabinetId = document.CabinetId,
                CabinetSubPath = document.CabinetSubPath,
                ClientName = document.ClientName,
                DateCreated = document.DateCreated,
                DateModified = document.DateModified,
                DateAccessed = document.DateAccessed,
                DateUploaded = document.DateUploaded,
                DocumentId = document.DocumentId,
                OriginalFileName = document.OriginalFileName,
                OwnerId = document.OwnerId,
                ServerFileName = document.ServerFileName,
                Size = document.Size,
                SizeOnDisk = document.SizeOnDisk,
                Title = document.Title
            };
        }

        /// <summary>
        /// Transforms a document into a Document DTO.
        /// </summary>
        /// <param name="document">Document information model.</param>
        /// <returns>Document DTO.</returns>
        public static Dto.DocumentDto ToDto(this Models.Document document)
        {
            if (document == null)
                return null;

            return new Dto.DocumentDto()
            {
                CabinetId = document.CabinetId,
                CabinetSubPath = document.CabinetSubPath,
                ClientName = document.ClientName,
                DateCreated = document.DateCreated,
                DateModified = document.DateModified,
                DateAccessed = document.DateAccessed,
                DateUploaded = document.DateUploaded,
                DocumentId = document.DocumentId,
                OriginalFileName = document.OriginalFileName,
                OwnerId = document.OwnerId,
                ServerFileName = document.ServerFileName,
                Size = document.Size,
                SizeOnDisk = document.SizeOnDisk,
                Title = document.Title
            };
        }
        #endregion

        #region [Document information transformations]
        /// <summary>
        /// Transforms a DocumentInformation DTO to a document information.
        /// </summary>
        /// <param name="info">DocumentInformation DTO.</param>
        /// <returns>Document information model.</returns>
        public static Models.DocumentInformation FromDto(this Dto.DocumentInformationDto info)
        {
            if (info == null)
                return null;

            // A null Document maps to null, because the Document overload passes null through.
            var result = new Models.DocumentInformation()
            {
                Document = FromDto(info.Document)
            };

            // If Metadata or Permissions is null on the DTO, the matching property is left at
            // whatever the model's constructor sets. The element mapping leaves null list entries
            // as null.
            if (info.Metadata != null)
                result.Metadata = info.Metadata.Select(FromDto).ToList();

            if (info.Permissions != null)
                result.Permissions = info.Permissions.Select(FromDto).ToList();

            return result;
        }

        /// <summary>
        /// Transforms a document information into a DocumentInformation DTO.
        /// </summary>
        /// <param name="info">Document information model.</param>
        /// <returns>DocumentInformation DTO.</returns>
        public static Dto.DocumentInformationDto ToDto(this Models.DocumentInformation info)
        {
            if (info == null)
                return null;

            // This is the same null handling as in FromDto: a null Document becomes null, and null
            // lists are left at the DTO's own default.
            var result = new Dto.DocumentInformationDto()
            {
                Document = ToDto(info.Document)
            };

            // Elements go through the DocumentMetadata overload; null entries stay null.
            if (info.Metadata != null)
                result.Metadata = info.Metadata.Select(ToDto).ToList();

            // Elements go through the DocumentPermission overload; null entries stay null.
            if (info.Permissions != null)
                result.Permissions = info.Permissions.Select(ToDto).ToList();

            return result;
        }
        #endregion

        #region [Document metadata transformations]
        /// <summary>
        /// Transforms a DocumentMetadata DTO to a document metadata.
        /// </summary>
        /// <param name="metadata">DocumentMetadata DTO.</param>
        /// <returns>Document metadata information model.</returns>
        public static Models.DocumentMetadata FromDto(this Dto.DocumentMetadataDto metadata)
        {
            if (metadata == null)
                return null;

            return new Models.DocumentMetadata()
            {
                BooleanValue = metadata.BooleanValue,
                DateTimeValue = metadata.DateTimeValue,
                DocumentId = metadata.DocumentId,
                DocumentMetadataId = metadata.DocumentMetadataId,
                FloatValue = metadata.FloatValue,
                IntegerValue = metadata.IntegerValue,
                MetadataFieldId = metadata.MetadataFieldId,
                StringValue = metadata.StringValue
            };
        }

        /// <summary>
        /// Transforms a document metadata into a DocumentMetadata DTO.
        /// </summary>
        /// <param name="metadata">Document metadata information model.</param>
        /// <returns>DocumentMetadata DTO.</returns>
        public static Dto.DocumentMetadataDto ToDto(this Models.DocumentMetadata metadata)
        {
            if (metadata == null)
                return null;

            return new Dto.DocumentMetadataDto()
            {
                BooleanValue = metadata.BooleanValue,
                DateTimeValue = metadata.DateTimeValue,
                DocumentId = metadata.DocumentId,
                DocumentMetadataId = metadata.DocumentMetadataId,
                FloatValue = metadata.FloatValue,
                IntegerValue = metadata.IntegerValue,
                MetadataFieldId = metadata.MetadataFieldId,
                StringValue = metadata.StringValue
            };
        }
        #endregion

        #region [Document permission transformations]
        /// <summary>
        /// Transforms a DocumentPermission DTO to a document permission.
        /// </summary>
        /// <param name="permission">DocumentPermission DTO.</param>
        /// <returns>Document permission information model.</returns>
        public static Models.DocumentPermission FromDto(this Dto.DocumentPermissionDto permission)
        {
            if (permission == null)
                return null;

			return new Models.DocumentPermission()
			{
				Delete = permission.Delete,
				DocumentId = permission.DocumentId,
				GroupId = permission.GroupId,
				Read = permission.Read,
				UserId = permission.UserId,
				Write = permission.Write
			};
        }

        /// <summary>
        /// Transforms a document permission into a DocumentPermission DTO.
        /// </summary>
        /// <param name="permission">Document permission information model.</param>
        /// <returns>DocumentPermission DTO.</returns>
        public static Dto.DocumentPermissionDto ToDto(this Models.DocumentPermission permission)
        {
            if (permission == null)
                return null;

			return new Dto.DocumentPermissionDto()
			{
				Delete = permission.Delete,
				DocumentId = permission.DocumentId,
				GroupId = permission.GroupId,
				Read = permission.Read,
				UserId = permission.UserId,
				Write = permission.Write
			};
        }
        #endregion

        #region [Group transformations]
        /// <summary>
        /// Transforms a Group DTO to a group.
        /// </summary>
        /// <param name="group">Group DTO.</param>
        /// <returns>Group information model.</returns>
        public static Models.Group FromDto(this Dto.GroupDto group)
        {
            if (group == null)
                return null;

			return new Models.Group()
			{
				GroupId = group.GroupId,
				GroupName = group.GroupName
			};
        }

        /// <summary>
        /// Transforms a group into a Group DTO.
        /// </summary>
        /// <param name="group">Group information model.</param>
        /// <returns>Group DTO.</returns>
        public static Dto.GroupDto ToDto(this Models.Group group)
        {
            if (group == null)
                return null;

			return new Dto.GroupDto()
			{
				GroupId = group.GroupId,
				GroupName = group.GroupName
			};
        }
        #endregion

        #region [Metadata field transformations]
        /// <summary>
        /// Transforms a MetadataField DTO to a metadata field.
        /// </summary>
        /// <param name="field">MetadataField DTO.</param>
        /// <returns>Metadata field information model.</returns>
        public static Models.MetadataField FromDto(this Dto.MetadataFieldDto field)
        {
            if (field == null)
                return null;

			// All values are copied as they arrive, with no defaults. Defaults for unset values
			// are applied only in ToDto.
			return new Models.MetadataField()
			{
				EmptyValue = field.EmptyValue,
				FieldType = field.FieldType,
				IsActive = field.IsActive,
				MetadataFieldId = field.MetadataFieldId,
				MetadataFieldName = field.MetadataFieldName,
				RestrictToChoices = field.RestrictToChoices,
				ParentMetadataFieldId = field.ParentMetadataFieldId,
				MultipleChoice = field.MultipleChoice,
				DecimalPlaces = field.DecimalPlaces,
				Minimum = field.Minimum,
				Maximum = field.Maximum,
				DefaultValue = field.DefaultValue,
				MaximumLength = field.MaximumLength,
				IsRequired = field.IsRequired
			};
        }

        /// <summary>
        /// Transforms a metadata field into a MetadataField DTO.
        /// </summary>
        /// <param name="field">Metadata field information model.</param>
        /// <returns>MetadataField DTO.</returns>
        public static Dto.MetadataFieldDto ToDto(this Models.MetadataField field)
        {
            if (field == null)
                return null;

			return new Dto.MetadataFieldDto()
			{
				EmptyValue = field.EmptyValue,
				FieldType = field.FieldType,
				IsActive = field.IsActive,
				MetadataFieldId = field.MetadataFieldId,
				MetadataFieldName = field.MetadataFieldName,
				RestrictToChoices = field.RestrictToChoices,
				ParentMetadataFieldId = field.ParentMetadataFieldId,
				MultipleChoice = field.MultipleChoice ?? false,
				DecimalPlaces = field.DecimalPlaces ?? 0,
				Minimum = field.Minimum,
				Maximum = field.Maximum,
				DefaultValue = field.DefaultValue,
				MaximumLength = field.MaximumLength ?? 100,
				IsRequired = field.IsRequired ?? false
			};
        }
        #endregion

        #region [Metadata field choice transformations]
        /// <summary>
        /// Transforms a MetadataFieldChoice DTO to a metadata field choice.
        /// </summary>
        /// <param name="choice">MetadataFieldChoice DTO.</param>
        /// <returns>Metadata field choice information model.</returns>
        public static Models.MetadataFieldChoice FromDto(this Dto.MetadataFieldChoiceDto choice)
        {
            if (choice == null)
                return null;

			return new Models.MetadataFieldChoice()
			{
				MetadataFieldId = choice.MetadataFieldId,
				Sequence = choice.Sequence,
				Choice = choice.Choice
			};
        }

        /// <summary>
        /// Transforms a metadata field choice into a MetadataFieldChoice DTO.
        /// </summary>
        /// <param name="choice">Metadata field choice information model.</param>
        /// <returns>MetadataFieldChoice DTO.</returns>
        public static Dto.MetadataFieldChoiceDto ToDto(this Models.MetadataFieldChoice choice)
        {
            if (choice == null)
                return null;

			return new Dto.MetadataFieldChoiceDto()
			{
				MetadataFieldId = choice.MetadataFieldId,
				Sequence = choice.Sequence,
				Choice = choice.Choice
			};
        }
        #endregion

        #region [Server configuration transformations]
        /// <summary>
        /// Transforms a ServerConfiguration DTO to a server configuration.
        /// </summary>
        /// <param name="config">ServerConfiguration DTO.</param>
        /// <returns>Server configuration information model.</returns>
        public static Models.ServerConfiguration FromDto(this Dto.ServerConfigurationDto config)
        {
            if (config == null)
                return null;

			// Both login-related switches are copied unchanged in each direction.
			return new Models.ServerConfiguration()
			{
				FileNamingPattern = config.FileNamingPattern,
				ServerId = config.ServerId,
				ServerName = config.ServerName,
				TempFolder = config.TempFolder,
                AllowAutomaticLogin = config.AllowAutomaticLogin,
                CreateAutomaticUserAccounts = config.CreateAutomaticUserAccounts
			};
        }

        /// <summary>
        /// Transforms a server configuration into a ServerConfiguration DTO.
        /// </summary>
        /// <param name="config">Server configuration information model.</param>
        /// <returns>ServerConfiguration DTO.</returns>
        public static Dto.ServerConfigurationDto ToDto(this Models.ServerConfiguration config)
        {
            if (config == null)
                return null;

			return new Dto.ServerConfigurationDto()
			{
				FileNamingPattern = config.FileNamingPattern,
				ServerId = config.ServerId,
				ServerName = config.ServerName,
				TempFolder = config.TempFolder,
                AllowAutomaticLogin = config.AllowAutomaticLogin,
                CreateAutomaticUserAccounts = config.CreateAutomaticUserAccounts
			};
        }
        #endregion

        #region [Session transformations]
        /// <summary>
        /// Transforms a Session DTO to a session.
        /// </summary>
        /// <param name="session">Session DTO.</param>
        /// <returns>Session information model.</returns>
        public static Models.Session FromDto(this Dto.SessionDto session)
        {
            if (session == null)
                return null;

			return new Models.Session()
			{
				IsDownloading = session.IsDownloading,
				IsUploading = session.IsUploading,
				LastActivity = session.LastActivity,
				SessionId = session.SessionId,
				SessionStart = session.SessionStart,
				UserId = session.UserId
			};
        }

        /// <summary>
        /// Transforms a session into a Session DTO.
        /// </summary>
        /// <param name="session">Session information model.</param>
        /// <returns>Session DTO.</returns>
        public static Dto.SessionDto ToDto(this Models.Session session)
        {
            if (session == null)
                return null;

			return new Dto.SessionDto()
			{
				IsDownloading = session.IsDownloading,
				IsUploading = session.IsUploading,
				LastActivity = session.LastActivity,
				SessionId = session.SessionId,
				SessionStart = session.SessionStart,
				UserId = session.UserId
			};
        }
        #endregion

        #region [User transformations]
        /// <summary>
        /// Transforms a User DTO to a user.
        /// </summary>
        /// <param name="user">User DTO.</param>
        /// <returns>User information model.</returns>
        public static Models.User FromDto(this Dto.UserDto user)
        {
            if (user == null)
                return null;

			// This is a straight copy. The defaults for unset preferences are applied only in
			// ToDto.
			return new Models.User()
			{
				UserId = user.UserId,
				FirstNames = user.FirstNames,
				LastName = user.LastName,
				IsActive = user.IsActive,
				LoginId = user.LoginId,
				LoginPasswordHash = user.LoginPasswordHash,
				DocumentColumns = user.DocumentColumns,
				EnableAutomaticLogin = user.EnableAutomaticLogin,
				MinimizeToSystemTray = user.MinimizeToSystemTray,
				MinimizeOnOpen = user.MinimizeOnOpen,
				AnimateScreenChanges = user.AnimateScreenChanges,
				PdfPrinter = user.PdfPrinter
			};
        }

        /// <summary>
        /// Transforms a user into a User DTO.
        /// </summary>
        /// <param name="user">User information model.</param>
        /// <returns>User DTO.</returns>
        public static Dto.UserDto ToDto(this Models.User user)
        {
            if (user == null)
                return null;

			return new Dto.UserDto()
			{
				UserId = user.UserId,
				FirstNames = user.FirstNames,
				LastName = user.LastName,
				IsActive = user.IsActive,
				LoginId = user.LoginId,
				LoginPasswordHash = user.LoginPasswordHash,
				DocumentColumns = user.DocumentColumns,
				EnableAutomaticLogin = user.EnableAutomaticLogin ?? true,
				MinimizeToSystemTray = user.MinimizeToSystemTray ?? false,
				MinimizeOnOpen = user.MinimizeOnOpen ?? false,
				AnimateScreenChanges = user.AnimateScreenChanges ?? true,
				PdfPrinter = user.PdfPrinter ?? ""
			};
        }
        #endregion

        #region [Search result transformations]
        /// <summary>
        /// Transforms a SearchResult DTO to a search result.
        /// </summary>
        /// <param name="result">SearchResult DTO.</param>
        /// <returns>Search result information model.</returns>
        public static Models.SearchResult FromDto(this Dto.SearchResultDto result)
        {
            if (result == null)
                return null;

            // Each row goes through the SearchResultRow overload, and ToList produces a separate
            // list. ReturnedMatches and TotalMatches are copied as given and not checked against
            // the row count.
            return new Models.SearchResult()
                {
                    ReturnedMatches = result.ReturnedMatches,
                    TotalMatches = result.TotalMatches,
                    Rows = result.Rows.Select(FromDto).ToList()
                };
        }

        /// <summary>
        /// Transforms a search result into a SearchResult DTO.
        /// </summary>
        /// <param name="result">Search result information model.</param>
        /// <returns>SearchResult DTO.</returns>
        public static Dto.SearchResultDto ToDto(this Models.SearchResult result)
        {
            if (result == null)
                return null;

            // The row mapping and count copying work the same way as in FromDto.
            return new Dto.SearchResultDto()
            {
                ReturnedMatches = result.ReturnedMatches,
                TotalMatches = result.TotalMatches,
                Rows = result.Rows.Select(ToDto).ToList()
            };
        }
        #endregion

        #region [Search result row transformations]
        /// <summary>
        /// Transforms a SearchResultRow DTO to a search result row.
        /// </summary>
        /// <param name="row">SearchResultRow DTO.</param>
        /// <returns>Search result row information model.</returns>
        public static Models.SearchResultRow FromDto(this Dto.SearchResultRowDto row)
        {
            if (row == null)
                return null;

            return new Models.SearchResultRow()
            {
                Values = row.Values
            };
        }

        /// <summary>
        /// Transforms a search result row into a SearchResultRow DTO.
        /// </summary>
        /// <param name="result">Search result row information model.</param>
        /// <returns>SearchResultRow DTO.</returns>
        public static Dto.SearchResultRowDto ToDto(this Models.SearchResultRow result)
        {
            if (result == null)
                return null;

            return new Dto.SearchResultRowDto()
            {
                Values = result.Values
            };
        }
        #endregion

        #region [Version transformations]
        /// <summary>
        /// Transforms a Version DTO to a version.
        /// </summary>
        /// <param name="version">Version DTO.</param>
        /// <returns>Version information model.</returns>
        public static Models.Version FromDto(this Dto.VersionDto version)
        {
			if (version == null)
				return null;

			// MaximumConcurrentUsers on the DTO maps to MaximumConcurrentSessions on the model,
			// and ToDto maps it back the other way. Both directions must be renamed together, or
			// the limit is lost on a round trip.
			return new Models.Version()
			{
				ProductName = version.ProductName,
				Edition = version.Edition,
				VersionNumber = version.VersionNumber,
				SerialNumber = version.SerialNumber,
				LicensedOrganization = version.LicensedOrganization,
				LicensedUser = version.LicensedUser,
				MaximumConcurrentSessions = version.MaximumConcurrentUsers,
				MaximumDocuments = version.MaximumDocuments,
				Features = version.Features
			};
        }

        /// <summary>
        /// Transforms a version into a Version DTO.
        /// </summary>
        /// <param name="version">Version information model.</param>
        /// <returns>Version DTO.</returns>
        public static Dto.VersionDto ToDto(this Models.Version version)
        {
			if (version == null)
				return null;

			return new Dto.VersionDto()
			{
				ProductName = version.ProductName,
				Edition = version.Edition,
				VersionNumber = version.VersionNumber,
				SerialNumber = version.SerialNumber,
				LicensedOrganization = version.LicensedOrganization,
				LicensedUser = version.LicensedUser,
				MaximumConcurrentUsers = version.MaximumConcurrentSessions,
				MaximumDocuments = version.MaximumDocuments,
				Features = version.Features
			};
        }
        #endregion

        #region [Permission transformations]
        /// <summary>
        /// Transforms a Permission DTO to a permission.
        /// </summary>
        /// <param name="permission">Permission DTO.</param>
        /// <returns>Permission information model.</returns>
        public static Models.Permission FromDto(this Dto.PermissionDto permission)
        {
			if (permission == null)
				return null;

			return new Models.Permission()
			{
				Read = permission.Read,
				Write = permission.Write,
				Delete = permission.Delete
			};
        }

        /// <summary>
        /// Transforms a permission into a Permission DTO.
        /// </summary>
        /// <param name="permission">Permission information model.</param>
        /// <returns>Permission DTO.</returns>
        public static Dto.PermissionDto ToDto(this Models.Permission permission)
        {
			if (permission == null)
				return null;

			return new Dto.PermissionDto()
			{
				Read = permission.Read,
				Write = permission.Write,
				Delete = permission.Delete
			};
        }
        #endregion

        #region [Task transformations]
        /// <summary>
        /// Transforms a Task DTO to a task.
        /// </summary>
        /// <param name="task">Task DTO.</param>
        /// <returns>Task information model.</returns>
        public static Models.Task FromDto(this Dto.TaskDto task)
        {
			if (task == null)
				return null;

			// All progress fields are copied as given. PercentageComplete is not derived from
			// ItemsProcessed and TotalItems.
			return new Models.Task()
			{
				TaskId = task.TaskId,
				TaskType = task.TaskType,
				TaskDescription = task.TaskDescription,
				InitiatorId = task.InitiatorId,
				ObjectId = task.ObjectId,
				DateStarted = task.DateStarted,
				DateFinished = task.DateFinished,
				PercentageComplete = task.PercentageComplete,
				Outcome = task.Outcome,
				OutcomeDescription = task.OutcomeDescription,
				TotalItems = task.TotalItems,
				ItemsProcessed = task.ItemsProcessed,
				IsProgressIndeterminate = task.IsProgressIndeterminate
			};
        }

        /// <summary>
        /// Transforms a task into a Task DTO.
        /// </summary>
        /// <param name="task">Task information model.</param>
        /// <returns>Task DTO.</returns>
        public static Dto.TaskDto ToDto(this Models.Task task)
        {
			if (task == null)
				return null;

			return new Dto.TaskDto()
			{
				TaskId = task.TaskId,
				TaskType = task.TaskType,
				TaskDescription = task.TaskDescription,
				InitiatorId = task.InitiatorId,
				ObjectId = task.ObjectId,
				DateStarted = task.DateStarted,
				DateFinished = task.DateFinished,
				PercentageComplete = task.PercentageComplete,
				Outcome = task.Outcome,
				OutcomeDescription = task.OutcomeDescription,
				TotalItems = task.TotalItems,
				ItemsProcessed = task.ItemsProcessed,
				IsProgressIndeterminate = task.IsProgressIndeterminate
			};
        }
        #endregion

        #region [Poll result transformations]
        /// <summary>
        /// Transforms a PollResult DTO to a poll result.
        /// </summary>
        /// <param name="pollResult">PollResult DTO.</param>
        /// <returns>PollResult information model.</returns>
        public static Models.PollResult FromDto(this Dto.PollResultDto pollResult)
        {
            if (pollResult == null)
                return null;

            // Only the change information is carried in a poll result.
            return new Models.PollResult()
            {
                DataSetChanges = pollResult.DataSetChanges,
            };
        }

        /// <summary>
        /// Transforms a poll result into a PollResult DTO.
        /// </summary>
        /// <param name="pollResult">Poll result information model.</param>
        /// <returns>PollResult DTO.</returns>
        public static Dto.PollResultDto ToDto(this Models.PollResult pollResult)
        {
            if (pollResult == null)
                return null;

            return new Dto.PollResultDto()
            {
                DataSetChanges = pollResult.DataSetChanges,
            };
        }
        #endregion
    }
}
