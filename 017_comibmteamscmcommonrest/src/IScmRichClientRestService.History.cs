using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.dtos;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.scm.common.rest
{
    /// <summary>
    /// The history calls of the SCM rich client service: change sets, the change sets that
    /// changed an item, and the states of an item inside one change set.
    /// </summary>
    public partial interface IScmRichClientRestService
    {
        ScmChangeSetList getChangeSets(ParmsGetChangeSets parms, IProgressMonitor monitor);

        /// <summary>
        /// The change sets that changed the versionable in the workspace, newest first.
        /// </summary>
        ScmItemHistory getItemHistory(String workspaceItemId, String componentItemId, String versionableItemId, IProgressMonitor monitor);

        ScmIntermediateHistory getIntermediateHistory(ParmsGetIntermediateHistory parms, IProgressMonitor monitor);
    }

    /// <summary>
    /// The change sets with the ids, with or without their OSLC links, reasons and changes.
    /// </summary>
    public class ParmsGetChangeSets : IParameterWrapper
    {
        public string[] changeSetItemIds;
        public bool includeOslcLinks;
        public bool includeReasons;
        public bool excludeChanges;
    }
}
