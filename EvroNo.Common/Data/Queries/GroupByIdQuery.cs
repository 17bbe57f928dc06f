using System;
using EvroNo.Common.Model;

namespace EvroNo.Common.Data.Queries
{
    /// <summary>
    /// Chooses the group with an id.
    /// </summary>
    public class GroupByIdQuery : QueryBase<Group>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GroupByIdQuery"/> class.
        /// </summary>
        public GroupByIdQuery(Guid groupId)
            : base(g => g.GroupId == groupId)
        {
        }
    }
}
