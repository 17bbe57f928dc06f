using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// This interface provides definitons for simple repostories
    /// of business objects.
    /// </summary>
    public interface IRepository<T> where T : BusinessObject
    {
        /// <summary>
        /// Gets all objects in the repository as a queryable
        /// list.
        /// </summary>
        /// <returns>An IQueryable object</returns>
        IQueryable<T> GetAll();

        /// <summary>
        /// Gets all objects in the repository as a queryable
        /// list and if necessary eager loads them.
        /// </summary>
        /// <returns>An IQueryable object</returns>
        IQueryable<T> GetAll(string queryPath);

        /// <summary>
        /// Gets all objects in the repository as a queryable
        /// list and if necessary eager loads them.
        /// </summary>
        /// <returns>An IQueryable object</returns>
        IQueryable<T> GetAll(string queryPath1, string queryPath2);

        /// <summary>
        /// Gets objects based on the query and a list of eager fetch items.
        /// </summary>
        IQueryable<T> GetAll(QueryBase<T> query);

        /// <summary>
        /// Gets an object based on the specified query.
        /// </summary>
        /// <param name="query">The query.</param>
        /// <returns>The object, or <c>null</c> if it cannot be found.</returns>
        T GetOne(QueryBase<T> query);

        /// <summary>
        /// Loads the property.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="selector">The selector.</param>
        void LoadProperty(T entity, Expression<System.Func<T, object>> selector);

        /// <summary>
        /// Creates a new object of the specified type
        /// </summary>
        /// <returns>A new object</returns>
        T CreateObject();

        /// <summary>
        /// Adds an entity to the data store
        /// </summary>
        /// <param name="entity">The entity to add.</param>
        void Add(T entity);

        /// <summary>
        /// Saves any changes to the data store.
        /// </summary>
        int SaveChanges();

        /// <summary>
        /// Deletes the specified entity.
        /// </summary>
        /// <param name="entity">The entity to delete.</param>
        void Delete(T entity);
    }
}
