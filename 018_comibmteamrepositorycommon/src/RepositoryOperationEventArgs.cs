namespace com.ibm.team.repository.common {
    using System;

    /// <summary>
    /// Names the repository that a lifecycle event of ITeamRepositoryEventMediator is about.
    /// </summary>
    public class RepositoryOperationEventArgs : EventArgs {
        public readonly ITeamRepository repository;

        public RepositoryOperationEventArgs(ITeamRepository repository) {
            this.repository = repository;
        }
    }

    /// <summary>
    /// A repository whose server now answers under another URI: the URI the connection used and
    /// the one the server gave.
    /// </summary>
    public class ServerRenamedEventArgs : RepositoryOperationEventArgs {
        public readonly string oldRepositoryURI;
        public readonly string newRepositoryURI;

        public ServerRenamedEventArgs(ITeamRepository repository, string oldRepositoryURI, string newRepositoryURI)
            : base(repository) {
            this.oldRepositoryURI = oldRepositoryURI;
            this.newRepositoryURI = newRepositoryURI;
        }
    }
}
