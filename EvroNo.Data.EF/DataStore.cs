using System;
using System.Configuration;
using System.Data.Common;
using System.Threading;
using EvroNo.Common.Data;

namespace EvroNo.Data.EF
{
    /// <summary>
    /// The data store over ADO.NET: the provider and connection string come from a connection
    /// string entry of the configuration, and the repositories work in the context (unit of work)
    /// that CreateContext starts on the calling thread and DestroyContext ends. Each thread has its
    /// own context, so a task's worker thread does not disturb the API call that started it.
    /// </summary>
    public abstract class DataStore : IDataStore
    {
        private readonly DbProviderFactory _factory;
        private readonly string _connectionString;
        private readonly ThreadLocal<UnitOfWork> _context = new ThreadLocal<UnitOfWork>();

        /// <summary>
        /// Initializes a new instance of the <see cref="DataStore"/> class.
        /// </summary>
        /// <param name="connectionStringName">The name of the connection string entry in the configuration.</param>
        protected DataStore(string connectionStringName)
        {
            var settings = ConfigurationManager.ConnectionStrings[connectionStringName];
            if (settings == null)
                throw new ConfigurationErrorsException(string.Format("The configuration has no connection string named \"{0}\".", connectionStringName));

            _factory = DbProviderFactories.GetFactory(settings.ProviderName);
            _connectionString = settings.ConnectionString;

            Cabinets = new CabinetRepository(this);
            CabinetStatistics = new CabinetStatisticRepository(this);
            Documents = new DocumentRepository(this);
            DocumentMetadata = new DocumentMetadataRepository(this);
            DocumentPermissions = new DocumentPermissionRepository(this);
            Groups = new GroupRepository(this);
            MetadataFieldChoices = new MetadataFieldChoiceRepository(this);
            MetadataFields = new MetadataFieldRepository(this);
            Sequences = new SequenceRepository(this);
            Sessions = new SessionRepository(this);
            Users = new UserRepository(this);
            Tasks = new TaskRepository(this);
        }

        /// <summary>
        /// Gets the provider factory named by the connection string entry.
        /// </summary>
        /// <returns>A provider factory to work with our database.</returns>
        public DbProviderFactory GetProviderFactory()
        {
            return _factory;
        }

        /// <summary>
        /// Gets the connection string of the connection string entry.
        /// </summary>
        /// <returns>The connection string</returns>
        public string GetConnectionString()
        {
            return _connectionString;
        }

        /// <summary>
        /// Gets the cabinets repository.
        /// </summary>
        public ICabinetRepository Cabinets { get; private set; }

        /// <summary>
        /// Gets the cabinet statistics repository.
        /// </summary>
        public ICabinetStatisticRepository CabinetStatistics { get; private set; }

        /// <summary>
        /// Gets the documents repository.
        /// </summary>
        public IDocumentRepository Documents { get; private set; }

        /// <summary>
        /// Gets the document metadata repository.
        /// </summary>
        public IDocumentMetadataRepository DocumentMetadata { get; private set; }

        /// <summary>
        /// Gets the document permissions repository.
        /// </summary>
        public IDocumentPermissionRepository DocumentPermissions { get; private set; }

        /// <summary>
        /// Gets the groups repository.
        /// </summary>
        public IGroupRepository Groups { get; private set; }

        /// <summary>
        /// Gets the metadata field choices repository.
        /// </summary>
        public IMetadataFieldChoiceRepository MetadataFieldChoices { get; private set; }

        /// <summary>
        /// Gets the metadata fields repository.
        /// </summary>
        public IMetadataFieldRepository MetadataFields { get; private set; }

        /// <summary>
        /// Gets the sequences repository.
        /// </summary>
        public ISequenceRepository Sequences { get; private set; }

        /// <summary>
        /// Gets the sessions repository.
        /// </summary>
        public ISessionRepository Sessions { get; private set; }

        /// <summary>
        /// Gets the users repository.
        /// </summary>
        public IUserRepository Users { get; private set; }

        /// <summary>
        /// Gets the tasks repository.
        /// </summary>
        public ITaskRepository Tasks { get; private set; }

        /// <summary>
        /// Starts a new unit of work on the calling thread, dropping any earlier one and what it tracked.
        /// </summary>
        public void CreateContext()
        {
            _context.Value = new UnitOfWork(this);
        }

        /// <summary>
        /// Ends the calling thread's unit of work; changes not saved are dropped.
        /// </summary>
        public void DestroyContext()
        {
            _context.Value = null;
        }

        /// <summary>
        /// Gets the calling thread's unit of work.
        /// </summary>
        internal UnitOfWork Context
        {
            get
            {
                var context = _context.Value;
                if (context == null)
                    throw new InvalidOperationException("There is no data context on this thread: call CreateContext first.");
                return context;
            }
        }

        /// <summary>
        /// Opens a new connection to the database.
        /// </summary>
        internal DbConnection OpenConnection()
        {
            var connection = _factory.CreateConnection();
            connection.ConnectionString = _connectionString;
            connection.Open();
            return connection;
        }
    }
}
