using System;
using System.Linq;
using System.Linq.Expressions;
using EvroNo.Common;
using EvroNo.Common.Data;
using EvroNo.Common.Model;

namespace EvroNo.Data.EF
{
    /// <summary>
    /// The repository of one model class: reads and changes go to the unit of work of the calling
    /// thread's context, so that SaveChanges on any repository saves them all.
    /// </summary>
    /// <typeparam name="T">The model class.</typeparam>
    public class Repository<T> : IRepository<T> where T : BusinessObject, new()
    {
        private readonly DataStore _dataStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="Repository&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="dataStore">The data store whose context it works in.</param>
        public Repository(DataStore dataStore)
        {
            _dataStore = dataStore;
        }

        /// <summary>
        /// Gets the unit of work of the calling thread's context.
        /// </summary>
        internal UnitOfWork Context
        {
            get { return _dataStore.Context; }
        }

        /// <summary>
        /// Gets the stored objects, as they are now: deleting some while going through them is
        /// fine, and objects added are seen only once saved.
        /// </summary>
        /// <returns>An IQueryable object</returns>
        public IQueryable<T> GetAll()
        {
            return Context.Entities<T>().AsQueryable();
        }

        /// <summary>
        /// Gets the stored objects with the navigation property path filled.
        /// </summary>
        /// <param name="queryPath">The path, e.g. "Metadata".</param>
        /// <returns>An IQueryable object</returns>
        public IQueryable<T> GetAll(string queryPath)
        {
            Context.Include(typeof(T), queryPath);
            return GetAll();
        }

        /// <summary>
        /// Gets the stored objects with both navigation property paths filled.
        /// </summary>
        /// <param name="queryPath1">The first path.</param>
        /// <param name="queryPath2">The second path.</param>
        /// <returns>An IQueryable object</returns>
        public IQueryable<T> GetAll(string queryPath1, string queryPath2)
        {
            Context.Include(typeof(T), queryPath1);
            Context.Include(typeof(T), queryPath2);
            return GetAll();
        }

        /// <summary>
        /// Gets the stored objects the query's predicate chooses.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>An IQueryable object</returns>
        public IQueryable<T> GetAll(QueryBase<T> query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            return Context.Entities<T>().Where(query.Predicate.Compile()).ToList().AsQueryable();
        }

        /// <summary>
        /// Gets the first stored object the query's predicate chooses.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>The object, or <c>null</c> if it cannot be found.</returns>
        public T GetOne(QueryBase<T> query)
        {
            if (query == null)
                throw new ArgumentNullException("query");
            return Context.Entities<T>().FirstOrDefault(query.Predicate.Compile());
        }

        /// <summary>
        /// Fills the navigation property the selector names, e.g. d => d.Metadata.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="selector">The selector.</param>
        public void LoadProperty(T entity, Expression<Func<T, object>> selector)
        {
            if (entity == null)
                throw new ArgumentNullException("entity");
            if (selector == null)
                throw new ArgumentNullException("selector");

            var body = selector.Body is UnaryExpression ? ((UnaryExpression) selector.Body).Operand : selector.Body;
            var member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The selector must name a property, e.g. d => d.Metadata.", "selector");
            Context.Include(typeof(T), member.Member.Name);
        }

        /// <summary>
        /// Creates a new object, not yet added.
        /// </summary>
        /// <returns>A new object</returns>
        public T CreateObject()
        {
            return new T();
        }

        /// <summary>
        /// Adds an object, to be inserted by the next SaveChanges.
        /// </summary>
        /// <param name="entity">The entity to add.</param>
        public void Add(T entity)
        {
            Context.Add(entity);
        }

        /// <summary>
        /// Saves every change of the context, whichever repository it was made through.
        /// </summary>
        /// <returns>The number of rows written.</returns>
        public int SaveChanges()
        {
            return Context.SaveChanges();
        }

        /// <summary>
        /// Deletes an object, at the next SaveChanges.
        /// </summary>
        /// <param name="entity">The entity to delete.</param>
        public void Delete(T entity)
        {
            Context.Delete(entity);
        }
    }

    /// <summary>
    /// The cabinets repository.
    /// </summary>
    public class CabinetRepository : Repository<Cabinet>, ICabinetRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CabinetRepository"/> class.
        /// </summary>
        public CabinetRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The cabinet statistics repository.
    /// </summary>
    public class CabinetStatisticRepository : Repository<CabinetStatistic>, ICabinetStatisticRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CabinetStatisticRepository"/> class.
        /// </summary>
        public CabinetStatisticRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The documents repository.
    /// </summary>
    public class DocumentRepository : Repository<Document>, IDocumentRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentRepository"/> class.
        /// </summary>
        public DocumentRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The document metadata repository.
    /// </summary>
    public class DocumentMetadataRepository : Repository<DocumentMetadata>, IDocumentMetadataRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentMetadataRepository"/> class.
        /// </summary>
        public DocumentMetadataRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The document permissions repository.
    /// </summary>
    public class DocumentPermissionRepository : Repository<DocumentPermission>, IDocumentPermissionRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentPermissionRepository"/> class.
        /// </summary>
        public DocumentPermissionRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The groups repository.
    /// </summary>
    public class GroupRepository : Repository<Group>, IGroupRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupRepository"/> class.
        /// </summary>
        public GroupRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The metadata field choices repository.
    /// </summary>
    public class MetadataFieldChoiceRepository : Repository<MetadataFieldChoice>, IMetadataFieldChoiceRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataFieldChoiceRepository"/> class.
        /// </summary>
        public MetadataFieldChoiceRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The metadata fields repository.
    /// </summary>
    public class MetadataFieldRepository : Repository<MetadataField>, IMetadataFieldRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MetadataFieldRepository"/> class.
        /// </summary>
        public MetadataFieldRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The sequences repository.
    /// </summary>
    public class SequenceRepository : Repository<Sequence>, ISequenceRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SequenceRepository"/> class.
        /// </summary>
        public SequenceRepository(DataStore dataStore)
            : base(dataStore)
        {
        }

        /// <summary>
        /// Increments the system sequence in the database, in one transaction, and returns it.
        /// </summary>
        /// <returns>The next value to be used.</returns>
        public int GetNextSequenceNumber()
        {
            return Context.NextSequenceNumber(Constants.SystemSequenceId);
        }
    }

    /// <summary>
    /// The sessions repository.
    /// </summary>
    public class SessionRepository : Repository<Session>, ISessionRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionRepository"/> class.
        /// </summary>
        public SessionRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The users repository.
    /// </summary>
    public class UserRepository : Repository<User>, IUserRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserRepository"/> class.
        /// </summary>
        public UserRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }

    /// <summary>
    /// The tasks repository.
    /// </summary>
    public class TaskRepository : Repository<Task>, ITaskRepository
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TaskRepository"/> class.
        /// </summary>
        public TaskRepository(DataStore dataStore)
            : base(dataStore)
        {
        }
    }
}
