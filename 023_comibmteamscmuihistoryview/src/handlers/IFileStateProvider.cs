/*
 * Abstraction that produces a file state string from a team repository, taking a progress monitor.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.common;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public interface IFileStateProvider
    {
        string GetFileState(ITeamRepository rep, IProgressMonitor monitor);
    }
}
