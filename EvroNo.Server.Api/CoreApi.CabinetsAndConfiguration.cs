using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Serialization;
using DeployLX.Licensing.v5;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Data.Queries;
using EvroNo.Common.Interfaces;
using EvroNo.Common.Model;

namespace EvroNo.Server.Api
{
	/// <summary>
	/// Handles primary actions for the EvroNo server.
	/// </summary>
	internal partial class CoreApi : IApi
	{
		#region Fields

		readonly object _serverLock = new object();

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="CoreApi"/> class.
		/// </summary>
		/// <param name="dataStore">The data store interface.</param>
		/// <param name="fileManager">The file manager interface.</param>
		/// <param name="indexManager">The index manager interface.</param>
		/// <param name="logger">The logger.</param>
		/// <param name="serverMemoryStorage">The server memory storage.</param>
		public CoreApi(IDataStore dataStore, IFileManager fileManager, IIndexManager indexManager, ILogger logger, IServerMemoryStorage serverMemoryStorage)
		{
			_dataStore = dataStore;
			_fileManager = fileManager;
			_indexManager = indexManager;
			_logger = logger;
			_serverMemoryStorage = serverMemoryStorage;
			// Depends on the file manager and data store assigned above, so it must come after
			// them.
			_cabinetSelector = new CabinetSelector(_fileManager, _dataStore);
			_searchResultsCache = new SessionCache<SearchInformation>();

			_pageSize = Constants.DefaultPageSize;
			_maximumReturnedDocuments = Constants.MaximumReturnedDocuments;

			// An app setting overrides the built-in default; when the key is missing, the default
			// is parsed instead.
			string setting = ConfigurationManager.AppSettings["PageSize"];
			if (setting == null)
				setting = Constants.DefaultPageSize.ToString();

			if (!int.TryParse(setting, out _pageSize))
				_pageSize = Constants.DefaultPageSize;

			setting = ConfigurationManager.AppSettings["MaximumReturnedDocuments"];
			if (setting == null)
				setting = Constants.MaximumReturnedDocuments.ToString();

			if (!int.TryParse(setting, out _maximumReturnedDocuments))
				_maximumReturnedDocuments = Constants.MaximumReturnedDocuments;

			ReloadConfiguration();
		}

		/// <summary>
		/// Loads settings from disk under the server lock. When no file exists, defaults are
		/// created and written so later loads find a file.
		/// </summary>
		void ReloadConfiguration()
		{
			lock (_serverLock)
			{
				_serverConfiguration = _fileManager.LoadServer();
				if (_serverConfiguration == null)
				{
					_serverConfiguration = new ServerConfiguration();
					_fileManager.SaveServer(_serverConfiguration);
				}
			}
		}

		#endregion

		#region IApi Members
		#region Cabinets
		#region SaveCabinet

		/// <summary>
		/// Save a cabinet.
		/// </summary>
		/// <param name="sessionId">The id of the session.</param>
		/// <param name="cabinet">The cabinet to save.</param>
		public Result SaveCabinet(Guid sessionId, Cabinet cabinet)
		{
			if (cabinet == null)
				throw new EvroNoException(ErrorMessages.InvalidArguments);

			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
				throw new EvroNoException(ErrorMessages.NotAuthorized);

			if (!cabinet.IsValid)
				return new Result(cabinet.Error);

			if (!_fileManager.FolderExists(cabinet.RootPath))
				return new Result(ErrorMessages.InvalidRootPath);

			// The caller's own id is excluded, so saving an existing cabinet under its current
			// name or path does not count as a duplicate.
			bool existsName = _dataStore.Cabinets.GetAll().Any(c => c.CabinetName == cabinet.CabinetName && c.CabinetId != cabinet.CabinetId);
			if (existsName)
				throw new EvroNoException(ErrorMessages.DuplicateCabinetName);

			bool existsPath = _dataStore.Cabinets.GetAll().Any(c => c.RootPath == cabinet.RootPath && c.CabinetId != cabinet.CabinetId);
			if (existsPath)
				throw new EvroNoException(ErrorMessages.DuplicateRootPath);

			// No stored cabinet with this id means an insert, which is the only path checked
			// against the license; otherwise the stored entity is updated field by field from the
			// argument.
			Cabinet cab = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(cabinet.CabinetId));
			bool rootPathChanged = cab != null && cab.RootPath != cabinet.RootPath;
			if (cab == null)
			{
				if (!License.AllowMultipleCabinets)
				{
					// The sample cabinet is not counted against the license, so without the
					// multiple-cabinet right one real cabinet may exist next to it and a second is
					// refused.
					int count = _dataStore.Cabinets.GetAll().Where(c => c.CabinetId != Constants.SampleCabinetId).Count();
					if (count >= 1)
						throw new EvroNoException(ErrorMessages.MaximumCabinetsReached);
				}

				_dataStore.Cabinets.Add(cabinet);
			}
			else
			{
				cab.CabinetName = cabinet.CabinetName;
				cab.ConditionOperatorEnum = cabinet.ConditionOperatorEnum;
				cab.ConditionValueA = cabinet.ConditionValueA;
				cab.ConditionValueB = cabinet.ConditionValueB;
				cab.CanSearch = cabinet.CanSearch;
				// The sample cabinet never accepts new documents, whatever the caller sends, and
				// an unset CanAddDocuments on any other cabinet is stored as false.
				cab.CanAddDocuments = cabinet.CabinetId == Constants.SampleCabinetId ? false : cabinet.CanAddDocuments ?? false;
				cab.MaximumSize = cabinet.MaximumSize;
				cab.RootPath = cabinet.RootPath;
				cab.SubPathPattern = cabinet.SubPathPattern;
			}

