using System;

namespace com.ibm.team.repository.common.events
{
    /// <summary>
    /// A request to the repository that failed; the repository it was sent to.
    /// </summary>
    public class FailedRequestEventArgs : RepositoryOperationEventArgs
    {
        public FailedRequestEventArgs(ITeamRepository repository)
            : base(repository)
        {
        }
    }

    /// <summary>
    /// The process-wide mediator of transport errors: ScmLoginError tells that the source control
    /// side could not log in to a repository.
    /// </summary>
    public class TransportErrorEventMediator
    {
        private static readonly TransportErrorEventMediator instance = new TransportErrorEventMediator();

        public static TransportErrorEventMediator DefaultInstance
        {
            get { return instance; }
        }

        public event EventHandler<FailedRequestEventArgs> ScmLoginError;
    }
}
