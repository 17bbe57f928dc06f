using System;
using System.Linq.Expressions;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data
{
    /// <summary>
    /// A query over a repository: the predicate its objects are chosen by.
    /// </summary>
    /// <typeparam name="T">The type of the objects queried.</typeparam>
    public abstract class QueryBase<T> where T : BusinessObject
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="QueryBase&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="predicate">The predicate.</param>
        protected QueryBase(Expression<Func<T, bool>> predicate)
        {
            Predicate = predicate;
        }

        /// <summary>
        /// Gets the predicate the objects are chosen by.
        /// </summary>
        /// <value>The predicate.</value>
        public Expression<Func<T, bool>> Predicate { get; private set; }
    }
}
