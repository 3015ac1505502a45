using System.Collections.Generic;
using com.ibm.team.repository.common;

namespace com.ibm.team.process.common
{
    /// <summary>
    /// Two working copies stand for the same project area when they are of the same repository
    /// and carry the same item id.
    /// </summary>
    public class ProjectAreaComparer : IEqualityComparer<ProjectAreaWorkingCopy>
    {
        public bool Equals(ProjectAreaWorkingCopy x, ProjectAreaWorkingCopy y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null || x.DTO == null || y.DTO == null)
            {
                return false;
            }
            return x.DTO.ItemId == y.DTO.ItemId && new RepositoryComparer().Equals(x.Parent, y.Parent);
        }

        public int GetHashCode(ProjectAreaWorkingCopy projectArea)
        {
            return projectArea == null || projectArea.DTO == null || projectArea.DTO.ItemId == null ? 0 : projectArea.DTO.ItemId.GetHashCode();
        }
    }
}
