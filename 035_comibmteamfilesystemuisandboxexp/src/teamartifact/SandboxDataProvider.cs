/*
 * Builds the sandbox explorer's history tree from SandboxHistoryManager's entries, which arrive
 * grouped into day buckets keyed 0 to 5. Bucket 0 becomes top-level items and the other buckets
 * become labelled folders. Two paths produce the same shape: PopulateSandboxHistoryTree returns a
 * fresh list, reports progress and tags each folder's Handle with the bucket keys it holds, while
 * RepaintHistory rebuilds the children of the root given to SetSandboxRoot in place. Repaints run
 * from the two events subscribed in the constructor, and only once a root has been set; a sandbox
 * connection first records the new sandbox in the history manager.
 */
namespace com.ibm.team.filesystem.ui.sandboxexplorer.teamartifact {

    using System;
    using System.Collections.Generic;
    using com.ibm.team.filesystem.common;
    using com.ibm.team.filesystem.common.events;
    using com.ibm.team.filesystem.client;
    using com.ibm.team.RTC.NET.diagnostic;
    using System.Diagnostics;
    using com.ibm.team.foundation.ui;
    using com.ibm.team.foundation.core.io;
    using com.ibm.team.filesystem.ui.sandboxexplorer.resources;
    using com.ibm.team.foundation.core.operationrunner;

    public class SandboxDataProvider
    {
        /// <summary>
        /// Scratch list shared by RepaintHistory and RepaintHistoryTree. RepaintHistory clears it,
        /// RepaintHistoryTree appends the new top-level nodes, and RepaintHistory then adds them
        /// under rootItem. PopulateSandboxHistoryTree does not use it.
        /// </summary>
        private List<TreeItem> items;

        /// <summary>
        /// Node whose children are replaced on each repaint. It stays null until SetSandboxRoot is
        /// called, and while it is null both event handlers skip repainting; SetSandboxRoot itself
        /// does not repaint.
        /// </summary>
        private TreeItem rootItem = null;

        public SandboxDataProvider()
        {

            items = new List<TreeItem>();

            // Subscribing here means each instance reacts to new sandboxes and history refreshes
            // from construction on, before any root is set.
            FilesystemEventMediator.DefaultInstance.SandboxConnected += new EventHandler<SandboxEventArgs>(SandboxConnected);
            SandboxHistoryManager.DefaultInstance.SandboxHistoryNodesRefreshed += new EventHandler<EventArgs>(SandboxHistoryNodesRefreshed);

        }

        // event from history manager about history changes
        private void SandboxHistoryNodesRefreshed(object sender, EventArgs e)
        {
            if(this.rootItem != null)
            {
                RepaintHistory();
            }

        }

        /// <summary>
        /// Only stores the node. Call it before relying on event-driven repaints, since both
        /// handlers check rootItem for null. Call it also before PopulateSandboxHistoryTree if the
        /// items that method builds should reference this node as their parent.
        /// </summary>
        public void SetSandboxRoot(TreeItem sandboxHistoryRoot)
        {
            rootItem = sandboxHistoryRoot;
        }

        // event triggered when a new sandbox is added
        private void SandboxConnected(object sender, SandboxEventArgs e)
        {
            SandboxWorkingCopy sandbox = e.sandbox;
            // A null sandbox in the event args ends the handler with no history change and no
            // repaint.
            if (sandbox == null)
                return;
            // A failure to record the entry is only traced as a warning. The repaint below still
            // runs and shows whatever the manager already holds.
            try
            {
                SandboxHistoryManager.DefaultInstance.AddHistoryEntry(sandbox);
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Warning, "SandboxDataProvider:SandboxConnected " + ex);
            }
            // repaint if root is set
            if (rootItem != null)
            {
                RepaintHistory();
            }
        }

        // get the list of items and add to sandbox explorer root node
        private void RepaintHistory()
        {
            // Cleared first because RepaintHistoryTree appends to this same list; without the
            // clear, nodes from the previous repaint would be added to the root again.
            items.Clear();
            try
            {
                rootItem.Clear();
                // The return value is the items list itself, so it is not needed here.
                // RepaintHistoryTree catches errors raised after it fetches the day map, so nodes
                // built before such a failure are still added below.
                RepaintHistoryTree();

                foreach (TreeItem newItem in items)
                {
                    rootItem.Add(newItem);
                }
            }
            catch (Exception ex)
            {
                // Failures in clearing or adding nodes, or in fetching the day map, are traced as
                // warnings and leave the root with whatever children it had reached.
                RTCTrace.Msg(TraceLevel.Warning, "Error in refresh History Entries" + ex.Message);
            }

        }


