/*
 * Wraps an operation started from the pending changes control so that affected projects can be
 * unloaded before it runs and reloaded after it finishes. SetContext stores the selected tree
 * items. PreRunOperation passes the items' incoming files through the control's FilterProjects
 * delegate. When more than one project results, VerifyProjectsReload asks the user and stores the
 * answer in ProjectsReloadHandler. PostRunOperation reads that stored answer, so the same instance
 * must see SetContext, then PreRunOperation, then PostRunOperation.
 */
using System.Collections.Generic;
using com.ibm.team.RTC.NET.diagnostic;
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.filesystem.client.dilemma;
using com.ibm.team.foundation.core.operations;
using com.ibm.team.foundation.ui;
using com.ibm.team.foundation.ui.dialogs;
using com.ibm.team.foundation.ui.handlers;
using System.Windows;

namespace com.ibm.team.filesystem.ui.handlers
{
    public class OperationInVSContext : OperationContext
    {
        /// <summary>
        /// Set only by SetContext; holds null when the input is not an IList&lt;TreeItem&gt;.
        /// </summary>
        private IList<TreeItem> treeItemList;
        private PendingChangesControl ParentControl { get; set; }
        /// <summary>
        /// Carries ProjectFiles and UserChoice from PreRunOperation to PostRunOperation on the same
        /// instance.
        /// </summary>
        public ProjectsReloadDilemma ProjectsReloadHandler { get; set; }
      

        public OperationInVSContext(PendingChangesControl parentControl)
        {
            this.ParentControl = parentControl;
            this.ProjectsReloadHandler = new ProjectsReloadDilemma();

        }

        public override void SetContext(object input)
        {
            treeItemList = input as IList<TreeItem>;
        }

       public override bool PreRunOperation(AbstractOperation operation, OperationCommandHandler handler)
        {
            RTCTrace.Msg(System.Diagnostics.TraceLevel.Info, "Executing OperationInVSContext.PreRunOperation()...");

            if (this.ParentControl.FilterProjects != null)
            {
                // The delegate maps the incoming file list to the project files it touches;
                // without a FilterProjects delegate no prompt is shown and nothing is unloaded.
                this.ProjectsReloadHandler.ProjectFiles = this.ParentControl.FilterProjects(TreeItemsUtil.GetIncomingFileList(this.treeItemList));

                // Zero or one affected project skips the prompt, and the operation runs as-is.
                if (this.ProjectsReloadHandler.ProjectFiles.Count > 1)
                {
                    // Sets UserChoice to true for Yes, false for No and null for Cancel.
                    VerifyProjectsReload(handler);
                    // The user has choosen the Cancel option
                    if (!this.ProjectsReloadHandler.UserChoice.HasValue)
                        return false;

                    // Only Yes unloads; No lets the operation run with the projects still loaded.
                    if (this.ProjectsReloadHandler.UserChoice.Value &&
                        this.ProjectsReloadHandler.UserChoice != null &&
                        this.ParentControl.UnloadProjects != null)
                    {
                            this.ParentControl.UnloadProjects(this.ProjectsReloadHandler.ProjectFiles);
                    }
                }
            }

            // False is returned only when the user cancels the prompt.
            return true;
        }
    
        public override bool PostRunOperation(AbstractOperation operation, OperationCommandHandler handler, bool cancelledOrException)
        {
            // Reloads only after a Yes; cancelledOrException is not checked, so a failed or
            // cancelled operation still triggers the reload.
            if (this.ProjectsReloadHandler.UserChoice.HasValue &&
                this.ProjectsReloadHandler.UserChoice.Value &&
                this.ParentControl.ReloadProjects != null)
            {
                    this.ParentControl.ReloadProjects(this.ProjectsReloadHandler.ProjectFiles);
            }
            return true;
        }

        /// <summary>
        /// The project files are copied into an array and joined one per line as the dialog's
        /// detail text, with Cancel as the default button; any other result leaves UserChoice
        /// unchanged.
        /// </summary>
        private void VerifyProjectsReload(OperationCommandHandler handler)
        {
            string[] projectFilesArray = new string[this.ProjectsReloadHandler.ProjectFiles.Count];
            this.ProjectsReloadHandler.ProjectFiles.CopyTo(projectFilesArray, 0);

            MessageBoxResult result = MessageDialog.DetailedYesNoCancel(
                this.ParentControl,
                handler.ActionTitle,
                FilesystemUIResources.ProjectsReloadQuestion,
                string.Join("\n", projectFilesArray),
                MessageBoxResult.Cancel);

            if (result == MessageBoxResult.Yes)
            {
                this.ProjectsReloadHandler.UserChoice = true;
            }
            else if (result == MessageBoxResult.No)
            {
                this.ProjectsReloadHandler.UserChoice = false;
            }
            else if (result == MessageBoxResult.Cancel)
            {
                this.ProjectsReloadHandler.UserChoice = null;
            }            
        }
    }


}
