/*
 * Supplies a static command binding that opens the new repository workspace wizard for a snapshot
 * given as the command parameter. The wizard is seeded with the snapshot's baseline IDs and with
 * the team repository looked up from the snapshot's repository URL. Enabling and executing use the
 * same test: a snapshot wrapper with a non-empty baseline ID array.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.repository.client;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.scm.ui.wizards.newrepositoryworkspace;

namespace com.ibm.team.filesystem.ui.handlers
{
    class CreateNewWorkspaceFromSnapshotHandler
    {
        public static CommandBinding GetCommandBinding()
        {
            return new CommandBinding(PendingChangesCommands.NewWorksapceFromSnapshot,
                CmdExecuted, CmdCanExecute);
        }

        private static void CmdCanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var selection = e.Parameter as SnapshotWrapper;
            e.CanExecute = selection != null &&
                            selection.BaselineIds != null &&
                            selection.BaselineIds.Length > 0;
        }

        private static void CmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var selection = e.Parameter as SnapshotWrapper;
            if (selection == null || selection.BaselineIds == null || selection.BaselineIds.Length == 0)
            {
                return;
            }

            // The repository lookup sits inside the try block, so a failure there is reported
            // through the exception handler the same way as a wizard failure. The finally block
            // marks the event handled on success and on failure, though not when the parameter
            // check returns early.
            try
            {
                var repo = TeamPlatform.GetTeamRepositoryClient().GetTeamRepository(selection.RepositoryURL);
                List<string> baselinesIds = new List<string>(selection.BaselineIds.Length);
                baselinesIds.AddRange(selection.BaselineIds);

                NewRepositoryWorkspaceWizardController controller = new
                    NewRepositoryWorkspaceWizardController(null, repo, baselinesIds);
                controller.Show();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(FilesystemUIResources.NewRepositoryWorksapceFromSanpshot,
                    FilesystemUIResources.ErrorCreatingWorksapceFromSnapshot, ex);
                return;
            }
            finally
            {
                e.Handled = true;
            }
        }
    }
}
