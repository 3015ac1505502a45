/*
 * Answers four yes-or-no questions about a loaded component from the cached sync view in
 * SyncCache. Each check finds the workspace entry whose id equals the component's parent id, then
 * the component entry with the component's own id, and inspects that entry's unresolved, outgoing
 * or incoming data. A missing sync view, workspace list or component list, or no matching entry,
 * gives false, so a component absent from the cache reports no changes of any kind.
 */
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.repository.common;
using System;

namespace com.ibm.team.scm.ui.handlers
{
    public class CheckLoadedComponentChangesUtility
    {

        /// <summary>
        /// True only when the matching component entry has at least one unresolved folder.
        /// </summary>
        public static bool HasUnresolvedChanges(ComponentWorkingCopy compWC)
        {
            SyncViewDTO svDTO = SyncCache.Instance.GetSyncView();

            if (svDTO == null || svDTO.Workspaces == null)
            {
                return false;
            }

            foreach (WorkspaceSyncDTO wsSyncDTO in svDTO.Workspaces)
            {
                if (wsSyncDTO.WorkspaceItemId.Equals(compWC.Parent.ItemId))
                {
                    if (wsSyncDTO.Components == null)
                    {
                        // A matching workspace without components ends the search with false, even
                        // if a later workspace entry has the same id.
                        return false;
                    }
                    foreach (ComponentSyncDTO compSync in wsSyncDTO.Components)
                    {
                        if (compSync.ComponentItemId.Equals(compWC.ItemId))
                        {
                            if (ContainsElements(compSync.Unresolved))
                            {
                                return true;
                            }
                            // The first matching component entry decides the answer, and later
                            // entries are not examined.
                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Uses the same lookup as HasUnresolvedChanges, but tests for outgoing change sets after
        /// the basis.
        /// </summary>
        public static bool HasOutgoingChanges(ComponentWorkingCopy compWC)
        {
            SyncViewDTO svDTO = SyncCache.Instance.GetSyncView();

            if (svDTO == null || svDTO.Workspaces == null)
            {
                return false;
            }
 
            foreach (WorkspaceSyncDTO wsSyncDTO in svDTO.Workspaces)
            {
                if (wsSyncDTO.WorkspaceItemId.Equals(compWC.Parent.ItemId))
                {
                    if (wsSyncDTO.Components == null)
                    {
                        return false;
                    }
                    foreach (ComponentSyncDTO compSync in wsSyncDTO.Components)
                    {
                        if (compSync.ComponentItemId.Equals(compWC.ItemId))
                        {
                            if (ContainsElements(compSync.OutgoingChangeSetsAfterBasis))
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True when any change in an outgoing change set after the basis is marked as a potential
        /// conflict, or when any unresolved folder of the component lists at least one conflict.
        /// </summary>
        public static bool HasConflictingChanges(ComponentWorkingCopy compWC)
        {
            SyncViewDTO svDTO = SyncCache.Instance.GetSyncView();

            if (svDTO == null || svDTO.Workspaces == null)
            {
                return false;
            }

            foreach (WorkspaceSyncDTO wsSyncDTO in svDTO.Workspaces)
            {
                if (wsSyncDTO.WorkspaceItemId.Equals(compWC.Parent.ItemId))
                {
                    if (wsSyncDTO.Components == null)
                    {
                        return false;
                    }
                    foreach (ComponentSyncDTO compSync in wsSyncDTO.Components)
                    {
                        if (compSync.ComponentItemId.Equals(compWC.ItemId))
                        {
                            // Outgoing changes are checked first, so a potential conflict there
                            // returns true without reading the unresolved folders.
                            if (ContainsElements(compSync.OutgoingChangeSetsAfterBasis))
                            {
                                foreach (ChangeSetSyncDTO cs in compSync.OutgoingChangeSetsAfterBasis)
                                {
                                    // Change sets or folders whose change lists are null are
                                    // skipped rather than ending the search.
                                    if (cs.Changes != null)
                                    {
                                        foreach (ChangeFolderSyncDTO folder in cs.Changes)
                                        {
                                            if (folder.Changes != null)
                                            {
                                                foreach (ChangeSyncDTO change in folder.Changes)
                                                {
                                                    if (change.PotentialConflict)
                                                    {
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            if (ContainsElements(compSync.Unresolved))
                            {
                                foreach (UnresolvedFolderSyncDTO uns in compSync.Unresolved)
                                {
                                    // Any unresolved folder that has at least one conflict counts.
                                    if (ContainsElements(uns.Conflicts))
                                    {
                                        return true;
                                    }
                                }
                            }
                            else {
                                // With no unresolved folders the answer is false. When some exist
                                // but none has conflicts there is no return, so the scan goes on
                                // through later component and workspace entries before reaching
                                // the final false.
                                return false;
                            }
                        }
                    }
                }
            }

            return false;
        }

        public static bool HasIncomingChanges(ComponentWorkingCopy compWC)
        {
            SyncViewDTO svDTO = SyncCache.Instance.GetSyncView();

            if (svDTO == null || svDTO.Workspaces == null)
            {
                return false;
            }

            foreach (WorkspaceSyncDTO wsSyncDTO in svDTO.Workspaces)
            {
                if (wsSyncDTO.WorkspaceItemId.Equals(compWC.Parent.ItemId))
                {
                    if (wsSyncDTO.Components == null)
                    {
                        return false;
                    }
                    foreach (ComponentSyncDTO compSync in wsSyncDTO.Components)
                    {
                        if (compSync.ComponentItemId.Equals(compWC.ItemId))
                        {
                            // Same null-or-empty test as ContainsElements, written inline.
                            if (compSync.IncomingChangeSetsAfterBasis != null && compSync.IncomingChangeSetsAfterBasis.Length > 0)
                            {
                                return true;
                            }
                            return false;
                        }
                    }
                    // Unlike the other checks, the first matching workspace ends the search here
                    // even when none of its components matched.
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Takes object[] so that any array of DTOs can be passed through array covariance; null
        /// and empty both count as no elements.
        /// </summary>
        static bool ContainsElements(Object[] elements)
        {
            return elements != null && elements.Length > 0;
        }
    }
}
