/*
 * Event data naming the explored sandbox working copy plus a progress monitor for handlers; the
 * sandbox is readonly once constructed, while the monitor field stays assignable.
 */
using System;
using com.ibm.team.filesystem.common;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.events {
	public class SandboxExploredEventArgs : EventArgs {
		public readonly SandboxWorkingCopy sandbox;
		public IProgressMonitor monitor;

		/// <summary>
		/// Initializes a new <code>SandboxExploredEventArgs</code> instance. 
		/// </summary>
		public SandboxExploredEventArgs(SandboxWorkingCopy sandbox, IProgressMonitor monitor) {
			this.sandbox = sandbox;
			this.monitor = monitor;
		}
	}
}
