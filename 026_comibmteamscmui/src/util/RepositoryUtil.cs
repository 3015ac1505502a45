using System;
using System.Windows.Threading;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.util;
using com.ibm.team.scm.common;

namespace com.ibm.team.scm.ui.util
{
    public class RepositoryUtil
    {
        /// <summary>
        /// Utility to login to the repository.
        /// </summary>
        /// <param name="dispatcher">The dispatcher object that will be executing the request.</param>
        /// <param name="repositoryUrl">The url of the repository.</param>
        /// <returns>True if the login operation was successful.</returns>
        public static bool Login(Dispatcher dispatcher, string repositoryUrl)
        {
            // The login and its dialogs run on the dispatcher's thread.
            ITeamRepository repository = dispatcher.CheckAccess()
                ? RepositoryConnectionUtils.ValidateRepositoryConnection(null, repositoryUrl)
                : dispatcher.Invoke(new Func<ITeamRepository>(() => RepositoryConnectionUtils.ValidateRepositoryConnection(null, repositoryUrl)));
            if (repository == null)
            {
                //the operation has been cancelled
                return false;
            }

            return repository.State == TeamRepositoryState.STATE_LOGGED_IN;
        }
    }
}
