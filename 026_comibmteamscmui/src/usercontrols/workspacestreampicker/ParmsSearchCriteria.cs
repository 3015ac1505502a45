/*
 * Carries the inputs of one search as settable properties: the text, the chosen selection type,
 * the repository and a progress monitor.
 */
using com.ibm.team.repository.common;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.scm.ui.usercontrols.workspacestreampicker
{
    public class ParmsSearchCriteria
    {
        public string SearchString { get; set; }
        public SelectionType RadioSelectionType { get; set; }
        public IProgressMonitor Monitor { get; set; }
        public ITeamRepository Repository { get; set; }

        /// <summary>
        /// Stores the arguments as given, with no null checks.
        /// </summary>
        public ParmsSearchCriteria(string searchCriteria, SelectionType type, 
            ITeamRepository repository, IProgressMonitor monitor)
        {
            this.Repository = repository;
            this.SearchString = searchCriteria;
            this.RadioSelectionType = type;
            this.Monitor = monitor;
        }
    }
}
