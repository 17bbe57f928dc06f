using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the user with an id.
    /// </summary>
    public class UserByIdQuery : QueryBase<User>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserByIdQuery"/> class.
        /// </summary>
        public UserByIdQuery(Guid userId)
            : base(u => u.UserId == userId)
        {
        }
    }
}
