/*
 * Gathers pending flow-target edits: new default and current targets, targets to remove and scope
 * changes. The two lists are created once and exposed without setters; the changes flag is set by
 * callers.
 */
using System.Collections.Generic;
namespace com.ibm.team.scm.common.editors
{
	public class FlowTargetEditChanges
	{
        private List<FlowTargetWorkingCopy> flowTargetsToRemove = new List<FlowTargetWorkingCopy>();
        private List<FlowTargetWorkingCopy> flowTargetScopeChanges = new List<FlowTargetWorkingCopy>();

		public FlowTargetWorkingCopy NewDefaultFlowTarget { get; set; }
		public FlowTargetWorkingCopy NewCurrentFlowTarget { get; set; }
		public List<FlowTargetWorkingCopy> FlowTargetsToRemove { get { return flowTargetsToRemove; } }
        public List<FlowTargetWorkingCopy> FlowTargetScopeChanges { get { return flowTargetScopeChanges; } }
        public bool FlowTargetChangesPresent { get; set; }
	}
}
