using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Text.RegularExpressions;
using System.Web;

using com.ibm.team.repository;
using com.ibm.team.repository.client.internalimpl;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;

using com.ibm.team.RTC.NET.diagnostic;

using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.client.rest.parameters;
using com.ibm.team.filesystem.client.operations;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.ui.handlers;
using com.ibm.team.foundation.core.io;
using com.ibm.team.foundation.core;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui.labels;
using com.ibm.team.filesystem.client.registry;

namespace com.ibm.team.filesystem.ui
{
    /// <summary>
    /// Holds only static methods and no fields of its own. All state lives in the TreeItem nodes
    /// passed in and in the shared instances it reads, such as
    /// TeamRepositoryClient.DefaultInstance, FilesystemClient.DefaultInstance,
    /// LockedResourcesCache.Instance and SyncCache.Instance.
    /// </summary>
    public class TreeItemsUtil
    {
        /// <summary>
        /// Entry point for a full refresh of everything below treeItemRoots. cfa is passed to each
        /// top-level node's Update call, and every node further down reads it back from its parent
        /// as parent.CFA, so one value reaches the whole tree. pendingPatchesDTO may be null, in
        /// which case no pending patches node is made.
        /// </summary>
        public static void PopulatePendingChanges(TreeItem treeItemRoots, string cfa, SyncViewDTO syncViewDTO, PendingPatchesDTO pendingPatchesDTO)
        {

            // The whole rebuild runs while holding the root's monitor. ModifyFlowDecorations and
            // UpdateBaseline lock the nodes they change in the same way, so code that locks the
            // same objects does not run in the middle of a rebuild of those objects.
            lock (treeItemRoots)
            {
                // With no sync view, or a null workspace array, every root child is removed, the
                // pending patches node included, even when pendingPatchesDTO holds patches. An
                // empty but non-null workspace array still goes on and can leave just the pending
                // patches node.
                if (syncViewDTO == null || syncViewDTO.Workspaces == null)
                {
                    treeItemRoots.Clear();
                    return;
                }

                PopulatePendingPatchesAndWorkspaces(treeItemRoots, cfa, pendingPatchesDTO, syncViewDTO.Workspaces);
            }
        }

