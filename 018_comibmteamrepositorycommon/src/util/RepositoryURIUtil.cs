namespace com.ibm.team.repository.common.util {
    using System;

    /// <summary>
    /// A repository URI is written with or without its trailing separator; these helpers treat
    /// both forms alike.
    /// </summary>
    public static class RepositoryURIUtil {
        /// <summary>
        /// The URI with one trailing '/', so that a relative service path can be appended.
        /// </summary>
        public static string WithSeparator(string repositoryURI) {
            return repositoryURI.EndsWith("/") ? repositoryURI : repositoryURI + "/";
        }

        public static bool SameRepositoryURI(string first, string second) {
            if (first == null || second == null) {
                return first == second;
            }
            return String.Equals(WithSeparator(first), WithSeparator(second), StringComparison.OrdinalIgnoreCase);
        }
    }
}
