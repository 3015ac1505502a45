/*
 * Builds the inputs that the file browser and its file actions work from. The two helpers resolve
 * the team repository from a URL through TeamPlatform. They then wrap it, with workspace,
 * component and describing DTO, in a ParmsRepositoryFileBrowser. CreateArgument flattens a browser
 * input and a selected item into a plain Arguments record. The record's areArgsValid reports
 * whether the required fields are present.
 */
using System;
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.common.wrappers;

namespace com.ibm.team.scm.ui.filebrowser.handlers
{
    public class HandlerUtil
    {
        #region Trampoline methods

        /// <summary>
        /// The repository URL comes from the input's repository connection and the workspace from
        /// the input. Component, state, item ID and name come from the selected item.
        /// </summary>
        public static Arguments CreateArgument(ParmsRepositoryFileBrowser input, RepositoryItemViewModel selectedItem)
        {
            return new Arguments() { repositoryURL = input.repository.ConnectionInfo.RepositoryURI,
                workspaceID = input.workspaceId,
                componentID = selectedItem.ComponentId,
                stateID = selectedItem.StateId,
                fileItemID = selectedItem.ItemId,
                fileName = selectedItem.Name
            };
        }

        #endregion

        #region Helper methods

        public static ParmsRepositoryFileBrowser ShowFileInputFromComponent(ComponentWrapper componentWrapper)
        {
            String repositoryURL = componentWrapper.RepositoryURL;
            String workspaceID = componentWrapper.WorkspaceId;
            ComponentSyncDTO changeSet;
            // DCOR may require an inbound or another outbound replacement, to get the source information
            // the path has to be 'jump started' by indentifying the correct repository and workspace (stream)
            // This must have been collected in the inbound calculation.
            if (componentWrapper.DescribingDTO != null && componentWrapper.DescribingDTO is ComponentSyncDTO)
            {
                changeSet = (ComponentSyncDTO)componentWrapper.DescribingDTO;
                // Either flag switches both the workspace ID and the repository URL to the DTO's
                // target values. Otherwise the wrapper's own workspace and URL are kept.
                if (changeSet.TargetAddedType || changeSet.LocalRemovedType )
                {
                    workspaceID = changeSet.TargetWorkspaceItemId;
                    repositoryURL = changeSet.TargetRepositoryUrl;
                }
            }
            // The repository is looked up by the URL chosen above, so a target change also selects
            // a different repository connection.
            ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURL);

            // Component and describingDTO are taken from the wrapper itself, not from the target
            // values chosen above.
            return new ParmsRepositoryFileBrowser(teamRepository, workspaceID, componentWrapper.ComponentId, RepositoryItemType.COMPONENT, null)
            {
                Component = componentWrapper,
                describingDTO= componentWrapper.DescribingDTO
            };
        }

        public static ParmsRepositoryFileBrowser ShowFileInputFromWorkspace(WorkspaceWrapper workspaceWrapper)
        {
            ITeamRepository teamRepository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(workspaceWrapper.RepositoryURL);

            // For a workspace, the wrapper's ItemId is the workspace ID and no component is given;
            // the wrapper's view hint is passed on as the context hint.
            return new ParmsRepositoryFileBrowser(teamRepository, workspaceWrapper.ItemId, null, RepositoryItemType.WORKSPACE, null)
            {
                Workspace = workspaceWrapper,
                describingDTO = workspaceWrapper.DescribingDTO,
                ContextHint = workspaceWrapper.ViewHint
            };
        }

        #endregion
    }

    public class Arguments
    {
        public string repositoryURL;
        public string workspaceID;
        public string componentID;
        public string stateID;
        public string fileItemID;
        public string fileName;

        public bool areArgsValid()
        {
            // stateID is not required, and empty strings count as present; only nulls in the other
            // five fields fail.
            if (repositoryURL == null || workspaceID == null || componentID == null || fileItemID == null || fileName == null)
                return false;
            return true;
        }
    }
}
