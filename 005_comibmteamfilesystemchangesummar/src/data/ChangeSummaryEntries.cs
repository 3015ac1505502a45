using System;
using System.Collections.Generic;
using com.ibm.team.scm.rich.rest.dto;

namespace com.ibm.team.filesystem.changesummary.data
{
    /// <summary>
    /// A component in the change summary, with the folders that hold its changed items.
    /// </summary>
    public class ChangeSummaryComponentEntry
    {
        public ChangeSummaryComponentEntry(string itemId, string name, string workspaceId)
        {
            ItemId = itemId;
            Name = name;
            WorkspaceId = workspaceId;
            Children = new List<ChangeSummaryParentEntry>();
        }

        public string ItemId { get; private set; }

        public string Name { get; private set; }

        /// <summary>
        /// The workspace the folder paths were resolved in.
        /// </summary>
        public string WorkspaceId { get; private set; }

        public List<ChangeSummaryParentEntry> Children { get; private set; }
    }

    /// <summary>
    /// A folder (by its path in the workspace) that holds changed items.
    /// </summary>
    public class ChangeSummaryParentEntry
    {
        public ChangeSummaryParentEntry(string itemId, string name, ChangeSummaryComponentEntry parentComponent)
        {
            ItemId = itemId;
            Name = name;
            ParentComponent = parentComponent;
            Children = new List<ChangeSummaryItemEntry>();
        }

        public string ItemId { get; private set; }

        public string Name { get; private set; }

        public ChangeSummaryComponentEntry ParentComponent { get; private set; }

        public List<ChangeSummaryItemEntry> Children { get; private set; }
    }

    /// <summary>
    /// An item that the change sets change, with its state before the first and after the last
    /// of them, and one review entry per change set that changes it.
    /// </summary>
    public class ChangeSummaryItemEntry
    {
        public ChangeSummaryItemEntry(ScmConsolidatedChange change, ChangeSummaryComponentEntry parentComponent)
        {
            ItemHandle = change.Item;
            Name = change.Name;
            AggregatedInitialStateId = change.InitialStateId;
            AggregatedFinalStateId = change.FinalStateId;
            IsIncomplete = change.Incomplete;
            ParentComponent = parentComponent;
        }

        public ScmVersionableHandle ItemHandle { get; private set; }

        public string ItemId
        {
            get { return ItemHandle.ItemId; }
        }

        public string Name { get; private set; }

        public string AggregatedInitialStateId { get; private set; }

        public string AggregatedFinalStateId { get; private set; }

        /// <summary>
        /// True when the change sets leave out a change between the first and the last state,
        /// so the item is compared change by change (in the details pane) instead.
        /// </summary>
        public bool IsIncomplete { get; private set; }

        public ChangeSummaryComponentEntry ParentComponent { get; private set; }

        public ChangeSummaryReviewEntry[] ReviewEntries { get; internal set; }
    }

    /// <summary>
    /// One change set's change to an item: the change set (its id is the entry's ItemId), its
    /// author, comment and date, and the states before and after the change.
    /// </summary>
    public class ChangeSummaryReviewEntry
    {
        public ChangeSummaryReviewEntry(ChangeSummaryItemEntry item, ScmConsolidatedChangeEntry change, ScmChangeSet changeSet)
        {
            Item = item;
            ItemId = change.ChangeSetItemId;
            BeforeStateId = change.BeforeStateId;
            AfterStateId = change.AfterStateId;
            if (changeSet != null)
            {
                ContributorHandle = new ScmHandle { ItemId = changeSet.AuthorId, ItemType = "Contributor" };
                Comment = changeSet.Comment;
                LastModifiedTimeStamp = changeSet.DateModified.ToLocalTime().ToString();
            }
        }

        public ChangeSummaryItemEntry Item { get; private set; }

        public string ItemId { get; private set; }

        public string BeforeStateId { get; private set; }

        public string AfterStateId { get; private set; }

        public ScmHandle ContributorHandle { get; private set; }

        public string Comment { get; private set; }

        public string LastModifiedTimeStamp { get; private set; }
    }

    /// <summary>
    /// The consolidated changes report read for the tree: each component's report by id, the
    /// change sets by id, the parent folder of the changed items (with their component), the
    /// parents that are themselves changed, and, once the path report is read, the path of each
    /// parent and the parents the workspace does not hold.
    /// </summary>
    public class ConsolidatedChangeSetsParseResult
    {
        public ConsolidatedChangeSetsParseResult()
        {
            ComponentId2ConsolidatedChangesComponentReportMap = new Dictionary<string, ScmConsolidatedChangesComponentReport>();
            ChangeSetId2ChangeSetMap = new Dictionary<string, ScmChangeSet>();
            ParentId2ComponentIdMap = new Dictionary<string, string>();
            ChangedParentIds = new List<string>();
            ParentId2PathMap = new Dictionary<string, string>();
            UnresolvedParentIds = new List<string>();
        }

        public Dictionary<string, ScmConsolidatedChangesComponentReport> ComponentId2ConsolidatedChangesComponentReportMap { get; private set; }

        public Dictionary<string, ScmChangeSet> ChangeSetId2ChangeSetMap { get; private set; }

        public Dictionary<string, string> ParentId2ComponentIdMap { get; private set; }

        public List<string> ChangedParentIds { get; private set; }

        public Dictionary<string, string> ParentId2PathMap { get; private set; }

        public List<string> UnresolvedParentIds { get; private set; }
    }
}
