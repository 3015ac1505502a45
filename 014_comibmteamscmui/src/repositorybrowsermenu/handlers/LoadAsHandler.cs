/*
 * Base class for commands that load a repository item through a Load As wizard. Subclasses supply
 * the title, repository URL and workspace, component and item IDs, and they build the wizard data.
 * CmdExecuted checks the repository connection and then fetches the item's versionable in
 * DoVersionableWork under a progress dialog. VersionableWorkerCompleted passes the result to
 * GetWizardData and shows the wizard.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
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
    internal abstract class LoadAsHandler
    {
        protected readonly JazzSccProvider sccProviderPkg;
        protected readonly DependencyObject parent;

        protected abstract string Title { get; }
        protected abstract string RepositoryURL { get; }
        protected abstract string WorkspaceId { get; }
        protected abstract string ComponentId { get; }
        protected abstract string ItemId { get; }

        protected abstract LoadAsWizardData GetWizardData(ITeamRepository repository, VersionableDTO versionable);

        public LoadAsHandler(JazzSccProvider sccProviderPkg, DependencyObject parent)
        {
            this.sccProviderPkg = sccProviderPkg;
            this.parent = parent;
        }

        public void CmdExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            try
            {
                TeamPlatform.GetTeamRepositoryClient();
                ITeamRepository repository = RepositoryConnectionUtils.ValidateRepositoryConnection(parent, RepositoryURL);
                // When ValidateRepositoryConnection returns null, nothing runs and the event is
                // left unhandled.
                if (repository == null)
                {
                    return;
                }

                IProgressViewer viewer = new ProgressMonitorDialog(parent, RepositoryBrowserResourceProvider.LoadFileAs);
                OperationRunner<ITeamRepository, VersionableDTO> runner = new OperationRunner<ITeamRepository, VersionableDTO>(viewer);
                runner.Run(
                    new OperationRunner<ITeamRepository, VersionableDTO>.RunWithProgress(DoVersionableWork),
                    repository,
                    new OperationRunner<ITeamRepository, VersionableDTO>.RunCompleted(VersionableWorkerCompleted));
            }
            catch (Exception exception)
            {
                // Errors thrown while checking the connection or starting the run are reported
                // under the subclass Title. Errors from the run itself reach
                // VersionableWorkerCompleted, which reports them under the fixed load-file title.
                ExceptionHandler.Handle(Title, RepositoryBrowserResourceProvider.GenericErrorLoadAs, exception);
            }

            args.Handled = true;
        }

        public void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The command is always enabled; whether the item can be loaded is checked only when
            // the command runs.
            e.CanExecute = true;
        }

        private VersionableDTO DoVersionableWork(ITeamRepository repository, IProgressMonitor monitor)
        {
            // All 10 units of work go to the sub-monitor of the versionable lookup, and Done runs
            // whether the lookup returns or throws.
            monitor = ProgressMonitorUtil.BeginWork(monitor, RepositoryBrowserResourceProvider.GettingResourcePath, 10);

            try
            {
                ScmClient client = ScmClient.DefaultInstance;
                return client.GetFileVersionableForId(repository, WorkspaceId, ComponentId, ItemId, new SubProgressMonitor(monitor, 10));
            }
            finally
            {
                monitor.Done();
            }
        }

        /// <summary>
        /// A cancelled or failed run shows no wizard.
        /// </summary>
        private void VersionableWorkerCompleted(ITeamRepository repository, VersionableDTO result, bool cancelled, Exception error)
        {
            if (cancelled)
            {
                return;
            }
            else if (error != null)
            {
                ExceptionHandler.Handle(RepositoryBrowserResourceProvider.LoadFileAs, RepositoryBrowserResourceProvider.GenericErrorLoadAs, error);
                return;
            }
            
            // GetWizardData receives the repository that was passed to the run, together with the
            // versionable that DoVersionableWork fetched.
            LoadAsWizardData wizardData = GetWizardData(repository, result);
            wizardData.Show();
        }
    }
}
