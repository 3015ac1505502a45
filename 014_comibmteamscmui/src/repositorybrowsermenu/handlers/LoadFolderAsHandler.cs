/*
 * Loads a repository folder through the LoadAsHandler flow. It takes the repository URL and the
 * workspace, component and folder IDs from the wrapped folder, and builds a LoadFolderAsWizardData
 * for the wizard.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.process.ui.authentication;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.client;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.handlers
{
    internal class LoadFolderAsHandler : LoadAsHandler
    {
        private readonly FolderWrapper folderWrapper;

        public LoadFolderAsHandler(JazzSccProvider sccProviderPkg, FolderWrapper folderWrapper, DependencyObject parent)
            : base(sccProviderPkg, parent)
        {
            this.folderWrapper = folderWrapper;
        }

        protected override string Title { get { return RepositoryBrowserResourceProvider.LoadFolderAs; } }
        protected override string RepositoryURL { get { return folderWrapper.RepositoryURL; } }
        protected override string WorkspaceId { get { return folderWrapper.WorkspaceId; } }
        protected override string ComponentId { get { return folderWrapper.ComponentId; } }
        /// <summary>
        /// The folder's own ID names the item whose versionable the base class fetches before the
        /// wizard opens.
        /// </summary>
        protected override string ItemId { get { return folderWrapper.FolderId; } }

        protected override LoadAsWizardData GetWizardData(ITeamRepository repository, VersionableDTO versionable)
        {
            // The wizard gets the folder wrapper, the versionable fetched for it, the repository,
            // and the same parent used for the progress dialog.
            return new LoadFolderAsWizardData(parent, repository, folderWrapper, versionable);
        }
    }
}
