using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;

namespace com.ibm.team.repository.service
{
    /// <summary>
    /// Logs a client in to and out of the server of a repository.
    /// </summary>
    public interface IRepositoryRemoteService
    {
        /// <summary>
        /// Authenticates with the repository's connection info and reads the server's
        /// information; fails with a TeamRepositoryException.
        /// </summary>
        void Login(ITeamRepository repository, IProgressMonitor monitor);

        void Logout(ITeamRepository repository);
    }
}