			// A new cabinet, or one moved to another root path, needs its root, index and documents
			// folders and an empty index before any document arrives; CreateDirectory does nothing
			// for folders that already exist.
			if (cab == null || rootPathChanged)
			{
				// insure that all paths exist
				string rootPath = cabinet.RootPath;
				string indexPath = Path.Combine(cabinet.RootPath, Constants.IndexFolder);
				string documentsPath = Path.Combine(cabinet.RootPath, Constants.DocumentsFolder);

				Directory.CreateDirectory(rootPath);
				Directory.CreateDirectory(indexPath);
				Directory.CreateDirectory(documentsPath);

				_indexManager.CreateIndex(indexPath);
			}

			// Every other session is flagged so it knows to refetch the cabinet list; the calling
			// session is left out. The flags are set before SaveChanges so they go out in the same
			// save.
			var sessions = _dataStore.Sessions.GetAll().Where(s => s.SessionId != sessionId);
			foreach (var session in sessions)
				session.DataSetChangesEnum |= DataSets.Cabinets;

			_dataStore.Cabinets.SaveChanges();

			// The size count runs only for a newly added cabinet, and only after SaveChanges, so
			// the task can find the stored cabinet.
			if (cab == null)
			{
				var task = new Task { TaskTypeEnum = TaskTypes.CountCabinetSize, ObjectId = cabinet.CabinetId };
				TaskStart(sessionId, task);
			}

			return new Result();

		}

		#endregion

		#region GetCabinet

		/// <summary>
		/// Retrieves a cabinet by id.
		/// </summary>
		/// <param name="sessionId">The id of the session.</param>
		/// <param name="cabinetId">The id of the cabinet.</param>
		public Result<Cabinet> GetCabinet(Guid sessionId, Guid cabinetId)
		{
			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			Cabinet cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(cabinetId));
			if (cabinet == null)
				throw new EvroNoException(ErrorMessages.CabinetNotFound);