        /// <summary>
        /// Builds top-level nodes into the items field from the day map. Key 0 entries go straight
        /// under the root, key 1 into a yesterday folder, key 2 into a two-days-ago folder, and
        /// keys 3 to 5 into one or two further folders depending on how many of keys 0 to 3 are
        /// present. Each entry lands in exactly one node. Any exception after the map is fetched is
        /// traced as an error, and the nodes built so far are kept.
        /// </summary>
        private List<TreeItem> RepaintHistoryTree()
        {

            // Counts which of keys 0, 1, 2 and 3 exist. It is incremented for key 3 before the key
            // 3 test reads it, so that test sees a count that includes key 3 itself.
            int folderCount = 0;
            Dictionary<int, List<SandboxWorkingCopy>> map = SandboxHistoryManager.DefaultInstance.GetMapOnDays();
            try
            {

                if (map.ContainsKey(0))
                {
                    List<SandboxWorkingCopy> today = map[0];
                    folderCount++;
                    // add today //
                    foreach (SandboxWorkingCopy wc in today)
                    {
                        string str = wc.DisplayName;
                        // Today's entries become top-level items parented to rootItem, with no
                        // folder between.
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, rootItem, wc);
                        // Only today's entries are compared with the client's current sandbox,
                        // using ResilientPath.Equals on the display name; entries in other buckets
                        // are never marked current.
                        if (!string.IsNullOrEmpty(FilesystemClient.DefaultInstance.CurrentSandbox) && ResilientPath.Equals(str, FilesystemClient.DefaultInstance.CurrentSandbox))
                        {
                            item.SetCurrent();
                        }
                        items.Add(item);
                    }
                }
                //add yesterday
                if (map.ContainsKey(1))
                {
                    List<SandboxWorkingCopy> yes = map[1];

                    folderCount++;
                    // Folder nodes carry a null working copy; only their child items hold one.
                    SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(SandboxExplorerResources.SANDBOX_HISTORY_YESTERDAY,
                                                                      SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER,
                                                                      rootItem, null);

                    foreach (SandboxWorkingCopy wc in yes)
                    {
                        string str = wc.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str,
                                                                        SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM,
                                                                        folder, wc);
                        folder.Add(item);
                    }
                    items.Add(folder);
                }
                //add 2 days ago
                if (map.ContainsKey(2))
                {
                    List<SandboxWorkingCopy> today = map[2];
                    folderCount++;

                    string twoDaysAgo = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_DAYS_AGO, 2);

