/*
 * Shows a dialog for choosing a destination folder inside one sandbox directory. The tree starts
 * with a single root node for the sandbox, whose placeholder child makes it expandable. When a
 * node is expanded, PendingChildrenComputer calls PopulateInBackground to list its subfolders,
 * each again given a placeholder. Selecting a node stores its full path in DestinationFolder and
 * enables the action button, which starts disabled. The two-argument constructor chains to the
 * parameterless one, so the tree bindings exist before the root is added.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wpf;
using Microsoft.Win32;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.core.operationrunner;
using System.Collections.Generic;
using System.IO;
using com.ibm.team.filesystem.common.wrappers;


namespace com.ibm.team.filesystem.ui.sandboxexplorer.dialogs
{
	/// <summary>
	/// Interaction logic for MoveInSandboxDialog.xaml
	/// </summary>
	public partial class MoveInSandboxDialog : RTCDialog
	{
		/// <summary>
		/// Path of the sandbox directory shown as the tree root; set only by the two-argument
		/// constructor.
		/// </summary>
		private readonly string sandbox;
		/// <summary>
		/// Full path of the last selected folder; stays null until the user selects a node backed
		/// by a SandboxItemWrapper.
		/// </summary>
		public String DestinationFolder { get; set; }
        /// <summary>
        /// Bound as the DataContext, so adding the root here is what makes it appear in the tree.
        /// </summary>
        readonly WorkerThreadObservableCollection<SandboxTreeItem> rootItems;
        private readonly SandboxTreeItem root;

		public MoveInSandboxDialog()
		{
			InitializeComponent();

			rootItems = new WorkerThreadObservableCollection<SandboxTreeItem>();
			this.DataContext = rootItems;
			// Expansion is handled by one routed Expanded handler on the dialog instead of a
			// handler per tree item.
			PendingChildrenComputer childrenComputer = new PendingChildrenComputer(Dispatcher);
			childrenComputer.ChildrenProviders += PopulateInBackground;
			AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(childrenComputer.OnNodeExpanded));
			ButtonPanel.SetActionHandler(this);
			// Stays disabled until OnItemSelected runs, so the dialog cannot be confirmed without
			// a selection.
			ButtonPanel.EnableActionButton = false;
			ButtonPanel.EnableCancelButton = true;
		}

		public MoveInSandboxDialog(DependencyObject parent, String sandboxPath)
			: this()
		{
			WPFUtil.ParentToWin32Window(parent, this);
			this.sandbox = sandboxPath;
			DirectoryInfo directoryInfo = new DirectoryInfo(sandbox);
			SandboxItemWrapper wrapper =  new SandboxItemWrapper(directoryInfo);
			// The root's parent is null, and its display text is the full sandbox path rather than
			// a folder name.
			root = new SandboxTreeItem(sandbox, SandboxTreeItemType.FOLDER, null, wrapper);
			// The placeholder gives the root an expander before its real children are known;
			// expanding it triggers PopulateInBackground.
			root.Add(new UnresolvedChildrenPlaceholderItem(root));
            rootItems.Add(root);
		}

        /// <summary>
        /// Returns only subfolders of the expanded node, never files; a node whose handle is not a
        /// folder wrapper yields an empty list.
        /// </summary>
        private List<TreeItem> PopulateInBackground(TreeItem parent, IProgressMonitor monitor)
        {
            List<TreeItem> childrenResults = new List<TreeItem>();
            try
            {
                // Work is counted as 10 ticks: 2 at start, 6 after listing and 2 in the finally
                // block, so a successful listing reports all 10.
                monitor= ProgressMonitorUtil.BeginWork(monitor, SandboxExplorerResources.PENDING, 10);
                monitor.Worked(2);
                SandboxItemWrapper wrapper = parent.Handle as SandboxItemWrapper;
                if (wrapper != null)
                {
                    if (wrapper.IsFolder)
                    {
                        DirectoryInfo info = wrapper.Handle as DirectoryInfo;
                        if (info != null)
                        {
                            // Exceptions from reading the directory propagate to the caller after
                            // the finally block marks the monitor done.
                            DirectoryInfo[] children = info.GetDirectories();
                            foreach (DirectoryInfo child in children)
                            {
                                // hide the metadata folders
                                if (!child.Name.StartsWith(".jazz") && !child.Name.Equals(@".metadata"))
                                {
                                    SandboxItemWrapper childWrapper = new SandboxItemWrapper(child);
                                    SandboxTreeItem childInfo = new SandboxTreeItem(child.Name, SandboxTreeItemType.FOLDER, parent, childWrapper);
                                    // Each child gets its own placeholder, so every listed folder
                                    // shows an expander even if it has no subfolders.
                                    childInfo.Add(new UnresolvedChildrenPlaceholderItem(childInfo));
                                    childrenResults.Add(childInfo);
                                }
                            }

                            // Reached only for a readable folder; other paths report just the
                            // start and finally ticks.
                            monitor.Worked(6);

                        }
                    }


                }
            }
            finally
            {
                monitor.Worked(2);
                monitor.Done();
            }
            return childrenResults;
        }

        /// <summary>
        /// Hack the double-click behaviour of the tree so we still don't need to install an event handler for every tree item.
        /// </summary>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Delegates to the shared static double-click logic in PendingChildrenComputer.
            PendingChildrenComputer.OnMouseDoubleClick(sender, e);
        }

		private void OnItemSelected(object sender, RoutedEventArgs e)
		{
			// Keeps the TreeViewItem that raised the event in the tree's Tag.
			this.TreeView_DestinationsFolders.Tag = e.OriginalSource;
			TreeItem treeItem = (TreeItem)this.TreeView_DestinationsFolders.SelectedItem;
			if (treeItem.Handle is SandboxItemWrapper)
			{
				// Selecting a node whose handle is not a SandboxItemWrapper leaves
				// DestinationFolder at its previous value, yet the action button below is still
				// enabled.
				DestinationFolder = (treeItem.Handle as SandboxItemWrapper).Handle.FullName;
			}
			ButtonPanel.EnableActionButton = true;
		}
	}
}
