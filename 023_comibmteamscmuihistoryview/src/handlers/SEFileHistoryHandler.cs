/*
 * Backs a Solution Explorer command that opens the selected item's history. CmdCanExecute shows
 * and enables the command only when a solution is active and the selected name exists and does not
 * end in a backslash. CmdExecute repeats those checks, then OpenHistory takes the copy file area
 * from SyncCache and passes it with the name to the history view as a ChangeSetsFromExternalFile
 * input. Failures go to ExceptionHandler: a CoreException shows its own message, anything else a
 * generic description.
 */
using System;
using Microsoft.VisualStudio.Shell;
using com.ibm.team.foundation.core.exception;
using com.ibm.team.foundation.ui;
using com.ibm.team.scm.ui.historyview.view.inputs;
using com.ibm.team.filesystem.client;
using System.ComponentModel.Design;
using com.ibm.team.scm.ui.historyview.view;

namespace com.ibm.team.scm.ui.historyview.handlers {
    public class SEFileHistoryHandler {
        private readonly IHistoryViewPackage vsPackage;
        private readonly SolutionExplorerSelectionProvider selectionProvider;

        public SEFileHistoryHandler(IHistoryViewPackage vsPackage, com.ibm.team.scm.common.IScmFunctions functions)
        {
            this.vsPackage = vsPackage;
            this.selectionProvider = new SolutionExplorerSelectionProvider(functions);
        }

        public void CmdCanExecute(object sender, EventArgs e)
        {
            OleMenuCommand cmd = sender as OleMenuCommand;
            if (cmd != null)
            {
                // The solution is checked first, so the selection is not queried when no solution
                // is open.
                if (!vsPackage.IsThereAnActiveSolution())
                {
                    cmd.Enabled = cmd.Visible = false;
                    return;
                }
                string name = selectionProvider.GetSelectedResourceName();
                // For example, "C:\src\App\" hides the command while "C:\src\App\Program.cs" shows
                // and enables it.
                bool enabled_right_click_menu = (name != null && !name.EndsWith("\\")) ? true : false;
                cmd.Enabled = cmd.Visible = enabled_right_click_menu;
            }
        }

        public void CmdExecute(object sender, EventArgs args)
        {
            try
            {
                string name = selectionProvider.GetSelectedResourceName();                
				// The conditions are checked again at execution time; if any fails, the command
				// does nothing and reports nothing.
				if (vsPackage.IsThereAnActiveSolution()
                    && (name != null) && (!name.EndsWith("\\")))
                {
                    OpenHistory(name);
                }
            }
            catch (Exception e)
            {
                // CoreExceptions, such as the one OpenHistory throws when there is no file area,
                // carry text meant for display, so that text is shown.
                if (e is CoreException)
                {
                    ExceptionHandler.Handle(ScmUIHistoryViewResources.SEFileHistoryBinding_error_title,
                        e.Message,
                        e);
                }
                else
                {
                    ExceptionHandler.Handle(ScmUIHistoryViewResources.SEFileHistoryBinding_error_title,
                        ScmUIHistoryViewResources.SEFileHistoryBinding_error_description,
                        e);
                }
            }
        }

        private void OpenHistory(string fileName)
        {
            string fileArea = SyncCache.Instance.GetCopyFileArea();
            // A missing file area is raised as a CoreException so the catch in CmdExecute shows
            // its status message.
            if (fileArea == null)
            {
                throw new CoreException(new com.ibm.team.foundation.core.status.Status(
                    com.ibm.team.foundation.core.status.Severity.ERROR, 
                    ScmUIHistoryViewResources.SEFileHistoryBinding_error_no_solution), null);
            }
            HistoryView view = vsPackage.GetHistoryView();
            // A null view drops the request without any error.
            if (view != null)
            {
                ChangeSetsFromExternalFile input = new ChangeSetsFromExternalFile(fileArea, fileName);
                view.ShowHistory(input);
            }
        }
    }
}
