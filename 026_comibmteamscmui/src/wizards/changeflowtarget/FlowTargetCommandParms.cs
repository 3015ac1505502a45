/*
 * Holds the arguments of a flow target search and of saving a chosen target. Each constructor sets
 * every property once, and the private setters keep the values fixed for the command that reads
 * them.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.common;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.ui.wizards.changeflowtarget
{
    /// <summary>
    /// What the change flow target view model's search command takes.
    /// </summary>
    public class ParmsChangeFlowTarget
    {
        /// <summary>
        /// Values are stored exactly as passed, with no checks, so null or empty search text
        /// reaches the search command unchanged.
        /// </summary>
        public ParmsChangeFlowTarget(string searchCriteria, SelectionType radioSelectionType, IProgressMonitor monitor)
        {
            SearchCriteria = searchCriteria;
            RadioSelectionType = radioSelectionType;
            Monitor = monitor;
        }

        public string SearchCriteria { get; private set; }

        public SelectionType RadioSelectionType { get; private set; }

        public IProgressMonitor Monitor { get; private set; }
    }

    /// <summary>
    /// What the change flow target view model's save command takes.
    /// </summary>
    public class ParmsSaveFlowTarget
    {
        /// <summary>
        /// Nothing is checked here either, so a null selection or monitor reaches the save command
        /// as it was passed.
        /// </summary>
        public ParmsSaveFlowTarget(BasicWorkspaceDetails selection, bool isSetAsDefault, bool isCachedWorkspace, IProgressMonitor monitor)
        {
            Selection = selection;
            IsSetAsDefault = isSetAsDefault;
            IsCachedWorkspace = isCachedWorkspace;
            Monitor = monitor;
        }

        public BasicWorkspaceDetails Selection { get; private set; }

        public bool IsSetAsDefault { get; private set; }

        public bool IsCachedWorkspace { get; private set; }

        public IProgressMonitor Monitor { get; private set; }
    }
}
