using System;
using System.Collections.Generic;
using System.Linq;
using com.ibm.team.filesystem.changeset.resources;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.filesystem.rest.client.core;
using com.ibm.team.scm;
using com.ibm.team.scm.client;
using com.ibm.team.scm.rest.dto;

namespace com.ibm.team.filesystem.changeset.data
{
    /// <summary>
    /// The change sets that the explorer shows, as the file system client describes them (with
    /// their changes, grouped by folder), and the input they were asked for. Both pages of the
    /// view build their trees from it: the changes page by change set, the structural page by
    /// folder across the change sets.
    /// </summary>
    public class RawChangeSetDataProvider
    {
        public const string ITEM_TYPE_FOLDER = "folder";
        public const string ITEM_TYPE_SYMLINK = "symbolic_link";

        public RawChangeSetDataProvider(ChangeSetConfigInput input, ChangeSetSyncDTO[] changeSets)
        {
            Input = input;
            ChangeSets = changeSets ?? new ChangeSetSyncDTO[0];
        }

        public ChangeSetConfigInput Input { get; private set; }

        public ChangeSetSyncDTO[] ChangeSets { get; private set; }

        /// <summary>
        /// Compare mode: the ids of the change sets that only context A holds, and only B.
        /// </summary>
        public string[] OnlyInA { get; private set; }

        public string[] OnlyInB { get; private set; }

        public string RepositoryURL
        {
            get { return Input.RepositoryURL; }
        }

        /// <summary>
        /// The workspace that owns the components shown: the context when it is a workspace, else
        /// the workspace or stream that both sides of a compare share.
        /// </summary>
        public string OwningWorkspaceID
        {
            get
            {
                return "workspace".Equals(Input.ContextIDType) && !String.IsNullOrEmpty(Input.ContextID)
                    ? Input.ContextID : Input.WorkspaceStreamContextID;
            }
        }

