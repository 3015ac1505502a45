/*
 * An overload of ValidateRepositoryConnection that takes the progress viewer from the caller
 * instead of creating a progress dialog. It looks up the repository by URI and logs in only when
 * it is not logged in already.
 */
using com.ibm.team.foundation.core.operationrunner;
using System;

namespace com.ibm.team.process.ui.authentication
{
    public static partial class RepositoryConnectionUtils
    {
        /// <summary>
        /// ValidateRepositoryConnection showing the login's progress in the viewer.
        /// </summary>
        public static com.ibm.team.repository.common.ITeamRepository ValidateRepositoryConnection(System.Windows.DependencyObject parent, string repositoryURI,
            IProgressViewer viewer)
        {
            com.ibm.team.repository.common.ITeamRepository repository = com.ibm.team.repository.client.TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURI);
            if (repository != null && !IsRepoLoggedIn(repository))
            {
                Login(parent, repository, viewer);
            }
            // The state is read again because Login returns no result. The method returns null
            // unless the repository ended up logged in; an unknown URI also gives null, since
            // IsRepoLoggedIn treats null as not logged in.
            return IsRepoLoggedIn(repository) ? repository : null;
        }
    }
}