        /// <summary>
        /// Given an ID of a component get the Treeitem which represents it.
        /// An ID is the value appended to component result item: 
        /// http://localhost:9080/jazz/rfile/_ERYcQP9vEd6-DoUdP43jQg=
        /// </summary>
        /// <param name="treeItemRoots"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public static TreeItem GetComponentTreeItemFromId(TreeItem treeItemRoots, string id)
        {
            // Only the direct children of treeItemRoots are checked, not deeper levels, so a
            // component nested under a workspace is found only when that workspace node itself is
            // passed in. Ids are compared with string equality on ComponentItemId; a null root or
            // no match returns null, and the first match in child order wins.
            if (treeItemRoots != null)
            {
                foreach (TreeItem cur in treeItemRoots)
                {
                    if (cur != null)
                    {
                        if (cur.Handle is ComponentSyncDTO)
                        {
                            ComponentSyncDTO syncDTO = cur.Handle as ComponentSyncDTO;
                            if (syncDTO != null)  // This should never be null
                            {
                                if (syncDTO.ComponentItemId == id)
                                {
                                    return cur;
                                }
                            }
                        }                    
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same direct-children search as GetComponentTreeItemFromId, but keyed on the integer Id
        /// of a WorkspaceSyncDTO. That is the same number GetId returns for the DTO and
        /// UpdateChildren uses to decide whether an old node can be reused.
        /// </summary>
        public static TreeItem GetWorkspaceTreeItemFromId(TreeItem treeItemRoots, int id)
        {
            if (treeItemRoots != null)
            {
                foreach (TreeItem cur in treeItemRoots)
                {
                    if (cur != null)
                    {
                        if (cur.Handle is WorkspaceSyncDTO)
                        {
                            WorkspaceSyncDTO syncDTO = cur.Handle as WorkspaceSyncDTO;
                            if (syncDTO != null)  // This should never be null
                            {
                                if (syncDTO.Id == id)
                                {
                                    return cur;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rearranges decorator slots after the default flow target changes. The item's own
        /// Decorator1 text moves to Decorator3. For each component child, the target workspace name
        /// goes into Decorator1 when the component flows to defaultFlowId and into Decorator4
        /// otherwise, and the text held in Decorator5 or Decorator6 moves to the slot that goes
        /// with that choice. Children whose handle is not a ComponentSyncDTO are left untouched.
        /// </summary>
        public static void ModifyFlowDecorations(TreeItem item, string defaultFlowId)
        {
            lock (item)
            {
                // Decorator1 is read before it is cleared so that its text survives in Decorator3.
                string defaultFlow = item.Decorator1;
                item.Decorator1 = string.Empty;
                item.Decorator3 = defaultFlow;
                foreach (TreeItem child in item)
                {
                    ComponentSyncDTO syncDTO = child.Handle as ComponentSyncDTO;
                    if (syncDTO != null)
                    {
                        // The name is taken from Decorator1, else Decorator4, else the DTO's
                        // TargetWorkspaceName; the ?? operator falls through only on null, not on
                        // an empty string.
                        string targetWorkspaceName = child.Decorator1 ?? child.Decorator4 ?? null;
                        if (syncDTO.TargetWorkspaceItemId != defaultFlowId)
                        {
                            child.Decorator1 = string.Empty;
                            child.Decorator4 = targetWorkspaceName ?? syncDTO.TargetWorkspaceName ?? string.Empty;
                            // The Decorator5 text is moved only when it is non-empty, so an empty
                            // slot never overwrites what Decorator6 already holds.
                            if (child.Decorator5 != null && child.Decorator5 != string.Empty)
                            {
                                child.Decorator6 = child.Decorator5;
                                child.Decorator5 = string.Empty;
                            }
                        }
                        else
                        {
                            child.Decorator1 = targetWorkspaceName ?? syncDTO.TargetWorkspaceName ?? string.Empty;
                            child.Decorator4 = string.Empty;
                            // Mirror of the branch above: a component that flows to the default
                            // target gets its Decorator6 text back into Decorator5, again only
                            // when that text is non-empty.
                            if (child.Decorator6 != null && child.Decorator6 != string.Empty)
                            {
                                child.Decorator5 = child.Decorator6;
                                child.Decorator6 = string.Empty;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the item as out of sync by replacing its Decorator2 text with the resource string;
        /// nothing else on the item or its children changes.
        /// </summary>
        public static void ModifyOutOfSyncDecorations(TreeItem item)
        {
            lock (item)
            {
                item.Decorator2 = FilesystemUIResources.ResourceOutOfSync;
            }
        }

        /// <summary>
        /// Rebuilds the root's children in four steps: capture every selected node in the whole
        /// tree, build the new child list with UpdateChildren, clear the root and update and re-add
        /// each node, then set the captured nodes selected again. The index i walks the array
        /// returned by UpdateChildren, whose order is the pending patches DTO first when present,
        /// then the workspaces in array order.
        /// </summary>
        private static void PopulatePendingPatchesAndWorkspaces(TreeItem treeItemRoots, string cfa, PendingPatchesDTO pendingPatchesDTO, WorkspaceSyncDTO[] workspaceDTOs)
        {
            List<TreeItem> selected = new List<TreeItem>();
            // Selection is gathered before anything is cleared. Because UpdateChildren hands back
            // the same TreeItem objects for DTOs whose id did not change, setting Selected on
            // those objects again carries the selection across the refresh.
            GetMultipleSelected(treeItemRoots, selected);

            int i = 0;
            // A pending patches node appears only when there is at least one patch; an empty
            // Patches array is handled the same as no patches at all.
            if (pendingPatchesDTO != null && pendingPatchesDTO.Patches != null && pendingPatchesDTO.Patches.Length > 0)
            {
                // we have a pending patches section
                TreeItem[] treeItems = UpdateChildren(treeItemRoots, new PendingPatchesDTO[] { pendingPatchesDTO }, workspaceDTOs, false);

                // Clearing has to come after UpdateChildren, which copies the current children to
                // find nodes it can reuse; clearing first would make every node new and drop its
                // expansion state. The returned array holds the patches node at index 0 and one
                // node per workspace after it. GetId has no case for PendingPatchesDTO and returns
                // 0, so the patches node itself is a fresh TreeItem on every refresh.
                treeItemRoots.Clear();
                UpdatePendingPatches(treeItems[i], pendingPatchesDTO, cfa);
                treeItemRoots.Add(treeItems[i]); 
                i++;
                // add the workspaces
                foreach (WorkspaceSyncDTO workspaceDTO in workspaceDTOs)
                {
                    // Each workspace node is filled completely, components and all, before it is
                    // added to the root.
                    UpdateWorkspace(treeItems[i], workspaceDTO, cfa);
                    treeItemRoots.Add(treeItems[i]);
                    i++;
                }
            }
            else
            {

                // no pending patches section, lets just repopulate the workspaces
                TreeItem[] treeItems = UpdateChildren(treeItemRoots, workspaceDTOs, false);
                // Same clear-after-UpdateChildren order as the branch above; without a patches
                // node, index 0 is the first workspace.
                treeItemRoots.Clear();
                foreach (WorkspaceSyncDTO workspaceDTO in workspaceDTOs)
                {
                    UpdateWorkspace(treeItems[i], workspaceDTO, cfa);
                    treeItemRoots.Add(treeItems[i]);
                    i++;
                }
            }
            // Reselection runs only after every node has been rebuilt and re-added, so it is not
            // undone by the Clear calls made during the rebuild.
            if (selected.Count > 0)
            {
                foreach (TreeItem treeItem in selected)
                {
                    treeItem.Selected = true;
                }
            }
        }

        /** Update Pending Patch node and its children nodes
         * */
        private static void UpdatePendingPatches(TreeItem pendingPatches, PendingPatchesDTO pendingPatchesDTO, string cfa)
        {
            // The pending patches node is labelled from resources, gets a null parent and keeps
            // the whole PendingPatchesDTO as its handle. Each patch is built by UpdateChangeSet,
            // which gives it type PATCH because this node's type is PENDING_PATCHES; patches are
            // built with locks never queried and never shown as offline.
            pendingPatches.Update(FilesystemUIResources.PendingPatches, TreeItemType.PENDING_PATCHES, null, pendingPatchesDTO, cfa);

            // A null Patches array empties the node. The caller in this class checks for a
            // non-empty array before getting here.
            if (pendingPatchesDTO.Patches == null)
            {
                pendingPatches.Clear();
                return;
            }

            // Patch nodes are matched to the old children by ChangeSetSyncDTO id before the node
            // is cleared, which keeps their expansion state across refreshes.
            TreeItem[] treeItems = UpdateChildren(pendingPatches, pendingPatchesDTO.Patches, false);

            pendingPatches.Clear();
            int i = 0;
            foreach (ChangeSetSyncDTO patch in pendingPatchesDTO.Patches)
            {
                TreeItem treeitem = treeItems[i];
                UpdateChangeSet(treeitem, pendingPatches, patch, false, false);
                pendingPatches.Add(treeitem);
                i++;
            }
        }

        /// <summary>
        /// Sets up one workspace node: its label, flow decorator and flow arrows, connection-name
        /// suffixes when source and target repositories differ, offline markers, overlays that
        /// summarise all components, and finally the component children. The offline flag worked
        /// out here is handed to the components and decides whether disabled image variants are
        /// used lower in the tree.
        /// </summary>
        private static void UpdateWorkspace(TreeItem workspace, WorkspaceSyncDTO workspaceDTO, string cfa)
        {
            ITeamRepository targetRepo = null;
            bool isOffline_targetworkspace = false;
            // Update is given a null parent, so the workspace node is the top of every Parent
            // chain that conflict and lock propagation later climbs.
            workspace.Update(workspaceDTO.WorkspaceName, TreeItemType.WORKSPACE, null, workspaceDTO, cfa);
            // Only flow decorator for foreign workspace.
            workspace.Decorator1 = workspaceDTO.TargetWorkspaceName;
            // Flow arrows are set only when a target workspace name exists; otherwise LeftFlow and
            // RightFlow are not touched here.
            if (workspace.Decorator1 != null && workspace.Decorator1 != string.Empty)
            {
                workspace.LeftFlow = "images\\outchg_obj.gif";
                workspace.RightFlow = "images\\inchg_obj.gif";
            }

            // Connection names are added only when a target URL exists and differs from the source
            // URL by plain string comparison. Example: workspace Dev on a repository whose
            // connection is named A, flowing to Stream on connection B, gives the name "Dev [A]"
            // and Decorator1 "Stream [B]". A repository missing from the current connection set is
            // named by the host part of its URL instead.
            if (
                // The target repository has been set, AND
                (workspaceDTO.TargetRepositoryUrl != null) &&
                // The target repository is different than the source repository
                ((workspaceDTO.RepositoryUrl != workspaceDTO.TargetRepositoryUrl)))
            {
                // Get the name of the workspace repository from the current connection set
                ITeamRepository workspaceRepo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(workspaceDTO.RepositoryUrl);
                // The Uri constructor runs only when the repository is not in the connection set,
                // and throws UriFormatException for a URL it cannot parse as absolute.
                string workspaceConnName = workspaceRepo != null ? workspaceRepo.ConnectionInfo.Name : new Uri(workspaceDTO.RepositoryUrl).Host;              
                
                // Add the connection name to the workspace name if it's different from the target's
                workspace.Name = workspace.Name + " [" + workspaceConnName + "]";

                // Get the name of the target repository from the current connection set
                Uri targetUri = new Uri(workspaceDTO.TargetRepositoryUrl);
                // targetRepo stays null unless this branch runs, so for a flow inside one
                // repository the offline test below falls back to the source login state.
                targetRepo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(workspaceDTO.TargetRepositoryUrl);
                string targetConnName = targetRepo != null ? targetRepo.ConnectionInfo.Name : targetUri.Host;

                // Add the connection name to the target's name
                workspace.Decorator1 = workspace.Decorator1 + " [" + targetConnName + "]";
            }

            // A target repository that is in the connection set but not logged in wraps the target
            // label with OfflineDecorator, a format string that receives the current label as its
            // only argument.
            if (targetRepo != null && targetRepo.State != TeamRepositoryState.STATE_LOGGED_IN)
            {
                isOffline_targetworkspace = true;
                workspace.Decorator1 = string.Format(FilesystemUIResources.OfflineDecorator, workspace.Decorator1);
            }
            // RepositoryLoggedIn describes the workspace's own repository; when it is false the
            // workspace name itself is wrapped with the offline text.
            if (!workspaceDTO.RepositoryLoggedIn)
            {
                workspace.Name = string.Format(FilesystemUIResources.OfflineDecorator, workspace.Name);
            }
            // Either side being offline switches both flow arrows to their disabled images,
            // replacing the ones chosen above.
            if (isOffline_targetworkspace || !(workspaceDTO.RepositoryLoggedIn))
            {
                workspace.LeftFlow = "images\\outchgdis_obj.gif";
                workspace.RightFlow = "images\\inchgdis_obj.gif";
            }
            // isOffline follows the target repository when one was resolved and the source
            // repository otherwise. Example: a resolved target that is logged in gives false
            // whatever the source state; with no resolved target, a logged-out source gives true.
            bool isOffline = ((targetRepo != null) && (isOffline_targetworkspace == true)) || ((targetRepo == null) && (!workspaceDTO.RepositoryLoggedIn));
            // Workspace glyphs are set before the components are built, so the conflict overlay
            // that PopulateChanges later pushes up the Parent chain replaces this node's Overlay1.
            UpdateWorkspaceGlyphs(workspaceDTO, workspace, isOffline);
            PopulateComponents(workspace, workspaceDTO, isOffline);
        }

        /// <summary>
        /// Builds one node per ComponentSyncDTO under the workspace node. For each component it
        /// sets the label, flow, merge and replaced decorators, icon and glyphs, works out the
        /// component's own offline flag, asks the lock cache whether any locks exist, builds the
        /// unresolved, outgoing, incoming and suspended group nodes, and re-adds them in that fixed
        /// order. children and componentDTOs share the index i because UpdateChildren returns nodes
        /// in DTO order.
        /// </summary>
        private static void PopulateComponents(TreeItem parent, WorkspaceSyncDTO workspaceDTO, bool isOffline_targetworkspace)
        {
            ComponentSyncDTO[] componentDTOs = workspaceDTO.Components;

            // A workspace with a null component array shows no components at all.
            if (componentDTOs == null)
            {
                parent.Clear();
                return;
            }

            // Old component nodes are matched by ComponentSyncDTO id before the workspace node is
            // cleared, so a component keeps its node and expansion state from one refresh to the
            // next.
            TreeItem[] children = UpdateChildren(parent, componentDTOs, false);

            parent.Clear();
            int i = 0;
            foreach (TreeItem child in children)
            {
                // componentDTOs[i] is the same DTO UpdateChildren already stored as this child's
                // handle.
                ComponentSyncDTO componentDTO = componentDTOs[i];
                // Each component starts from the workspace's offline flag and may override it
                // below.
                bool isOffline = isOffline_targetworkspace;
                // The component inherits the workspace's CFA through parent.CFA, and every node
                // below reads it from its own parent the same way.
                child.Update(componentDTO.ComponentName, TreeItemType.COMPONENT, parent, componentDTO, parent.CFA);
                child.Decorator1 = componentDTO.TargetWorkspaceName ?? string.Empty;
                // A component with its own target workspace name gets flow arrows and is treated
                // as online, whatever the workspace flag was.
                if (child.Decorator1 != null && child.Decorator1 != string.Empty)
                {
                    child.LeftFlow = "images\\outchg_obj.gif";
                    child.RightFlow = "images\\inchg_obj.gif";
                    isOffline = false;
                }

                // When the component names its own target repository, that repository settles the
                // flag: offline only when it is in the connection set and not logged in, online
                // otherwise, including when it is missing from the set.
                if (componentDTO.TargetRepositoryUrl != null)
                {
                    Uri targetUri = new Uri(componentDTO.TargetRepositoryUrl);
                    ITeamRepository targetRepo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(componentDTO.TargetRepositoryUrl);
                    string targetConnName = targetRepo != null ? targetRepo.ConnectionInfo.Name : targetUri.Host;
                    string targetName = (componentDTO.TargetWorkspaceName ?? string.Empty) + " [" + targetConnName + "]";
                    if (targetRepo != null && targetRepo.State != TeamRepositoryState.STATE_LOGGED_IN)
                    {
                        child.LeftFlow = "images\\outchgdis_obj.gif";
                        child.RightFlow = "images\\inchgdis_obj.gif";
                        isOffline = true;
                        targetName = string.Format(FilesystemUIResources.OfflineDecorator, targetName);
                    }
                    else
                    {
                        isOffline = false;
                    }
                    // Add the target repository/workspace a decorator if it's different from the owning repository
                    if (componentDTO.TargetRepositoryUrl != workspaceDTO.RepositoryUrl)
                    {
                        // The computed label, with connection name and any offline wrapping,
                        // replaces Decorator1 only when the target URL differs from the
                        // workspace's repository URL; otherwise the plain target workspace name
                        // set above stays.
                        child.Decorator1 = targetName;
                    }
                }

                // Decorator2 shows the number of merged changes across the outgoing change sets
                // and outgoing baselines; a replaced component shows the replaced text instead,
                // since that assignment comes second.
                child.Decorator2 = GetMergedDecorator(componentDTO);
                if (componentDTO.Replaced) child.Decorator2 = FilesystemUIResources.ReplacedDecorator;

                // Unloaded components get a distinct icon; for loaded ones the icon is not touched
                // here.
                if (!componentDTO.Loaded)
                {
                    child.Icon = "images\\compont_unld_obj.gif";
                }

                bool[] glyphFlags;
                // Clears the component's underlay and overlays and sets them again from its DTO,
                // before any group nodes are built below.
                UpdateComponentGlyphs(componentDTO, child, workspaceDTO, out glyphFlags, isOffline);

                // query for user/team locks under file content
                LockedResourcesCache.ComponentLockInfo componentLockInfo = LockedResourcesCache.Instance.GetLockInfoForComponent(componentDTO.ComponentItemId);
                // Locks are queried only when the cache reports at least one user or team lock in
                // this component, so components without locks skip every per-file cache lookup
                // made while building the children.
                bool queryForLocks = (componentLockInfo.UserLocksCount > 0 || componentLockInfo.TeamLocksCount > 0);

                // create and add all children
                TreeItem unresolvedNode = null;
                TreeItem outgoingNode = null;
                TreeItem incomingNode = null;
                TreeItem suspendedNode = null;

                // Group nodes are built before the component's children are cleared: each Make
                // method finds its existing child by type through UpdateChildren(TreeItem,
                // TreeItemType), which needs the old child list to reuse that node.
                if (componentDTO.Unresolved != null)
                {
                    unresolvedNode = MakeUnresolvedNode(componentDTO.Unresolved, child, queryForLocks, isOffline);
                }

                // An outgoing group appears when either array is non-null, even if both are empty.
                if (componentDTO.OutgoingChangeSetsAfterBasis != null || componentDTO.OutgoingBaselines != null)
                {
                    outgoingNode = MakeOutgoingNode(componentDTO, child, queryForLocks, isOffline);
                }

                // A replaced component gets an incoming group even with no incoming change sets or
                // baselines, so the replaced marker has a node to appear on.
                if (componentDTO.IncomingChangeSetsAfterBasis != null || componentDTO.IncomingBaselines != null || componentDTO.Replaced)
                {
                    incomingNode = MakeIncomingNode(componentDTO, child, queryForLocks);
                }

                if (componentDTO.Suspended != null)
                {
                    suspendedNode = MakeSuspendedNode(componentDTO.Suspended, child, queryForLocks);
                }

                // Groups whose DTO data is null are simply not re-added, so a group that
                // disappears from the DTO disappears from the tree.
                child.Clear();
                if (unresolvedNode != null)
                {
                    child.Add(unresolvedNode);
                }
                if (outgoingNode != null)
                {
                    child.Add(outgoingNode);
                }
                if (incomingNode != null)
                {
                    child.Add(incomingNode);
                }
                if (suspendedNode != null)
                {
                    child.Add(suspendedNode);
                }

                // The component is added before its lock glyphs are read; its UserLocks and
                // TeamLocks were already filled by UpdateLockFiles calls made while its children
                // were built.
                parent.Add(child);
                if (queryForLocks)
                {
                    UpdateLockGlyphs(child);
                }
                i++;
            }
        }

        /// <summary>
        /// Reuses or creates the single UNRESOLVED child of the component, stores the whole
        /// unresolved folder array as its handle, and fills it with one node per folder. Lock
        /// glyphs are set after the folders are built, because their files record lock ids on this
        /// node through UpdateLockFiles.
        /// </summary>
        private static TreeItem MakeUnresolvedNode(UnresolvedFolderSyncDTO[] unresolveds, TreeItem parent, bool queryForLocks, bool isOffline)
        {
            TreeItem unresolved = UpdateChildren(parent, TreeItemType.UNRESOLVED);
            unresolved.Update(FilesystemUIResources.Unresolved, TreeItemType.UNRESOLVED, parent, unresolveds, parent.CFA);
            PopulateUnresolvedFolders(unresolved, unresolveds, queryForLocks, isOffline);
            if (queryForLocks)
            {
                UpdateLockGlyphs(unresolved);
            }
            return unresolved;
        }

        /// <summary>
        /// One UNRESOLVED_FOLDER node per folder DTO, labelled with the folder path passed through
        /// LabelUtil.AddLRMinFilePath. Each folder's local changes and conflicts are added before
        /// that folder's own lock glyphs are read.
        /// </summary>
        private static void PopulateUnresolvedFolders(TreeItem parent, UnresolvedFolderSyncDTO[] unresolvedFolderDTOs, bool queryForLocks, bool isOffline)
        {
            // A null folder array leaves the unresolved node with no children.
            if (unresolvedFolderDTOs == null)
            {
                parent.Clear();
                return;
            }

            TreeItem[] unresolvedFolders = UpdateChildren(parent, unresolvedFolderDTOs, false);

            parent.Clear();
            int i = 0;
            foreach (TreeItem unresolvedFolder in unresolvedFolders)
            {
                UnresolvedFolderSyncDTO unresolvedFolderDTO = unresolvedFolderDTOs[i];
                unresolvedFolder.Update(LabelUtil.AddLRMinFilePath(unresolvedFolderDTO.Path), TreeItemType.UNRESOLVED_FOLDER, parent, unresolvedFolderDTO, parent.CFA);

                UpdateLocalChangesAndConflicts(unresolvedFolder, unresolvedFolderDTO, queryForLocks, isOffline);

                parent.Add(unresolvedFolder);
                if (queryForLocks)
                {
                    UpdateLockGlyphs(unresolvedFolder);
                }
                i++;
            }
        }

        /// <summary>
        /// Children are built from two arrays, local changes first and conflicts second, so one
        /// index i runs through both loops in that same order. Putting the conflict loop first
        /// would pair DTOs with the wrong nodes.
        /// </summary>
        private static void UpdateLocalChangesAndConflicts(TreeItem unresolvedFolder, UnresolvedFolderSyncDTO unresolvedFolderDTO, bool queryForLocks, bool isOffline)
        {
            TreeItem[] children = UpdateChildren(unresolvedFolder, unresolvedFolderDTO.LocalChanges, unresolvedFolderDTO.Conflicts, false);
            unresolvedFolder.Clear();
            int i = 0;
            if (unresolvedFolderDTO.LocalChanges != null)
            {
                foreach (LocalChangeSyncDTO localChangeDTO in unresolvedFolderDTO.LocalChanges)
                {
                    UpdateLocalChange(children[i], unresolvedFolder, localChangeDTO, queryForLocks, isOffline);
                    unresolvedFolder.Add(children[i]);
                    i++;
                }
                // The pending underlay marks the folder whenever its LocalChanges array is
                // non-null, even when it has no entries.
                unresolvedFolder.Underlay = "images\\pending_under.gif";
            }
            if (unresolvedFolderDTO.Conflicts != null)
            {
                foreach (ConflictSyncDTO conflictDTO in unresolvedFolderDTO.Conflicts)
                {
                    UpdateConflict(children[i], unresolvedFolder, conflictDTO, queryForLocks);
                    unresolvedFolder.Add(children[i]);
                    i++;
                }
            }
        }

        /// <summary>
        /// Sets up one local change node. Folders and symbolic links get their own icons; files are
        /// not given one here. Overlay1 takes the first match of addition, then an attribute,
        /// content or move change, then deletion, each in a disabled variant when offline. Example:
        /// a moved file whose content also changed shows the change overlay and, when OriginalPath
        /// is a valid repository path, a moved-from decorator.
        /// </summary>
        private static void UpdateLocalChange(TreeItem localChange, TreeItem parent, LocalChangeSyncDTO localChangeDTO, bool queryForLocks, bool isOffline)
        {
            localChange.Update(localChangeDTO.Name, TreeItemType.LOCALCHANGE, parent, localChangeDTO, parent.CFA);
            if (FilesystemClient.IsFolder(localChangeDTO))
            {
                localChange.Icon = "images\\folder_obj.gif";                
            }
            else if (FilesystemClient.IsSymLink(localChangeDTO))
            {
                localChange.Icon = "images\\symbolic_link.gif";               
            }
            localChange.Underlay = "images\\pending_under.gif";
            if (localChangeDTO.AdditionType)
            {
                if (isOffline)
                {
                    localChange.Overlay1 = "images\\outadddis_ovr.gif";
                }
                else
                {
                    localChange.Overlay1 = "images\\outadd_ovr.gif";
                }
            }
            else if (localChangeDTO.AttributesType || localChangeDTO.ContentType || localChangeDTO.MoveType)
            {
                if (isOffline)
                {
                    localChange.Overlay1 = "images\\outchgdis_ovr.gif";
                }
                else
                {
                    localChange.Overlay1 = "images\\outchg_ovr.gif";
                }
            }
            else if (localChangeDTO.DeletionType)
            {
                if (isOffline)
                {
                    localChange.Overlay1 = "images\\outdeldis_ovr.gif";
                }
                else
                {
                    localChange.Overlay1 = "images\\outdel_ovr.gif";
                }
            }

            // The moved-from text appears only when the earlier path passes
            // ResilientPath.ValidateRepositoryPath, so a move without a usable original path shows
            // no decorator.
            if (localChangeDTO.MoveType && ResilientPath.ValidateRepositoryPath(localChangeDTO.OriginalPath))
            {
                // Display the original/before path
                localChange.Decorator1 = string.Format(FilesystemUIResources.MovedFrom_Resource, localChangeDTO.OriginalPath);
            }
            
            // Local changes use TargetVersionableItemId as the lock key, whereas conflicts and
            // changes use VersionableItemId.
            if (queryForLocks)
            {
                UpdateLockFiles(localChange, localChangeDTO.TargetVersionableItemId);
            }
        }

        /// <summary>
        /// Sets up one conflict node: folder or symbolic link icon, and a decorator built from the
        /// outgoing and proposed conflict types in that order.
        /// </summary>
        private static void UpdateConflict(TreeItem conflict, TreeItem parent, ConflictSyncDTO conflictDTO, bool queryForLocks)
        {
            conflict.Update(conflictDTO.Name, TreeItemType.CONFLICT, parent, conflictDTO, parent.CFA);
            if (FilesystemClient.IsFolder(conflictDTO))
            {
                conflict.Icon = "images\\folder_obj.gif";
            }
            else if (FilesystemClient.IsSymLink(conflictDTO))
            {
                conflict.Icon = "images\\symbolic_link.gif";
            }

            conflict.Decorator1 = string.Format(FilesystemUIResources.ConflictDecorator, conflictDTO.ConflictTypeOutgoing, conflictDTO.ConflictTypeProposed);

            // The merge-conflict overlay goes on the conflict and on every ancestor up the Parent
            // chain, so the folder, unresolved group, component and workspace all show it; the
            // walk ends above the workspace, whose parent is null.
            TreeItem temp = conflict;
            while (temp != null)
            {
                temp.Overlay2 = "images\\merconflic_ovr.gif";
                temp = temp.Parent;
            }
            if (queryForLocks)
            {
                UpdateLockFiles(conflict, conflictDTO.VersionableItemId);
            }
        }

        /// <summary>
        /// Reuses or creates the component's outgoing group, typed OUTGOING_GROUP_DIS when offline
        /// and OUTGOING otherwise. The lookup is by type, so a node of the other type is not reused
        /// and a change in offline state yields a fresh group node. Change sets after the basis
        /// come first and outgoing baselines follow, matching the two arrays given to
        /// UpdateChildren.
        /// </summary>
        private static TreeItem MakeOutgoingNode(ComponentSyncDTO componentDTO, TreeItem parent, bool queryForLocks, bool isOffline)
        {
            TreeItem outgoing = UpdateChildren(parent, (isOffline) ? TreeItemType.OUTGOING_GROUP_DIS : TreeItemType.OUTGOING);
            outgoing.Update(FilesystemUIResources.Outgoing, (isOffline) ? TreeItemType.OUTGOING_GROUP_DIS : TreeItemType.OUTGOING, parent, null, parent.CFA);

            // The outgoing group repeats the component's merged-change count.
            outgoing.Decorator2 = GetMergedDecorator(componentDTO);

            TreeItem[] children = UpdateChildren(outgoing, componentDTO.OutgoingChangeSetsAfterBasis, componentDTO.OutgoingBaselines, false);

            outgoing.Clear();
            int i = 0;
            if (componentDTO.OutgoingChangeSetsAfterBasis != null)
            {
                foreach (ChangeSetSyncDTO changesetDTO in componentDTO.OutgoingChangeSetsAfterBasis)
                {
                    TreeItem treeitem = children[i];
                    UpdateChangeSet(treeitem, outgoing, changesetDTO, queryForLocks, isOffline);
                    outgoing.Add(treeitem);
                    i++;
                }
            }
            if (componentDTO.OutgoingBaselines != null)
            {
                foreach (BaselineSyncDTO baselineDTO in componentDTO.OutgoingBaselines)
                {
                    TreeItem treeitem = children[i];
                    UpdateBaseline(treeitem, outgoing, baselineDTO, queryForLocks, isOffline);
                    outgoing.Add(treeitem);
                    i++;
                }
            }

            if (queryForLocks)
            {
                UpdateLockGlyphs(outgoing);
            }
            return outgoing;
        }

        /// <summary>
        /// Incoming group node; its change sets and baselines are built with isOffline false, so
        /// incoming items never use the disabled images.
        /// </summary>
        private static TreeItem MakeIncomingNode(ComponentSyncDTO componentDTO, TreeItem parent, bool queryForLocks)
        {
            TreeItem incoming = UpdateChildren(parent, TreeItemType.INCOMING);
            incoming.Update(FilesystemUIResources.Incoming, TreeItemType.INCOMING, parent, null, parent.CFA);
            // A replaced component marks its incoming group with the replaced text.
            if (componentDTO.Replaced) { incoming.Decorator2 = FilesystemUIResources.ReplacedDecorator; }
            TreeItem[] children = UpdateChildren(incoming, componentDTO.IncomingChangeSetsAfterBasis, componentDTO.IncomingBaselines, false);

            incoming.Clear();
            int i = 0;
            if (componentDTO.IncomingChangeSetsAfterBasis != null)
            {
                foreach (ChangeSetSyncDTO changesetDTO in componentDTO.IncomingChangeSetsAfterBasis)
                {
                    TreeItem treeitem = children[i];
                    UpdateChangeSet(treeitem, incoming, changesetDTO, queryForLocks, false);
                    incoming.Add(treeitem);
                    i++;
                }
            }
            if (componentDTO.IncomingBaselines != null)
            {
                foreach (BaselineSyncDTO baselineDTO in componentDTO.IncomingBaselines)
                {
                    TreeItem treeitem = children[i];
                    UpdateBaseline(treeitem, incoming, baselineDTO, queryForLocks, false);
                    incoming.Add(treeitem);
                    i++;
                }
            }

            if (queryForLocks)
            {
                UpdateLockGlyphs(incoming);
            }
            return incoming;
        }

        /// <summary>
        /// Suspended change sets go under a SUSPENDED group whose handle is the DTO array; they are
        /// built with isOffline false and reuse nodes by change set id like the other groups.
        /// </summary>
        private static TreeItem MakeSuspendedNode(ChangeSetSyncDTO[] suspendeds, TreeItem parent, bool queryForLocks)
        {
            TreeItem suspended = UpdateChildren(parent, TreeItemType.SUSPENDED);
            suspended.Update(FilesystemUIResources.Suspended, TreeItemType.SUSPENDED, parent, suspendeds, parent.CFA);

            if (suspendeds == null)
            {
                parent.Clear();
                return suspended;
            }

            TreeItem[] children = UpdateChildren(suspended, suspendeds, false);

            suspended.Clear();
            int i = 0;
            foreach (ChangeSetSyncDTO suspend in suspendeds)
            {
                TreeItem treeitem = children[i];
                UpdateChangeSet(treeitem, suspended, suspend, queryForLocks, false);
                suspended.Add(treeitem);
                i++;
            }

            if (queryForLocks)
            {
                UpdateLockGlyphs(suspended);
            }
            return suspended;
        }

        /// <summary>
        /// Sets up one baseline node under an outgoing or incoming group. The label is
        /// BaselineDisplayName formatted with the baseline id and name, and Decorator1 holds the
        /// creation date. If the DTO's change sets are not resolved yet the node gets a single
        /// placeholder child; otherwise it gets one change set child per DTO.
        /// </summary>
        internal static void UpdateBaseline(TreeItem baseline, TreeItem parent, BaselineSyncDTO baselineDTO, bool queryForLocks, bool isOffline)
        {
            lock (baseline)
            {
                string name = string.Format(FilesystemUIResources.BaselineDisplayName, baselineDTO.BaselineId, baselineDTO.BaselineName);

                if (parent.Type == TreeItemType.OUTGOING_GROUP_DIS || parent.Type == TreeItemType.OUTGOING)
                {
                    baseline.Update(name, TreeItemType.OUTGOING_BASELINE, parent, baselineDTO, parent.CFA);
                }
                else if (parent.Type == TreeItemType.INCOMING)
                {
                    baseline.Update(name, TreeItemType.INCOMING_BASELINE, parent, baselineDTO, parent.CFA);
                }

                baseline.Decorator1 = baselineDTO.CreationDate;

                // The placeholder is a new UNKNOWN node labelled FetchingChangeSets. Searches in
                // this class call ExpandChildrenHandler.FetchBaseline for baselines whose
                // ChangeSetsResolved is false before descending into them.
                if (!baselineDTO.ChangeSetsResolved)
                {
                    baseline.Clear();
                    baseline.Add(new TreeItem(FilesystemUIResources.FetchingChangeSets, TreeItemType.UNKNOWN, baseline, null, parent.CFA));
                    return;
                }

                // Resolved but null change sets leave the baseline without children.
                if (baselineDTO.ChangeSets == null)
                {
                    baseline.Clear();
                    return;
                }

                TreeItem[] children = UpdateChildren(baseline, baselineDTO.ChangeSets, false);

                baseline.Clear();
                int i = 0;
                foreach (ChangeSetSyncDTO changesetDTO in baselineDTO.ChangeSets)
                {
                    TreeItem treeitem = children[i];
                    // Each change set under a baseline takes its kind from the baseline node's
                    // type, outgoing or incoming, through UpdateChangeSet.
                    UpdateChangeSet(treeitem, baseline, changesetDTO, queryForLocks, isOffline);
                    baseline.Add(treeitem);
                    i++;
                }
            }
        }

        /// <summary>
        /// Sets up a change set node. Its type follows the parent: PATCH under pending patches,
        /// OUTGOING_CHANGESET under outgoing groups or outgoing baselines, INCOMING_CHANGESET under
        /// incoming ones, SUSPENDED_CHANGESET under the suspended group. The label starts as the
        /// comment, may be combined with the first work item or link and a hidden-changes count,
        /// and then folders and linked items are added as children.
        /// </summary>
        internal static void UpdateChangeSet(TreeItem changeset, TreeItem parent, ChangeSetSyncDTO changesetDTO, bool queryForLocks, bool isOffline)
        {
            if (parent.Type == TreeItemType.PENDING_PATCHES)
            {
                changeset.Update(changesetDTO.ChangeSetComment, TreeItemType.PATCH, parent, changesetDTO, parent.CFA);
            }
            else if (parent.Type == TreeItemType.OUTGOING || parent.Type == TreeItemType.OUTGOING_GROUP_DIS || parent.Type == TreeItemType.OUTGOING_BASELINE)
            {
                changeset.Update(changesetDTO.ChangeSetComment, TreeItemType.OUTGOING_CHANGESET, parent, changesetDTO, parent.CFA);
            }
            else if (parent.Type == TreeItemType.INCOMING || parent.Type == TreeItemType.INCOMING_BASELINE)
            {
                changeset.Update(changesetDTO.ChangeSetComment, TreeItemType.INCOMING_CHANGESET, parent, changesetDTO, parent.CFA);
            }
            else if (parent.Type == TreeItemType.SUSPENDED)
            {
                changeset.Update(changesetDTO.ChangeSetComment, TreeItemType.SUSPENDED_CHANGESET, parent, changesetDTO, parent.CFA);
            }

            // Outgoing change sets may show the author, a merged-change count, a current marker
            // when the DTO id equals the component's CurrentOutgoingChangeSetItemId, and the
            // complete icon when the change set is not active.
            if (changeset.Type == TreeItemType.OUTGOING_CHANGESET)
            {
                // The repository is looked up by the change set's RepositoryUrl; one that is not
                // in the connection set shows no author.
                ITeamRepository teamRepo = TeamRepositoryClient.DefaultInstance.GetTeamRepository(changesetDTO.RepositoryUrl);

                if (teamRepo != null)
                {
                    Contributor creator = TeamRepositoryClient.DefaultInstance.GetCurrentLoggedInContributor(teamRepo);

                    // only show author's name if it's not the current contributor (bug 262039)
                    if (creator != null && !string.Equals(creator.ItemId, changesetDTO.AuthorContributorItemId))
                    {                        
                        changeset.Decorator1 = changesetDTO.AuthorContributorName;                        
                    }
                }

                // Decorator2 holds the number of merged changes across all of the change set's
                // folders, or null when there are none.
                changeset.Decorator2 = GetMergedDecorator(changesetDTO);

                // When FindHandleOfType finds no ComponentSyncDTO the method returns here, so the
                // label, children and lock glyphs below are not updated for this node.
                ComponentSyncDTO componentSyncDTO = changeset.FindHandleOfType<ComponentSyncDTO>();
                if (componentSyncDTO == null)
                {
                    return;
                }
                if (changesetDTO.ChangeSetItemId.Equals(componentSyncDTO.CurrentOutgoingChangeSetItemId))
                {
                    changeset.Overlay2 = "images\\current_ovr.gif";
                }
                if (!changesetDTO.IsActive)
                {
                    changeset.Icon = "images\\compchange.gif";
                }
            }
            else if (changeset.Type == TreeItemType.INCOMING_CHANGESET)
            {
                // Incoming change sets always show the author and the formatted last-change date.
                changeset.Decorator1 = changesetDTO.AuthorContributorName;
                changeset.Decorator2 = changesetDTO.LastChangeFormattedDate;
            }
            else if (changeset.Type == TreeItemType.SUSPENDED_CHANGESET)
            {
                changeset.Decorator1 = changesetDTO.AuthorContributorName;
                // Suspended change sets show the author and, when complete, the complete icon, but
                // no date.
                if (!changesetDTO.IsActive)
                {
                    changeset.Icon = "images\\compchange.gif";
                }
            }


            // Patch nodes skip this naming step and keep the plain comment. For the other three
            // kinds the first work item label wins, then the first link's description, and a
            // change set with neither and an empty comment gets the EnterComment prompt text.
            if ((changeset.Type == TreeItemType.OUTGOING_CHANGESET || changeset.Type == TreeItemType.INCOMING_CHANGESET || changeset.Type == TreeItemType.SUSPENDED_CHANGESET))
            {
                if (changesetDTO.WorkItems != null && changesetDTO.WorkItems.Length > 0)
                {                    
                    FillChangesetValue(changeset, changesetDTO.WorkItems[0].Label);
                }
                else if (changesetDTO.OslcLinks != null && changesetDTO.OslcLinks.Length > 0)
                {                    
                    // decodedDescription stays null for a null or empty description, so the ??
                    // below passes the raw value through unchanged.
                    string decodedDescription = null;
                    if (!string.IsNullOrEmpty(changesetDTO.OslcLinks[0].LocalDescription))  // When no title is specified in the UI, this ends up to be an empty string
                    {
                        // HtmlDecode turns HTML entities such as &amp; back into their characters
                        // before the text is shown.
                        decodedDescription = HttpUtility.HtmlDecode(changesetDTO.OslcLinks[0].LocalDescription);
                    }
                    FillChangesetValue(changeset, decodedDescription ?? changesetDTO.OslcLinks[0].LocalDescription);
                }
                else if (changeset.Name.Equals(string.Empty))
                {
                    changeset.Name = FilesystemUIResources.EnterComment;
                }
            }

            // Example: a label "Fix" with 3 hidden changes becomes
            // ChangeSetDisplayNameWithHiddenChanges formatted with "Fix" and 3. This runs after
            // the work item naming, so the count is added to the combined label.
            if (changesetDTO.HiddenChanges > 0)
            {
                changeset.Name = string.Format(FilesystemUIResources.ChangeSetDisplayNameWithHiddenChanges, changeset.Name, changesetDTO.HiddenChanges);
            }
            // Children are rebuilt before this node's lock glyphs are read, since UpdateLockFiles
            // on the changes below fills UserLocks and TeamLocks on this node.
            UpdateChangesetWorkItemAndFolders(changeset, changesetDTO, queryForLocks, isOffline);
            if (queryForLocks)
            {
                UpdateLockGlyphs(changeset);
            }
        }

        /// <summary>
        /// Combines the comment already in the node's Name with a work item or link label. With a
        /// non-empty comment, both parts are wrapped in the Unicode left-to-right mark and
        /// formatted with ChangeSetDisplayName, the label as first argument and the comment as
        /// second; with an empty comment the label alone becomes the name.
        /// </summary>
        private static void FillChangesetValue(TreeItem changeset, string valueLabel)
        {
            if (!changeset.Name.Equals(string.Empty))
            {
                // For Bug 260683 Avoiding the creation of Studio changesets whose changeset names start with '[' 
                // this is done so that the Team Concert Service change history feature can provide appropriate behaviour
                string safeChangeSetName = (char)0x200E + valueLabel + (char)0x200E;   // LTR = \u200E
                string safeValueName = (char)0x200E + changeset.Name + (char)0x200E;   // LTR = \u200E
                changeset.Name = String.Format(FilesystemUIResources.ChangeSetDisplayName, safeChangeSetName, safeValueName);
            }
            else
            {
                changeset.Name = valueLabel;
            }
        }

        /// <summary>
        /// Rebuilds a change set's children: one node per change folder, then one per work item,
        /// then one per link. That is the order UpdateChildren returns them, since folders are its
        /// first array and the merged work item and link array its second. Overlay1 reflects how
        /// many work items and links are attached.
        /// </summary>
        private static void UpdateChangesetWorkItemAndFolders(TreeItem changeset, ChangeSetSyncDTO changesetDTO, bool queryForLocks, bool isOffline)
        {
            int workitemCount = (changesetDTO.WorkItems != null ? changesetDTO.WorkItems.Length : 0);
            int changerequestCount = (changesetDTO.OslcLinks != null ? changesetDTO.OslcLinks.Length : 0);
            int totalValueCount = workitemCount + changerequestCount;
            // Work items and links are copied into one object array, work items first, so a single
            // UpdateChildren call can match both kinds. Example: 2 work items and 1 link give an
            // array of length 3 with the link at index 2.
            object[] valueDTOs = Array.CreateInstance(typeof(object), totalValueCount) as object[];
            if (workitemCount > 0)
            {
                Array.Copy(changesetDTO.WorkItems, valueDTOs, workitemCount);
            }
            if (changerequestCount > 0)
            {
                Array.Copy(changesetDTO.OslcLinks, 0, valueDTOs, workitemCount, changerequestCount);
            }

            TreeItem[] children = UpdateChildren(changeset, changesetDTO.Changes, valueDTOs, false);

            changeset.Clear();

            int i = 0;
            // Example: no attached items clears Overlay1, one item gives the single plus overlay,
            // and three give the many overlay.
            if (totalValueCount == 0)
            {
                changeset.Overlay1 = null;
            }
            else if (totalValueCount == 1)
            {
                changeset.Overlay1 = "images\\chng-plus_ovr.gif";
            }
            else
            {
                changeset.Overlay1 = "images\\chng-plus-many_ovr.gif";
            }
            // Folders come first in children, so this loop starts at index 0 and leaves i pointing
            // at the first work item node.
            if (changesetDTO.Changes != null)
            {
                foreach (ChangeFolderSyncDTO changeFolderDTO in changesetDTO.Changes)
                {
                    UpdateChangeFolder(children[i], changeset, changeFolderDTO, queryForLocks, isOffline);
                    changeset.Add(children[i]);
                    i++;
                }
            }

            if (changesetDTO.WorkItems != null)
            {
                foreach (WorkItemSyncDTO workitem in changesetDTO.WorkItems)
                {
                    // Work item children are labelled with the work item label and typed WORKITEM.
                    UpdateChangeValue(children[i], changeset, workitem.Label, TreeItemType.WORKITEM, workitem);
                    changeset.Add(children[i]);
                    i++;
                }
            }

            if (changesetDTO.OslcLinks != null)
            {
                foreach (OslcLinkDTO oslcProvision in changesetDTO.OslcLinks)
                {
                    // Each link child is labelled with its decoded description followed by the
                    // target host in brackets; a link described as Crash whose target host is h1
                    // gives "Crash [h1]". The Uri constructor throws for a TargetUri that is not
                    // an absolute URI.
                    string decodedDescription = string.Empty;
                    if (!string.IsNullOrEmpty(oslcProvision.LocalDescription))
                    {
                        decodedDescription = HttpUtility.HtmlDecode(oslcProvision.LocalDescription);
                    }
                    string value = decodedDescription + " [" + new Uri(oslcProvision.TargetUri).Host + "]";
                    UpdateChangeValue(children[i], changeset, value, TreeItemType.CHANGE_REQUEST, oslcProvision);
                    changeset.Add(children[i]);
                    i++;
                }
            }

            // if outgoing changeset make sure it reflects the CurrentOutgoingChangeSetItemId
            if (changeset.Type == TreeItemType.OUTGOING_CHANGESET)
            {
                // The current marker is set or cleared again here, so a change set that is no
                // longer the current one loses the overlay; UpdateChangeSet only ever sets it.
                ComponentSyncDTO componentDTO = changeset.FindHandleOfType<ComponentSyncDTO>();
                if (componentDTO != null && changesetDTO.ChangeSetItemId.Equals(componentDTO.CurrentOutgoingChangeSetItemId))
                {
                    changeset.Overlay2 = "images\\current_ovr.gif";
                }
                else
                {
                    changeset.Overlay2 = null;
                }
            }
        }

        /// <summary>
        /// Lets work items and links be set up through the same Update call with their own
        /// TreeItemType and DTO as handle.
        /// </summary>
        private static void UpdateChangeValue(TreeItem changeValue, TreeItem parent, string label, TreeItemType itemType, object handle)
        {
            changeValue.Update(label, itemType, parent, handle, parent.CFA);
        }

        /// <summary>
        /// Sets up a change folder node labelled with its path. Its type mirrors the parent change
        /// set kind, and only outgoing folders show a merged-change count. Changes are built by
        /// PopulateChanges using the parent change set's type, and lock glyphs are read afterwards,
        /// except under patches, which never query locks.
        /// </summary>
        private static void UpdateChangeFolder(TreeItem changeFolder, TreeItem parent, ChangeFolderSyncDTO changeFolderDTO, bool queryForLocks, bool isOffline)
        {
            if (parent.Type == TreeItemType.PATCH)
            {
                changeFolder.Update(LabelUtil.AddLRMinFilePath(changeFolderDTO.Path), TreeItemType.PATCH_FOLDER, parent, changeFolderDTO, parent.CFA);
            }
            else if (parent.Type == TreeItemType.OUTGOING_CHANGESET)
            {
                changeFolder.Update(LabelUtil.AddLRMinFilePath(changeFolderDTO.Path), TreeItemType.OUTGOING_FOLDER, parent, changeFolderDTO, parent.CFA);
                changeFolder.Decorator2 = GetMergedDecorator(changeFolderDTO);
            }
            else if (parent.Type == TreeItemType.INCOMING_CHANGESET)
            {
                changeFolder.Update(LabelUtil.AddLRMinFilePath(changeFolderDTO.Path), TreeItemType.INCOMING_FOLDER, parent, changeFolderDTO, parent.CFA);                
            }
            else if (parent.Type == TreeItemType.SUSPENDED_CHANGESET)
            {
                changeFolder.Update(LabelUtil.AddLRMinFilePath(changeFolderDTO.Path), TreeItemType.SUSPENDED_FOLDER, parent, changeFolderDTO, parent.CFA);
            }

            PopulateChanges(changeFolderDTO.Changes, changeFolder, parent.Type, queryForLocks, isOffline);

            if (parent.Type != TreeItemType.PATCH)
            {
                if (queryForLocks)
                {
                    UpdateLockGlyphs(changeFolder);
                }
            }
        }

        /// <summary>
        /// Builds one node per change under a folder. changesetType is the type of the change set
        /// above the folder and decides the node type, the source of its label and which overlay
        /// set is used.
        /// </summary>
        private static void PopulateChanges(ChangeSyncDTO[] changes, TreeItem parent, TreeItemType changesetType, bool queryForLocks, bool isOffline)
        {
            TreeItem[] treeItems = UpdateChildren(parent, changes, false);

            parent.Clear();
            int i = 0;
            foreach (ChangeSyncDTO changeDTO in changes)
            {
                TreeItem treeItem = treeItems[i];

                // Patch changes are named by the file name part of PathHint when it is a valid
                // file path, otherwise by the versionable name. Example: a PathHint of a/b/c.txt
                // gives c.txt.
                if (changesetType == TreeItemType.PATCH)
                {
                    string name;
                    if (ResilientPath.ValidateFilePath(changeDTO.PathHint))
                    {
                        name = System.IO.Path.GetFileName(changeDTO.PathHint);
                    }
                    else
                    {
                        name = changeDTO.VersionableName;
                    }
                    treeItem.Update(name, TreeItemType.CHANGE_PATCH, parent, changeDTO, parent.CFA);
                    treeItem.Decorator2 = GetPatchDecorator(changeDTO);
                }
                else if (changesetType == TreeItemType.OUTGOING_CHANGESET)
                {
                    treeItem.Update(changeDTO.VersionableName, TreeItemType.CHANGE_OUTGOING, parent, changeDTO, parent.CFA);
                    // Display Renamed From information
                    if (changeDTO.MoveType && ResilientPath.ValidateRepositoryPath(changeDTO.PathHint))
                    {
                        // A move shows where the item came from, using PathHint as the earlier
                        // path when it is a valid repository path.
                        treeItem.Decorator1 = string.Format(FilesystemUIResources.MovedFrom_Resource, changeDTO.PathHint);
                    }
                    treeItem.Decorator2 = GetMergedDecorator(changeDTO);
                }
                else if (changesetType == TreeItemType.INCOMING_CHANGESET)
                {
                    treeItem.Update(changeDTO.VersionableName, TreeItemType.CHANGE_INCOMING, parent, changeDTO, parent.CFA);
                }
                else if (changesetType == TreeItemType.SUSPENDED_CHANGESET)
                {
                    treeItem.Update(changeDTO.VersionableName, TreeItemType.CHANGE_SUSPENDED, parent, changeDTO, parent.CFA);
                }

                // Icons are chosen the same way for every change kind: folders and symbolic links
                // get their own, files keep the default.
                if (FilesystemClient.IsFolder(changeDTO))
                {
                    treeItem.Icon = "images\\folder_obj.gif";
                }
                else if (FilesystemClient.IsSymLink(changeDTO))
                {
                    treeItem.Icon = "images\\symbolic_link.gif";
                }

                // A potential conflict takes precedence over the direction overlays: an add, a
                // delete or any other change each gets its conflict overlay, and outside patches
                // every ancestor gets the generic conflict overlay as Overlay1, replacing the in
                // or out overlay set earlier on the component and workspace.
                if (changeDTO.PotentialConflict)
                {
                    if (changeDTO.AddType)
                    {
                        treeItem.Overlay1 = "images\\conadd_ovr.gif";
                    }
                    else if (changeDTO.DeleteType)
                    {
                        treeItem.Overlay1 = "images\\condel_ovr.gif";
                    }
                    else if (changeDTO.ModifyType || changeDTO.MoveType || changeDTO.NoopType)
                    {
                        treeItem.Overlay1 = "images\\conchg_ovr.gif";
                    }
                    if (changesetType != TreeItemType.PATCH)
                    {
                        // show confilict overlays up the tree
                        TreeItem temp = treeItem.Parent;
                        while (temp != null)
                        {
                            temp.Overlay1 = "images\\conf_ovr.gif";
                            temp = temp.Parent;
                        }
                    }
                }
                else if (changesetType == TreeItemType.OUTGOING_CHANGESET)
                {
                    if (changeDTO.AddType)
                    {
                        // Outgoing overlays use the disabled variants when the offline flag handed
                        // down from the component is set.
                        treeItem.Overlay1 = (isOffline) ? "images\\outadddis_ovr.gif" : "images\\outadd_ovr.gif";
                    }
                    else if (changeDTO.DeleteType)
                    {
                        treeItem.Overlay1 = (isOffline) ? "images\\outdeldis_ovr.gif" : "images\\outdel_ovr.gif";
                    }
                    else if (changeDTO.ModifyType || changeDTO.MoveType || changeDTO.NoopType)
                    {
                        treeItem.Overlay1 = (isOffline) ? "images\\outchgdis_ovr.gif" : "images\\outchg_ovr.gif";
                    }
                }
                else if (changesetType == TreeItemType.INCOMING_CHANGESET || changesetType == TreeItemType.SUSPENDED_CHANGESET)
                {
                    // Incoming and suspended changes share the incoming overlay set and ignore the
                    // offline flag.
                    if (changeDTO.AddType)
                    {
                        treeItem.Overlay1 = "images\\inadd_ovr.gif";
                    }
                    else if (changeDTO.DeleteType)
                    {
                        treeItem.Overlay1 = "images\\indel_ovr.gif";
                    }
                    else if (changeDTO.ModifyType || changeDTO.MoveType || changeDTO.NoopType)
                    {
                        treeItem.Overlay1 = "images\\inchg_ovr.gif";
                    }
                }
                i++;
                parent.Add(treeItem);

                // Patches never query locks; every other change looks up its VersionableItemId in
                // the lock cache for its component.
                if (changesetType != TreeItemType.PATCH)
                {
                    if (queryForLocks)
                    {
                        UpdateLockFiles(treeItem, changeDTO.VersionableItemId);
                    }
                }
            }
        }

        /// <summary>
        /// Collects pending patches for each repository the workspaces live on. Only the first
        /// workspace seen per repository URL is used as the lookup context, so each repository is
        /// asked once. Example: three workspaces where two share a repository give two
        /// GetPendingPatches calls, and the patches from both are concatenated into one new
        /// PendingPatchesDTO. Returns null only when workspaceDTOs is null.
        /// </summary>
        public static PendingPatchesDTO GetPendingPatches(string cfa, WorkspaceSyncDTO[] workspaceDTOs, IProgressMonitor monitor)
        {
            RTCTrace.Msg(TraceLevel.Info, "Executing TreeItemsUtil.GetPendingPatches()...");
            if (workspaceDTOs == null)
            {
                return null;
            }

            // create dictionary of repository URLs to workspace IDs (without duplicates)
            Dictionary<string, string> workspaces = new Dictionary<string, string>();
            foreach (WorkspaceSyncDTO workspaceDTO in workspaceDTOs)
            {
                if (!workspaces.ContainsKey(workspaceDTO.RepositoryUrl))
                {
                    workspaces.Add(workspaceDTO.RepositoryUrl, workspaceDTO.WorkspaceItemId);
                }
            }

            List<ChangeSetSyncDTO> pendingPatches = new List<ChangeSetSyncDTO>();

            ParmsPendingPatches parms;
            PendingPatchesDTO dto;

            foreach (KeyValuePair<string, string> kvp in workspaces)
            {
                parms = new ParmsPendingPatches();
                parms.repositoryUrl = kvp.Key;
                parms.settings = new ParmsResolveChangeSet();
                parms.settings.context = new ParmsContext();
                parms.settings.context.repositoryUrl = kvp.Key;
                parms.settings.context.itemId = kvp.Value;
                // The request carries the workspace id as a context of type workspace and asks for
                // changes and for folders in change lists to be included.
                parms.settings.context.type = "workspace";
                parms.settings.includeChanges = true;
                parms.settings.includeFoldersInChangeLists = true;

                dto = FilesystemClient.DefaultInstance.GetPendingPatches(cfa, parms, monitor);
                // A null result or null Patches from one repository is skipped, and the patches
                // already gathered from the others are kept.
                if (dto != null && dto.Patches != null)
                {
                    pendingPatches.AddRange(dto.Patches);
                }
            }

            // The result always has a non-null Patches array, empty when no repository returned
            // patches; PopulatePendingPatchesAndWorkspaces then shows no patches node.
            return new PendingPatchesDTO() { Patches = pendingPatches.ToArray() }; ;
        }

        
        /// <summary>
        /// Computes a component's status flags and, when component is not null, its underlay and
        /// overlays. glyphFlags holds four entries: index 0 local changes in any unresolved folder,
        /// 1 conflicts, 2 outgoing, 3 incoming. UpdateWorkspaceGlyphs calls this with a null
        /// component only to get the flags, which is why every write to the node is guarded.
        /// </summary>
        private static TreeItem UpdateComponentGlyphs(ComponentSyncDTO componentDTO, TreeItem component, WorkspaceSyncDTO workspaceDTO, out bool[] glyphFlags, bool isOffline)
        {
            // A new flags array is made on every call, so the out variable never carries values
            // from an earlier component.
            glyphFlags = new bool[4];
            // reset all the underlays/overlays
            if (component != null)
            {
                component.Underlay = null;
                component.Overlay1 = null;
                component.Overlay2 = null;
            }

            // Every unresolved folder is inspected; one folder with local changes and another with
            // conflicts together set both the underlay and the conflict overlay.
            if (componentDTO.Unresolved != null && componentDTO.Unresolved.Length > 0)
            {
                foreach (UnresolvedFolderSyncDTO folderDTO in componentDTO.Unresolved)
                {
                    if (folderDTO.LocalChanges != null && folderDTO.LocalChanges.Length > 0)
                    {
                        if (component != null)
                        {
                            component.Underlay = "images\\pending_under.gif";
                        }
                        glyphFlags[0] = true;
                    }
                    if (folderDTO.Conflicts != null && folderDTO.Conflicts.Length > 0)
                    {
                        if (component != null)
                        {
                            component.Overlay2 = "images\\merconflic_ovr.gif";
                        }
                        glyphFlags[1] = true;
                    }
                }
            }
            // Outgoing counts a non-empty outgoing change set or baseline array, or a component
            // added or removed locally; incoming counts the incoming arrays, a component added or
            // removed on the target, or a replaced component.
            bool hasOutgoing = ((componentDTO.OutgoingChangeSetsAfterBasis != null && componentDTO.OutgoingChangeSetsAfterBasis.Length > 0) ||
                (componentDTO.OutgoingBaselines != null && componentDTO.OutgoingBaselines.Length > 0) ||
                    (componentDTO.LocalAddedType || componentDTO.LocalRemovedType));

            
            bool hasIncoming = ((componentDTO.IncomingChangeSetsAfterBasis != null && componentDTO.IncomingChangeSetsAfterBasis.Length > 0) ||
                (componentDTO.IncomingBaselines != null && componentDTO.IncomingBaselines.Length > 0) ||
                (componentDTO.TargetAddedType || componentDTO.TargetRemovedType) || componentDTO.Replaced);

            // Both directions together use the combined overlay, which has no offline variant.
            if (hasOutgoing && hasIncoming)
            {
                if (component != null)
                {
                    component.Overlay1 = "images\\inout_ovr.gif";
                }

                glyphFlags[2] = true;
                glyphFlags[3] = true;
            }
            else if (hasOutgoing)
            {
                if (component != null)
                {
                    component.Overlay1 = isOffline ? "images\\outdis_ovr.gif" : "images\\out_ovr.gif";
                }
                glyphFlags[2] = true;
            }
            else if (hasIncoming)
            {
                if (component != null)
                {
                    component.Overlay1 = "images\\in_ovr.gif";
                }
                glyphFlags[3] = true;
            }

            // clearing this seemed to be needed in one case, otherwise the overlay kept reappearing. 
            // Not sure why it can't just fallthrough. But since it doesn't, put those two last (since
            // any changes to the components should override the componentSyncDTO overlays.
            if (component != null)
            {
                // These checks run last and replace Overlay1: a logged-out workspace repository
                // wins over everything, then local add, local remove, target add and target remove
                // in that order. Example: a component with outgoing change sets that was also
                // added locally ends with the add overlay, not the out overlay.
                if (!(workspaceDTO.RepositoryLoggedIn))
                {
                    component.Overlay1 = "images\\presence_offline_ovr.gif";
                }
                else if (componentDTO.LocalAddedType)
                {
                    component.Overlay1 = isOffline ? "images\\outadddis_ovr.gif" : "images\\outadd_ovr.gif";
                }
                else if (componentDTO.LocalRemovedType)
                {
                    component.Overlay1 = isOffline ? "images\\outdeldis_ovr.gif" : "images\\outdel_ovr.gif";
                }
                else if (componentDTO.TargetAddedType)
                {
                    component.Overlay1 = "images\\inadd_ovr.gif";
                }
                else if (componentDTO.TargetRemovedType)
                {
                    component.Overlay1 = "images\\indel_ovr.gif";
                }
            }           
            return component;
        }

        /// <summary>
        /// Summarises all components into the workspace's glyphs by OR-ing the four flags from
        /// UpdateComponentGlyphs. Example: one component with only outgoing work and another with
        /// only incoming work set both flags, so the workspace shows the in-out overlay even though
        /// no single component does. The component-level logged-out, added and removed overrides
        /// are not applied to the workspace.
        /// </summary>
        private static TreeItem UpdateWorkspaceGlyphs(WorkspaceSyncDTO workspaceDTO, TreeItem workspace, bool isOffline)
        {
            bool[] glyphFlags = new bool[4];
            workspace.Underlay = null;
            workspace.Overlay1 = null;
            workspace.Overlay2 = null;

            // The component pass never touches any node, because UpdateComponentGlyphs is given
            // null for the component.
            if (workspaceDTO.Components != null && workspaceDTO.Components.Length > 0)
            {
                bool[] childGlyphFlags;

                foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
                {
                    UpdateComponentGlyphs(componentDTO, null, workspaceDTO, out childGlyphFlags, isOffline);
                    glyphFlags[0] = glyphFlags[0] || childGlyphFlags[0];
                    glyphFlags[1] = glyphFlags[1] || childGlyphFlags[1];
                    glyphFlags[2] = glyphFlags[2] || childGlyphFlags[2];
                    glyphFlags[3] = glyphFlags[3] || childGlyphFlags[3];
                }
            }
            if (glyphFlags[0])
            {
                workspace.Underlay = "images\\pending_under.gif";
            }
            if (glyphFlags[1])
            {
                workspace.Overlay2 = "images\\merconflic_ovr.gif";
            }
            if (glyphFlags[2] && glyphFlags[3])
            {
                workspace.Overlay1 = "images\\inout_ovr.gif";
            }
            else if (glyphFlags[2])
            {
                workspace.Overlay1 = (isOffline) ? "images\\outdis_ovr.gif" : "images\\out_ovr.gif";
            }
            else if (glyphFlags[3])
            {
                workspace.Overlay1 = "images\\in_ovr.gif";
            }

            return workspace;
        }

        /// <summary>
        /// Looks up whether one file is locked and, if so, sets the lock overlay and decorator on
        /// its node and records the file id on every ancestor up to but not including the workspace
        /// node. A node for which no ComponentSyncDTO is found is left unchanged.
        /// </summary>
        private static void UpdateLockFiles(TreeItem file, string fileId)
        {
            ComponentSyncDTO componentDTO = file.FindHandleOfType<ComponentSyncDTO>();

            if (componentDTO == null)
            {
                return;
            }

            // The cache key is the file id together with the component id and the component's
            // target workspace id.
            LockedResourcesCache.LockedResourcesInfo lockInfo = LockedResourcesCache.Instance.GetLockInfo(fileId, componentDTO.ComponentItemId, componentDTO.TargetWorkspaceItemId);
            if (lockInfo != null)
            {
                file.Overlay3 = lockInfo.IsUserLock ? "images\\lock_blue_ovr.gif" : "images\\lock_orange_ovr.gif";
                file.Decorator3 = LockedResourcesCache.Instance.GetLockDecoration(lockInfo);
                TreeItem temp = file;
                // Stopping at WORKSPACE keeps lock ids on component-level nodes and below; the
                // null test ends the walk for a chain that has no workspace node.
                while (temp != null && temp.Type != TreeItemType.WORKSPACE)
                {
                    if (lockInfo.IsUserLock)
                    {
                        temp.UserLocks.Add(lockInfo.FileId);
                    }
                    else
                    {
                        temp.TeamLocks.Add(lockInfo.FileId);
                    }
                    temp = temp.Parent;
                }
            }
        }

        /// <summary>
        /// Turns the lock ids collected on a container node into an overlay and a count. Any team
        /// lock makes the overlay orange, otherwise blue. Example: 1 user lock and 2 team locks
        /// give a count of 3, the orange overlay and the plural decorator; a single lock uses the
        /// singular one. With no locks the node's overlay and decorator are left as they are.
        /// </summary>
        private static void UpdateLockGlyphs(TreeItem treeitem)
        {
            int lockCount = treeitem.UserLocks.Count + treeitem.TeamLocks.Count;
            if (lockCount > 0)
            {
                treeitem.Overlay3 = (treeitem.TeamLocks.Count > 0) ? "images\\lock_orange_ovr.gif" : "images\\lock_blue_ovr.gif";
                if (lockCount == 1)
                {
                    treeitem.Decorator3 = string.Format(FilesystemUIResources.LockedCountDecorator, lockCount);
                }
                else
                {
                    treeitem.Decorator3 = string.Format(FilesystemUIResources.LockedCountsDecorator, lockCount);
                }
            }
        }

        /// <summary>
        /// True when every item, the first included, resolves to a WorkspaceSyncDTO with the same
        /// WorkspaceItemId; any item without one gives false. An empty list throws
        /// ArgumentOutOfRangeException when treeitems[0] is read.
        /// </summary>
        public static bool AreUnderOneWorkspace(List<TreeItem> treeitems)
        {
            TreeItem first = treeitems[0];
            WorkspaceSyncDTO dto = first.FindHandleOfType<WorkspaceSyncDTO>();
            if (dto == null)
            {
                return false;
            }
            string workspaceId = dto.WorkspaceItemId;
            foreach (TreeItem treeitem in treeitems)
            {
                WorkspaceSyncDTO wdto = treeitem.FindHandleOfType<WorkspaceSyncDTO>();
                if (wdto == null)
                {
                    return false;
                }
                if (!wdto.WorkspaceItemId.Equals(workspaceId))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same check as AreUnderOneWorkspace, but on ComponentItemId, with the same need for a
        /// non-empty list.
        /// </summary>
        public static bool AreUnderOneComponent(List<TreeItem> treeitems)
        {
            TreeItem first = treeitems[0];
            ComponentSyncDTO dto = first.FindHandleOfType<ComponentSyncDTO>();
            if (dto == null)
            {
                return false;
            }

            string componentId = dto.ComponentItemId;
            foreach (TreeItem treeitem in treeitems)
            {
                ComponentSyncDTO cdto = treeitem.FindHandleOfType<ComponentSyncDTO>();
                if (cdto == null)
                {
                    return false;
                }
                if (!cdto.ComponentItemId.Equals(componentId))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Checks if a flow target is set differently from the default for all the selected items 
        /// </summary>
        public static bool IsFlowTargetSet(List<TreeItem> treeitems)
        {
            // A workspace item counts as set when its target workspace is not itself; any other
            // item counts when its component's target is not the owning workspace. An item missing
            // either DTO, or not set, returns false at once, and an empty list returns true.
            foreach (TreeItem treeitem in treeitems)
            {
                WorkspaceSyncDTO wsDTO = treeitem.FindHandleOfType<WorkspaceSyncDTO>();
                if (wsDTO == null)
                {
                    return false;
                }
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    if (!(wsDTO.TargetWorkspaceItemId.Equals(wsDTO.WorkspaceItemId)))
                    {
                        continue;
                    }
                    return false;
                }
                else
                {
                    ComponentSyncDTO cmpDTO = treeitem.FindHandleOfType<ComponentSyncDTO>();
                    if (cmpDTO == null)
                    {
                        return false;
                    }
                    if (cmpDTO.TargetWorkspaceItemId.Equals(wsDTO.WorkspaceItemId))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Checks if there are any outgoing changes within the selected items 
        /// <returns>true if there are outgoing changes<returns>
        ///                     <returns>false if not<returns>
        /// </summary>
        public static bool AreThereOutgoing(List<TreeItem> treeitems)
        {
            // Two passes. The first returns true as soon as any item is itself an outgoing group,
            // outgoing baseline or outgoing change set node; only if none is does the second look
            // inside workspace and component DTOs using the same outgoing rule as
            // UpdateComponentGlyphs. Other item types, such as folders or single changes, are not
            // checked.
            bool isOutgoing = false;

            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.OUTGOING 
                    || treeitem.Type == TreeItemType.OUTGOING_GROUP_DIS 
                    || treeitem.Type == TreeItemType.OUTGOING_BASELINE 
                    || treeitem.Type == TreeItemType.OUTGOING_CHANGESET )
                {
                    isOutgoing = true;
                }
                if (isOutgoing)
                {
                    return true;
                }
            }

            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO
                        = treeitem.Handle as WorkspaceSyncDTO;

                    if (workspaceDTO.Components != null && workspaceDTO.Components.Length > 0)
                    {
                        // loop through each component
                        foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
                        {
                            // has outgoing changeset or baselines? or added/removed components
                            isOutgoing =
                                (componentDTO.OutgoingChangeSetsAfterBasis != null &&
                                componentDTO.OutgoingChangeSetsAfterBasis.Length > 0) ||
                                (componentDTO.OutgoingBaselines != null &&
                                componentDTO.OutgoingBaselines.Length > 0) ||
                                (componentDTO.LocalAddedType || componentDTO.LocalRemovedType);
                            if (isOutgoing)
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (treeitem.Type == TreeItemType.COMPONENT)
                {
                    ComponentSyncDTO componentDTO
                        = treeitem.Handle as ComponentSyncDTO;
                    if (componentDTO != null)
                    {
                        // has outgoing changeset or baselines? or added/removed components
                        isOutgoing =
                            (componentDTO.OutgoingChangeSetsAfterBasis != null &&
                            componentDTO.OutgoingChangeSetsAfterBasis.Length > 0) ||
                            (componentDTO.OutgoingBaselines != null &&
                            componentDTO.OutgoingBaselines.Length > 0) ||
                            (componentDTO.LocalAddedType || componentDTO.LocalRemovedType);
                        if (isOutgoing)
                        {
                            return true;
                        }
                    }
                }
            }
            return isOutgoing;
        }

        /// <summary>
        /// Checks if there are any incoming changes within the selected items 
        /// <returns>true if there are incoming changes<returns>
        ///                     <returns>false if not<returns>
        /// </summary>
        public static bool AreThereIncoming(List<TreeItem> treeitems)
        {
            // Mirrors AreThereOutgoing for incoming work: node types first, then the incoming rule
            // on workspace and component DTOs, where a replaced component also counts as incoming.
            bool hasIncoming = false;
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.INCOMING || treeitem.Type == TreeItemType.INCOMING_BASELINE || treeitem.Type == TreeItemType.INCOMING_CHANGESET)
                {
                    hasIncoming = true;
                }
                if (hasIncoming)
                {
                    return true;
                }
            }

            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO
                        = treeitem.Handle as WorkspaceSyncDTO;

                    if (workspaceDTO.Components != null && workspaceDTO.Components.Length > 0)
                    {
                        // loop through each component
                        foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
                        {
                            // has incoming changeset or baselines? or added/removed components
                            hasIncoming =
                                (componentDTO.IncomingChangeSetsAfterBasis != null &&
                                componentDTO.IncomingChangeSetsAfterBasis.Length > 0) ||
                                (componentDTO.IncomingBaselines != null &&
                                componentDTO.IncomingBaselines.Length > 0) ||
                                (componentDTO.TargetAddedType || componentDTO.TargetRemovedType) || componentDTO.Replaced;
                            if (hasIncoming)
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (treeitem.Type == TreeItemType.COMPONENT)
                {
                    ComponentSyncDTO componentDTO
                        = treeitem.Handle as ComponentSyncDTO;

                    if (componentDTO != null)
                    {
                        // has incoming changeset or baselines? or added/removed components
                        hasIncoming =
                            (componentDTO.IncomingChangeSetsAfterBasis != null &&
                            componentDTO.IncomingChangeSetsAfterBasis.Length > 0) ||
                            (componentDTO.IncomingBaselines != null &&
                            componentDTO.IncomingBaselines.Length > 0) ||
                            (componentDTO.TargetAddedType || componentDTO.TargetRemovedType) || componentDTO.Replaced;
                        if (hasIncoming)
                        {
                            return true;
                        }
                    }
                }
            }
            return hasIncoming;
        }

        /// <summary>
        /// Checks if there are any unresolved changes within the selected items 
        /// <returns>true if there are unresolved changes<returns>
        ///                     <returns>false if not<returns>
        /// </summary>
        public static bool AreThereUnresolved(List<TreeItem> treeitems)
        {
            // Looks only at local changes, not conflicts. A workspace item checks every unresolved
            // folder of every component; an UNRESOLVED group node uses the folder array
            // MakeUnresolvedNode stored as its handle; a folder node checks its own local changes;
            // a LOCALCHANGE item with a local change DTO is true.
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO
                        = treeitem.Handle as WorkspaceSyncDTO;
                    if (workspaceDTO != null && workspaceDTO.Components != null)
                    {
                        // loop through each component
                        foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
                        {
                            UnresolvedFolderSyncDTO[] unresolvedFolderDTOs = componentDTO.Unresolved;

                            if (unresolvedFolderDTOs != null && unresolvedFolderDTOs.Length > 0)
                            {
                                // loop through unresolved folders
                                foreach (UnresolvedFolderSyncDTO unresolvedFolderDTO in unresolvedFolderDTOs)
                                {
                                    if (unresolvedFolderDTO.LocalChanges != null && unresolvedFolderDTO.LocalChanges.Length > 0)
                                    {
                                        return true;
                                    }
                                }
                            }
                        }
                    }
                }
                else if (treeitem.Type == TreeItemType.UNRESOLVED)
                {
                    //set Clean Status to unavailable.  In the case of one component
                    // the behaviour is just folders
                    UnresolvedFolderSyncDTO[] unresDTOs = treeitem.Handle as UnresolvedFolderSyncDTO[];

                    if (unresDTOs != null && unresDTOs.Length > 0)
                    {
                        // loop through unresolved folders
                        foreach (UnresolvedFolderSyncDTO unresDTO in unresDTOs)
                        {
                            if (unresDTO.LocalChanges != null && unresDTO.LocalChanges.Length > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (treeitem.Type == TreeItemType.UNRESOLVED_FOLDER)
                {
                    UnresolvedFolderSyncDTO unresDTO = treeitem.Handle as UnresolvedFolderSyncDTO;
                    if (unresDTO != null)
                    {
                        return unresDTO.LocalChanges != null && unresDTO.LocalChanges.Length > 0;
                    }
                }
                else if (treeitem.Type == TreeItemType.LOCALCHANGE)
                {
                    LocalChangeSyncDTO unresDTO = treeitem.Handle as LocalChangeSyncDTO;
                    if (unresDTO != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if there are any conflicts for the 
        /// selected items.
        /// </summary>
        public static bool AreThereConflictsInSelection(List<TreeItem> treeitems)
        {
            // An UNRESOLVED group node is checked through the folder array it holds as handle; any
            // other node is checked through the UnresolvedFolderSyncDTO that FindHandleOfType
            // returns for it, so other nodes count only when such a folder DTO is found for them.
            foreach (TreeItem treeItem in treeitems)
            {
                if (treeItem.Type == TreeItemType.UNRESOLVED)
                {
                    UnresolvedFolderSyncDTO[] unresDTOs = treeItem.Handle as UnresolvedFolderSyncDTO[];
                    if (unresDTOs != null)
                    {
                        foreach (UnresolvedFolderSyncDTO unresDTO in unresDTOs)
                        {
                            if (unresDTO.Conflicts != null && unresDTO.Conflicts.Length > 0)
                            {
                                return true;
                            }
                        }
                    }
                }
                else
                {
                    UnresolvedFolderSyncDTO unresDTO = treeItem.FindHandleOfType<UnresolvedFolderSyncDTO>();
                    if (unresDTO != null && unresDTO.Conflicts != null && unresDTO.Conflicts.Length > 0)
                    {
                        return true;
                    }
                }


            }
            return false;
        }

        /// <summary>
        /// Checks if there are more than one baselines per component in the list
        /// <returns>true if there are more than one baselines per component<returns>
        ///                     <returns>false if there are one baseline or none per component<returns>
        /// </summary>
        public static bool AreThereMultipleBaselinesPerComponent(List<TreeItem> treeitems)
        {
            // Collects baseline artifacts from the selection and returns true once two belong to
            // the same component, relying on HashSet.Add returning false for a component id it
            // already holds. Example: baselines from components X, Y and X return true on the
            // third; one baseline alone always returns false.
            List<BaselineArtifact> baselineArtifacts = new List<BaselineArtifact>();
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.OUTGOING_BASELINE || treeitem.Type == TreeItemType.INCOMING_BASELINE)
                {
                    baselineArtifacts.Add(treeitem.ToArtifact() as BaselineArtifact);
                }
            }

            if (baselineArtifacts.Count > 1)
            {
                HashSet<string> compIds = new HashSet<string>();
                foreach (BaselineArtifact baselineArtifact in baselineArtifacts)
                {
                    if (!compIds.Add(baselineArtifact.componentArtifact.component.ComponentItemId))
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// Checks if there are changesets with no comment/workitem associated for any of the selected items
        /// </summary>
        /// <param name="treeitems"></param>
        /// <returns></returns>
        public static bool AreThereChangeSetsWithNoComment(List<TreeItem> treeitems)
        {
            // Dispatches by node type: a workspace checks all its components, a component or
            // outgoing group checks its outgoing change sets and baselines, a baseline its change
            // sets, a change set itself. Only outgoing material is considered; incoming, suspended
            // and patch items never make this true.
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO = treeitem.Handle as WorkspaceSyncDTO;
                    if (AreThereChangeSetsWithNoCommentInWorkspace(workspaceDTO))
                    {
                        return true;
                    }
                }
                else if (treeitem.Type == TreeItemType.COMPONENT
                        || treeitem.Type == TreeItemType.OUTGOING
                        || treeitem.Type == TreeItemType.OUTGOING_GROUP_DIS)
                {
                    ComponentSyncDTO componentDTO = treeitem.FindHandleOfType<ComponentSyncDTO>();
                    if (AreThereChangeSetsWithNoCommentInComponent(componentDTO))
                    {
                        return true;
                    }
                }
                else if (treeitem.Type == TreeItemType.OUTGOING_BASELINE)
                {
                    BaselineSyncDTO baselineDTO = treeitem.Handle as BaselineSyncDTO;
                    if (AreThereChangeSetsWithNoCommentInBaseline(baselineDTO))
                    {
                        return true;
                    }
                }
                else if (treeitem.Type == TreeItemType.OUTGOING_CHANGESET)
                {
                    ChangeSetSyncDTO changeSetDTO = treeitem.Handle as ChangeSetSyncDTO;
                    if (ChangeSetsWithNoComment(changeSetDTO))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if any of the outgoing changesets in the list have compilation problems
        /// </summary>
        public static bool ChangeSetsHaveCompilationErrors(List<TreeItem> treeitems)
        {
            if (treeitems == null)
            {
                // We expect the tree items to be a valid list
                return false;
            }

            // Compares the selection's outgoing change paths with the files the build output
            // reports as failing. Each repository path is converted to an OS path in the copy file
            // area and looked up in the error list by exact string equality.
            string cfa = SyncCache.Instance.GetCopyFileArea();
            List<string> filePathsWithError = SolutionBuildOutputUtil.GetFilePathsWithErrors(null);
            // A fresh dilemma serves only as a collector here: GetOutgoingChanges fills its
            // FileList with each outgoing change's PathHint.
            PartialDeliverDilemma dilemma = new PartialDeliverDilemma();
            TreeItemsUtil.GetOutgoingChanges(dilemma, treeitems);
            if (dilemma.FileList == null || dilemma.FileList.Count == 0)
            {
                //We expect at least one file path in the list of outgoing file
                return false;
            }
            foreach (string file in dilemma.FileList)
            {
                string path = FilesystemClient.DefaultInstance.GetOSPath(cfa, file, null);
                if (filePathsWithError.Contains(path))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if there are any changesets with no comment
        /// </summary>
        public static bool AreThereChangeSetsWithNoCommentInWorkspace(WorkspaceSyncDTO workspaceDTO)
        {
            if (workspaceDTO.Components == null)
            {
                return false;
            }

            foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
            {
                if (AreThereChangeSetsWithNoCommentInComponent(componentDTO))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if there are any changesets with no comment
        /// </summary>
        public static bool AreThereChangeSetsWithNoCommentInComponent(ComponentSyncDTO componentDTO)
        {

            // Change sets after the basis are checked first, then the change sets inside each
            // outgoing baseline; the first change set without a comment or work items ends the
            // search.
            if (componentDTO.OutgoingChangeSetsAfterBasis != null)
            {
                foreach (ChangeSetSyncDTO changeSetDTO in componentDTO.OutgoingChangeSetsAfterBasis)
                {
                    if (ChangeSetsWithNoComment(changeSetDTO))
                    {
                        return true;
                    }
                }
            }

            if (componentDTO.OutgoingBaselines != null)
            {
                foreach (BaselineSyncDTO baselineDTO in componentDTO.OutgoingBaselines)
                {
                    if (AreThereChangeSetsWithNoCommentInBaseline(baselineDTO))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if there are any changesets with no comment
        /// </summary>
        public static bool AreThereChangeSetsWithNoCommentInBaseline(BaselineSyncDTO baselineDTO)
        {
            if (baselineDTO.ChangeSets == null)
            {
                return false;
            }

            foreach (ChangeSetSyncDTO changeSetDTO in baselineDTO.ChangeSets)
            {
                if (ChangeSetsWithNoComment(changeSetDTO))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if there are any changesets with no comment
        /// </summary>
        public static bool ChangeSetsWithNoComment(ChangeSetSyncDTO changeSetDTO)
        {
            // A change set counts as uncommented when its comment is null or empty and its
            // WorkItems array is null. An empty but non-null WorkItems array therefore counts as
            // having work items, and links are not looked at.
            return (string.IsNullOrEmpty(changeSetDTO.ChangeSetComment)) && (changeSetDTO.WorkItems == null);
        }

        /// <summary>
        /// Checks if there are any conflicts for the selection of tree items
        /// </summary>
        public static bool AreThereConflicts(List<TreeItem> treeitems)
        {
            // Unlike AreThereConflictsInSelection, a non-workspace item is judged by its whole
            // component: any conflict in any of the component's unresolved folders makes it true,
            // wherever the item sits inside that component.
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO = treeitem.Handle as WorkspaceSyncDTO;
                    if (AreThereConflictsInWorkspace(workspaceDTO))
                    {
                        return true;
                    }
                }
                else
                {
                    ComponentSyncDTO componentDTO = treeitem.FindHandleOfType<ComponentSyncDTO>();
                    if (AreThereConflictsInComponent(componentDTO))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if there are any conflicts in a workspace
        /// </summary>
        public static bool AreThereConflictsInWorkspace(WorkspaceSyncDTO workspaceDTO)
        {
            if (workspaceDTO.Components == null)
            {
                return false;
            }

            foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
            {
                if (AreThereConflictsInComponent(componentDTO))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Checks if there are any conflicts in a component
        /// </summary>
        public static bool AreThereConflictsInComponent(ComponentSyncDTO componentDTO)
        {
            if (componentDTO.Unresolved == null)
            {
                return false;
            }

            foreach (UnresolvedFolderSyncDTO unresolvedFolderDTO in componentDTO.Unresolved)
            {
                if (unresolvedFolderDTO.Conflicts != null && unresolvedFolderDTO.Conflicts.Length > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any selected item resolves to a change set DTO that is not active, the same
        /// state that gives change sets the complete icon in UpdateChangeSet.
        /// </summary>
        public static bool AreThereCompleteChangeSets(List<TreeItem> treeitems)
        {
            foreach (TreeItem treeitem in treeitems)
            {
                ChangeSetSyncDTO changeSetDTO
                    = treeitem.FindHandleOfType<ChangeSetSyncDTO>();
                if (changeSetDTO != null && !changeSetDTO.IsActive)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the item's own handle is the change set its component marks as the current
        /// outgoing one; the component is found with FindHandleOfType.
        /// </summary>
        public static bool IsCurrentChangeSet(TreeItem treeitem)
        {
            ComponentSyncDTO cdto 
                = treeitem.FindHandleOfType<ComponentSyncDTO>();
            ChangeSetSyncDTO changeSetDTO
                = treeitem.Handle as ChangeSetSyncDTO;
            if (changeSetDTO != null && changeSetDTO.ChangeSetItemId.Equals(cdto.CurrentOutgoingChangeSetItemId))
            {
                return true;
            }
            return false;

        }

        /// <summary>
        /// A component counts as not local when it was added on the target or removed locally.
        /// Workspace items test all their components; any other item tests the component
        /// FindHandleOfType returns, and an item without one counts as local.
        /// </summary>
        public static bool AreComponentsNotLocal(List<TreeItem> treeitems)
        {
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO = treeitem.Handle as WorkspaceSyncDTO;
                    if (workspaceDTO.Components != null && AreComponentsNotLocal(new List<ComponentSyncDTO>(workspaceDTO.Components)))
                    {
                        return true;
                    }
                }
                else 
                {
                    ComponentSyncDTO componentDTO = treeitem.FindHandleOfType<ComponentSyncDTO>();
                    if (IsComponentNotLocal(componentDTO))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Applies the same component test to every workspace's components; workspaces with a null
        /// component array are skipped.
        /// </summary>
        public static bool AreComponentsNotLocal(List<WorkspaceSyncDTO> workspaceDTOs)
        {
            foreach (WorkspaceSyncDTO workspaceDTO in workspaceDTOs)
            {
                if (workspaceDTO.Components != null)
                {
                    if (AreComponentsNotLocal(new List<ComponentSyncDTO>(workspaceDTO.Components)))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool AreComponentsNotLocal(List<ComponentSyncDTO> componentDTOs)
        {
            foreach (ComponentSyncDTO componentDTO in componentDTOs)
            {
                if (IsComponentNotLocal(componentDTO))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool IsComponentNotLocal(ComponentSyncDTO componentDTO)
        {
            return componentDTO != null && (componentDTO.TargetAddedType || componentDTO.LocalRemovedType);
        }

        /// <summary>
        /// A workspace is treated as private when its flow target is itself; the first such item in
        /// the selection returns true.
        /// </summary>
        public static bool AreWorkspacesPrivate(List<TreeItem> treeitems)
        {
            foreach (TreeItem treeitem in treeitems)
            {
                WorkspaceSyncDTO wsDTO =
                    treeitem.FindHandleOfType<WorkspaceSyncDTO>();
                if (wsDTO != null && wsDTO.WorkspaceItemId.Equals(wsDTO.TargetWorkspaceItemId))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when any item's component DTO has PrivateType set; items without a component are
        /// skipped.
        /// </summary>
        public static bool AreComponentsPrivate(List<TreeItem> treeitems)
        {
            foreach (TreeItem treeitem in treeitems)
            {
                ComponentSyncDTO cmpDTO =
                    treeitem.FindHandleOfType<ComponentSyncDTO>();
                if (cmpDTO != null && cmpDTO.PrivateType)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool AreComponentsPrivate(List<ComponentSyncDTO> componentDTOs)
        {
            foreach (ComponentSyncDTO comp in componentDTOs)
            {
                if (comp != null && comp.PrivateType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Workspace items test all their components, component items their own DTO, and other
        /// items are ignored. A component counts as unloaded when its Loaded flag is false.
        /// </summary>
        public static bool AreComponentsUnloaded(List<TreeItem> treeitems)
        {
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO = treeitem.Handle as WorkspaceSyncDTO;
                    if (workspaceDTO != null && workspaceDTO.Components != null)
                    {
                        // loop through each component
                        foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
                        {
                            if (IsComponentUnloaded(componentDTO))
                            {
                                return true;
                            }
                        }
                    }
                }
                else if (treeitem.Type == TreeItemType.COMPONENT)
                {
                    ComponentSyncDTO componentDTO
                        = treeitem.Handle as ComponentSyncDTO;
                    if (IsComponentUnloaded(componentDTO))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsComponentUnloaded(ComponentSyncDTO componentDTO)
        {
            if (!componentDTO.Loaded)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Workspace items hand all their components to the list overload, skipping a workspace
        /// with no DTO or no components; component items test their own DTO; other item types are
        /// ignored.
        /// </summary>
        public static bool AreComponentsAddedRemoved(List<TreeItem> treeitems)
        {
            foreach (TreeItem treeitem in treeitems)
            {
                if (treeitem.Type == TreeItemType.WORKSPACE)
                {
                    WorkspaceSyncDTO workspaceDTO = treeitem.Handle as WorkspaceSyncDTO;
                    if (workspaceDTO == null || workspaceDTO.Components == null)
                    {
                        continue;
                    }
                    return AreComponentsAddedRemoved(new List<ComponentSyncDTO>(workspaceDTO.Components));
                }
                if (treeitem.Type == TreeItemType.COMPONENT)
                {
                    ComponentSyncDTO componentDTO = treeitem.Handle as ComponentSyncDTO;

                    if (IsComponentsAddedRemoved(componentDTO))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool AreComponentsAddedRemoved(List<ComponentSyncDTO> componentDTOs)
        {
            foreach (ComponentSyncDTO componentDTO in componentDTOs)
            {
                if (IsComponentsAddedRemoved(componentDTO))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any of the four add or remove flags, local or target side, counts; a null DTO counts as
        /// neither.
        /// </summary>
        public static bool IsComponentsAddedRemoved(ComponentSyncDTO componentDTO)
        {
            if (componentDTO != null)
            {
                if (componentDTO.LocalAddedType || componentDTO.LocalRemovedType || componentDTO.TargetAddedType
                    || componentDTO.TargetRemovedType)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True unless some selected change, local change, conflict or patch change is reported by
        /// FilesystemClient.IsFileOrFolder as neither file nor folder. Items whose artifact is not
        /// of the expected type are passed over, other item types are checked only when their
        /// artifact is a ChangeArtifact, and an empty list gives true.
        /// </summary>
        public static bool AreAllFileOrFolderChanges(List<TreeItem> treeitems)
        {
            foreach (TreeItem item in treeitems)
            {
                if (item.Type == TreeItemType.CHANGE_PATCH)
                {
                    PatchChangeArtifact patchArtifact = item.ToArtifact() as PatchChangeArtifact;
                    if (patchArtifact == null || FilesystemClient.IsFileOrFolder(patchArtifact.change))
                    {
                        continue;
                    }
                    return false;
                }
                if (item.Type == TreeItemType.LOCALCHANGE)
                {
                    LocalChangeArtifact localArtifact = item.ToArtifact() as LocalChangeArtifact;
                    if (localArtifact == null || FilesystemClient.IsFileOrFolder(localArtifact.localChange))
                    {
                        continue;
                    }
                    return false;
                }
                if (item.Type == TreeItemType.CONFLICT)
                {
                    ConflictArtifact conflictArtifact = item.ToArtifact() as ConflictArtifact;
                    if (conflictArtifact == null || FilesystemClient.IsFileOrFolder(conflictArtifact.conflict))
                    {
                        continue;
                    }
                    return false;
                }
                ChangeArtifact changeArtifact = item.ToArtifact() as ChangeArtifact;
                if (changeArtifact != null)
                {
                    if (!(FilesystemClient.IsFileOrFolder(changeArtifact.change)))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Walks the built tree rather than the DTOs, collecting outgoing change set nodes from
        /// each selected item and its descendants. Only children that exist as nodes are found, so
        /// a baseline still holding its placeholder contributes nothing until its change sets are
        /// fetched. Overlapping selections, such as a component and one of its change sets, yield
        /// each node once, in order of first discovery.
        /// </summary>
        public static List<TreeItem> GetOutgoingChangeSets(IEnumerable<TreeItem> treeitems)
        {
            List<TreeItem> changesetArtifacts = new List<TreeItem>();
            foreach (TreeItem treeitem in treeitems)
            {
                switch (treeitem.Type)
                {
                    case TreeItemType.WORKSPACE:
                        AddOutgoingCSInWorkspace(changesetArtifacts, treeitem);
                        break;
                    case TreeItemType.COMPONENT:
                        AddOutgoingCSInComponent(changesetArtifacts, treeitem);
                        break;
                    case TreeItemType.OUTGOING:
                    case TreeItemType.OUTGOING_GROUP_DIS:
                        AddOutgoingCSInOutgoing(changesetArtifacts, treeitem);
                        break;
                    case TreeItemType.OUTGOING_BASELINE:
                        AddOutgoingCSInBaseline(changesetArtifacts, treeitem);
                        break;
                    case TreeItemType.OUTGOING_CHANGESET:
                        AddOutgoingChangeSet(changesetArtifacts, treeitem);
                        break;
                    case TreeItemType.INCOMING_BASELINE:
                    case TreeItemType.UNRESOLVED:
                    case TreeItemType.INCOMING:
                    case TreeItemType.SUSPENDED:
                        //Don't do nothing in this case.
                        break;
                }
            }
            return changesetArtifacts;
        }

        /// <summary>
        /// Descends only into COMPONENT children of the workspace node; other children are ignored.
        /// </summary>
        private static void AddOutgoingCSInWorkspace(List<TreeItem> treeItems, TreeItem wsItem)
        {
            if (wsItem == null
                || wsItem.Type != TreeItemType.WORKSPACE
                || wsItem.Count == 0)
            {
                return; // nothing to add
            }
            for (int i = 0; i < wsItem.Count; i++)
            {
                TreeItem cTreeItem = wsItem[i];
                if (cTreeItem.Type == TreeItemType.COMPONENT)
                {
                    AddOutgoingCSInComponent(treeItems, cTreeItem);
                }
            }
        }

        /// <summary>
        /// Looks at the direct children of a component node, following outgoing groups, outgoing
        /// baselines and outgoing change sets; incoming, suspended and unresolved groups are
        /// skipped.
        /// </summary>
        private static void AddOutgoingCSInComponent(List<TreeItem> treeItems, TreeItem cItem)
        {
            if (cItem == null
                || cItem.Type != TreeItemType.COMPONENT
                || cItem.Count == 0)
            {
                return; // nothing to add
            }
            for (int i = 0; i < cItem.Count; i++)
            {
                TreeItem childTreeItem = cItem[i];
                if (childTreeItem.Type == TreeItemType.OUTGOING || childTreeItem.Type == TreeItemType.OUTGOING_GROUP_DIS)
                {
                    AddOutgoingCSInOutgoing(treeItems, childTreeItem);
                }
                else if (childTreeItem.Type == TreeItemType.OUTGOING_BASELINE)
                {
                    AddOutgoingCSInBaseline(treeItems, childTreeItem);
                }
                else if (childTreeItem.Type == TreeItemType.OUTGOING_CHANGESET)
                {
                    AddOutgoingChangeSet(treeItems, childTreeItem);
                }
            }
        }

        private static void AddOutgoingCSInOutgoing(List<TreeItem> treeItems, TreeItem oItem)
        {
            if (oItem == null
                || (oItem.Type != TreeItemType.OUTGOING && oItem.Type != TreeItemType.OUTGOING_GROUP_DIS)
                || oItem.Count == 0)
            {
                return; // nothing to add
            }
            for (int i = 0; i < oItem.Count; i++)
            {
                TreeItem childTreeItem = oItem[i];
                if (childTreeItem.Type == TreeItemType.OUTGOING_BASELINE)
                {
                    AddOutgoingCSInBaseline(treeItems, childTreeItem);
                }
                else if (childTreeItem.Type == TreeItemType.OUTGOING_CHANGESET)
                {
                    AddOutgoingChangeSet(treeItems, childTreeItem);
                }
            }
        }

        private static void AddOutgoingCSInBaseline(List<TreeItem> treeItems, TreeItem bItem)
        {
            if (bItem == null
                || bItem.Type != TreeItemType.OUTGOING_BASELINE
                || bItem.Count == 0)
            {
                return; // nothing to add
            }
            for (int i = 0; i < bItem.Count; i++)
            {
                TreeItem childTreeItem = bItem[i];
                if (childTreeItem.Type == TreeItemType.OUTGOING_CHANGESET)
                {
                    AddOutgoingChangeSet(treeItems, childTreeItem);
                }
            }
        }
        private static void AddOutgoingChangeSet(List<TreeItem> treeItems, TreeItem csItem)
        {
            // List.Contains compares TreeItem values with Equals, which is reference equality
            // unless TreeItem overrides it, so a node already collected is not added twice. A null
            // list is ignored.
            if (treeItems == null || treeItems.Contains(csItem))
            {
                // Don't add it since it already exist in the list
                return;
            }
            treeItems.Add(csItem);
        }

        /// <summary>
        /// Collects all outgoing changes from all the items in the selection list
        /// </summary>
        /// <param name="dilemma"></param>
        /// <param name="treeitems"></param>
        public static void GetOutgoingChanges(PartialDeliverDilemma dilemma, List<TreeItem> treeitems)
        {
            // Every item appends to the same dilemma, so overlapping selections add the same paths
            // more than once.
            foreach (TreeItem treeitem in treeitems)
            {
                TreeItemsUtil.GetOutgoingChanges(dilemma, treeitem);
            }
        }

        /// <summary>
        /// Works on the DTOs behind the node rather than its child nodes, so baseline change sets
        /// are included when the DTO already holds them, whether or not they were ever shown.
        /// Component and both outgoing group types all resolve to the component DTO, so any of them
        /// adds every outgoing change of that component.
        /// </summary>
        public static void GetOutgoingChanges(PartialDeliverDilemma dilemma, TreeItem treeitem)
        {
            if (treeitem == null)
            {
                return;
            }

            switch (treeitem.Type)
            {
                case TreeItemType.WORKSPACE:
                    WorkspaceSyncDTO workspaceDTO = treeitem.Handle as WorkspaceSyncDTO;
                    TreeItemsUtil.AddOutgoingInWorkspace(dilemma, workspaceDTO);
                    break;
                case TreeItemType.COMPONENT:
                case TreeItemType.OUTGOING:
                case TreeItemType.OUTGOING_GROUP_DIS:
                    ComponentSyncDTO componentDTO = treeitem.FindHandleOfType<ComponentSyncDTO>();
                    TreeItemsUtil.AddOutgoingInComponent(dilemma, componentDTO);
                    break;
                case TreeItemType.OUTGOING_BASELINE:
                    BaselineSyncDTO baselneDTO = treeitem.Handle as BaselineSyncDTO;
                    TreeItemsUtil.AddOutgoingInBaseline(dilemma, baselneDTO);
                    break;
                case TreeItemType.OUTGOING_CHANGESET:
                    ChangeSetSyncDTO changeSetDTO = treeitem.Handle as ChangeSetSyncDTO;
                    TreeItemsUtil.AddOutgoingInChangeSet(dilemma, changeSetDTO);
                    break;
                case TreeItemType.INCOMING_BASELINE:
                case TreeItemType.UNRESOLVED:
                case TreeItemType.INCOMING:
                case TreeItemType.SUSPENDED:
                    //Don't do nothing in this case.
                    break;
            }
        }

        private static void AddOutgoingInWorkspace(PartialDeliverDilemma dilemma, WorkspaceSyncDTO workspaceDTO)
        {
            if (workspaceDTO.Components == null)
            {
                return;
            }

            foreach (ComponentSyncDTO componentDTO in workspaceDTO.Components)
            {
                AddOutgoingInComponent(dilemma, componentDTO);
            }
        }

        /// <summary>
        /// Baselines are processed before change sets after the basis, so FileList holds baseline
        /// changes first.
        /// </summary>
        private static void AddOutgoingInComponent(PartialDeliverDilemma dilemma, ComponentSyncDTO componentDTO)
        {
            if (componentDTO.OutgoingBaselines != null)
            {
                foreach (BaselineSyncDTO baselineDTO in componentDTO.OutgoingBaselines)
                {
                    AddOutgoingInBaseline(dilemma, baselineDTO);
                }
            }

            if (componentDTO.OutgoingChangeSetsAfterBasis != null)
            {
                foreach (ChangeSetSyncDTO changeSetDTO in componentDTO.OutgoingChangeSetsAfterBasis)
                {
                    AddOutgoingInChangeSet(dilemma, changeSetDTO);
                }
            }
        }

        private static void AddOutgoingInBaseline(PartialDeliverDilemma dilemma, BaselineSyncDTO baselineDTO)
        {
            if (baselineDTO.ChangeSets == null)
            {
                return;
            }

            foreach (ChangeSetSyncDTO changeSetDTO in baselineDTO.ChangeSets)
            {
                AddOutgoingInChangeSet(dilemma, changeSetDTO);
            }
        }

        /// <summary>
        /// A change set with null Changes adds nothing; otherwise each folder's changes are
        /// appended in order.
        /// </summary>
        private static void AddOutgoingInChangeSet(PartialDeliverDilemma dilemma, ChangeSetSyncDTO changeSetDTO)
        {
            if (changeSetDTO.Changes == null)
            {
                return;
            }
            foreach (ChangeFolderSyncDTO folderDTO in changeSetDTO.Changes)
            {
                AddOutgoingInFolder(dilemma, folderDTO);
            }
        }

        private static void AddOutgoingInFolder(PartialDeliverDilemma dilemma, ChangeFolderSyncDTO changeFolderDTO)
        {
            if (changeFolderDTO.Changes == null)
            {
                return;
            }

            foreach (ChangeSyncDTO changeDTO in changeFolderDTO.Changes)
            {
                AddOutgoingChange(dilemma, changeDTO);
            }
        }

        /// <summary>
        /// Every change's PathHint goes into FileList; additions also go to AdditionList and
        /// deletions to DeletionList, and a change flagged both ways lands only in AdditionList.
        /// Modifications and moves appear only in FileList.
        /// </summary>
        private static void AddOutgoingChange(PartialDeliverDilemma dilemma, ChangeSyncDTO changeDTO)
        {
            dilemma.FileList.Add(changeDTO.PathHint);

            if (changeDTO.AddType)
            {
                dilemma.AdditionList.Add(changeDTO.PathHint);
                return;
            }
            if (changeDTO.DeleteType)
            {
                dilemma.DeletionList.Add(changeDTO.PathHint);
                return;
            }
        }

        /// <summary>
        /// Get the TreeItems with node text matching the searchText
        /// Supports regulat expression
        /// </summary>
        public static List<TreeItem> GetMatchingFileNodes(DependencyObject control, string searchText, TreeItem root)
        {
            // searchText becomes an anchored pattern: ? turns into . and * into .*, while every
            // other character is copied as it is and keeps any regular expression meaning.
            // Example: "*.cs" gives "^.*.cs$", where the dot before cs matches any character.
            // MatchFound applies the pattern ignoring case.
            StringBuilder buffer = new StringBuilder();
            buffer.Append("^");

            foreach (char c in searchText)
            {
                if (c == '?')
                {
                    buffer.Append(".");
                }
                else
                {
                    if (c == '*')
                    {
                        buffer.Append(".");
                    }
                    buffer.Append(c);
                }
            }
            // The closing $ together with the leading ^ requires the whole name to match, not just
            // part of it.
            buffer.Append("$");

            string regex = buffer.ToString();

            List<TreeItem> result = new List<TreeItem>();
            // A null root gives an empty list. The root itself is not tested; only its children
            // and their descendants are searched.
            if (root == null) return result;
            for (int i = 0; i < root.Count; i++)
            {
                TreeItem node = root[i];
                FindMatchingFileNodes(control, regex, node, result);
            }
            return result;
        }

        /// <summary>
        /// Recursive search: container types are walked child by child, and only file-level local
        /// changes, conflicts and incoming, outgoing or suspended changes are compared by name.
        /// Types not listed, including the pending patches node and its contents, are neither
        /// matched nor descended into.
        /// </summary>
        public static void FindMatchingFileNodes(DependencyObject control, string searchText, TreeItem node, List<TreeItem> result)
        {
            switch (node.Type)
            {
                case TreeItemType.WORKSPACE:
                case TreeItemType.COMPONENT:
                case TreeItemType.OUTGOING_BASELINE:
                case TreeItemType.INCOMING_BASELINE:
                case TreeItemType.UNRESOLVED:
                case TreeItemType.OUTGOING:
                case TreeItemType.INCOMING:
                case TreeItemType.SUSPENDED:
                case TreeItemType.OUTGOING_CHANGESET:
                case TreeItemType.INCOMING_CHANGESET:
                case TreeItemType.SUSPENDED_CHANGESET:
                case TreeItemType.UNRESOLVED_FOLDER:
                case TreeItemType.OUTGOING_FOLDER:
                case TreeItemType.INCOMING_FOLDER:
                case TreeItemType.SUSPENDED_FOLDER:
                case TreeItemType.OUTGOING_GROUP_DIS:
                    // We will only fetch the baselines when the search text is null or empty
                    if ((node.Type == TreeItemType.OUTGOING_BASELINE || node.Type == TreeItemType.INCOMING_BASELINE))
                    {
                        // A baseline whose change sets are not resolved is passed to
                        // ExpandChildrenHandler.FetchBaseline before its children are walked, so
                        // that its change sets can be searched.
                        BaselineSyncDTO baselineDTO = node.Handle as BaselineSyncDTO;
                        if (baselineDTO != null)
                        {
                            // we need to get all the change sets for the baseline
                            if (!baselineDTO.ChangeSetsResolved)
                            {
                                ExpandChildrenHandler.FetchBaseline(control, node, true);
                            }
                        }
                    }
                    for (int i = 0; i < node.Count; i++)
                    {
                        TreeItem child = node[i];
                        FindMatchingFileNodes(control, searchText, child, result);
                    }
                    break;
                case TreeItemType.LOCALCHANGE:
                    LocalChangeSyncDTO localChangeDTO = node.Handle as LocalChangeSyncDTO;
                    // FilesystemClient.IsFile keeps folders and symbolic links out, so only file
                    // names can match.
                    if (localChangeDTO != null && FilesystemClient.IsFile(localChangeDTO) && MatchFound(searchText, localChangeDTO.Name))
                    {
                        result.Add(node);
                    }
                    break;
                case TreeItemType.CONFLICT:
                    ConflictSyncDTO conflictDTO = node.Handle as ConflictSyncDTO;
                    if (conflictDTO != null && FilesystemClient.IsFile(conflictDTO) && MatchFound(searchText, conflictDTO.Name))
                    {
                        result.Add(node);
                    }
                    break;
                case TreeItemType.CHANGE_OUTGOING:
                case TreeItemType.CHANGE_INCOMING:
                case TreeItemType.CHANGE_SUSPENDED:
                    ChangeSyncDTO changeDTO = node.Handle as ChangeSyncDTO;
                    if (changeDTO != null && FilesystemClient.IsFile(changeDTO) && MatchFound(searchText, changeDTO.VersionableName))
                    {
                        result.Add(node);
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a new Regex on every call, once per candidate; a pattern the Regex constructor
        /// rejects makes it throw ArgumentException.
        /// </summary>
        private static bool MatchFound(string searchText, string candidate)
        {
            Regex r = new Regex(searchText, RegexOptions.IgnoreCase);
            return r.IsMatch(candidate);
        }

        /// <summary>
        /// Get all the TreeItems with the TreeItemType specified
        /// </summary>
        public static TreeItem GetTreeItemCollectionOfType(DependencyObject control, TreeItemType type, TreeItem root)
        {
            // Returns a TreeItem that serves only as a container for the matches; a null root
            // gives an empty container.
            TreeItem result = new TreeItem();
            if (root == null) return result;
            GetTreeItemCollectionOfType(control, type, root, result);
            return result;
        }

        /// <summary>
        /// Depth-first collection that stops at the first matching node on each path, so nodes of
        /// the requested type nested inside another match are not collected.
        /// </summary>
        private static void GetTreeItemCollectionOfType(DependencyObject control, TreeItemType type, TreeItem node, TreeItem result)
        {
            // We only fetch the Baselines when we are looking for Change Sets which are under baselines
            if (node.Type == TreeItemType.OUTGOING_BASELINE || node.Type == TreeItemType.INCOMING_BASELINE)
            {
                BaselineSyncDTO baselineDTO = node.Handle as BaselineSyncDTO;
                if (baselineDTO != null)
                {
                    // we need to get all the change sets for the baseline
                    if (!baselineDTO.ChangeSetsResolved)
                    {
                        ExpandChildrenHandler.FetchBaseline(control, node, true);
                    }
                }
            }

            if (type == node.Type)
            {
                result.Add(node);
                return;
            }
            for (int i = 0; i < node.Count; i++)
            {
                TreeItem child = node[i];
                GetTreeItemCollectionOfType(control, type, child, result);
            }
        }


        /// <summary>
        /// Get the change set type tree items with the changeSetType associated with the workitem ID
        /// </summary>
        public static List<TreeItem> GetChangeSetsAssociatedWithWorkitem(DependencyObject control, string workitemId, TreeItemType changeSetType, TreeItem root)
        {
            // A null root gives an empty list; otherwise the root itself is tested as well as its
            // descendants.
            List<TreeItem> result = new List<TreeItem>();
            if (root == null) return result;
            GetChangeSetsAssociatedWithWorkitem(control, workitemId, changeSetType, root, result);
            return result;
        }

        /// <summary>
        /// Walks the tree for nodes of changeSetType and collects those whose work item list holds
        /// workitemId by ordinal string equality. Baselines are fetched only when their direction
        /// matches the requested change set type. Descent stops at nodes of that type, matching or
        /// not.
        /// </summary>
        private static void GetChangeSetsAssociatedWithWorkitem(DependencyObject control, string workitemId, TreeItemType changeSetType, TreeItem node, List<TreeItem> result)
        {
            // We only fetch the Baselines when we are looking for Change Sets which are under baselines
            if ((node.Type == TreeItemType.OUTGOING_BASELINE && changeSetType == TreeItemType.OUTGOING_CHANGESET)
                      || (node.Type == TreeItemType.INCOMING_BASELINE && changeSetType == TreeItemType.INCOMING_CHANGESET))
            {
                BaselineSyncDTO baselineDTO = node.Handle as BaselineSyncDTO;
                if (baselineDTO != null)
                {
                    // we need to get all the change sets for the baseline
                    if (!baselineDTO.ChangeSetsResolved)
                    {
                        ExpandChildrenHandler.FetchBaseline(control, node, true);
                    }
                }
            }

            if (changeSetType == node.Type)
            {
                ChangeSetSyncDTO changesetDTO = node.Handle as ChangeSetSyncDTO;
                if (changesetDTO != null && changesetDTO.WorkItems != null)
                {
                    foreach (WorkItemSyncDTO workitemDTO in changesetDTO.WorkItems)
                    {
                        if (String.Equals(workitemDTO.WorkItemItemId, workitemId))
                        {
                            result.Add(node);
                        }
                    }
                }
                return;
            }
            for (int i = 0; i < node.Count; i++)
            {
                TreeItem child = node[i];
                GetChangeSetsAssociatedWithWorkitem(control, workitemId, changeSetType, child, result);
            }
        }

        /// <summary>
        /// Getting all the local changes and incomings from the TreeItem list.
        /// This method checks all the items from the TreeItemCollection,
        /// because the user could select Items from multiple workspaces.
        /// </summary>
        public static IList<string> GetIncomingFileList(IList<TreeItem> treeitems)
        {
            // Collects repository paths of modified files from change DTOs, whatever their
            // direction, and local paths of plain content changes from local change DTOs. Each
            // path is added once, checked with a linear Contains. Workspace items gather from
            // every component's incoming baselines and incoming change sets; component and
            // INCOMING items from the component FindHandleOfType returns. Item types not listed
            // add nothing.
            IList<string> result = new List<string>();
            if (treeitems != null)
            {
                foreach (TreeItem ti in treeitems)
                {
                    TreeItemType type = ti.Type;
                    switch (type)
                    {
                        case TreeItemType.WORKSPACE:
                            WorkspaceSyncDTO wdto = ti.Handle as WorkspaceSyncDTO;
                            if (wdto.Components != null)
                            {
                                foreach (ComponentSyncDTO cdto in wdto.Components)
                                {
                                    // Baselines whose change sets were never fetched have null
                                    // ChangeSets and add nothing.
                                    if (cdto.IncomingBaselines != null)
                                    {
                                        foreach (BaselineSyncDTO bdto in cdto.IncomingBaselines)
                                        {
                                            if (bdto.ChangeSets != null)
                                            {
                                                foreach (ChangeSetSyncDTO csdto in bdto.ChangeSets)
                                                {
                                                    if (csdto.Changes != null)
                                                    {
                                                        foreach (ChangeFolderSyncDTO cfdto in csdto.Changes)
                                                        {
                                                            if (cfdto.Changes != null)
                                                            {
                                                                foreach (ChangeSyncDTO chdto in cfdto.Changes)
                                                                {
                                                                    if (AddToList(chdto))
                                                                    {
                                                                        if (!result.Contains(chdto.PathHint))
                                                                        {
                                                                            result.Add(chdto.PathHint);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (cdto.IncomingChangeSetsAfterBasis != null)
                                    {
                                        foreach (ChangeSetSyncDTO csdto in cdto.IncomingChangeSetsAfterBasis)
                                        {
                                            if (csdto.Changes != null)
                                            {
                                                foreach (ChangeFolderSyncDTO cfdto in csdto.Changes)
                                                {
                                                    if (cfdto.Changes != null)
                                                    {
                                                        foreach (ChangeSyncDTO chdto in cfdto.Changes)
                                                        {
                                                            if (AddToList(chdto))
                                                            {
                                                                if (!result.Contains(chdto.PathHint))
                                                                {
                                                                    result.Add(chdto.PathHint);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                            }
                            break;
                        case TreeItemType.COMPONENT:
                        case TreeItemType.INCOMING:
                            // For an INCOMING group node the component is found with
                            // FindHandleOfType, so it gathers the same incoming material as
                            // selecting the component itself.
                            ComponentSyncDTO cdto2 = ti.FindHandleOfType<ComponentSyncDTO>();
                            if (cdto2.IncomingBaselines != null)
                            {
                                foreach (BaselineSyncDTO bdto in cdto2.IncomingBaselines)
                                {
                                    if (bdto.ChangeSets != null)
                                    {
                                        foreach (ChangeSetSyncDTO csdto in bdto.ChangeSets)
                                        {
                                            if (csdto.Changes != null)
                                            {
                                                foreach (ChangeFolderSyncDTO cfdto in csdto.Changes)
                                                {
                                                    if (cfdto.Changes != null)
                                                    {
                                                        foreach (ChangeSyncDTO chdto in cfdto.Changes)
                                                        {
                                                            if (AddToList(chdto))
                                                            {
                                                                if (!result.Contains(chdto.PathHint))
                                                                {
                                                                    result.Add(chdto.PathHint);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (cdto2.IncomingChangeSetsAfterBasis != null)
                            {
                                foreach (ChangeSetSyncDTO csdto in cdto2.IncomingChangeSetsAfterBasis)
                                {
                                    if (csdto.Changes != null)
                                    {
                                        foreach (ChangeFolderSyncDTO cfdto in csdto.Changes)
                                        {
                                            if (cfdto.Changes != null)
                                            {
                                                foreach (ChangeSyncDTO chdto in cfdto.Changes)
                                                {
                                                    if (AddToList(chdto))
                                                    {
                                                        if (!result.Contains(chdto.PathHint))
                                                        {
                                                            result.Add(chdto.PathHint);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        // A SUSPENDED group gathers from every suspended change set of its
                        // component.
                        case TreeItemType.SUSPENDED:
                            ComponentSyncDTO cdtoSP = ti.FindHandleOfType<ComponentSyncDTO>();
                            if (cdtoSP.Suspended != null)
                            {
                                foreach (ChangeSetSyncDTO csdto in cdtoSP.Suspended)
                                {
                                    if (csdto.Changes != null)
                                    {
                                        foreach (ChangeFolderSyncDTO cfdto in csdto.Changes)
                                        {
                                            if (cfdto.Changes != null)
                                            {
                                                foreach (ChangeSyncDTO chdto in cfdto.Changes)
                                                {
                                                    if (AddToList(chdto))
                                                    {
                                                        if (!result.Contains(chdto.PathHint))
                                                        {
                                                            result.Add(chdto.PathHint);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case TreeItemType.INCOMING_BASELINE:
                            // An incoming baseline contributes only the change sets its DTO
                            // already holds.
                            BaselineSyncDTO bdto2 = ti.Handle as BaselineSyncDTO;
                            if (bdto2.ChangeSets != null)
                            {
                                foreach (ChangeSetSyncDTO csdto in bdto2.ChangeSets)
                                {
                                    if (csdto.Changes != null)
                                    {
                                        foreach (ChangeFolderSyncDTO cfdto in csdto.Changes)
                                        {
                                            if (cfdto.Changes != null)
                                            {
                                                foreach (ChangeSyncDTO chdto in cfdto.Changes)
                                                {
                                                    if (AddToList(chdto))
                                                    {
                                                        if (!result.Contains(chdto.PathHint))
                                                        {
                                                            result.Add(chdto.PathHint);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case TreeItemType.OUTGOING_CHANGESET:
                        case TreeItemType.INCOMING_CHANGESET:
                        case TreeItemType.SUSPENDED_CHANGESET:
                            // Any change set node, outgoing, incoming or suspended, contributes
                            // the modified files of its own folders.
                            ChangeSetSyncDTO csdto2 = ti.Handle as ChangeSetSyncDTO;
                            if (csdto2.Changes != null)
                            {
                                foreach (ChangeFolderSyncDTO cfdto in csdto2.Changes)
                                {
                                    if (cfdto.Changes != null)
                                    {
                                        foreach (ChangeSyncDTO chdto in cfdto.Changes)
                                        {
                                            if (AddToList(chdto))
                                            {
                                                if (!result.Contains(chdto.PathHint))
                                                {
                                                    result.Add(chdto.PathHint);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case TreeItemType.OUTGOING_FOLDER:
                            ChangeFolderSyncDTO cfdto2 = ti.Handle as ChangeFolderSyncDTO;
                            if (cfdto2 != null && cfdto2.Changes != null)
                            {
                                foreach (ChangeSyncDTO chdto in cfdto2.Changes)
                                {
                                    if (AddToList(chdto))
                                    {
                                        if (!result.Contains(chdto.PathHint))
                                        {
                                            result.Add(chdto.PathHint);
                                        }
                                    }
                                }
                            }
                            break;
                        case TreeItemType.CHANGE_OUTGOING:
                            ChangeSyncDTO chdto2 = ti.Handle as ChangeSyncDTO;
                            if (chdto2 != null)
                            {
                                if (AddToList(chdto2))
                                {
                                    if (!result.Contains(chdto2.PathHint))
                                    {
                                        result.Add(chdto2.PathHint);
                                    }
                                }
                            }
                            break;
                        case TreeItemType.UNRESOLVED:
                            // Unresolved items contribute local change Path values, not PathHint,
                            // and only those AddToList accepts.
                            UnresolvedFolderSyncDTO[] unrdto = ti.Handle as UnresolvedFolderSyncDTO[];
                            if (unrdto != null)
                            {
                                foreach(UnresolvedFolderSyncDTO them in unrdto)
                                {
                                    if (them.LocalChanges != null) foreach (LocalChangeSyncDTO lc in them.LocalChanges)
                                    {
                                        if (AddToList(lc))
                                        {
                                            if (!result.Contains(lc.Path))
                                            {
                                                result.Add(lc.Path);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                        case TreeItemType.UNRESOLVED_FOLDER:
                            UnresolvedFolderSyncDTO ufdto = ti.Handle as UnresolvedFolderSyncDTO;
                            if (ufdto != null)
                            {
                                if (ufdto.LocalChanges != null) foreach (LocalChangeSyncDTO lc in ufdto.LocalChanges)
                                {
                                    if (AddToList(lc))
                                    {
                                        if (!result.Contains(lc.Path))
                                        {
                                            result.Add(lc.Path);
                                        }
                                    }
                                }
                            }
                            break;
                        case TreeItemType.LOCALCHANGE:
                            LocalChangeSyncDTO lcdto = ti.Handle as LocalChangeSyncDTO;
                            if (lcdto != null)
                            {
                                if (AddToList(lcdto))
                                {
                                    if (!result.Contains(lcdto.Path))
                                    {
                                        result.Add(lcdto.Path);
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Decides whether a DTO's path belongs in GetIncomingFileList. A ChangeSyncDTO qualifies
        /// when it is a file with ModifyType set; a LocalChangeSyncDTO when it is a file that is
        /// neither added nor deleted and whose Path equals OriginalPath, which leaves moved files
        /// out. Type tests use GetType equality, so a subclass of either DTO is rejected.
        /// </summary>
        private static bool AddToList(Object syncDTO)
        {
            if (syncDTO.GetType() == typeof(ChangeSyncDTO))
            {
                ChangeSyncDTO changeDTO = syncDTO as ChangeSyncDTO;
                if (changeDTO != null && FilesystemClient.IsFile(changeDTO) && changeDTO.ModifyType) return true;
            }
            else if (syncDTO.GetType() == typeof(LocalChangeSyncDTO))
            {
                LocalChangeSyncDTO localChangeDTO = syncDTO as LocalChangeSyncDTO;
                if (localChangeDTO != null && FilesystemClient.IsFile(localChangeDTO) && !localChangeDTO.AdditionType && !localChangeDTO.DeletionType && localChangeDTO.Path == localChangeDTO.OriginalPath) return true;
            }
            return false;
        }

        private static string GetPatchDecorator(ChangeSyncDTO changeDTO)
        {
            return null;
        }

        /// <summary>
        /// A change counts as merged whenever LastMergeState is set, whatever its value.
        /// </summary>
        private static bool HasMergeStates(ChangeSyncDTO changeDTO)
        {
            return (changeDTO.LastMergeState != null);
        }

        /// <summary>
        /// Counts merged changes in one folder; a null Changes array counts as zero.
        /// </summary>
        private static int CountItemsMerged(ChangeFolderSyncDTO changeFolderDTO)
        {
            int count = 0;

            if (changeFolderDTO.Changes != null)
            {
                foreach (ChangeSyncDTO changeDTO in changeFolderDTO.Changes)
                {
                    if (HasMergeStates(changeDTO))
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Sums over the change set's folders. Example: folders with 2 and 1 merged changes give 3.
        /// </summary>
        private static int CountItemsMerged(ChangeSetSyncDTO changeSetDTO)
        {
            int count = 0;
            if (changeSetDTO.Changes != null)
            {
                foreach (ChangeFolderSyncDTO changeFolderDTO in changeSetDTO.Changes)
                {
                    count += CountItemsMerged(changeFolderDTO);
                }
            }
            return count;
        }

        /// <summary>
        /// Sums over the component's outgoing change sets after the basis and the change sets
        /// inside its outgoing baselines; incoming and suspended change sets are not counted.
        /// </summary>
        private static int CountItemsMerged(ComponentSyncDTO componentDTO)
        {
            int count = 0;

            if (componentDTO.OutgoingChangeSetsAfterBasis != null)
            {
                foreach (ChangeSetSyncDTO changeSetDTO in componentDTO.OutgoingChangeSetsAfterBasis)
                {
                    count += CountItemsMerged(changeSetDTO);
                }
            }
            if (componentDTO.OutgoingBaselines != null)
            {
                foreach (BaselineSyncDTO baselineDTO in componentDTO.OutgoingBaselines)
                {
                    if (baselineDTO.ChangeSets != null)
                    {
                        foreach (ChangeSetSyncDTO changeSetDTO in baselineDTO.ChangeSets)
                        {
                            count += CountItemsMerged(changeSetDTO);
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// A single change shows a fixed merged text, without a count.
        /// </summary>
        private static string GetMergedDecorator(ChangeSyncDTO changeDTO)
        {
            if (!HasMergeStates(changeDTO))
            {
                return null;
            }
            //Bug Number: 250509
            return FilesystemUIResources.MergedDecorator;
        }

        /// <summary>
        /// Folder, change set and component decorators share this pattern: null for zero, otherwise
        /// MergedCountDecorator formatted with the count, so 4 merged changes give that format
        /// filled with 4.
        /// </summary>
        private static string GetMergedDecorator(ChangeFolderSyncDTO changeFolderDTO)
        {
            int mergedCount = CountItemsMerged(changeFolderDTO);
            if (mergedCount <= 0)
            {
                return null;
            }
            return String.Format(FilesystemUIResources.MergedCountDecorator, mergedCount);
        }

        private static string GetMergedDecorator(ChangeSetSyncDTO changeSetDTO)
        {
            int mergedCount = CountItemsMerged(changeSetDTO);
            if (mergedCount <= 0)
            {
                return null;
            }
            return String.Format(FilesystemUIResources.MergedCountDecorator, mergedCount);
        }

        private static string GetMergedDecorator(ComponentSyncDTO componentDTO)
        {
            int mergedCount = CountItemsMerged(componentDTO);
            if (mergedCount <= 0)
            {
                return null;
            }
            return String.Format(FilesystemUIResources.MergedCountDecorator, mergedCount);
        }

        /// <summary>
        /// Single-array form; a null second array adds nothing to the result.
        /// </summary>
        private static TreeItem[] UpdateChildren(TreeItem parent, object[] dtos, bool expandedDefault)
        {
            return UpdateChildren(parent, dtos, null, expandedDefault);
        }

        /// <summary>
        /// Core of node reuse. Existing children are indexed by GetId of their handle; for each DTO
        /// in dtos1 and then dtos2, a child with the same id is reused, otherwise a new TreeItem is
        /// made with Expanded set to expandedDefault. Each returned node gets the new DTO as
        /// handle. The parent's child list is not changed, so callers clear it afterwards and add
        /// the returned nodes back in this order. Example: old children with ids 5 and 7 and new
        /// DTOs with ids 7 and 9 return the old id-7 node and a new node.
        /// </summary>
        private static TreeItem[] UpdateChildren(TreeItem parent, object[] dtos1, object[] dtos2, bool expandedDefault)
        {
            // The old children are copied out first so the lookup works on a snapshot of the
            // parent's collection.
            TreeItem[] oldItems = new TreeItem[parent.Count];
            parent.CopyTo(oldItems, 0);
            Dictionary<int, TreeItem> oldMap = CreateId2TreeItemMap(oldItems);

            // The result length is the combined length of both arrays, a null array counting as
            // zero, and positions follow DTO order exactly.
            TreeItem[] newItems = new TreeItem[(dtos1 == null ? 0 : dtos1.Length) + (dtos2 == null ? 0 : dtos2.Length)];

            int index = 0;
            if (dtos1 != null)
            {
                foreach (object dto in dtos1)
                {
                    int id = GetId(dto);
                    TreeItem treeItem;
                    if (!oldMap.TryGetValue(id, out treeItem))
                    {
                        treeItem = new TreeItem();
                        treeItem.Expanded = expandedDefault;
                    }
                    treeItem.Handle = dto;
                    newItems[index] = treeItem;
                    index++;
                }
            }
            if (dtos2 != null)
            {
                foreach (object dto in dtos2)
                {
                    int id = GetId(dto);
                    TreeItem treeItem;
                    if (!oldMap.TryGetValue(id, out treeItem))
                    {
                        treeItem = new TreeItem();
                        treeItem.Expanded = expandedDefault;
                    }
                    treeItem.Handle = dto;
                    newItems[index] = treeItem;
                    index++;
                }
            }
            return newItems;
        }

        /// <summary>
        /// Id 0 stands for no id, so such nodes are left out of the map and never reused. When two
        /// old nodes share an id, the later one is kept.
        /// </summary>
        private static Dictionary<int, TreeItem> CreateId2TreeItemMap(TreeItem[] items)
        {
            Dictionary<int, TreeItem> map = new Dictionary<int, TreeItem>();
            foreach (TreeItem treeItem in items)
            {
                int id = GetId(treeItem.Handle);
                if (id != 0)
                {
                    map[id] = treeItem;
                }
            }
            return map;
        }

        /// <summary>
        /// Maps each known sync DTO type to its integer Id, and a link to the hash code of its
        /// TargetUri. A null or unknown object gives 0, which CreateId2TreeItemMap treats as not
        /// reusable.
        /// </summary>
        public static int GetId(object syncDto)
        {
            if (syncDto == null)
            {
                return 0;
            }
            if (syncDto is ConflictSyncDTO)
            {
                return ((ConflictSyncDTO)syncDto).Id;
            }
            else if (syncDto is UnresolvedFolderSyncDTO)
            {
                return ((UnresolvedFolderSyncDTO)syncDto).Id;
            }
            else if (syncDto is LocalChangeSyncDTO)
            {
                return ((LocalChangeSyncDTO)syncDto).Id;
            }
            else if (syncDto is WorkItemSyncDTO)
            {
                return ((WorkItemSyncDTO)syncDto).Id;
            }
            else if (syncDto is ChangeSyncDTO)
            {
                return ((ChangeSyncDTO)syncDto).Id;
            }
            else if (syncDto is ChangeFolderSyncDTO)
            {
                return ((ChangeFolderSyncDTO)syncDto).Id;
            }
            else if (syncDto is ChangeSetSyncDTO)
            {
                return ((ChangeSetSyncDTO)syncDto).Id;
            }
            else if (syncDto is BaselineSyncDTO)
            {
                return ((BaselineSyncDTO)syncDto).Id;
            }
            else if (syncDto is ComponentSyncDTO)
            {
                return ((ComponentSyncDTO)syncDto).Id;
            }
            else if (syncDto is WorkspaceSyncDTO)
            {
                return ((WorkspaceSyncDTO)syncDto).Id;
            }
            else if (syncDto is SyncViewDTO)
            {
                return ((SyncViewDTO)syncDto).Id;
            }
            else if (syncDto is OslcLinkDTO)
            {
                return ((OslcLinkDTO)syncDto).TargetUri.GetHashCode();
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first direct child of the given type, so a group node keeps its identity and
        /// expansion state across refreshes, or a new TreeItem when none exists. The parent is not
        /// changed.
        /// </summary>
        private static TreeItem UpdateChildren(TreeItem component, TreeItemType type)
        {
            TreeItem result = null;
            foreach (TreeItem item in component)
            {
                if (item.Type == type)
                {
                    result = item;
                    break;
                }
            }
            if (result == null)
            {
                result = new TreeItem();
            }
            return result;
        }

        /// <summary>
        /// Depth-first walk of the whole subtree, adding every node whose Selected flag is set,
        /// each parent before its descendants.
        /// </summary>
        private static void GetMultipleSelected(TreeItem item, List<TreeItem> selected)
        {
            foreach (TreeItem i in item)
            {
                if (i.Selected)
                {
                    selected.Add(i);
                }
                GetMultipleSelected(i, selected);
            }
        }
    }
}
