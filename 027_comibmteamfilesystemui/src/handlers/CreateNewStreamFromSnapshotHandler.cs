/*
 * Supplies a static command binding that opens the new-stream wizard, seeded with the baseline IDs
 * of a snapshot passed as the command parameter. The can-execute check enables the command only
 * for a snapshot wrapper with at least one baseline ID, and the execute handler repeats that test
 * before doing anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common.wrappers;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.scm.ui.wizards.newstream;

namespace com.ibm.team.filesystem.ui.handlers
{
    class CreateNewStreamFromSnapshotHandler
    {
        public static CommandBinding GetCommandBinding()
        {
            return new CommandBinding(PendingChangesCommands.NewStreamFromSnapshot,
                CmdExecuted_NewStream, CmdCanExecute_NewStream);
        }

        private static void CmdCanExecute_NewStream(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            var selection = e.Parameter as SnapshotWrapper;
            e.CanExecute = selection != null &&
                            selection.BaselineIds != null &&
                            selection.BaselineIds.Length > 0;
        }

        private static void CmdExecuted_NewStream(object sender, ExecutedRoutedEventArgs e)
        {
            var selection = e.Parameter as SnapshotWrapper;
            if (selection == null || selection.BaselineIds == null || selection.BaselineIds.Length == 0)
            {
                return;
            }

            // Any exception from building or showing the wizard goes to the shared exception
            // handler. The finally block marks the event handled on success and on failure, but
            // not on the early return above.
            try
            {
                // Copies the baseline IDs into a list for the wizard controller, with the list
                // presized to the array length.
                List<string> baselinesIds = new List<string>(selection.BaselineIds.Length);
                baselinesIds.AddRange(selection.BaselineIds);

                NewStreamWizardController controller = new
                    NewStreamWizardController(null, baselinesIds);
                controller.Show();
            }
            catch (Exception ex)
            {
                ExceptionHandler.Handle(FilesystemUIResources.NewStreamFromSnapshot,
                    FilesystemUIResources.ErrorCreatingStreamFromSnapshot, ex);
                return;
            }
            finally
            {
                e.Handled = true;
            }
        }
    }
}