                    SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(twoDaysAgo, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                    foreach (SandboxWorkingCopy wc in today)
                    {
                        string str = wc.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);

                        folder.Add(item);
                    }
                    items.Add(folder);


                }
                //add last week or older
                if (map.ContainsKey(3))
                {
                    List<SandboxWorkingCopy> today = map[3];

                    folderCount++;

                    // Here the count includes key 3, so it is below 3 only when at most one of
                    // keys 0, 1 and 2 exists. With keys {0, 3, 4} the count reaches 2: key 3 gets
                    // its own folder formatted with 3, and key 4 falls to the older-than-3 folder
                    // below. With keys {0, 1, 2, 3, 4} the count reaches 4, and key 3 shares an
                    // older-than-2 folder with keys 4 and 5.
                    if (folderCount < 3)        // only 2 days ago
                    {
                        string twoDaysAgo = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_DAYS_AGO, 3);

                        SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(twoDaysAgo, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);

                            folder.Add(item);
                        }
                        items.Add(folder);

                    }
                    else
                    {
                        // Keys 3, 4 and 5 all go into this one folder, so the block after it is
                        // skipped for this map.
                        string olderThanStr = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_OLDER_THAN, 2);

                        SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(olderThanStr, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);

                            folder.Add(item);
                        }

                        //add last week
                        if (map.ContainsKey(4))
                        {
                            today = map[4];

                            foreach (SandboxWorkingCopy wc in today)
                            {
                                string str = wc.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);

                                folder.Add(item);
                            }

                        }

                        // handle older
                        if (map.ContainsKey(5))
                        {
                            today = map[5];

                            foreach (SandboxWorkingCopy wc in today)
                            {
                                string str = wc.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);

                                folder.Add(item);
                            }

                        }

                        items.Add(folder);

                    }

                }

                // This block runs exactly when keys 4 and 5 were not already placed above, that is
                // when key 3 is absent or key 3 got its own folder. With keys {1, 2, 5}, key 3 is
                // absent, so key 5 entries land in an older-than-3 folder.
                if (folderCount < 3 || !map.ContainsKey(3))             // only 2 days of history
                {
                    string scOlderThanStr = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_OLDER_THAN, 3);

                    SandboxHistoryTreeItem secondRootFolder = new SandboxHistoryTreeItem(scOlderThanStr, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                    //add last week
                    if (map.ContainsKey(4))
                    {
                        List<SandboxWorkingCopy> today = map[4];

                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, secondRootFolder, wc);

                            secondRootFolder.Add(item);
                        }
                    }

                    // handle older
                    if (map.ContainsKey(5))
                    {
                        List<SandboxWorkingCopy> today = map[5];

                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, secondRootFolder, wc);

                            secondRootFolder.Add(item);
                        }
                    }

                    // The folder is always built but is attached only when it received entries, so
                    // no empty folder appears.
                    if (map.ContainsKey(4) || map.ContainsKey(5))
                    {

                        items.Add(secondRootFolder);
                    }

                }
            }
            catch (Exception ex)
            {
                RTCTrace.Msg(TraceLevel.Error, "Error while refreshing History Tree : WIHistoryTreeDataProvider:RefreshHistoryTree" +
                                    ex.Message);
            }

            // Returns the items field itself, not a copy.
            return items;
        }


        /// <summary>
        /// Produces the same grouping as RepaintHistoryTree into a new list, which it returns
        /// without attaching anything to rootItem. Each folder's Handle is set to the list of day
        /// keys whose entries it holds. Unlike RepaintHistoryTree, it catches nothing, so
        /// exceptions reach the caller after the finally block closes the monitor.
        /// </summary>
        public List<TreeItem> PopulateSandboxHistoryTree(IProgressMonitor monitor)
        {

            // Starts a task of 120 units and replaces monitor with what BeginWork returns.
            // Progress is then reported as 10 units per step: one step after each of keys 0 to 3,
            // one in the last block when it runs, and one in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, SandboxExplorerResources.FETCHING_SANDBOXES, 120);
            List<TreeItem> workList = new List<TreeItem>();
            // The Handle list under construction. It is reassigned to a fresh list before every
            // later folder, so no two folders share one list, and the yesterday folder keeps this
            // first instance.
            List<int> due = new List<int>();
            int folderCount = 0;
            Dictionary<int, List<SandboxWorkingCopy>> map = SandboxHistoryManager.DefaultInstance.GetMapOnDays();
            try
            {


                if (map.ContainsKey(0))
                {
                    List<SandboxWorkingCopy> today = map[0];
                    folderCount++;
                    // add today //
                    foreach (SandboxWorkingCopy wc in today)
                    {
                        string str = wc.DisplayName;
                        // rootItem is passed as parent as it stands at call time, so the order of
                        // SetSandboxRoot relative to this call decides which node these items
                        // point at.
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, rootItem, wc);
                        if (!string.IsNullOrEmpty(FilesystemClient.DefaultInstance.CurrentSandbox) && ResilientPath.Equals(str, FilesystemClient.DefaultInstance.CurrentSandbox))
                        {
                            item.SetCurrent();
                        }
                        workList.Add(item);
                    }
                }
                monitor.Worked(10);       // today is done
                //add yesterday
                if (map.ContainsKey(1))
                {
                    List<SandboxWorkingCopy> yes = map[1];

                    folderCount++;
                    SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(SandboxExplorerResources.SANDBOX_HISTORY_YESTERDAY,
                                                                      SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER,
                                                                      rootItem, null);

                    // The yesterday folder's Handle becomes [1].
                    due.Add(1);
                    folder.Handle = due;

                    foreach (SandboxWorkingCopy wc in yes)
                    {
                        string str = wc.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str,
                                                                        SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM,
                                                                        folder, wc);
                        folder.Add(item);
                    }
                    workList.Add(folder);
                }

                monitor.Worked(10);      //yesterday is done

                //add 2 days ago
                if (map.ContainsKey(2))
                {
                    List<SandboxWorkingCopy> today = map[2];
                    folderCount++;

                    string twoDaysAgo = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_DAYS_AGO, 2);

                    SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(twoDaysAgo, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                    // set due to be populated on expand
                    due = new List<int>();
                    due.Add(2);
                    folder.Handle = due;

                    foreach (SandboxWorkingCopy wc in today)
                    {
                        string str = wc.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);
                        folder.Add(item);
                    }
                    workList.Add(folder);


                }

                monitor.Worked(10);     // 2 days ago is done

                //add last week or older
                if (map.ContainsKey(3))
                {
                    List<SandboxWorkingCopy> today = map[3];

                    folderCount++;

                    if (folderCount < 3)        // only 2 days ago
                    {
                        string twoDaysAgo = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_DAYS_AGO, 3);

                        SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(twoDaysAgo, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                        // set due to be populated on expand
                        due = new List<int>();
                        due.Add(3);
                        folder.Handle = due;

                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);
                            folder.Add(item);
                        }
                        workList.Add(folder);

                    }
                    else
                    {
                        string olderThanStr = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_OLDER_THAN, 2);

                        SandboxHistoryTreeItem folder = new SandboxHistoryTreeItem(olderThanStr, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                        // set due to be populated on expand
                        due = new List<int>();
                        // For the combined folder, due starts as [3] and gains 4 and 5 only when
                        // those keys exist. With keys {0, 1, 2, 3, 5}, the Handle becomes [3, 5];
                        // it is assigned once both loops have run.
                        due.Add(3);


                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);
                            folder.Add(item);
                        }

                        //add last week
                        if (map.ContainsKey(4))
                        {
                            today = map[4];

                            due.Add(4);

                            foreach (SandboxWorkingCopy wc in today)
                            {
                                string str = wc.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);
                                folder.Add(item);
                            }

                        }

                        // handle older
                        if (map.ContainsKey(5))
                        {
                            today = map[5];

                            due.Add(5);

                            foreach (SandboxWorkingCopy wc in today)
                            {
                                string str = wc.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, folder, wc);
                                folder.Add(item);
                            }

                        }

                        folder.Handle = due;
                        workList.Add(folder);

                    }

                }



                monitor.Worked(10);     // 3 days ago is done

                // Same placement rule as in RepaintHistoryTree, so keys 4 and 5 are never placed
                // in two folders.
                if (folderCount < 3 || !map.ContainsKey(3))             // only 2 days of history
                {
                    string scOlderThanStr = string.Format(SandboxExplorerResources.SANDBOX_HISTORY_OLDER_THAN, 3);

                    SandboxHistoryTreeItem secondRootFolder = new SandboxHistoryTreeItem(scOlderThanStr, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);

                                  
                    // due
                    due = new List<int>();
                    //add last week
                    if (map.ContainsKey(4))
                    {
                        List<SandboxWorkingCopy> today = map[4];

                        due.Add(4);
                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, secondRootFolder, wc);
                            secondRootFolder.Add(item);
                        }
                    }

                    // handle older
                    if (map.ContainsKey(5))
                    {
                        List<SandboxWorkingCopy> today = map[5];
                        due.Add(5);
                        foreach (SandboxWorkingCopy wc in today)
                        {
                            string str = wc.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(str, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, secondRootFolder, wc);
                            secondRootFolder.Add(item);
                        }
                    }
                    // This progress step is reported only when this block runs.
                    monitor.Worked(10);
                    if (map.ContainsKey(4) || map.ContainsKey(5))
                    {
                        // Handle lists only the keys that had entries here, for example [4] or [4,
                        // 5]. An empty folder is neither tagged nor returned.
                        secondRootFolder.Handle = due;
                        workList.Add(secondRootFolder);
                    }

                }


            }
            finally
            {
                // The finally block reports the last step and calls Done even when an exception
                // escapes the grouping, so the monitor is left finished for the caller.
                monitor.Worked(10);

                monitor.Done();
            }

            return workList;
        }


    }
}
