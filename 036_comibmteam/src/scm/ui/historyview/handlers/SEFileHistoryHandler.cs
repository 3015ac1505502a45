/*
 * Backs a Solution Explorer menu command that opens the history view for the selected file.
 * CmdCanExecute shows and enables the command only when a solution is open and the selection
 * resolves to a name that does not end in a backslash. CmdExecute checks the same conditions
 * again. When a copy file area exists, it maps the name to a canonical path inside that area and
 * passes the path to OpenHistory. OpenHistory gives a ChangeSetsFromExternalFile input to the
 * package's history view. Any exception on this path is reported through ExceptionHandler rather
 * than thrown to the shell.
 */
using System;
using System.ComponentModel.Design;
using com.ibm.team.filesystem.client;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.core.status;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.historyview.resources;
using com.ibm.team.scm.ui.historyview.view;
using com.ibm.team.scm.ui.historyview.view.inputs;
using com.ibm.team.scm.ui.util;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.scm.ui.historyview.handlers
{
    public class SEFileHistoryHandler
    {
        private readonly IHistoryViewPackage vsPackage;
        private readonly SolutionExplorerSelectionProvider selectionProvider;

        public SEFileHistoryHandler(IHistoryViewPackage vsPackage, IScmFunctions functions)
        {
            this.vsPackage = vsPackage;
            selectionProvider = new SolutionExplorerSelectionProvider(functions);
        }

        public void CmdCanExecute(object sender, EventArgs e)
        {
            OleMenuCommand menuCommand = sender as OleMenuCommand;
            if (menuCommand != null)
            {
                if (!vsPackage.IsThereAnActiveSolution())
                {
                    // Without an active solution the command is hidden and disabled, and the
                    // selection is not queried.
                    menuCommand.Enabled = menuCommand.Visible = false;
                    return;
                }
                string selectedResourceName = selectionProvider.GetSelectedResourceName();
                // A trailing backslash marks a folder, so C:\src\ hides the command while
                // C:\src\a.cs shows it.
                bool visible = selectedResourceName != null && !selectedResourceName.EndsWith("\\");
                menuCommand.Enabled = menuCommand.Visible = visible;
            }
        }

        public void CmdExecute(object sender, EventArgs args)
        {
            try
            {
                string selectedResourceName = selectionProvider.GetSelectedResourceName();
                // Running the command on a folder, on an empty selection or with no solution open
                // does nothing.
                if (vsPackage.IsThereAnActiveSolution() && selectedResourceName != null && !selectedResourceName.EndsWith("\\"))
                {
                    string canonicalPath = selectedResourceName;
                    string copyFileArea = SyncCache.Instance.GetCopyFileArea();
                    if (copyFileArea != null)
                    {
                        canonicalPath = SymbolicLinkUtil.GetCanonicalPath(selectedResourceName, copyFileArea);
                    }

                    OpenHistory(canonicalPath);
                }
            }
            catch (Exception ex)
            {
                // A CoreException, such as the one OpenHistory raises when there is no copy file
                // area, shows its own message. Any other exception shows the generic description.
                if (ex is CoreException)
                {
                    ExceptionHandler.Handle(ScmUIHistoryView_VSResources.SEFileHistoryBinding_error_title, ex.Message, ex);
                }
                else
                {
                    ExceptionHandler.Handle(ScmUIHistoryView_VSResources.SEFileHistoryBinding_error_title, ScmUIHistoryView_VSResources.SEFileHistoryBinding_error_description, ex);
                }
            }
        }

        private void OpenHistory(string fileName)
        {
            string copyFileArea = SyncCache.Instance.GetCopyFileArea();
            if (copyFileArea == null)
            {
                // Having no copy file area raises an INFO-severity CoreException, which
                // CmdExecute's handler shows to the user.
                throw new CoreException(new Status(Severity.INFO, ScmUIHistoryView_VSResources.SEFileHistoryBinding_error_no_solution), null);
            }
            HistoryView historyView = vsPackage.GetHistoryView();
            // If the package has no history view yet, nothing is shown and no error is raised.
            if (historyView != null)
            {
                ChangeSetsFromExternalFile input = new ChangeSetsFromExternalFile(copyFileArea, fileName);
                historyView.ShowHistory(input);
            }
        }
    }
}
