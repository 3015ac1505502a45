/*
 * Builds the inputs for the repository file browser. ShowFileInputFromComponent and
 * ShowFileInputFromWorkspace turn a component or workspace wrapper into a
 * ParmsRepositoryFileBrowser rooted at that item. CreateArgument combines that input with a
 * selected tree node into a flat FileBrowserArguments describing one file, which areArgsValid can
 * check.
 */
using com.ibm.team.filesystem.rest.client.sync;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.repository.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.itemssources.filebrowser;
using System.Windows;
using RepositoryItemType = com.ibm.team.scm.ui.filebrowser.RepositoryItemType;

namespace com.ibm.team.scm.ui.handlers
{
    public class FileBrowserHandlerUtil
    {
        /// <summary>
        /// Takes the repository URL and workspace from the browser input, and the component, state,
        /// item id and name from the selected node.
        /// </summary>
        public static FileBrowserArguments CreateArgument(ParmsRepositoryFileBrowser input,
            RepositoryItemViewModel selectedItem)
        {
            FileBrowserArguments arg = new FileBrowserArguments
            {
                repositoryURL = input.repository.ConnectionInfo.RepositoryURI,
                workspaceID = input.workspaceId,
                componentID = selectedItem.ComponentId,
                stateID = selectedItem.StateId,
                fileItemID = selectedItem.ItemId,
                fileName = selectedItem.Name
            };
            return arg;
        }

        /// <summary>
        /// For a sync entry that is added in the target or removed locally, the browser uses the
        /// target workspace id and target repository URL. In every other case it uses the wrapper's
        /// own values. The repository lookup may return null, which
        /// RepositoryFileTree.ValidateInput later rejects.
        /// </summary>
        public static ParmsRepositoryFileBrowser ShowFileInputFromComponent(ComponentWrapper componentWrapper)
        {
            string itemRepoUri = componentWrapper.RepositoryURL;
            string itemId = componentWrapper.WorkspaceId;
            if (componentWrapper.DescribingDTO != null && componentWrapper.DescribingDTO is ComponentSyncDTO)
            {
                ComponentSyncDTO treeNodeData = (ComponentSyncDTO)componentWrapper.DescribingDTO;
                if (treeNodeData.TargetAddedType || treeNodeData.LocalRemovedType)
                {
                    itemId = treeNodeData.TargetWorkspaceItemId;
                    itemRepoUri = treeNodeData.TargetRepositoryUrl;
                }
            }
            var itemRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(itemRepoUri);
            return new ParmsRepositoryFileBrowser(itemRepo, itemId, componentWrapper.ComponentId, RepositoryItemType.COMPONENT, null)
            {
                Component = componentWrapper,
                describingDTO = componentWrapper.DescribingDTO
            };
        }

        public static ParmsRepositoryFileBrowser ShowFileInputFromWorkspace(WorkspaceWrapper workspaceWrapper)
        {
            var itemRepo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(workspaceWrapper.RepositoryURL);
            // Workspace input carries no component id. ValidateInput accepts that because the
            // source type is WORKSPACE.
            return new ParmsRepositoryFileBrowser(itemRepo, workspaceWrapper.ItemId, null, RepositoryItemType.WORKSPACE, null)
            {
                Workspace = workspaceWrapper,
                describingDTO = workspaceWrapper.DescribingDTO,
                ContextHint = workspaceWrapper.ViewHint
            };
        }
    }

    public class FileBrowserArguments
    {
        public string repositoryURL;
        public string workspaceID;
        public string componentID;
        public string stateID;
        public string fileItemID;
        public string fileName;
        /// <summary>
        /// stateID is not checked. Every other field must be non-null, although empty strings pass.
        /// </summary>
        public bool areArgsValid()
        {
            if (repositoryURL == null || workspaceID == null || componentID == null || fileItemID == null || fileName == null)
            {
                return false;
            }
            return true;
        }
    }
}