        /// <summary>
        /// Asks the file system client for the input's change sets with their changes (and the
        /// folders among them), resolved in the input's context when it names one. An input
        /// without change set ids gives no change sets.
        /// </summary>
        public static RawChangeSetDataProvider Load(ChangeSetConfigInput input, IProgressMonitor monitor)
        {
            monitor = ProgressMonitorUtil.BeginWork(monitor, ChangeSetExplorerResources.FetchingChangeSets, 1);
            try
            {
                if (input.Mode == ChangeSetConfigInput.COMPAREMODE)
                {
                    return LoadCompare(input, monitor);
                }
                if (input.ChangeSetIDs == null || input.ChangeSetIDs.Length == 0)
                {
                    return new RawChangeSetDataProvider(input, null);
                }
                ParmsGetChangeSets parms = new ParmsGetChangeSets
                {
                    repositoryUrl = input.RepositoryURL,
                    changeSetItemIds = input.ChangeSetIDs,
                    settings = new ParmsResolveChangeSet
                    {
                        context = String.IsNullOrEmpty(input.ContextID) ? null
                            : new ParmsContext { repositoryUrl = input.RepositoryURL, itemId = input.ContextID, type = input.ContextIDType },
                        includeChanges = true,
                        includeFoldersInChangeLists = true
                    }
                };
                ChangeSetSyncDTO[] changeSets = FilesystemClient.DefaultInstance.GetChangeSetDTOs(parms, new SubProgressMonitor(monitor, 1));
                if (!String.IsNullOrEmpty(input.ComponentID) && changeSets != null)
                {
                    changeSets = changeSets.Where(cs => input.ComponentID.Equals(cs.ComponentItemId)).ToArray();
                }
                return new RawChangeSetDataProvider(input, changeSets);
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// Compare mode: the change sets that only one of the two contexts holds, each side's
        /// resolved in the workspace or stream that owns its components.
        /// </summary>
        private static RawChangeSetDataProvider LoadCompare(ChangeSetConfigInput input, IProgressMonitor monitor)
        {
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(input.RepositoryURL);
            HashSet<string> a = ChangeSetsOf(repository, input.ContextA, input.ComponentContainerItemIdA, monitor);
            HashSet<string> b = ChangeSetsOf(repository, input.ContextB, input.ComponentContainerItemIdB, monitor);
            string[] onlyInA = a.Where(id => !b.Contains(id)).ToArray();
            string[] onlyInB = b.Where(id => !a.Contains(id)).ToArray();
            List<ChangeSetSyncDTO> changeSets = new List<ChangeSetSyncDTO>();
            changeSets.AddRange(ResolveChangeSets(input.RepositoryURL, onlyInA, ContainerOf(input.ContextA, input.ComponentContainerItemIdA), monitor));
            changeSets.AddRange(ResolveChangeSets(input.RepositoryURL, onlyInB, ContainerOf(input.ContextB, input.ComponentContainerItemIdB), monitor));
            return new RawChangeSetDataProvider(input, changeSets.ToArray()) { OnlyInA = onlyInA, OnlyInB = onlyInB };
        }

        /// <summary>
        /// The ids of the change sets that the context holds: for a workspace
        /// or stream, the change set histories of its components; for a snapshot, those of the
        /// components of its baselines in the workspace that owns it, up to each baseline's
        /// creation.
        /// </summary>
        private static HashSet<string> ChangeSetsOf(ITeamRepository repository, ParmsContext context, string containerItemId, IProgressMonitor monitor)
        {
            HashSet<string> changeSets = new HashSet<string>();
            if ("baselineset".Equals(context.type))
            {
                BaselineSet snapshot = ScmClient.DefaultInstance.GetBaselines(repository, containerItemId, monitor).FirstOrDefault(s => s.ItemId == context.itemId);
                if (snapshot == null)
                {
                    throw new ArgumentException(String.Format("No snapshot {0} in {1}", context.itemId, containerItemId));
                }
                foreach (BaselineDTO baseline in FilesystemClient.DefaultInstance.GetBaselines(repository, snapshot.BaselineItemIds.ToList(), monitor).BaselinesInRepository)
                {
                    Add(changeSets, ScmClient.DefaultInstance.GetComponentHistory(repository, containerItemId, baseline.ComponentItemId, monitor),
                        cs => cs.LastChangeDate <= baseline.CreationDate);
                }
            }
            else
            {
                foreach (string componentItemId in ScmClient.DefaultInstance.GetComponentIdsByWorkspace(repository, context.itemId, monitor))
                {
                    Add(changeSets, ScmClient.DefaultInstance.GetComponentHistory(repository, context.itemId, componentItemId, monitor), cs => true);
                }
            }
            return changeSets;
        }

        private static void Add(HashSet<string> changeSets, HistoryDTO history, Func<ChangeSetDTO, bool> held)
        {
            changeSets.UnionWith((history.ChangeSets ?? new ChangeSetDTO[0]).Where(held).Select(changeSet => changeSet.ItemId));
        }

        private static string ContainerOf(ParmsContext context, string containerItemId)
        {
            return "baselineset".Equals(context.type) ? containerItemId : context.itemId;
        }

        /// <summary>
        /// The change sets with their changes, resolved in the workspace.
        /// </summary>
        private static IEnumerable<ChangeSetSyncDTO> ResolveChangeSets(string repositoryUrl, string[] ids, string workspaceItemId, IProgressMonitor monitor)
        {
            if (ids.Length == 0)
            {
                return new ChangeSetSyncDTO[0];
            }
            ParmsGetChangeSets parms = new ParmsGetChangeSets
            {
                repositoryUrl = repositoryUrl,
                changeSetItemIds = ids,
                settings = new ParmsResolveChangeSet
                {
                    context = new ParmsContext { repositoryUrl = repositoryUrl, itemId = workspaceItemId, type = "workspace" },
                    includeChanges = true,
                    includeFoldersInChangeLists = true
                }
            };
            return FilesystemClient.DefaultInstance.GetChangeSetDTOs(parms, monitor) ?? new ChangeSetSyncDTO[0];
        }

        /// <summary>
        /// The components of the change sets, by id, with their names, in the order they first
        /// appear.
        /// </summary>
        public IList<KeyValuePair<string, string>> GetComponents()
        {
            return GetComponents(ChangeSets);
        }

        private static IList<KeyValuePair<string, string>> GetComponents(ChangeSetSyncDTO[] changeSets)
        {
            List<KeyValuePair<string, string>> components = new List<KeyValuePair<string, string>>();
            foreach (ChangeSetSyncDTO changeSet in changeSets)
            {
                if (!components.Any(c => c.Key == changeSet.ComponentItemId))
                {
                    components.Add(new KeyValuePair<string, string>(changeSet.ComponentItemId, changeSet.ComponentName));
                }
            }
            return components;
        }

        public IList<ChangeSetSyncDTO> GetChangeSets(string componentId)
        {
            return ChangeSets.Where(cs => cs.ComponentItemId == componentId).ToList();
        }

        /// <summary>
        /// The changes of the component's change sets by folder path, the paths sorted; each change
        /// with the change set that made it, in the order of the change sets.
        /// </summary>
        public SortedDictionary<string, List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>> GetStructuralChanges(string componentId)
        {
            SortedDictionary<string, List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>> folders =
                new SortedDictionary<string, List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>>(StringComparer.Ordinal);
            foreach (ChangeSetSyncDTO changeSet in GetChangeSets(componentId))
            {
                foreach (ChangeFolderSyncDTO folder in changeSet.Changes ?? new ChangeFolderSyncDTO[0])
                {
                    List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>> changes;
                    if (!folders.TryGetValue(folder.Path ?? String.Empty, out changes))
                    {
                        folders[folder.Path ?? String.Empty] = changes = new List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>();
                    }
                    foreach (ChangeSyncDTO change in folder.Changes ?? new ChangeSyncDTO[0])
                    {
                        changes.Add(new KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>(changeSet, change));
                    }
                }
            }
            return folders;
        }

        /// <summary>
        /// The tree of the changes page: component, change set, folder, changed item.
        /// </summary>
        public List<ChangesetTreeItem> CreateChangesTree()
        {
            if (Input.Mode != ChangeSetConfigInput.COMPAREMODE)
            {
                return CreateChangesTree(null, ChangeSets);
            }
            // Compare mode: a group for each context, holding the change sets that only it holds.
            List<ChangesetTreeItem> groups = new List<ChangesetTreeItem>();
            foreach (KeyValuePair<string, string[]> side in new[] { new KeyValuePair<string, string[]>(Input.OnlyInGroupNameA, OnlyInA),
                new KeyValuePair<string, string[]>(Input.OnlyInGroupNameB, OnlyInB) })
            {
                ChangesetTreeItem group = new ChangesetTreeItem(side.Key, null, ChangesetTreeItemType.GROUP, side.Value);
                foreach (ChangesetTreeItem componentItem in CreateChangesTree(group, ChangeSets.Where(cs => side.Value.Contains(cs.ChangeSetItemId)).ToArray()))
                {
                    group.Add(componentItem);
                }
                groups.Add(group);
            }
            return groups;
        }

        private List<ChangesetTreeItem> CreateChangesTree(ChangesetTreeItem parent, ChangeSetSyncDTO[] changeSets)
        {
            List<ChangesetTreeItem> roots = new List<ChangesetTreeItem>();
            foreach (KeyValuePair<string, string> component in GetComponents(changeSets))
            {
                ChangesetTreeItem componentItem = CreateComponentItem(component);
                componentItem.Parent = parent;
                foreach (ChangeSetSyncDTO changeSet in changeSets.Where(cs => cs.ComponentItemId == component.Key))
                {
                    ChangesetTreeItem changeSetItem = new ChangesetTreeItem(Comment(changeSet), componentItem, ChangesetTreeItemType.CHANGESET, changeSet,
                        changeSet.ChangeSetItemId, component.Key)
                    {
                        Property1 = changeSet.AuthorContributorName,
                        Property2 = changeSet.LastChangeFormattedDate,
                        IsIncoming = Input.IsInComing
                    };
                    componentItem.Add(changeSetItem);
                    foreach (ChangeFolderSyncDTO folder in changeSet.Changes ?? new ChangeFolderSyncDTO[0])
                    {
                        ChangesetTreeItem folderItem = new ChangesetTreeItem(folder.Path, changeSetItem, ChangesetTreeItemType.FOLDER, folder,
                            changeSet.ChangeSetItemId, component.Key);
                        changeSetItem.Add(folderItem);
                        foreach (ChangeSyncDTO change in folder.Changes ?? new ChangeSyncDTO[0])
                        {
                            folderItem.Add(CreateChangeItem(change, folderItem, changeSet, component.Key));
                        }
                    }
                }
                roots.Add(componentItem);
            }
            return roots;
        }

        /// <summary>
        /// The tree of the structural page: component, folder (across the change sets), changed
        /// item with the comment of its change set.
        /// </summary>
        public List<ChangesetTreeItem> CreateStructuralTree()
        {
            List<ChangesetTreeItem> roots = new List<ChangesetTreeItem>();
            foreach (KeyValuePair<string, string> component in GetComponents())
            {
                ChangesetTreeItem componentItem = CreateComponentItem(component);
                foreach (KeyValuePair<string, List<KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO>>> folder in GetStructuralChanges(component.Key))
                {
                    ChangeFolderSyncDTO folderDto = folder.Value.Count == 0 ? null : folder.Value[0].Key.Changes.First(f => (f.Path ?? String.Empty) == folder.Key);
                    ChangesetTreeItem folderItem = new ChangesetTreeItem(folder.Key, componentItem, ChangesetTreeItemType.FOLDER, folderDto, null, component.Key);
                    componentItem.Add(folderItem);
                    foreach (KeyValuePair<ChangeSetSyncDTO, ChangeSyncDTO> change in folder.Value)
                    {
                        ChangesetTreeItem changeItem = CreateChangeItem(change.Value, folderItem, change.Key, component.Key);
                        changeItem.Property2 = Comment(change.Key);
                        folderItem.Add(changeItem);
                    }
                }
                roots.Add(componentItem);
            }
            return roots;
        }

        private ChangesetTreeItem CreateComponentItem(KeyValuePair<string, string> component)
        {
            return new ChangesetTreeItem(component.Value, null, ChangesetTreeItemType.COMPONENT, component.Key, null, component.Key)
            {
                OwningWorkspaceID = OwningWorkspaceID,
                ContextID = Input.ContextID,
                ContextIDType = Input.ContextIDType
            };
        }

        private ChangesetTreeItem CreateChangeItem(ChangeSyncDTO change, ChangesetTreeItem parent, ChangeSetSyncDTO changeSet, string componentId)
        {
            ChangesetTreeItemType type = ITEM_TYPE_FOLDER.Equals(change.VersionableItemType) ? ChangesetTreeItemType.FOLDER
                : ITEM_TYPE_SYMLINK.Equals(change.VersionableItemType) ? ChangesetTreeItemType.SYMLINK : ChangesetTreeItemType.FILE;
            return new ChangesetTreeItem(change.VersionableName, parent, type, change, changeSet.ChangeSetItemId, componentId)
            {
                IsIncoming = Input.IsInComing
            };
        }

        private static string Comment(ChangeSetSyncDTO changeSet)
        {
            return String.IsNullOrEmpty(changeSet.ChangeSetComment) ? ChangeSetExplorerResources.NoComment : changeSet.ChangeSetComment;
        }
    }
}
