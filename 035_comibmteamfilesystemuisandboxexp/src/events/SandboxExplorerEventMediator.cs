/*
 * Acts as one shared hub between the sandbox explorer's parts. Publishers call the On/Raise
 * methods, which build the matching event-args object and invoke whatever handlers are subscribed,
 * and do nothing when there are none. DefaultInstance creates the single instance lazily under a
 * lock, so every caller shares the same subscriber lists. Node expansion works differently from
 * the other events: it collects children from the subscribers through PendingChildrenComputer,
 * sorts them by name and returns them to the caller.
 */
using System;
using System.Collections.Generic;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.events;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.core.operationrunner;

using System.Windows.Controls;
using System.Windows;

namespace com.ibm.team.filesystem.ui.sandboxexplorer.events
{
	public class SandboxExplorerEventMediator
	{
        /// <summary>
        /// Null until DefaultInstance is first read; after that every caller gets this one object.
        /// </summary>
        private static SandboxExplorerEventMediator instance = null;
        /// <summary>
        /// Guards the lazy creation so that two threads reading DefaultInstance at once cannot
        /// build two mediators with separate subscriber lists.
        /// </summary>
        private static object lockInstance = new object();

        /// <summary>
        /// Private, so DefaultInstance is the only way to obtain a mediator.
        /// </summary>
        private SandboxExplorerEventMediator() {
        }

        public static SandboxExplorerEventMediator DefaultInstance
        {
            get
            {
                lock (lockInstance)
                {
                    if (instance == null)
                    {
                        instance = new SandboxExplorerEventMediator();
                    }
                }
                return instance;
            }
        }
		
//This event is triggered when a user expands a node in the Sandbox Explorer.
		public event PendingChildrenComputer.GetChildrenInBackground SandboxExplorerNodeExpanded;

		public List<TreeItem> RaiseSandboxNodeExpandedEvent(TreeItem parent, IProgressMonitor monitor)
		{
			if (SandboxExplorerNodeExpanded != null)
			{
				// Each handler is handed over individually through the invocation list, so the
				// children computer can deal with every subscriber on its own.
				Delegate[] targets = SandboxExplorerNodeExpanded.GetInvocationList();
				List<TreeItem> children = PendingChildrenComputer.RaiseChildrenComputation(targets, parent, monitor);
                // Sorted here so the tree shows children by name, whatever the order in which
                // subscribers produced them.
                TreeItem.SortByName(children);
                return children;
			}
			// With no subscribers an empty list is returned rather than null, so callers can
			// iterate it without a check.
			return new List<TreeItem>();
		}
		
//This event is triggered when a user selects a sandbox in  the Sandbox Explorer Dropdown menu.
		public event EventHandler<SandboxEventArgs> UserInitiatedExplore;

		public void OnUserInitiatedExplore(object sender, String sandbox)
		{
			if (UserInitiatedExplore != null)
			{
				// The raw sandbox string is wrapped in a new SandboxWorkingCopy, so subscribers
				// receive the same args type as SandboxPopulated.
				UserInitiatedExplore(sender, new SandboxEventArgs(new SandboxWorkingCopy(sandbox)));
			}
		}

		public event EventHandler<SandboxExploredEventArgs> ExploreSandbox;

        public void OnExploreSandbox(object sender, SandboxWorkingCopy sandbox, IProgressMonitor monitor)
        {
            if (ExploreSandbox != null)
            {
                // The caller's progress monitor travels in the args, so handlers report into the
                // caller's running operation.
                ExploreSandbox(sender, new SandboxExploredEventArgs(sandbox, monitor));
            }
        }

//This event is triggered when a sandbox is populated.
		public event EventHandler<SandboxEventArgs> SandboxPopulated;

		public void OnSandboxPopulated(object sender, SandboxWorkingCopy sandbox)
		{
			if (SandboxPopulated != null)
			{
				SandboxPopulated(sender, new SandboxEventArgs(sandbox));
			}
		}
 
//This event is triggered when folders are refreshed. 
		public event EventHandler<RefreshFolderEventArgs> RefreshFolders;
		
		public void OnRefreshFolders(object sender, SandboxWorkingCopy sandbox, List<String> refreshFolders, IProgressMonitor monitor)
		{
			if (RefreshFolders != null)
			{
				RefreshFolders(sender, new RefreshFolderEventArgs(sandbox, refreshFolders, monitor));
			}
		}
		
		public event EventHandler<JazzPropertiesEventArgs> JazzProperties;
		
		public void OnJazzProperties(object sender, IList<string> paths)
		{
			if (JazzProperties != null)
			{
				JazzProperties(sender, new JazzPropertiesEventArgs(paths));
			}
		}

//This event is triggered when a sandbox is removed and updates the Sandbox Explorer.
        public event EventHandler<EventArgs> RemoveCurrentSandbox;

        public void OnRemoveCurrentSandbox(object sender)
        {
            if (RemoveCurrentSandbox != null)
            {
                // This event carries no data, so a fresh empty EventArgs is sent.
                RemoveCurrentSandbox(sender, new EventArgs());
            }
        }
 
        //collapse all the nodes
        public event EventHandler CollapseAllNodes;

        public void RaiseCollapseAllNodesEvent(TreeView tree, EventArgs e)
        {
            if (CollapseAllNodes != null)
            {
                // The tree is passed as sender so handlers know which tree view to act on.
                CollapseAllNodes(tree, e);
            }
        }
	}
}
