using System;
using System.Collections.Generic;

using com.ibm.team.filesystem.common;
using com.ibm.team.foundation.core.operationrunner;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.events {
	/// <summary>
	/// A set of changes that may contain deep changes has occurred.
	/// </summary>
	public class RefreshFolderEventArgs : EventArgs {
		public readonly SandboxWorkingCopy sandbox;
		public IProgressMonitor monitor;
		/// <summary>
		/// Built from a copy of the passed list, so later changes to the caller's list do not show
		/// up here. A null list makes AddRange throw.
		/// </summary>
		public List<string> refreshedFolders = new List<string>();

		/// <summary>
		/// Initializes a new <code>RefreshFolderEventArgs</code> instance. 
		/// </summary>
		public RefreshFolderEventArgs(SandboxWorkingCopy sandbox, List<string> refreshedFolders, IProgressMonitor monitor) {
			this.sandbox = sandbox;
			this.refreshedFolders.AddRange(refreshedFolders);
			this.monitor = monitor;
		}
	}
}
