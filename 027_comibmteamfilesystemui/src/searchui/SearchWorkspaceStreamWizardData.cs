/*
 * Supplies a workspace-or-stream picker wizard for search. It creates a single picker page, does
 * no work when the wizard runs its operation, and afterwards exposes the picked item through
 * GetSelectedData.
 */
using com.ibm.team.filesystem.ui.resources;
using com.ibm.team.foundation.core.operationrunner;
using com.ibm.team.scm.common;
using com.ibm.team.scm.ui.wizards;
using com.ibm.team.scm.ui.wizards.changeflowtarget;
using System.Windows.Controls;

namespace com.ibm.team.filesystem.ui.searchui
{
	public class SearchWorkspaceStreamWizardData : FlowTargetPickerData
	{
        private WorkspaceStreamPickerPage page;

        public SearchWorkspaceStreamWizardData(FlowTargetInputObject input)
            : base(input, null, FilesystemUIResources.WorksapceOrStream)
		{
		}
        
        public override Page CreateFirstPage()
        {
            this.page = new WorkspaceStreamPickerPage(this);
            return page;
        }

        protected override object RunOperation(object arg, IProgressMonitor monitor)
        {
			return null;
        }

        /// <summary>
        /// Returns null until CreateFirstPage has run. After that, it returns whatever the page's
        /// picker currently has selected.
        /// </summary>
        public WorkspaceViewModel GetSelectedData()
        {
            if (this.page == null)
            {
                return null;
            }
            return page.picker.GetSelection();
        }
    } // class
}
