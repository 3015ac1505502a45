/*
 * Base for history inputs that show change sets as history view rows. ComputeHistoryEntries takes
 * the given wrapper or one from ComputeWrapper, then resolves the repository, which may be a sync
 * target's repository. It branches by wrapper type: a ComponentWrapper uses the HistoryDTO
 * overload of ComputeResult, then fetches full change sets and their authors. A FileItemWrapper
 * uses the ScmChangeSetList overload, which also returns an author map. Both paths build rows
 * through the static UpdateItem and pair row i with MergeHistory entry i when a subclass has set
 * MergeHistory.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Web;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.foundation.ui.registry;
using com.ibm.team.foundation.ui.util;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.repository.common.exception;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rich.rest.dto;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.scm.ui.historyview.view.inputs
{
    /// <summary>
    /// Subclasses provide the data by overriding the ComputeResult overload for their wrapper type.
    /// A subclass built with a null wrapper must also override ComputeWrapper.
    /// </summary>
    public abstract class ChangeSetResultInput : IHistoryInput
    {
        #region Fields and Constructors

        /// <summary>
        /// Filled only by ComputeHistoryEntries, which clears it first on every run.
        /// </summary>
        private readonly ObservableCollection<HistoryViewItem> historyEntries;

        protected ChangeSetResultInput(Wrapper wrapper)
        {
            Wrapper = wrapper;
            historyEntries = new ObservableCollection<HistoryViewItem>();
        }

        #endregion

        #region Properties

        public string Description { get; set; }
        /// <summary>
        /// May start null, in which case ComputeHistoryEntries replaces it with ComputeWrapper's
        /// result.
        /// </summary>
        public Wrapper Wrapper { get; set; }
        /// <summary>
        /// Set only by subclasses. When it is non-null, its HistoryEntries are matched to rows by
        /// index, so it needs an entry for every row position.
        /// </summary>
        public ScmItemHistory MergeHistory { get; protected set; }
        public ObservableCollection<HistoryViewItem> HistoryEntries
        {
            get { return historyEntries; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reached only when Wrapper is null. The default throws, so any subclass constructed with
        /// a null wrapper must override it.
        /// </summary>
        protected virtual Wrapper ComputeWrapper(IProgressMonitor monitor)
        {
            throw new InvalidOperationException("Either wrapper must be not null, or subclasses must override");
        }

        /// <summary>
        /// Called for ComponentWrapper inputs. This default returns null with null out values,
        /// which leaves the history empty and Description null.
        /// </summary>
        protected virtual HistoryDTO ComputeResult(Wrapper wrapper, ITeamRepository repository, out ComponentWrapper componentWrapper, out string description, IProgressMonitor monitor)
        {
            componentWrapper = null;
            description = null;
            return null;
        }

        /// <summary>
        /// Called for FileItemWrapper inputs. Besides the change sets, it returns a contributor map
        /// keyed by item id, which GetUser reads. The default again yields no rows.
        /// </summary>
        protected virtual ScmChangeSetList ComputeResult(Wrapper wrapper, ITeamRepository repository, out ComponentWrapper componentWrapper, out string description, out Dictionary<String, ScmContributor> contributorMap, IProgressMonitor monitor)
        {
            componentWrapper = null;
            description = null;
            contributorMap = null;
            return null;
        }

        public void ComputeHistoryEntries(IProgressMonitor monitor)
        {
            // Prepare monitor...all subclasses that override this method should have the same assumption.
            monitor = ProgressMonitorUtil.BeginWork(monitor, ScmUIHistoryViewResources.ChangeSetResultInput_operation_description, 20);
            try
            {
                historyEntries.Clear();

                if (Wrapper == null)
                {
                    Wrapper = ComputeWrapper(new SubProgressMonitor(monitor, 2));
                }
                else
                {
                    // Counts the 2 units ComputeWrapper would have used, so progress advances the
                    // same way on both branches.
                    monitor.Worked(2);
                }
                ProgressMonitorUtil.CheckCancel(monitor);

                // ComputeWrapper may return null; then no rows are added, and the finally block
                // still calls Done.
                if (Wrapper == null)
                {
                    return;
                }

                string targetURI = Wrapper.RepositoryURL;
                ComponentSyncDTO compSyncDTO;
                // For a component described by a ComponentSyncDTO whose target was added, the
                // target repository URL is looked up instead of the wrapper's own.
                if (Wrapper is ComponentWrapper && (Wrapper as ComponentWrapper).DescribingDTO != null)
                {
                    compSyncDTO = (Wrapper as ComponentWrapper).DescribingDTO as ComponentSyncDTO;
                    if (compSyncDTO != null && compSyncDTO.TargetAddedType)
                    {
                        targetURI = compSyncDTO.TargetRepositoryUrl;
                    }
                }

                ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(targetURI);
                if (repository == null)
                {
                    throw new UnknownRepositoryException(Wrapper.RepositoryURL, TeamPlatform.GetTeamRepositoryClient().GetTeamRepositories());
                }

                ComponentWrapper componentWrapper;
                string description;

                // Wrappers of any other type match neither branch and leave the history empty.
                if (Wrapper is ComponentWrapper)
                {
                    HistoryDTO dto = ComputeResult(Wrapper, repository, out componentWrapper, out description, new SubProgressMonitor(monitor, 6));
                    Description = description;
                    ProgressMonitorUtil.CheckCancel(monitor);

                    if (dto != null && dto.ChangeSets != null)
                    {
                        // Collect all change set item ids
                        string[] changeSetItemIds = new string[dto.ChangeSets.Length];
                        for (int i = 0; i < dto.ChangeSets.Length; i++)
                        {
                            changeSetItemIds[i] = dto.ChangeSets[i].ItemId;
                        }

                        // Repository call to fetch all change set objects to get OSLCLinks, AuthorId,...
                        ScmChangeSetList changeSets = ScmClient.DefaultInstance.GetChangeSets(repository, changeSetItemIds, new SubProgressMonitor(monitor, 40));

                        // Collect all contributor item ids of either the change set authors
                        List<String> userIds = new List<String>();
                        // Each author id is kept once, in first-seen order. For example, authors
                        // [u1, u2, u1] give [u1, u2], so GetUserDetails is asked for each user
                        // once.
                        foreach (ScmChangeSet scmChangeSet in changeSets.ChangeSets)
                        {
                            if (!userIds.Contains(scmChangeSet.AuthorId))
                            {
                                userIds.Add(scmChangeSet.AuthorId);
                            }
                        }

                        // Repository call to fetch all contributor objects to get the name out
                        ScmContributorList users = ScmClient.DefaultInstance.GetUserDetails(repository, userIds, new SubProgressMonitor(monitor, 40));

                        // Create dictionary of all contributors with their item id to find them out quicker
                        Dictionary<String, ScmContributor> userMap = new Dictionary<String, ScmContributor>();
                        foreach (ScmContributor scmContributor in users.Contributors)
                        {
                            // Uses indexer assignment rather than Add, so a contributor returned
                            // twice overwrites its entry instead of throwing.
                            userMap[scmContributor.ItemId] = scmContributor;
                        }

                        // Create list of change sets with their author
                        List<ScmChangeSetWithUserDetails> changeSetsWithDetails = new List<ScmChangeSetWithUserDetails>();
                        foreach (ScmChangeSet scs in changeSets.ChangeSets)
                        {
                            ScmChangeSetWithUserDetails tmp = new ScmChangeSetWithUserDetails();
                            tmp.ScmChangeSet = scs;
                            // An author not returned by GetUserDetails gets a null contributor.
                            tmp.Contributor = GetUser(scs.AuthorId, userMap);
                            changeSetsWithDetails.Add(tmp);
                        }

                        // Create view model items
                        for (int i = 0; i < changeSetsWithDetails.Count; i++)
                        {
                            ScmChangeSetWithUserDetails changeSet = changeSetsWithDetails[i];
                            HistoryViewItem item = new HistoryViewItem();
                            UpdateItem(item, changeSet.ScmChangeSet, changeSet.Contributor, componentWrapper);
                            if (MergeHistory != null)
                            {
                                // Requires MergeHistory.HistoryEntries to hold an entry at every
                                // row index used here.
                                item.MergeEntry = MergeHistory.HistoryEntries[i];
                            }
                            historyEntries.Add(item);
                        }
                    }
                }
                else if (Wrapper is FileItemWrapper)
                {
                    Dictionary<String, ScmContributor> userMap;
                    ScmChangeSetList dto = ComputeResult(Wrapper, repository, out componentWrapper, out description, out userMap, new SubProgressMonitor(monitor, 6));
                    Description = description;
                    ProgressMonitorUtil.CheckCancel(monitor);

                    if (dto != null && dto.ChangeSets != null)
                    {
                        Dictionary<String, ScmOslcLink[]> oslcLinkMap = new Dictionary<String, ScmOslcLink[]>();
                        foreach (ScmChangeSet scs in dto.ChangeSets)
                        {
                            // Check OslcLinks
                            if (scs.OslcLinks != null && !oslcLinkMap.ContainsKey(scs.ItemId))
                            {
                                oslcLinkMap.Add(scs.ItemId, scs.OslcLinks);
                            }
                        }

                        monitor.Worked(10);

                        // Same index pairing with MergeHistory as the component branch. Each
                        // author comes from the map ComputeResult returned, or is null when
                        // absent.
                        for (int i = 0; i < dto.ChangeSets.Length; i++)
                        {
                            ScmChangeSet scs = dto.ChangeSets[i];
                            HistoryViewItem item = new HistoryViewItem();
                            UpdateItem(item, scs, GetUser(scs.AuthorId, userMap), componentWrapper);
                            if (MergeHistory != null)
                            {
                                item.MergeEntry = MergeHistory.HistoryEntries[i];
                            }
                            historyEntries.Add(item);
                        }
                    }
                }

                // The last 2 work units, reached only when nothing threw and there was no early
                // return.
                monitor.Worked(2);
            }
            finally
            {
                monitor.Done();
            }
        }

        // Copy creation data from a ScmChangeSet with its ScmContributor to the HistoryViewItem
        public static void UpdateItem(HistoryViewItem item, ScmChangeSet entry, ScmContributor contributor, ComponentWrapper componentWrapper)
        {
            // A null contributor yields an empty author name, here and again below.
            string contributorName = contributor != null ? contributor.Name : string.Empty;
            // The icon depends on the number of reasons. The comment combines the first reason or
            // the first OSLC link with the change set comment.
            item.CommentImage = GetImageUri(entry.Reasons);
            item.Comment = GetComment(entry.Reasons, entry.Comment, entry.OslcLinks);
            item.Creator = contributorName;
            // The date label is computed once here and reused as the ChangeSetWrapper's creation
            // time.
            item.CreationTime = DateLabelProvider.GetDateLabel(entry.DateModified);
            item.IsCurrent = false;

            List<WorkItemDataInChangeset> workitems = new List<WorkItemDataInChangeset>();
            // Builds one WorkItemDataInChangeset per reason, in reason order, copying label and
            // location; no reasons gives an empty list.
            if (entry.Reasons != null && entry.Reasons.Length != 0)
            {
                foreach (ScmReason reason in entry.Reasons)
                {
                    WorkItemDataInChangeset workitem = new WorkItemDataInChangeset();
                    workitem.Summary = reason.Label;
                    workitem.Location = reason.Location;
                    workitems.Add(workitem);
                }
            }

            item.Wrapper = new ChangeSetWrapper(
                componentWrapper, entry.ItemId, entry.Comment, entry.AuthorId, contributorName, item.CreationTime, null,
                WrapperContext.ORDER_BY_NONE, workitems);
            item.Wrapper.ViewHint = WrapperViewContext.CHANGE_SET_WITH_AUTHOR;
            item.ToolTipChanged = true;
        }

        // Copies creation data from a ChangeSetDTO to the HistoryViewItem
        public static void UpdateItem(HistoryViewItem item, ChangeSetDTO entry, ComponentWrapper componentWrapper, ScmOslcLink[] oslcLink)
        {
            // Same mapping as the ScmChangeSet overload, with two differences. The author comes
            // from entry.Author, which must be non-null because its Name and ItemId are read. The
            // OSLC links are passed in by the caller rather than read from the entry.
            item.CommentImage = GetImageUri(entry.Reasons);
            item.Comment = GetComment(entry.Reasons, entry.Comment, oslcLink);
            item.Creator = entry.Author.Name;
            item.CreationTime = DateLabelProvider.GetDateLabel(entry.DateModified);
            item.IsCurrent = false;

            List<WorkItemDataInChangeset> workitems = new List<WorkItemDataInChangeset>();
            if (entry.Reasons != null && entry.Reasons.Length != 0)
            {
                foreach (ReasonDTO reason in entry.Reasons)
                {
                    WorkItemDataInChangeset workitem = new WorkItemDataInChangeset();
                    workitem.Summary = reason.Label;
                    workitem.Location = reason.Location;
                    workitems.Add(workitem);
                }
            }

            item.Wrapper = new ChangeSetWrapper(
                componentWrapper, entry.ItemId, entry.Comment, entry.Author.ItemId, entry.Author.Name, item.CreationTime, null,
                WrapperContext.ORDER_BY_NONE, workitems);
            item.Wrapper.ViewHint = WrapperViewContext.CHANGE_SET_WITH_AUTHOR;
            item.ToolTipChanged = true;
        }

        public static ScmOslcLink[] GetOslcLink(String csItemId, IDictionary<String, ScmOslcLink[]> oslcLinkMap)
        {
            // Returns null both when the map is null and when the id is absent.
            if (oslcLinkMap != null && oslcLinkMap.ContainsKey(csItemId))
            {
                return oslcLinkMap[csItemId];
            }
            return null;
        }

        public static ScmContributor GetUser(String authorId, IDictionary<String, ScmContributor> userMap)
        {
            // A null map or an author missing from it gives null, which the ScmChangeSet
            // UpdateItem turns into an empty creator name.
            if (userMap != null && userMap.ContainsKey(authorId))
            {
                return userMap[authorId];
            }
            return null;
        }

        private static string GetComment(IList<object> reasons, string changeSetComment, ScmOslcLink[] oslcLinks)
        {
            // Falls back to the plain change set comment only when neither the first reason nor
            // the first OSLC link supplies text. With no comment either, the no-comment resource
            // text is returned. Only element 0 of each list is examined.
            if ((reasons == null || reasons.Count == 0 || string.IsNullOrEmpty(GetLabel(reasons[0])))
                && (oslcLinks == null || oslcLinks.Length == 0 || string.IsNullOrEmpty(oslcLinks[0].TargetComment)))
            {
                return string.IsNullOrEmpty(changeSetComment) ? ScmUIHistoryViewResources.ChangeSetResultInput_item_no_comment : LabelUtil.RemoveControlCharacters(changeSetComment);
            }
            else
            {
                String workItem = string.Empty;
                // A non-empty reasons list takes precedence even when its first label is empty,
                // which leaves workItem empty. The OSLC comment is used only when there are no
                // reasons.
                if (reasons != null && reasons.Count > 0)
                {
                    // HTML is converted to text and entities are decoded, so something like
                    // "&amp;" shows as "&".
                    workItem = LabelUtil.RemoveControlCharacters(HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(GetLabel(reasons[0]))));
                }
                else if (oslcLinks != null && oslcLinks.Length > 0)
                {
                    workItem = LabelUtil.RemoveControlCharacters(HttpUtility.HtmlDecode(HtmlToStringConverter.Convert(oslcLinks[0].TargetComment)));
                }

                // Example: label "Fix login" with comment "tidy" fills the entry comment resource
                // with those two values; with no comment the result is just "Fix login".
                if (!String.IsNullOrEmpty(changeSetComment))
                {
                    return string.Format(ScmUIHistoryViewResources.ChangeSetResultInput_entry_comment, workItem, LabelUtil.RemoveControlCharacters(changeSetComment));
                }
                else
                {
                    return workItem;
                }
            }
        }

        private static string GetLabel(object association)
        {
            // Three reason types are recognized. Any other object counts as having no label, which
            // GetComment treats the same as an empty one.
            if (association is ReasonDTO)
            {
                ReasonDTO reason = association as ReasonDTO;
                return reason.Label;
            }
            else if (association is ScmReason)
            {
                ScmReason reason = association as ScmReason;
                return reason.Label;
            }
            else if (association is WorkItemSyncDTO)
            {
                WorkItemSyncDTO reason = association as WorkItemSyncDTO;
                return reason.Label;
            }
            else
            {
                return string.Empty;
            }
        }

        private static Uri GetImageUri(IList<object> associations)
        {
            string imageName;
            // Picks the icon by reason count: null or none gives change_obj.gif, one gives
            // chng-plus_obj.gif, and two or more give chng-plus-many_obj.gif. For example, three
            // reasons select chng-plus-many_obj.gif.
            if (associations == null || associations.Count == 0)
            {
                imageName = "change_obj.gif";
            }
            else if (associations.Count == 1)
            {
                imageName = "chng-plus_obj.gif";
            }
            else
            {
                imageName = "chng-plus-many_obj.gif";
            }

            return ImagePool.GetImageUri(imageName, "Objects/");
        }

        public virtual ContributedMenuItem[] GetContextMenuItems(HistoryView historyView, Selection selection)
        {
            return null;
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// Pairs a fetched change set with its author's contributor record, which is null when
        /// GetUserDetails did not return that author.
        /// </summary>
        class ScmChangeSetWithUserDetails
        {
            public ScmChangeSet ScmChangeSet { get; set; }
            public ScmContributor Contributor { get; set; }
        }

        #endregion
    }
}
