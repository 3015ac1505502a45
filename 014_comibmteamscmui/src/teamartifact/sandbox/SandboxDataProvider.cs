/*
 * Groups the sandboxes recorded by SandboxHistoryManager into a tree ordered by age, reading the
 * manager's day-keyed map for keys 0 through 5 only. PopulateSandboxHistoryTree builds a fresh
 * list with progress reporting and tags each folder's Handle with the day keys it covers. When a
 * sandbox connects, the event handler records it in the history. Once SetSandboxRoot has supplied
 * a root, RepaintHistory also replaces the root's children with the output of RepaintHistoryTree,
 * which applies the same grouping through the shared items field and sets no Handles.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.common;
using com.ibm.team.filesystem.common.events;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.scm.ui.filesystem;
using com.ibm.team.scm.ui.resources;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.common.exceptions;

namespace com.ibm.team.scm.ui.teamartifact.sandbox
{
    public class SandboxDataProvider
    {

        /// <summary>
        /// Children built by RepaintHistoryTree. This list is shared between it and RepaintHistory
        /// and cleared at the start of every repaint, so it holds only the latest build.
        /// </summary>
        List<TreeItem> items ;
        /// <summary>
        /// Parent for the top-level items. It stays null until SetSandboxRoot is called, and while
        /// it is null a connected sandbox is recorded but no repaint happens.
        /// </summary>
        TreeItem rootItem;
        public SandboxDataProvider()
        {
            items = new List<TreeItem>();
            // Each instance subscribes its own handler to the shared mediator, so a connect event
            // reaches every provider that has been constructed.
            FilesystemEventMediator.DefaultInstance.SandboxConnected += new EventHandler<SandboxEventArgs>(SandboxConnected);
        }

        public void SetSandboxRoot(TreeItem sandboxHistoryRoot)
        {
            // Later connect events repaint under this item, and PopulateSandboxHistoryTree uses it
            // as the parent of top-level items.
            rootItem = sandboxHistoryRoot;
        }

        void SandboxConnected(object sender, SandboxEventArgs e)
        {
            // A null sandbox ends the handler with no history entry and no repaint. A failure to
            // write the history entry is only logged; the repaint still runs, so the tree shows
            // whatever the manager now holds.
            SandboxWorkingCopy sandbox = e.sandbox;
            if (sandbox == null)
            {
                return;
            }

            // Update the sandbox history file 
            try
            {
                SandboxHistoryManager.DefaultInstance.AddHistoryEntry(sandbox);
            }
            catch (Exception excp)
            {
                RTCTrace.Msg(TraceLevel.Warning, "SandboxDataProvider:SandboxConnected " + excp);
            }

            if (rootItem != null)
            {
                RepaintHistory();
            }
        }

        private void RepaintHistory()
        {
            // Runs only with a non-null root. It clears both the field list and the root's
            // children before rebuilding, then moves the new items under the root. Any exception,
            // including one from GetMapOnDays, is logged and can leave the root empty or partly
            // filled.
            items.Clear();
            try
            {

                rootItem.Clear();
                RepaintHistoryTree();
                foreach (var item in items)
                {
                    rootItem.Add(item);
                }
            }
            catch (Exception e1)
            {
                RTCTrace.Msg(TraceLevel.Warning, "Error in refresh History Entries" + e1.Message);
            }
        }


        private List<TreeItem> RepaintHistoryTree()
        {

            // Fills the items field, not a new list, and returns that same list; the caller
            // ignores the return value and reads the field. numberOfFolders counts which of days 0
            // to 3 are present and decides whether day 3 gets its own folder.
            int numberOfFolders = 0;
            // Called outside the try, so an exception here bypasses the local catch and is handled
            // by RepaintHistory.
            Dictionary<Int32, List<SandboxWorkingCopy>> map = SandboxHistoryManager.DefaultInstance.GetMapOnDays();

            try
            {
                // Today's sandboxes go straight under the root with no folder, yet they still
                // count toward numberOfFolders.
                if (map.ContainsKey(0))
                {
                    List<SandboxWorkingCopy> today = map[0];
                    numberOfFolders++;
                    foreach (SandboxWorkingCopy sandbox in today)
                    {
                        string name = sandbox.DisplayName;
                        SandboxHistoryTreeItem todayItem = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, rootItem, sandbox);
                        items.Add(todayItem);
                    }
                }

                // Yesterday's sandboxes are grouped under one folder whose parent is the root.
                if (map.ContainsKey(1))
                {
                    List<SandboxWorkingCopy> yesterday = map[1];
                    numberOfFolders++;
                    SandboxHistoryTreeItem yesterdayFolder = new SandboxHistoryTreeItem("Yesterday", SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                    foreach (SandboxWorkingCopy sandbox in yesterday)
                    {
                        string name = sandbox.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, yesterdayFolder, sandbox);
                        yesterdayFolder.Add(item);
                    }
                    items.Add(yesterdayFolder);
                }

                // Day 2 always gets its own folder when present.
                if (map.ContainsKey(2))
                {
                    List<SandboxWorkingCopy> lastWeek = map[2];
                    numberOfFolders++;
                    string name = string.Format("{0} days ago", 2);
                    SandboxHistoryTreeItem item1 = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                    foreach (SandboxWorkingCopy sandbox in lastWeek)
                    {
                        name = sandbox.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item1, sandbox);
                        item1.Add(item);
                    }
                    items.Add(item1);
                }

                // Day 3 keeps its own folder only when fewer than three of days 0 to 3 are
                // present; otherwise days 3, 4 and 5 are merged into one folder. Example: keys {0,
                // 1, 3, 5} give a count of 3 here, so the day 3 and day 5 sandboxes go into "Older
                // than 2 days". Keys {1, 3, 4} give 2, so day 3 gets "3 days ago".
                if (map.ContainsKey(3))
                {
                    List<SandboxWorkingCopy> results = map[3];
                    numberOfFolders++;

                    if (numberOfFolders < 3)
                    {
                        string name = string.Format("{0} days ago", 3);
                        SandboxHistoryTreeItem item1 = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                        foreach (SandboxWorkingCopy sandbox in results)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item1, sandbox);
                            item1.Add(item);
                        }
                        items.Add(item1);
                    }
                    else
                    {

                        // The merged folder is added even when days 4 and 5 are absent, because
                        // day 3 entries are already in it.
                        string name = string.Format("Older than {0} days", 2);
                        SandboxHistoryTreeItem olderItemFolder = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                        foreach (SandboxWorkingCopy sandbox in results)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, olderItemFolder, sandbox);
                            olderItemFolder.Add(item);
                        }
                        if (map.ContainsKey(4))
                        {
                            results = map[4];
                            foreach (SandboxWorkingCopy sandbox in results)
                            {
                                name = sandbox.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, olderItemFolder, sandbox);
                                olderItemFolder.Add(item);
                            }
                        }
                        if (map.ContainsKey(5))
                        {
                            results = map[5];
                            foreach (SandboxWorkingCopy sandbox in results)
                            {
                                name = sandbox.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, olderItemFolder, sandbox);
                                olderItemFolder.Add(item);
                            }
                        }
                        items.Add(olderItemFolder);
                    }

                }

                // Runs when day 3 is absent or got its own folder. These are exactly the cases
                // where days 4 and 5 were not already merged above; with keys {1, 3, 4}, day 4
                // lands in "Older than 3 days".
                if (numberOfFolders < 3 || !map.ContainsKey(3))
                {   // They are a part of the last folder
                    string name = string.Format("Older than {0} days", 3);
                    SandboxHistoryTreeItem item2WeekOlder = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                    if (map.ContainsKey(4))
                    {
                        List<SandboxWorkingCopy> results1 = map[4];
                        foreach (SandboxWorkingCopy sandbox in results1)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item2WeekOlder, sandbox);
                            item2WeekOlder.Add(item);
                        }
                    }
                    if (map.ContainsKey(5))
                    {
                        List<SandboxWorkingCopy> results = map[5];
                        foreach (SandboxWorkingCopy sandbox in results)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item2WeekOlder, sandbox);
                            item2WeekOlder.Add(item);
                        }
                    }
                    // The folder is added only if day 4 or 5 gave it content, so no empty folder
                    // appears.
                    if (map.ContainsKey(4) || map.ContainsKey(5))
                    {
                        items.Add(item2WeekOlder);
                    }
                }
            }
            catch (Exception excp)
            {
                // Building stops at the failing step; folders already added stay in items and are
                // still returned.
                RTCTrace.Msg(TraceLevel.Error, "Error while refreshing History Tree : WIHistoryTreeDataProvider:RefreshHistoryTree" + excp.Message);
            }
            return items;
        }

        /// <summary>
        /// Builds a separate tree for the caller with the same grouping as RepaintHistoryTree, but
        /// into a local list, so the items field and the root's children are left untouched. Items
        /// are parented to rootItem as it stands, which is null before SetSandboxRoot. Exceptions
        /// are not caught here; after the finally block they reach the caller.
        /// </summary>
        public List<TreeItem> PopulateSandboxHistoryTree(com.ibm.team.foundation.core.operationrunner.IProgressMonitor monitor)
        {
            // Begins a 120-unit task. Work is reported in steps of 10 after each day bucket and
            // once more in the finally block.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIResources.FETCHING_SANDBOXES, 120);
            // This local list shadows the items field.
            List<TreeItem> items = new List<TreeItem>();
            List<int> days = new List<int>();
            int numberOfFolders = 0;
            Dictionary<Int32, List<SandboxWorkingCopy>> map = SandboxHistoryManager.DefaultInstance.GetMapOnDays();
          


            try
            {
                if (map.ContainsKey(0))
                {
                    List<SandboxWorkingCopy> today = map[0];
                    numberOfFolders++;
                    foreach (SandboxWorkingCopy sandbox in today)
                    {
                        string name = sandbox.DisplayName;
                        SandboxHistoryTreeItem todayItem = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, rootItem, sandbox);
                        items.Add(todayItem);
                    }
                }

                monitor.Worked(10);

                if (map.ContainsKey(1))
                {
                    List<SandboxWorkingCopy> yesterday = map[1];
                    numberOfFolders++;
                    SandboxHistoryTreeItem yesterdayFolder = new SandboxHistoryTreeItem("Yesterday", SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                    // Handle holds the list of day keys a folder covers, here [1].
                    days.Add(1);
                    yesterdayFolder.Handle = days;
                    foreach (SandboxWorkingCopy sandbox in yesterday)
                    {
                        string name = sandbox.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, yesterdayFolder, sandbox);
                        yesterdayFolder.Add(item);
                    }
                    items.Add(yesterdayFolder);
                }
                monitor.Worked(10);

                if (map.ContainsKey(2))
                {
                    List<SandboxWorkingCopy> lastWeek = map[2];
                    numberOfFolders++;
                    string name = string.Format("{0} days ago", 2);
                    SandboxHistoryTreeItem item1 = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                    // A new list is made for each folder, so adding day 2 does not also change the
                    // Yesterday folder's Handle.
                    days = new List<int>();
                    days.Add(2);
                    item1.Handle = days;
                    foreach (SandboxWorkingCopy sandbox in lastWeek)
                    {
                        name = sandbox.DisplayName;
                        SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item1, sandbox);
                        item1.Add(item);
                    }
                    items.Add(item1);
                }

                monitor.Worked(10);

                // Same day 3 decision as in RepaintHistoryTree.
                if (map.ContainsKey(3))
                {
                    List<SandboxWorkingCopy> results = map[3];
                    numberOfFolders++;

                    if (numberOfFolders < 3)
                    {
                        string name = string.Format("{0} days ago", 3);
                        SandboxHistoryTreeItem item1 = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                        days = new List<int>();
                        days.Add(3);
                        item1.Handle = days;
                        foreach (SandboxWorkingCopy sandbox in results)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item1, sandbox);
                            item1.Add(item);
                        }
                        items.Add(item1);
                    }
                    else
                    {

                        string name = string.Format("Older than {0} days", 2);
                        SandboxHistoryTreeItem olderItemFolder = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                        // The merged folder's Handle collects every day key put into it, e.g. [3,
                        // 5] when day 4 is absent. It is assigned only after all of them are
                        // added.
                        days = new List<int>();
                        days.Add(3);
                        foreach (SandboxWorkingCopy sandbox in results)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, olderItemFolder, sandbox);
                            olderItemFolder.Add(item);
                        }

                        if (map.ContainsKey(4))
                        {
                            results = map[4];
                            days.Add(4);
                            foreach (SandboxWorkingCopy sandbox in results)
                            {
                                name = sandbox.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, olderItemFolder, sandbox);
                                olderItemFolder.Add(item);
                            }
                        }
                        if (map.ContainsKey(5))
                        {
                            results = map[5];
                            days.Add(5);
                            foreach (SandboxWorkingCopy sandbox in results)
                            {
                                name = sandbox.DisplayName;
                                SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, olderItemFolder, sandbox);
                                olderItemFolder.Add(item);
                            }
                        }
                        olderItemFolder.Handle = days;
                        items.Add(olderItemFolder);
                    }

                }

                monitor.Worked(10);

                if (numberOfFolders < 3 || !map.ContainsKey(3))
                {   // They are a part of the last folder
                    string name = string.Format("Older than {0} days", 3);
                    SandboxHistoryTreeItem item2WeekOlder = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_FOLDER, rootItem, null);
                    // Fresh list for the last folder. Its Handle is set, and the folder added,
                    // only if day 4 or 5 exists.
                    days = new List<int>();
                    if (map.ContainsKey(4))
                    {
                        List<SandboxWorkingCopy> results1 = map[4];
                        days.Add(4);
                        foreach (SandboxWorkingCopy sandbox in results1)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item2WeekOlder, sandbox);
                            item2WeekOlder.Add(item);
                        }
                    }
                    if (map.ContainsKey(5))
                    {
                        List<SandboxWorkingCopy> results = map[5];
                        days.Add(5);
                        foreach (SandboxWorkingCopy sandbox in results)
                        {
                            name = sandbox.DisplayName;
                            SandboxHistoryTreeItem item = new SandboxHistoryTreeItem(name, SandboxHistoryTreeItemType.SANDBOX_HISTORY_ITEM, item2WeekOlder, sandbox);
                            item2WeekOlder.Add(item);
                        }
                    }

                    // This step is reported only when the block runs.
                    monitor.Worked(10);

                    if (map.ContainsKey(4) || map.ContainsKey(5))
                    {
                        item2WeekOlder.Handle = days;
                        items.Add(item2WeekOlder);
                    }
                }

            }
            finally
            {
                // Runs on both a normal return and an exception once the try has been entered; an
                // exception from GetMapOnDays happens before that point.
                monitor.Worked(10);
                monitor.Done();   
                
            }
            return items;
        }
    }
}