			return new Result<Cabinet>(cabinet);
		}

		#endregion

		#region DeleteCabinet

		/// <summary>
		/// Deletes a cabinet.
		/// </summary>
		/// <param name="sessionId">The id of the session calling this method.</param>
		/// <param name="cabinetId">The id of the cabinet to delete.</param>
		public Result DeleteCabinet(Guid sessionId, Guid cabinetId)
		{
			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
				throw new EvroNoException(ErrorMessages.NotAuthorized);

			Cabinet cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(cabinetId));
			if (cabinet == null)
			{
				throw new EvroNoException(ErrorMessages.CabinetNotFound);
			}

			// cabinet may not have any documents
			int documentCount = _dataStore.Documents.GetAll(new DocumentByCabinetIdQuery(cabinetId)).Count();
			if (documentCount > 0)
			{
				throw new EvroNoException(ErrorMessages.CantDeletePopulatedCabinet);
			}

			_dataStore.Cabinets.Delete(cabinet);

			// Other sessions are flagged as in SaveCabinet, before the delete is saved.
			var sessions = _dataStore.Sessions.GetAll().Where(s => s.SessionId != sessionId);
			foreach (var session in sessions)
				session.DataSetChangesEnum |= DataSets.Cabinets;

			_dataStore.Cabinets.SaveChanges();

			return new Result();
		}

		#endregion
		#endregion

		#region Cabinet Statistics

		/// <summary>
		/// Gets the current statistics for the specified cabinet.
		/// </summary>
		/// <param name="sessionId">The id of the session.</param>
		/// <param name="cabinetId">The id of the cabinet.</param>
		public Result<CabinetStatistic> GetCabinetStatistics(Guid sessionId, Guid cabinetId)
		{
			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
				throw new EvroNoException(ErrorMessages.NotAuthorized);

			Cabinet cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(cabinetId));
			if (cabinet == null)
				throw new EvroNoException(ErrorMessages.CabinetNotFound);

			CabinetStatistic statistic = GetStatistics(cabinet);

			return new Result<CabinetStatistic>(statistic);

		}

		/// <summary>
		/// Builds a fresh statistic from the stored documents and free disk space; nothing is saved
		/// here.
		/// </summary>
		CabinetStatistic GetStatistics(Cabinet cabinet)
		{

			// DateCalculated uses local time, which is the clock the snapshot date range is
			// compared against.
			CabinetStatistic statistic = new CabinetStatistic
			{
				DocumentCount = _dataStore.Documents.GetAll(new DocumentByCabinetIdQuery(cabinet.CabinetId)).Count(),
				CabinetId = cabinet.CabinetId,
				DateCalculated = DateTime.Now,
				MaximumSize = cabinet.MaximumSize,
				CurrentSize = _dataStore.Documents.GetAll(new DocumentByCabinetIdQuery(cabinet.CabinetId)).Sum(document => document.Size),
				PhysicalSpaceRemaining = _fileManager.GetFreeSpace(cabinet.RootPath)
			};

			double currentSize = statistic.CurrentSize;
			double maximumSize = statistic.MaximumSize;

			// Both sizes are cast to double first to avoid integer division; for example 250 of
			// 1000 gives 25.
			statistic.PercentageFull = (int)Math.Round(((currentSize / maximumSize) * 100));

			return statistic;
		}

		/// <summary>
		/// Take a statistical snapshot of the specified cabinet.
		/// </summary>
		/// <param name="sessionId">The id of the session.</param>
		/// <param name="cabinetId">The id of the cabinet.</param>
		public Result TakeCabinetStatisticalSnapshot(Guid sessionId, Guid cabinetId)
		{
			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
				throw new EvroNoException(ErrorMessages.NotAuthorized);

			Cabinet cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(cabinetId));
			if (cabinet == null)
				throw new EvroNoException(ErrorMessages.CabinetNotFound);

			CabinetStatistic statistic = GetStatistics(cabinet);
			_dataStore.CabinetStatistics.Add(statistic);
			_dataStore.CabinetStatistics.SaveChanges();

			return new Result();

		}

		/// <summary>
		/// Gets the stored statistical snapshots for that were taken at dates after the specified start date, and before the specified end date
		/// </summary>
		/// <param name="sessionId">The id of the session.</param>
		/// <param name="cabinetId">The id of the cabinet.  If Guid.Empty, all cabients will be returned.</param>
		/// <param name="startDate">The start (inclusive) of the date range.</param>
		/// <param name="endDate">The end (inclusive) of the date range.</param>
		public Result<List<CabinetStatistic>> GetCabinetStatisticalSnapshots(Guid sessionId, Guid cabinetId, DateTime startDate, DateTime endDate)
		{
			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
				throw new EvroNoException(ErrorMessages.NotAuthorized);

			// The start must not fall before the system minimum and the end must not come before
			// the start; an equal start and end is allowed.
			if (startDate < Constants.MinimumSystemDate)
				throw new EvroNoException(ErrorMessages.InvalidStartDate);

			if (endDate < startDate)
				throw new EvroNoException(ErrorMessages.InvalidEndDate);

			List<CabinetStatistic> snapshots;

			// Guid.Empty returns snapshots for all cabinets; both ends of the date range are
			// inclusive.
			if (cabinetId == Guid.Empty)
			{
				snapshots = _dataStore.CabinetStatistics.GetAll().Where(snapshot => snapshot.DateCalculated >= startDate && snapshot.DateCalculated <= endDate).ToList();
			}
			else
			{
				snapshots = _dataStore.CabinetStatistics.GetAll().Where(snapshot => snapshot.CabinetId == cabinetId && snapshot.DateCalculated >= startDate && snapshot.DateCalculated <= endDate).ToList();
			}

			return new Result<List<CabinetStatistic>>(snapshots);


		}

		#endregion
		#region RebuildIndex

		/// <summary>
		/// Rebuilds the index for the specified cabinet.
		/// </summary>
		/// <param name="cabinetId">The id of the cabinet to rebuild.</param>
		/// <returns>The count of documents in the index after rebuilding.</returns>
		public Result<int> RebuildIndex(Guid cabinetId)
		{
			Cabinet cabinet = _dataStore.Cabinets.GetOne(new CabinetByIdQuery(cabinetId));
			if (cabinet == null)
				throw new EvroNoException(ErrorMessages.CabinetNotFound);

			string indexPath = Path.Combine(cabinet.RootPath, Constants.IndexFolder);

			if (_logger != null)
				_logger.Log("Rebuilding index (" + indexPath + ")...");

			// The old index is removed first and rebuilt from the data store, so searches see an
			// empty or partial index until the insert finishes.
			_indexManager.DeleteIndex(indexPath);

			var docs = _dataStore.Documents.GetAll().Where(d => d.CabinetId == cabinetId);

			// All metadata fields are passed, not only those used by this cabinet.
			var fields = _dataStore.MetadataFields.GetAll().ToArray();

			_indexManager.InsertDocuments(indexPath, docs, fields);

			// The returned count comes from the data store query, not from the index.
			int documentCount = docs.Count();

			// Optimizing runs after every document is inserted.
			_indexManager.OptimizeIndex(indexPath);

			if (_logger != null)
				_logger.Log("Index successfully rebuilt");

			return new Result<int>(documentCount);
		}

		#endregion
		#region Server

		#region Server Configuration

		/// <summary>
		/// Gets the server configuration.
		/// </summary>
		/// <param name="sessionId">The id of the session calling this method.</param>
		public Result<ServerConfiguration> GetServerConfiguration(Guid sessionId)
		{
			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
				throw new EvroNoException(ErrorMessages.NotAuthorized);

			// Reloaded on every read so changes made on disk since startup are returned.
			ReloadConfiguration(); 
			return new Result<ServerConfiguration>(_serverConfiguration);

		}
		#endregion

		#region SetServerConfiguration

		/// <summary>
		/// Sets the server configuration.
		/// </summary>
		/// <param name="sessionId">The id of the session calling this method.</param>
		/// <param name="config">The configuration.</param>
		public Result SetServerConfiguration(Guid sessionId, ServerConfiguration config)
		{
			if (config == null)
				throw new EvroNoException(ErrorMessages.InvalidArguments);

			// The configuration is validated before the session so a bad argument fails without a
			// session lookup.
			if (!config.IsValid)
				throw new EvroNoException(config.Error);

			if (ValidateSession(sessionId) == null)
				throw new EvroNoException(ErrorMessages.SessionTerminated);

			if (!AuthorizeSession(sessionId, Group.AdministratorsGroup))
				throw new EvroNoException(ErrorMessages.NotAuthorized);

			// The temp folder must already exist; it is not created here.
			if (!_fileManager.FolderExists(config.TempFolder))
				throw new EvroNoException(ErrorMessages.InvalidTempFolder);

			// Saving and swapping the in-memory copy share the reload lock, so a concurrent reload
			// cannot put back the old file between the two.
			lock (_serverLock)
			{
				// The in-memory configuration changes only after the disk save succeeds.
				if (!_fileManager.SaveServer(config))
					throw new EvroNoException(ErrorMessages.DiskOperationFailed);
	
				_serverConfiguration = config;
			}

			return new Result();

		}



		#endregion
		#region Server License

		public ILicense License
		{
			get
			{
				// Configuration is reloaded on every read, and a new License is built each time,
				// so callers always get a fresh check.
				ReloadConfiguration();
				return new License(_logger, true);
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
