/*
 * Adapts the shared load-as handler to a single file: it supplies the title, the repository URL
 * and the workspace, component and item ids, all read from the one file item wrapper, and builds
 * file-specific wizard data from a repository and a versionable.
 */
using System.Windows;
using com.ibm.team.filesystem.common.wrappers;
using com.ibm.team.foundation.core.wrappers;
using com.ibm.team.repository.common;
using com.ibm.team.scm.common;
using com.ibm.team.scm.rest.dto;
using com.ibm.team.scm.ui.filebrowser;
using com.ibm.team.scm.ui.util;
using com.ibm.team.scm.ui.wizards.loadrepositoryworkspace;

namespace com.ibm.team.scm.ui.repositorybrowsermenu.handlers
{
	class LoadFileAsHandler : LoadAsHandler
	{
		private readonly FileItemWrapper fileItemWrapper;

		public LoadFileAsHandler(JazzSccProvider sccProviderPkg, FileItemWrapper fileItemWrapper, DependencyObject parent)
			: base(sccProviderPkg, parent)
		{
			this.fileItemWrapper = fileItemWrapper;
		}

		protected override string Title
		{
			get { return RepositoryBrowserResourceProvider.LoadFileAs; }
		}

		protected override string RepositoryURL
		{
			get { return fileItemWrapper.RepositoryURL; }
		}

		protected override string WorkspaceId
		{
			get { return fileItemWrapper.WorkspaceId; }
		}

		protected override string ComponentId
		{
			get { return fileItemWrapper.ComponentId; }
		}

		protected override string ItemId
		{
			get { return fileItemWrapper.FileItemId; }
		}

		/// <summary>
		/// parent is the DependencyObject given to the base constructor; it is passed on with the
		/// repository, the file wrapper and the versionable.
		/// </summary>
		protected override LoadAsWizardData GetWizardData(ITeamRepository repository, VersionableDTO versionable)
		{
			return new LoadFileAsWizardData(parent, repository, fileItemWrapper, versionable);
		}
	}
}
