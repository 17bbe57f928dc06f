using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the user with a login id and password hash.
    /// </summary>
    public class UserByLoginIdAndPasswordHashQuery : QueryBase<User>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UserByLoginIdAndPasswordHashQuery"/> class.
        /// </summary>
        public UserByLoginIdAndPasswordHashQuery(string loginId, string loginPasswordHash)
            : base(u => u.LoginId == loginId && u.LoginPasswordHash == loginPasswordHash)
        {
        }
    }
}
