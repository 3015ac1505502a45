/*
 * Carries the input for the repository file browser: the repository, the workspace and optional
 * component to browse, and the kind of item the browse starts from. It can also carry context such
 * as a describing DTO, the source wrappers and a view hint. The constructor sets only the core
 * fields, and callers set the rest with object initializers.
 */
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common.wrappers;
using RepositoryItemType = com.ibm.team.scm.ui.filebrowser.RepositoryItemType;

namespace com.ibm.team.scm.ui.itemssources.filebrowser
{
    public class ParmsRepositoryFileBrowser
    {
        // input to the generic File Browser 
        public ITeamRepository repository;         // team repository
        public RepositoryItemType sourceItemType;
        public string workspaceId;
        /// <summary>
        /// Can be null for workspace sources; RepositoryFileTree requires it only when
        /// sourceItemType is COMPONENT.
        /// </summary>
        public string componentId;

        /// <summary>
        /// Kept as object. FileBrowserHandlerUtil copies it from the wrapper's DescribingDTO.
        /// </summary>
        public object describingDTO;

        // monitor for fetching the related properties of the selected object.
        public IProgressMonitor monitor;
        public WorkspaceWrapper Workspace { get; set; }
        public ComponentWrapper Component { get; set; }

        public WrapperViewContext? ContextHint;

        public ParmsRepositoryFileBrowser(ITeamRepository repository, string workspaceId, string componentId,
            RepositoryItemType sourceItemType, IProgressMonitor monitor)
        {
            this.repository = repository;
            this.workspaceId = workspaceId;
            this.componentId = componentId;
            this.sourceItemType = sourceItemType;
            this.monitor = monitor;
        }
    }
}
