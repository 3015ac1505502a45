using System;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.filesystem.changesummary.view
{
    /// <summary>
    /// Raised when the change summary of the change sets has been computed: Status is true when
    /// it is shown, null when there is nothing to show, false when it failed or was cancelled.
    /// </summary>
    internal class ConsolidatedChangesComputationCompleteArgs : EventArgs
    {
        public ConsolidatedChangesComputationCompleteArgs(ChangeSetWrapper[] changeSets, bool? status)
        {
            ChangeSets = changeSets;
            Status = status;
        }

        public ChangeSetWrapper[] ChangeSets { get; private set; }

        public bool? Status { get; private set; }
    }
}
