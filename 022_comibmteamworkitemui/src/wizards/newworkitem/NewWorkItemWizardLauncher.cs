/*
 * Starts the new work item wizard. On Start, it goes to the work item type page when the context
 * has a project area whose repository is logged in, and to the project area selection page
 * otherwise. Whichever page is shown reports through OverrideReturn to wizardPage_Return, which
 * raises WizardReturn with the result and the shared context and then ends this page function with
 * a null result.
 */
using System;
using System.Windows;
using System.Windows.Navigation;
using com.ibm.team.repository.common;
using com.ibm.team.workitem.ui.wizards;
using com.ibm.team.workitem.ui.wizards.common;
using com.ibm.team.foundation.ui.wizards;

namespace com.ibm.team.workitem.ui.wizards.newworkitem
{
    internal class NewWorkItemWizardLauncher : OverridePageFunction
    {
        private readonly INewWorkItemWizardContext context;

        public event WizardReturnEventHandler WizardReturn;

        public NewWorkItemWizardLauncher(INewWorkItemWizardContext context)
        {
            this.context = context;
        }

        protected override void Start()
        {
            base.Start();

            // This keeps this instance when the wizard navigates on, so the wizard state it holds
            // survives.
            this.KeepAlive = true;

            this.CreateFirstPage();
        }

        public void wizardPage_Return(object sender, ReturnEventArgs<WizardResult> e)
        {
            if (this.WizardReturn != null)
            {
                this.WizardReturn(this, new WizardReturnEventArgs(e.Result, context));
            }

            // WizardReturn subscribers run first; only then does the launcher end, with no result
            // of its own.
            this.OnReturn(null);
        }
        private void CreateFirstPage()
        {
            // A null project area and a logged-out repository both lead to the project area page;
            // a set project area is expected to have a Parent.
            if (context.ProjectArea != null && context.ProjectArea.Parent.State.Equals(TeamRepositoryState.STATE_LOGGED_IN))
            {
                this.CreateWorkItemTypePage();
            }
            else
            {
                this.CreateProjectAreaPage();
            }
        }

        private void CreateProjectAreaPage()
        {
            SelectProjectAreaWizardPage newPage = new SelectProjectAreaWizardPage(context);
            newPage.OverrideReturn += new ReturnEventHandler<WizardResult>(wizardPage_Return);
            // When this page is not hosted by a navigation service, no page is shown and no result
            // ever comes back.
            if (this.NavigationService != null)
                this.NavigationService.Navigate(newPage);
        }
        private void CreateWorkItemTypePage()
        {
            SelectWorkItemTypeWizardPage newPage = new SelectWorkItemTypeWizardPage(context);
            newPage.OverrideReturn += new ReturnEventHandler<WizardResult>(wizardPage_Return);
            if (this.NavigationService != null)
                this.NavigationService.Navigate(newPage);
        }
    }
}
