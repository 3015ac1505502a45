/*
 * Event data for sharing or disconnecting folders in a sandbox. It copies the affected folder list
 * into its own list.
 */
using System;
using com.ibm.team.repository.common;
using System.Collections.Generic;
using com.ibm.team.process.common;
namespace com.ibm.team.scm.common.events
{
	public class ShareDisconnectFolderEventArgs : EventArgs
	{
        public readonly List<string> affectedFolders = new List<string>();
        public string sandbox;
        public ShareDisconnectFolderEventArgs(string sandbox, List<string> affectedFolders)
		{
            this.sandbox = sandbox;
            this.affectedFolders.AddRange(affectedFolders);
		}
	}
}
