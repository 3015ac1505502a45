/*
 * Event data naming a workspace and the components an operation touched.
 */
using System;
using System.Collections.Generic;

namespace com.ibm.team.scm.common.events
{
	public class WorkspaceOperationEventArgs : EventArgs
	{
		public readonly WorkspaceWorkingCopy workspace;
		public readonly List<ComponentWorkingCopy> components = new List<ComponentWorkingCopy>();
		
		public WorkspaceOperationEventArgs(WorkspaceWorkingCopy workspace)
		{
			this.workspace = workspace;
		}

		public WorkspaceOperationEventArgs(WorkspaceWorkingCopy workspace, List<ComponentWorkingCopy> components)
		{
			this.workspace = workspace;
			if (components != null)
			{
				// A passed list is shared by reference; null leaves the empty default list.
				this.components = components;
			}
		}
	}
}
