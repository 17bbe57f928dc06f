using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the session with an id.
    /// </summary>
    public class SessionByIdQuery : QueryBase<Session>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SessionByIdQuery"/> class.
        /// </summary>
        public SessionByIdQuery(Guid sessionId)
            : base(s => s.SessionId == sessionId)
        {
        }
    }
}
