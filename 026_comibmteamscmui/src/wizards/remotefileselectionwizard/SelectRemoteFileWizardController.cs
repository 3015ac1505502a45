/*
 * Lets the user pick a file in the repository and compares it with a local file. Show first
 * resolves the repository from its URI. It then opens a workspace/stream picker, and then a file
 * dialog scoped to the chosen workspace. Last, it asks the filesystem client to compare the local
 * file with the picked file's state, with a progress dialog shown while that runs. Show stops
 * without any message if the repository is unknown, if either dialog is cancelled, or if nothing
 * is selected. The constructor only stores its arguments.
 */
using System;
using System.Windows;
using com.ibm.team.filesystem.client;
using com.ibm.team.filesystem.service.rest;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.operationrunner;
using com.ibm.team.foundation.ui.wpf;
using com.ibm.team.repository.client;
using com.ibm.team.repository.common;
using com.ibm.team.scm.ui.dialogs;
using com.ibm.team.scm.ui.resources;
using com.ibm.team.scm.ui.usercontrols.workspacestreampicker;

namespace com.ibm.team.scm.ui.wizards.remotefileselectionwizard
{
    /// <summary>
    /// Compares a local file with a file that the user picks in the repository: first the
    /// workspace or stream, then the file in it.
    /// </summary>
    public class SelectRemoteFileWizardController
    {
        /// <summary>
        /// Owner of both dialogs, the progress dialog and any error report.
        /// </summary>
        private readonly DependencyObject parent;
        private readonly string repositoryURI;
        private readonly string localFilePath;
        /// <summary>
        /// Used twice: as the sandbox argument of ShowLocalChangeCompare and as sandboxPath in its
        /// parameters.
        /// </summary>
        private readonly string sandbox;

        /// <summary>
        /// componentItemId, itemId and stateId name the local file's own remote version; with
        /// useLocalCompare the IDE's compare shows the difference rather than an external tool.
        /// </summary>
        public SelectRemoteFileWizardController(DependencyObject parent, string repositoryURI, string componentItemId, string itemId, string stateId,
            string localFilePath, bool useLocalCompare, string sandbox)
        {
            this.parent = parent;
            this.repositoryURI = repositoryURI;
            this.localFilePath = localFilePath;
            this.sandbox = sandbox;
            ComponentItemId = componentItemId;
            ItemId = itemId;
            StateId = stateId;
            UseLocalCompare = useLocalCompare;
        }

        public string ComponentItemId { get; private set; }

        public string ItemId { get; private set; }

        public string StateId { get; private set; }

        public bool UseLocalCompare { get; private set; }

        public void Show()
        {
            // Null when no repository is known for the URI; nothing is shown then.
            ITeamRepository repository = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(repositoryURI);
            if (repository == null)
            {
                return;
            }
            WorkspaceStreamPickerDialog picker = new WorkspaceStreamPickerDialog(parent, new WorkspaceStreamPickerDataContext(repository));
            // ShowModalDialog returns a nullable bool, so false and null both count as a cancel,
            // as does an OK with no selection.
            if (WPFUtil.ShowModalDialog(picker) != true || picker.SelectedWorkspace == null)
            {
                return;
            }
            // The file dialog browses the workspace or stream picked in the first step, by its
            // item id.
            RepositoryFileSelectionDialog files = new RepositoryFileSelectionDialog(parent, repository, picker.SelectedWorkspace.ItemId, null, null);
            if (WPFUtil.ShowModalDialog(files) != true || files.SelectedResource == null)
            {
                return;
            }
            // The compare pairs the local path with the exact item id and state id of the selected
            // repository file.
            ParmsShowLocalChangeCompare parms = new ParmsShowLocalChangeCompare
            {
                repositoryUrl = repositoryURI,
                sandboxPath = sandbox,
                path = localFilePath,
                versionableItemType = "FileItem",
                itemId = files.SelectedResource.ItemId,
                stateId = files.SelectedResource.StateId
            };
            // The runner shows a progress dialog titled CompareWithRemote while the delegate below
            // runs.
            OperationRunner<object, object> runner = new OperationRunner<object, object>(new ProgressMonitorDialog(parent, SCMUILibraryResources.CompareWithRemote));
            // The work delegate returns null because the completion callback does not use a
            // result.
            runner.Run(delegate(object input, IProgressMonitor monitor)
            {
                FilesystemClient.DefaultInstance.ShowLocalChangeCompare(sandbox, parms, monitor);
                return null;
            }, null, delegate(object input, object result, bool isCancelled, Exception error)
            {
                // A cancelled or successful run does nothing more; only an error is reported, with
                // parent as the owner.
                if (error != null)
                {
                    ExceptionHandler.Handle(parent, SCMUILibraryResources.CompareWithRemote, SCMUILibraryResources.CompareWithRemote, error);
                }
            });
        }
    }
}
