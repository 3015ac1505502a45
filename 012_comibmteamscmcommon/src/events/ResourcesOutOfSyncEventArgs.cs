/*
 * Event data naming a sandbox and the resources in it that are out of sync.
 */
using System;
using com.ibm.team.repository.common;
using System.Collections.Generic;
namespace com.ibm.team.scm.common.events
{
    public sealed class ResourcesOutOfSyncEventArgs : EventArgs
	{
        public readonly string Sandbox;
        public readonly List<string> Resources;

        public ResourcesOutOfSyncEventArgs(string sandbox, IEnumerable<string> resources)
		{
            Sandbox = sandbox;
            Resources = new List<string>();
            // A null sequence gives an empty list; otherwise every item is copied into a new list.
            if (resources != null)
            {
                foreach (string s in resources)
                {
                    Resources.Add(s);
                }
            }
		}
	}
}
