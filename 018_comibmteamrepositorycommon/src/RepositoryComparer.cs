namespace com.ibm.team.repository.common {
    using System.Collections.Generic;
    using com.ibm.team.repository.common.util;

    /// <summary>
    /// Two handles stand for the same repository when their repository URIs are the same, a
    /// trailing separator and the case aside.
    /// </summary>
    public class RepositoryComparer : IEqualityComparer<ITeamRepository> {
        public bool Equals(ITeamRepository x, ITeamRepository y) {
            if (ReferenceEquals(x, y)) {
                return true;
            }
            if (x == null || y == null || x.ConnectionInfo == null || y.ConnectionInfo == null) {
                return false;
            }
            return RepositoryURIUtil.SameRepositoryURI(x.ConnectionInfo.RepositoryURI, y.ConnectionInfo.RepositoryURI);
        }

        public int GetHashCode(ITeamRepository repository) {
            string uri = repository == null || repository.ConnectionInfo == null ? null : repository.ConnectionInfo.RepositoryURI;
            return uri == null ? 0 : RepositoryURIUtil.WithSeparator(uri).ToLowerInvariant().GetHashCode();
        }
    }
}
