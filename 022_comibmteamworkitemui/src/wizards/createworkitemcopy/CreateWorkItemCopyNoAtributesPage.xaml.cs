/*
 * A wizard page offered when there are no attributes to choose; it allows only Back or Finish.
 * Finishing marks the shared wizard data as finished and passes it to the controller's OnReturn
 * with a Finish result.
 */
using System.Windows;
using System.Windows.Controls;
using com.ibm.team.foundation.ui.usercontrols;
using com.ibm.team.foundation.ui.wizards;
using Microsoft.VisualStudio.Shell;

namespace com.ibm.team.workitem.ui.wizards.createworkitemcopy
{
    public partial class CreateWorkItemCopyNoAtributesPage : RTCPage
    {
        /// <summary>
        /// This is the same object the controller and the other pages hold, so flags set here are
        /// visible after the wizard returns.
        /// </summary>
        private readonly CreateWorkItemCopyWizardData data;

        internal CreateWorkItemCopyNoAtributesPage(CreateWorkItemCopyWizardController controller, CreateWorkItemCopyWizardData wizardData)
            : base(controller.DialogTitle, controller)
        {
            this.InitializeComponent();
            this.data = wizardData;
            this.ButtonPanel.SetNavigationHandler(this);

            // Setup the page buttons
            this.ButtonPanel.EnableNextButton = false;
            this.ButtonPanel.EnableFinishButton = true;
            this.ButtonPanel.EnableBackButton = true;
        }

        /// <summary>
        /// The Finish button was selected so return to the calling routine to process the save
        /// </summary>
        public override void Finish()
        {
            // The controller's OnReturn sets IsFinished again from the result, so it ends up true
            // either way.
            this.data.IsFinished = true;
            WizardReturnEventArgs returnEventArgs = new WizardReturnEventArgs(WizardResult.Finish, this.data);
            this.Controller.OnReturn(this, returnEventArgs);
        }

    }
}
