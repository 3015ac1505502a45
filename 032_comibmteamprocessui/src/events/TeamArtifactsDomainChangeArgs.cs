/*
 * Event data that pairs a domain name with tree items; the items reference is readonly, but the
 * name stays writable.
 */
using System;

using com.ibm.team.foundation.ui;

namespace com.ibm.team.process.ui.events
{
	public class TeamArtifactsDomainChangeArgs : EventArgs
	{
		public readonly TreeItems items;
		public string domainName;

		public TeamArtifactsDomainChangeArgs(string domainName, TreeItems items)
		{
			this.domainName = domainName;
			this.items = items;
		}

	}
}
