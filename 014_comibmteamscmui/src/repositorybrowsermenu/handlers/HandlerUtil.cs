/*
 * Provides shared helpers for the repository browser handlers. Two builders turn a component or
 * workspace wrapper into a ParmsRepositoryFileBrowser for the browser view's LoadContents. GetCFA
 * reads the copy file area from the SyncCache singleton. LocalFileNotFoundException is the marker
 * exception that FileItemOpenLocalHandler throws when a local copy cannot be found.
 */
using System;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.scm.ui.filebrowser;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.handlers
{
    public class HandlerUtil
    {
        /// <summary>
        /// Resolves the team repository from the component's URL and starts from the component's
        /// workspace id. For a sync component marked target-added or local-removed, it switches to
        /// the target workspace id, matching the label chosen in ComponentShowFileHandler.
        /// </summary>
        public static ParmsRepositoryFileBrowser ShowFileInputFromComponent(ComponentWrapper componentWrapper)
        {
            var teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(componentWrapper.RepositoryURL);
            var workspaceItemId = componentWrapper.WorkspaceId;
            if (componentWrapper.DescribingDTO != null && componentWrapper.DescribingDTO is ComponentSyncDTO)
            {
                var componentDTO = (ComponentSyncDTO)componentWrapper.DescribingDTO;
                if (componentDTO.TargetAddedType || componentDTO.LocalRemovedType)
                {
                    workspaceItemId = componentDTO.TargetWorkspaceItemId;
                }
            }

            // The input carries the component wrapper and its describing DTO alongside the ids and
            // the COMPONENT item type.
            return new ParmsRepositoryFileBrowser(teamRepository, workspaceItemId, componentWrapper.ComponentId, RepositoryItemType.COMPONENT, null)
            {
                Component = componentWrapper,
                describingDTO = componentWrapper.DescribingDTO
            };
        }

        /// <summary>
        /// A workspace input has no component id and uses RepositoryItemType.WORKSPACE, so the browser
        /// starts at the workspace level.
        /// </summary>
        public static ParmsRepositoryFileBrowser ShowFileInputFromWorkspace(WorkspaceWrapper workspaceWrapper)
        {
            var teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(workspaceWrapper.RepositoryURL);
            return new ParmsRepositoryFileBrowser(teamRepository, workspaceWrapper.ItemId, null, RepositoryItemType.WORKSPACE, null)
            {
                Workspace = workspaceWrapper,
                describingDTO = workspaceWrapper.DescribingDTO,
                ContextHint = workspaceWrapper.ViewHint
            };
        }

        /// <summary>
        /// Callers check the result for null, and FileItemOpenLocalHandler treats null as no local
        /// copy available.
        /// </summary>
        public static String GetCFA()
        {
            return SyncCache.Instance.GetCopyFileArea();
        }
    }

    public class LocalFileNotFoundException : Exception
    {
        public LocalFileNotFoundException()
        {
                
        }
    }
}
