/*
 * Passes the repository URL through AssertNotNullOrEmpty with its message before storing it, then
 * returns it unchanged from the overridden RepositoryURL.
 */
namespace com.ibm.team.repository.common.wrapper {
    using System;
    using com.ibm.team.foundation.core.wrappers;

    public class RepositoryWrapper : Wrapper {

        public RepositoryWrapper(String repoURL) {
            AssertNotNullOrEmpty("Repository URL cannot be null or empty", repoURL);
            this.repoURL = repoURL;
        }

        public override string RepositoryURL {
            get { return repoURL; }
        }

        private readonly String repoURL;
    }
}
