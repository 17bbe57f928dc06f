using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the user whose login id is an account name.
    /// </summary>
    public class UserByAccountQuery : QueryBase<User>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserByAccountQuery"/> class.
        /// </summary>
        public UserByAccountQuery(string userAccount)
            : base(u => u.LoginId == userAccount)
        {
        }
    }
}
