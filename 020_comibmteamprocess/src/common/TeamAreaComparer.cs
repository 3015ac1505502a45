using System.Collections.Generic;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.common
{
    /// <summary>
    /// Two working copies stand for the same team area when they are of the same repository
    /// and carry the same item id.
    /// </summary>
    public class TeamAreaComparer : IEqualityComparer<TeamAreaWorkingCopy>
    {
        public bool Equals(TeamAreaWorkingCopy x, TeamAreaWorkingCopy y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.ItemId == y.ItemId && new RepositoryComparer().Equals(x.Repository, y.Repository);
        }

        public int GetHashCode(TeamAreaWorkingCopy teamArea)
        {
            return teamArea == null || teamArea.ItemId == null ? 0 : teamArea.ItemId.GetHashCode();
        }
    }
}
