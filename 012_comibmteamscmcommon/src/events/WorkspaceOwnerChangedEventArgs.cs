/*
 * Event data for a workspace whose owner changed, with the contributor that owned it before.
 */
using System;
using com.ibm.team.process.common;

namespace com.ibm.team.scm.common.events
{
    public class WorkspaceOwnerChangedEventArgs : EventArgs
    {
        public readonly WorkspaceWorkingCopy workspace;
        public readonly ContributorWorkingCopy oldContributor;

        public WorkspaceOwnerChangedEventArgs(WorkspaceWorkingCopy workspace, ContributorWorkingCopy oldContributor)
        {
            this.workspace = workspace;
            this.oldContributor = oldContributor;
        }
    }
}
